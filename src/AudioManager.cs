/*
 * Plays the game's audio from one persistent object. It has a BGM source, a movie source, and
 * eight-channel pools for voice, one-shot SE and looping SE, plus single sources for system SE and
 * system voice, all routed into groups of a mixer loaded from Resources. Instance creates the
 * object on first use, Awake builds every source in Init and picks a BGM for the active scene, and
 * the sceneLoaded hook repeats that pick for each later scene. The voice, BGM, SE and looping-SE
 * coroutines load a clip through a fallback chain set by WebPreViewScript.preViewMode, assign it
 * to the requested channel and play it, and the *Start methods only launch those coroutines on
 * this MonoBehaviour. Fades step the volume once per frame, and the shared bgmstop flag lets a new
 * PlayBGM cancel a StopBGM fade that is still running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Requiring an AudioSource means AddComponent in Instance adds one too, and Init takes that source
/// as bgm through GetComponent; every other source is added inside Init.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Source of the samples that OnAudioRead copies out; only that method reads it.
	/// </summary>
	private WavUtility.AudioData audioData;
	/// <summary>
	/// 音声用チャンネル数
	/// </summary>
	private const int SE_CHANNEL = 8;

	/// <summary>
	/// ループSE用チャンネル数
	/// </summary>
	private const int LSE_CHANNEL = 8;
	
	/// <summary>
	/// ボイス用チャンネル数
	/// </summary>
	private const int VOICE_CHANNEL = 8;

    /// <summary>
    /// キャッシュ用AudioClip
    /// </summary>
    public AudioClip[] audioClipCaches;
    /// <summary>
    /// キャッシュ用AudioClipリスト
    /// </summary>
    private Dictionary<string, AudioClip> audioClipDic = new Dictionary<string, AudioClip>();
    /// <summary>
    /// その他のAudioClip
    /// </summary>
    public AudioClip otherClip;
    /// <summary>
    /// FileManager
    /// </summary>
    private FileManager filemanager;
	
	/// <summary>
	/// ボイス用オーディオソース
	/// </summary>
	private AudioSource voice;
	
	/// <summary>
	/// BGM用オーディオソース
	/// </summary>
	public AudioSource bgm;
	/// <summary>
	/// Separate source for movie audio, routed to the BGM mixer group, so playing a movie never
	/// replaces bgm's clip.
	/// </summary>
	private AudioSource movie;
	
	/// <summary>
	/// SE用オーディオソース
	/// </summary>
	private AudioSource se;
	
	/// <summary>
	/// ループSE用オーディオソース
	/// </summary>
	private AudioSource lse;

	/// <summary>
	/// システムSE用オーディオソース
	/// </summary>
	private AudioSource sysse;

	/// <summary>
	/// システムボイス用オーディオソース
	/// </summary>
	private AudioSource sysvoice;

	/// <summary>
	/// ボイス用オーディオクリップ
	/// </summary>
	public List<AudioClip> voiceaudioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null };
	
	/// <summary>
	/// SE用オーディオクリップ
	/// </summary>
	public List<AudioClip> audioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null };

	/// <summary>
	/// ループSE用オーディオクリップ
	/// </summary>
	public List<AudioClip> laudioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null };

	/// <summary>
	/// システムSE用オーディオクリップ
	/// </summary>
	public List<AudioClip> sysaudioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null };
	
	/// <summary>
	/// システムボイス用オーディオクリップ
	/// </summary>
	public List<AudioClip> sysvoiceaudioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null };
	
	/// <summary>
	/// ボイス用ミキサー
	/// </summary>
	private Dictionary<string, string> VoiceGroupDic = new Dictionary<string, string>();

	/// <summary>
	/// 再生中のBGM名
	/// </summary>
	private string playingBGMName;
	
	/// <summary>
	/// ボイス用オーディオクリップカウント
	/// </summary>
	private int voicecount = 0;
	
	/// <summary>
	/// SE用オーディオクリップカウント
	/// </summary>
	private int secount = 0;
	
	/// <summary>
	/// ループSE用オーディオクリップカウント
	/// </summary>
	private int lsecount = 0;
	
	/// <summary>
	/// システムSE用オーディオクリップカウント
	/// </summary>
	private int syssecount = 0;
	
	/// <summary>
	/// システムボイス用オーディオクリップカウント
	/// </summary>
	private int sysvoicecount = 0;
	
	/// <summary>
	/// 初期化済み？
	/// </summary>
	private bool initialized = false;
	
	/// <summary>
	/// マウスボタンが押されてるか
	/// </summary>
	private bool _mousedown;

	/// <summary>
	/// BGMが停止中か
	/// </summary>
	private bool bgmstop = false;
	
	/// <summary>
	/// Name passed to the most recent voice load that produced a clip, set by PreLoadVoice and
	/// PlayVoice(string) once the clip is assigned.
	/// </summary>
	public static string voicename;

	/// <summary>
	/// ボイス用オーディオソース
	/// </summary>
	private AudioSource[] voiceArray;

	/// <summary>
	/// SE用オーディオソース
	/// </summary>
	private AudioSource[] seArray;

	/// <summary>
	/// ループ中SE用オーディオソース
	/// </summary>
	private AudioSource[] lseArray;

	public static string prev_selectobjectname = string.Empty;
	
	/// <summary>
	/// Chooses the system voice prefix in PlaySysVoice: a value below the prefix count picks that
	/// entry, and a value equal to the count picks one at random.
	/// </summary>
	public static int sysvoiceCharaNo;
	/// <summary>
	/// Number of prefixes read from config/sysvoice_info in Init, so this is also the value of
	/// sysvoiceCharaNo that means random.
	/// </summary>
	public static int sysvoiceCharaMax;
	/// <summary>
	/// Filename prefixes in file order; PlaySysVoice puts one of them plus an underscore in front
	/// of the requested name.
	/// </summary>
	private List<string> sysvoiceCharaFilePreFix = new List<string>();
	
	private static AudioManager mInstance;
	public static AudioManager Instance
	{
		get
		{
			// On first access with no instance, a new GameObject named after the class gets this
			// component, which runs Awake and Init during AddComponent, and the object is kept
			// across scene loads.
			if (mInstance == null)
			{
				GameObject gameObject = new GameObject();
				gameObject.name = typeof(AudioManager).Name;
				mInstance = gameObject.AddComponent<AudioManager>();
				DontDestroyOnLoad(gameObject);
			}
			Assert.NonNull(mInstance);
			return mInstance;
		}

	}
	
	/// <summary>
	/// AudioMixer
	/// </summary>
	public static AudioMixer Mixer;
	
	/// <summary>
	/// AudioMixerGroup：マスター
	/// </summary>
	public AudioMixerGroup MASTER;
	
	/// <summary>
	/// AudioMixerGroup：BGM
	/// </summary>
	public AudioMixerGroup BGMGROUP;
	
	/// <summary>
	/// AudioMixerGroup：SE
	/// </summary>
	public AudioMixerGroup SEGROUP;
	
	/// <summary>
	/// AudioMixerGroup：VOICE
	/// </summary>
	public AudioMixerGroup VOICEGROUP;
	
	/// <summary>
	/// AudioMixerGroup：その他
	/// </summary>
	public AudioMixerGroup ETC_VOICE;

	public static float bgmMaxVol = 1f;
	public static float seMaxVol = 1f;
	
	/// <summary>
	/// Sample index that OnAudioRead reads next; OnAudioSetPosition overwrites it.
	/// </summary>
	public int position = 0;
	/// <summary>
	/// Length of the span that OnAudioRead wraps position into; it is an integer modulus, so a
	/// value of 0 makes the read throw.
	/// </summary>
	public int sampleRate;
	public float frequency = 440;
	
	private float[] waveData_ = new float[1024];
	
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
    {
        // The file-based branches of the load coroutines call this manager, so it must be set
        // before any of them runs.
        filemanager = FileManager.Instance;
		if (!initialized)
			Init();

		// Picks the BGM for the scene that is active when this object wakes; later scenes go
		// through OnSceneLoaded.
		ChangeSceneBGM();
	}
	
	/// <summary>
	/// Loads a fixed clip from Resources, plays it on voice channel 0, and logs a comma-separated
	/// level string built from its samples. The samples are read interleaved, clip.samples times
	/// clip.channels values, and scanned in blocks of 735 values.
	/// </summary>
	public void GetTest() {
		AudioClip clip = Resources.Load("voice/s_af_do_03_se23") as AudioClip;
		string waveForm = String.Empty;

		voiceArray[0].clip = clip;
		voiceArray[0].Play();
		float[] waveData = new float[clip.samples * clip.channels];
		clip.GetData(waveData, 0);
		Debug.Log(waveData.Length);
		int samples = 735;
		int count = 0;
		Debug.Log(clip.samples);
		bool start = true;
		// Each block is reduced to its largest value, starting from 0, so negative peaks never
		// raise it. A block at 0.7 or more gives 1 after a quiet block and 2 otherwise, one from
		// 0.05 gives 1, and anything lower gives 0 and rearms start. Block peaks 0.01, 0.8, 0.9,
		// 0.3, 0.01 give 0,1,2,1,0.
		for (int i = 0; i < waveData.Length; i += samples) {
			float max = 0.0f;
			int j;
			for (j = 0; j < samples; j++) {
				if (i+j >= waveData.Length)
					break;

				if (max < waveData[i+j])
					max = waveData[i+j];
			}
			string waveData2 = String.Empty;
			if (Mathf.Abs(max) >= 0.7f) {
				if (start) {
					waveData2 = "1,";
					start = false;
				} else {
					waveData2 = "2,";
				}
			} else if (Mathf.Abs(max) >= 0.05f) {
				waveData2 = "1,";
			} else {
				waveData2 = "0,";
				start = true;
			}
			waveForm += waveData2;
		}
		// A closing 0 is appended after the last block, so the string always ends on a quiet
		// entry.
		waveForm += "0,";
		Debug.Log("count = " + count);
		Debug.Log(waveForm);
	}

	/// <summary>
	/// Registered with SceneManager.sceneLoaded in Start, so each scene load after that repeats the
	/// BGM choice.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
	{
		ChangeSceneBGM();
	}
	
	/// <summary>
	/// Start
	/// </summary>
	void Start()
	{
		// The object survives scene loads, so this one registration keeps firing for every later
		// scene.
		SceneManager.sceneLoaded += OnSceneLoaded;
		ConfigLoad();
	}

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
    }
	
	/// <summary>
	/// OnGUI
	/// </summary>
	void OnGUI()
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Init()
	{
		// Preloads four system SE clips under their bare file names, so PlaySysSE can play them
		// straight from the dictionary without loading.
		audioClipDic["sysse_cancel"] = Resources.Load("sysse/sysse_cancel", typeof(AudioClip)) as AudioClip;
		audioClipDic["sysse_error"] = Resources.Load("sysse/sysse_error", typeof(AudioClip)) as AudioClip;
		audioClipDic["sysse_ok"] = Resources.Load("sysse/sysse_ok", typeof(AudioClip)) as AudioClip;
		audioClipDic["sysse_select"] = Resources.Load("sysse/sysse_select", typeof(AudioClip)) as AudioClip;
		// The mixer comes from Resources and each group is the first match for its name; a missing
		// group makes the [0] index throw, so the mixer must contain Master, BGM, SE and VOICE
		// groups.
		Mixer = Resources.Load("NewAudioMixer") as AudioMixer;
		MASTER = Mixer.FindMatchingGroups("Master")[0];
		BGMGROUP = Mixer.FindMatchingGroups("BGM")[0];
		SEGROUP = Mixer.FindMatchingGroups("SE")[0];
		VOICEGROUP = Mixer.FindMatchingGroups("VOICE")[0];
		
		// This is the only entry added to the map, and its value is ETC, the same group the voice
		// coroutines fall back to for unknown names, so every voice is routed to the first group
		// matching ETC.
		VoiceGroupDic.Add("角色名", "ETC");
		// Each line of config/sysvoice_info becomes a trimmed prefix unless it is blank or its
		// first character is a semicolon; the check runs on the untrimmed line, so an indented
		// line starting with a semicolon is kept.
		TextAsset txt = Resources.Load("config/sysvoice_info") as TextAsset;
		using (StringReader reader = new StringReader(txt.text))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				if ((line.TrimStart()).Length == 0)
				{
					continue;
				}
				if ((line.Substring(0, 1)) == ";")
				{
					continue;
				}
				sysvoiceCharaFilePreFix.Add(line.Trim());
			}
		}
		sysvoiceCharaMax = sysvoiceCharaFilePreFix.Count;

		// The arrays are sized by the channel constants, so every channel argument elsewhere must
		// be 0 to 7 or the index throws.
		seArray = new AudioSource[SE_CHANNEL];
		lseArray = new AudioSource[LSE_CHANNEL];
		voiceArray = new AudioSource[VOICE_CHANNEL];
    
		// This is the AudioSource that the RequireComponent attribute guarantees; every other
		// source is a new component on the same object.
		bgm = gameObject.GetComponent<AudioSource>();
		bgm.outputAudioMixerGroup = BGMGROUP;
		
		movie = gameObject.AddComponent<AudioSource>();
		movie.outputAudioMixerGroup = BGMGROUP;

		voice = gameObject.AddComponent<AudioSource>();
		voice.outputAudioMixerGroup = VOICEGROUP;
		
		se = gameObject.AddComponent<AudioSource>();
		se.outputAudioMixerGroup = SEGROUP;
		
		lse = gameObject.AddComponent<AudioSource>();
		lse.outputAudioMixerGroup = SEGROUP;
		
		sysse = gameObject.AddComponent<AudioSource>();
		sysse.outputAudioMixerGroup = SEGROUP;
		
		sysvoice = gameObject.AddComponent<AudioSource>();
		sysvoice.outputAudioMixerGroup = VOICEGROUP;

		// The single lse source and every lseArray entry loop; the one-shot SE sources do not.
		lse.loop = true;

		for (int cnt = 0; cnt < SE_CHANNEL; cnt++)
		{
			seArray[cnt] = gameObject.AddComponent<AudioSource>();
			seArray[cnt].outputAudioMixerGroup = SEGROUP;
        }
		
		for (int cnt = 0; cnt < LSE_CHANNEL; cnt++)
		{
			lseArray[cnt] = gameObject.AddComponent<AudioSource>();
			lseArray[cnt].outputAudioMixerGroup = SEGROUP;
			lseArray[cnt].loop = true;
		}
		
		for (int cnt = 0; cnt < VOICE_CHANNEL; cnt++)
		{
			voiceArray[cnt] = gameObject.AddComponent<AudioSource>();
			voiceArray[cnt].outputAudioMixerGroup = VOICEGROUP;
		}
		
        secount = 0;
        lsecount = 0;
        syssecount = 0;
        sysvoicecount = 0;
    }

	/// <summary>
	/// コンフィグ読込
	/// </summary>
	public void ConfigLoad()
	{
	}
	
	/// <summary>
	/// シーンロード時にシーンに合わせたBGMを再生する関数開始(外部用)
	/// </summary>
	private void ChangeSceneBGM()
	{
		StartCoroutine(ChangeSceneBGMCoroutine());
	}
	
	/// <summary>
	/// シーンロード時にシーンに合わせたBGMを再生するコルーチン
	/// </summary>
	/// <returns></returns>
	private IEnumerator ChangeSceneBGMCoroutine()
	{
		// Waits one frame before reading the active scene name.
		yield return null;
		string changebgmname = playingBGMName;
		UnityEngine.SceneManagement.Scene unityScene = SceneManager.GetActiveScene();
		string Scene = unityScene.name;
		// A scene that is not listed leaves changebgmname equal to the current name, so nothing
		// changes. Error and Main set it to empty, but PlayBGM ignores an empty name, so only
		// playingBGMName is cleared and any bgm already playing continues.
		switch (Scene) {
		case "Error":
			changebgmname = string.Empty;
			break;
		case "MyPage":
		case "Story":
		case "StorySelectEnd":
		case "StorySelectRoute":
		case "StoryMission":
		case "StoryMissionAffection":
			changebgmname = "bgm008_d";
			break;
		case "Gacha":
			changebgmname = "bgm007_a";
			break;
		case "FREE":
			changebgmname = "bgm008_b";
			break;
		case "DownloadAssets":
		case "Loading":
		case "Top":
		case "Stopover":
		case "ChangeName":
		case "CharacterIntroduction":
		case "DateTransfer":
		case "Help":
		case "FAQ":
		case "ImageAlbum":
		case "LoginBonus":
		case "Menu":
		case "MyDate":
		case "ScenarioAlbum":
		case "SelectCharacter":
			changebgmname = "bgm008_d";
			break;
		case "Main":
			changebgmname = string.Empty;
			break;
		}
		
		// Only this coroutine and StopBGM set playingBGMName, so a scene sharing the previous
		// scene's track does not restart it, and tracks started through PlayBGMStart do not count
		// here. The request uses no fades: the old track is cut and the new one plays at volume 1.
		if (changebgmname != playingBGMName) {
			playingBGMName = changebgmname;
			StartCoroutine(PlayBGM(playingBGMName, false, false, true));
		}
	}
	
	/// <summary>
	/// ボイス再生時にVoiceフォルダから探してアタッチするコルーチン
	/// </summary>
	/// <param name="voicedata">フォルダ名</param>
	/// <returns></returns>
	public IEnumerator PreLoadVoice(string voicedata, string chara = "", int channel = 0) {
		// Loads a voice clip into the channel without playing it; PlayVoice(int) starts it.
		// TryGetValue leaves Mixer null for an unknown name, and the check below turns that into
		// ETC.
		string Mixer = string.Empty;
		VoiceGroupDic.TryGetValue(chara, out Mixer);
		if (Mixer == null) {
			Mixer = "ETC";
		}
		
		AudioClip cliptemp = null;
		// A file that FileManager reports is loaded through WWW; a download of zero bytes stops
		// the channel and keeps its old clip.
		if (filemanager.FileExists(voicedata)) {
			WWW www = new WWW(FileManager.URI + filemanager.FilePath(voicedata));
			yield return www;
			if (www.bytesDownloaded == 0) {
				voiceArray[channel].Stop();
				www.Dispose();
				yield break;
			} else {
				voiceArray[channel].volume = 1.0f;
				voiceArray[channel].clip = www.GetAudioClip();
				voiceArray[channel].outputAudioMixerGroup = AudioManager.Mixer.FindMatchingGroups(Mixer)[0];
				voicename = voicedata;
				www.Dispose();
				yield break;
			}
		} else {
			// Otherwise the clip comes from the asset bundle by bare file name, then from
			// Resources/voice; both calls return the clip directly.
			cliptemp = MyAssetBundleManager.GetAssetBundleVOICE(Path.GetFileNameWithoutExtension(voicedata));

			if (cliptemp == null) {
				yield return cliptemp = Resources.Load("voice/" + Path.GetFileNameWithoutExtension(voicedata), typeof(AudioClip)) as AudioClip;
			}
		}
		
		if (cliptemp == null) {
			yield break;
		}
		
		voiceArray[channel].clip = cliptemp;
		float volume = 1.0f;
		voiceArray[channel].volume = volume;
		// Yielding the volume only pauses one frame; the mixer group is set after it.
		yield return volume;

		voiceArray[channel].outputAudioMixerGroup = AudioManager.Mixer.FindMatchingGroups(Mixer)[0];
		voicename = voicedata;
		yield return null;
	}

	/// <summary>
	/// ボイス開始
	/// </summary>
	/// <param name="voicedata">フォルダ名</param>
	public void PlayVoiceStart(string voicedata, string chara = "", int channel = 0){
		StartCoroutine(PlayVoice(voicedata,chara,channel));
	}

	/// <summary>
	/// ボイス再生コルーチン
	/// </summary>
	public IEnumerator PlayVoice(int channel = 0){
		voiceArray[channel].Play();
		// Playback start can lag a frame, so callers that yield on this resume only once time has
		// moved past 0, or once the voice is stopped or paused.
		while (voiceArray[channel].isPlaying && voiceArray[channel].time == 0.0f) {
			yield return null;
		}
	}

	/// <summary>
	/// ボイス再生時にVoiceフォルダから探してアタッチするコルーチン
	/// </summary>
	/// <param name="voicedata">フォルダ名</param>
	/// <returns></returns>
	public IEnumerator PlayVoice(string voicedata, string chara = "", int channel = 0) {
		string Mixer = string.Empty;
		// A null chara is replaced because Dictionary.TryGetValue throws ArgumentNullException on
		// a null key.
		if (chara == null) {
			chara = string.Empty;
		}
		VoiceGroupDic.TryGetValue(chara, out Mixer);
		if (Mixer == null) {
			Mixer = "ETC";
		}

		UnityWebRequest request = null;
		AudioClip cliptemp = null;
		// The preview mode sets the source order. AllServer tries only the preview server.
		// ServerAndLocalAndBuildIn tries the server, the local voice file, the asset bundle, then
		// Resources/voice. LocalAndBuildIn starts at the local file, and any other mode starts at
		// the asset bundle. Each later source is tried only while cliptemp is still null.
		if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
		{
		    request = GetUnityWebRequestMultimediaAudioClip(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_VOICE + voicedata);
		    yield return request.Send();
		    if (!request.isHttpError && !request.isNetworkError)
		    {
		        cliptemp = DownloadHandlerAudioClip.GetContent(request);
		    }
		} else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
		{
		    request = GetUnityWebRequestMultimediaAudioClip(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_VOICE + voicedata);
            yield return request.Send();
		    if (!request.isHttpError && !request.isNetworkError)
		    {
		        cliptemp = DownloadHandlerAudioClip.GetContent(request);
		    }
		    if (cliptemp == null)
		    {
		        // A local file request is accepted unless it reports a network error; its HTTP
		        // status is not checked.
		        request = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.VoiceFilePath(voicedata));
		        yield return request.Send();
		        if (!request.isNetworkError)
		        {
		            cliptemp = DownloadHandlerAudioClip.GetContent(request);
		        }
		    }

		    if (cliptemp == null)
		    {
		        // The bundle loader runs as a nested coroutine, and the clip is read from
		        // ie.Current, the last value it yielded; any other value becomes null through the
		        // as cast.
		        IEnumerator ie = MyAssetBundleManager.GetAssetBundleVOICEAsync(Path.GetFileNameWithoutExtension(voicedata));
		        yield return StartCoroutine(ie);
		        cliptemp = ie.Current as AudioClip;
		    }
		    if (cliptemp == null) {
		        // Resources is asked by bare file name under voice/, so a folder or extension in
		        // voicedata is dropped: a/b/v_01.wav becomes voice/v_01.
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("voice/" + Path.GetFileNameWithoutExtension(voicedata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		} else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
		{
            request = GetUnityWebRequestMultimediaAudioClip(FileManager.URI+filemanager.VoiceFilePath(voicedata));
            yield return request.Send();
		    if (!request.isNetworkError)
		    {
		        cliptemp = DownloadHandlerAudioClip.GetContent(request);
		    }
		    if (cliptemp == null)
		    {
		        IEnumerator ie = MyAssetBundleManager.GetAssetBundleVOICEAsync(Path.GetFileNameWithoutExtension(voicedata));
		        yield return StartCoroutine(ie);
		        cliptemp = ie.Current as AudioClip;
		    }
		    if (cliptemp == null)
		    {
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("voice/" + Path.GetFileNameWithoutExtension(voicedata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		}
		else {
		    IEnumerator ie = MyAssetBundleManager.GetAssetBundleVOICEAsync(Path.GetFileNameWithoutExtension(voicedata));
		    yield return StartCoroutine(ie);
		    cliptemp = ie.Current as AudioClip;
		    if (cliptemp == null) {
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("voice/" + Path.GetFileNameWithoutExtension(voicedata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		}
		// When every source fails the channel is stopped, so a failed request also silences
		// whatever voice was on it.
		if (cliptemp == null)
		{
			voiceArray[channel].Stop();
			yield break;
		}
		
		voiceArray[channel].clip = cliptemp;
		float volume = 1.0f;
		voiceArray[channel].volume = volume;
		yield return volume;

		// The mixer group is set before Play so the voice starts on its own group.
		voiceArray[channel].outputAudioMixerGroup = AudioManager.Mixer.FindMatchingGroups(Mixer)[0];
		voiceArray[channel].Play();
		
		voicename = voicedata;

        // Returns only once audio has actually started, or has been stopped or paused, so callers
        // waiting on this coroutine can sync to the voice.
        while (voiceArray[channel].isPlaying && voiceArray[channel].time == 0.0f)
        {
            yield return null;
        }
	}

	/// <summary>
	/// ボイスの現在の再生時間を返す
	/// </summary>
	/// <returns>The voice time.</returns>
	public float GetVoiceTime(int channel=0){
		return voiceArray[channel].time;
	}

	/// <summary>
	/// ボイスの再生中かどうかを返す
	/// </summary>
	/// <returns>The voice is play.</returns>
	public bool GetVoiceisPlay(int channel=0){
		return voiceArray[channel].isPlaying;
	}

	/// <summary>
	/// ボイス停止
	/// </summary>
	public void StopVoice(int channel=0)
	{
		voiceArray[channel].Stop();
	}

	/// <summary>
	/// ボイス一時停止
	/// </summary>
	public void PauseVoice(int channel=0)
	{
		voiceArray[channel].Pause();
	}
	
	/// <summary>
	/// ボイス停止解除
	/// </summary>
	public void UnPauseVoice(int channel=0)
	{
		voiceArray[channel].UnPause();
	}

	/// <summary>
	/// Plays a given clip on the movie source; the Stop, Pause and UnPause methods below act on
	/// that same source and leave bgm alone.
	/// </summary>
	public void PlayMovieBGM(AudioClip clip) {
		movie.clip = clip;
		movie.Play();
		// ここでビデオのオーディオファイルを指定してあげれば
		// ビデオシーンの再生に合わせてオーディオファイルを再生してくれる
	}

	public void StopMovieBGM() {
		movie.Stop();
	}

	public void PauseMovieBGM() {
		movie.Pause();
	}

	public void UnPauseMovieBGM() {
		movie.UnPause();
	}

	/// <summary>
	/// BGM再生開始
	/// </summary>
	/// <param name="sounddata">ファイル名(自動的に拡張子が付与されるので拡張子なしで書く)</param>
	public void PlayBGMStart(string sounddata, bool fade = false, bool stopfade = true, bool _loop = true){
		// Fire-and-forget launcher: callers that must wait for the load to finish should yield on
		// PlayBGM itself.
		StartCoroutine(PlayBGM(sounddata, fade, stopfade, _loop));
	}

	/// <summary>
	/// bgm再生
	/// </summary>
	/// <param name="sounddata">フォルダ名</param>
	public IEnumerator PlayBGM(string sounddata,bool fade = false,bool stopfade = true, bool _loop=true){
		// A null or empty name does nothing at all, leaving the current track, loop setting and
		// bgmstop untouched.
		if(sounddata != null && sounddata != string.Empty){
			bgm.loop = _loop;
			// Clearing bgmstop makes a StopBGM fade that is still running leave its loop and skip
			// its final stop, so a new request cancels a pending stop.
			bgmstop = false;
			UnityWebRequest request = null;
			AudioClip cliptemp = null;
			// Uses the same source order as PlayVoice(string), with the BGM preview folder,
			// BGMFilePath and Resources/bgm.
			if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
			{
				request = GetUnityWebRequestMultimediaAudioClip(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BGM + sounddata);
			    yield return request.Send();
			    if (!request.isHttpError && !request.isNetworkError)
			    {
			        cliptemp = DownloadHandlerAudioClip.GetContent(request);
			    }
			} else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
			{
				request = GetUnityWebRequestMultimediaAudioClip(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_BGM + sounddata);
			    yield return request.Send();
			    if (!request.isHttpError && !request.isNetworkError)
			    {
			        cliptemp = DownloadHandlerAudioClip.GetContent(request);
			    }
			    if (cliptemp == null)
			    {
			        request = null;
			        request = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.BGMFilePath(sounddata));
			        yield return request.Send();
			        if (!request.isNetworkError)
			        {
			            cliptemp = DownloadHandlerAudioClip.GetContent(request);
			        }
			    }
			    if (cliptemp == null) {
			        IEnumerator ie = MyAssetBundleManager.GetAssetBundleBGMAsync(Path.GetFileNameWithoutExtension(sounddata));
			        yield return StartCoroutine(ie);
			        cliptemp = ie.Current as AudioClip;
			    }
			    if (cliptemp == null) {
			        ResourceRequest req = Resources.LoadAsync<AudioClip>("bgm/" + Path.GetFileNameWithoutExtension(sounddata));
			        while (!req.isDone)
			        {
			            yield return 0;
			        }
			        cliptemp = req.asset as AudioClip;
			    }
			} else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
			{
				request = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.BGMFilePath(sounddata));
				yield return request.Send();
			    if (!request.isNetworkError)
			    {
			        cliptemp = DownloadHandlerAudioClip.GetContent(request);
			    }
			    if (cliptemp == null) {
			        IEnumerator ie = MyAssetBundleManager.GetAssetBundleBGMAsync(Path.GetFileNameWithoutExtension(sounddata));
			        yield return StartCoroutine(ie);
			        cliptemp = ie.Current as AudioClip;
			    }
			    if (cliptemp == null) {
			        ResourceRequest req = Resources.LoadAsync<AudioClip>("bgm/" + Path.GetFileNameWithoutExtension(sounddata));
			        while (!req.isDone)
			        {
			            yield return 0;
			        }
			        cliptemp = req.asset as AudioClip;
			    }
			}
			else {
				IEnumerator ie = MyAssetBundleManager.GetAssetBundleBGMAsync(Path.GetFileNameWithoutExtension(sounddata));
				yield return StartCoroutine(ie);
				cliptemp = ie.Current as AudioClip;
			    if (cliptemp == null) {
			        ResourceRequest req = Resources.LoadAsync<AudioClip>("bgm/" + Path.GetFileNameWithoutExtension(sounddata));
			        while (!req.isDone)
			        {
			            yield return 0;
			        }
			        cliptemp = req.asset as AudioClip;
			    }
			}
			
			// A failed load returns before touching bgm, so the current track keeps playing.
			if (cliptemp == null) {
				yield break;
			}

			// The playing clip was renamed to its request string below, so a loaded clip with that
			// same name leaves the track running. This early return also skips the read mark and
			// the volume reset.
			if (bgm.clip != null && cliptemp != null && cliptemp.name == bgm.clip.name) {
				yield break;
			}

			// At targetFrameRate 60 the divisor is 1000 / 16.7, about 59.9, and the counter grows
			// by deltaTime times 60, about 1 per frame at 60 fps, so volume falls from 1 to 0 in
			// about 60 frames. The step is fixed rather than scaled to the start level, so a track
			// starting at 0.5 fades out in about 30 frames.
			if (bgm.isPlaying && stopfade) {
				float bgmstopbefore = bgm.volume;
				float bgmstopfadetime = 0;
				float bgmstopplusRate = 1000 / (16.7f * (60 / (float)Application.targetFrameRate)); 

				while (bgm.volume != 0 && !float.IsNaN(bgm.volume)) {
					bgm.volume = bgmstopbefore - 1 * (bgmstopfadetime / bgmstopplusRate);
					if(bgm.volume<0){
						bgm.volume = 0;
					}
					bgmstopfadetime += Time.deltaTime * 60;
					yield return null;
				}
			}
			// The clip is stopped before it is swapped, then renamed to sounddata, which is the
			// name the duplicate check above compares against next time.
			bgm.Stop();
			bgm.clip = cliptemp;
			bgm.clip.name = sounddata;
			
			bgm.Play();

			// Fade-in uses the same rate and rises from 0 to 1 in about 60 frames at 60 fps;
			// without fade the volume is set to 1 within this same frame.
			if (fade) {
				bgm.volume = 0;
				float bgmfadetime = 0f;
				float bgmplusRate = 1000 / (16.7f * (60 / (float)Application.targetFrameRate));
				while (bgm.volume != 1 && !float.IsNaN(bgm.volume)) {
					bgm.volume = 1 * (bgmfadetime / bgmplusRate);
					if(bgm.volume > 1){
						bgm.volume = 1;
					}
					bgmfadetime += Time.deltaTime * 60;
					yield return null;
				}
			}
			// Marks the track as heard in ADVManager's table, keyed by the upper-cased bare file
			// name: bgm/Bgm008_d.ogg becomes BGM008_D.
			ADVManager.AlreadyRead_BGM[Path.GetFileNameWithoutExtension(sounddata).ToUpper()] = 1;
			bgm.volume = 1f;
        }
	}

	/// <summary>
	/// BGM停止外部用
	/// </summary>
	/// <param name="time">フェード時間</param>
	public IEnumerator StopBGM(int time = 1000)
	{
		// Setting bgmstop first gives a later PlayBGM a way to abort this fade; if it is cleared
		// mid-fade, the loop ends and the final stop below is skipped.
		bgmstop = true;
		if(bgm.isPlaying){
			// A time of 0 or less stops bgm at once and drops its clip.
			if (time <= 0) {
				bgm.volume = 0;
				bgm.Stop();
				bgm.clip = null;
				yield break;
			} else {
				float bgmstopbefore = bgm.volume;
				float bgmstopfadetime = 0;
				// time scales the divisor: at targetFrameRate 60, time 1000 gives about 59.9
				// frames and time 500 about 30. Unlike PlayBGM's fade, each step is scaled to the
				// starting volume, so any start level reaches 0 in the same number of frames.
				float bgmstopplusRate = time / (16.7f * (60 / (float)Application.targetFrameRate));
				while (bgm.volume != 0 && !float.IsNaN(bgm.volume) && bgmstop)
				{
					// While ADVManager.skip is set, the fade is cut short and bgm stops at once;
					// this path leaves playingBGMName as it was.
					if (ADVManager.skip) {
						bgm.volume = 0;
						bgm.Stop();
						bgm.clip = null;
						yield break;
					}
					bgm.volume = bgmstopbefore - bgmstopbefore * (bgmstopfadetime / bgmstopplusRate);
					if(bgm.volume<0){
						bgm.volume = 0;
					}
					bgmstopfadetime += Time.deltaTime * 60;
					Debug.Log(bgmstopfadetime);
					yield return null;
				}
			}
			// Only a stop that ran to the end clears playingBGMName, so the next scene BGM pick
			// treats music as stopped and starts its track even when the name matches.
			if (bgmstop) {
				bgm.volume = 0;
				bgm.Stop();
				bgm.clip = null;
				playingBGMName = string.Empty;
			}
		} else {
			yield return null;
		}
	}
	
	/// <summary>
	/// Fills the buffer from audioData.data at position modulo sampleRate, advancing position by
	/// one per slot, so reads cycle over the first sampleRate samples: with sampleRate 44100,
	/// position 44100 reads index 0 again.
	/// </summary>
	public void OnAudioRead(float[] data)
	{
		Debug.Log("OnAudioRead");
		Debug.Log(data.Length);

		int i = 0;
		Debug.Log("sampleRate = " + sampleRate);
		Debug.Log(position % sampleRate);
		while (i < data.Length)
		{
			if (position == 0) {
				data[i] = audioData.data[position % sampleRate];
			} else {
				data[i] = audioData.data[position % sampleRate];
			}
			position++;
			i++;
		}
	}
	
	/// <summary>
	/// Sets the index that OnAudioRead reads from on its next call.
	/// </summary>
	public void OnAudioSetPosition(int newPosition)
	{
		Debug.Log("OnAudioSetPosition");
		position = newPosition;
	}

	/// <summary>
	/// BGM一次停止
	/// </summary>
	public IEnumerator PauseBGM(bool pause = true)
	{
		// A false argument calls Play on bgm rather than UnPause; UnPauseBGM is the method that
		// resumes through UnPause.
		if (pause)
		{
			bgm.Pause();
		}
		else
		{
			bgm.Play();
		}
		yield return null;
	}

	/// <summary>
	/// BGM停止解除
	/// </summary>
	public IEnumerator UnPauseBGM()
	{
		bgm.UnPause();
		yield return null;
	}

	/// <summary>
	/// BGMがまだ停止してないかを返す
	/// </summary>
	/// <returns></returns>
	public bool GetBGMisPlaying()
	{
		return bgm.isPlaying;
	}
	
	/// <summary>
	/// BGMが再生開始してからの時間を返す
	/// </summary>
	/// <returns></returns>
	public float GetBGMTime()
	{
		return bgm.time;
	}

	/// <summary>
	/// BGMをループさせるかどうか
	/// </summary>
	/// <param name="loop"></param>
	public void SetBGMLooping(bool loop)
	{
		bgm.loop = loop;
	}
    
	/// <summary>
	/// SE再生開始
	/// </summary>
	/// <param name="sounddata">フォルダ名</param>
	public void PlaySEStart(string sounddata, int channel = 0){
		StartCoroutine(PlaySE(sounddata, channel));
	}

	/// <summary>
	/// SE再生コルーチン(ファイル名を指定)
	/// </summary>
	/// <param name="sounddata">ファイル名</param>
	/// <returns></returns>
	public IEnumerator PlaySE(string sounddata, int channel=0){
		// Uses the same source order as PlayVoice(string), with the SE preview folder, SeFilePath
		// and Resources/se; the clip replaces whatever seArray[channel] was playing.
		UnityWebRequest request = null;
		AudioClip cliptemp = null;
		if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
		{
		    request = GetUnityWebRequestMultimediaAudioClip(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_SE + sounddata);
		    yield return request.Send();
		    if (!request.isHttpError && !request.isNetworkError)
		    {
		        cliptemp = DownloadHandlerAudioClip.GetContent(request);
		    }
		} else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
		{
		    request = GetUnityWebRequestMultimediaAudioClip(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_SE + sounddata);
            yield return request.Send();
		    if (!request.isHttpError && !request.isNetworkError)
		    {
		        cliptemp = DownloadHandlerAudioClip.GetContent(request);
		    }
		    if (cliptemp == null)
		    {
		        request = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.SeFilePath(sounddata));
		        yield return request.Send();
		        if (!request.isNetworkError)
		        {
		            cliptemp = DownloadHandlerAudioClip.GetContent(request);
		        }
		    }
		    if (cliptemp == null) {
		        IEnumerator ie = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
		        yield return StartCoroutine(ie);
		        cliptemp = ie.Current as AudioClip;
		    }
		    if (cliptemp == null) {
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		} else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
		{
            request = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.SeFilePath(sounddata));
			yield return request.Send();
			if (!request.isNetworkError)
			{
				cliptemp = DownloadHandlerAudioClip.GetContent(request);
			}
		    if (cliptemp == null) {
		        IEnumerator ie = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
		        yield return StartCoroutine(ie);
		        cliptemp = ie.Current as AudioClip;
		    }
		    if (cliptemp == null) {
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		} else {
			IEnumerator ie = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
			yield return StartCoroutine(ie);
			cliptemp = ie.Current as AudioClip;
		    if (cliptemp == null) {
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		}

		// If no source gave a clip, the channel is left as it was.
		if (cliptemp == null) {
			yield break;
		}
		
		seArray[channel].clip = cliptemp;
		float volume = 1.0f;
		seArray[channel].volume = volume;
		yield return volume;

		seArray[channel].Play();
	}
	
	/// <summary>
	/// ループSE再生開始
	/// </summary>
	/// <param name="sounddata">フォルダ名</param>
	public void PlayLSEStart(string sounddata, int channel = 0){
		StartCoroutine(PlayLSE(sounddata, channel));
	}
	
	/// <summary>
	/// ループSE再生コルーチン
	/// </summary>
	/// <param name="sounddata">フォルダ名</param>
	/// <returns></returns>
	public IEnumerator PlayLSE(string sounddata, int channel=0){
		// Loads from the same SE locations as PlaySE, but plays on lseArray, whose sources loop
		// until StopLSE or StopSEAll.
		UnityWebRequest request = null;
		AudioClip cliptemp = null;
		if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.AllServer)
		{
            request = GetUnityWebRequestMultimediaAudioClip(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_SE + sounddata);
            yield return request.Send();
            if (!request.isHttpError && !request.isNetworkError)
            {
                cliptemp = DownloadHandlerAudioClip.GetContent(request);
            }
		} else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.ServerAndLocalAndBuildIn)
		{
            request = GetUnityWebRequestMultimediaAudioClip(WebPreViewScript.preViewFileURL + WebPreViewScript.preViewFileDir_SE + sounddata);
            yield return request.Send();
            if (!request.isHttpError && !request.isNetworkError)
            {
                cliptemp = DownloadHandlerAudioClip.GetContent(request);
            }
		    if (cliptemp == null)
		    {
		        request = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.SeFilePath(sounddata));
		        yield return request.Send();
		        if (!request.isNetworkError)
		        {
		            cliptemp = DownloadHandlerAudioClip.GetContent(request);
		        }
		    }
		    if (cliptemp == null)
		    {
		        IEnumerator ie = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
		        yield return StartCoroutine(ie);
		        cliptemp = ie.Current as AudioClip;
		    }
		    if (cliptemp == null)
		    {
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		} else if (WebPreViewScript.preViewMode == WebPreViewScript.PreViewMode.LocalAndBuildIn)
		{
            request = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.SeFilePath(sounddata));
		    yield return request.Send();
		    if (!request.isNetworkError)
		    {
		        cliptemp = DownloadHandlerAudioClip.GetContent(request);
		    }
		    if (cliptemp == null)
		    {
		        IEnumerator ie = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
		        yield return StartCoroutine(ie);
		        cliptemp = ie.Current as AudioClip;
		    }
		    if (cliptemp == null)
		    {
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		} else {
			IEnumerator ie = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
			yield return StartCoroutine(ie);
			cliptemp = ie.Current as AudioClip;
		    if (cliptemp == null)
		    {
		        ResourceRequest req = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
		        while (!req.isDone)
		        {
		            yield return 0;
		        }
		        cliptemp = req.asset as AudioClip;
		    }
		}

		if (cliptemp == null) {
			yield break;
		}
		
		lseArray[channel].clip = cliptemp;
		float volume = 1.0f;
		lseArray[channel].volume = volume;
		yield return volume;
		
		lseArray[channel].Play();
	}
	
	/// <summary>
	/// SE再生コルーチン(Clip指定)
	/// </summary>
	/// <param name="clip">AudioClip</param>
	/// <returns></returns>
	public IEnumerator PlaySE(AudioClip clip){
		// audioClip starts with eight null slots, which is what allows this indexed store, since a
		// List indexer never grows the list; secount cycles 0 to 7 and wraps after 7. A
		// one-argument call PlaySE(clip) binds to this overload, because C# prefers the candidate
		// needing no default arguments, and PlayOneShot on se lets these clips overlap.
		audioClip[secount] = clip;
		yield return clip;

		float volume = 1.0f;
		se.volume = volume;
		se.PlayOneShot(audioClip[secount]);
		
		secount++;
		if(secount >= audioClip.Count){
			secount = 0;
		}
	}
	
	/// <summary>
	/// SE再生コルーチン(Clip指定)
	/// </summary>
	/// <param name="clip">AudioClip</param>
	/// <returns></returns>
	public IEnumerator PlaySE(AudioClip clip, int channel=0){
		// The clip is stored on the channel before the null check, so a null clip still clears
		// that channel's clip and then ends without playing.
		seArray[channel].clip = clip;
		if (seArray[channel].clip == null) {
			yield break;
		}
		float volume = 1.0f;
		seArray[channel].volume = volume;
		yield return volume;
		
		seArray[channel].Play();
		yield return null;
    }
	
	/// <summary>
	/// ループSE再生コルーチン(Clip指定)
	/// </summary>
	/// <param name="clip">AudioClip</param>
	/// <returns></returns>
	public IEnumerator PlayLSE(AudioClip clip, int channel=0){
		lseArray[channel].clip = clip;
		if (lseArray[channel].clip == null) {
			yield break;
		}
		float volume = 1.0f;
		lseArray[channel].volume = volume;
		yield return volume;

		lseArray[channel].Play();
		yield return null;
	}
	
	/// <summary>
	/// SE停止コルーチン
	/// </summary>
	/// <param name="time">フェードアウト時間</param>
	/// <returns></returns>
	public IEnumerator StopSE(int channel = 0, int time = 0){
		// The fade runs in its own coroutine and this one returns after one frame, so yielding on
		// StopSE does not wait for the fade to finish.
		StartCoroutine(StopSE(seArray[channel], time));
		yield return null;
    }
	
	/// <summary>
	/// ループSE停止コルーチン
	/// </summary>
	/// <param name="time">フェードアウト時間</param>
	/// <returns></returns>
	public IEnumerator StopLSE(int channel = 0, int time = 0){
		StartCoroutine(StopSE(lseArray[channel], time));
		yield return null;
    }
	
	/// <summary>
	/// 全チャンネルのSE停止コルーチン
	/// </summary>
	/// <returns>The se all.</returns>
	/// <param name="time">Time.</param>
	public IEnumerator StopSEAll(int time = 0)
	{
		// seArray.Length also indexes lseArray, which holds because both channel constants are 8;
		// the single se and lse sources are faded too, but sysse is not.
		for (int i = 0; i < seArray.Length; i++)
		{
			StartCoroutine(StopSE(seArray[i], time));
			StartCoroutine(StopSE(lseArray[i], time));
		}
		StartCoroutine(StopSE(lse, time));
		StartCoroutine(StopSE(se, time));
		yield return null;
	}
	
	/// <summary>
	/// SE停止コルーチン
	/// </summary>
	/// <param name="time">フェードアウト時間</param>
	/// <returns></returns>
	private IEnumerator StopSE(AudioSource source, int time = 0){
		// Each frame removes SourceBefore / time × 60 × (60 / targetFrameRate) × (deltaTime × 60).
		// At targetFrameRate 60 and 60 fps that is SourceBefore × 60 / time, so the fade lasts
		// time / 60 frames: time 600 takes 10. With time 0 the step is infinite and the volume
		// clamps to 0 after the first frame; a source already at 0 stops at once.
		float SourceBefore = source.volume;
		while(source.volume != 0 && !float.IsNaN(source.volume)){
			source.volume -= SourceBefore / time * (60 * (60f / Application.targetFrameRate)) * (Time.deltaTime * 60);
			if(source.volume < 0){
				source.volume = 0;
			}
			yield return null;
		}
		source.Stop();
    }
	
	/// <summary>
	/// SE一次停止
	/// </summary>
	public void PauseSE(int channel=0){
		seArray[channel].Pause();
	}

	/// <summary>
	/// ループSE一次停止
	/// </summary>
	public void PauseLSE(int channel=0){
		lseArray[channel].Pause();
	}
	
	/// <summary>
	/// 全SE一次停止
	/// </summary>
	public void PauseSEAll(){
		// Pauses only the pooled sources; bgm, se, lse, sysse and sysvoice keep playing.
		for(int i=0;i<seArray.Length;i++){
			seArray[i].Pause();
			lseArray[i].Pause();
		}
	}
	
	/// <summary>
	/// SE再生解除
	/// </summary>
	public void UnPauseSE(int channel=0){
		seArray[channel].UnPause();
	}

	/// <summary>
	/// ループSE再生解除
	/// </summary>
	public void UnPauseLSE(int channel=0){
		lseArray[channel].UnPause();
	}

	/// <summary>
	/// 全SE再生解除
	/// </summary>
	public void UnPauseSEAll(){
		for (int i = 0; i < seArray.Length; i++) {
			seArray[i].UnPause();
			lseArray[i].UnPause();
		}
	}
	
	/// <summary>
	/// 再生中のSEを取得
	/// </summary>
	/// <returns></returns>
	public AudioSource[] GetPlaySE()
	{
		// Returns the live array, not a copy, so callers act on the pooled sources themselves.
		return seArray;
	}
	
	/// <summary>
	/// 再生中のLSEを取得
	/// </summary>
	/// <returns></returns>
	public AudioSource[] GetPlayLSE()
	{
		return lseArray;
	}

	/// <summary>
	/// システムSE再生開始
	/// </summary>
	/// <param name="sounddata">フォルダ名</param>
	public void PlaySysSEStart(string sounddata){
		StartCoroutine(PlaySysSE(sounddata));
	}
	
	/// <summary>
	/// システムSE再生コルーチン
	/// </summary>
	/// <param name="sounddata">フォルダ名</param>
	/// <returns></returns>
	public IEnumerator PlaySysSE(string sounddata){
		AudioClip cliptemp = null;
		// The key is the bare file name, so sysse_ok and sysse/sysse_ok.wav both hit the clip
		// preloaded in Init. A miss falls back to a FileManager file, then the asset bundle, then
		// Resources/sysse plus the name as given.
		audioClipDic.TryGetValue(Path.GetFileNameWithoutExtension(sounddata), out cliptemp);
		if (cliptemp != null) {
			// sysaudioClip is a ring of eight preset slots; syssecount wraps to 0 after 7, and
			// PlayOneShot lets clips overlap on the single sysse source.
			sysaudioClip[syssecount] = cliptemp;
			sysse.volume = 1.0f;
			sysse.PlayOneShot(sysaudioClip[syssecount]);
			
			syssecount++;
			if(syssecount >= sysaudioClip.Count){
				syssecount = 0;
			}
			yield return null;
		} else {
		    if (filemanager.FileExists(sounddata))
		    {
		        WWW www = new WWW(FileManager.URI+filemanager.FilePath(sounddata));
		        yield return www;

		        sysaudioClip[syssecount] = www.GetAudioClip();
		        sysse.volume = 1.0f;
		        sysse.PlayOneShot(sysaudioClip[syssecount]);

		        syssecount++;
		        if(syssecount >= sysaudioClip.Count){
		            syssecount = 0;
		        }
		        www.Dispose();
		        yield return null;
		    }
		    else
		    {
		        IEnumerator ie = MyAssetBundleManager.GetAssetBundleSysSEAsync(Path.GetFileNameWithoutExtension(sounddata));
		        yield return StartCoroutine(ie);
                cliptemp = ie.Current as AudioClip;
		        if (cliptemp == null) {
		            ResourceRequest req = Resources.LoadAsync<AudioClip>("sysse/" + sounddata);
		            while (!req.isDone)
		            {
		                yield return 0;
		            }
		            cliptemp = req.asset as AudioClip;
		        }
		        // If every source fails, nothing plays and syssecount stays where it was.
		        if (cliptemp != null)
		        {
		            sysaudioClip[syssecount] = cliptemp;
		            sysse.volume = 1.0f;
		            sysse.PlayOneShot(sysaudioClip[syssecount]);

		            syssecount++;
		            if(syssecount >= sysaudioClip.Count){
		                syssecount = 0;
		            }
		            yield return null;
		        }
		    }
		}
    }

	/// <summary>
	/// システムSE再生コルーチン(Clip指定)
	/// </summary>
	/// <param name="clip">ファイル名</param>
	/// <returns></returns>
	public IEnumerator PlaySysSE(AudioClip clip){
		// Advances the same ring of eight slots as the string overload.
		sysaudioClip[syssecount] = clip;
		float volume = 1.0f;
		sysse.volume = volume;
		yield return volume;
		
		sysse.PlayOneShot(sysaudioClip[syssecount]);
		
		syssecount++;
		if(syssecount >= sysaudioClip.Count){
			syssecount = 0;
		}
	}

	/// <summary>
	/// システムボイス再生開始
	/// </summary>
	/// <param name="sounddata">フォルダ名</param>
	public void PlaySysVoiceStart(string sounddata){
		StartCoroutine(PlaySysVoice(sounddata));
	}

	/// <summary>
	/// システムボイス再生コルーチン
	/// </summary>
	/// <param name="sounddata">ファイル名</param>
	/// <returns></returns>
	public IEnumerator PlaySysVoice(string sounddata){
		// With three prefixes, sysvoiceCharaNo 1 turns ok into prefix[1]_ok, and sysvoiceCharaNo 3
		// picks an index from 0 to 2 at random, since Random.Range with ints excludes its upper
		// bound. With no prefixes the name is used unchanged.
		if (sysvoiceCharaFilePreFix.Count > 0) {
			int num = 0;
			if (sysvoiceCharaNo == sysvoiceCharaFilePreFix.Count) {
				num = UnityEngine.Random.Range(0, sysvoiceCharaFilePreFix.Count);
			} else {
				num = sysvoiceCharaNo;
			}
			sounddata = sysvoiceCharaFilePreFix[num] + "_" + sounddata;
		}

		// A FileManager file is loaded through WWW; otherwise Resources is asked for the name as
		// is, with no folder prefix.
		if (filemanager.FileExists(sounddata)) {
			WWW www = new WWW(FileManager.URI + filemanager.FilePath(sounddata));
			yield return www;

			sysvoiceaudioClip[sysvoicecount] = www.GetAudioClip();
			sysvoice.volume = 1.0f;
			sysvoice.Stop();
			sysvoice.PlayOneShot(sysvoiceaudioClip[sysvoicecount]);
			if (sysvoicecount >= sysvoiceaudioClip.Count)
			{
				sysvoicecount = 0;
			}
		    www.Dispose();
		} else {
		    ResourceRequest req = Resources.LoadAsync<AudioClip>(sounddata);
		    while (!req.isDone)
		    {
		        yield return 0;
		    }

		    sysvoiceaudioClip[sysvoicecount] = req.asset as AudioClip;
		    sysvoice.volume = 1.0f;
		    sysvoice.Stop();
		    sysvoice.PlayOneShot(sysvoiceaudioClip[sysvoicecount]);
		    if (sysvoicecount >= sysvoiceaudioClip.Count)
		    {
		        sysvoicecount = 0;
		    }
		}
		yield return null;
	}

	public bool GetSysVoiceisPlaying() {
		return sysvoice.isPlaying;
	}

    /// <summary>
    /// WebRequestAudioFormat in UnityWebRequestMultimedia.GetAudioClip(
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public UnityWebRequest GetUnityWebRequestMultimediaAudioClip(string url)
    {
        // A URL without an extension gets .wav appended, so .../voice/v_01 becomes
        // .../voice/v_01.wav while v_01.ogg is kept; every request passes AudioType.UNKNOWN.
        string extension = Path.GetExtension(url);
        if (extension != null && extension != string.Empty)
            return UnityWebRequestMultimedia.GetAudioClip(url, AudioType.UNKNOWN);

        return UnityWebRequestMultimedia.GetAudioClip(url + ".wav", AudioType.UNKNOWN);
    }

    /// <summary>
    /// 全部の音を止める
    /// </summary>
    public void StopAllAudio()
    {
        // Voice and looping SE stop on channel 0 only, BGM stops at once with its clip cleared,
        // and StopSEAll with time 0 stops every pooled SE after one frame.
        StopVoice();
        StartCoroutine(StopBGM(0));
        StartCoroutine(StopSEAll());
        StartCoroutine(StopLSE());
    }

    /// <summary>
    /// 全部の音を一時停止する
    /// </summary>
    public void PauseAllAudio()
    {
        // Pauses voice channel 0, bgm and the pooled SE sources; UnPauseAllAudio resumes that same
        // set.
        PauseVoice();
        StartCoroutine(PauseBGM());
        PauseSEAll();
    }

    /// <summary>
    /// 全部の音を再開する
    /// </summary>
    public void UnPauseAllAudio()
    {
        UnPauseVoice();
        StartCoroutine(UnPauseBGM());
        UnPauseSEAll();
    }
}
