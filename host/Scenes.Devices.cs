// Device- and SDK-facing parts. The cake/ JSON sample's own scenes are named like the game's
// (Title, Gacha), so its gacha page is offered here as "CakeGacha".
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
        }
    }
}
