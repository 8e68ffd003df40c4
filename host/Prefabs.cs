// The prefabs the game loads with Resources.Load, built as the prefab files would hold them.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        /// <summary>
        /// GameHost.Boot calls this method at every start and relaunch. It registers the dialog and
        /// the mixer, then the prefabs of every area.
        /// </summary>
        public static void Register()
        {
            // Suspended is set back in the finally block, so the engine loop is restored even when
            // one of the builders throws.
            EngineLoop.Suspended = true;
            try
            {
                Resources.Register("Prefab/Dialog", Dialog());
                Resources.Register("NewAudioMixer", new UnityEngine.Audio.AudioMixer("NewAudioMixer", "Master", "BGM", "SE", "VOICE", "ETC"));
                // Each area's file adds its prefabs in a method named *Prefabs.
                foreach (System.Reflection.MethodInfo m in typeof(Prefabs).GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
                    if (m.Name.EndsWith("Prefabs") && m.GetParameters().Length == 0) m.Invoke(null, null);
            }
            finally { EngineLoop.Suspended = false; }
        }

        // MyDialog with its pop-ups; each pop-up fades in and out with AlphaMotion.
        static GameObject Dialog()
        {
            GameObject root = Scenes.Obj("Dialog");
            root.AddComponent<Canvas>();
            var dialog = root.AddComponent<MyDialog>();

            // Each pop-up is a child of the dialog and starts at alpha 0. AlphaMotion raises its
            // alpha by 0.25 a step, so a fade-in from 0 to full takes four steps.
            GameObject Pop(string name)
            {
                GameObject pop = Scenes.Obj(name, root, false);
                pop.AddComponent<CanvasGroup>().alpha = 0f;
                Scenes.Add<AlphaMotion>(pop, ("_canvasgroup", true), ("addalpha", 0.25f));
                return pop;
            }
            // One DialogClass holds the pop-up with its text and title labels. A yes/no box wires
            // its two buttons to DecideYESNO with true and false. Any other box gets a single
            // Close button wired to DecideCLOSE.
            MyDialog.DialogClass Box(string name, bool yesNo)
            {
                GameObject pop = Pop(name);
                var box = new MyDialog.DialogClass { obj = pop, text = Scenes.Label("Text", pop), titleText = Scenes.Label("Title", pop) };
                if (yesNo)
                {
                    Scenes.Btn("YesButton", pop, "Yes").onClick.AddPersistentListener(dialog, "DecideYESNO", true);
                    Scenes.Btn("NoButton", pop, "No").onClick.AddPersistentListener(dialog, "DecideYESNO", false);
                }
                else Scenes.Btn("CloseButton", pop, "Close").onClick.AddPersistentListener(dialog, "DecideCLOSE");
                return box;
            }
            // The six boxes fill MyDialog's fields by name: a yes/no box and a close box, each in
            // three sizes (plain, _SS and _LL).
            Scenes.Set(dialog, "yesno", Box("YesNo", true));
            Scenes.Set(dialog, "yesno_SS", Box("YesNo_SS", true));
            Scenes.Set(dialog, "yesno_LL", Box("YesNo_LL", true));
            Scenes.Set(dialog, "close", Box("Close", false));
            Scenes.Set(dialog, "close_SS", Box("Close_SS", false));
            Scenes.Set(dialog, "close_LL", Box("Close_LL", false));
            // OK and Notify are not DialogClass boxes. For each, the dialog gets the pop-up and
            // its text label in separate fields, and Notify has no button.
            GameObject ok = Pop("OK");
            Scenes.Set(dialog, "ok", ok);
            Scenes.Set(dialog, "okText", Scenes.Label("Text", ok));
            Scenes.Btn("OKButton", ok, "OK").onClick.AddPersistentListener(dialog, "DecideOK");
            GameObject notify = Pop("Notify");
            Scenes.Set(dialog, "notify", notify);
            Scenes.Set(dialog, "notifyText", Scenes.Label("Text", notify));
            return root;
        }
    }
}
