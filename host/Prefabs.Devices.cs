// Prefabs of the device-facing parts: the tap effect (a SpriteStudio particle) and its camera, and
// the player the ad-hoc network test GUI spawns.
using UnityEngine;

namespace Host
{
    public static partial class Prefabs
    {
        static void DevicePrefabs()
        {
            GameObject effect = Scenes.Obj("TapEffect");
            effect.AddComponent<TapEffectPut>();
            Scenes.Obj("particle", effect).AddComponent<Script_SpriteStudio_Root>();
            Resources.Register("Prefab/TapEffect", effect);

            var camera = new GameObject("TapEffectCamera");
            camera.AddComponent<Camera>();
            Resources.Register("Prefab/TapEffectCamera", camera);

            Resources.Register("Prefab/NetworkPlayer", new GameObject("NetworkPlayer"));
        }
    }
}
