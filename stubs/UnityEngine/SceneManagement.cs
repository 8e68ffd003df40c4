// Stand-in for the Unity engine (Unity cannot be had here): scenes. Scene files are not written: the
// host registers a builder that makes, for each scene name, the objects that scene holds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public partial struct Scene
    {
        internal static readonly Scene DontDestroy = new Scene { name = "DontDestroyOnLoad", handle = -1 };
        internal int handle;
        public string name { get; internal set; }
        public int buildIndex => Array.IndexOf(SceneManager.BuildScenes, name);
        public bool isLoaded { get { int h = handle; return SceneManager.loaded.Any(s => s.handle == h); } }
        public bool IsValid() => name != null;
        public GameObject[] GetRootGameObjects() { int h = handle; return GameObject.all.Where(g => g.scene.handle == h && g.transform.parent == null).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        /// <summary>Makes the objects of the named scene; set by the host.</summary>
        public static Action<string> SceneBuilder;
        /// <summary>The scenes of the build, in build-index order; set by the host.</summary>
        public static string[] BuildScenes = new string[0];
        internal static readonly List<Scene> loaded = new List<Scene>();
        internal static Scene loadingScene;
        static Scene active;
        static int nextHandle = 1;
        class Pending { public string name; public LoadSceneMode mode; public AsyncOperation op; }
        static readonly List<Pending> pending = new List<Pending>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static int sceneCount => loaded.Count;
        internal static bool HasPending => pending.Count > 0;

        public static Scene GetActiveScene() => active;
        // New objects join the active scene.
        public static bool SetActiveScene(Scene s) { if (!s.isLoaded) return false; Scene old = active; active = loadingScene = s; activeSceneChanged?.Invoke(old, s); return true; }
        public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(s => s.name == name);
        public static Scene GetSceneAt(int i) => loaded[i];

        // Unity loads a scene at the end of the frame; the objects of the old one live until then.
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(int index) => LoadScene(BuildScenes[index]);
        public static void LoadScene(string name, LoadSceneMode mode) => pending.Add(new Pending { name = name, mode = mode });
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int index) => LoadSceneAsync(BuildScenes[index]);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add(new Pending { name = name, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(GetSceneByName(name));
        /// <summary>
        /// Unloads at once and returns an operation that is already complete, where Unity finishes
        /// an unload over later frames. It also unloads the only loaded scene, which Unity refuses,
        /// so the loaded list can end up empty.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Unload(scene);
            op.Complete();
            return op;
        }
        [Obsolete] public static bool UnloadScene(string name) { Unload(GetSceneByName(name)); return true; }

        static void Unload(Scene scene)
        {
            if (!scene.isLoaded) return;
            foreach (GameObject go in scene.GetRootGameObjects()) go.DestroyTree();
            loaded.RemoveAll(s => s.handle == scene.handle);
            if (active == scene && loaded.Count > 0) active = loadingScene = loaded[0];
            sceneUnloaded?.Invoke(scene);
        }

        internal static void ProcessPending()
        {
            foreach (Pending p in pending.ToArray())
            {
                if (p.op != null && !p.op.allowSceneActivation) { p.op.ready = true; continue; }
                pending.Remove(p);
                Load(p.name, p.mode);
                p.op?.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (Scene s in loaded.ToArray()) Unload(s);
            var scene = new Scene { name = name, handle = nextHandle++ };
            loaded.Add(scene);
            Scene previous = active;
            if (mode == LoadSceneMode.Single) active = scene;
            loadingScene = scene;
            Debug.Log($"[scene] {name}");
            try
            {
                EngineLoop.Suspended = true;
                SceneBuilder?.Invoke(name);
                EngineLoop.Suspended = false;
                // Objects of a scene wake together once the scene is in place, as Unity does on load.
                foreach (GameObject go in scene.GetRootGameObjects()) go.ActivateTree();
            }
            finally { loadingScene = active; EngineLoop.Suspended = false; }
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(previous, scene);
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void Reset()
        {
            pending.Clear(); loaded.Clear(); active = default; loadingScene = default;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
