/*
 * Sets up the mini-game result screen from results held in NBPTMainSystem, and lets the player
 * replay or double the reward after an ad. Start picks the main-only or main-plus-event layer and
 * adjusts the layout for the ad-reward and skipped cases. It then shows the point and gauge text
 * and stores the new mission points. After an ad, a static flag makes Update send a skip request
 * and reload this scene with the ad-reward flag set, so Start runs again in that branch. PlayMore
 * fetches mini-game data and then loads the main mini-game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MiniGameResult : MonoBehaviour
{
    /// <summary>テキストの無い時のスペースを埋める用</summary>
    public GameObject textSpaceObject;
    /// <summary>ヒントテキスト</summary>
    public Text tipsText;

    /// <summary>メインストーリーのみであるか</summary>
    public GameObject mainOnlyLayer;
    /// <summary>メインストーリー＋イベントストーリーであるか</summary>
    public GameObject mainAndEventLayer;

    /// <summary>ポップアップ (Lの場合)</summary>
    public GameObject POPUP_LL;
    /// <summary>ポップアップ (Sの場合)</summary>
    public GameObject POPUP_S;

    //********
    /// <summary>メインストーリー＋イベントストーリーである場合（メインストーリー）獲得ポイントテキスト</summary>
    public Text pointText;
    /// <summary>メインストーリー＋イベントストーリーである場合（メインストーリー）獲得スタミナテキスト</summary>
    public Text staminaText;


    //********
    /// <summary>イベントストーリーである場合 獲得ポイントテキスト</summary>
    public Text event_pointText;
    /// <summary>イベントストーリーである場合 獲得イベントポイントテキスト</summary>
    public Text event_eventPointText;
    /// <summary>イベントストーリーである場合 獲得スタミナテキスト</summary>
    public Text event_staminaText;

    /// <summary>もう一度挑戦するボタン</summary>
    public Button playMoreButton;
    /// <summary>報酬２倍ボタン</summary>
    public Button adRewardButton;


    public Button event_PlayMoreButton;
    public Button event_GoEventButton;
    public Button event_AdRewardButton;

    public ShowRewardedVideoScript showRewordedVideoScript;
    public ChangeSceneAsync changeSceneAsync;


    public static bool showRewordedVideoStart = false;
    /// <summary>
    /// Update checks this every frame. Setting it true from anywhere starts AddBonusPoint once on
    /// the next frame.
    /// </summary>
    public static bool addBonusPointStart = false;

    void Start()
    {
        // The filler is shown by default and hidden later only in the ad-reward and skipped cases.
        textSpaceObject.SetActive(true);

        // ミニゲームのストーリー区分 (メインストーリー or イベントストーリーであるかの)判断
        if (NBPTMainSystem.GetJoiningEvent() != null) {
            mainOnlyLayer.SetActive(false);
            mainAndEventLayer.SetActive(true);
        } else {
            mainOnlyLayer.SetActive(true);
            mainAndEventLayer.SetActive(false);
        }

        //Lv戻し獲得時（報酬２倍受領）
        if (MiniGameManager.isAdReward == true) {
            // After an ad reward, the doubling buttons are disabled, both layers move to local Y
            // 240, and the small popup replaces the large one. The skip branch below uses the same
            // layout.
            textSpaceObject.SetActive(false);

            this.adRewardButton.interactable = false;
            this.event_AdRewardButton.interactable = false;

            mainOnlyLayer.transform.SetLocalPositionY(240);
            mainAndEventLayer.transform.SetLocalPositionY(240);

            POPUP_LL.SetActive(false);
            POPUP_S.SetActive(true);
        }

        //スキップした場合
        if(MiniGameManager.isSkip) {
            textSpaceObject.SetActive(false);

            this.playMoreButton.gameObject.SetActive(false);

            mainOnlyLayer.transform.SetLocalPositionY(240);
            mainAndEventLayer.transform.SetLocalPositionY(240);

            POPUP_LL.SetActive(false);
            POPUP_S.SetActive(true);
        } else {
            tipsText.text = NBPTMainSystem.miniGamePlay.tips;
            // Keeps the width and sets the height to the text's preferred height, so the rect
            // grows to fit the tips.
            this.tipsText.rectTransform.sizeDelta = new Vector2(this.tipsText.rectTransform.sizeDelta.x, this.tipsText.preferredHeight);
        }

        //ゲージ数値が「0」の場合はもう一度あそぶ・イベントボタンもう一度あそぶボタン非表示
        if (NBPTMainSystem.miniGameGauge <= 0) {
            // A gauge of zero or below only disables the replay buttons; they stay visible.
            this.playMoreButton.interactable = false;
            this.event_PlayMoreButton.interactable = false;
        }

        /* 通常ストーリーの場合 */
        string pointStr = NBPTMainSystem.GetCurrentScenarioStatus().currentMissionPoint + " → " + NBPTMainSystem.miniGamePlay.mainStoryMissionPoint.ToString();
        /* イベントストーリーの場合 */
        string eventPointStr = NBPTMainSystem.GetEventCurrentMissionPoint () + " → " + NBPTMainSystem.miniGamePlay.eventStoryMissionPoint.ToString();

        //メインストーリー＋イベントストーリーである場合（メインストーリー）獲得ポイントテキストに表示するテキストセット
        this.pointText.text = pointStr;
        //メインストーリー＋イベントストーリーである場合（メインストーリー）獲得スタミナテキストに表示するテキストセット
        this.staminaText.text = NBPTMainSystem.miniGameGauge.ToString();

        //イベントストーリーである場合 獲得ポイントテキストに表示するテキストセット
        this.event_pointText.text = pointStr;
        //イベントストーリーである場合 獲得スタミナテキストに表示するテキストセット
        this.event_staminaText.text = NBPTMainSystem.miniGameGauge.ToString();
        //イベントストーリーである場合 獲得イベントポイントテキストに表示するテキストセット
        this.event_eventPointText.text = eventPointStr;

        //現在のシナリオの現在ミッションポイントを加算
        NBPTMainSystem.SetCurrentScenarioStatus_CurrentMissionPoint( NBPTMainSystem.miniGamePlay.mainStoryMissionPoint );

        // The event point is stored only when it has a value. Both strings above were built before
        // either update, so their left side shows the value before this result. With no event
        // value, its ToString is empty and the event text ends after the arrow.
        if (NBPTMainSystem.miniGamePlay.eventStoryMissionPoint != null) {
            NBPTMainSystem.SetEventCurrentMissionPoint( NBPTMainSystem.miniGamePlay.eventStoryMissionPoint.Value );
        }
    }

    void Update()
    {
        if(addBonusPointStart == true) {
            StartCoroutine(AddBonusPoint());
            addBonusPointStart = false;
        }
    }

    public void ShowAds() {
        if (this.showRewordedVideoScript != null) {
            showRewordedVideoStart = true;
            this.showRewordedVideoScript.ShowRewardedVideo(null);
        }
    }

    IEnumerator AddBonusPoint() {
        var itr = (IEnumerator)null;
        var form = new WWWForm();
        form.AddField("skipCount", 999);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        string storyID = NBPTMainSystem.GetCurrentScenarioStatus().storyID;
        form.AddField("storyID", storyID);
        Debug.Log("storyID : " + storyID);

        string eventStoryID = NBPTMainSystem.GetEventCurrentStoryID();
        form.AddField("eventStoryID", eventStoryID);
        Debug.Log("eventStoryID : " + eventStoryID);

        /* ミニゲーム強制終了スキップ通信 */
        itr = MyWebRequest.Post("user/minigame/play", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
        yield return StartCoroutine(itr);
        if ((bool)itr.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true);  yield break; }

        // Setting the flag before reloading this scene makes the new Start take the ad-reward
        // branch.
        MiniGameManager.isAdReward = true;
        SceneManager.LoadScene("MiniGameResult");

        // LoadScene completes on the next frame, so this line still runs before the scene is
        // replaced.
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    public void PlayMore() {
        // スキップした場合
        if(MiniGameManager.isSkip) {
        } else {
            // データが有るかの確認
            StartCoroutine( PlayMoreCoroutine() );
        }
    }

    IEnumerator PlayMoreCoroutine() {
        NBPTMainSystem.eventSystemObj.SetActive( false );
        var itr = (IEnumerator)null;
        var form = new WWWForm();

        /* ミニゲーム情報取得通信 */
        itr = MyWebRequest.Post("minigame/get", MyWebRequest.ErrorDialogType.YESNO, null, true);
        // The request is sent with no form and a yes/no error dialog. On success, input stays
        // blocked while the main scene loads asynchronously.
        yield return StartCoroutine(itr);
        if ((bool)itr.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true);  yield break; }

        // Clearing the flag keeps the next result screen out of the ad-reward branch.
        MiniGameManager.isAdReward = false;
        this.changeSceneAsync.LoadSceneAsync("MiniGameMain");
    }
}
