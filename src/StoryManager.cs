/*
 * Drives a family of story screens (plain story, route choice, ending choice, mission branch and
 * affection branch), with the sceneName field picking which branch of each method runs. Awake
 * fills labels from the static scenario state in NBPTMainSystem, shows either a route button or a
 * gem-replenish button per route by comparing required and current points, and sets up the
 * character, ending thumbnail and pending pop-ups. Update redraws the story gauge only when the
 * shared gauge value has changed. The play buttons start one coroutine that may post a scenario
 * start, then redirects in a fixed order: route choice, mission branch, affection branch, ticket
 * shortage prompt, and finally the Main scene. Before leaving, it writes values such as
 * routeChoice and ReplenishManager limits into static state for later scenes to read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class StoryManager : MonoBehaviour
{

    /// <summary>
    /// Set per scene in the inspector; Awake reads it before anything else, so StatusUpdate,
    /// CheckAttention, InitEndThumnail and the start coroutine all branch on its value from the
    /// first frame.
    /// </summary>
    public SceneName sceneName;
    public enum SceneName
    {
        Story,
        StorySelectRoute,
        StorySelectEnd,
        StoryMission,
        StoryMissionAffection,
    }

    /// <summary>
    /// May be left unassigned; Awake null-checks it before toggling it.
    /// </summary>
    public Button skipButton;   // 序章の時のみ
    /// <summary>
    /// Every scene change goes through this reference and none of those calls null-checks it.
    /// </summary>
    public ChangeSceneAsync changeSceneAsync;

    /// <summary>
    /// When left unassigned, Update never calls StoryGaugeUpdate, so scenes without a gauge skip
    /// the redraw entirely.
    /// </summary>
    public GaugeMaskScript StoryGauge_GaugeMaskScript;

    /// <summary>
    /// InitEndThumnail returns at once when this is null, so neither visibility nor sprite is
    /// touched.
    /// </summary>
    public Image endThumnail;       // エンディングのサムネイル

    /// <summary>
    /// text_Story and text_Ending are toggled as a pair in StoryMissionAffection, so exactly one of
    /// them is active there.
    /// </summary>
    public GameObject text_Story;
    public GameObject text_Ending;

    public Text nextStoryText;

    public Text trustText;
    public Text pointText;

    /// <summary>
    /// Indexed by NBPTMainSystem.selectCharaNumber in InitChara; only the element at that index is
    /// activated, and an out-of-range number leaves all of them inactive.
    /// </summary>
    public GameObject[] charaGameObjects;

    /// <summary>
    /// Each route button is paired with a gem button; every branch of CheckAttention that touches a
    /// pair activates one member and deactivates the other.
    /// </summary>
    public Button happyRouteButton;
    public Button replenishWithGemsButton;

    public Button normalRouteButton;
    public Button replenishWithGemsButton_NORMAL;

    /// <summary>
    /// These three labels are written without null checks in the selection scenes, so those scenes
    /// must assign whichever ones their branch uses.
    /// </summary>
    public Text requiredValueHappyText;
    public Text currentValueText;
    public Text requiredValueNormalText;

    /// <summary>
    /// PurchaseGemsCanvas opens when the coin count is exactly zero; otherwise
    /// ReplenishCanvas_StoryGauge opens for a ticket shortage and ReplenishCanvas opens for a point
    /// shortage.
    /// </summary>
    public GameObject PurchaseGemsCanvas;
    public GameObject ReplenishCanvas;
    public GameObject ReplenishCanvas_StoryGauge;

    /// <summary>
    /// Prefab instantiated once by POPUPCheck when the affection pop-up flag is set.
    /// </summary>
    public GameObject IncreasedAffection;

    /// <summary>
    /// Both IDs are filled only by CheckAttention in StorySelectEnd, from next scenarios with stage
    /// 100 and 200 respectively. StartNextStoryCoroutine later posts them, and a stage with no
    /// match leaves its ID null.
    /// </summary>
    private string happyScenarioID;
    private string normalScenarioID;

    /// <summary>
    /// Starting at -1 makes the first Update redraw the gauge unless storyGauge itself is -1.
    /// </summary>
    private int prevGauge = -1;
    // Use this for initialization
    void Awake()
    {
        // StatusUpdate also calls CheckAttention with checkUserStatus false, so labels and route
        // buttons are ready before the first frame.
        StatusUpdate();
        InitEndThumnail();

        InitChara();

        // Started as a coroutine, so the prologue dialog below is requested without waiting for
        // these pop-ups to finish.
        StartCoroutine(POPUPCheck());


        // 序章POP
        if (NBPTMainSystem.isPrologue)
        {
            // The flag is set to 1 and saved before the dialog is shown, so this notice appears
            // only while the stored preference is still 0.
            if (PlayerPrefs.GetInt("nbpt_prologue_pop1", 0) == 0)
            {
                PlayerPrefs.SetInt("nbpt_prologue_pop1", 1);
                PlayerPrefs.Save();

                string str = "在接下來的畫面中按下「START」按鈕，觀看序章內容吧。";
                str += "\n想在之後再看的話請點擊「SKIP」按鈕。";
                str += "\n序章可以在「劇情相冊」中隨時回看。";


                // No second text is passed to the dialog.
                string orderText = string.Empty;
                StartCoroutine(FileManager.myDialog.ShowDialogCLOSE(str, orderText, MyDialog.POPSIZE.SS));
            }

            // 序章はスキップボタンを表示
            if (skipButton != null)
            {
                skipButton.gameObject.SetActive(true);
            }
        }
        else
        {
            // 序章以外はスキップボタンを非表示
            if (skipButton != null)
            {
                skipButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Empty; all setup happens in Awake.
    /// </summary>
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // StoryGauge_GaugeMaskScript が登録されていれば、かつ、ストーリーゲージの変更があったら、ゲージの量を更新
        if (StoryGauge_GaugeMaskScript != null && NBPTMainSystem.storyGauge != prevGauge)
        {
            // Also records the drawn value in prevGauge, which keeps the redraw from repeating
            // every frame.
            StoryGaugeUpdate();
        }
    }

    // キャラクターの見た目を更新
    void InitChara()
    {
        // Activates only the object whose index equals the selected character number and hides the
        // rest. For example, a number of 2 shows element 2 and hides 0, 1 and 3.
        for (int i = 0; i < charaGameObjects.Length; i++)
        {
            if (i == NBPTMainSystem.selectCharaNumber)
            {
                charaGameObjects[i].SetActive(true);
            }
            else
            {
                charaGameObjects[i].SetActive(false);
            }
        }

    }
    /// <summary>
    /// Wraps the coroutine so the skip can be started from a plain method call.
    /// </summary>
    public void PrologueSkip()
    {
        StartCoroutine(PrologueSkipCoroutine());
    }
    /// <summary>
    /// Marks the remaining common-story scenarios as finished one at a time, then stores character
    /// 1 and loads the character selection scene.
    /// </summary>
    IEnumerator PrologueSkipCoroutine()
    {
        WWWForm form = new WWWForm();

        System.Collections.IEnumerator ie = null;

        // シナリオ踏破済み判定
        NBPTMainSystem.ScenarioStatus userStatusscenarioStatus = NBPTMainSystem.GetUserStatusScenarioStatus("main_story_common");

        // Each pass finishes the first listed next scenario and then requests a fresh user status
        // before reading it again, so the loop ends only once no next scenarios remain. For
        // example, three remaining scenarios cost six posts in total.
        while (userStatusscenarioStatus.nextScenarios.Length != 0)
        {
            // 未踏破だったら、踏破済みとして登録
            form = new WWWForm();
            form.AddField("scenarioID", userStatusscenarioStatus.nextScenarios[0].scenarioID);
            Debug.Log("scenarioID:" + userStatusscenarioStatus.nextScenarios[0].scenarioID);
            // The finish request always reports route 1.
            form.AddField("route", 1);
            // Sends the part after the first underscore of the language setting; a value shaped
            // like "xx_YY" sends "YY", and a value with no underscore throws
            // IndexOutOfRangeException here.
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);

            ie = MyWebRequest.Post("user/scenario/finish", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
            yield return StartCoroutine(ie);

            // ユーザー情報のシナリオ再取得
            ie = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true);
            yield return StartCoroutine(ie);

            userStatusscenarioStatus = NBPTMainSystem.GetUserStatusScenarioStatus("main_story_common");
        }

        // The choice is saved to PlayerPrefs before the scene change, so it survives the load of
        // SelectCharacter.
        NBPTMainSystem.selectCharaNumber = 1;
        PlayerPrefs.SetInt("nbpt_select_chara_number", NBPTMainSystem.selectCharaNumber);
        PlayerPrefs.Save();

        // ロード画面処理
        changeSceneAsync.LoadSceneAsync("SelectCharacter");
    }
    /// <summary>
    /// Each flag is cleared before its pop-up is shown, so each pop-up fires at most once per time
    /// the flag is set.
    /// </summary>
    IEnumerator POPUPCheck()
    {
        // 秘密の再開確認
        if (NBPTMainSystem.isShowMentalTips)
        {
            NBPTMainSystem.isShowMentalTips = false;
            // Yielding the dialog routine makes this coroutine wait for it, so the affection
            // pop-up below is created only after this step finishes.
            yield return FileManager.myDialog.ShowDialogCLOSE(NBPTMainSystem.scenarioFinish.tips.content, string.Empty, MyDialog.POPSIZE.LL);
        }

        // 信愛度増加特設
        if (NBPTMainSystem.isShowAffectionPOP)
        {
            NBPTMainSystem.isShowAffectionPOP = false;
            // Spawned at the origin with the prefab's own rotation; the returned object is not
            // used further.
            GameObject go = Instantiate(IncreasedAffection, new Vector3(0, 0, 0), IncreasedAffection.transform.rotation);
        }
    }
    /// <summary>
    /// 選択肢の解放状態のチェック
    /// </summary>
    void CheckAttention(bool checkUserStatus = false)
    {
        // どれかが登録されていなければ終了
        // (ほとんどのシナリオでは選択肢がないので)
        if (happyRouteButton == null && replenishWithGemsButton == null
            && normalRouteButton == null && replenishWithGemsButton_NORMAL == null) return;

        // Read once here and used for every case except the scenarioFinish branch of
        // StorySelectEnd.
        NBPTMainSystem.ScenarioStatus userStatus = NBPTMainSystem.GetCurrentScenarioStatus();


        switch (sceneName)
        {
            // Happy is checked against route2RequiredStoryPoint and normal against
            // route1RequiredStoryPoint. With a requirement of 50, a current value of 60 shows the
            // route button and 40 shows the gem button. A null on either side also shows the gem
            // button.
            case SceneName.StorySelectRoute:
                // ハッピールート開示チェック
                if (NBPTMainSystem.scenarioStart.route2RequiredStoryPoint != null && userStatus.currentStoryPoint != null &&
                    NBPTMainSystem.scenarioStart.route2RequiredStoryPoint <= userStatus.currentStoryPoint)
                {
                    happyRouteButton.gameObject.SetActive(true);
                    replenishWithGemsButton.gameObject.SetActive(false);
                }
                else
                {
                    happyRouteButton.gameObject.SetActive(false);
                    replenishWithGemsButton.gameObject.SetActive(true);
                }

                // ノーマルルート開示チェック
                if (NBPTMainSystem.scenarioStart.route1RequiredStoryPoint != null && userStatus.currentStoryPoint != null &&
                    NBPTMainSystem.scenarioStart.route1RequiredStoryPoint <= userStatus.currentStoryPoint)
                {
                    normalRouteButton.gameObject.SetActive(true);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                }
                else
                {
                    normalRouteButton.gameObject.SetActive(false);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                }


                break;
            // Uses the just-finished scenario's data when it lists more than one next scenario and
            // checkUserStatus is false; otherwise it uses the current user status. Stage 100 feeds
            // the happy pair and stage 200 the normal pair, and both use that entry's
            // route1RequiredStoryPoint.
            case SceneName.StorySelectEnd:


                // EXTRA分岐
                if (!checkUserStatus && NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1)
                {
                    // Entries with other stage values are skipped. If two entries share a stage,
                    // the later one decides both the stored ID and the button state.
                    for (int i = 0; i < NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++)
                    {
                        if (NBPTMainSystem.scenarioFinish.nextScenarios[i].stage != null)
                        {
                            switch ((int)NBPTMainSystem.scenarioFinish.nextScenarios[i].stage)
                            {
                                case 100:
                                    happyScenarioID = NBPTMainSystem.scenarioFinish.nextScenarios[i].scenarioID;

                                    if (NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint != null && NBPTMainSystem.scenarioFinish.currentStoryPoint != null &&
                                        NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint <= NBPTMainSystem.scenarioFinish.currentStoryPoint)
                                    {
                                        happyRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        happyRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton.gameObject.SetActive(true);
                                    }
                                    break;
                                case 200:
                                    normalScenarioID = NBPTMainSystem.scenarioFinish.nextScenarios[i].scenarioID;

                                    if (NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint != null && NBPTMainSystem.scenarioFinish.currentStoryPoint != null &&
                                        NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint <= NBPTMainSystem.scenarioFinish.currentStoryPoint)
                                    {
                                        normalRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        normalRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                                    }
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    // Same mapping as above, but both the requirement and the current story point
                    // come from the user status.
                    for (int i = 0; i < userStatus.nextScenarios.Length; i++)
                    {
                        if (userStatus.nextScenarios[i].stage != null)
                        {
                            switch ((int)userStatus.nextScenarios[i].stage)
                            {
                                case 100:
                                    happyScenarioID = userStatus.nextScenarios[i].scenarioID;

                                    if (userStatus.nextScenarios[i].route1RequiredStoryPoint != null && userStatus.currentStoryPoint != null &&
                                        userStatus.nextScenarios[i].route1RequiredStoryPoint <= userStatus.currentStoryPoint)
                                    {
                                        happyRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        happyRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton.gameObject.SetActive(true);
                                    }
                                    break;
                                case 200:
                                    normalScenarioID = userStatus.nextScenarios[i].scenarioID;

                                    if (userStatus.nextScenarios[i].route1RequiredStoryPoint != null && userStatus.currentStoryPoint != null &&
                                        userStatus.nextScenarios[i].route1RequiredStoryPoint <= userStatus.currentStoryPoint)
                                    {
                                        normalRouteButton.gameObject.SetActive(true);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        normalRouteButton.gameObject.SetActive(false);
                                        replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                                    }
                                    break;
                            }
                        }
                    }
                }



                break;

            // Only the normal pair is used here, compared on mission points instead of story
            // points.
            case SceneName.StoryMission:
                if (NBPTMainSystem.scenarioStart.route1RequiredMissionPoint != null && userStatus.currentMissionPoint != null &&
                    NBPTMainSystem.scenarioStart.route1RequiredMissionPoint <= userStatus.currentMissionPoint)
                {
                    normalRouteButton.gameObject.SetActive(true);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                }
                else
                {
                    normalRouteButton.gameObject.SetActive(false);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                }
                break;
            // Only the normal pair is used here, compared on story points against
            // route1RequiredStoryPoint.
            case SceneName.StoryMissionAffection:

                if (NBPTMainSystem.scenarioStart.route1RequiredStoryPoint != null && userStatus.currentStoryPoint != null &&
                    NBPTMainSystem.scenarioStart.route1RequiredStoryPoint <= userStatus.currentStoryPoint)
                {
                    normalRouteButton.gameObject.SetActive(true);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(false);
                }
                else
                {
                    normalRouteButton.gameObject.SetActive(false);
                    replenishWithGemsButton_NORMAL.gameObject.SetActive(true);
                }
                break;
        }
    }
    /// <summary>
    /// ストーリープレイボタンを押した時の処理
    /// </summary>
    public void StartNextStory()
    {
        // Runs the shared coroutine with route 1 and routeSelected false, so the route-choice
        // redirect can still happen.
        StartCoroutine(StartNextStoryCoroutine());
    }

    /// //////////////////////////
    /// セレクトルート画面専用
    /// //////////////////////////
    /// <summary>
    /// 分岐ボタンを押した時の処理
    /// </summary>
    public void StartNextStorySelectedRoute(int route)
    {
        // routeSelected true skips the StorySelectRoute redirect, so picking a route never sends
        // the player back to the same choice.
        StartCoroutine(StartNextStoryCoroutine(route, true));
    }
    /// <summary>
    /// Performs the checks and redirects in order, with each redirect ending the coroutine; only a
    /// run that passes all of them reaches the Main scene.
    /// </summary>
    IEnumerator StartNextStoryCoroutine(int route = 1, bool routeSelected = false)
    {
        IEnumerator ie = null;

        NBPTMainSystem.ScenarioStatus userStatus = NBPTMainSystem.GetCurrentScenarioStatus();

        // An empty or null next-scenario list is treated as the ending case. The player must
        // confirm with YES, and answering NO stops before input is disabled.
        if (userStatus.nextScenarios == null || userStatus.nextScenarios.Length == 0)
        {
            // エンディングで呼ばれた時
            yield return FileManager.myDialog.ShowDialogYESNO(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.whenRereadingTheStoryFromTheBeginningOnlyAffectionIsReset), string.Empty, MyDialog.POPSIZE.M, 24, 1.0f, 36, 1.0f);

            if (!FileManager.myDialog.GetReturnYESNO())
            {
                yield break;
            }
        }

        // Input is disabled for the request and the transition. It is turned back on only on the
        // failed start request and the ticket-shortage paths, since the other exits load a new
        // scene.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        if (sceneName == SceneName.StorySelectEnd)
        {
            WWWForm form;
            // happyかnormalかで対象ルートのシナリオIDを選択させる
            form = new WWWForm();
            // Route 2 posts the happy ID, and any other value posts the normal ID; route 3, for
            // example, is treated like route 1.
            switch (route)
            {
                case 1:
                    form.AddField("scenarioID", normalScenarioID);
                    break;
                case 2:
                    form.AddField("scenarioID", happyScenarioID);
                    break;
                default:
                    form.AddField("scenarioID", normalScenarioID);
                    break;
            }
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            ie = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form, true);
            yield return StartCoroutine(ie);

            // The last value yielded by the request routine is taken as its success flag. On
            // false, input is restored and nothing else happens.
            if (!(bool)ie.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }

        // A non-empty second-route script means the scenario offers a choice. The current scene is
        // recorded as the return target before loading the selection scene.
        if (!routeSelected && NBPTMainSystem.scenarioStart.route2ScenarioData != null && NBPTMainSystem.scenarioStart.route2ScenarioData != string.Empty)
        {
            // 分岐ルート
            changeSceneAsync.SetReturnScene(); // 戻り先の記録
            changeSceneAsync.LoadSceneAsync("StorySelectRoute"); // 次へ
            yield break;
        }
        // ここで分岐です
        if (sceneName == SceneName.Story)
        {
            // 電波分岐
            if (NBPTMainSystem.scenarioStart.route1RequiredMissionPoint != null && NBPTMainSystem.scenarioStart.route1RequiredMissionPoint != 0)
            {
                // 分岐可能
                changeSceneAsync.SetReturnScene(); // 戻り先の記録
                changeSceneAsync.LoadSceneAsync("StoryMission"); // 次へ
                yield break;
            }
        }

        // Reached from Story or StoryMission. With a mission requirement of 10, a story
        // requirement of 20 and no second-route script, the flow runs Story, then StoryMission,
        // then StoryMissionAffection, then the ticket check.
        if (sceneName == SceneName.Story || sceneName == SceneName.StoryMission)
        {
            // 信愛度分岐
            if (NBPTMainSystem.scenarioStart.route1RequiredStoryPoint != null && NBPTMainSystem.scenarioStart.route1RequiredStoryPoint != 0)
            {
                // 分岐可能
                changeSceneAsync.SetReturnScene(); // 戻り先の記録
                changeSceneAsync.LoadSceneAsync("StoryMissionAffection"); // 次へ
                yield break;
            }
        }

        // When the gauge is below the scenario's ticket cost, input is restored and the gem or
        // replenish canvas opens instead of starting. Route 0 is passed to that method.
        if (NBPTMainSystem.StoryGaugeGet() < NBPTMainSystem.scenarioStart.requiredTicket)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            // チケット足りん
            PurchaseOrReplenishStoryGauge(0);
            yield break;
        }

        // Waits one frame before the final state changes and the scene load.
        yield return null;

        // StorySelectRoute stores the chosen route, and StorySelectEnd always stores 1. Other
        // scenes leave routeChoice as it was.
        switch (sceneName)
        {
            case SceneName.StorySelectRoute:
                NBPTMainSystem.scenarioStart.routeChoice = route;
                break;
            case SceneName.StorySelectEnd:
                NBPTMainSystem.scenarioStart.routeChoice = 1;
                break;
        }

        // Clears both flags so the Main scene plays this as main-story content.
        NBPTMainSystem.isSideStoryPlay = false;
        NBPTMainSystem.isEventStoryPlay = false;
        changeSceneAsync.LoadSceneAsync("Main");
    }
    /// <summary>
    /// ストーリーゲージの更新
    /// </summary>
    void StoryGaugeUpdate()
    {
        // Fills the gauge by the fraction of the maximum; a gauge of 30 with a max of 60 gives
        // 0.5.
        StoryGauge_GaugeMaskScript.value = (float)NBPTMainSystem.storyGauge / (float)NBPTMainSystem.storyGaugeMax;
        // Values above the max are clamped, so a gauge of 75 with a max of 60 (1.25) draws as 1.
        if (StoryGauge_GaugeMaskScript.value > 1)
        {
            StoryGauge_GaugeMaskScript.value = 1;
        }

        prevGauge = NBPTMainSystem.storyGauge;
    }
    /// <summary>
    /// ②-1  ストーリーゲージが足りない時→x ならば、ダイヤ購入
    /// </summary>
    public void PurchaseOrReplenishStoryGauge(int route)
    {
        NBPTMainSystem.ScenarioStatus userStatus = NBPTMainSystem.GetCurrentScenarioStatus();
        PurchaseManager.type = PurchaseManager.Type.Normal;
        ReplenishManager.type = ReplenishManager.Type.Normal;

        // ダイヤ持っていない
        if (NBPTMainSystem.userStatus.coin == 0 && NBPTMainSystem.userStatus.coin != null)
        {
            PurchaseGemsCanvas.SetActive(true);
        }
        else
        {
            ReplenishCanvas_StoryGauge.SetActive(true);
        }
    }
    /// <summary>
    /// ②   条件を満たしていない場合、購入or不足分の回復案内
    /// </summary>
    public void PurchaseOrReplenish(int route)
    {
        NBPTMainSystem.ScenarioStatus userStatus = NBPTMainSystem.GetCurrentScenarioStatus();
        PurchaseManager.type = PurchaseManager.Type.Normal;
        ReplenishManager.type = ReplenishManager.Type.Normal;

        // ダイヤ持っていない
        if (NBPTMainSystem.userStatus.coin == 0 && NBPTMainSystem.userStatus.coin != null)
        {
            PurchaseGemsCanvas.SetActive(true);
        }
        else
        {
            // 共通
            switch (sceneName)
            {
                case SceneName.Story:
                    PurchaseManager.type = PurchaseManager.Type.Normal;
                    ReplenishManager.type = ReplenishManager.Type.Normal;
                    break;
                // Route 1 takes the normal requirement and route 2 the happy one; any other route
                // leaves limitAffection as it was.
                case SceneName.StorySelectRoute:
                    PurchaseManager.type = PurchaseManager.Type.Affection;
                    ReplenishManager.type = ReplenishManager.Type.Affection;
                    if (route == 1)
                    {
                        ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioStart.route1RequiredStoryPoint;
                    }
                    if (route == 2)
                    {
                        ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioStart.route2RequiredStoryPoint;
                    }
                    break;
                // Picks the data source as CheckAttention does, but ignores checkUserStatus. Route
                // 1 takes the stage 200 entry and route 2 the stage 100 entry, and the last match
                // wins.
                case SceneName.StorySelectEnd:
                    PurchaseManager.type = PurchaseManager.Type.Affection;
                    ReplenishManager.type = ReplenishManager.Type.Affection;

                    // EXTRA分岐
                    if (NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1)
                    {
                        if (route == 1)
                        {
                            for (int i = 0; i < NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++)
                            {
                                if (NBPTMainSystem.scenarioFinish.nextScenarios[i].stage == 200 && NBPTMainSystem.scenarioFinish.nextScenarios[i].stage != null)
                                {
                                    ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint;
                                }
                            }
                        }
                        if (route == 2)
                        {
                            for (int i = 0; i < NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++)
                            {
                                if (NBPTMainSystem.scenarioFinish.nextScenarios[i].stage == 100 && NBPTMainSystem.scenarioFinish.nextScenarios[i].stage != null)
                                {
                                    ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (route == 1)
                        {
                            for (int i = 0; i < userStatus.nextScenarios.Length; i++)
                            {
                                if (userStatus.nextScenarios[i].stage == 200 && userStatus.nextScenarios[i].stage != null)
                                {
                                    ReplenishManager.limitAffection = (int)userStatus.nextScenarios[i].route1RequiredStoryPoint;
                                }
                            }
                        }
                        if (route == 2)
                        {
                            for (int i = 0; i < userStatus.nextScenarios.Length; i++)
                            {
                                if (userStatus.nextScenarios[i].stage == 100 && userStatus.nextScenarios[i].stage != null)
                                {
                                    ReplenishManager.limitAffection = (int)userStatus.nextScenarios[i].route1RequiredStoryPoint;
                                }
                            }
                        }
                    }

                    break;
                // Purchases stay Normal while replenishment switches to Mission, using the
                // mission-point limit for the chosen route.
                case SceneName.StoryMission:
                    PurchaseManager.type = PurchaseManager.Type.Normal;
                    ReplenishManager.type = ReplenishManager.Type.Mission;

                    if (route == 1)
                    {
                        ReplenishManager.limitMission = (int)NBPTMainSystem.scenarioStart.route1RequiredMissionPoint;
                    }
                    if (route == 2)
                    {
                        ReplenishManager.limitMission = (int)NBPTMainSystem.scenarioStart.route2RequiredMissionPoint;
                    }
                    break;
                case SceneName.StoryMissionAffection:
                    PurchaseManager.type = PurchaseManager.Type.Affection;
                    ReplenishManager.type = ReplenishManager.Type.Affection;

                    if (route == 1)
                    {
                        ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioStart.route1RequiredStoryPoint;
                    }
                    if (route == 2)
                    {
                        ReplenishManager.limitAffection = (int)NBPTMainSystem.scenarioStart.route2RequiredStoryPoint;
                    }
                    break;
            }
            // Opened for every scene once the types and limits above are set.
            ReplenishCanvas.SetActive(true);
        }
    }
    /// <summary>
    /// ステイタス反映
    /// </summary>
    public void StatusUpdate(bool checkUserStatus = false)
    {
        // Used by the selection cases; the Story case reads the status again for each label.
        NBPTMainSystem.ScenarioStatus userStatus = NBPTMainSystem.GetCurrentScenarioStatus();


        switch (sceneName)
        {
            case SceneName.Story:

                // 次のストーリーを更新
                if (NBPTMainSystem.scenarioStart != null)
                {
                    if (nextStoryText != null)
                    {
                        nextStoryText.text = NBPTMainSystem.scenarioStart.title;
                    }

                    if (trustText != null)
                    {
                        trustText.text = NBPTMainSystem.GetCurrentScenarioStatus().currentStoryPoint.ToString();
                    }

                    if (pointText != null)
                    {
                        pointText.text = NBPTMainSystem.GetCurrentScenarioStatus().currentMissionPoint.ToString();
                    }
                }


                break;



            // The happy label shows the second-route requirement and the normal label the first;
            // all three labels must be assigned here.
            case SceneName.StorySelectRoute:
                requiredValueHappyText.text = NBPTMainSystem.scenarioStart.route2RequiredStoryPoint.ToString();
                requiredValueNormalText.text = NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.ToString();
                currentValueText.text = userStatus.currentStoryPoint.ToString();
                break;
            case SceneName.StorySelectEnd:
                // EXTRA分岐
                if (NBPTMainSystem.scenarioFinish != null && NBPTMainSystem.scenarioFinish.nextScenarios.Length > 1)
                {
                    for (int i = 0; i < NBPTMainSystem.scenarioFinish.nextScenarios.Length; i++)
                    {
                        if (NBPTMainSystem.scenarioFinish.nextScenarios[i].stage != null)
                        {
                            switch ((int)NBPTMainSystem.scenarioFinish.nextScenarios[i].stage)
                            {
                                case 100:
                                    requiredValueHappyText.text = NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.ToString();
                                    break;
                                case 200:
                                    requiredValueNormalText.text = NBPTMainSystem.scenarioFinish.nextScenarios[i].route1RequiredStoryPoint.ToString();
                                    break;
                            }
                        }
                    }
                    currentValueText.text = userStatus.currentStoryPoint.ToString();
                }
                else
                {
                    for (int i = 0; i < userStatus.nextScenarios.Length; i++)
                    {
                        if (userStatus.nextScenarios[i].stage != null)
                        {
                            switch ((int)userStatus.nextScenarios[i].stage)
                            {
                                case 100:
                                    requiredValueHappyText.text = userStatus.nextScenarios[i].route1RequiredStoryPoint.ToString();
                                    break;
                                case 200:
                                    requiredValueNormalText.text = userStatus.nextScenarios[i].route1RequiredStoryPoint.ToString();
                                    break;
                            }
                        }
                    }
                    currentValueText.text = userStatus.currentStoryPoint.ToString();
                }
                break;

            case SceneName.StoryMission:
                requiredValueNormalText.text = NBPTMainSystem.scenarioStart.route1RequiredMissionPoint.ToString();
                currentValueText.text = userStatus.currentMissionPoint.ToString();
                break;

            case SceneName.StoryMissionAffection:
                requiredValueNormalText.text = NBPTMainSystem.scenarioStart.route1RequiredStoryPoint.ToString();
                currentValueText.text = userStatus.currentStoryPoint.ToString();

                // エンディングストーリー
                if ((NBPTMainSystem.scenarioStart.stage == 100 || NBPTMainSystem.scenarioStart.stage == 200)
                && NBPTMainSystem.scenarioStart.story == 1)
                {
                    text_Story.SetActive(false);
                    text_Ending.SetActive(true);
                }
                else
                {
                    text_Story.SetActive(true);
                    text_Ending.SetActive(false);
                }

                break;
        }

        // Called last, so button visibility reflects the same scenario status the labels were just
        // filled from; checkUserStatus is passed straight through.
        CheckAttention(checkUserStatus);
    }

    /// <summary>
    /// エンディングサムネイル表示
    /// </summary>
    void InitEndThumnail()
    {
        if (endThumnail == null)
            return;

        // Only StoryMissionAffection changes the thumbnail's visibility, using the same ending
        // test as StatusUpdate; the other scenes keep the thumbnail's current state.
        switch (sceneName)
        {
            case SceneName.Story:
                break;
            case SceneName.StorySelectRoute:
                break;
            case SceneName.StorySelectEnd:
                break;
            case SceneName.StoryMission:
                break;
            case SceneName.StoryMissionAffection: // ミッションストーリー
                if ((NBPTMainSystem.scenarioStart.stage == 100 || NBPTMainSystem.scenarioStart.stage == 200)
                    && NBPTMainSystem.scenarioStart.story == 1)
                {
                    endThumnail.gameObject.SetActive(true);
                }
                else
                {
                    endThumnail.gameObject.SetActive(false);
                }
                break;
        }

        // サムネイル読込
        string thumbPath = string.Empty;
        // Characters 1, 2, 3 and 5 map to a banner name. Any other number, such as 4, leaves
        // thumbPath empty, and the sprite is still requested with it.
        switch (NBPTMainSystem.selectCharaNumber)
        {
            case 1: thumbPath = "endcheck_c1"; break;
            case 2: thumbPath = "endcheck_c2"; break;
            case 3: thumbPath = "endcheck_c3"; break;
            case 5: thumbPath = "endcheck_c5"; break;
        }
        // Initスプライトにサムネイルを表示する
        endThumnail.sprite = MyAssetBundleManager.GetAssetBundleBANNER(Path.GetFileNameWithoutExtension(thumbPath));
        // Resizes the image to the loaded sprite's pixel size, so the banner keeps its own
        // proportions.
        endThumnail.SetNativeSize();
    }
}
