/*
 * Shows a screen where watching a rewarded ad grants a coin fragment and then starts a cooldown
 * before the next watch. Awake loads the stored recovery time, marks the fragment image that
 * matches the user's fragment count, and runs TimeCheck. Each frame, TimeCheck switches between
 * the watch button with normal character art and a countdown with cooldown art. After an ad, a
 * static flag makes Update start three server requests: register the present, use it, and refresh
 * user status. Only when all three succeed does it redraw the fragments, renew the recovery time
 * and open a popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class FragmentManager : MonoBehaviour
{
    public Button watchButton;
    /// <summary>リキャスト中表示用時間フレームオブジェクト</summary>
    public GameObject timeFrame;
    /// <summary>時間フレームのテキスト</summary>
    public Text timeFrameText;

    public GameObject[] FragmentObjects;
    public GameObject[] POPUPFragmentObjects;
    public GameObject popUpObject_SS;
    public GameObject popUpObject_L;
    public Text LeftText;
    public Text RightText;
    public ShowRewardedVideoScript showRewordedVideoScript;

    /// <summary>キャラクターを表示する際に使用しているレイヤー</summary>
    public GameObject charaLayerObj;
    /// <summary>キャラクターの画像オブジェクト・クールタイム時以外</summary>
    public GameObject[] charaImageObj;
    /// <summary>キャラクターのコメントオブジェクト・クールタイム時以外</summary>
    public GameObject[] charaCommentObj;

    /// <summary>クールタイム中に使用しているレイヤー</summary>
    public GameObject CoolTimeLayerObj;
    /// <summary>キャラクターの画像オブジェクト・クールタイム時</summary>
    public GameObject[] charaCoolTimeImageObj;
    /// <summary>キャラクターのコメントオブジェクト・クールタイム時</summary>
    public GameObject[] charaCommentCoolTimeObj;

    public static bool showRewordedVideoStart = false;
    /// <summary>
    /// Update checks this every frame. Setting it true from anywhere runs AddFragment once on the
    /// next frame, and Update then clears it.
    /// </summary>
    public static bool addFragmentStart = false;

    //FragmentObjectsのインデックス用変数
    public static int fragmentCount = 0;

    private DateTime recoveryTime;              // 回復可能な時刻

    /// <summary>
    /// True while the cooldown is running, as decided by the branch TimeCheck last took. PlayVoice
    /// reads it to pick which voice to play.
    /// </summary>
    private bool isCool = false;

    private int prevFragmentCount = -1;

    void Awake() {
        // 欠片リキャスト判断用
        recoveryTime = NBPTMainSystem.GetWatchRecoveryTime_FREE();

        CheckFragment();
        // TimeCheck must run before PlayVoice so that isCool already matches the cooldown state
        // when the voice is chosen.
        TimeCheck();

        PlayVoice();
    }

    void Update()
    {
        if(addFragmentStart == true) {
            AddFragment();
            addFragmentStart = false;
        }

        TimeCheck();
    }

    /// <summary>
    /// リキャストタイムの経過確認
    /// </summary>
    private void TimeCheck() {
        // 欠片リキャスト判断用
        TimeSpan timeSpan = recoveryTime - System.DateTime.Now;

        // The span is negative only once the recovery time has passed, so a span of exactly zero
        // still counts as cooling down.
        if ( timeSpan.TotalMinutes < 0 ) {
            // リキャスト前状態
            isCool = false;

            this.watchButton.gameObject.SetActive( true );
            this.timeFrame.SetActive( false );

            /* チャット用 */
            this.charaLayerObj.SetActive(true);
            this.CoolTimeLayerObj.SetActive(false);
            // The four per-character arrays share one index, so each must be at least as long as
            // charaImageObj. With selectCharaNumber 2, only element 1 of the normal image and
            // comment is shown, and every cooldown element is hidden.
            for (int i = 0; i < charaImageObj.Length; i++) {
                if (i == NBPTMainSystem.selectCharaNumber - 1) {
                    this.charaImageObj[i].SetActive(true);
                    this.charaCommentObj[i].SetActive(true);
                    this.charaCoolTimeImageObj[i].SetActive(false);
                    this.charaCommentCoolTimeObj[i].SetActive(false);
                } else {
                    this.charaImageObj[i].SetActive(false);
                    this.charaCommentObj[i].SetActive(false);
                    this.charaCoolTimeImageObj[i].SetActive(false);
                    this.charaCommentCoolTimeObj[i].SetActive(false);
                }
            }
        } else {
            // リキャスト中
            isCool = true;

            /* チャット用 */
            this.charaLayerObj.SetActive(false);
            this.CoolTimeLayerObj.SetActive(true);
            for (int i = 0; i < charaImageObj.Length; i++) {
                if (i == NBPTMainSystem.selectCharaNumber - 1) {
                    this.charaCoolTimeImageObj[i].SetActive(true);
                    this.charaCommentCoolTimeObj[i].SetActive(true);
                    this.charaImageObj[i].SetActive(false);
                    this.charaCommentObj[i].SetActive(false);
                } else {
                    this.charaCoolTimeImageObj[i].SetActive(false);
                    this.charaCommentCoolTimeObj[i].SetActive(false);
                    this.charaImageObj[i].SetActive(false);
                    this.charaCommentObj[i].SetActive(false);
                }
            }

            this.watchButton.gameObject.SetActive( false );
            this.timeFrame.SetActive( true );

            // Hours is the hour part of the span, not its total hours, so whole days are dropped.
            // A span of 1 day 2 h 5 min shows 02 and 05.
            this.timeFrameText.text = timeSpan.Hours.ToString( "00" ) + " 小时 " + timeSpan.Minutes.ToString( "00" ) + " 分";
        }
    }

    public void ShowAds() {
        if (this.showRewordedVideoScript != null) {
            showRewordedVideoStart = true;
            this.showRewordedVideoScript.ShowRewardedVideo("FREE");
        }
    }

    public void AddFragment() {
        StartCoroutine( AddFragmentCoroutine() );
    }

    public IEnumerator AddFragmentCoroutine() {
        // Input is blocked for the whole request chain. Each failure path, and the successful end
        // of AddFragmentCoroutine2, turns it back on.
        NBPTMainSystem.eventSystemObj.SetActive( false );

        var itr = (IEnumerator)null;

        /* 広告視聴完了応答通信 */
        var form = new WWWForm();
        form.AddField("presentID", "free_reward_item001");
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        itr = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
        yield return StartCoroutine(itr);
        // The inner request leaves a bool in Current. False means it failed, so input is restored
        // and the chain stops.
        if ((bool)itr.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true);  yield break; }

        /* 報酬受領通信 */
        StartCoroutine(AddFragmentCoroutine2());
        yield break;
    }

    private IEnumerator AddFragmentCoroutine2() {
        var itr = (IEnumerator)null;

        /* 報酬受領通信 */
        var form = new WWWForm();
        // The ID comes from NBPTMainSystem.presentAdd rather than a literal, and it is read only
        // after the add request has succeeded.
        form.AddField("presentID", NBPTMainSystem.presentAdd.presentID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        itr = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
        yield return StartCoroutine(itr);
        if ((bool)itr.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true);  yield break; }

        /* UserStatus取得通信 */
        itr = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, isMustGet: true);
        yield return StartCoroutine(itr);
        if ((bool)itr.Current == false) { NBPTMainSystem.eventSystemObj.SetActive(true);  yield break; }

        CheckFragment();

        NBPTMainSystem.UpdateWatchRecoveryTime_FREE();

        // Reading the time again after renewing it lets the next TimeCheck switch the screen to
        // the countdown.
        recoveryTime = NBPTMainSystem.GetWatchRecoveryTime_FREE();

        // A fragment count of zero after the reward is shown as a completed coin, so with 5 coins
        // the large popup reads 4 and 5. Any other count opens the small popup instead.
        if (NBPTMainSystem.userStatus.coinFragments == 0) {
            this.LeftText.text = (NBPTMainSystem.userStatus.coin.Value - 1).ToString();
            this.RightText.text = NBPTMainSystem.userStatus.coin.Value.ToString();

            this.popUpObject_L.SetActive(true);
        } else {
            this.popUpObject_SS.SetActive(true);
        }

        NBPTMainSystem.eventSystemObj.SetActive(true);
        yield break;
    }

    public void CheckFragment() {
        for (int i = 0; i < FragmentObjects.Length; i++) {
            // Only the pair at index coinFragments is shown. With a count of 2, element 2 is
            // active and the rest are hidden; a count at or past the array length hides all of
            // them. POPUPFragmentObjects must be at least as long as FragmentObjects.
            if (i == NBPTMainSystem.userStatus.coinFragments) {
                FragmentObjects[i].SetActive(true);
                POPUPFragmentObjects[i].SetActive(true);
            } else {
                FragmentObjects[i].SetActive(false);
                POPUPFragmentObjects[i].SetActive(false);
            }
        }
    }

    public void PlayVoice() {
        int voiceType = 0;

        if (isCool == true) {
            voiceType = 1;
        }

        // The inner index is 0 for the normal voice and 1 for the cooldown voice of the chosen
        // character.
        AudioManager.Instance.PlayVoiceStart(NBPTMainSystem.cmVoiceArray[NBPTMainSystem.selectCharaNumber-1][voiceType]);
    }
}
