// The system menu the story player opens over Main (the story player's area builds the same panel).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        static void PadPrefabs()
        {
            Resources.Register("Prefab/SystemMenuPanel", SystemMenu(false));
            Resources.Register("Prefab/SystemMenuPanel_ReplayMode", SystemMenu(true));
        }

        // Back to the title (or, replaying, to the replay room) and the settings.
        static GameObject SystemMenu(bool replay)
        {
            GameObject root = Scenes.Obj("SystemMenuPanel");
            root.AddComponent<CanvasGroup>();
            var menu = Scenes.Add<SystemMenu>(root, ("showtime", 300), ("hidetime", 300), ("pushEffectObj", new GameObject[0]));
            Button back = replay ? Scenes.Btn("ReplayRoomButton", root, "Scene replay") : Scenes.Btn("TitleButton", root, "Title");
            back.onClick.AddPersistentListener(menu, "LoadScene", replay ? "SceneReplayRoom" : "Title");
            Scenes.Btn("ConfigButton", root, "Config").onClick.AddPersistentListener(menu, "Config");
            menu.firstFocus = back;
            return root;
        }
    }
}
