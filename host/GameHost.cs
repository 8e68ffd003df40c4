// The host: the engine's part of a run. It starts the server stand-ins on loopback, points the
// game's settings at them, boots the stand-in player loop, builds each scene the game loads (Scenes)
// and feeds the user's input, reporting what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public sealed class GameHost : IDisposable
    {
        public GameServer.GameServer Server { get; }
        public string DataFolder { get; private set; }
        readonly List<string> made = new List<string>();   // the data folders this host made (not a --data one), removed at the end

        /// <param name="dataFolder">The device's data folder (PlayerPrefs, cache); kept between runs when given.</param>
        public GameHost(string dataFolder = null)
        {
            EngineLoop.Reset();
            UseDevice(dataFolder);
            Server = new GameServer.GameServer(new GameServer.GameServerOptions
            {
                AssetFolder = Path.Combine(Repo.Root, "stubs", "GameServer", "assets"),
                PhpFolder = DataFolder + "-php",   // beside the device's folder, which the game searches whole
                AssetNameDecoder = Encrypt_Decrypt.DecryptionString,
            });
            Server.Start();
            Boot();
        }

        // The engine's part of a device start: settings pointed at this machine, scenes and prefabs.
        void Boot()
        {
            Setting.apiURL = Server.BaseUrl;
            Setting.cakeURL = Server.CakeBaseUrl;
            Setting.phpURL = Server.PhpBaseUrl;
            Welletec8Sever.url = Server.AssetBaseUrl.TrimEnd('/');
            // The app store's price list: the server's gem products, $0.99 a gem.
            foreach (GameServer.StoreItem s in Server.State.StoreItems)
            {
                GameServer.PresentTemplate t = Server.State.PresentTemplates[s.Present];
                UnityEngine.Purchasing.StandInStore.SetProduct(s.ID, "$" + (t.Items[0].Amount * 0.99m).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), t.Title);
            }
            SceneManager.SceneBuilder = Scenes.Build;
            SceneManager.BuildScenes = Scenes.BuildOrder;
            Prefabs.Register();
        }

        // The device's data folder (a new one when none is given), where PlayerPrefs and the cache live.
        void UseDevice(string dataFolder)
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-host-" + Guid.NewGuid().ToString("N"));
            if (dataFolder == null) made.Add(DataFolder);
            Directory.CreateDirectory(DataFolder);
            Application.persistentDataPath = DataFolder;
            // The app's StreamingAssets, installed with it on the device.
            Directory.CreateDirectory(Application.streamingAssetsPath);
            foreach (string file in Directory.GetFiles(Path.Combine(Repo.Root, "StreamingAssets")))
                File.Copy(file, Path.Combine(Application.streamingAssetsPath, Path.GetFileName(file)), true);
            PlayerPrefs.Reload();
        }

        /// <summary>Closes the game and starts it again on the same device and server, as a new process.</summary>
        public void Restart() => Relaunch(DataFolder);

        /// <summary>Closes the game and starts it on another device (a fresh data folder) against the same server.</summary>
        public void NewDevice() => Relaunch(null);

        void Relaunch(string dataFolder)
        {
            PlayerPrefs.Save();   // Unity writes the prefs out when the app quits
            EngineLoop.Reset();
            UseDevice(dataFolder);
            FreshStatics.Restore(again: true);
            Boot();
            Start();
        }

        /// <summary>Moves the server's clock by the given minutes (negative: back).</summary>
        public void MoveServerClock(double minutes)
        {
            Func<DateTime> now = Server.State.UtcNow;
            Server.State.UtcNow = () => now().AddMinutes(minutes);
        }

        /// <summary>Another device in range (adhoc:IP), hosting a match on NetworkManager's ad-hoc port; its server takes the connect.</summary>
        public void AddAdhocDevice(string ip)
        {
            AdhocStandIn.AddHost(ip, 25001);
            MasterServer.OtherServers.Add(new HostData { ip = new[] { ip }, port = 25001, playerLimit = 4 });
        }

        /// <summary>Starts the game as the device does: the first scene of the build.</summary>
        public void Start() => Open(Scenes.BuildOrder[0]);

        /// <summary>Loads a scene by name, as the game does, and runs it until it settles.</summary>
        public void Open(string scene)
        {
            SceneManager.LoadScene(scene);
            Settle();
        }

        public string SceneName => SceneManager.GetActiveScene().name;

        /// <summary>Runs frames until no request or load is pending, and the game's dialog is done fading in or out (a few frames).</summary>
        public void Settle(int maxFrames = 3000)
        {
            EngineLoop.RunUntilIdle(maxFrames);
            if (DialogShows() && FileManager.myDialog.gameObject.GetComponentsInChildren<AlphaMotion>().Any(m => m.motiontype is 1 or 2 && !m.GetAnimationEnd()))
                EngineLoop.RunUntilIdle(maxFrames);   // it opened or closed as the loop went idle, at alpha 0 or on its way there
        }

        /// <summary>Runs the player loop for the given seconds of the stand-in clock.</summary>
        public void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / Time.deltaTime));
            for (int i = 0; i < frames; i++) EngineLoop.Frame();
            Settle();
        }

        /// <summary>An active object by name or path (a/b/c), as the user sees it.</summary>
        public GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go != null) return go;
            foreach (GameObject root in Roots())
            {
                Transform t = name.Contains("/") ? root.transform.Find(name) : Deep(root.transform, name);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        // Every active root: the loaded scenes' and the ones kept across loads (dialogs, managers).
        static IEnumerable<GameObject> Roots() => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject);

        static Transform Deep(Transform t, string name)
        {
            foreach (Transform c in t)
            {
                if (c.name == name && c.gameObject.activeInHierarchy) return c;
                Transform found = Deep(c, name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Taps an object: mouse button 0 goes down at it for that frame, with pointer down, up and click, as
        /// a finger on the screen does (or an OnGUI button, by its label). While the game has switched input
        /// off (its event system object inactive), the tap does nothing; while the game's dialog shows, which
        /// covers the screen, it reaches only the dialog.
        /// </summary>
        public void Tap(string name)
        {
            GameObject go = Find(name);
            if (go == null && GUI.Buttons.Contains(name)) { GUI.Click(name); Settle(); return; }   // an OnGUI button, by its label
            if (go == null) throw new InvalidOperationException($"nothing named '{name}' is on screen");
            if (NBPTMainSystem.eventSystemObj != null && !NBPTMainSystem.eventSystemObj.activeInHierarchy)
                throw new InvalidOperationException("input is off (the event system object is inactive): the tap does nothing");
            if (DialogShows() && go.GetComponentInParent<MyDialog>() != FileManager.myDialog)
                throw new InvalidOperationException("the game's dialog covers the screen: the tap reaches only its buttons");
            Input.mousePosition = go.transform.position;
            Input.Press("mouse0");
            var data = new PointerEventData(EventSystem.current) { pointerPress = go, pointerEnter = go };
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerClickHandler);
            EngineLoop.Frame();
            Input.Clear();
            Settle();
        }

        // The game's shared dialog (FileManager's, kept across loads) shows one of its pop-ups.
        static bool DialogShows() => FileManager.myDialog != null && FileManager.myDialog.transform.Cast<Transform>().Any(t => t.gameObject.activeInHierarchy);

        /// <summary>Presses a key, pad button or axis ("Circle", "Return", "Horizontal=-1") for one frame.</summary>
        public void Press(string key)
        {
            string[] kv = key.Split('=');
            if (kv.Length == 2) Input.SetAxis(kv[0], float.Parse(kv[1], System.Globalization.CultureInfo.InvariantCulture));
            else Input.Press(key);
            EngineLoop.Frame();
            Input.Clear();
            Settle();
        }

        /// <summary>Types text into an input field and leaves it, or picks a dropdown's option by its text.</summary>
        public void Type(string field, string text)
        {
            GameObject go = Find(field) ?? throw new InvalidOperationException($"nothing named '{field}' is on screen");
            Dropdown dropdown = go.GetComponent<Dropdown>();
            if (dropdown != null)
            {
                int i = dropdown.options.FindIndex(o => o.text == text);
                dropdown.value = i >= 0 ? i : throw new InvalidOperationException($"'{field}' has no option '{text}'");
            }
            else (go.GetComponent<InputField>() ?? throw new InvalidOperationException($"'{field}' is not an input field or dropdown")).Type(text);
            Settle();
        }

        /// <summary>The loaded scene and the texts now on screen (not under a canvas group at alpha 0), one a line.</summary>
        public string Screen()
        {
            var lines = new List<string> { "[" + string.Join(" + ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)) + "]" };
            foreach (GameObject root in Roots())
                foreach (Text t in root.GetComponentsInChildren<Text>())
                    if (t.enabled && !string.IsNullOrWhiteSpace(t.text) && !Faded(t.transform)) lines.Add($"  {t.name}: {t.text.Replace("\n", " / ")}");
            foreach (string t in GUI.Texts) lines.Add("  " + t.Replace("\n", " / "));
            foreach (string b in GUI.Buttons) lines.Add("  [" + b + "]");
            return string.Join(Environment.NewLine, lines);
        }

        // Under a canvas group faded out to alpha 0, which the player can't see.
        static bool Faded(Transform t) => t != null && (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled && g.alpha == 0 || Faded(t.parent));

        public void Dispose()
        {
            PlayerPrefs.Save();   // the app quits: Unity writes the prefs out
            EngineLoop.Reset();
            Server.Dispose();
            foreach (string folder in made.SelectMany(f => new[] { f, f + "-php" }).Where(Directory.Exists)) Directory.Delete(folder, true);
        }
    }

    static class Repo
    {
        public static readonly string Root = Find();
        static string Find()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "Game.sln"))) return d.FullName;
            return Directory.GetCurrentDirectory();
        }
    }
}
