/*
 * Holds the game's global state in static fields: account details, screen flags, gauges, and the
 * latest server reply for each API, plus helpers that search those replies. The helpers read
 * whichever reply object was last assigned and return null, zero or an empty value when it is
 * missing, so the relevant data must be fetched first (event status before the event helpers, for
 * example). Story and mini-game gauges recover over real time from a start moment kept in
 * PlayerPrefs as separate date parts, and the gauge getters recompute recovery on every call. The
 * nested classes mirror the fields of each reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲーム全体で共有する状態と、サーバー応答（MyWebRequest の API_* が LitJson で埋める）と、
/// その応答を読む小さなヘルパー。
/// </summary>
public static class NBPTMainSystem
{
    /// <summary>入力のオン・オフに使う EventSystem のオブジェクト（シーン側が設定する）</summary>
    public static GameObject eventSystemObj;
    /// <summary>API サーバーの URL（末尾 /）</summary>
    public static string apiURL = string.Empty;
    // 登録・引き継ぎで保存したアカウント
    public static string userToken = PlayerPrefs.GetString(PlayerPrefsKey.userToken, string.Empty);
    public static string deviceID = PlayerPrefs.GetString(PlayerPrefsKey.deviceID, string.Empty);
    public static APIError apiError;

    /// <summary>
    /// Flow flags shared between scenes. Each is a plain static bool that starts false on every
    /// launch and is not stored in PlayerPrefs by this class.
    /// </summary>
    public static bool isPrologue;
    public static bool isSideStoryPlay;
    public static bool isEventStoryPlay;
    public static bool isShowAffectionPOP;
    public static bool isShowMentalTips;
    public static bool isShowInsentiveAvailable;
    public static bool isEndPOPShow;
    public static bool isStressCheckPromotion;
    public static bool isEventEndRouteClear;
    public static bool isEventEndRouteSelect;
    public static bool isTopToMyPageFirst;
    public static bool isLoginBonus;
    public static bool isLoginBonusDebug;
    public static bool isUpdate;
    public static bool isIAPSale;
    public static bool isIAPInitialize;
    public static bool isIAPInitializeFailed;
    public static bool isDebugTopLoaded;

    /// <summary>選択中のキャラ（characterGet.characters の番号、1～）</summary>
    public static int selectCharaNumber = PlayerPrefs.GetInt(PlayerPrefsKey.SelectCharaNumber, 1);
    /// <summary>
    /// Field initializers run in declaration order, so this maximum is already 5 when the next line
    /// uses it as the default for a first launch with no saved gauge.
    /// </summary>
    public static int storyGaugeMax = 5;
    public static int storyGauge = PlayerPrefs.GetInt(PlayerPrefsKey.StoryGauge, storyGaugeMax);
    public static int miniGameGaugeMax = 5;
    /// <summary>
    /// Read from PlayerPrefs once, when the class is first used. The gauge methods below then
    /// reload it and overwrite it through RecoverGauge.
    /// </summary>
    public static int miniGameGauge = PlayerPrefs.GetInt(PlayerPrefsKey.MiniGameGauge, miniGameGaugeMax);
    public static int beforeAffection;
    public static int nowAffection;
    /// <summary>ストーリーゲージが次に 1 回復する時刻</summary>
    public static DateTime StoryGaugeResetNextDateTime = DateTime.Now;

    /// <summary>
    /// EventMission matches this against eventScenarioID to choose which next scenario's
    /// mission-point requirement to show and test.
    /// </summary>
    public static string nextScenarioID = string.Empty;
    public static string bannerJumpID;
    public static string bannerJumpCharaID;
    /// <summary>動画報酬画面のキャラボイス [キャラ番号-1][0 = 通常, 1 = クールタイム中]（ボイスのアセットバンドルのファイル名）</summary>
    public static string[][] cmVoiceArray =
    {
        new[] { "cm_chara_01", "cm_chara_01_cooltime" },
        new[] { "cm_chara_02", "cm_chara_02_cooltime" },
        new[] { "cm_chara_03", "cm_chara_03_cooltime" },
    };

    public static MyData[] mydata;
    public static Purchaser purchaser = new Purchaser();
    /// <summary>
    /// Starts as an empty array rather than null, so a loop over it before any product list is
    /// assigned runs zero times.
    /// </summary>
    public static Purchaser.PurchaseProduct[] purchaseProducts = new Purchaser.PurchaseProduct[0];
    public static AssetBundleList assetBundleList;

    // シナリオを読み終えたとき ADV 側が埋め、Stopover が送る
    public static ScenarioFinish_Post scenarioFinish_Post = new ScenarioFinish_Post();
    /// <summary>
    /// These post bodies are created once at class load and are not replaced by code in this class,
    /// so writers fill the same instance each time.
    /// </summary>
    public static EventScenarioEnd_Post eventScenarioEnd_Post = new EventScenarioEnd_Post();
    public static SideStoryFinish_Post sideStoryFinish_Post = new SideStoryFinish_Post();

    // サーバー応答（MyWebRequest.API_* が埋める）
    public static AddStoryGauge addStoryGauge;
    /// <summary>
    /// Each reply field stays null until its request has been answered and assigned. The helpers
    /// below check for that null before reading.
    /// </summary>
    public static AddStoryPoint addStoryPoint;
    public static AlbumVoiceGet albumVoiceGet;
    public static AppVersions appVersions;
    public static AssetGet assetGet;
    public static BannerGet bannerGet;
    public static CharacterGet characterGet;
    public static CheckFinish checkFinish;
    public static CheckGet checkGet;
    public static CheckIncentive checkIncentive;
    public static CheckStart checkStart;
    public static EventEnd eventEnd;
    public static EventEndGet eventEndGet;
    public static EventGet eventGet;
    public static EventMissionPointAdd eventMissionPointAdd;
    public static EventReadGet eventReadGet;
    public static EventRewardStatus eventRewardStatus;
    public static EventScenarioEnd eventScenarioEnd;
    public static EventScenarioStart eventScenarioStart;
    public static EventStart eventStart;
    public static EventStatus eventStatus;
    public static EventStoryPointAdd eventStoryPointAdd;
    public static GachaDetail gachaDetail;
    public static GachaGet gachaGet;
    public static GachaPlay gachaPlay;
    public static HomeVoiceGet homeVoiceGet;
    public static InfoGet infoGet;
    public static LoginBonusAdd loginBonusAdd;
    public static LoginBonusGet loginBonusGet;
    public static MentalTipsGet mentalTipsGet;
    public static MiniGameGet miniGameGet;
    public static MiniGamePlay miniGamePlay;
    public static MissionPointAdd missionPointAdd;
    public static NameSave nameSave;
    public static PresentAdd presentAdd;
    public static PresentGet presentGet;
    public static PresentUse presentUse;
    public static ScenarioFinish scenarioFinish;
    public static ScenarioStart scenarioStart;
    public static ShopItemBuy shopItemBuy;
    public static ShopItemGet shopItemGet;
    public static SideStoryGet sideStoryGet;
    public static SideStoryStart sideStoryStart;
    public static StageGet stageGet;
    public static StaminaAdd staminaAdd;
    public static StillGet stillGet;
    public static StoreItemGet storeItemGet;
    public static StoryGet storyGet;
    public static StoryStatus storyStatus;
    public static TimeGet timeGet;
    public static UserStatus userStatus;

    // ストーリーゲージ・ミニゲームゲージが 1 回復するまでの時間（分）
    private const int storyGaugeRecoverMinutes = 60;
    /// <summary>
    /// Used by RecoverGauge: one point every 30 minutes, so an empty mini-game gauge of 5 is full
    /// again after 150 minutes.
    /// </summary>
    private const int miniGameGaugeRecoverMinutes = 30;
    // 動画視聴（無料）報酬をもう一度受け取れるまでの時間（分）
    private const int watchRecoverMinutes_FREE = 60;

    #region シナリオ状態

    /// <summary>
    /// 選択中キャラのストーリー（characterGet の storyID）の userStatus.scenarioStatus を返す。
    /// キャラ選択前（プロローグ）は再生中のシナリオ（scenarioStart）のストーリー。無ければ null。
    /// </summary>
    public static ScenarioStatus GetCurrentScenarioStatus()
    {
        // The selected number is used directly as an array index. Anything outside 0 to Length-1,
        // or having no character data yet, falls back to the story of the started scenario; with
        // three characters, for example, 3 falls back.
        if (characterGet == null || characterGet.characters == null || selectCharaNumber < 0 || selectCharaNumber >= characterGet.characters.Length)
        {
            return scenarioStart == null ? null : GetUserStatusScenarioStatus(scenarioStart.storyID);
        }
        return GetUserStatusScenarioStatus(characterGet.characters[selectCharaNumber].storyID);
    }

    /// <summary>
    /// storyID の userStatus.scenarioStatus を返す。無ければ null。
    /// </summary>
    public static ScenarioStatus GetUserStatusScenarioStatus(string storyID)
    {
        if (userStatus == null || userStatus.scenarioStatus == null)
        {
            return null;
        }
        // Linear search that returns the first entry with that storyID; later duplicates are never
        // reached.
        for (int i = 0; i < userStatus.scenarioStatus.Length; i++)
        {
            if (userStatus.scenarioStatus[i].storyID == storyID)
            {
                return userStatus.scenarioStatus[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Writes into the cached userStatus entry only. Nothing is sent to the server here, and the
    /// call is silently skipped when no status is found.
    /// </summary>
    public static void SetCurrentScenarioStatus_CurrentStoryPoint(int? point)
    {
        ScenarioStatus status = GetCurrentScenarioStatus();
        if (status != null)
        {
            status.currentStoryPoint = point;
        }
    }

    /// <summary>
    /// Same as the story-point setter but for mission points. Passing null clears the cached value.
    /// </summary>
    public static void SetCurrentScenarioStatus_CurrentMissionPoint(int? point)
    {
        ScenarioStatus status = GetCurrentScenarioStatus();
        if (status != null)
        {
            status.currentMissionPoint = point;
        }
    }

    /// <summary>
    /// storyID の storyStatus.scenarioData を返す。無ければ null。
    /// </summary>
    public static StoryStatusScenarioData GetMainScenarioStatus(string storyID)
    {
        if (storyStatus == null || storyStatus.scenarioData == null)
        {
            return null;
        }
        // First match by storyID wins, as in the user-status lookup.
        for (int i = 0; i < storyStatus.scenarioData.Length; i++)
        {
            if (storyStatus.scenarioData[i].storyID == storyID)
            {
                return storyStatus.scenarioData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// storyID の全シナリオが既読なら true。データが無ければ false。
    /// main_story_common（序章）を読み終えていたら序章済みフラグ nbpt_prologue を立てる。
    /// </summary>
    public static bool CheckMainScenarioAllReaded(string storyID)
    {
        StoryStatusScenarioData data = GetMainScenarioStatus(storyID);
        if (data == null || data.stages == null)
        {
            return false;
        }
        // Any unread scenario ends the search with false. A story whose stages array is empty
        // counts as fully read and returns true.
        for (int i = 0; i < data.stages.Length; i++)
        {
            for (int j = 0; j < data.stages[i].scenarios.Length; j++)
            {
                if (!data.stages[i].scenarios[j].read)
                {
                    return false;
                }
            }
        }
        // Reached only when everything is read. The prologue flag is written once; later calls
        // find 1 and skip the save.
        if (storyID == "main_story_common" && PlayerPrefs.GetInt(PlayerPrefsKey.prologue, 0) == 0)
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.prologue, 1);
            PlayerPrefs.Save();
        }
        return true;
    }

    /// <summary>
    /// 開始したシナリオ（scenarioStart）が storyStatus 上で既読なら true。
    /// </summary>
    public static bool CheckScenarioReaded(ScenarioStart sd)
    {
        if (sd == null)
        {
            return false;
        }
        StoryStatusScenarioData data = GetMainScenarioStatus(sd.storyID);
        if (data == null || data.stages == null)
        {
            return false;
        }
        for (int i = 0; i < data.stages.Length; i++)
        {
            for (int j = 0; j < data.stages[i].scenarios.Length; j++)
            {
                // Returns the read flag of the first scenario whose ID matches, even if a later
                // stage repeats that ID. No match anywhere gives false.
                if (data.stages[i].scenarios[j].scenarioID == sd.scenarioID)
                {
                    return data.stages[i].scenarios[j].read;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// sideStoryGet から sideStoryID のサイドストーリーを返す。無ければ null。
    /// </summary>
    public static SideStoryData GetSideStoryData(string sideStoryID)
    {
        if (sideStoryGet == null || sideStoryGet.sideStories == null)
        {
            return null;
        }
        for (int i = 0; i < sideStoryGet.sideStories.Length; i++)
        {
            if (sideStoryGet.sideStories[i].sideStoryID == sideStoryID)
            {
                return sideStoryGet.sideStories[i];
            }
        }
        return null;
    }

    #endregion

    #region イベント

    /// <summary>
    /// 参加中のイベント。event/start で参加した直後はその eventID（event/get がまだ古いため）、それ以外は status が 1 のイベント。無ければ null。
    /// </summary>
    public static NBPTEvent GetJoiningEvent()
    {
        if (eventGet == null || eventGet.events == null)
        {
            return null;
        }
        // A stored event/start reply takes priority. An accept value of "short coin" skips it even
        // when eventID is set, leaving the status search below to decide.
        if (eventStart != null && eventStart.eventID != null && eventStart.accept != "short coin")
        {
            for (int i = 0; i < eventGet.events.Length; i++)
            {
                if (eventGet.events[i].eventID == eventStart.eventID)
                {
                    return eventGet.events[i];
                }
            }
        }
        // With several events at status 1, the earliest one in the array wins.
        for (int i = 0; i < eventGet.events.Length; i++)
        {
            if (eventGet.events[i].status == 1)
            {
                return eventGet.events[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 参加中イベントで選んだルート（nbpt_event_route_id）の eventStoryID。未選択なら空文字。
    /// </summary>
    public static string GetEventCurrentStoryID()
    {
        // Kept in PlayerPrefs, so the chosen route survives restarts. CheckEventLimitOver deletes
        // it when the event expires.
        return PlayerPrefs.GetString(PlayerPrefsKey.eventRouteID, string.Empty);
    }

    /// <summary>
    /// 選んだルートの eventStatus.scenarioStatus。無ければ null。
    /// </summary>
    private static EventStatusScenarioStatus GetEventCurrentScenarioStatus()
    {
        // Returns null until event status has been fetched. Every event point and scenario helper
        // below inherits this and falls back to its default.
        if (eventStatus == null || eventStatus.scenarioStatus == null)
        {
            return null;
        }
        string storyID = GetEventCurrentStoryID();
        for (int i = 0; i < eventStatus.scenarioStatus.Length; i++)
        {
            if (eventStatus.scenarioStatus[i].eventStoryID == storyID)
            {
                return eventStatus.scenarioStatus[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 選んだルートの次のシナリオ。ルートを読み終えていたら（無ければ）null。
    /// </summary>
    public static EventStatusScenarioStatusNextScenario[] GetEventNextScenarios()
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        // An empty array is turned into null too, so callers such as EventMission only need a null
        // check.
        if (status == null || status.nextScenarios == null || status.nextScenarios.Length == 0)
        {
            return null;
        }
        return status.nextScenarios;
    }

    public static string GetEventCurrentScenarioID()
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        // An empty ID is reported as null, the same as a missing status.
        if (status == null || string.IsNullOrEmpty(status.currentScenarioID))
        {
            return null;
        }
        return status.currentScenarioID;
    }

    /// <summary>
    /// 選んだルートの最初（共通部分）のシナリオID。
    /// </summary>
    public static string GetEventCurrentCommonFirstScenarioID()
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        return status != null ? status.firstScenarioID : null;
    }

    /// <summary>
    /// event/start で返ったプロローグのシナリオID。
    /// </summary>
    public static string GetEventPrologueScenarioIDFromEventStart()
    {
        return eventStart != null ? eventStart.prologueScenarioID : null;
    }

    /// <summary>
    /// Returns an empty string instead of null when there is no status or no title.
    /// </summary>
    public static string GetEventCurrentRouteProgressTitle()
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        return status != null && status.currentStageTitle != null ? status.currentStageTitle : string.Empty;
    }

    public static string GetEventCurrentBannerPath()
    {
        NBPTEvent joiningEvent = GetJoiningEvent();
        return joiningEvent != null ? joiningEvent.bannerPath : null;
    }

    /// <summary>
    /// 参加中イベントの残り時間（秒）。event/status の restTime、無ければ 0。
    /// </summary>
    public static int GetEventCurrentRestTime()
    {
        // A missing status or restTime yields 0, which CheckEventLimitOver treats as expired.
        // Status must therefore be fetched before that check.
        if (eventStatus == null || eventStatus.restTime == null)
        {
            return 0;
        }
        return eventStatus.restTime.Value;
    }

    /// <summary>
    /// Reads the cached route status and gives 0 when there is no status or no value.
    /// </summary>
    public static int GetEventCurrentStoryPoint()
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        return status != null && status.currentStoryPoint != null ? status.currentStoryPoint.Value : 0;
    }

    public static int GetEventCurrentMissionPoint()
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        return status != null && status.currentMissionPoint != null ? status.currentMissionPoint.Value : 0;
    }

    /// <summary>
    /// Updates the cached route status in memory only. When no status is found, the call has no
    /// effect.
    /// </summary>
    public static void SetEventCurrentStoryPoint(int point)
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        if (status != null)
        {
            status.currentStoryPoint = point;
        }
    }

    public static void SetEventCurrentMissionPoint(int point)
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        if (status != null)
        {
            status.currentMissionPoint = point;
        }
    }

    /// <summary>
    /// 選んだルートのキャラ（characterIDs の先頭）の characterGet.characters 上の番号（0 は共通）。無ければ 0。
    /// </summary>
    public static int GetEventCurrentCharacterNumber()
    {
        EventStatusScenarioStatus status = GetEventCurrentScenarioStatus();
        if (status == null || status.characterIDs == null || status.characterIDs.Length == 0 || characterGet == null)
        {
            return 0;
        }
        // Compares only the route's first character ID and returns the first matching index. A
        // result of 0 means either not found or the character at index 0.
        for (int i = 0; i < characterGet.characters.Length; i++)
        {
            if (characterGet.characters[i].characterID == status.characterIDs[0])
            {
                return i;
            }
        }
        return 0;
    }

    public static CharacterData GetEventCurrentCharacterData()
    {
        int number = GetEventCurrentCharacterNumber();
        // Any number of 0 or less is treated as no character, so the character at index 0 is never
        // returned here.
        if (number <= 0)
        {
            return null;
        }
        return characterGet.characters[number];
    }

    /// <summary>
    /// 選んだルートのエンド一覧（event/end/get）。無ければ空。
    /// </summary>
    public static EventEndGetEventStoryEnd[] GetEventCurrentEnds()
    {
        if (eventEndGet != null && eventEndGet.eventStories != null)
        {
            string storyID = GetEventCurrentStoryID();
            for (int i = 0; i < eventEndGet.eventStories.Length; i++)
            {
                // A matching story whose ends is null does not stop the search; a later entry with
                // the same ID and ends may still be returned.
                if (eventEndGet.eventStories[i].eventStoryID == storyID && eventEndGet.eventStories[i].ends != null)
                {
                    return eventEndGet.eventStories[i].ends;
                }
            }
        }
        // Returns a new empty array, never null, so callers can loop without checking.
        return new EventEndGetEventStoryEnd[0];
    }

    /// <summary>
    /// presentGet から presentID のプレゼントを返す。無ければ null。
    /// </summary>
    public static PresentList GetEventPresentInfo(string presentID)
    {
        if (presentGet == null || presentGet.presents == null)
        {
            return null;
        }
        for (int i = 0; i < presentGet.presents.Length; i++)
        {
            if (presentGet.presents[i].presentID == presentID)
            {
                return presentGet.presents[i];
            }
        }
        return null;
    }

    /// <summary>
    /// presentGet から、アイテム（itemMID）に itemID を含むプレゼントを返す。無ければ null。
    /// </summary>
    public static PresentList GetEventPresentInfoForItem(string itemID)
    {
        if (presentGet == null || presentGet.presents == null)
        {
            return null;
        }
        for (int i = 0; i < presentGet.presents.Length; i++)
        {
            PresentListItem[] items = presentGet.presents[i].items;
            for (int j = 0; items != null && j < items.Length; j++)
            {
                // Returns the first present, in array order, that has any item whose itemMID
                // equals itemID. Presents with null items are skipped.
                if (items[j].itemMID == itemID)
                {
                    return presentGet.presents[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 参加中イベントの期限切れチェック。event/status の後に呼ぶ。
    /// 期限切れならイベントを終了し（event/end）、イベント名を nbpt_event_limit_over に残して（InfoManager が通知する）
    /// ルート選択を消す。最後に yield する bool が結果（true = 期限切れ）。
    /// </summary>
    public static IEnumerator CheckEventLimitOver()
    {
        NBPTEvent joiningEvent = GetJoiningEvent();
        // No joined event, or time still left, yields false. Callers take the last yielded value,
        // and the yield break is what stops execution from going on to the end request.
        if (joiningEvent == null || GetEventCurrentRestTime() > 0)
        {
            yield return false;
            yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("eventID", joiningEvent.eventID);
        // Expects Config.GetLanguage() to contain an underscore. The part after the first
        // underscore, up to any next one, is sent.
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        IEnumerator e = MyWebRequest.Post("event/end", MyWebRequest.ErrorDialogType.NONE, form, false);
        // Yielding the request runs it inside this coroutine, so the cleanup below starts only
        // after the request has finished.
        yield return e;

        // Marks the cached event as no longer joined and drops the event/start reply, so
        // GetJoiningEvent will not pick this event again from cached data.
        joiningEvent.status = 0;
        eventStart = null;
        // Saves the title, or the eventID when the title is null, for a later notice. The route
        // choice and the end flag are then removed.
        PlayerPrefs.SetString(PlayerPrefsKey.eventLimitOver, joiningEvent.eventTitle != null ? joiningEvent.eventTitle : joiningEvent.eventID);
        PlayerPrefs.DeleteKey(PlayerPrefsKey.eventRouteID);
        PlayerPrefs.DeleteKey(PlayerPrefsKey.eventEndAfterFlag);
        PlayerPrefs.Save();

        yield return true;
    }

    #endregion

    #region ストレスチェック・ログインボーナス・動画報酬

    /// <summary>
    /// ストレスチェックを受けたことがあれば true（宣伝不要）。
    /// 宣伝する（false を返す）たびに nbpt_resume_count を数える。
    /// </summary>
    public static bool CheckStressCheckPromo()
    {
        if (checkIncentive != null && checkIncentive.playCount != null)
        {
            CheckIncentivePlayCount count = checkIncentive.playCount;
            // Any positive play count, or failing that a non-empty check history, means the check
            // has been taken and no promotion is needed.
            if (count.A > 0 || count.B > 0 || count.C > 0 || count.all > 0)
            {
                return true;
            }
        }
        if (checkGet != null && checkGet.history != null && checkGet.history.Length > 0)
        {
            return true;
        }
        // Reached only when promotion is due. Each such call adds one to the saved count, turning
        // 2 into 3, for example.
        PlayerPrefs.SetInt(PlayerPrefsKey.resumeCount, PlayerPrefs.GetInt(PlayerPrefsKey.resumeCount, 0) + 1);
        PlayerPrefs.Save();
        return false;
    }

    /// <summary>
    /// 最後に受け取った日が今日より前（または未受取）なら isLoginBonus を立てる。
    /// </summary>
    public static void CheckLoginBonusTime()
    {
        DateTime last;
        // Only calendar dates are compared: a bonus taken at 23:59 makes the next one available at
        // 00:01 the following day. Having no saved date also sets the flag.
        isLoginBonus = !LoadDateTime("nbpt_last_date_time_", "_loginbonus", out last) || last.Date < DateTime.Now.Date;
    }

    public static void SaveLoginBonusTime()
    {
        // Shares the story gauge clock's key head, but the "_loginbonus" tail keeps the stored
        // parts separate.
        SaveDateTime("nbpt_last_date_time_", "_loginbonus", DateTime.Now);
        isLoginBonus = false;
    }

    /// <summary>
    /// 動画視聴（無料）報酬を次に受け取れる時刻。記録が無ければ過去の時刻（すぐ受け取れる）。
    /// </summary>
    public static DateTime GetWatchRecoveryTime_FREE()
    {
        DateTime time;
        if (!LoadDateTime("nbpt_watch_ads_recovery_date_time_", string.Empty, out time))
        {
            // One minute in the past, so comparing it with the current time finds the reward
            // already available.
            time = DateTime.Now.AddMinutes(-1);
        }
        return time;
    }

    public static void UpdateWatchRecoveryTime_FREE()
    {
        // Stores the next allowed moment, 60 minutes from now, not the viewing time itself.
        SaveDateTime("nbpt_watch_ads_recovery_date_time_", string.Empty, DateTime.Now.AddMinutes(watchRecoverMinutes_FREE));
    }

    #endregion

    #region ゲージ

    /// <summary>
    /// Recomputes recovery before returning, so merely reading the gauge can also write
    /// PlayerPrefs.
    /// </summary>
    public static int StoryGaugeGet()
    {
        StoryGaugeRecoverTimeCheck();
        return storyGauge;
    }

    public static void StoryGaugeDec(int num)
    {
        StoryGaugeRecoverTimeCheck();
        // 満タンから減ったときに回復の起点を今にする
        if (storyGauge >= storyGaugeMax)
        {
            // At full or above, the recovery clock is idle, so it restarts now. Below full, the
            // existing clock is kept so partial progress survives: at 3 with 40 minutes elapsed,
            // spending 1 leaves 2 with 20 minutes to the next point.
            SaveDateTime("nbpt_last_date_time_", string.Empty, DateTime.Now);
        }
        // Never goes below 0: spending 3 from 2 leaves 0.
        storyGauge = Math.Max(0, storyGauge - num);
        PlayerPrefs.SetInt(PlayerPrefsKey.StoryGauge, storyGauge);
        PlayerPrefs.Save();
        // Run again so that StoryGaugeResetNextDateTime matches the new value.
        StoryGaugeRecoverTimeCheck();
    }

    /// <summary>
    /// ジェムでの補充。最大値を超えてもよい。
    /// </summary>
    public static void StoryGaugeAdd(int num)
    {
        StoryGaugeRecoverTimeCheck();
        // No clamp: 4 plus 3 stores 7. While the gauge is at or above 5, RecoverGauge returns
        // early, so time-based recovery waits until the gauge drops below the maximum.
        storyGauge += num;
        PlayerPrefs.SetInt(PlayerPrefsKey.StoryGauge, storyGauge);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 保存値を読み、前回の起点から経過した時間の分だけ回復する（最大値まで）。StoryGaugeResetNextDateTime は次の回復時刻。
    /// </summary>
    public static void StoryGaugeRecoverTimeCheck()
    {
        // Also refreshes StoryGaugeResetNextDateTime, which RecoverGauge fills through its out
        // argument.
        storyGauge = RecoverGauge(PlayerPrefsKey.StoryGauge, storyGaugeMax, "nbpt_last_date_time_", string.Empty, storyGaugeRecoverMinutes, out StoryGaugeResetNextDateTime);
    }

    public static int MiniGameGaugeGet()
    {
        MiniGameGaugeRecoverTimeCheck();
        return miniGameGauge;
    }

    public static void MiniGameGaugeDec(int num)
    {
        MiniGameGaugeRecoverTimeCheck();
        // Same clock restart as the story gauge, using the "_minigame" keys.
        if (miniGameGauge >= miniGameGaugeMax)
        {
            SaveDateTime("nbpt_last_date_time_", "_minigame", DateTime.Now);
        }
        MiniGameGaugeSet(Math.Max(0, miniGameGauge - num));
    }

    /// <summary>
    /// Stores the value as given, without clamping to 0 or the maximum and without touching the
    /// recovery clock.
    /// </summary>
    public static void MiniGameGaugeSet(int num)
    {
        miniGameGauge = num;
        PlayerPrefs.SetInt(PlayerPrefsKey.MiniGameGauge, miniGameGauge);
        PlayerPrefs.Save();
    }

    public static void MiniGameGaugeRecoverTimeCheck()
    {
        DateTime next;
        // The next recovery time is computed here but not kept.
        miniGameGauge = RecoverGauge(PlayerPrefsKey.MiniGameGauge, miniGameGaugeMax, "nbpt_last_date_time_", "_minigame", miniGameGaugeRecoverMinutes, out next);
    }

    /// <summary>
    /// gaugeKey の値に、起点（keyHead + year.. + keyTail）から minutes ごとに 1 を足して保存し、返す。
    /// 回復した分だけ起点を進める。next は次に回復する時刻（満タンなら今）。
    /// </summary>
    private static int RecoverGauge(string gaugeKey, int max, string keyHead, string keyTail, int minutes, out DateTime next)
    {
        DateTime now = DateTime.Now;
        // Reloads the saved gauge instead of using the static field, so PlayerPrefs holds the
        // value that counts. A missing key counts as full.
        int gauge = PlayerPrefs.GetInt(gaugeKey, max);
        next = now;
        if (gauge >= max)
        {
            return gauge;
        }
        DateTime from;
        // With no saved start, or one later than now (for instance after the device clock moved
        // back), the clock restarts from now.
        if (!LoadDateTime(keyHead, keyTail, out from) || from > now)
        {
            from = now;
            SaveDateTime(keyHead, keyTail, from);
        }
        // Counts whole intervals only. Example: gauge 2 of 5, 60-minute steps, start 10:00, now
        // 12:30. That is 150 minutes, so count is 2, the gauge becomes 4, the start moves to 12:00
        // and next becomes 13:00.
        int count = (int)((now - from).TotalMinutes / minutes);
        if (count > 0)
        {
            // Capped at max. The start still advances by every counted step, and the early return
            // above keeps a full gauge from using that clock.
            gauge = Math.Min(max, gauge + count);
            from = from.AddMinutes(count * minutes);
            SaveDateTime(keyHead, keyTail, from);
            PlayerPrefs.SetInt(gaugeKey, gauge);
            PlayerPrefs.Save();
        }
        // When recovery reaches full, next stays at the current time set earlier.
        if (gauge < max)
        {
            next = from.AddMinutes(minutes);
        }
        return gauge;
    }

    private static void SaveDateTime(string keyHead, string keyTail, DateTime time)
    {
        // Stored as seven local-time integers, so the DateTimeKind is not kept. Every call also
        // saves PlayerPrefs.
        PlayerPrefs.SetInt(keyHead + "year" + keyTail, time.Year);
        PlayerPrefs.SetInt(keyHead + "month" + keyTail, time.Month);
        PlayerPrefs.SetInt(keyHead + "day" + keyTail, time.Day);
        PlayerPrefs.SetInt(keyHead + "hour" + keyTail, time.Hour);
        PlayerPrefs.SetInt(keyHead + "minute" + keyTail, time.Minute);
        PlayerPrefs.SetInt(keyHead + "second" + keyTail, time.Second);
        PlayerPrefs.SetInt(keyHead + "millisecond" + keyTail, time.Millisecond);
        PlayerPrefs.Save();
    }

    private static bool LoadDateTime(string keyHead, string keyTail, out DateTime time)
    {
        time = DateTime.MinValue;
        // Only the year key marks a saved time; missing month to millisecond keys fall back to
        // January 1 at midnight. Stored parts outside valid ranges would make the DateTime
        // constructor throw.
        if (!PlayerPrefs.HasKey(keyHead + "year" + keyTail))
        {
            return false;
        }
        time = new DateTime(
            PlayerPrefs.GetInt(keyHead + "year" + keyTail),
            PlayerPrefs.GetInt(keyHead + "month" + keyTail, 1),
            PlayerPrefs.GetInt(keyHead + "day" + keyTail, 1),
            PlayerPrefs.GetInt(keyHead + "hour" + keyTail, 0),
            PlayerPrefs.GetInt(keyHead + "minute" + keyTail, 0),
            PlayerPrefs.GetInt(keyHead + "second" + keyTail, 0),
            PlayerPrefs.GetInt(keyHead + "millisecond" + keyTail, 0));
        return true;
    }

    #endregion

    #region サーバー応答
    /// <summary>
    /// Classes from here on mirror the fields of each reply. Nullable ints allow a number to be
    /// left null when the reply gives none.
    /// </summary>
    public class APIError
    {
        public string errors;
        public int? hour;
    }

    public class TimeGet
    {
        public TimeGetTime time;
    }

    public class TimeGetTime
    {
        public string date;
    }

    public class AppVersions
    {
        public AppVersion[] versions;
    }

    public class AppVersion
    {
        public string platform;
        public string version;
    }

    public class AssetGet
    {
        public string timestamp;
        public List<AssetData> assets;
    }

    public class AssetData
    {
        public string assetID;
        public string fileURL;
    }

    public class AssetBundleList
    {
        public AssetBundleData[] list;
    }

    public class AssetBundleData
    {
        public string category;
        public string fileName;
    }

    /// <summary>
    /// Its list uses the same element type as purchaseProducts above.
    /// </summary>
    public class IAPList
    {
        public Purchaser.PurchaseProduct[] list;
    }

    public class Register
    {
        public string userToken;
        public int userID;
        public string transferCode;
    }

    public class TransferDo
    {
        public string userToken;
        public int? userID;
        public string transferCode;
    }

    public class NameSave
    {
        public string firstName;
        public string lastName;
    }

    /// <summary>
    /// coin is nullable, and EventMission treats null differently from 0 when choosing between
    /// refill and purchase.
    /// </summary>
    public class UserStatus
    {
        public int? userID;
        public string firstName;
        public string lastName;
        public string birthday;
        public string userCreatedAt;
        public int? coin;
        public int? point;
        public int coinFragments;
        public ScenarioStatus[] scenarioStatus;
    }

    public class ScenarioStatus
    {
        public string storyID;
        public string currentScenarioID;
        public int? currentStoryPoint;
        public int? currentMissionPoint;
        public NextScenario[] nextScenarios;
    }

    public class NextScenario
    {
        public string scenarioID;
        public int? stage;
        public int? route1RequiredStoryPoint;
    }

    /// <summary>
    /// CheckScenarioReaded matches on scenarioID, and GetCurrentScenarioStatus falls back to
    /// storyID when no character is selected.
    /// </summary>
    public class ScenarioStart
    {
        public string scenarioID;
        public string storyID;
        public string title;
        public int? stage;
        public int? story;
        public int? requiredTicket;
        public int? route1RequiredStoryPoint;
        public int? route2RequiredStoryPoint;
        public int? route1RequiredMissionPoint;
        public int? route2RequiredMissionPoint;
        public string route1ScenarioData;
        public string route2ScenarioData;
        public string choice1Item;
        public string choice2Item;
        public string choice3Item;
        public int? choice1GetStoryPoint;
        public int? choice2GetStoryPoint;
        public int? choice3GetStoryPoint;
        public string choice1ScenarioData;
        public string choice2ScenarioData;
        public string choice3ScenarioData;
        public string afterChoiceScenarioData;
        public int routeChoice;
    }

    public class ScenarioFinish
    {
        public NextScenario[] nextScenarios;
        public int? currentStoryPoint;
        public Tips tips;
        public string[] insentiveAvailableChecks;
        public string firstScenarioID;
    }

    public class Tips
    {
        public string content;
    }

    public class ScenarioFinish_Post
    {
        public string scenarioID;
        public int? choice;
        public int? route;
    }

    public class StoryGet
    {
        public StoryData[] stories;
    }

    public class StoryData
    {
        public string storyID;
        public string characterID;
        public string firstScenarioID;
    }

    public class StoryStatus
    {
        public StoryStatusScenarioData[] scenarioData;
    }

    public class StoryStatusScenarioData
    {
        public string storyID;
        public StoryStatusStage[] stages;
    }

    public class StoryStatusStage
    {
        public StoryStatusScenario[] scenarios;
    }

    /// <summary>
    /// read is the flag that both read checks above test.
    /// </summary>
    public class StoryStatusScenario
    {
        public string scenarioID;
        public bool read;
    }

    public class StageGet
    {
    }

    public class StillGet
    {
        public StillData[] stills;
    }

    public class StillData
    {
        public string stillID;
        public string title;
        public string storyID;
        public string conditionScenarioID;
        public int? conditionRoute;
        public string imagePath;
        public bool enable;
        public string[] characterIDs;
    }

    public class CharacterGet
    {
        public CharacterData[] characters;
    }

    public class CharacterData
    {
        public string characterID;
        public string firstName;
        public string lastName;
        public string storyID;
    }

    public class MyData
    {
        public string charaID;
        public string storyID;
        public string scenario;
        public int? affection;
    }

    public class LoginBonusGet
    {
        public int? currentDay;
        public LoginBonusData[] loginBonus;
        public LoginBonusData[] loginLoop;
    }

    public class LoginBonusData
    {
        public string presentImagePath;
        public string presentDescription;
        public int? itemCount;
    }

    public class LoginBonusAdd
    {
        public int? currentDay;
        public int? presentID;
    }

    public class PresentAdd
    {
        public string presentID;
        public string presentDescription;
        public PresentAddItem[] items;
    }

    public class PresentAddItem
    {
        public string itemImagePath;
        public int? amount;
    }

    public class PresentGet
    {
        public PresentList[] presents;
    }

    public class PresentList
    {
        public string presentID;
        public int? status;
        public string presentDate;
        public string receivedDate;
        public string presentTitle;
        public string presentDescription;
        public string presentImagePath;
        public PresentListItem[] items;
    }

    public class PresentListItem
    {
        public string itemImagePath;
        public string itemMID;
    }

    public class PresentUse
    {
    }

    public class InfoGet
    {
        public List<Info> info;
    }

    public class Info
    {
        public int id;
        public int enable;
        public int forceView;
        public string category;
        public string infoTitle;
        public string infoData;
        public string infoOpenDate;
        public string infoCloseDate;
        public string banner_image_url;
        public string scene;
        public string targetPlatform;
        public string targetCountry;
    }

    public class StoreItemGet
    {
        public StoreItemData[] storeItems;
    }

    public class StoreItemData
    {
        public string storeItemID;
        public string presentID;
        public string imagePath;
        public bool isSale;
        public int? purchaseLimit;
        public int? purchaseCount;
        public int? order;
        public int? endHour;
        public string closeAt;
    }

    public class StoreItemLog
    {
        public string storeItemID;
        public int? purchaseCount;
    }

    public class AddStoryGauge
    {
        public int? point;
        public int? addGauge;
    }

    public class AddStoryPoint
    {
        public int? point;
        public int? addStoryPoint;
        public int? currentStoryPoint;
    }

    public class GachaGet
    {
        public GachaData[] gachas;
    }

    public class GachaData
    {
        public string gachaID;
        public string imagePath;
        public string[] characterIDs;
        public int? haveItemCount;
        public int? itemCount;
        public int? usePaidPoint;
    }

    public class GachaDetail
    {
        public GachaDetailGacha gachas;
    }

    public class GachaDetailGacha
    {
        public GachaDetailItem[] items;
    }

    public class GachaDetailItem
    {
        public bool have;
        public string imagePath;
        public string presentTitle;
        public string presentDescription;
        public GachaDetailItemDetail[] items;
    }

    public class GachaDetailItemDetail
    {
        public string itemSideStoryID;
    }

    public class GachaPlay
    {
        public GachaPresent[] present;
        public int? afterPaidPoint;
    }

    public class GachaPresent
    {
        public string presentID;
        public string presentImagePath;
        public string presentTitle;
        public string presentDescription;
        public GachaPresentItem[] items;
    }

    public class GachaPresentItem
    {
        public string itemSideStoryID;
    }

    public class SideStoryGet
    {
        public SideStoryData[] sideStories;
    }

    public class SideStoryData
    {
        public string sideStoryID;
        public bool have;
        public bool read;
    }

    public class SideStoryStart
    {
        public string sideStoryID;
        public string route1ScenarioData;
        public string route2ScenarioData;
        public string choice1Item;
        public string choice2Item;
        public string choice3Item;
        public string choice1ScenarioData;
        public string choice2ScenarioData;
        public string choice3ScenarioData;
        public string afterChoiceScenarioData;
        public int routeChoice;
    }

    public class SideStoryFinish_Post
    {
        public string sideStoryID;
    }

    public class EventGet
    {
        public NBPTEvent[] events;
    }

    /// <summary>
    /// status 1 marks the joined event for GetJoiningEvent. CheckEventLimitOver sets it to 0 in the
    /// cache on expiry.
    /// </summary>
    public class NBPTEvent
    {
        public string eventID;
        public string eventTitle;
        public string eventMainImages;
        public string bannerPath;
        public string[][] characterIDs;
        public bool inTime;
        public bool played;
        public int status;
        public int? limitTime;
        public int? needCoin;
        public int? progress;
    }

    /// <summary>
    /// accept is compared with "short coin" in GetJoiningEvent. Any other value, with an eventID
    /// set, makes this event the joined one.
    /// </summary>
    public class EventStart
    {
        public string accept;
        public string eventID;
        public string prologueScenarioID;
    }

    public class EventScenarioStart
    {
        public string eventScenarioID;
        public int? route1RequiredStoryPoint;
        public int? route1RequiredMissionPoint;
        public string route1ScenarioData;
        public string route2ScenarioData;
        public string choice1Item;
        public string choice2Item;
        public string choice3Item;
        public string choice1ScenarioData;
        public string choice2ScenarioData;
        public string choice3ScenarioData;
        public string afterChoiceScenarioData;
        public int routeChoice;
    }

    public class EventScenarioEnd
    {
        public string eventStoryID;
        public string clearPresentID;
        public EventClearReadScenario[] clearReadScenarios;
        public EventSpecialPresent[] specialPresentIDs;
    }

    public class EventClearReadScenario
    {
    }

    public class EventSpecialPresent
    {
        public string presentID;
    }

    /// <summary>
    /// Same fields as ScenarioFinish_Post, kept as a separate instance for event scenarios.
    /// </summary>
    public class EventScenarioEnd_Post
    {
        public string scenarioID;
        public int? choice;
        public int? route;
    }

    /// <summary>
    /// restTime drives the expiry check in CheckEventLimitOver. scenarioStatus is searched by
    /// eventStoryID against the saved route.
    /// </summary>
    public class EventStatus
    {
        public EventStatusScenarioStatus[] scenarioStatus;
        public int? restTime;
    }

    public class EventStatusScenarioStatus
    {
        public string eventStoryID;
        public string imagePath;
        public string currentStageTitle;
        public string currentScenarioID;
        public string firstScenarioID;
        public string[] characterIDs;
        public int? story;
        public int? currentStageStoryCount;
        public int? currentStoryPoint;
        public int? currentMissionPoint;
        public EventStatusScenarioStatusNextScenario[] nextScenarios;
    }

    /// <summary>
    /// EventMission finds entries by eventScenarioID, and a null route1RequiredMissionPoint never
    /// enables the clear button.
    /// </summary>
    public class EventStatusScenarioStatusNextScenario
    {
        public string eventScenarioID;
        public int? stage;
        public int? route1RequiredStoryPoint;
        public int? route1RequiredMissionPoint;
    }

    public class EventSelectableStory
    {
        public string eventStoryID;
    }

    public class EventEnd
    {
    }

    public class EventEndGet
    {
        public EventEndGetEventStory[] eventStories;
    }

    public class EventEndGetEventStory
    {
        public string eventStoryID;
        public EventEndGetEventStoryEnd[] ends;
    }

    public class EventEndGetEventStoryEnd
    {
        public string endType;
        public string endID;
        public bool cleared;
    }

    public class EventStoryPointAdd
    {
        public int? point;
        public int? addStoryPoint;
        public int? currentStoryPoint;
    }

    public class EventMissionPointAdd
    {
        public int? point;
        public int? addMissionPoint;
        public int? currentMissionPoint;
    }

    public class MissionPointAdd
    {
        public int? point;
        public int? addMissionPoint;
        public int? currentMissionPoint;
    }

    public class EventRewardStatus
    {
        public EventStatusRewardResult[] rewardResults;
        public EventStatusReadResult[] readResults;
        public int? restTime;
    }

    public class EventStatusRewardResult
    {
        public string imagePath;
        public string rewardStatus;
        public int? remainTime;
    }

    public class EventStatusReadResult
    {
        public string thumbnail;
        public bool status;
    }

    public class EventReadGet
    {
    }

    public class MiniGameGet
    {
        public string minigameID;
        public string question;
        public MiniGameSelection[] selections;
    }

    public class MiniGameSelection
    {
        public string selection;
    }

    public class MiniGamePlay
    {
        public string tips;
        public int? mainStoryMissionPoint;
        public int? eventStoryMissionPoint;
    }

    public class MentalTipsGet
    {
    }

    public class StaminaAdd
    {
        public int? point;
    }

    public class CheckGet
    {
        public CheckHistory[] history;
    }

    public class CheckHistory
    {
        public int? id;
        public string memo;
        public string date;
        public CheckComment A;
        public CheckComment B;
        public CheckComment C;
        public CheckComment D;
        public CheckComment all;
    }

    public class CheckComment
    {
        public string comment;
    }

    public class CheckStart
    {
        public CheckStartQuestion[] questionA;
        public CheckStartQuestion[] questionB;
        public CheckStartQuestion[] questionC;
        public CheckStartQuestion[] questionD;
    }

    public class CheckStartQuestion
    {
        public string question;
        public string itemDescription;
        public string item;
        public CheckStartQuestionSelection[] selections;
    }

    public class CheckStartQuestionSelection
    {
        public string title;
    }

    public class CheckFinish_Post
    {
        public string lang;
        public int[] answerA;
        public int[] answerB;
        public int[] answerC;
        public int[] answerD;
        public int resumeCount;
    }

    public class CheckFinish
    {
        public CheckComment A;
        public CheckComment B;
        public CheckComment C;
        public CheckComment D;
        public CheckComment all;
        public int? addPoint;
        public int? id;
    }

    public class CheckIncentive
    {
        public CheckIncentivePlayCount playCount;
    }

    /// <summary>
    /// Unlike CheckHistory, there is no D counter here, so CheckStressCheckPromo tests only A, B, C
    /// and all.
    /// </summary>
    public class CheckIncentivePlayCount
    {
        public int A;
        public int B;
        public int C;
        public int all;
    }

    public class HomeVoiceGet
    {
        public HomeVoiceData[] voices;
    }

    public class HomeVoiceData
    {
        public string charaID;
        public string comment;
        public string commentImage;
        public string voiceFile;
    }

    public class AlbumVoiceGet
    {
        public AlbumVoiceData[] voices;
    }

    public class AlbumVoiceData
    {
        public string voiceID;
        public string charaID;
        public string description;
        public string conditonText;
        public string voiceFile;
        public bool have;
        public bool listened;
    }

    public class ShopItemGet
    {
        public ShopItemData[] shopitems;
    }

    public class ShopItemData
    {
        public string shopItemID;
        public int shopType;
        public int enable;
        public string shopItemName;
        public string shopItemDescription;
        public string imagePath;
        public string targetPlatform;
        public string targetCountry;
        public int? paidPrice;
        public int? pointPrice;
        public int? purchaseLimit;
        public int? purchasedCount;
        public string[] characterIDs;
        public bool isExtraItem;
        public ShopItemSideStory[] items;
    }

    public class ShopItemSideStory
    {
        public string sideStoryID;
    }

    public class ShopItemBuy
    {
        public int? pointPrice;
    }

    public class BannerGet
    {
        public BannerData[] banners;
    }

    public class BannerData
    {
        public int enable;
        public string imagePath;
        public string scene;
        public string sceneCategoty;
    }

    #endregion
}
