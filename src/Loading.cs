/*
 * Runs the startup sequence as one coroutine. It fetches store items, resets caches and the audio
 * and message settings, and sorts the asset bundle list by category. It then waits for six
 * manifests and for all bundle and sprite atlas loads, filling a progress gauge meanwhile. Next it
 * fetches characters and user status and picks and loads the next scene. A failed store, status or
 * scenario start request stops the sequence and re-enables the event system. The chosen scene
 * loads with activation held back until the purchase system has been checked again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    /* シーン読み込みを非同期にする */
    private bool check = false;
    /// <summary>
    /// Set from the singleton in Awake, so it exists before Start begins the sequence.
    /// </summary>
    private FileManager FileManager;

    /// <summary>非同期でシーン読み込みする</summary>
    private AsyncOperation loadsceneasync;


    public Text text;
	public GaugeMaskScript gaugeMaskScript;

    // Use this for initialization
    //完成形ではこのアプリを起動時開始させる
    void Awake()
	{
		FileManager = FileManager.Instance;

        // SpriteAtlasのキャッシュリストをここで初期化してあげます
        SpriteAtlasManager.SpriteAtlasCache_InitialData();
	}


	// Use this for initialization
	void Start ()
	{

		StartCoroutine (StartLoad ());
	}


	// Update is called once per frame
	void Update ()
	{

    }


	// シーン切り替え
	IEnumerator StartLoad ()
	{

		IEnumerator request = MyWebRequest.Post ("storeitem/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, false);
		yield return StartCoroutine (request);

		// The request coroutine's last yielded value is read as its success flag.
		if (!(bool)request.Current)
		{
			NBPTMainSystem.eventSystemObj.SetActive (true);
			yield break;
		}

		NBPTMainSystem.purchaser.ConsumableProducts = NBPTMainSystem.purchaseProducts;
		NBPTMainSystem.purchaser.Initialize();

		MyAssetBundleManager.CacheClear ();
		SpriteAtlasManager.CacheClear ();
		MyAssetBundleManager.LoadedDataCacheClear ();


		//ボリューム
		float tmp_db;
		#region dbソース

		//計算する場合、最大音量が0ならばdbに変換した際に-∞になってしまう
		//なので、計算する最大音量がどのような値でも結果が1になるようにする為に
		//最小音量0.0001にしているのである。
		#endregion
		tmp_db = 0.8f * AudioManager.bgmMaxVol;
		// With bgmMaxVol 1 the level is 0.8, giving 20·log10(0.8) ≈ -1.94 dB. With bgmMaxVol 0 the
		// clamp raises 0 to 0.0001, giving -80 dB, the mixer's floor.
		tmp_db = Mathf.Clamp (tmp_db, 0.0001f, AudioManager.bgmMaxVol);
		tmp_db = 20.0f * Mathf.Log10 (tmp_db);
		AudioManager.Mixer.SetFloat ("BGMVolume", Mathf.Clamp (tmp_db, -80.0f, 0.0f));
		tmp_db = 0.8f * AudioManager.seMaxVol;
		// Unlike BGM, the SE level is capped at 1.0 rather than at its own maximum.
		tmp_db = Mathf.Clamp (tmp_db, 0.0001f, 1.0f);
		tmp_db = 20.0f * Mathf.Log10 (tmp_db);
		AudioManager.Mixer.SetFloat ("SEVolume", Mathf.Clamp (tmp_db, -80.0f, 0f));
		tmp_db = 0.8f;	//たぶんボイスのボリュームだがもとからボリュームを実装してないがために書いている
		tmp_db = Mathf.Clamp (tmp_db, 0.0001f, 1.0f);
		tmp_db = 20.0f * Mathf.Log10 (tmp_db);
		AudioManager.Mixer.SetFloat ("VOICEVolume", Mathf.Clamp (tmp_db, -80.0f, 0f));
		// The ETC group is set straight to 0 dB, full level.
		AudioManager.Mixer.SetFloat ("ETCVolume", 0.0f);

		AudioManager.sysvoiceCharaNo = 0;

		//メッセージスピード
		ADVManager.messageSpeed = 0.8f;

		//メッセージ透明度
		ADVManager.messageTransparent = 1.0f;

		//セリフ自動送りスピード
		ADVManager.autoSpeed = 1.0f;

		//セリフ早送りスピード
		ADVManager.skipSpeed = 1.0f;

		//読み飛ばし
		ADVManager.forceskip = false;

		//表情差分表示＝ON
		PlayerFaceConfig.faceON = true;

		yield return null;

		//アクション脚本のシナリオ（もう使われてないけど、使うかもだし）
		TextAsset[] obj = Resources.LoadAll<TextAsset> ("scenario/");
		for (int i = 0; i < obj.Length; i++)
		{
			// Each scenario name maps to its position in the loaded array; a repeated name keeps
			// the later index.
			ADVManager.ScenarioID[obj[i].name] = i;
		}
		QualitySettings.vSyncCount = 1;

		MyAppStart.Init ();

		if (NBPTMainSystem.assetBundleList == null)
		{
			yield return MyAssetBundleManager.AssetBundleListLoadAsync();	//UnityWebRequestでやらないと落ちる
		}

		if (NBPTMainSystem.assetBundleList.list != null)
		{
			//UnityWebRequestでやらないと落ちる
			for (int i = 0; i < NBPTMainSystem.assetBundleList.list.Length; i++)
			{
				// Only bgm, se, sysse, voice and any unrecognised category are loaded here; cg,
				// bg, banner, adv_bt and ui are just recorded by name.
				bool doLoadingCoroutine = true;
				switch (NBPTMainSystem.assetBundleList.list[i].category)
				{
					case "cg":
						doLoadingCoroutine = false;
						MyAssetBundleManager.bundleName_CG.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
					case "bg":
						doLoadingCoroutine = false;
						MyAssetBundleManager.bundleName_BG.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
					case "bgm":
						MyAssetBundleManager.bundleName_BGM.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
					case "se":
						MyAssetBundleManager.bundleName_SE.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
					case "sysse":
						MyAssetBundleManager.bundleName_SYSSE.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
					case "voice":
						MyAssetBundleManager.bundleName_VOICE.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
					case "banner":
						doLoadingCoroutine = false;
						MyAssetBundleManager.bundleName_BANNER.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
					case "adv_bt":
						doLoadingCoroutine = false;
						MyAssetBundleManager.bundleName_ADVBT.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
					case "ui":
						doLoadingCoroutine = false;
						MyAssetBundleManager.bundleName_UI.Add(NBPTMainSystem.assetBundleList.list[i].fileName);
						break;
				}
				if (doLoadingCoroutine)
				{

					StartCoroutine(MyAssetBundleManager.Load(NBPTMainSystem.assetBundleList.list[i].fileName, NBPTMainSystem.assetBundleList.list[i].category));
				}
			}
		}

		//UnityWebRequestでやらないと落ちる
		yield return MyAssetBundleManager.BG_AssetBundleManifestLoadAsync();
		while(MyAssetBundleManager.assetBundleManifestDic_BG == null) yield return MyAssetBundleManager.BG_AssetBundleManifestLoadAsync();

		//UnityWebRequestでやらないと落ちる
		yield return MyAssetBundleManager.BGM_AssetBundleManifestLoadAsync();
		while(MyAssetBundleManager.assetBundleManifestDic_BGM == null) yield return MyAssetBundleManager.BGM_AssetBundleManifestLoadAsync();

		//UnityWebRequestでやらないと落ちる
		yield return MyAssetBundleManager.CG_AssetBundleManifestLoadAsync();
		while(MyAssetBundleManager.assetBundleManifestDic_CG == null) yield return MyAssetBundleManager.CG_AssetBundleManifestLoadAsync();

		//UnityWebRequestでやらないと落ちる
		yield return MyAssetBundleManager.BANNER_AssetBundleManifestLoadAsync();
		while(MyAssetBundleManager.assetBundleManifestDic_BANNER == null) yield return MyAssetBundleManager.BANNER_AssetBundleManifestLoadAsync();

		//UnityWebRequestでやらないと落ちる
		yield return MyAssetBundleManager.UI_AssetBundleManifestLoadAsync();
		while(MyAssetBundleManager.assetBundleManifestDic_UI == null) yield return MyAssetBundleManager.UI_AssetBundleManifestLoadAsync();

		//UnityWebRequestでやらないと落ちる
		yield return MyAssetBundleManager.ADVBT_AssetBundleManifestLoadAsync();
		while(MyAssetBundleManager.assetBundleManifestDic_ADVBT == null) yield return MyAssetBundleManager.ADVBT_AssetBundleManifestLoadAsync();

		//ここでループ前にとる必要あり
		StartCoroutine(SpriteAtlasManager.SpriteAtlasCache());

		StartCoroutine(SpriteAtlasManager.ADVBTSpriteAtlasCache());

		yield return null;
		// Taken one frame after the atlas coroutines start, so their pending work is counted; this
		// total is the 0% baseline.
		int enableCountPrev = MyAssetBundleManager.count + SpriteAtlasManager.processingCount;
		float nowCount = 0.0f;
		while (!MyAssetBundleManager.isDone || !SpriteAtlasManager.isDone) {
			Debug.Log ("MyAssetBundleManager.count = " + MyAssetBundleManager.count);
			Debug.Log ("SpriteAtlasManager.processingCount = " + SpriteAtlasManager.processingCount);
			nowCount = MyAssetBundleManager.count + SpriteAtlasManager.processingCount;
			// With a baseline of 0 the gauge is left as it is until the loop ends.
			if (enableCountPrev != 0) {
										
				// Progress is the share of the baseline already finished. A baseline of 40 with 10
				// left gives 100 - 25 = 75, so the gauge gets 0.75 and the text "75%".
				float o = 100 - (int)((nowCount / (float)enableCountPrev) * 100);
				gaugeMaskScript.value = ((int)o / 100f);
				text.text = (int)o + "%";

			}
			yield return null;
		}
		// Set to full once both managers report done, whatever value was last computed.
		gaugeMaskScript.value = 1.0f;
		text.text = 100 + "%";

		// The character list: the route choice after the prologue reads it before any home screen.
		yield return StartCoroutine (MyWebRequest.Post ("character/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true));

		// Reuses the request variable so this result can be checked, unlike the character request.
		request = MyWebRequest.Post ("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true);
		yield return StartCoroutine (request);

		if (!(bool)request.Current)
		{
			NBPTMainSystem.eventSystemObj.SetActive (true);
			yield break;
		}

		yield return null;

		if (Setting.BuildType == Setting.buildTypeEnum.Dev)
		{
			NBPTMainSystem.isDebugTopLoaded = true;//Developmentならデバッグトップ表示せず
		}

		// While the flag is false the work title scene is shown and the flag is set, so it appears
		// once; Dev builds set the flag above and skip it.
		if (!NBPTMainSystem.isDebugTopLoaded)
		{
			NBPTMainSystem.isDebugTopLoaded = true;
			loadsceneasync = SceneManager.LoadSceneAsync ("ScriptWorkTitle");
		}
		else
		{
			int first = 0;
			first = PlayerPrefs.GetInt("nbpt_first_privacy_policy", 0);
			// The privacy policy scene appears only while the saved flag is 0; the flag is saved
			// before loading so it is not shown again.
			if(first == 0)
            {
				PlayerPrefs.SetInt("nbpt_first_privacy_policy", 1);
				PlayerPrefs.Save();
				loadsceneasync = SceneManager.LoadSceneAsync("PrivacyPolicy");
			} else
            {
				// Until the prologue flag is set, a prologue_story_1 entry with at least one next
				// scenario starts that scenario on the server and loads Main with route choice 1.
				if (PlayerPrefs.GetInt("nbpt_prologue", 0) == 0)
				{
					for (int i = 0; i < NBPTMainSystem.userStatus.scenarioStatus.Length; i++)
					{
						if (NBPTMainSystem.userStatus.scenarioStatus[i].storyID == "prologue_story_1" && NBPTMainSystem.userStatus.scenarioStatus[i].nextScenarios.Length > 0)
						{
							// Input is blocked while the start request runs; the failure path
							// turns it back on.
							NBPTMainSystem.eventSystemObj.SetActive (false);

							WWWForm form = new WWWForm();
							form.AddField("scenarioID", NBPTMainSystem.userStatus.scenarioStatus[i].nextScenarios[0].scenarioID);
							// Sends the part of the language code after the first underscore, so
							// the code must contain one.
							form.AddField("lang", Config.GetLanguage().Split('_')[1]);
							request = MyWebRequest.Post ("user/scenario/start", MyWebRequest.ErrorDialogType.OK_RETRY, form, true);
							yield return StartCoroutine (request);

							if (!(bool)request.Current)
							{
								NBPTMainSystem.eventSystemObj.SetActive (true);
								yield break;
							}

							NBPTMainSystem.scenarioStart.routeChoice = 1;

							NBPTMainSystem.isPrologue = true;
							loadsceneasync = SceneManager.LoadSceneAsync ("Main");
						}
					}
				}
				// Reached when the prologue flag is set or no prologue entry matched.
				if (loadsceneasync == null)
				{
					loadsceneasync = SceneManager.LoadSceneAsync ("Top");
				}
			}
		}

		// Holds the loaded scene back from activating until the purchase check below has run.
		loadsceneasync.allowSceneActivation = false;

		yield return null;

		//課金の初期化が終わっていなければもう一度初期化する
		if (!NBPTMainSystem.purchaser.IsInitialized())
		{
			// Initialization is retried once if the earlier call has not finished; the scene still
			// activates either way.
			NBPTMainSystem.purchaser.Initialize();
			NBPTMainSystem.eventSystemObj.SetActive (true);
		}

		yield return null;

		loadsceneasync.allowSceneActivation = true;

		// Input is re-enabled after activation is released on each successful path.
		NBPTMainSystem.eventSystemObj.SetActive (true);
	}
}
