// Stand-in for the Unity engine (Unity cannot be had here): audio (nothing sounds; a source keeps what it
// was told to play, so the host can show it), asset bundles (a bundle is a zip file, one entry an asset)
// and JsonUtility (handed on to Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        /// <summary>
        /// Audio here is only bookkeeping on the engine clock, bundles are zip entries found by
        /// exact path or else by bare file name, and mixers keep their floats in a dictionary.
        /// </summary>
        public float length { get; set; } = 1f;
        public int samples { get; set; } = 44100;
        public int channels { get; set; } = 1;
        /// <summary>
        /// Fills the buffer with zeros and returns true, where Unity copies the clip's real
        /// samples.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }
    }

    public partial class AudioSource : Behaviour
    {
        float startedAt;
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        // A clip plays for its length on the stand-in clock; a paused source keeps its position
        // (pausedAt) and Play or UnPause goes on from it. At the end time reads 0 again.
        float pausedAt;
        float Now => paused ? pausedAt : Time.time;
        bool Running => playing && clip != null && (loop || Now - startedAt < clip.length);
        public float time { get => Running ? Now - startedAt : 0f; set => startedAt = Now - value; }
        public bool isPlaying => Running && !paused;
        public void Play() { if (paused && playing) UnPause(); else { playing = true; paused = false; startedAt = Time.time; } }
        /// <summary>
        /// Does nothing in this stub, whereas Unity plays the clip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip c) { }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (!paused) { paused = true; pausedAt = Time.time; } }
        public void UnPause() { if (paused) { paused = false; startedAt += Time.time - pausedAt; } }
    }

    public enum AudioType { UNKNOWN = 0, OGGVORBIS = 14, WAV = 20, MPEG = 13 }

    public partial class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        static readonly List<AssetBundle> open = new List<AssetBundle>();

        public static AssetBundle LoadFromMemory(byte[] data)
        {
            var b = new AssetBundle();
            try
            {
                using var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    using var ms = new MemoryStream();
                    using (Stream s = e.Open()) s.CopyTo(ms);
                    b.entries[e.FullName] = ms.ToArray();
                }
            }
            catch (InvalidDataException) { Debug.LogError("AssetBundle: not a bundle"); return null; }
            open.Add(b);
            return b;
        }
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            AssetBundle b = LoadFromMemory(File.ReadAllBytes(path));
            if (b != null) b.name = Path.GetFileName(path);
            return b;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => Done(LoadFromFile(path));
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] data) => Done(LoadFromMemory(data));
        static AssetBundleCreateRequest Done(AssetBundle b) { var r = new AssetBundleCreateRequest { bundle = b }; r.Complete(); return r; }

        byte[] Find(string name)
        {
            if (entries.TryGetValue(name, out byte[] d)) return d;
            string key = entries.Keys.FirstOrDefault(k => Path.GetFileNameWithoutExtension(k).Equals(Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase));
            return key == null ? null : entries[key];
        }
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            byte[] d = Find(name);
            if (d == null) return null;
            string file = Path.GetFileNameWithoutExtension(name);
            if (type == typeof(Sprite)) return Sprite.Placeholder(file, d);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Placeholder(file, d);
            if (type == typeof(AudioClip)) return new AudioClip { name = file };
            if (type == typeof(U2D.SpriteAtlas)) return new U2D.SpriteAtlas(file, System.Text.Encoding.UTF8.GetString(d));
            return new TextAsset(file, d);
        }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { var r = new AssetBundleRequest { result = LoadAsset(name, type) }; r.Complete(); return r; }
        public T[] LoadAllAssets<T>() where T : Object => entries.Keys.Select(k => LoadAsset(k, typeof(T)) as T).Where(x => x != null).ToArray();
        /// <summary>
        /// The flag is ignored here, while Unity given true also destroys the objects already
        /// loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { open.Remove(this); destroyed = true; }
    }

    public partial class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        public AssetBundle assetBundle => bundle;
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        internal Object result;
        public Object asset => result;
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        public static string ToJson(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj);
    }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public partial class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        /// <summary>A mixer with the named groups (the game's NewAudioMixer: Master, BGM, SE, Voice, …).</summary>
        public AudioMixer(string name, params string[] groupNames)
        {
            this.name = name;
            foreach (string g in groupNames) groups.Add(new AudioMixerGroup { name = g, audioMixer = this });
        }
        /// <summary>
        /// SetFloat always returns true, and GetFloat returns true with 0 for a name never set,
        /// whereas Unity returns false for a parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value) || (value = 0f) == 0f;
        public AudioMixerGroup[] FindMatchingGroups(string subPath) => groups.Where(g => g.name.StartsWith(subPath ?? "") || subPath == "Master").ToArray();
    }
}
