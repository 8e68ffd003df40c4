/*
 * Builds two swipeable banner carousels from the server banner list before the scene starts.
 * InitBanner drops disabled entries and sorts the rest by the first segment of their scene path,
 * into an event list and a trade/gacha list. For each list it loads one sprite per entry and
 * builds a parallel array of jump targets. Each ScrollSpriteChange gets both arrays in the same
 * order, so clicking sprite i loads target i. A carousel whose list is empty is hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class BannerManager : MonoBehaviour {

    public GameObject eventBanner;
    public GameObject banner;

    public ScrollSpriteChange scrollSpriteChange_Banner;
    public ScrollSpriteChange scrollSpriteChange_EventBanner;

    /// <summary>
    /// Enabled trade and gacha banners in server order; index i here becomes sprite index i and
    /// target index i.
    /// </summary>
    private List<NBPTMainSystem.BannerData> bannerDataList = new List<NBPTMainSystem.BannerData>();
    /// <summary>
    /// Enabled event banners, also kept in server order.
    /// </summary>
    private List<NBPTMainSystem.BannerData> eventBannerDataList = new List<NBPTMainSystem.BannerData>();

    // Use this for initialization
    void Awake () {
        // Awake runs before any Start, so the carousels have their sprites before their own Start
        // reads sprites[spritesNo].
        InitBanner();
    }
	
	void Start () {
		
	}

    void Update()
    {

    }

    void InitBanner()
    {
        // Clearing first keeps a repeated call from adding duplicate entries.
        bannerDataList.Clear();
        eventBannerDataList.Clear();

        for (int i = 0; i < NBPTMainSystem.bannerGet.banners.Length; i++)
        {
            NBPTMainSystem.BannerData bannerData = NBPTMainSystem.bannerGet.banners[i];

            // An enable value of 0 leaves the banner out of both carousels.
            if(bannerData.enable == 0)
            {
                continue;
            }

            // A leading slash leaves an empty first segment, so the category comes from the second
            // one: "/gacha/5" splits to {"", "gacha", "5"} and gives "gacha".
            string[] splitString = bannerData.scene.Split('/');
            string category = string.Empty;
            if (splitString[0] != string.Empty)
            {
                category = splitString[0];
            }
            else
            {
                category = splitString[1];
            }

            switch (category)
            {
                case "event":
                    eventBannerDataList.Add(bannerData);
                    break;
                case "trade":
                case "gacha":
                    bannerDataList.Add(bannerData);
                    break;
                // Any other category is dropped and never shown.
                default:
                    break;
            }
        }



        Sprite[] sprites = null;
        string[] changeScene = null;

        if (bannerDataList.Count != 0)
        {
            sprites = new Sprite[bannerDataList.Count];
            changeScene = new string[bannerDataList.Count];

            for (int i = 0; i < bannerDataList.Count; i++)
            {
                sprites[i] = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(bannerDataList[i].imagePath));
                // Empty segments are removed here, so "/trade/3" becomes {"trade", "3"} and index
                // 0 holds the category.
                string[] splitString = bannerDataList[i].scene.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                string category = string.Empty;
                if (splitString[0] != string.Empty)
                {
                    category = splitString[0];
                }
                else
                {
                    category = splitString[1];
                }
                Debug.Log("category = " + category);
                switch (category)
                {
                    case "trade":
                        changeScene[i] = "Trade";
                        break;
                    case "gacha":
                        changeScene[i] = "Gacha";
                        break;
                    default:
                        break;
                }

                // Up to two more segments are appended. For example, "gacha/7/a,b" yields
                // "Gacha/7/a,b", which BannerClick splits back into scene, jump ID and character
                // IDs.
                if (splitString.Length >= 2)
                {
                    changeScene[i] += "/" + splitString[1];
                }
                if (splitString.Length >= 3)
                {
                    changeScene[i] += "/" + splitString[2];
                }
            }
            scrollSpriteChange_Banner.SetSprites(sprites);
            scrollSpriteChange_Banner.SetChangeSceneList(changeScene);

            // Shown only when at least one trade or gacha banner exists.
            banner.SetActive(true);
        }
        else
        {
            banner.SetActive(false);
        }

        if (eventBannerDataList.Count != 0)
        {
            sprites = new Sprite[eventBannerDataList.Count];
            changeScene = new string[eventBannerDataList.Count];
            for (int i = 0; i < eventBannerDataList.Count; i++)
            {
                string[] splitString = eventBannerDataList[i].scene.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);

                sprites[i] = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(eventBannerDataList[i].imagePath));
                // Event targets always use the Event scene; only the second and third path
                // segments carry over.
                changeScene[i] = "Event";

                if (splitString.Length >= 2)
                {
                    changeScene[i] += "/" + splitString[1];
                }
                if (splitString.Length >= 3)
                {
                    changeScene[i] += "/" + splitString[2];
                }
            }
            // Both arrays are handed over together so their indices stay aligned with each other.
            scrollSpriteChange_EventBanner.SetSprites(sprites);
            scrollSpriteChange_EventBanner.SetChangeSceneList(changeScene);
            eventBanner.SetActive(true);
        }
        else
        {
            eventBanner.SetActive(false);
        }
    }
}
