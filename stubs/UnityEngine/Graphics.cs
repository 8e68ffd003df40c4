// Stand-in for the Unity engine (Unity cannot be had here): textures, sprites, cameras, renderers and
// audio. Nothing is drawn or played: an image or clip is a blank placeholder keeping its name and size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Loading a texture or sprite keeps only the name and the size read from the image header, and
    /// Sprite.Placeholder wraps such a texture in a sprite that covers it whole with a centred
    /// pivot. EncodeToPNG writes a header that LoadImage reads back. GUI records the labels and
    /// texts of each OnGUI pass and answers a queued Click once, clearing it at the end of the
    /// pass.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color32[Math.Max(0, width * height)];
        }
        public static Texture2D blackTexture => new Texture2D(4, 4) { name = "blackTexture" };

        internal static Texture2D Placeholder(string name, byte[] bytes)
        {
            var t = new Texture2D(2, 2) { name = name };
            t.LoadImage(bytes);
            return t;
        }

        // Reads the size from a PNG or JPEG header; the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            int w = 0, h = 0;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { h = data[i + 5] << 8 | data[i + 6]; w = data[i + 7] << 8 | data[i + 8]; break; }
                    i += 2 + len;
                }
            }
            else return false;
            width = w; height = h; pixels = new Color32[w * h];
            return true;
        }
        public byte[] EncodeToPNG()
        {
            // A minimal PNG header carrying the size, enough for LoadImage to read it back.
            var b = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
            b[16] = (byte)(width >> 24); b[17] = (byte)(width >> 16); b[18] = (byte)(width >> 8); b[19] = (byte)width;
            b[20] = (byte)(height >> 24); b[21] = (byte)(height >> 16); b[22] = (byte)(height >> 8); b[23] = (byte)height;
            return b;
        }
        /// <summary>
        /// ReadPixels and Apply do nothing here, while Unity copies screen pixels into the texture
        /// and uploads them.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTextureDescriptor descriptor => new RenderTextureDescriptor(width, height);
        /// <summary>
        /// Each call makes a new texture and ReleaseTemporary does nothing, unlike Unity, which
        /// pools temporary render textures.
        /// </summary>
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc) => new RenderTexture(desc.width, desc.height, 0);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public struct RenderTextureDescriptor
    {
        public RenderTextureDescriptor(int width, int height) { this.width = width; this.height = height; }
        public int width { get; set; }
        public int height { get; set; }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
        internal static Sprite Placeholder(string name, byte[] bytes)
        {
            Texture2D t = Texture2D.Placeholder(name, bytes);
            return Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
        }
    }

    public partial class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, unlike Unity, which returns null when no shader of
        /// that name is found.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float v) => props[name] = v;
        public void SetColor(string name, Color v) => props[name] = v;
        public void SetTexture(string name, Texture v) => props[name] = v;
    }

    public static class ColorUtility
    {
        // "#RGB", "#RRGGBB", "#RRGGBBAA" or a colour name.
        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = Color.white;
            if (string.IsNullOrEmpty(s)) return false;
            switch (s.ToLowerInvariant())
            {
                case "white": color = Color.white; return true;
                case "black": color = Color.black; return true;
                case "red": color = Color.red; return true;
                case "green": color = Color.green; return true;
                case "blue": color = Color.blue; return true;
                case "yellow": color = Color.yellow; return true;
                case "grey": case "gray": color = Color.gray; return true;
                case "clear": color = Color.clear; return true;
            }
            // Unity also accepts other colour names, such as cyan and magenta, which return false
            // here.
            if (s[0] != '#') return false;
            string h = s.Substring(1);
            if (h.Length == 3 || h.Length == 4) h = string.Concat(System.Linq.Enumerable.Select(h, c => new string(c, 2)));
            if (h.Length == 6) h += "FF";
            if (h.Length != 8 || !uint.TryParse(h, System.Globalization.NumberStyles.HexNumber, null, out uint v)) return false;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public static class Handheld
    {
        /// <summary>Every movie the game asked to play full screen, newest last.</summary>
        public static readonly List<string> PlayedMovies = new List<string>();
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode mode) { PlayedMovies.Add(path); return true; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public partial class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// The point comes back unchanged; Unity projects it through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p;
    }

    public partial class Renderer : Component
    {
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public partial class Font : Object
    {
        public Font() { }
    }

    public partial class GUIStyleState { public Color textColor { get; set; } public Texture2D background { get; set; } }
    public partial class GUIStyle
    {
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    /// <summary>IMGUI, drawn in OnGUI each frame. A button answers true once to the host's click on its label.</summary>
    public static class GUI
    {
        static string click;
        /// <summary>The button labels and the texts drawn in the last OnGUI pass.</summary>
        public static readonly List<string> Buttons = new List<string>(), Texts = new List<string>();
        /// <summary>Clicks the button with this label in the next OnGUI pass.</summary>
        public static void Click(string label) { click = label; }
        internal static void BeginPass() { Buttons.Clear(); Texts.Clear(); }
        internal static void EndPass() { click = null; }
        public static void Label(Rect r, string text, GUIStyle style) { Texts.Add(text); }
        public static bool Button(Rect r, string text)
        {
            Buttons.Add(text);
            if (click != text) return false;
            click = null;
            return true;
        }
        public static string TextArea(Rect r, string text) { Texts.Add(text); return text; }
        public static void DrawTexture(Rect r, Texture image) { }
    }
}
