/*
 * Sends POST requests to the game server's API as Unity coroutines, shows or retries on failures
 * through dialogs, and on success parses each reply into static state on NBPTMainSystem. Post
 * builds the request with a form or raw JSON body and the user token header, then waits for it. It
 * hands the finished request to CheckRequestErrorAndSwitchAPIFunc, which either runs the API_
 * handler picked by the relative URL or parses the error body into NBPTMainSystem.apiError. Post
 * then applies the ErrorDialogType policy and publishes its outcome through WebRequestManager.ret,
 * its last yielded value and the static responseCode. Handlers overwrite shared static fields, and
 * several patch data loaded by earlier calls, such as the store list, login bonus or user status,
 * so those calls must have succeeded first.
 */
using UnityEngine.Networking;
using System.Collections;
using System.Text;
using UnityEngine;
using LitJson;

/// <summary>
/// Every API member is static, so Post runs as a coroutine and needs no instance of this class.
/// </summary>
public class MyWebRequest : MonoBehaviour
{
    private void Start()
    {
    }
    
    private void Update()
    {
    }
    
    /// <summary>
    /// Coroutine that repeats one POST until it reaches an outcome. Network errors are retried
    /// under every errorDialogType, so a call can keep looping while the connection stays down.
    /// HTTP errors follow errorDialogType. The final outcome is written to WebRequestManager.ret
    /// and yielded as a bool as the last value. getResponseCode then reports the status, or 0 after
    /// a failure.
    /// </summary>
    public static IEnumerator Post(string url, ErrorDialogType errorDialogType, WWWForm form = null, bool eventSystemActiveChange = true, string dialogText = null, string postJson = null, bool isMustGet = false, bool allowNoTokenPost = false)
    {
        // isMustGet: the reply is needed to go on, so a server error is shown and retried, never given up.
        if (isMustGet && errorDialogType != ErrorDialogType.NONE_RETRY)
            errorDialogType = ErrorDialogType.OK_RETRY;
        // Cleared so that an error from an earlier call cannot trigger the auth-error branch
        // below. In this class it is set again only when an HTTP error body parses as APIError.
        NBPTMainSystem.apiError = null;
        // Stays true unless a dialog path gives up, so NOTIFY leaves the loop still reporting
        // success.
        bool result = true;
        
        // A caller-supplied form is sent as is, without the lang field.
        if (form == null)
        {
            form = new WWWForm();
            // The language string must contain an underscore, and the part after the first one is
            // sent. Without an underscore, Split returns a single element and index 1 throws.
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        }
        
        // Each pass builds and sends a fresh request. A continue means retry, and the break at the
        // bottom ends the loop.
        while (true)
        {
            // Blocks UI input while the request runs. Only the dialog branches turn it back on, so
            // Post leaves it off after a success or a NOTIFY outcome.
            if (eventSystemActiveChange)
                NBPTMainSystem.eventSystemObj.SetActive(false);
            
            // The sent URL is apiURL plus the relative path. CheckRequestErrorAndSwitchAPIFunc
            // matches that same relative string, so it must be passed exactly as listed there.
            UnityWebRequest request = UnityWebRequest.Post(
                NBPTMainSystem.apiURL + url, form);
            // allowNoTokenPost: with no token yet, the request goes out without the header.
            if (!allowNoTokenPost || !string.IsNullOrEmpty(NBPTMainSystem.userToken))
                request.SetRequestHeader("X-USER-TOKEN", NBPTMainSystem.userToken);
            // With postJson, the raw UTF-8 bytes replace the form body and the Content-Type
            // becomes application/json. The form then only served to create the request. A fresh
            // buffer download handler is attached so that handlers can read downloadHandler.text.
            if(postJson != null)
            {    byte[] postBytes = Encoding.UTF8.GetBytes(postJson);
                request.uploadHandler = new UploadHandlerRaw(postBytes);
                request.downloadHandler = new DownloadHandlerBuffer();    
                request.SetRequestHeader("Content-Type", "application/json");
            }

            // Suspends the coroutine until the request has finished.
            yield return request.Send();
            // Written after every attempt, so the last retry's status is the one that stays. The
            // field is shared by all Post calls.
            responseCode = request.responseCode;
            
            // Connection-level failure, retried whatever errorDialogType says. With NONE it
            // retries at once, with no dialog and with input still off. With any other type, an OK
            // dialog is shown and the loop goes round again after the dialog closes.
            if (request.isNetworkError)
            {
                if (errorDialogType != ErrorDialogType.NONE)
                {
                    if (eventSystemActiveChange)
                        NBPTMainSystem.eventSystemObj.SetActive(true);
                    
                    // dialogText persists across passes. Once a default has been filled in here,
                    // later dialogs in the same call reuse it instead of choosing their own
                    // default.
                    if(dialogText == null)
                        dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                        
                    yield return FileManager.myDialog.ShowDialogOK(dialogText);
                }
                
                continue;
            }
            else if (MyWebRequest.CheckRequestErrorAndSwitchAPIFunc(request, url))
            {
                // A stored token together with an auth-error reply ends the loop with the
                // handed-over-account notice, whatever errorDialogType is, and without retrying.
                // GetString returns the null default only when the key is absent, so this tests
                // whether a token key exists. After a 429, apiError is not refreshed for that
                // attempt.
                if (PlayerPrefs.GetString("nbpt_user_token", null) != null && NBPTMainSystem.apiError != null && NBPTMainSystem.apiError.errors == "auth error")
                {
                    // Input is turned back on here even when eventSystemActiveChange is false.
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanNotLogInBecauseItIsAHandedOverAccount);
                    yield return FileManager.myDialog.ShowDialogOK(dialogText);
                    break;
                }
                
                // HTTP-error policy. A continue inside the switch restarts the while loop, while a
                // switch break falls to the loop-ending break below.
                switch (errorDialogType)
                {
                    case ErrorDialogType.YESNO:
                        if (eventSystemActiveChange)
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                        
                        if (PlayerPrefs.GetString("nbpt_user_token", null) != null && NBPTMainSystem.apiError != null && NBPTMainSystem.apiError.errors == "auth error")
                        {
                            dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanNotLogInBecauseItIsAHandedOverAccount);
                        }
                        else if (dialogText == null)
                        {
                            dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.couldNotConnectToTheNetworkDoYouWantToReconnect);
                        }

                        yield return FileManager.myDialog.ShowDialogYESNO(dialogText, string.Empty, MyDialog.POPSIZE.M, 24, 1f, 36, 1f);

                        // Yes retries the whole request. No gives up with result false, which also
                        // zeroes responseCode at the common exit.
                        if (FileManager.myDialog.GetReturnYESNO())
                        {
                            continue;
                        }
                        result = false;
                        break;
                    // Shows one notice and gives up without retrying.
                    case ErrorDialogType.OK:
                        if (eventSystemActiveChange)
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                        
                        if(dialogText == null)
                            dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                        
                        yield return FileManager.myDialog.ShowDialogOK(dialogText);
                        
                        result = false;
                        break;
                    // Shows the notice and retries after it closes, so the call ends only once the
                    // server accepts the request. isMustGet steers calls here.
                    case ErrorDialogType.OK_RETRY:
                        if (eventSystemActiveChange)
                            NBPTMainSystem.eventSystemObj.SetActive(true);
                        
                        if(dialogText == null)
                            dialogText = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress);
                        
                        yield return FileManager.myDialog.ShowDialogOK(dialogText);
                        
                        continue;
                    // Silent: the loop ends with result still true, so the caller sees success.
                    // Any error body is available only through NBPTMainSystem.apiError, and input
                    // is not re-enabled.
                    case ErrorDialogType.NOTIFY:
                        break;
                    // Returns before the common exit, so it sets the same outputs itself: status
                    // 0, WebRequestManager.ret false, and a yielded false.
                    case ErrorDialogType.NONE:
                        responseCode = 0;
                        WebRequestManager.ret = false;
                        yield return false;
                        yield break;
                    // Retries at once with no dialog and with input still off, so a steadily
                    // failing endpoint keeps the coroutine looping.
                    case ErrorDialogType.NONE_RETRY:
                        continue;
                }
            }
            // Reached after a success, NOTIFY, OK, or a No answer to YESNO.
            break;
        }
        
        // A failed call reports status 0, so getResponseCode cannot tell which HTTP error ended
        // it.
        if (!result)
            responseCode = 0;
        // The outcome is published twice: in the static WebRequestManager.ret and as the last
        // value the enumerator yields.
        WebRequestManager.ret = result;
        yield return result;
        yield break;
    } 
    
    /// <summary>
    /// Shared by every Post call, so overlapping calls overwrite each other's value.
    /// </summary>
    private static long responseCode;

    /// <summary>
    /// HTTP status of the last Post; 0 when that Post ended without success.
    /// </summary>
    public static long getResponseCode()
    {
        return responseCode;
    }
    
    /// <summary>
    /// Returns true for an HTTP error, including status 429, unless it is excepted
    /// below. On success it stores the reply through the matching API_ handler and returns false. A
    /// URL not listed here gets no handler and still counts as success.
    /// </summary>
    public static bool CheckRequestErrorAndSwitchAPIFunc(UnityWebRequest request, string url)
    {
        //TooManyRequest
        if (request.responseCode == 429)
        {
            // A 429 returns before the body is parsed, so apiError is not updated and keeps
            // whatever it held before this attempt.
            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
            Debug.Log("錯誤");
            return true;
        }
        
        // Success path. The relative URL picks a handler that parses downloadHandler.text into
        // NBPTMainSystem state, and matching is exact and case-sensitive. An exception from a
        // handler propagates out through Post; examples are JsonMapper on a malformed body, or
        // .Value on a missing nullable field.
        if(request.isHttpError == false)
        {
            switch (url)
            {
                case "user/still/get":API_StillGet(request);
                    break;
                case "user/scenario/start":API_ScenarioStart(request);
                    break;
                case "user/scenario/finish":API_ScenarioFinish(request);
                    break;
                case "user/story/get":API_StoryGet(request);
                    break;
                case "user/stage/get":API_StageGet(request);
                    break;
                case "user/status":API_UserStatus(request);
                    break;
                case "user/name/save":API_NameSave(request);
                    break;
                case "user/birthday/save":API_BirthdaySave(request);
                    break;
                case "asset/get":API_AssetGet(request);
                    break;
                case "user/register":API_Register(request);
                    break;
                case "info/get":API_InfoGet(request);
                    break;
                case "user/present/add":API_PresentAdd(request);
                    break;
                case "user/present/get":API_PresentGet(request);
                    break;
                case "user/present/use":API_PresentUse(request);
                    break;
                case "transfer/password/save":API_TransferPasswordSave(request);
                    break;
                case "transfer/do":API_TransferDo(request);
                    break;
                case "app/version/get":API_AppVersionGet(request);
                    break;
                case "user/storypoint/addStoryGauge":API_AddStoryGauge(request);
                    break;
                case "time/get":API_TimeGet(request);
                    break;
                case "user/storystatus/get":API_StoryStatusGet(request);
                    break;
                
                case "character/get":API_CharacterGet(request);
                    break;
                case "user/loginbonus/get":API_LoginBonusGet(request);
                    break;
                case "user/loginbonus/add":API_LoginBonusAdd(request);
                    break;
                case "user/storypoint/addStoryPoint":API_AddStoryPoint(request);
                    break;
                case "storeitem/get":API_StoreItemGet(request);
                    break;
                case "storeitem/log/add":API_StoreItemLogAdd(request);
                    break;
                case "user/gacha/get":API_GachaGet(request);
                    break;
                case "user/gacha/detail":API_GachaDetail(request);
                    break;
                case "user/gacha/play":API_GachaPlay(request);
                    break;
                case "user/sidestory/get":API_SideStoryGet(request);
                    break;
                case "user/sidestory/start":API_SideStoryStart(request);
                    break;
                // Listed with no handler, so its reply body is ignored.
                case "user/sidestory/finish":
                    break;
                
                case "event/get":API_EventGet(request);
                    break;
                case "event/start":API_EventStart(request);
                    break;
                case "event/scenario/start":API_EventScenarioStart(request);
                    break;
                case "event/scenario/end":API_EventScenarioEnd(request);
                    break;
                case "event/status":API_EventStatus(request);
                    break;
                case "event/end":API_EventEnd(request);
                    break;
                case "event/storypoint/add":API_EventStoryPointAdd(request);
                    break;
                case "event/end/get":API_EventEndGet(request);
                    break;
                case "event/reward/status":API_EventRewardStatus(request);
                    break;
                
                case "minigame/get":API_MiniGameGet(request);
                    break;
                case "user/minigame/play":API_MiniGamePlay(request);
                    break;
                case "user/missionpoint/add":API_MissionPointAdd(request);
                    break;
                case "event/missionpoint/add":API_EventMissionPointAdd(request);
                    break;
                
                case "user/mentaltips/get":API_MentalTipsGet(request);
                    break;
                case "user/check/get":API_CheckGet(request);
                    break;
                case "user/check/start":API_CheckStart(request);
                    break;
                case "user/check/finish":API_CheckFinish(request);
                    break;
                case "user/stamina/add":API_StaminaAdd(request);
                    break;
                case "user/homevoice/get":API_HomeVoiceGet(request);
                    break;
                case "user/albumvoice/get":API_AlbumVoiceGet(request);
                    break;
                case "shopitem/get":API_ShopItemGet(request);
                    break;
                case "shopitem/buy":API_ShopItemBuy(request);
                    break;
                
                case "user/check/incentive":API_CheckIncentive(request);
                    break;
                
                case "banner/get":API_BannerGet(request);
                    break;
                case "event/read/get":API_EventReadGet(request);
                    break;
            }
            // false tells Post that the request succeeded.
            return false;
        }
        else
        {
            // If the error body is not valid APIError JSON, input is turned back on and true is
            // returned. Post then applies its error policy, with apiError null.
            try
            {
                // The parsed error stays in NBPTMainSystem.apiError for Post's auth-error test and
                // for callers until the next Post clears it.
                NBPTMainSystem.apiError = JsonMapper.ToObject<NBPTMainSystem.APIError>(request.downloadHandler.text);
            }
            catch
            {
                // Turned on regardless of Post's eventSystemActiveChange argument, which this
                // method does not receive.
                NBPTMainSystem.eventSystemObj.SetActive(true);

                return true;
            }

            // Only transfer/do has error-specific handling. Every other listed URL, and any
            // unlisted one, falls through to the logging below and returns true.
            switch (url)
            {
                case "user/still/get":
                    break;
                case "user/scenario/start":
                    break;
                case "user/scenario/finish":
                    break;
                case "user/story/get":
                    break;
                case "user/stage/get":
                    break;
                case "user/status":
                    break;
                case "user/name/save":
                    break;
                case "user/birthday/save":
                    break;
                case "asset/get":
                    break;
                case "user/register":
                    break;
                case "info/get":
                    break;
                case "user/present/add":
                    break;
                case "user/present/get":
                    break;
                case "user/present/use":
                    break;
                case "transfer/password/save":
                    break;
                case "transfer/do":
                    // A transfer/do error whose body has an hour field is reported to Post as
                    // success (false). No handler runs, and apiError still holds the parsed error
                    // for the caller to read.
                    if (NBPTMainSystem.apiError.hour != null)
                    {
                        Debug.Log(request.responseCode);
                        Debug.Log(request.downloadHandler.text);
                        Debug.Log("錯誤");
                        return false;
                    }
                    
                    break;
                case "app/version/get":
                    break;
                case "user/storypoint/addStoryGauge":
                    break;
                case "time/get":
                    break;
                case "user/storystatus/get":
                    break;
                case "character/get":
                    break;
                case "user/loginbonus/get":
                    break;
                case "user/loginbonus/add":
                    break;
                case "user/storypoint/addStoryPoint":
                    break;
                case "storeitem/get":
                    break;
                case "storeitem/log/add":
                    break;
                case "user/gacha/get":
                    break;
                case "user/gacha/detail":
                    break;
                case "user/gacha/play":
                    break;
                case "user/sidestory/get":
                    break;
                case "user/sidestory/start":
                    break;
                case "user/sidestory/finish":
                    break;
                case "event/get":
                    break;
                case "event/start":
                    break;
                case "event/scenario/start":
                    break;
                case "event/scenario/end":
                    break;
                case "event/status":
                    break;
                case "event/end":
                    break;
                case "event/storypoint/add":
                    break;
                case "event/end/get":
                    break;
                case "event/reward/status":
                    break;   
                
                case "minigame/get":
                    break;
                case "user/minigame/play":
                    break;
                case "user/missionpoint/add":
                    break;
                case "event/missionpoint/add":
                    break;
                case "user/mentaltips/get":
                    break;
                case "user/check/get":
                    break;
                case "user/check/start":
                    break;
                case "user/check/finish":
                    break;
                case "user/stamina/add":
                    break;
                case "user/homevoice/get":
                    break;
                case "user/albumvoice/get":
                    break;
                case "shopitem/get":
                    break;
                case "shopitem/buy":
                    break;
                case "user/check/incentive":
                    break;
                case "banner/get":
                    break;
                case "event/read/get":
                    break;
            }
            
            // Logs the status, the body and a fixed marker string before reporting the error.
            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
            Debug.Log("錯誤");
        }
        
        // Always true on this path, because isHttpError had to be true to get here.
        return request.isHttpError;
    }

    /// <summary>
    /// Updates the purchase count of the first cached store item whose ID matches the reply.
    /// Nothing changes when none matches. It reads storeItemGet, so storeitem/get must have
    /// succeeded earlier.
    /// </summary>
    public static void API_StoreItemLogAdd(UnityWebRequest request)
    {
        NBPTMainSystem.StoreItemLog v = JsonMapper.ToObject<NBPTMainSystem.StoreItemLog>(request.downloadHandler.text);
        
        for (int i = 0;i < NBPTMainSystem.storeItemGet.storeItems.Length;i++)
        {
            if (NBPTMainSystem.storeItemGet.storeItems[i].storeItemID == v.storeItemID)
            {
                NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount = v.purchaseCount;
                break;
            }
        }
    }
    
    /// <summary>
    /// Replaces the cached store list and rebuilds purchaseProducts as a parallel array, where
    /// index i describes storeItems[i]. isIAPSale ends true if any on-sale item has both a known
    /// limit and count with the limit above the count. For example, limit 3 with count 2 qualifies;
    /// limit 1 with count 1, or a null limit, does not.
    /// </summary>
    public static void API_StoreItemGet(UnityWebRequest request)
    {
        NBPTMainSystem.storeItemGet = JsonMapper.ToObject<NBPTMainSystem.StoreItemGet>(request.downloadHandler.text);
        NBPTMainSystem.purchaseProducts = new Purchaser.PurchaseProduct[NBPTMainSystem.storeItemGet.storeItems.Length];

        NBPTMainSystem.isIAPSale = false;
        
        for (int i = 0; i < NBPTMainSystem.storeItemGet.storeItems.Length; i++)
        {
            NBPTMainSystem.purchaseProducts[i] = new Purchaser.PurchaseProduct();
            NBPTMainSystem.purchaseProducts[i].UnityProductId = NBPTMainSystem.storeItemGet.storeItems[i].storeItemID;
            NBPTMainSystem.purchaseProducts[i].ItemId = NBPTMainSystem.storeItemGet.storeItems[i].presentID;
            NBPTMainSystem.purchaseProducts[i].ImageFile = NBPTMainSystem.storeItemGet.storeItems[i].imagePath;
            NBPTMainSystem.purchaseProducts[i].IsSale = NBPTMainSystem.storeItemGet.storeItems[i].isSale;
            
            if (NBPTMainSystem.purchaseProducts[i].IsSale)
            {
                if (NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit != null && NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount != null &&
                    NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit > NBPTMainSystem.storeItemGet.storeItems[i].purchaseCount)
                {
                    NBPTMainSystem.isIAPSale = true;
                }
            }
            
            // A null limit or order leaves the product's field at the value that new
            // PurchaseProduct() gave it.
            if (NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit != null)
            {
                NBPTMainSystem.purchaseProducts[i].purchaseLimit = NBPTMainSystem.storeItemGet.storeItems[i].purchaseLimit.Value;
            }
            
            if (NBPTMainSystem.storeItemGet.storeItems[i].order != null)
            {
                NBPTMainSystem.purchaseProducts[i].order = NBPTMainSystem.storeItemGet.storeItems[i].order.Value;
            }
        }
    }
    
    public static void API_TimeGet(UnityWebRequest request)
    {
        NBPTMainSystem.timeGet = JsonMapper.ToObject<NBPTMainSystem.TimeGet>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// The reply's point replaces the locally held coin balance rather than being added to it.
    /// addGauge is nullable, and .Value throws InvalidOperationException if the reply omits it.
    /// </summary>
    public static void API_AddStoryGauge(UnityWebRequest request)
    {
        NBPTMainSystem.addStoryGauge = JsonMapper.ToObject<NBPTMainSystem.AddStoryGauge>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.addStoryGauge.point;
        NBPTMainSystem.StoryGaugeAdd(NBPTMainSystem.addStoryGauge.addGauge.Value);
    }
    
    /// <summary>
    /// Same pattern: coin is overwritten from point, and the current scenario's story point is set
    /// from the reply.
    /// </summary>
    public static void API_AddStoryPoint(UnityWebRequest request)
    {
        NBPTMainSystem.addStoryPoint = JsonMapper.ToObject<NBPTMainSystem.AddStoryPoint>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.addStoryPoint.point;
        NBPTMainSystem.SetCurrentScenarioStatus_CurrentStoryPoint(NBPTMainSystem.addStoryPoint.currentStoryPoint);
    }
    
    /// <summary>
    /// Sets isUpdate true when any android entry's version string differs from the hard-coded one.
    /// It never sets the flag back to false and does not split multi-version strings.
    /// </summary>
    public static void _API_AppVersionGet(UnityWebRequest request)
    {
        NBPTMainSystem.appVersions = JsonMapper.ToObject<NBPTMainSystem.AppVersions>(request.downloadHandler.text);
        for(int i = 0;i < NBPTMainSystem.appVersions.versions.Length;i++)
        {
            if(NBPTMainSystem.appVersions.versions[i].platform == "android" && NBPTMainSystem.appVersions.versions[i].version != "1.0.8")
            {
                NBPTMainSystem.isUpdate = true;
            }
        }
    }
    
    /// <summary>
    /// Resets isUpdate, then for each android entry assumes an update is needed unless one of its
    /// semicolon-separated versions equals the hard-coded one. For example, "1.0.7;1.0.8" leaves
    /// false, while "1.0.9" gives true. Each android entry first sets the flag to true, so with
    /// several android entries the last one decides. With no android entry, isUpdate stays false.
    /// </summary>
    public static void API_AppVersionGet(UnityWebRequest request)
    {
        NBPTMainSystem.appVersions = JsonMapper.ToObject<NBPTMainSystem.AppVersions>(request.downloadHandler.text);
        NBPTMainSystem.isUpdate = false;
        for(int i = 0;i < NBPTMainSystem.appVersions.versions.Length;i++)
        {
            if(NBPTMainSystem.appVersions.versions[i].platform == "android")
            {
                NBPTMainSystem.isUpdate = true;
                
                string[] myVersion = NBPTMainSystem.appVersions.versions[i].version.Split(';');
                foreach (string v in myVersion)
                {
                    if (v == "1.0.8")
                    {
                        NBPTMainSystem.isUpdate = false;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Success needs no local change, and the reply body is not read.
    /// </summary>
    public static void API_TransferPasswordSave(UnityWebRequest request)
    {
        
    }
    /// <summary>
    /// Moves this device onto the account in the reply. Every PlayerPrefs key is wiped, the new
    /// token, transfer code and user ID are written, both gauges are reset to their maximum, and
    /// the few values read beforehand are restored. The reads must come before DeleteAll, or only
    /// the defaults would come back. Keys not restored, such as nbpt_device_id and
    /// nbpt_loginbonus_ad_reward, are gone afterwards. A restored key that was absent is written
    /// with its read default.
    /// </summary>
    public static void API_TransferDo(UnityWebRequest request)
    {
        NBPTMainSystem.TransferDo v = JsonMapper.ToObject<NBPTMainSystem.TransferDo>(request.downloadHandler.text);
        
        NBPTMainSystem.userToken = v.userToken;
        // userID is nullable, and .Value throws if the reply omits it. That happens before any
        // PlayerPrefs change.
        NBPTMainSystem.userStatus.userID = v.userID.Value;
        
        //１つだけ保護
        int langType = PlayerPrefs.GetInt("nbpt_language_type", 3);
        //１つだけ保護
        int firstStartUp = PlayerPrefs.GetInt("nbpt_first_startup", 0);
        int firstPrivacyPolicy = PlayerPrefs.GetInt("nbpt_first_privacy_policy", 0);
        string timestampJA = PlayerPrefs.GetString("nbpt_timestamp_ja", string.Empty);
        string timestampDE = PlayerPrefs.GetString("nbpt_timestamp_de", string.Empty);
        string timestampFR = PlayerPrefs.GetString("nbpt_timestamp_fr", string.Empty);
        string timestampEN = PlayerPrefs.GetString("nbpt_timestamp_en", string.Empty);
        
        //初期化
        PlayerPrefs.DeleteAll();
        //上書き
        PlayerPrefs.SetString("nbpt_user_token", v.userToken);
        PlayerPrefs.SetString("nbpt_transfer_code", v.transferCode);
        PlayerPrefs.SetInt("nbpt_user_id", v.userID.Value);
        NBPTMainSystem.userToken = v.userToken;
        PlayerPrefs.SetInt("nbpt_story_gauge", NBPTMainSystem.storyGaugeMax);
        PlayerPrefs.SetInt("nbpt_minigame_gauge", NBPTMainSystem.miniGameGaugeMax);
        NBPTMainSystem.storyGauge = NBPTMainSystem.storyGaugeMax;
        NBPTMainSystem.miniGameGauge = NBPTMainSystem.miniGameGaugeMax;
        
        //初期化して消えてしまったら困る保護
        PlayerPrefs.SetInt("nbpt_language_type", langType);
        //１つだけ保護
        PlayerPrefs.SetInt("nbpt_first_startup", firstStartUp);
        PlayerPrefs.SetInt("nbpt_first_privacy_policy", firstPrivacyPolicy);
        PlayerPrefs.SetString("nbpt_timestamp_ja", timestampJA);
        PlayerPrefs.SetString("nbpt_timestamp_de", timestampDE);
        PlayerPrefs.SetString("nbpt_timestamp_fr", timestampFR);
        PlayerPrefs.SetString("nbpt_timestamp_en", timestampEN);
        
        // Flushes the rebuilt PlayerPrefs to storage, so the switch survives a restart.
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Stores the notice list and logs each entry. text is reset per entry, so each Debug.Log shows
    /// one notice.
    /// </summary>
    public static void API_InfoGet(UnityWebRequest request)
    {
        NBPTMainSystem.infoGet = JsonMapper.ToObject<NBPTMainSystem.InfoGet>(request.downloadHandler.text);
        
        string text = string.Empty;
        for(int i = 0;i < NBPTMainSystem.infoGet.info.Count;i++)
        {
            text = string.Empty;
            text += "infoID = " + NBPTMainSystem.infoGet.info[i].id + "\n";
            text += "infoTitle = " + NBPTMainSystem.infoGet.info[i].infoTitle + "\n";
            text += "infoOpenDate = " + NBPTMainSystem.infoGet.info[i].infoOpenDate + "\n";
            text += "infoCloseDate = " + NBPTMainSystem.infoGet.info[i].infoCloseDate + "\n";
            text += "infoData = " + NBPTMainSystem.infoGet.info[i].infoData + "\n";
            text += "scene = " + NBPTMainSystem.infoGet.info[i].scene + "\n";
            text += "enable = " + NBPTMainSystem.infoGet.info[i].enable + "\n";
            text += "forceView  = " + NBPTMainSystem.infoGet.info[i].forceView + "\n";
            text += "targetPlatform = " + NBPTMainSystem.infoGet.info[i].targetPlatform + "\n";
            text += "targetCountry = " + NBPTMainSystem.infoGet.info[i].targetCountry + "\n";
            
            Debug.Log(text);
        }
    }
    
    public static void API_StoryGet(UnityWebRequest request)
    {
        NBPTMainSystem.storyGet = JsonMapper.ToObject<NBPTMainSystem.StoryGet>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// Replaces the character list, allocates mydata with one slot per character, and overwrites
    /// each character's storyID by position. Index 0 gets the common story, indexes 1 to 6 get the
    /// numbered chara stories, and any later index gets an empty string. The server's order
    /// therefore decides which story each character is given.
    /// </summary>
    public static void API_CharacterGet(UnityWebRequest request)
    {
        NBPTMainSystem.characterGet = JsonMapper.ToObject<NBPTMainSystem.CharacterGet>(request.downloadHandler.text);

        NBPTMainSystem.mydata = new NBPTMainSystem.MyData[NBPTMainSystem.characterGet.characters.Length];
        

        for (int i = 0; i < NBPTMainSystem.characterGet.characters.Length; i++)
        {
            string storyID = string.Empty;
            switch (i)
            {
                case 0: storyID = "main_story_common"; break;
                case 1: storyID = "main_story_chara_1"; break;
                case 2: storyID = "main_story_chara_2"; break;
                case 3: storyID = "main_story_chara_3"; break;
                case 4: storyID = "main_story_chara_4"; break;
                case 5: storyID = "main_story_chara_5"; break;
                case 6: storyID = "main_story_chara_6"; break;
            }
            NBPTMainSystem.characterGet.characters[i].storyID = storyID;
        }
    }
    
    public static void API_StageGet(UnityWebRequest request)
    {
        NBPTMainSystem.stageGet = JsonMapper.ToObject<NBPTMainSystem.StageGet>(request.downloadHandler.text);
    }
    
    public static void API_AssetGet(UnityWebRequest request)
    {
        NBPTMainSystem.assetGet = JsonMapper.ToObject<NBPTMainSystem.AssetGet>(request.downloadHandler.text);
    }
    
    public static void API_PresentAdd(UnityWebRequest request)
    {
        NBPTMainSystem.presentAdd = JsonMapper.ToObject<NBPTMainSystem.PresentAdd>(request.downloadHandler.text);
    }
    
    public static void API_PresentGet(UnityWebRequest request)
    {
        NBPTMainSystem.presentGet = JsonMapper.ToObject<NBPTMainSystem.PresentGet>(request.downloadHandler.text);
    }
    
    public static void API_PresentUse(UnityWebRequest request)
    {
        NBPTMainSystem.presentUse = JsonMapper.ToObject<NBPTMainSystem.PresentUse>(request.downloadHandler.text);
    }
    
    public static void API_LoginBonusGet(UnityWebRequest request)
    {
        NBPTMainSystem.loginBonusGet = JsonMapper.ToObject<NBPTMainSystem.LoginBonusGet>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// Copies the new day into the cached loginBonusGet, so user/loginbonus/get must have succeeded
    /// earlier. It then calls SaveLoginBonusTime and clears nbpt_loginbonus_ad_reward, saving
    /// PlayerPrefs at once.
    /// </summary>
    public static void API_LoginBonusAdd(UnityWebRequest request)
    {
        NBPTMainSystem.loginBonusAdd = JsonMapper.ToObject<NBPTMainSystem.LoginBonusAdd>(request.downloadHandler.text);
        NBPTMainSystem.loginBonusGet.currentDay = NBPTMainSystem.loginBonusAdd.currentDay;
        
        NBPTMainSystem.SaveLoginBonusTime();
        
        PlayerPrefs.SetInt("nbpt_loginbonus_ad_reward", 0);
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// Stores the new identity both in PlayerPrefs and in memory. Post sends the in-memory
    /// userToken as X-USER-TOKEN on later requests. The stored token key is what Post's auth-error
    /// test checks for.
    /// </summary>
    public static void API_Register(UnityWebRequest request)
    {
        NBPTMainSystem.Register v = JsonMapper.ToObject<NBPTMainSystem.Register>(request.downloadHandler.text);
        
        PlayerPrefs.SetString("nbpt_user_token", v.userToken);
        NBPTMainSystem.userToken = v.userToken;
        PlayerPrefs.SetInt("nbpt_user_id", v.userID);
        PlayerPrefs.SetString("nbpt_transfer_code", v.transferCode);
        PlayerPrefs.SetString("nbpt_device_id", NBPTMainSystem.deviceID);

        PlayerPrefs.Save();
    }
    
    public static void API_BirthdaySave(UnityWebRequest request)
    {
    }
    
    /// <summary>
    /// Copies the saved names into ADVManager and into the cached userStatus, which must already be
    /// loaded.
    /// </summary>
    public static void API_NameSave(UnityWebRequest request)
    {
        NBPTMainSystem.nameSave = JsonMapper.ToObject<NBPTMainSystem.NameSave>(request.downloadHandler.text);
        
        ADVManager.playerlastnames = NBPTMainSystem.nameSave.lastName;
        ADVManager.playername = NBPTMainSystem.nameSave.firstName;
        
        NBPTMainSystem.userStatus.lastName = NBPTMainSystem.nameSave.lastName;
        NBPTMainSystem.userStatus.firstName = NBPTMainSystem.nameSave.firstName;
    }
    
    /// <summary>
    /// Replaces the whole userStatus object, so values patched locally by other handlers, such as
    /// coin or point, give way to the server's. It then pushes the names into ADVManager.
    /// </summary>
    public static void API_UserStatus(UnityWebRequest request)
    {
        NBPTMainSystem.userStatus = JsonMapper.ToObject<NBPTMainSystem.UserStatus>(request.downloadHandler.text);

        ADVManager.playername = NBPTMainSystem.userStatus.firstName;
        ADVManager.playerlastnames = NBPTMainSystem.userStatus.lastName;
    }
    
    /// <summary>
    /// Stores the still list and logs one field dump per still.
    /// </summary>
    public static void API_StillGet(UnityWebRequest request)
    {
        NBPTMainSystem.stillGet = JsonMapper.ToObject<NBPTMainSystem.StillGet>(request.downloadHandler.text);
        
        for(int i = 0;i < NBPTMainSystem.stillGet.stills.Length;i++)
        {
            string titleText = "stillID : " + NBPTMainSystem.stillGet.stills[i].stillID + "\n";
            titleText += "title : " + NBPTMainSystem.stillGet.stills[i].title + "\n";
            titleText += "storyID : " + NBPTMainSystem.stillGet.stills[i].storyID + "\n";
            titleText += "conditionScenarioID : " + NBPTMainSystem.stillGet.stills[i].conditionScenarioID + "\n";
            titleText += "conditionRoute : " + NBPTMainSystem.stillGet.stills[i].conditionRoute + "\n";
            titleText += "imagePath : " + NBPTMainSystem.stillGet.stills[i].imagePath + "\n";
            titleText += "enable : " + NBPTMainSystem.stillGet.stills[i].enable + "\n";
            
            Debug.Log(titleText);
        }
    }
    
    public static void API_ScenarioStart(UnityWebRequest request)
    {
        NBPTMainSystem.scenarioStart = JsonMapper.ToObject<NBPTMainSystem.ScenarioStart>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// beforeAffection is read from the current scenario status, which this handler does not
    /// update. If that status has no next scenarios, the popup shows only when the new value is
    /// above 0, and it starts from 0: before 5 and now 8 becomes 0 to 8. Otherwise any change shows
    /// it, such as 5 to 8 or 8 to 5. This method only ever sets isShowAffectionPOP to true.
    /// </summary>
    public static void API_ScenarioFinish(UnityWebRequest request)
    {
        NBPTMainSystem.scenarioFinish = JsonMapper.ToObject<NBPTMainSystem.ScenarioFinish>(request.downloadHandler.text);

        var beforeScenarioStatus = NBPTMainSystem.GetCurrentScenarioStatus();
        NBPTMainSystem.beforeAffection = beforeScenarioStatus.currentStoryPoint.Value;
        NBPTMainSystem.nowAffection = NBPTMainSystem.scenarioFinish.currentStoryPoint.Value;
        
        Debug.Log("NBPTMainSystem.beforeAffection" + NBPTMainSystem.beforeAffection);
        Debug.Log("NBPTMainSystem.nowAffection" + NBPTMainSystem.nowAffection);
        
        if (beforeScenarioStatus.nextScenarios == null || beforeScenarioStatus.nextScenarios.Length == 0)
        {
            if (NBPTMainSystem.nowAffection > 0)
            {
                NBPTMainSystem.beforeAffection = 0;
                NBPTMainSystem.isShowAffectionPOP = true;
            }
        }
        else
        {
            if (NBPTMainSystem.beforeAffection != NBPTMainSystem.nowAffection)
            {
                NBPTMainSystem.isShowAffectionPOP = true;
            }
        }
    }
    
    public static void API_StoryStatusGet(UnityWebRequest request)
    {
        NBPTMainSystem.storyStatus = JsonMapper.ToObject<NBPTMainSystem.StoryStatus>(request.downloadHandler.text);
    }
    
    public static void API_GachaGet(UnityWebRequest request)
    {
        NBPTMainSystem.gachaGet = JsonMapper.ToObject<NBPTMainSystem.GachaGet>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// afterPaidPoint replaces the local coin balance.
    /// </summary>
    public static void API_GachaPlay(UnityWebRequest request)
    {
        NBPTMainSystem.gachaPlay = JsonMapper.ToObject<NBPTMainSystem.GachaPlay>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.gachaPlay.afterPaidPoint;
    }
    
    public static void API_GachaDetail(UnityWebRequest request)
    {
        NBPTMainSystem.gachaDetail = JsonMapper.ToObject<NBPTMainSystem.GachaDetail>(request.downloadHandler.text);
    }
    
    public static void API_SideStoryGet(UnityWebRequest request)
    {
        NBPTMainSystem.sideStoryGet = JsonMapper.ToObject<NBPTMainSystem.SideStoryGet>(request.downloadHandler.text);
    }
    
    public static void API_SideStoryStart(UnityWebRequest request)
    {
        NBPTMainSystem.sideStoryStart = JsonMapper.ToObject<NBPTMainSystem.SideStoryStart>(request.downloadHandler.text);
    }
    
    public static void API_EventGet(UnityWebRequest request)
    {
        NBPTMainSystem.eventGet = JsonMapper.ToObject<NBPTMainSystem.EventGet>(request.downloadHandler.text);
    }
    
    public static void API_EventStart(UnityWebRequest request)
    {
        NBPTMainSystem.eventStart = JsonMapper.ToObject<NBPTMainSystem.EventStart>(request.downloadHandler.text);
    }
    
    public static void API_EventScenarioStart(UnityWebRequest request)
    {
        NBPTMainSystem.eventScenarioStart = JsonMapper.ToObject<NBPTMainSystem.EventScenarioStart>(request.downloadHandler.text);
    }
    
    public static void API_EventScenarioEnd(UnityWebRequest request)
    {
        NBPTMainSystem.eventScenarioEnd = JsonMapper.ToObject<NBPTMainSystem.EventScenarioEnd>(request.downloadHandler.text);
    }
    
    public static void API_EventStatus(UnityWebRequest request)
    {
        NBPTMainSystem.eventStatus = JsonMapper.ToObject<NBPTMainSystem.EventStatus>(request.downloadHandler.text);
    }
    
    public static void API_EventEnd(UnityWebRequest request)
    {
        NBPTMainSystem.eventEnd = JsonMapper.ToObject<NBPTMainSystem.EventEnd>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// coin is overwritten from the reply's point. The event story point is set from
    /// currentStoryPoint, whose .Value throws if it is missing.
    /// </summary>
    public static void API_EventStoryPointAdd(UnityWebRequest request)
    {
        NBPTMainSystem.eventStoryPointAdd = JsonMapper.ToObject<NBPTMainSystem.EventStoryPointAdd>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.eventStoryPointAdd.point;
        NBPTMainSystem.SetEventCurrentStoryPoint(NBPTMainSystem.eventStoryPointAdd.currentStoryPoint.Value);
    }
    
    public static void API_EventEndGet(UnityWebRequest request)
    {
        NBPTMainSystem.eventEndGet = JsonMapper.ToObject<NBPTMainSystem.EventEndGet>(request.downloadHandler.text);
    }
    
    public static void API_EventRewardStatus(UnityWebRequest request)
    {
        NBPTMainSystem.eventRewardStatus = JsonMapper.ToObject<NBPTMainSystem.EventRewardStatus>(request.downloadHandler.text);
    }
    
    public static void API_MiniGameGet(UnityWebRequest request)
    {
        NBPTMainSystem.miniGameGet = JsonMapper.ToObject<NBPTMainSystem.MiniGameGet>(request.downloadHandler.text);
    }
    
    public static void API_MiniGamePlay(UnityWebRequest request)
    {
        NBPTMainSystem.miniGamePlay = JsonMapper.ToObject<NBPTMainSystem.MiniGamePlay>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// coin is overwritten from point, and the current scenario's mission point is taken from the
    /// reply.
    /// </summary>
    public static void API_MissionPointAdd(UnityWebRequest request)
    {
        NBPTMainSystem.missionPointAdd = JsonMapper.ToObject<NBPTMainSystem.MissionPointAdd>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.missionPointAdd.point;
        NBPTMainSystem.SetCurrentScenarioStatus_CurrentMissionPoint(NBPTMainSystem.missionPointAdd.currentMissionPoint);
    }
    
    /// <summary>
    /// Same as the mission point handler, but for the event mission point. Its .Value throws if
    /// currentMissionPoint is missing.
    /// </summary>
    public static void API_EventMissionPointAdd(UnityWebRequest request)
    {
        NBPTMainSystem.eventMissionPointAdd = JsonMapper.ToObject<NBPTMainSystem.EventMissionPointAdd>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.eventMissionPointAdd.point;
        NBPTMainSystem.SetEventCurrentMissionPoint(NBPTMainSystem.eventMissionPointAdd.currentMissionPoint.Value);
    }
    
    public static void API_MentalTipsGet(UnityWebRequest request)
    {
        NBPTMainSystem.mentalTipsGet = JsonMapper.ToObject<NBPTMainSystem.MentalTipsGet>(request.downloadHandler.text);
    }
    
    public static void API_CheckGet(UnityWebRequest request)
    {
        NBPTMainSystem.checkGet = JsonMapper.ToObject<NBPTMainSystem.CheckGet>(request.downloadHandler.text);
    }
    
    public static void API_CheckStart(UnityWebRequest request)
    {
        NBPTMainSystem.checkStart = JsonMapper.ToObject<NBPTMainSystem.CheckStart>(request.downloadHandler.text);
    }
    
    public static void API_CheckFinish(UnityWebRequest request)
    {
        NBPTMainSystem.checkFinish = JsonMapper.ToObject<NBPTMainSystem.CheckFinish>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// coin comes from the reply, but the mini game gauge is refilled to miniGameGaugeMax locally,
    /// whatever the reply says.
    /// </summary>
    public static void API_StaminaAdd(UnityWebRequest request)
    {
        NBPTMainSystem.staminaAdd = JsonMapper.ToObject<NBPTMainSystem.StaminaAdd>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.coin = NBPTMainSystem.staminaAdd.point;
        NBPTMainSystem.MiniGameGaugeSet(NBPTMainSystem.miniGameGaugeMax);
    }
    
    public static void API_HomeVoiceGet(UnityWebRequest request)
    {
        NBPTMainSystem.homeVoiceGet = JsonMapper.ToObject<NBPTMainSystem.HomeVoiceGet>(request.downloadHandler.text);
    }
    
    public static void API_AlbumVoiceGet(UnityWebRequest request)
    {
        NBPTMainSystem.albumVoiceGet = JsonMapper.ToObject<NBPTMainSystem.AlbumVoiceGet>(request.downloadHandler.text);
    }
    
    public static void API_ShopItemGet(UnityWebRequest request)
    {
        NBPTMainSystem.shopItemGet = JsonMapper.ToObject<NBPTMainSystem.ShopItemGet>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// Unlike the coin handlers, this subtracts pointPrice from the locally held point instead of
    /// taking a new balance from the reply.
    /// </summary>
    public static void API_ShopItemBuy(UnityWebRequest request)
    {
        NBPTMainSystem.shopItemBuy = JsonMapper.ToObject<NBPTMainSystem.ShopItemBuy>(request.downloadHandler.text);
        NBPTMainSystem.userStatus.point -= NBPTMainSystem.shopItemBuy.pointPrice;
    }
    
    public static void API_CheckIncentive(UnityWebRequest request)
    {
        NBPTMainSystem.checkIncentive = JsonMapper.ToObject<NBPTMainSystem.CheckIncentive>(request.downloadHandler.text);
    }
    
    public static void API_BannerGet(UnityWebRequest request)
    {
        NBPTMainSystem.bannerGet = JsonMapper.ToObject<NBPTMainSystem.BannerGet>(request.downloadHandler.text);
    }
    
    public static void API_EventReadGet(UnityWebRequest request)
    {
        NBPTMainSystem.eventReadGet = JsonMapper.ToObject<NBPTMainSystem.EventReadGet>(request.downloadHandler.text);
    }
    
    /// <summary>
    /// Selects how Post reacts to an HTTP error. YESNO asks whether to retry, OK notifies and
    /// fails, OK_RETRY notifies and retries, NOTIFY silently reports success, NONE fails silently,
    /// and NONE_RETRY retries silently. Network errors are retried under every value, with a dialog
    /// except under NONE.
    /// </summary>
    public enum ErrorDialogType
    {
        YESNO,
        OK,
        OK_RETRY,
        NOTIFY,
        NONE,
        NONE_RETRY
    };
}
