/*
 * Backs the recommended-games panel. OpenURL maps one of two fixed app IDs to a store page URL and
 * opens it. SetLinkItems walks the banner list and splits each banner's scene category on '/'.
 */
using UnityEngine;
using UnityEngine.UI;

//おすすめゲーム
public class OsusumeGameScript : MonoBehaviour
{
    public OsusumeGameScript()
    {
    }
    void Start()
    {
    }
    void Update()
    {
    }
    void SetLinkItems()
    {
        for (int i = 0; i < NBPTMainSystem.bannerGet.banners.Length; i++)
        {
            NBPTMainSystem.BannerData tmpdata = NBPTMainSystem.bannerGet.banners[i];

            string[] scenearg = tmpdata.sceneCategoty.Split('/');
            if (scenearg.Length < 1)
                continue;

            if (scenearg[0] == "link" && scenearg[1] == "00")
            {
            }
        }
    }
    /// <summary>
    /// URLオープン　引数はアプリID
    /// </summary>
    public void OpenURL(string itunesAppId)
    {
        string str = string.Empty;
        // The app ID is compared as text against two fixed values, and each value chooses its own
        // store URL.
        if (itunesAppId == "1147447172")
        {
            str = "market://details?id=com.torrelia.adabana";
        }
        if (itunesAppId == "1183333768")
        {
            str = "market://details?id=com.torrelia.hatsukoi";
        }
        Application.OpenURL(str);
    }
}
