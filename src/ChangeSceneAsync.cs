/*
 * Moves between scenes by first fetching the data each destination needs from the server and then
 * loading the scene additively. LoadSceneAsync and LoadReturnSceneAsync start the
 * LoadSceneAsyncCoroutine; the static isProcessing flag blocks further requests while one is
 * running. The coroutine disables the shared eventSystemObj, runs the MyWebRequest posts for the
 * target name, and checks most of their results. On a failed check it clears the flag, re-enables
 * input and stays on the current scene. Otherwise it loads the target, makes it active, waits for
 * ChangeImageLanguageType, and unloads the old scene. The static returnSceneName list is a stack
 * of scenes to go back to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// It is a MonoBehaviour so it can run coroutines with StartCoroutine. All state except nextscene
/// is static, so every instance shares the busy flag and the return stack.
/// </summary>
public class ChangeSceneAsync : MonoBehaviour
{
	//--- Field ---
	public static bool isProcessing = false;

	/// <summary>
	/// Holds the last name passed to LoadSceneAsync, even when that call was ignored.
	/// SetReturnScene compares it with the active scene.
	/// </summary>
	private string nextscene = string.Empty;

    /// <summary>
    /// Used as a stack: the last element is the scene that LoadReturnSceneAsync goes to next.
    /// </summary>
    public static List<string> returnSceneName = new List<string>();

	//--- Method ---
	/// <summary>
	/// 開始処理
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// シーン遷移処理中に他シーンへ遷移しようとした場合、エラーにならないように遷移せず処理のみ終了して次へ進めるように処理
	/// </summary>
	public void OnDisable()
	{
		// If the component is disabled during a transition, the flag is cleared and input
		// re-enabled, so later transitions are not blocked. The scene active at that moment is
		// then unloaded.
		if (isProcessing) {
			isProcessing = false;
			NBPTMainSystem.eventSystemObj.SetActive(true);
			SceneManager.UnloadSceneAsync(SceneManager.GetActiveScene());
		}
	}

	/// <summary>
	/// シーン移動
	/// </summary>
	public void LoadSceneAsync(string scene)
	{
		// Stored before the guards, so SetReturnScene sees the requested name even when the
		// request is rejected.
		this.nextscene = scene;
		if (isProcessing) {
			return;
		}
		// A request for the scene already shown loads nothing. If that scene is also on top of the
		// return stack it is popped; with stack [MyPage, Event] and Event active, the stack
		// becomes [MyPage].
		if (scene == SceneManager.GetActiveScene().name) {
			if (returnSceneName.Count > 0 && returnSceneName[returnSceneName.Count - 1] == scene) {
				returnSceneName.RemoveAt(returnSceneName.Count - 1);
			}
			NBPTMainSystem.eventSystemObj.SetActive(true);
			return;
		}
		// The flag is set before the coroutine starts, so a second call in the same frame is
		// rejected.
		isProcessing = true;
		StartCoroutine(LoadSceneAsyncCoroutine(scene));
	}

	/// <summary>
	/// シーン移動（コルーチン）
	/// </summary>
	public IEnumerator LoadSceneAsyncCoroutine(string scene)
	{
		IEnumerator coroutine = null;
		NBPTMainSystem.NBPTEvent eventJoinItem;
		WWWForm form;
		int index;
		string localTime;
		string currentID;
		NBPTMainSystem.EventStatusScenarioStatusNextScenario[] eventNextScenarios;
		int i;
		NBPTMainSystem.MyData mydata;
		int j;
		int k;
		NBPTMainSystem.ScenarioStatus current;
		Scene previousScene;
		eventJoinItem = new NBPTMainSystem.NBPTEvent();
		// Input stays off while the requests and the load run. The abort paths and the final step
		// turn it back on.
		NBPTMainSystem.eventSystemObj.SetActive(false);
		form = new WWWForm();
		// Each case fetches what its destination needs. A name with no case goes straight to the
		// load with no requests.
		switch (scene) {
		case "Main":
			coroutine = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			// After the yield, coroutine.Current holds the last value the Post coroutine yielded,
			// cast to bool. False aborts the transition.
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			break;

		case "Top":
			// Only while the nbpt_prologue pref is 0 (or missing): if prologue_story_1 has a next
			// scenario, that scenario is started and the target changes from Top to Main.
			if (PlayerPrefs.GetInt("nbpt_prologue", 0) == 0) {
				for (index = 0; index < NBPTMainSystem.userStatus.scenarioStatus.Length; index++) {
					if (NBPTMainSystem.userStatus.scenarioStatus[index].storyID == "prologue_story_1") {
						if (NBPTMainSystem.userStatus.scenarioStatus[index].nextScenarios.Length != 0) {
							NBPTMainSystem.eventSystemObj.SetActive(false);
							form = new WWWForm();
							form.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[index].nextScenarios[0].scenarioID);
							// Sends only the text after the first underscore of the language
							// setting; for a value "a_b" it sends "b". A value without an
							// underscore makes index [1] throw IndexOutOfRangeException.
							form.AddField("lang", Config.GetLanguage().Split('_')[1]);
							coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form);
							yield return StartCoroutine(coroutine);
							if (!(bool)coroutine.Current) {
								// 次のシーンに遷移しない処理を行う
								isProcessing = false;
								NBPTMainSystem.eventSystemObj.SetActive(true);
								yield break;
							}
							NBPTMainSystem.scenarioStart.routeChoice = 1;
							NBPTMainSystem.isPrologue = true;
							// Reassigning scene changes what the load after the switch opens: Main
							// is loaded instead of Top.
							scene = "Main";
						}
					}
				}
			}
			break;

		case "StressCheckTop":
			coroutine = MyWebRequest.Post("user/check/incentive", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			break;

		// Five posts run in order, and the transition aborts at the first one that returns false.
		case "MyPage":
			coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("info/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("banner/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			// The promotion flag is the inverse of CheckStressCheckPromo's result.
			if (NBPTMainSystem.CheckStressCheckPromo()) {
				NBPTMainSystem.isStressCheckPromotion = false;
			}
			else {
				NBPTMainSystem.isStressCheckPromotion = true;
			}
			form = new WWWForm();
			// Device local time in year-month-day and 24-hour clock format, sent with the home
			// voice request.
			localTime = DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss");
			form.AddField("localTime", localTime);
			Debug.Log(localTime);
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			coroutine = MyWebRequest.Post("user/homevoice/get", MyWebRequest.ErrorDialogType.YESNO, form);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			form = new WWWForm();
			// When the player is in an event, its status is fetched and CheckEventLimitOver runs.
			// Its result is not examined here, so MyPage loads either way.
			eventJoinItem = NBPTMainSystem.GetJoiningEvent();
			if (eventJoinItem != null) {
				form.AddField("eventID", eventJoinItem.eventID);
				form.AddField("lang", Config.GetLanguage().Split('_')[1]);
				coroutine = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.YESNO, form);
				yield return StartCoroutine(coroutine);
				if (!(bool)coroutine.Current) {
					// 次のシーンに遷移しない処理を行う
					isProcessing = false;
					NBPTMainSystem.eventSystemObj.SetActive(true);
					yield break;
				}
				coroutine = NBPTMainSystem.CheckEventLimitOver();
				yield return coroutine;
			}
			break;

		case "LoginBonus":
			// The result of this post is not checked. CheckLoginBonusTime then decides
			// isLoginBonus from whatever state it reads.
			yield return StartCoroutine(MyWebRequest.Post("user/loginbonus/get", MyWebRequest.ErrorDialogType.YESNO));
			NBPTMainSystem.CheckLoginBonusTime();
			if (NBPTMainSystem.isLoginBonus) {
				form = new WWWForm();
				// The bonus day sent is the next one: currentDay 2 sends day 3.
				form.AddField("day", NBPTMainSystem.loginBonusGet.currentDay.Value + 1);
				form.AddField("lang", Config.GetLanguage().Split('_')[1]);
				Debug.Log("day : " + (NBPTMainSystem.loginBonusGet.currentDay.Value + 1));
				Debug.Log("lang : " + Config.GetLanguage().Split('_')[1]);
				yield return StartCoroutine(MyWebRequest.Post("user/loginbonus/add", MyWebRequest.ErrorDialogType.YESNO, form));
				form = new WWWForm();
				// Uses the presentID set by the add request just made, then claims that present.
				// The user status is then reloaded; these two posts use OK_RETRY dialogs.
				form.AddField("presentID", NBPTMainSystem.loginBonusAdd.presentID.Value.ToString());
				form.AddField("lang", Config.GetLanguage().Split('_')[1]);
				coroutine = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form);
				yield return StartCoroutine(coroutine);
				if (!(bool)coroutine.Current) {
					isProcessing = false;
					NBPTMainSystem.eventSystemObj.SetActive(true);
					yield break;
				}
				coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY);
				yield return StartCoroutine(coroutine);
				if (!(bool)coroutine.Current) {
					isProcessing = false;
					NBPTMainSystem.eventSystemObj.SetActive(true);
					yield break;
				}
			}
			break;

		case "ImageAlbum":
			coroutine = MyWebRequest.Post("user/still/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			break;

		// Five album data posts, each of which must succeed.
		case "ScenarioAlbum":
			coroutine = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("user/sidestory/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("user/mentaltips/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("event/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			break;

		case "VoiceAlbum":
			// The result is ignored, so VoiceAlbum loads even if the request fails; the same holds
			// for Trade below.
			yield return StartCoroutine(MyWebRequest.Post("user/albumvoice/get", MyWebRequest.ErrorDialogType.YESNO));
			break;

		case "Trade":
			yield return StartCoroutine(MyWebRequest.Post("shopitem/get", MyWebRequest.ErrorDialogType.YESNO));
			break;

		case "Gacha":
			coroutine = MyWebRequest.Post("user/gacha/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			break;

		case "Event":
			coroutine = MyWebRequest.Post("event/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			form = new WWWForm();
			eventJoinItem = NBPTMainSystem.GetJoiningEvent();
			if (eventJoinItem != null) {
				form.AddField("eventID", eventJoinItem.eventID);
				form.AddField("lang", Config.GetLanguage().Split('_')[1]);
				coroutine = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.YESNO, form);
				yield return StartCoroutine(coroutine);
				if (!(bool)coroutine.Current) {
					// 次のシーンに遷移しない処理を行う
					isProcessing = false;
					NBPTMainSystem.eventSystemObj.SetActive(true);
					yield break;
				}
				coroutine = NBPTMainSystem.CheckEventLimitOver();
				yield return coroutine;
				// True from CheckEventLimitOver starts a separate transition to MyPage and ends
				// this one. isProcessing stays true and input stays off until that transition
				// finishes.
				if ((bool)coroutine.Current) {
					// 収録期間中イベントがない場合は強制でMyPageをセットする
					StartCoroutine(LoadSceneAsyncCoroutine("MyPage"));
					yield break;
				}
			}
			break;

		case "EventRoute":
			form = new WWWForm();
			eventJoinItem = NBPTMainSystem.GetJoiningEvent();
			if (eventJoinItem != null) {
				form.AddField("eventID", eventJoinItem.eventID);
				form.AddField("lang", Config.GetLanguage().Split('_')[1]);
				coroutine = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.YESNO, form);
				yield return StartCoroutine(coroutine);
				if (!(bool)coroutine.Current) {
					// 次のシーンに遷移しない処理を行う
					isProcessing = false;
					NBPTMainSystem.eventSystemObj.SetActive(true);
					yield break;
				}
				coroutine = NBPTMainSystem.CheckEventLimitOver();
				yield return coroutine;
				if ((bool)coroutine.Current) {
					// 収録期間中イベントがない場合は強制でMyPageをセットする
					StartCoroutine(LoadSceneAsyncCoroutine("MyPage"));
					yield break;
				}
			}
			// EventRoute needs a joined event. Without one the transition aborts after no
			// requests.
			if (eventJoinItem == null) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			form = new WWWForm();
			form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			coroutine = MyWebRequest.Post("event/end/get", MyWebRequest.ErrorDialogType.YESNO, form);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			break;

		case "EventMain":
			// With no saved route ID, the flag is cleared first because LoadSceneAsync refuses
			// while it is set. Control is then redirected to EventRoute.
			if (PlayerPrefs.GetString("nbpt_event_route_id", string.Empty) == string.Empty) {
				isProcessing = false;
				LoadSceneAsync("EventRoute");
				yield break;
			}
			if (NBPTMainSystem.GetJoiningEvent() == null) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			form = new WWWForm();
			form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			coroutine = MyWebRequest.Post("event/end/get", MyWebRequest.ErrorDialogType.YESNO, form);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			form = new WWWForm();
			eventJoinItem = NBPTMainSystem.GetJoiningEvent();
			if (eventJoinItem != null) {
				form.AddField("eventID", eventJoinItem.eventID);
				form.AddField("lang", Config.GetLanguage().Split('_')[1]);
				coroutine = MyWebRequest.Post("event/status", MyWebRequest.ErrorDialogType.YESNO, form);
				yield return StartCoroutine(coroutine);
				if (!(bool)coroutine.Current) {
					// 次のシーンに遷移しない処理を行う
					isProcessing = false;
					NBPTMainSystem.eventSystemObj.SetActive(true);
					yield break;
				}
				coroutine = NBPTMainSystem.CheckEventLimitOver();
				yield return coroutine;
				if ((bool)coroutine.Current) {
					// 収録期間中イベントがない場合は強制でMyPageをセットする
					StartCoroutine(LoadSceneAsyncCoroutine("MyPage"));
					yield break;
				}
			}
			form = new WWWForm();
			form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			coroutine = MyWebRequest.Post("event/reward/status", MyWebRequest.ErrorDialogType.YESNO, form);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			currentID = NBPTMainSystem.GetEventCurrentScenarioID();
			// When a current event scenario exists, the number of next scenarios decides the path.
			// Exactly one is started at once. More than one sets the route-select flag and clears
			// eventScenarioStart. None (or null) sets the route-clear flag.
			if (currentID != null) {
				form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
				eventNextScenarios = NBPTMainSystem.GetEventNextScenarios();
				if (eventNextScenarios != null && eventNextScenarios.Length > 0) {
					if (eventNextScenarios.Length == 1) {
						NBPTMainSystem.isEventEndRouteClear = false;
						NBPTMainSystem.isEventEndRouteSelect = false;
						form.AddField("scenarioID", eventNextScenarios[0].eventScenarioID);
						form.AddField("lang", Config.GetLanguage().Split('_')[1]);
						coroutine = MyWebRequest.Post("event/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
						yield return StartCoroutine(coroutine);
						if (!(bool)coroutine.Current) {
							// 次のシーンに遷移しない処理を行う
							isProcessing = false;
							NBPTMainSystem.eventSystemObj.SetActive(true);
							yield break;
						}
					}
					else {
						NBPTMainSystem.eventScenarioStart = null;
						NBPTMainSystem.isEventEndRouteClear = false;
						NBPTMainSystem.isEventEndRouteSelect = true;
					}
				}
				else {
					NBPTMainSystem.eventScenarioStart = null;
					NBPTMainSystem.isEventEndRouteClear = true;
					NBPTMainSystem.isEventEndRouteSelect = false;
				}
			}
			else {
				// With no current scenario, the event's common first scenario is started and both
				// route flags are cleared.
				NBPTMainSystem.isEventEndRouteClear = false;
				NBPTMainSystem.isEventEndRouteSelect = false;
				form.AddField("eventID", NBPTMainSystem.GetJoiningEvent().eventID);
				form.AddField("scenarioID", NBPTMainSystem.GetEventCurrentCommonFirstScenarioID());
				form.AddField("lang", Config.GetLanguage().Split('_')[1]);
				coroutine = MyWebRequest.Post("event/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
				yield return StartCoroutine(coroutine);
				if (!(bool)coroutine.Current) {
					// 次のシーンに遷移しない処理を行う
					isProcessing = false;
					NBPTMainSystem.eventSystemObj.SetActive(true);
					yield break;
				}
			}
			break;

		case "MyDate":
			coroutine = MyWebRequest.Post("user/storystatus/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			coroutine = MyWebRequest.Post("character/get", MyWebRequest.ErrorDialogType.YESNO);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			// Builds one MyData per character, at the same index in NBPTMainSystem.mydata, which
			// must have at least characters.Length slots.
			for (i = 0; i < NBPTMainSystem.characterGet.characters.Length; i++) {
				mydata = new NBPTMainSystem.MyData();
				mydata.charaID = NBPTMainSystem.characterGet.characters[i].characterID;
				for (j = 0; j < NBPTMainSystem.storyGet.stories.Length; j++) {
					// Only the first story whose characterID matches is used; the break below ends
					// the search. A character with no story keeps default storyID and affection.
					if (NBPTMainSystem.storyGet.stories[j].characterID == NBPTMainSystem.characterGet.characters[i].characterID) {
						mydata.storyID = NBPTMainSystem.storyGet.stories[j].storyID;
						for (k = 0; k < NBPTMainSystem.userStatus.scenarioStatus.Length; k++) {
							if (NBPTMainSystem.userStatus.scenarioStatus[k].storyID == mydata.storyID) {
								mydata.affection = NBPTMainSystem.userStatus.scenarioStatus[k].currentStoryPoint;
								// A null or empty currentScenarioID means no scenario is started,
								// and mydata.scenario stays at its default. Otherwise the scenario
								// is started to read its title from scenarioStart.
								if (NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID != null) {
									if (NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID != string.Empty) {
										form = new WWWForm();
										form.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[k].currentScenarioID);
										form.AddField("lang", Config.GetLanguage().Split('_')[1]);
										coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
										yield return StartCoroutine(coroutine);
										if (!(bool)coroutine.Current) {
											// 次のシーンに遷移しない処理を行う
											isProcessing = false;
											NBPTMainSystem.eventSystemObj.SetActive(true);
											yield break;
										}
										mydata.scenario = NBPTMainSystem.scenarioStart.title;
									}
								}
							}
						}
						break;
					}
				}
				NBPTMainSystem.mydata[i] = mydata;
			}
			break;

		case "Story":
			// クリアしたのでend画面に移行
			current = NBPTMainSystem.GetCurrentScenarioStatus();
			// With more than one next scenario, the target becomes StorySelectEnd and the switch
			// exits with no request. With exactly one, that scenario is started.
			if (current.nextScenarios != null && current.nextScenarios.Length > 0) {
				if (current.nextScenarios.Length > 1) {
					scene = "StorySelectEnd";
					break;
				}
				form.AddField("scenarioID", current.nextScenarios[0].scenarioID);
			}
			else {
				// nextScenarios が 0の場合は、最後のシナリオが終了した的な感じでタイトルが表示されないので、通常endシーンに遷移する
				coroutine = MyWebRequest.Post("user/story/get", MyWebRequest.ErrorDialogType.YESNO);
				yield return StartCoroutine(coroutine);
				if (!(bool)coroutine.Current) {
					// 次のシーンに遷移しない処理を行う
					isProcessing = false;
					NBPTMainSystem.eventSystemObj.SetActive(true);
					yield break;
				}
				// No next scenarios: the story list is refreshed and the story's firstScenarioID
				// is used. If several stories matched, each would add a scenarioID field.
				for (int storyIndex = 0; storyIndex < NBPTMainSystem.storyGet.stories.Length; storyIndex++) {
					if (NBPTMainSystem.storyGet.stories[storyIndex].storyID == current.storyID) {
						form.AddField("scenarioID", NBPTMainSystem.storyGet.stories[storyIndex].firstScenarioID);
					}
				}
			}
			form.AddField("lang", Config.GetLanguage().Split('_')[1]);
			coroutine = MyWebRequest.Post("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form);
			yield return StartCoroutine(coroutine);
			if (!(bool)coroutine.Current) {
				// 次のシーンに遷移しない処理を行う
				isProcessing = false;
				NBPTMainSystem.eventSystemObj.SetActive(true);
				yield break;
			}
			break;
		}
		// シーン読み込み
		yield return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
		// Read after the load but before SetActiveScene, so this is still the scene being left.
		previousScene = SceneManager.GetActiveScene();
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
		// Waits one frame after activation before the image language check.
		yield return null;
		// 表示中の画像が全て切り替わってなかったらそれを待つ
		while (ChangeImageLanguageType.isProcessing) {
			yield return null;
		}
		// フラグ更新
		isProcessing = false;
		NBPTMainSystem.eventSystemObj.SetActive(true);
		// 不要になった場合は、削除する
		if (previousScene.name != null) {
			SceneManager.UnloadSceneAsync(previousScene);
		}
		yield break;
	}

	/// <summary>
	/// ヴェントリストで戻るボタンが押された時の例外シーン遷移
	/// </summary>
	public void LoadReturnSceneAsync()
	{
		// Does nothing on an empty stack or while busy, leaving the stack unchanged.
		if (returnSceneName.Count == 0) {
			return;
		}
		if (isProcessing) {
			return;
		}
		// If the top entry is already the active scene, it is left on the stack, unlike
		// LoadSceneAsync, which pops it.
		if (returnSceneName[returnSceneName.Count - 1] == SceneManager.GetActiveScene().name) {
			return;
		}
		isProcessing = true;
		string scene = returnSceneName[returnSceneName.Count - 1];
		// The entry is popped before the requests run, so it is gone even if the transition
		// aborts. With stack [MyPage, Gacha] and Trade active, Gacha loads and the stack becomes
		// [MyPage].
		returnSceneName.RemoveAt(returnSceneName.Count - 1);
		StartCoroutine(LoadSceneAsyncCoroutine(scene));
	}


	/// <summary>
	/// 戻ってくるシーンを追加(physical,linkeyの特殊事象)
	/// </summary>
	public void SetReturnScene()
	{
		// Pushes the active scene unless the last requested scene is that same scene. Repeated
		// calls can push the same name more than once.
		if (nextscene != SceneManager.GetActiveScene().name) {
			returnSceneName.Add(SceneManager.GetActiveScene().name);
		}
	}

	/// <summary>
	/// 戻ってくるシーンを削除(physical,linkeyの特殊事象)
	/// </summary>
	public void ResetReturnScene()
	{
		returnSceneName.Clear();
	}
	
	/// <summary>
	/// 戻ってくるシーンが存在するかどうかの判定(ストーリ選択画面でNEXTボタンが押され時、pysicalリンキーだった場合はtrueにする)
	/// </summary>
	public static bool CheckExistReturnScene()
	{
		// True when at least one return scene is stored.
		if (returnSceneName.Count == 0) {
			return false;
		}
		return true;
	}
}
