// The story player's prefabs: the choice panels, the eye-catch, the system menus and the character body and face.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Prefabs
    {
        static void MainPrefabs()
        {
            GameObject SystemMenuPanel(bool replay)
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

            // Choice panels for two and three choices (the Main scene's _selectprefab list).
            for (int n = 2; n <= 3; n++)
            {
                GameObject panel = Scenes.Obj("Select" + n);
                for (int i = 0; i < n; i++) Scenes.Btn("SelectButton" + i, panel, "");
                Resources.Register("Prefab/Main/Select" + n, panel);
            }
            // The eye-catch of [aicatch]: it spawns its particles into its own layer, then removes itself.
            GameObject aiCatch = Scenes.Obj("AiCatch");
            GameObject particles = Scenes.Obj("Particles", aiCatch);
            Scenes.Add<AiCatch>(aiCatch, ("particleObj", Scenes.Obj("Particle", aiCatch, false)), ("targetLayer", particles));
            Resources.Register("Prefab/Main/AiCatch", aiCatch);
            Resources.Register("Prefab/SystemMenuPanel", SystemMenuPanel(false));
            Resources.Register("Prefab/SystemMenuPanel_ReplayMode", SystemMenuPanel(true));

            // Ren's body (chara_info: ren_uniform_front.prefab) and face with its cheek (ren_face.prefab).
            GameObject body = Scenes.Obj("ren_uniform_front");
            body.AddComponent<CanvasGroup>();
            Scenes.Obj("base", body).AddComponent<Image>();
            Resources.Register("chara/ren_uniform_front", body);
            GameObject face = Scenes.Obj("ren_face");
            Scenes.Add<ChangeFace>(face, ("type", ChangeFace.Type.BaseChild));
            GameObject cheek = Scenes.Obj("cheek", face);
            cheek.AddComponent<Image>();
            Scenes.Add<ChangeCheek>(cheek, ("_base", true));
            Resources.Register("chara/ren_face", face);
        }
    }
}
