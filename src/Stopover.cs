/*
 * Runs a loading stopover between two screens. The caller sets the static nextScene (and
 * nowloading, if the overlay should show) before this scene opens. Start resets the progress
 * display and launches StopOverFunc. That coroutine posts a sequence of server requests chosen by
 * nextScene, and it may rewrite nextScene to a different destination along the way. It then sends
 * a shared user/status request and, if that succeeds, loads the final scene asynchronously while a
 * gauge and percentage text show progress. The shared eventSystemObj is switched off during the
 * sequence and switched back on at failure exits or after the new scene is allowed to activate.
 */
using UnityEngine;
using System.Collections;
using System;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityEngine.Networking;


/// <summary>
/// Start writes to text straight away and the loading loop writes to gaugeMaskScript, so both must
/// be assigned in the inspector before this scene is used.
/// </summary>
public class Stopover : MonoBehaviour
{
    /// <summary>
    /// Destination requested by the caller. StopOverFunc reads it to pick a branch and may
    /// overwrite it with the scene that actually loads; for example, MyPage can become ChangeName,
    /// Main, Story or LoginBonus.
    /// </summary>
    public static string nextScene;
    /// <summary>
    /// One-shot request to keep the NowLoading overlay visible. Start hides the overlay while this
    /// is false and then clears it, so a caller must set it to true again before each stopover that
    /// should show the overlay.
    /// </summary>
    public static bool nowloading = false;
    /// <summary>
    /// Optional overlay object; Start only hides it when it is assigned.
    /// </summary>
    [SerializeField] private GameObject NowLoading;
    private bool isProcessing = false;

    //ロードクラス
    private AsyncOperation loadsceneasync;

    // ロード%
    public Text text;

    /// <summary>
    /// Receives the load progress from 0 up to just under 0.9 while loading, then 1 once loading is
    /// ready to activate.
    /// </summary>
    public GaugeMaskScript gaugeMaskScript;

    /// <summary>
    /// Prepares the display and frees memory before the request sequence starts, so the garbage
    /// collection runs while nothing is loading yet.
    /// </summary>
    void Start()
	{
        // Shows 0% so the label never displays a leftover value before the first progress update.
        text.text = "0" + "%";
        // The overlay is hidden unless the previous scene asked for it. The flag is then cleared
        // whatever its value, so the request holds for this one stopover only.
        if (nowloading == false && NowLoading != null)
        {
            NowLoading.SetActive(false);
        }
        nowloading = false;

        //メモリあふれ防止
        System.GC.Collect();

        // The coroutine owns every request and the scene load; Start returns right after launching
        // it.
        StartCoroutine(StopOverFunc());
	}

    /// <summary>
    /// One-shot switch. When true (the default), each stopover resets the ChangeSceneAsync return
    /// scene. A caller can set it to false to keep that state for a single stopover, and the
    /// coroutine puts it back to true so the next stopover resets again.
    /// </summary>
    public static bool isChangeSceneAsyncResetReturnScene = true;
    IEnumerator StopOverFunc()
    {
        // The instance is created only to call ResetReturnScene.
        ChangeSceneAsync csa = new ChangeSceneAsync();
        if (isChangeSceneAsyncResetReturnScene)
        {
            csa.ResetReturnScene();
        }else
        {
            isChangeSceneAsyncResetReturnScene = true;
        }

        // The asset bundle data cache is cleared on every pass, before any branch runs.
        MyAssetBundleManager.LoadedDataCacheClear();

        IEnumerator ie = null;

        // For MyPage, the time check finishes before input is blocked and before any MyPage
        // request is sent.
        if (nextScene == "MyPage") //次のシーンがマイページだったら
        {
            yield return ApplicationManager.Instance.TimeCheckCoroutine();
        }

        // Input stays blocked from here until a failure exit below turns it back on, or until the
        // target scene has been allowed to activate.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // Scenes not listed here skip straight to the shared user/status request and are loaded
        // unchanged.
        switch (nextScene)
        {
            // The full MyPage preparation runs only while isTopToMyPageFirst is set; otherwise the
            // branch does nothing and the scene loads after the status refresh.
            case "MyPage":
                {
                    if (!NBPTMainSystem.isTopToMyPageFirst)
                    {
                        break;
                    }

                    // Each Post returns an enumerator that is run as a nested coroutine; the yield
                    // waits for the request to finish before the next step.
                    ie = MyWebRequest.Post("character/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    // Reports a side story that just finished. The lang field is the part of
                    // Config.GetLanguage() after the first underscore, so a value like "xx_YY"
                    // sends "YY".
                    if (NBPTMainSystem.isSideStoryPlay)    //サイドストーリーを再生したら
                    {
                        WWWForm data = new WWWForm();
                        data.AddField("sideStoryID", NBPTMainSystem.sideStoryFinish_Post.sideStoryID);
                        data.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("user/sidestory/finish", MyWebRequest.ErrorDialogType.OK_RETRY, data);
                        yield return StartCoroutine(ie);

                        NBPTMainSystem.isSideStoryPlay = false;

                        // When the finished story is main_digest_01, the player goes to ChangeName
                        // in prologue mode. The break skips the rest of the branch, including the
                        // reset of isTopToMyPageFirst, so the full sequence runs again on the next
                        // MyPage visit.
                        if (NBPTMainSystem.sideStoryFinish_Post.sideStoryID == "main_digest_01")
                        {
                            NBPTMainSystem.isPrologue = true;
                            nextScene = "ChangeName";
                            break;
                        }
                    }

                    // The side story list is refreshed so GetSideStoryData can see whether
                    // main_digest_01 has been read.
                    ie = MyWebRequest.Post("user/sidestory/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    NBPTMainSystem.SideStoryData sd = NBPTMainSystem.GetSideStoryData("main_digest_01");

                    // An unread main_digest_01 is started at once. The destination becomes Main,
                    // with ADVManager told to return to MyPage, and the remaining MyPage requests
                    // are skipped.
                    if (sd != null && sd.read != true)
                    {
                        NBPTMainSystem.isSideStoryPlay = true;
                        NBPTMainSystem.isPrologue = true;
                        WWWForm data = new WWWForm();
                        data.AddField("sideStoryID", sd.sideStoryID);
                        data.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("user/sidestory/start", MyWebRequest.ErrorDialogType.OK_RETRY, data);
                        yield return StartCoroutine(ie);

                        ADVManager.returnScene = "MyPage";
                        nextScene = "Main";

                        break;
                    }

                    // Story status must be loaded before CheckMainScenarioAllReaded can judge
                    // whether main_story_common is fully read.
                    ie = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    //common-mainストーリーストーリー情報を取得
                    NBPTMainSystem.StoryStatusScenarioData statusData = NBPTMainSystem.GetMainScenarioStatus("main_story_common");

                    //メインストーリーの説明パートがクリアされているかチェック

                    bool isMainStoryCommonAllClear = NBPTMainSystem.CheckMainScenarioAllReaded("main_story_common");

                    // Until main_story_common is fully read, the user status is refreshed and its
                    // first next scenario is started. This request uses the YESNO dialog type, and
                    // the destination becomes Story instead of MyPage.
                    if (isMainStoryCommonAllClear == false)
                    {
                        ie = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
                        yield return StartCoroutine(ie);

                        //次の章stageの情報
                        NBPTMainSystem.isPrologue = true;
                        NBPTMainSystem.ScenarioStatus scenarioData = NBPTMainSystem.GetUserStatusScenarioStatus("main_story_common");

                        WWWForm data1 = new WWWForm();
                        data1.AddField("scenarioID", scenarioData.nextScenarios[0].scenarioID);
                        data1.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, data1);
                        yield return StartCoroutine(ie);

                        nextScene = "Story";
                        break;
                    }

                    // Sends the device's local time as "yyyy-MM-dd HH:mm:ss" together with the
                    // language.
                    WWWForm homeVoiceData = new WWWForm();
                    string localTime = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    homeVoiceData.AddField("localTime", localTime);
                    Debug.Log(localTime);
                    homeVoiceData.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    ie = MyWebRequest.Post("user/homevoice/get", MyWebRequest.ErrorDialogType.OK_RETRY, homeVoiceData);
                    yield return StartCoroutine(ie);

                    // These fetches run one after another, and each waits for the previous one;
                    // their results are not checked here.
                    ie = MyWebRequest.Post("shopitem/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    ie = MyWebRequest.Post("info/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    ie = MyWebRequest.Post("banner/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    ie = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    ie = MyWebRequest.Post("event/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    // Event status is requested only while the player has joined an event.
                    // CheckEventLimitOver is yielded directly as a nested enumerator, and its
                    // result is not used in this branch.
                    WWWForm eventData = new WWWForm();
                    NBPTMainSystem.NBPTEvent joiningEvent = NBPTMainSystem.GetJoiningEvent();
                    if (joiningEvent != null)
                    {
                        eventData.AddField("eventID", joiningEvent.eventID);
                        eventData.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.OK_RETRY, eventData);
                        yield return StartCoroutine(ie);

                        ie = NBPTMainSystem.CheckEventLimitOver();
                        yield return ie;
                    }

                    ie = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);

                    // The promotion flag is set to the opposite of what CheckStressCheckPromo
                    // returns.
                    if (NBPTMainSystem.CheckStressCheckPromo())
                    {
                        NBPTMainSystem.isStressCheckPromotion = false;
                    }
                    else
                    {
                        NBPTMainSystem.isStressCheckPromotion = true;
                    }

                    // Runs before isLoginBonus is read on the next line.
                    NBPTMainSystem.CheckLoginBonusTime();

                    // Claims the login bonus in this order: fetch the bonus state, add the next
                    // day, use the resulting present, then refresh the status. The day sent is
                    // currentDay + 1, so a currentDay of 2 requests day 3.
                    if (NBPTMainSystem.isLoginBonusDebug || NBPTMainSystem.isLoginBonus)
                    {
                        ie = MyWebRequest.Post("user/loginbonus/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                        yield return StartCoroutine(ie);

                        WWWForm data2 = new WWWForm();
                        data2.AddField("day", NBPTMainSystem.loginBonusGet.currentDay.Value + 1);
                        data2.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        Debug.Log("day : " + (NBPTMainSystem.loginBonusGet.currentDay.Value + 1));
                        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("user/loginbonus/add", MyWebRequest.ErrorDialogType.OK_RETRY, data2);
                        yield return StartCoroutine(ie);

                        WWWForm data3 = new WWWForm();
                        data3.AddField("presentID", NBPTMainSystem.loginBonusAdd.presentID.Value.ToString());
                        data3.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, data3);
                        yield return StartCoroutine(ie);

                        // A failed present use re-enables input and ends the coroutine without
                        // loading any scene.
                        if ((bool)ie.Current == false)
                        {
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }

                        ie = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
                        yield return StartCoroutine(ie);

                        if (!(bool)ie.Current)
                        {
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                            yield break;
                        }
                        nextScene = "LoginBonus";

                        // Registers MyPage as the return scene, so the LoginBonus scene can send
                        // the player back to MyPage.
                        ChangeSceneAsync.returnSceneName.Add("MyPage");
                    }
                    // Cleared only when the whole sequence was reached, so a later MyPage visit
                    // skips the preparation.
                    NBPTMainSystem.isTopToMyPageFirst = false;
                    break;
                }
            // PrologueEnd needs no request before the shared status refresh.
            case "PrologueEnd":
                {
                    break;
                }
            // These three scenes share the same preparation: report a finished side story, then
            // refresh four lists in order. Any failed refresh stops the coroutine with input
            // re-enabled.
            case "Gacha":
            case "CharacterIntroduction":
            case "ScenarioAlbum":
                {
                    //サイドストーリーが終わった時
                    if (NBPTMainSystem.isSideStoryPlay)
                    {
                        WWWForm data = new WWWForm();
                        // The ID for this finish request is taken from sideStoryStart.
                        data.AddField("sideStoryID", NBPTMainSystem.sideStoryStart.sideStoryID);
                        data.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("user/sidestory/finish", MyWebRequest.ErrorDialogType.OK_RETRY, data);
                        yield return StartCoroutine(ie);
                        // The album button is null (or gone) when the side story was not opened
                        // from the album, so it is only marked as read when it is present.
                        if (ScenarioAlbunManager.scenarioAlbumButton_ret != null)
                        {
                            // Marks the album entry as read on the client side once the finish has
                            // been reported.
                            ScenarioAlbunManager.scenarioAlbumButton_ret.isReaded = true;
                        }
                        NBPTMainSystem.isSideStoryPlay = false;
                    }

                    ie = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);
                    // The request's last yielded value is read as a success flag; false means the
                    // sequence stops here.
                    if (!(bool)ie.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }

                    ie = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);
                    if (!(bool)ie.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }

                    ie = MyWebRequest.Post("user/sidestory/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);
                    if (!(bool)ie.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }

                    ie = MyWebRequest.Post("user/mentaltips/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                    yield return StartCoroutine(ie);
                    if (!(bool)ie.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }
                    break;
                }

            // EventRoute first reports the end of an event scenario if one was played, then
            // reloads the event data.
            case "EventRoute":
                {
                    if (NBPTMainSystem.isEventStoryPlay)
                    {
                        WWWForm data1 = new WWWForm();
                        data1.AddField("scenarioID", NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
                        Debug.Log("scenarioID : " + NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
                        // The choice is nullable and is sent only when a value is present; route
                        // is always sent.
                        if (NBPTMainSystem.eventScenarioEnd_Post.choice != null)
                        {
                            data1.AddField("choice", (int)NBPTMainSystem.eventScenarioEnd_Post.choice);
                            Debug.Log("choice : " + (int)NBPTMainSystem.eventScenarioEnd_Post.choice);
                        }
                        data1.AddField("route", (int)NBPTMainSystem.eventScenarioEnd_Post.route);
                        Debug.Log("route : " + (int)NBPTMainSystem.eventScenarioEnd_Post.route);
                        data1.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("event/scenario/end", MyWebRequest.ErrorDialogType.OK_RETRY, data1);
                        yield return StartCoroutine(ie);
                    }

                    // Event data is fetched with the YESNO dialog type, and a failure stops the
                    // coroutine with input re-enabled.
                    ie = MyWebRequest.Post("event/get", MyWebRequest.ErrorDialogType.YESNO);
                    yield return StartCoroutine(ie);
                    if (!(bool)ie.Current)
                    {
                        isProcessing = false;
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                        yield break;
                    }

                    WWWForm data2 = new WWWForm();
                    // A joined event is required here, since GetJoiningEvent() is dereferenced
                    // without a check.
                    data2.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                    data2.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    ie = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.OK_RETRY, data2);
                    yield return StartCoroutine(ie);

                    ie = NBPTMainSystem.CheckEventLimitOver();
                    yield return ie;

                    // When CheckEventLimitOver yields true, this run ends and a fresh StopOverFunc
                    // starts for MyPage. The new run resets the return scene, clears the cache,
                    // does the time check and runs the MyPage branch, while input stays blocked.
                    if ((bool)ie.Current == true)
                    {
                        nextScene = "MyPage";
                        StartCoroutine(StopOverFunc());
                        yield break;
                    }
                    break;
                }
            // EventMain reports a played event scenario the same way as EventRoute, then refreshes
            // the event status and reward status before choosing the next step.
            case "EventMain":
                {
                    if (NBPTMainSystem.isEventStoryPlay)
                    {
                        WWWForm data1 = new WWWForm();
                        data1.AddField("scenarioID", NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
                        Debug.Log("scenarioID : " + NBPTMainSystem.eventScenarioEnd_Post.scenarioID);
                        if (NBPTMainSystem.eventScenarioEnd_Post.choice != null)
                        {
                            data1.AddField("choice", (int)NBPTMainSystem.eventScenarioEnd_Post.choice);
                            Debug.Log("choice : " + (int)NBPTMainSystem.eventScenarioEnd_Post.choice);
                        }
                        data1.AddField("route", (int)NBPTMainSystem.eventScenarioEnd_Post.route);
                        Debug.Log("route : " + (int)NBPTMainSystem.eventScenarioEnd_Post.route);
                        data1.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("event/scenario/end", MyWebRequest.ErrorDialogType.OK_RETRY, data1);
                        yield return StartCoroutine(ie);
                    }

                    WWWForm data = new WWWForm();
                    data.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                    data.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    ie = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.OK_RETRY, data);
                    yield return StartCoroutine(ie);

                    WWWForm data2 = new WWWForm();
                    data2.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                    data2.AddField("lang", Config.GetLanguage().Split('_')[1]);
                    ie = MyWebRequest.Post("event/reward/status", MyWebRequest.ErrorDialogType.OK_RETRY, data2);
                    yield return StartCoroutine(ie);

                    // Both route flags are cleared first, so at most one of them ends up true
                    // after the checks below.
                    NBPTMainSystem.isEventEndRouteClear = false;
                    NBPTMainSystem.isEventEndRouteSelect = false;

                    // Null next scenarios means the event story is over: the player goes to
                    // EventEndingAfter after the present list is refreshed. Two or more mean a
                    // route choice, fetched from event/end/get, shown in EventEndRoute. A single
                    // next scenario is started directly, and the destination stays EventMain.
                    if (NBPTMainSystem.GetEventNextScenarios() != null)
                    {
                        if (NBPTMainSystem.GetEventNextScenarios().Length >= 2)
                        {
                            NBPTMainSystem.isEventEndRouteSelect = true;

                            WWWForm data3 = new WWWForm();
                            data3.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                            data3.AddField("lang", Config.GetLanguage().Split('_')[1]);
                            ie = MyWebRequest.Post("event/end/get", MyWebRequest.ErrorDialogType.OK_RETRY, data3);
                            yield return StartCoroutine(ie);

                            nextScene = "EventEndRoute";
                        }
                        else
                        {
                            data2.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
                            data2.AddField("scenarioID", NBPTMainSystem.GetEventNextScenarios()[0].eventScenarioID);
                            data2.AddField("lang", Config.GetLanguage().Split('_')[1]);
                            ie = MyWebRequest.Post("event/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, data2);
                            yield return StartCoroutine(ie);
                        }
                    }
                    else
                    {
                        NBPTMainSystem.isEventEndRouteClear = true;
                        ie = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY);
                        yield return StartCoroutine(ie);
                        nextScene = "EventEndingAfter";
                        //エンドストーリーへ
                    }

                    // The limit check runs after routing, so an expired event overrides any
                    // destination chosen above.
                    ie = NBPTMainSystem.CheckEventLimitOver();
                    yield return ie;

                    if ((bool)ie.Current == true)
                    {
                        nextScene = "MyPage";
                        StartCoroutine(StopOverFunc());
                        yield break;
                    }
                    break;
                }
            // Story has three cases: a finished side story is reported and Story is reloaded; an
            // event story needs nothing here; otherwise the main scenario that just ended is
            // reported and the next one is chosen.
            case "Story":
                {
                    if (NBPTMainSystem.isSideStoryPlay)
                    {
                        WWWForm data = new WWWForm();
                        data.AddField("sideStoryID", NBPTMainSystem.sideStoryFinish_Post.sideStoryID);
                        data.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("user/sidestory/finish", MyWebRequest.ErrorDialogType.OK_RETRY, data);
                        yield return StartCoroutine(ie);
                    }
                    else if (NBPTMainSystem.isEventStoryPlay)
                    {
                    }
                    else
                    {
                        //scenarioIDを持ってステータス終了へ
                        if (NBPTMainSystem.userStatus.birthday == null && NBPTMainSystem.scenarioStart.story == 10 && NBPTMainSystem.scenarioStart.stage == 1)
                        {
                            nextScene = "BirthDayRegist";
                            break;
                        }

                        // Reports the finished scenario with its route, plus the choice only when
                        // one was made.
                        WWWForm data = new WWWForm();
                        data.AddField("scenarioID", NBPTMainSystem.scenarioFinish_Post.scenarioID);
                        if (NBPTMainSystem.scenarioFinish_Post.choice != null)
                        {
                            data.AddField("choice", (int)NBPTMainSystem.scenarioFinish_Post.choice);
                            Debug.Log("choice : " + (int)NBPTMainSystem.scenarioFinish_Post.choice);
                        }
                        Debug.Log("scenarioID : " + NBPTMainSystem.scenarioFinish_Post.scenarioID);
                        data.AddField("route", (int)NBPTMainSystem.scenarioFinish_Post.route);
                        Debug.Log("route : " + (int)NBPTMainSystem.scenarioFinish_Post.route);
                        data.AddField("lang", Config.GetLanguage().Split('_')[1]);
                        Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
                        ie = MyWebRequest.Post("user/scenario/finish", MyWebRequest.ErrorDialogType.OK_RETRY, data);
                        yield return StartCoroutine(ie);

                        // The story gauge is lowered by the ticket cost of the scenario that was
                        // started, and only after its finish has been posted.
                        NBPTMainSystem.StoryGaugeDec(NBPTMainSystem.scenarioStart.requiredTicket.Value);

                        //次のシーンがマイページor選択肢があるor精神ストレス定期チェックだったら⇒マイページ
                        //次のシーンがストーリーならストーリー再生へ
                        if (NBPTMainSystem.scenarioFinish.tips != null)
                        {
                            // Both notice flags are only ever set to true in this class; the
                            // screens that show the notices are left to clear them.
                            NBPTMainSystem.isShowMentalTips = true;
                        }

                        if (NBPTMainSystem.scenarioFinish.insentiveAvailableChecks != null)
                        {
                            if (NBPTMainSystem.scenarioFinish.insentiveAvailableChecks.Length > 0)
                            {
                                NBPTMainSystem.isShowInsentiveAvailable = true;
                            }

                        }

                        // With no next scenario, prologue players go to SelectCharacter. Everyone
                        // else returns to MyPage with the end popup flag set.
                        if (NBPTMainSystem.scenarioFinish.nextScenarios == null || NBPTMainSystem.scenarioFinish.nextScenarios.Length == 0)
                        {
                            if (NBPTMainSystem.isPrologue)
                            {
                                nextScene = "SelectCharacter";
                            }
                            else
                            {
                                NBPTMainSystem.isEndPOPShow = true;
                                nextScene = "MyPage";
                            }
                        }
                        else
                        {
                            WWWForm data1 = new WWWForm();
                            if (NBPTMainSystem.scenarioFinish.nextScenarios != null)
                            {
                                // Several next scenarios send the player to StorySelectEnd without
                                // starting any of them. Exactly one is started immediately, and
                                // the destination stays Story.
                                if (NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1) //次の分岐が複数あったら
                                {
                                    nextScene = "StorySelectEnd";
                                    break;
                                }
                                else
                                {
                                    data1.AddField("scenarioID", NBPTMainSystem.scenarioFinish.nextScenarios[0].scenarioID);
                                }
                            }
                            else //次の分岐がなかったら
                            {
                                data1.AddField("scenarioID", NBPTMainSystem.scenarioFinish.firstScenarioID);
                            }



                            // Starts the chosen scenario, so the reloaded Story scene plays it.
                            data1.AddField("lang", Config.GetLanguage().Split('_')[1]);
                            ie = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, data1);
                            yield return StartCoroutine(ie);
                        }
                    }
                    break;
                }
        }

        //ここでステータスゲットする
        ie = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
        // Every branch that does not exit early arrives here. The status refresh must succeed
        // before the gauges are updated and the scene is loaded.
        yield return StartCoroutine(ie);

        if ((bool)ie.Current)
        {
            //通信終わってページを切り替えるときにゲーム内時間初期化
            NBPTMainSystem.StoryGaugeRecoverTimeCheck();
            // The gauge recovery timers are restarted right before the screen changes.
            NBPTMainSystem.MiniGameGaugeRecoverTimeCheck();

            // Loads nextScene as it stands after the switch, which may differ from the scene the
            // caller asked for.
            loadsceneasync = SceneManager.LoadSceneAsync(nextScene);

            //画面遷移しない
            loadsceneasync.allowSceneActivation = false;
            // With activation held back, Unity's load progress stops at 0.9, so the loop below
            // runs until then. A progress of 0.45, for example, sets the gauge to 0.45 and the
            // label to "45%".
            int percentNum = 0;

            //ロード完了まで待機
            //真である間の処理 ロード完了でループ抜ける
            while (loadsceneasync.progress < 0.9f)
            {
                //progressは0.0～1.0
                this.gaugeMaskScript.value = loadsceneasync.progress;
                percentNum = (int)(loadsceneasync.progress * 100);
                this.text.text = percentNum.ToString() + "%";
                yield return null;
            }

            // Shows a full gauge and 100%, then waits one frame so that state is drawn before the
            // scene switches.
            this.gaugeMaskScript.value = 1;
            this.text.text = 100 + "%";
            //上限
            yield return null;

            //任意
            //boolのtrueを許可、falseを拒否する
            loadsceneasync.allowSceneActivation = true;

            // Input is restored only after activation has been allowed.
            NBPTMainSystem.eventSystemObj.SetActive(true);
        }
    }
}
