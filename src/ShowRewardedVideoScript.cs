/*
 * Registers a callback with Welletec8ADS at Start. When the ad reports a reward, the callback
 * unpauses audio and turns each pending showRewordedVideoStart flag into its grant flag. It
 * re-enables the shared EventSystem object in every case. ShowRewardedVideo grants in the same way
 * without an ad result. ShowRewardedVideoButtonClicked asks the ad singleton to show a video.
 */
using UnityEngine;
using Welletec.Singleton;
using UnityEngine.EventSystems;

public class ShowRewardedVideoScript : MonoBehaviour
{
    // ユーザー／Webサーバー情報
    private int userTotalCredits = 0;

    // Use this for initialization
    void Start()
    {
        Debug.Log("ShowRewardedVideoScript Start called");

        Welletec8ADS.Instance.setRewardCallBack(new System.Action<string>((obj) =>
        {
            // Only the VideoAdCanSendReward message grants rewards; any other message still
            // reactivates the EventSystem object so UI input resumes.
            if (obj.Equals(Welletec8ADS.VideoAdCanSendReward))
            {
                AudioManager.Instance.UnPauseAllAudio();
                // Clears the request flag and sets the grant flag, so only a manager that asked
                // gets a reward, once per request.
                if (FragmentManager.showRewordedVideoStart == true)
                {
                    FragmentManager.showRewordedVideoStart = false;
                    FragmentManager.addFragmentStart = true;
                }
                if (LoginBonusManager.showRewordedVideoStart == true)
                {
                    LoginBonusManager.showRewordedVideoStart = false;
                    LoginBonusManager.addBonusItemStart = true;
                }
                if (MiniGameResult.showRewordedVideoStart == true)
                {
                    MiniGameResult.showRewordedVideoStart = false;
                    MiniGameResult.addBonusPointStart = true;
                }
                // Reactivates UI input after the ad.
                NBPTMainSystem.eventSystemObj.SetActive(true);
            }
            else
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
            }
        }));



    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {

    }

    /// <summary>
    /// リワードビデオ広告表示用ボタンがクリックされた時
    /// </summary>
    public void ShowRewardedVideoButtonClicked()
    {
        Debug.Log("ShowRewardedVideoButtonClicked");
        // Asks the ad singleton to show a video; the reward arrives later through the callback
        // registered in Start.
        Welletec8ADS.Instance.ReadyVideoAdShow(true);

    }
    /// <summary>
    /// リワードビデオ広告表示
    /// </summary>
    public void ShowRewardedVideo(string PlacementName = null)
    {
        // Repeats the callback's reward branch directly, with no check of any ad result.
        AudioManager.Instance.UnPauseAllAudio();
        if (FragmentManager.showRewordedVideoStart == true)
        {
            FragmentManager.showRewordedVideoStart = false;
            FragmentManager.addFragmentStart = true;
        }
        if (LoginBonusManager.showRewordedVideoStart == true)
        {
            LoginBonusManager.showRewordedVideoStart = false;
            LoginBonusManager.addBonusItemStart = true;
        }
        if (MiniGameResult.showRewordedVideoStart == true)
        {
            MiniGameResult.showRewordedVideoStart = false;
            MiniGameResult.addBonusPointStart = true;
        }
        NBPTMainSystem.eventSystemObj.SetActive(true);
        Debug.Log("ShowRewardedVideo");
    }

    // ---------------------------------------------------------------------
    // リワードビデオ広告の状態が変化した際のイベント
    // ---------------------------------------------------------------------
    // 広告が使用可能かどうかの状態を受信します
    private void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {
        Debug.Log("I got RewardedVideoAvailabilityChangedEvent, value = " + canShowAd);

        // The true branch has no statements; this handler only logs.
        if (canShowAd)
        {
            // アプリ起動時、広告の配信が開始された時、広告の表示が終わり次に配信する広告の準備ができた時のどれかで発火
            //  このイベントが発火したらリワードビデオ広告の表示が可能
            //（Video今がおすすめですボタンが押せるようになる）
        }
    }

    // リワードビデオ広告が開いたときの処理
    private void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("I got RewardedVideoAdOpenedEvent");
    }
}
