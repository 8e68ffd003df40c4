/*
 * Switches one UI panel to another and, once its fade has ended, leaves for another scene.
 * ChangeUI waits one frame, then waits while waitChangeUI is set, and then activates the next
 * panel and deactivates this one. Static flags let other code hold or cancel that pending switch.
 * Update counts frames to start a movie automatically. Once changescene is set and the AlphaMotion
 * animation has ended, Update activates a preloaded scene, unloads the config scene, or loads the
 * Stopover scene with nextscene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CommonUI : MonoBehaviour 
{
	public string nextscene = "Title";
	public bool automovie = false;			//自動でムービーを再生するかどうか
	public int moviestarttime = 0;	//自動でムービーを再生する時刻（秒）
	public bool changescene = false;	//シーンチェンジがポーズされたかどうか
	public GameObject[] cancelUI;

	public AutoMove automove = null;
	private AlphaMotion alphamotion = null;
	private AsyncOperation async = null;
	/// <summary>
	/// Frames counted since Awake, compared with moviestarttime in seconds through targetFrameRate.
	/// </summary>
	private int time;
	private InputFunction inputfunc = null;
	AudioManager audiomanager = null;	//!< cache the AudioManager instance.

	private bool ChangeUICoroutine_isProcessing = false;	// ChangeUI_コルーチンが実行中かどうか
	public static bool waitChangeUI = false;
	public static bool changeUI_flag = false;
	public static string staticNextScene;
	public static bool forceCancelNextScene = false;
	public static string forceNextScene;

	void Awake()
	{
        this.audiomanager = AudioManager.Instance;
        this.inputfunc = this.GetComponent<InputFunction> ();
		this.alphamotion = this.GetComponent<AlphaMotion> ();
		time = 0;
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		if (automovie) {
			// Integer division turns frames into whole seconds: with targetFrameRate 60 and
			// moviestarttime 5, the movie starts when time reaches 300.
			if(time/Application.targetFrameRate >= moviestarttime){
				this.transform.Find ("Show").gameObject.SetActive (false);
				this.transform.Find ("Normal").gameObject.SetActive (false);
				GameObject obj = this.transform.Find ("Hide").gameObject;
				obj.SetActive (true);
				// The movie returns to the current scene, while the Hide panel is pointed at the
				// Movie scene.
				Movie.nextscene = SceneManager.GetActiveScene ().name;
				obj.GetComponent<CommonUI> ().SetNextScene ("Movie");
				automovie = false;
			}
		}

		if (changescene && this.alphamotion != null && this.alphamotion.GetAnimationEnd()) {
			
			if (async != null) {
				async.allowSceneActivation = true;
			}
            else if (ADVManager._config)
            {
                ADVManager._config = false;

                SceneManager.UnloadScene("Config_Main");
                Resources.UnloadUnusedAssets();
            }
            else {
                // Scene loads go through the Stopover scene, which receives the real destination
                // and the loading flag.
                Stopover.nextScene = nextscene;
				Stopover.nowloading = true;
				SceneManager.LoadScene ("Stopover");
			}
		}
		time++;
	}

	public void ChangeUI(GameObject nextui)
	{
		// Recorded before the coroutine starts, so other code can read the destination while the
		// switch is pending.
		staticNextScene = nextui.GetComponent<CommonUI>().nextscene;
		changeUI_flag = true;
		StartCoroutine(ChangeUICoroutine(nextui));
	}

	/**
	 * 待たずに即時に実行してシーンを切り替える
	 */
	public void ChangeUIForceNoWaiting(GameObject nextui) {

		string nextScene = nextui.GetComponent<CommonUI>().nextscene;

		if (SceneManager.GetActiveScene().name == nextScene) {

			if (nextui.name.ToUpper() != "HIDE" || nextScene == null || nextScene == string.Empty) {
				nextui.SetActive(true);
				this.gameObject.SetActive(false);
			}
		} else {
			nextui.SetActive(true);
			this.gameObject.SetActive(false);
		}
	}

	public IEnumerator ChangeUICoroutine(GameObject nextui)
	{
		// The one-frame wait gives other code a chance to set forceCancelNextScene before anything
		// changes.
		yield return null;
		if (CommonUI.forceCancelNextScene) {
			CommonUI.forceCancelNextScene = false;
			CommonUI.changeUI_flag = false;
			yield break;
		}
		while (waitChangeUI)
		{
			yield return null;
		}
		nextscene = nextui.GetComponent<CommonUI>().nextscene;
		// When the destination is the current scene, a panel named Hide in any letter case is
		// activated only if its nextscene is empty. Example: on scene Title, a Hide panel with
		// nextscene Title leaves both panels as they are, while a panel named Menu is swapped in.
		if (SceneManager.GetActiveScene().name == nextscene) {
			if (nextui.name.ToUpper () != "HIDE" || nextscene == null || nextscene == string.Empty)
			{
				nextui.SetActive (true);
				this.gameObject.SetActive (false);
			}
		} 
		else {
			nextui.SetActive (true);
			this.gameObject.SetActive (false);
		}
		changeUI_flag = false;
	}

	public void SetNextScene(string _nextscene)
	{
		this.nextscene = _nextscene;
	}

	//ムービーを再生し終わったら元のシーンに戻る設定
	public void PlayMovie(string movie)
	{
		InputModuleDisEnable ();
		// Sets only this panel's destination; the movie's return scene is set separately through
		// SetMovieReturnScene.
		nextscene = "Movie";
	}

	//ムービーを再生し終わったらどのシーンに戻るかを指定する設定
	public void SetMovieReturnScene(string scene)
	{
		Movie.nextscene = scene;
	}

	public void PlaySysSE(string sysse)
	{
		this.audiomanager.PlaySysSEStart(sysse);
	}

	public void PlaySysVoice(string sysvoice)
	{
		this.audiomanager.PlaySysVoiceStart(sysvoice);
	}

    public void AutoMovieEnable()
	{
		automovie = true;
	}
	public void AutoMovieDisable()
	{
		automovie = false;
	}

	public void InputModuleDisEnable()
	{
	}

	public void VitaLoad()
	{
	}

	public void TestScenarioButton(string name)
	{
        // Clearing the return scene makes a ReturnButtonScript that starts afterwards hide itself;
        // the current scene is recorded as the scenario's return point.
        ReturnButtonScript.retScene = string.Empty;

        ADVManager.scenario = name;
		ADVManager.returnScene = SceneManager.GetActiveScene().name;
	}
}
