/*
 * Fills the login bonus popup with today's reward and the rewards for the next few days, and
 * grants an extra reward after a rewarded ad. The rewards come from two server-supplied lists: a
 * fixed run of days, then a loop list that repeats for every later day. Images are found by file
 * name in a main sprite atlas, with an initial-data atlas as the fallback. When a static flag is
 * set, Update starts a chain of three requests. On success, the chain shows the received item,
 * swaps the popups and stores a preference so the extra-reward button stays hidden on later
 * launches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class LoginBonusManager : MonoBehaviour
{
    public GameObject watchPOPObj;
    public GameObject watchedPOPObj;
    public ShowRewardedVideoScript showRewordedVideoScript;

    public Image todayLoginBonusImage;
    public Text loginBonusText;
    public Text loginBonusNumText;

    public Image[] sinceTomorrowLoginBonusImage;
    public Text[] sinceTomorrowLoginBonusNumText;

    public Image rewardItemImage;
    public Text rewardText;
    public Text rewardNumText;

    public Button getMore;

    public static bool showRewordedVideoStart = false;
    /// <summary>
    /// Update checks this every frame. Setting it true from anywhere starts AddBonusItem once on
    /// the next frame.
    /// </summary>
    public static bool addBonusItemStart = false;

    void Awake() {
        SetLoginBonusPOP();

        // A nonzero stored value means the ad reward was already taken. AddBonusItem writes 1 here
        // on success.
        if (PlayerPrefs.GetInt("nbpt_loginbonus_ad_reward", 0) != 0) {
            getMore.gameObject.SetActive(false);
        }
    }

    void Start()
    {
    }

    void Update()
    {
        if (addBonusItemStart == true) {
            StartCoroutine(AddBonusItem());
            addBonusItemStart = false;
        }

    }

    public void ShowAds() {
        if (this.showRewordedVideoScript != null) {
            showRewordedVideoStart = true;
            this.showRewordedVideoScript.ShowRewardedVideo("LoginBonus");
        }
    }


    /// <summary>
    /// ログインボーナスポップアップの表示設定
    /// </summary>
    public void SetLoginBonusPOP() {
        int loginBonusDaysIndex = 0;
        string imageFilename = string.Empty;

        // currentDay is 1-based, so day 1 maps to loginBonus element 0.
        loginBonusDaysIndex = NBPTMainSystem.loginBonusGet.currentDay.Value;

        if (loginBonusDaysIndex <= NBPTMainSystem.loginBonusGet.loginBonus.Length) {
            // Only the file name without folder or extension is kept, because atlas sprites are
            // fetched by name.
            imageFilename = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginBonus[loginBonusDaysIndex - 1].presentImagePath);
            loginBonusText.text = NBPTMainSystem.loginBonusGet.loginBonus[loginBonusDaysIndex - 1].presentDescription;
            if (NBPTMainSystem.loginBonusGet.loginBonus[loginBonusDaysIndex - 1].itemCount != null) {
                loginBonusNumText.text = "×" + NBPTMainSystem.loginBonusGet.loginBonus[loginBonusDaysIndex - 1].itemCount.Value;
            } else {
                loginBonusNumText.text = string.Empty;
            }
        } else {
            // Days past the fixed list cycle through loginLoop. With 7 fixed days and 3 loop
            // entries, day 8 gives 1 and uses loop element 0. Day 10 gives 0, which is turned into
            // 3, so loop element 2 is used.
            int loopLogin = ( loginBonusDaysIndex - NBPTMainSystem.loginBonusGet.loginBonus.Length ) % NBPTMainSystem.loginBonusGet.loginLoop.Length;

            if (loopLogin == 0) {
                loopLogin = NBPTMainSystem.loginBonusGet.loginLoop.Length;
            }

            imageFilename = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginLoop[loopLogin - 1].presentImagePath);
            loginBonusText.text = NBPTMainSystem.loginBonusGet.loginLoop[loopLogin - 1].presentDescription;
            if (NBPTMainSystem.loginBonusGet.loginLoop[loopLogin - 1].itemCount != null) {
                loginBonusNumText.text = "×" + NBPTMainSystem.loginBonusGet.loginLoop[loopLogin - 1].itemCount.Value;
            } else {
                loginBonusNumText.text = string.Empty;
            }
        }

        //********
        Sprite todayBonusSprite = null;

        // The main atlas is tried first. The initial-data atlas is used only if the main atlas is
        // missing or lacks the sprite. If neither has it, the image gets a null sprite.
        if (SpriteAtlasManager.spriteAtlas != null) {
            todayBonusSprite = SpriteAtlasManager.spriteAtlas.GetSprite(imageFilename);
        }
        if (todayBonusSprite == null && SpriteAtlasManager.spriteAtlas_InitialData != null) {
            todayBonusSprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(imageFilename);
        }

        todayLoginBonusImage.sprite = todayBonusSprite;

        //********
        for (int i = 0; i < sinceTomorrowLoginBonusImage.Length; i++) {
            // Slot i shows the day i + 1 after today. With today as day 6 and 7 fixed days, slot 0
            // shows fixed day 7 and slot 1 wraps to loop element 0.
            int tmpDays = loginBonusDaysIndex + i + 1;

            if (tmpDays <= NBPTMainSystem.loginBonusGet.loginBonus.Length) {
                imageFilename = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginBonus[tmpDays - 1].presentImagePath);
                if (NBPTMainSystem.loginBonusGet.loginBonus[tmpDays - 1].itemCount != null) {
                    sinceTomorrowLoginBonusNumText[i].text = "×" + NBPTMainSystem.loginBonusGet.loginBonus[tmpDays - 1].itemCount.Value;
                } else {
                    sinceTomorrowLoginBonusNumText[i].text = string.Empty;
                }
            } else {
                int loopLogin = ( tmpDays - NBPTMainSystem.loginBonusGet.loginBonus.Length ) % NBPTMainSystem.loginBonusGet.loginLoop.Length;

                if (loopLogin == 0) {
                    loopLogin = NBPTMainSystem.loginBonusGet.loginLoop.Length;
                }

                imageFilename = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginLoop[loopLogin - 1].presentImagePath);
                if (NBPTMainSystem.loginBonusGet.loginLoop[loopLogin - 1].itemCount != null) {
                    sinceTomorrowLoginBonusNumText[i].text = "×" + NBPTMainSystem.loginBonusGet.loginLoop[loopLogin - 1].itemCount.Value;
                } else {
                    sinceTomorrowLoginBonusNumText[i].text = string.Empty;
                }
            }

            //********
            Sprite tomorrowSprite = null;

            if (SpriteAtlasManager.spriteAtlas != null) {
                tomorrowSprite = SpriteAtlasManager.spriteAtlas.GetSprite(imageFilename);
            }
            if (tomorrowSprite == null && SpriteAtlasManager.spriteAtlas_InitialData != null) {
                tomorrowSprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(imageFilename);
            }

            sinceTomorrowLoginBonusImage[i].sprite = tomorrowSprite;
        }
    }

    IEnumerator AddBonusItem() {
        // Input is blocked for the whole chain and re-enabled on every failure path and at the
        // end.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        var itr = (IEnumerator)null;
        var form = new WWWForm();

        /* 広告視聴完了応答通信 */
        form = new WWWForm();
        form.AddField("presentID", "login_reward_item001");
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        itr = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
        yield return StartCoroutine(itr);
        // A failure here leaves the watch popup showing and the stored preference unset.
        if ((bool)itr.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true);  yield break; }

        /* 報酬受領通信 */
        form = new WWWForm();
        // The present ID is taken from NBPTMainSystem.presentAdd and is read only after the add
        // request has succeeded.
        form.AddField("presentID", NBPTMainSystem.presentAdd.presentID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        itr = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
        yield return StartCoroutine(itr);
        if ((bool)itr.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true);  yield break; }

        /* UserStatus取得通信 */
        itr = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, isMustGet: true);
        yield return StartCoroutine(itr);
        if ((bool)itr.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true);  yield break; }

        Sprite rewardSprite = null;
        // Only the first item of the received present is shown. Its count text is left empty when
        // amount is null.
        string imageFilename = Path.GetFileNameWithoutExtension(NBPTMainSystem.presentAdd.items[0].itemImagePath);
        Debug.Log(imageFilename);

        if (SpriteAtlasManager.spriteAtlas != null) {
            rewardSprite = SpriteAtlasManager.spriteAtlas.GetSprite(imageFilename);
        }
        if (rewardSprite == null && SpriteAtlasManager.spriteAtlas_InitialData != null) {
            rewardSprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(imageFilename);
        }

        rewardItemImage.sprite = rewardSprite;

        rewardText.text = NBPTMainSystem.presentAdd.presentDescription;
        if (NBPTMainSystem.presentAdd.items[0].amount == null) {
            rewardNumText.text = string.Empty;
        } else {
            rewardNumText.text = "×" + NBPTMainSystem.presentAdd.items[0].amount.Value;
        }

        watchPOPObj.SetActive(false);
        watchedPOPObj.SetActive(true);

        // Save writes the flag to storage at once, so the extra-reward button stays hidden on the
        // next Awake.
        PlayerPrefs.SetInt("nbpt_loginbonus_ad_reward", 1);
        PlayerPrefs.Save();

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }
}
