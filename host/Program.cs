// The start: `dotnet run --project host -- [--scene NAME] [--data DIR] [--input FILE] [STEP ...]`.
// A step is tap:NAME, press:KEY (or press:AXIS=VALUE), type:FIELD=TEXT, wait:SECONDS, open:SCENE, restart,
// newdevice, clock:MINUTES or adhoc:IP; after each step the loaded scene and the texts on screen are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = null, data = null;
            var steps = new List<string>();
            // A flag that takes a value reads the argument after it. Anything else becomes a step,
            // in order. Lines from --input are added where that flag appears, trimmed, with blank
            // lines and lines starting with "#" dropped.
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--scene") scene = args[++i];
                else if (args[i] == "--data") data = args[++i];
                else if (args[i] == "--debug") Setting.BuildType = Setting.buildTypeEnum.Debug;
                else if (args[i] == "--input") steps.AddRange(File.ReadAllLines(args[++i]).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")));
                else steps.Add(args[i]);
            }
            // The engine's log goes to standard error, so standard output holds only the steps and
            // the screens.
            UnityEngine.Debug.Sink = line => Console.Error.WriteLine(line);
            using var host = new GameHost(data);
            host.Start();   // the game's own start sets what every scene expects
            // A --scene is opened only after the first build scene has run.
            if (scene != null) host.Open(scene);
            Console.WriteLine(host.Screen());
            foreach (string step in steps)
            {
                Console.WriteLine("> " + step);
                // Only an InvalidOperationException is caught. It is printed after "  !" and the
                // run goes on; any other exception ends the program.
                try { Run(host, step); }
                catch (InvalidOperationException e) { Console.WriteLine("  ! " + e.Message); }
                Console.WriteLine(host.Screen());
            }
            return 0;
        }

        static void Run(GameHost host, string step)
        {
            int colon = step.IndexOf(':');
            // The step is split at its first colon only. A step with no colon, e.g. "restart", is
            // all verb with an empty argument.
            string verb = colon < 0 ? step : step.Substring(0, colon), arg = colon < 0 ? "" : step.Substring(colon + 1);
            switch (verb)
            {
                case "tap": host.Tap(arg); break;
                case "press": host.Press(arg); break;
                // The argument is split at its first "=": "type:Name=a=b" types "a=b" into Name.
                case "type": { int eq = arg.IndexOf('='); host.Type(arg.Substring(0, eq), arg.Substring(eq + 1)); break; }
                case "wait": host.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "open": host.Open(arg); break;
                // "pick" queues its argument on FileDialog.Picks instead of acting on the screen.
                case "pick": FileDialog.Picks.Enqueue(arg); break;
                case "restart": host.Restart(); break;
                case "newdevice": host.NewDevice(); break;
                case "clock": host.MoveServerClock(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "adhoc": host.AddAdhocDevice(arg); break;
                default: throw new InvalidOperationException("unknown step " + step);
            }
        }
    }
}
