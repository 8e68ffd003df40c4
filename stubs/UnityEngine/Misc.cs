// Stand-in for the Unity engine (Unity cannot be had here): sprite atlases (an atlas is a text file, one
// sprite name a line; its sprites are blank placeholders), and the namespaces the game names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.U2D
{
    public partial class SpriteAtlas : Object
    {
        readonly List<Sprite> sprites = new List<Sprite>();
        public SpriteAtlas() { }
        /// <summary>An atlas whose sprites are named one a line in the text.</summary>
        public SpriteAtlas(string name, string spriteNames)
        {
            this.name = name;
            foreach (string n in spriteNames.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                var t = new Texture2D(2, 2) { name = n };
                sprites.Add(Sprite.Create(t, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f)));
            }
        }
        public int spriteCount => sprites.Count;
        public string tag => name;
        public bool isVariant => false;
        // Unity hands back a copy named "<name>(Clone)".
        public Sprite GetSprite(string name)
        {
            Sprite s = sprites.FirstOrDefault(x => x.name == name);
            if (s == null) return null;
            Sprite clone = Sprite.Create(s.texture, s.rect, s.pivot);
            clone.name = name + "(Clone)";
            return clone;
        }
        public int GetSprites(Sprite[] array)
        {
            int n = Math.Min(array.Length, sprites.Count);
            for (int i = 0; i < n; i++) array[i] = GetSprite(sprites[i].name);
            return n;
        }
        public bool CanBindTo(Sprite sprite) => sprites.Any(s => s.name == sprite.name);
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }
    public partial class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        public double time { get; set; }
        public double duration { get; set; }
        public void Play() { state = PlayState.Playing; }
        public void Pause() { state = PlayState.Paused; }
        public void Stop() { state = PlayState.Paused; time = 0; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Assertions
{
    public static class AssertionsInfo { public const bool Enabled = false; }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}
