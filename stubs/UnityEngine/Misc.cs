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
        // Unity hands back a copy named "<name>(Clone)".
        public Sprite GetSprite(string name)
        {
            Sprite s = sprites.FirstOrDefault(x => x.name == name);
            if (s == null) return null;
            Sprite clone = Sprite.Create(s.texture, s.rect, s.pivot);
            clone.name = name + "(Clone)";
            return clone;
        }
    }
}

// Namespaces that src/ names in `using` lines (Movie, CreateEventRoot_Manager, SceneReplayRoom) but calls
// nothing from; a namespace exists only through a type, so each holds one empty marker.
namespace UnityEngine.Playables { internal static class NamespaceMarker { } }
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}
