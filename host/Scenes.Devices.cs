// Device- and SDK-facing parts. The cake/ JSON sample's own scenes are named like the game's
// (Title, Gacha), so its gacha page is offered here as "CakeGacha"; the ad-hoc network test GUI
// (NetworkManager, drawn in OnGUI) as "Network".
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void DeviceScenes()
        {
            Scene("CakeGacha", () =>
            {
                var web = new GameObject("WebTest");
                web.AddComponent<WebTest>();
                web.AddComponent<JsonRequestController>();
                GameObject canvas = Canvas();
                var page = Add<GachapageController>(canvas, ("textGachaResult", Label("GachaResult", canvas)));
                Btn("Gacha1Button", canvas, "1").onClick.AddPersistentListener(page, "DoGacha", 1);
                Btn("Gacha10Button", canvas, "10").onClick.AddPersistentListener(page, "DoGacha", 10);
            });

            Scene("Network", () => Add<NetworkManager>(new GameObject("NetworkManager"),
                ("playerPrefab", Resources.Load<GameObject>("Prefab/NetworkPlayer")), ("spawnObject", new GameObject("Spawn").transform)));
        }
    }
}
