/*
 * Slides and fades a system menu panel in and out, and handles its save, load, config and return
 * buttons. Update advances one animation step per frame unless a dialog is open or a push-effect
 * object is active. SystemMenuShow and SystemMenuHide set the direction flags and reset
 * framecount. ShowMovePos and HideMovePos then run until framecount reaches the duration times the
 * frame rate (capped at 60), and set moveposend. The button coroutines hide the menu and poll
 * moveposend, then either show it again or, after a yes/no dialog, stop audio and load the
 * Stopover scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SystemMenu : MonoBehaviour {
	private AudioManager audiomanager;

	private FileManager filemanager;

	/// <summary>
	/// Together with hidemovepos this picks the animation direction; moveposend marks when the
	/// current one has finished.
	/// </summary>
	private bool showmovepos;
	public int showendposx;
	public int showendposy;
	/// <summary>
	/// Show duration in milliseconds; for example, 500 at 60 fps gives 30 frames before the panel
	/// snaps to the show end position.
	/// </summary>
	public int showtime;

	private bool hidemovepos;
	public int hideendposx;
	public int hideendposy;
	/// <summary>
	/// Hide duration in milliseconds, used the same way as showtime.
	/// </summary>
	public int hidetime;

	private bool moveposend;

	private Vector3 initpos;
	/// <summary>
	/// Per-frame position step. Only HideMovePos applies it; the show animation uses SmoothDamp
	/// instead.
	/// </summary>
	private float addposx;
	private float addposy;
	private int framecount;

	/// <summary>
	/// SmoothDamp velocities carried from frame to frame, as SmoothDamp needs.
	/// </summary>
	private float xVelocity;
	private float yVelocity;
	private float aVelocity;

	private GameObject configprefab;
	private GameObject configobj;

	public GameObject[] pushEffectObj;

	/// <summary>
	/// Set when the config scene is activated, so the next ordinary Update in Main brings the menu
	/// back.
	/// </summary>
	private bool retshow;

	private bool isdestroy;

	/// <summary>
	/// True while an animation runs, which blocks cancel input until the move ends.
	/// </summary>
	private bool stop;

	/// <summary>
	/// While true, Update returns at once so the dialog owns input.
	/// </summary>
	private bool showDialog;

	public Button firstFocus;
	private Button returnFocus;

	/// <summary>
	/// Set once the config scene is activated, so the next hide destroys the config object.
	/// </summary>
	private bool _configResourcesUnload;

	private AsyncOperation configasync;
	private AsyncOperation loadasync;

	private CanvasGroup canvasgroup;

	private MessageWindow messagescript;

	/// <summary>
	/// initpos is captured here, and every InitShow resets the panel to it.
	/// </summary>
	void Awake() {
		audiomanager = AudioManager.Instance;
		filemanager = FileManager.Instance;

		messagescript = GameObject.Find("Message").GetComponent<MessageWindow>();

		canvasgroup = GetComponent<CanvasGroup>();

		initpos = transform.localPosition;
		InitShow();
	}

	// Use this for initialization
	void Start() {
	}

	/// <summary>
	/// Each enable restarts the panel from initpos.
	/// </summary>
	void OnEnable() {
		audiomanager.StopVoice(0);
		InitShow();
	}

	void OnDisable() {
		StopAllCoroutines();
	}

	// Update is called once per frame
	void Update() {
		if (showDialog) {
			return;
		}

		bool pushEffect = true;
		// Any active push-effect object suspends the whole update, including animation.
		foreach (GameObject obj in pushEffectObj) {
			if (obj.activeSelf) {
				pushEffect = false;
			}
		}

		if(pushEffect) {
			// While config is open in Main, the menu waits until its hide has finished and the
			// load reports 0.9, where Unity holds a load with activation disabled. It then
			// activates Config_Main and makes it the active scene. The return skips the normal
			// input and animation steps below.
			if (ADVManager._config) {
				Scene nowscene = SceneManager.GetActiveScene();
				if (nowscene.name == "Main") {
					if (hidemovepos && moveposend) {
						if (configasync.progress >= 0.9f) {
							_configResourcesUnload = true;
							retshow = true;
							configasync.allowSceneActivation = true;

							Scene confignowscene = SceneManager.GetSceneByName("Config_Main");
							SceneManager.SetActiveScene(confignowscene);

							EventSystem.current.SetSelectedGameObject(null);
						}
					}
					else if (!moveposend) {
						if (showmovepos) {
							ShowMovePos();
							++framecount;
						}
						else if (hidemovepos) {
							HideMovePos();
							++framecount;
						}
					}
					return;
				}
			}

			if (loadasync != null) {
				// Once the pending load is ready, audio is stopped before activation so nothing
				// carries into the next scene.
				if (loadasync.progress >= 0.9f) {
					StartCoroutine(audiomanager.StopBGM(0));
					StartCoroutine(audiomanager.StopSEAll(0));
					audiomanager.StopVoice(0);
					loadasync.allowSceneActivation = true;
					EventSystem.current.SetSelectedGameObject(null);
				}
			}
			else {
				if (!stop) {
					if (SceneManager.GetActiveScene().name == "Main") {
						// The cancel hide uses the default destroy flag, so this menu object is
						// destroyed when the hide completes.
						if (Input.GetButtonDown("Cross") || Input.GetKeyDown("b")) {
							audiomanager.PlaySysSEStart("sysse_cancel");
							SystemMenuHide();
							if(!ADVManager.select) {
								messagescript.MessageShow();
							}
						}

						if (retshow) {
							retshow = false;
							SystemMenuShow();
						}
					}
				}

				// Runs only one direction per frame; show takes precedence if both flags were set.
				if (!moveposend) {
					if (showmovepos) {
						ShowMovePos();
						++framecount;
					}
					else if (hidemovepos) {
						HideMovePos();
						++framecount;
					}
				}
			}
		}
	}

	/// <summary>
	/// The flag guard ignores repeated calls during a show. InitShow first teleports the panel back
	/// to initpos.
	/// </summary>
	public void SystemMenuShow() {
		if (!showmovepos) {
			stop = true;
			InitShow();
			showmovepos = true;
			hidemovepos = false;
			moveposend = false;

			if (returnFocus != null) {
				returnFocus.Select();
			}
			else {
				firstFocus.Select();
			}

			_configResourcesUnload = false;
		}
	}

	/// <summary>
	/// The guard ignores repeat calls during a hide. _isdestroy decides whether the object is
	/// destroyed at the end.
	/// </summary>
	public void SystemMenuHide(bool _isdestroy = true) {
		if (!hidemovepos) {
			stop = true;
			InitHide();
			showmovepos = false;
			hidemovepos = true;
			moveposend = false;
			isdestroy = _isdestroy;

			if(_configResourcesUnload) {
				Destroy(configobj);
				configprefab = null;
				Destroy(configprefab);
			}
		}
	}

	void ShowMovePos() {
		int targetframe = Application.targetFrameRate;
		if (targetframe > 60) {
			targetframe = 60;
		}

		// The smooth time is a quarter of the duration, so the motion mostly settles well before
		// the frame limit forces the exact end position. For example, showtime 400 gives 0.1 s.
		transform.SetLocalPosition(
			Mathf.SmoothDamp(transform.localPosition.x, showendposx, ref xVelocity, 0.25f * showtime / 1000f),
			Mathf.SmoothDamp(transform.localPosition.y, showendposy, ref yVelocity, 0.25f * showtime / 1000f),
			transform.localPosition.z
		);

		canvasgroup.alpha = Mathf.SmoothDamp(canvasgroup.alpha, 1f, ref aVelocity, 0.25f * showtime / 1000f);

		if (framecount >= showtime / 1000f * targetframe) {
			transform.SetLocalPositionX(showendposx);
			transform.SetLocalPositionY(showendposy);
			moveposend = true;
			stop = false;
		}
	}

	void HideMovePos() {
		// A linear step each frame. For example, moving from x 0 to -600 over 500 ms at 60 fps
		// takes 30 frames of -20.
		transform.AddLocalPosition(addposx, addposy, 0f);

		int targetframe = Application.targetFrameRate;
		if (targetframe > 60) {
			targetframe = 60;
		}

		canvasgroup.alpha = Mathf.SmoothDamp(canvasgroup.alpha, 0f, ref aVelocity, 0.25f * hidetime / 1000f);

		if (framecount >= hidetime / 1000f * targetframe) {
			transform.SetLocalPositionX(hideendposx);
			transform.SetLocalPositionY(hideendposy);
			moveposend = true;
			stop = false;

			if (isdestroy) {
				Destroy(gameObject);
			}
		}
	}

	/// <summary>
	/// Both branches compute end minus current as a signed distance, then divide it by the frame
	/// count.
	/// </summary>
	void InitShow() {
		moveposend = false;
		framecount = 0;

		transform.localPosition = initpos;

		int targetframe = Application.targetFrameRate;
		if (targetframe > 60) {
			targetframe = 60;
		}

		if (transform.localPosition.x > showendposx) {
			addposx = -(transform.localPosition.x - showendposx);
		}
		else {
			addposx = showendposx - transform.localPosition.x;
		}

		addposx /= showtime / 1000f * targetframe;

		if (transform.localPosition.y > showendposy) {
			addposy = -(transform.localPosition.y - showendposy);
		}
		else {
			addposy = showendposy - transform.localPosition.y;
		}

		addposy /= showtime / 1000f * targetframe;
	}

	/// <summary>
	/// Starts from the current position rather than initpos, so a hide begun mid-show still reaches
	/// the hide end position in hidetime.
	/// </summary>
	void InitHide() {
		moveposend = false;
		framecount = 0;

		int targetframe = Application.targetFrameRate;
		if (targetframe > 60) {
			targetframe = 60;
		}

		if (transform.localPosition.x > hideendposx) {
			addposx = -(transform.localPosition.x - hideendposx);
		}
		else {
			addposx = hideendposx - transform.localPosition.x;
		}

		addposx /= hidetime / 1000f * targetframe;

		if (transform.localPosition.y > hideendposy) {
			addposy = -(transform.localPosition.y - hideendposy);
		}
		else {
			addposy = hideendposy - transform.localPosition.y;
		}

		addposy /= hidetime / 1000f * targetframe;
	}

	public void Save() {
		audiomanager.PlaySysSEStart("sysse_ok");
		StartCoroutine(SaveCoroutine());
	}

	/// <summary>
	/// Hides without destroying, waits for the hide to finish, then shows the menu again and waits
	/// for that too.
	/// </summary>
	IEnumerator SaveCoroutine() {
		SystemMenuHide(false);

		while (hidemovepos && !moveposend) {
			yield return null;
		}

		SystemMenuShow();
		while (showmovepos && !moveposend) {
			yield return null;
		}
	}

	public void Load() {
		audiomanager.PlaySysSEStart("sysse_ok");
		StartCoroutine(LoadCoroutine());
	}

	IEnumerator LoadCoroutine() {
		SystemMenuHide(false);

		while (hidemovepos && !moveposend) {
			yield return null;
		}

		SystemMenuShow();
		while (showmovepos && !moveposend) {
			yield return null;
		}
	}

	/// <summary>
	/// The static flag blocks a second config load. The hide keeps the object alive so Update can
	/// watch the hide finish and activate the held scene.
	/// </summary>
	public void Config() {
		if (!ADVManager._config) {
			audiomanager.PlaySysSEStart("sysse_ok");

			ADVManager._config = true;

			SystemMenuHide(false);

			Resources.UnloadUnusedAssets();

			configasync = SceneManager.LoadSceneAsync("Config_Main", LoadSceneMode.Additive);
			configasync.allowSceneActivation = false;
		}
	}

	/// <summary>
	/// Only these two scene names do anything; any other name is ignored.
	/// </summary>
	public void LoadScene(string scene) {
		if (scene == "Title") {
			audiomanager.PlaySysSEStart("sysse_ok");
			StartCoroutine(TitleBackDialog(scene));
		}

		if (scene == "SceneReplayRoom") {
			audiomanager.PlaySysSEStart("sysse_ok");
			StartCoroutine(SceneReplayRoomBackDialog(scene));
		}
	}

	/// <summary>
	/// The remembered button is reselected on the next show instead of firstFocus.
	/// </summary>
	public void SetFocus(Button bt) {
		returnFocus = bt;
	}

	/// <summary>
	/// Waits for the hide, then blocks Update while the yes/no dialog is up. Yes clears state and
	/// loads Stopover with the target scene; no shows the menu again.
	/// </summary>
	IEnumerator TitleBackDialog(string scene) {
		SystemMenuHide(false);

		while (hidemovepos && !moveposend) {
			yield return null;
		}

		showDialog = true;

		GameObject nowobj = EventSystem.current.currentSelectedGameObject;

		if (ADVManager.isNormalPlay) {
			// In normal play the prompt adds a line about unsaved progress.
			yield return FileManager.myDialog.ShowDialogYESNO("返回標題畫面。\n確定嗎？\n（不保存進度的話，就無法繼續游戲）");
		}
		else {
			yield return FileManager.myDialog.ShowDialogYESNO("返回標題畫面。\n確定嗎？");
		}

		if (FileManager.myDialog.GetReturnYESNO()) {
			audiomanager.StopVoice(0);
			StartCoroutine(audiomanager.StopBGM(0));
			StartCoroutine(audiomanager.StopSEAll(0));
			StartCoroutine(audiomanager.StopLSE(0, 0));
			filemanager.InitSpriteDic();
			FileManager.objlist.Clear();
			ADVManager.initbacklog = true;
			ADVManager.isStillRePlay = false;

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			// Waits one frame after the unload and collection before the scene load.
			yield return null;

			Stopover.nextScene = scene;
			Stopover.nowloading = true;
			ReturnSelectUI.returnUIName = "Title2";
			ReturnSelectUI.returnShowType = "Show";
			SceneManager.LoadScene("Stopover");
		}
		else {
			showDialog = false;
			SystemMenuShow();

			while (showmovepos && !moveposend) {
				yield return null;
			}
		}

		// Restores the selection captured before the dialog.
		EventSystem.current.SetSelectedGameObject(nowobj);
		showDialog = false;
	}

	/// <summary>
	/// Works like TitleBackDialog, but without setting the return UI fields.
	/// </summary>
	IEnumerator SceneReplayRoomBackDialog(string scene) {
		SystemMenuHide(false);

		while (hidemovepos && !moveposend) {
			yield return null;
		}

		showDialog = true;

		GameObject nowobj = EventSystem.current.currentSelectedGameObject;

		if (ADVManager.isStillRePlay) {
			yield return FileManager.myDialog.ShowDialogYESNO("返回畫集。\n確定嗎？");
		}
		else {
			yield return FileManager.myDialog.ShowDialogYESNO("返回場景播放。\n確定嗎？");
		}

		if (FileManager.myDialog.GetReturnYESNO()) {
			// isStillRePlay must be read here, before it is cleared below, to redirect to CGmode.
			if (ADVManager.isStillRePlay) {
				scene = "CGmode";
			}

			audiomanager.StopVoice(0);
			StartCoroutine(audiomanager.StopBGM(0));
			StartCoroutine(audiomanager.StopSEAll(0));
			StartCoroutine(audiomanager.StopLSE(0, 0));
			filemanager.InitSpriteDic();
			FileManager.objlist.Clear();
			ADVManager.initbacklog = true;
			ADVManager.isStillRePlay = false;

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			yield return null;

			Stopover.nextScene = scene;
			Stopover.nowloading = true;
			SceneManager.LoadScene("Stopover");
		}
		else {
			showDialog = false;
			SystemMenuShow();

			while (showmovepos && !moveposend) {
				yield return null;
			}
		}

		EventSystem.current.SetSelectedGameObject(nowobj);
		showDialog = false;
	}
}
