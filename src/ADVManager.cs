/*
 * Runs an adventure-game scene in Unity. Awake builds the stage and time-of-day lookup tables and
 * picks the system menu prefab. Start resets the shared static play flags, registers scenario
 * asset IDs once and starts the script-reading coroutine, and OnDestroy destroys character
 * instances and releases assets. Each frame, Update syncs message window opacity from static
 * settings and, when input is allowed, InputUpDate routes keys and pad buttons to quick save,
 * quick load, select jump, window hide, backlog close and the enter, long-press, skip and auto
 * checks. The ConvertJsonScenarioText overloads turn server story data into tagged script text
 * with labels and choice tags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using LitJson;

/// <summary>
/// ADVゲームを管理するクラス
/// </summary>
public partial class ADVManager : MonoBehaviour
{
    public Camera MainCamera;
    public Camera MaskCamera;
    public RenderTexture mainRT;
    public RenderTexture mainRT_iPhoneX;
    public RenderTexture maskRT;
    public RenderTexture maskRT_iPhoneX;
    public GameObject BGLayer;
    public GameObject BacklogScrollView;
    public GameObject RenderCanvas_BlackBG;

    /// <summary>
    /// Set in Awake from the FileManager singleton; Start and OnDestroy call into it, so Awake must
    /// have run first.
    /// </summary>
    private FileManager filemanager;
    [System.NonSerialized]
    public string playerdefaultname = "default";
    private AudioManager audiomanager;
    private bool initDefaultPositionMode = true;
    private bool samePositionCharaDeleteMode = true;
    private int trustTarget;
    [SerializeField]
    private Transition transition;
    [SerializeField]
    private GameObject alphaTransition;
    [SerializeField]
    private GameObject DateCutIn;
    [SerializeField]
    private Slider backlogslider;
    [SerializeField]
    private GameObject backlogui;
    [SerializeField]
    private GameObject[] backlogpanel;
    [SerializeField]
    private GameObject messageui;
    [SerializeField]
    private CanvasGroup messageCanvasGroup;
    [SerializeField]
    private GameObject messagewait;
    [SerializeField]
    private MessageWindow messagescript;
    [SerializeField]
    private AutoSkip autoskipscript;
    [SerializeField]
    private Text charaname;
    [SerializeField]
    private Text maintext;
    [SerializeField]
    private Image bgimage;
    [SerializeField]
    private Image bgimage_prev;
    [SerializeField]
    private Image cgimage;
    [SerializeField]
    private Image cgimage_prev;
    [SerializeField]
    private Image efimage;
    [SerializeField]
    private Image efimage_prev;
    [SerializeField]
    private GameObject _canvasobj;
    [SerializeField]
    private GameObject _selectobj;
    [SerializeField]
    private GameObject[] _selectprefab;
    [SerializeField]
    private GameObject nameplate;
    [SerializeField]
    private GameObject JumpToLineInputPrefab;
    [SerializeField]
    private GameObject _UITransition;
    [SerializeField]
    private GameObject CameraLayer;
    [SerializeField]
    private GameObject _CharaLayer;
    [SerializeField]
    private GameObject _CharaLayer_PreLoad;
    [SerializeField]
    private GameObject _windowCharaLayer;
    [SerializeField]
    private GameObject _CharaRenderer;
    [SerializeField]
    private GameObject aiCatchObj;

    private List<ADVManager.CharaPrefabType> CharaPrefabTypeList = new List<ADVManager.CharaPrefabType>(); //キャラのプレハブを格納する配列

    private GameObject configprefab;
    private GameObject configobj;
    private GameObject systemmenuPrefab;
    private GameObject systemmenuobj;

    private GameObject[] CharaObjects; //キャラのインスタンスを格納する配列
    private GameObject[] CharaFaceObjects; //キャラのインスタンスを格納する配列

    /// <summary>
    /// Stage names in the order they appear in the stage list JSON, filled in Awake alongside the
    /// stage dictionary.
    /// </summary>
    private List<string> stageList = new List<string>();
    /// <summary>
    /// The six time-of-day keys in the same order as they are added to stagetimeDic in Awake.
    /// </summary>
    private List<string> stagetimeList = new List<string> ();
    private bool showname;
    private string voicedata;
    private string charanameStr; 
    private string prevBGFileName = string.Empty;
    private string prevBGFileNameWithOutStageTime = string.Empty;
    private string showcharaname;

    [System.NonSerialized]
    public static string talkobjname;
    [System.NonSerialized]
    public static bool lipSync;
    /// <summary>
    /// Static; CheckEnter sets it when advance is pressed outside skip mode, and CheckSkip treats
    /// it as a request to end skipping.
    /// </summary>
    [System.NonSerialized]
    public static bool enterkey;
    private bool enterbreak;
    private bool checkenterbreak;

    private bool longpress; //ロングタップ
    /// <summary>
    /// Static, so other scripts and coroutines read the same value; Update forces it on every frame
    /// while convert is true.
    /// </summary>
    [System.NonSerialized]
    public static bool skip;
    [System.NonSerialized]
    public static bool forceskip;
    [System.NonSerialized]
    public static bool auto;
    [System.NonSerialized]
    public static bool forceauto;
    private string skipCheckStr;
    private int autowait;
    private bool autoend;
    private bool skipend;
    [System.NonSerialized]
    public static bool skipToPoint;
    private string loadbg;
    private string loadcg;
    private IEnumerator loadbgm;
    /// <summary>
    /// Frame counter for held advance input; CheckLongPress resets it to 0 on release and reports a
    /// long press once it passes 20.
    /// </summary>
    private int presstime;
    /// <summary>
    /// Update calls InputUpDate only when this or the static select flag is true and inputDisable
    /// is false.
    /// </summary>
    private bool caninput;
    private bool inputDisable;
    private bool inputed;
    private static bool canmovie;
    private int wait;
    private bool begintrans;
    /// <summary>
    /// Maps stage name to file name, built in Awake; Dictionary.Add throws if the stage JSON lists
    /// the same stage name twice.
    /// </summary>
    private Dictionary<string, string> stage;
    /// <summary>
    /// Besides its own use, its Count bounds the OnDestroy loop over CharaObjects and
    /// CharaFaceObjects, so those arrays are indexed from 0 to Count - 1.
    /// </summary>
    private Dictionary<string, List<List<string>>> CharaDic = new Dictionary<string, List<List<string>>>();
    private string stagetime;
    /// <summary>
    /// Maps each time-of-day key to a file-name suffix; filled in Awake.
    /// </summary>
    private Dictionary<string,string> stagetimeDic;
    private List<string[]> CharaStateList = new List<string[]>();
    private Dictionary<string, string[]> CharaStateDic = new Dictionary<string, string[]>();
    private Dictionary<string, int> CharaPosXDic = new Dictionary<string, int>();
    private Dictionary<string, int> CharaPosYDic = new Dictionary<string, int>();
    private Dictionary<string, int> CharaFaceDic = new Dictionary<string, int>();
    private Dictionary<string, int> CharaCheekDic = new Dictionary<string, int>();
    private Dictionary<string, string> CharaImageDic = new Dictionary<string, string>();
    private Dictionary<string, string> CharaFaceImageDic = new Dictionary<string, string>();
    private List<GameObject>[] PreLoadCharaObjectList;
    private List<GameObject>[] PreLoadCharaFaceObjectList;
    private Dictionary<string, string[]> PreLoadCharaStateDic = new Dictionary<string, string[]>();
    private List<string> seltextList = new List<string>();
    private List<string> seltargetList = new List<string>();
    private List<int> seltrustList = new List<int>();
    private List<int> seltrustTargetList = new List<int>();
    private List<IEnumerator> coroutineList = new List<IEnumerator>();
    private Dictionary<string, string[]> Quick_CharaStateDic = new Dictionary<string, string[]>();
    private Dictionary<string, int> Quick_CharaPosXDic = new Dictionary<string, int>();
    private Dictionary<string, int> Quick_CharaPosYDic = new Dictionary<string, int>();
    private Dictionary<string, int> Quick_CharaFaceDic = new Dictionary<string, int>();
    private Dictionary<string, int> Quick_CharaCheekDic = new Dictionary<string, int>();
    private Dictionary<string, string> Quick_CharaImageDic = new Dictionary<string, string>();
    private Dictionary<string, string> Quick_CharaFaceImageDic = new Dictionary<string, string>();
    private string windowface = string.Empty;
    private string quick_windowface = string.Empty;
    private List<string> quick_layerlist= new List<string>();
    private string quick_bgsprite_name = string.Empty;
    private string quick_cgsprite_name = string.Empty;
    private string quick_bgm_name = string.Empty;
    /// <summary>
    /// Fixed at eight slots; entries start null until assigned.
    /// </summary>
    private string[] quick_se_name = new string[8];
    private string[] quick_lse_name = new string[8];
    private string target;
    private bool targetcheck;
    /// <summary>
    /// Holds the text name of an action that InputUpDate asks for while skipping; it is set
    /// together with skipend_afterfuncFlag.
    /// </summary>
    private string skipend_afterfunction = string.Empty;
    /// <summary>
    /// While true, InputUpDate skips its whole input branch, so no other action can be queued until
    /// this is cleared.
    /// </summary>
    private bool skipend_afterfuncFlag;
    [System.NonSerialized]
    public static bool select;
    private int selline;
    [SerializeField]
    private Material imageMaterial;
    [System.NonSerialized]
    public static int loadline;
    [System.NonSerialized]
    public static int _loadline;
    [System.NonSerialized]
    public static int saveloadline;
    private string scenario_bak;
    [System.NonSerialized]
    public static int quickloadline;
    [System.NonSerialized]
    public static string quickloadname;
    [System.NonSerialized]
    public static string quickloadscenario;
    private int quick_loadblock;
    private bool quickloadflag;
    private bool convert;
    public GameObject charaprefab;

    private bool isSelectExist; //選択肢シナリオがあるかどうか
    private bool isSkipNameEdit; //スキップするかどうか(キャラ名)
    private float backlogslider_prevvalue = -1f;
    private int backlog_prevno = -1;
    private GameObject backlog_prevfocusObj = null;
    public bool sceneback;
    public static AsyncOperation configasync;

    private string guit = string.Empty;
    private string _guit = string.Empty;
    private ResourceRequest resReq;
    private bool cachewait;
    private bool fpschanged = true;
    public static bool advReturn;
    public static string advReturnScenario = string.Empty;
    public static int advReturnLine = 0;

    private List<GameObject> objlistcache = new List<GameObject>();

    private GameObject _systemmenuobj;
    public Button tapButton;
    public bool longtapflag;

    private Vector2 canvasReferenceResolution;

    [TooltipAttribute("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [TooltipAttribute("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    // Are we using the navigation actions on the horizontal and vertical axis
    private bool axisX = true;
    private bool axisY = true;

    //フォント表示（デバッグ用）
    private GUIStyle style;
    private GUIStyleState stylestate;

    //PlayerPref用の辞書たち
    private static Dictionary<string, int> pt = new Dictionary<string, int>();

    //フェイスInfo
    private List<FaceInfo> faceInfoList = new List<FaceInfo>();

    /// <summary>
    /// Runs once before Start. It sets up the face and character data, caches the file and audio
    /// singletons, builds the time-of-day tables and loads the stage list.
    /// </summary>
    void Awake()
    {
        bool isCalledReload = false;
        // Static, so a value left from an earlier scene would otherwise survive; Update checks it
        // to decide whether to read input.
        select = false;

        InitFaceInfo();
        InitCharaInfo();

        filemanager = FileManager.Instance;
        audiomanager = AudioManager.Instance;

        // Resets the material tint to opaque white (alpha 1) each time the scene starts.
        imageMaterial.color = new Color(1f, 1f, 1f, 1f);

        // The static isNormalPlay flag chooses between the normal and the replay-mode system menu
        // prefab; the prefab is only loaded here, not instantiated.
        if (ADVManager.isNormalPlay)
        {
            systemmenuPrefab = Resources.Load("Prefab/SystemMenuPanel") as GameObject;
        }
        else
        {
            systemmenuPrefab = Resources.Load("Prefab/SystemMenuPanel_ReplayMode") as GameObject;
        }

        voicedata = string.Empty;
        presstime = 0;
        // The default time of day is the first key in the tables built below.
        stagetime = "昼";
        // Two keys map to "_b", so a lookup with either of them yields the same suffix.
        stagetimeDic = new Dictionary<string, string>() {
            {"昼", "_a"},
            {"夕", "_b"},
            {"傍晚", "_b"},
            {"夜", "_c"},
            {"早晨（黎明）","_d"},
            {"深夜（消灯）","_e"}
        };
        stagetimeList.Add("昼");
        stagetimeList.Add("夕");
        stagetimeList.Add("傍晚");
        stagetimeList.Add("夜");
        stagetimeList.Add("早晨（黎明）");
        stagetimeList.Add("深夜（消灯）");

        //ステージリストの上書きチェック（上書きしていれば、上書きしたファイル・指定したアセットバンドルをクラスに代入）
        StageList stagelistData = null;
        // A stage list found in the asset bundle overrides the built-in one; a null result means
        // there is no override, so the Resources copy under Json/stage is parsed instead.
        string assetBundleText = MyAssetBundleManager.GetAssetBundleTextAsset("stagelist", "stage.json");

        if(assetBundleText == null)
        {
            TextAsset stagelist = Resources.Load("Json/stage") as TextAsset;
            stagelistData = JsonMapper.ToObject<StageList>(stagelist.text);
        }
        else
        {
            stagelistData = JsonMapper.ToObject<StageList>(assetBundleText);
        }
        // For each entry, for example stageName S with fileName F, stage gets S → F and S is
        // appended to stageList, keeping both in the JSON order.
        stage = new Dictionary<string, string>();
        for (int i = 0; i < stagelistData.stagedata.Count; i++)
        {
            stage.Add(stagelistData.stagedata[i].stageName, stagelistData.stagedata[i].fileName);
            stageList.Add(stagelistData.stagedata[i].stageName);
        }

    }

    void Start()
    {
        // Caches the canvas reference resolution before any scenario step runs.
        canvasReferenceResolution = _canvasobj.GetComponent<CanvasScaler>().referenceResolution;
        // The object list is static and shared, so entries from a previous scene are cleared
        // before the new script loads anything.
        FileManager.objlist.Clear();
        filemanager.InitSpriteDic();
        cachewait = true;
        // These flags are static and outlive scene reloads, so universal, skip and auto are forced
        // off at every scene start.
        ADVManager.universal = false;
        ADVManager.skip = false;
        ADVManager.auto = false;
        audiomanager.StopAllAudio();
        // ScenarioID is filled only once per session; a second fill would make Dictionary.Add
        // throw on the first name already present. Each ID is that asset's index in the LoadAll
        // result, for example 0, 1 and 2 for three assets.
        if (ADVManager.ScenarioID.Count == 0)
        {
            TextAsset[] ScenarioObjects = Resources.LoadAll<TextAsset>("scenario/");
            for (int i = 0; i < ScenarioObjects.Length; i++)
            {
                ADVManager.ScenarioID.Add(ScenarioObjects[i].name, i);
            }
        }

        // Starts reading the scenario named by the static scenario field; it runs as a coroutine
        // over later frames, so the lines after it execute before the script has advanced.
        StartCoroutine(ReadScript(ADVManager.scenario));
        ADVManager.canmovie = true;
        // Builds a 30-point blue text style for debug display.
        style = new GUIStyle();
        style.fontSize = 30;
        stylestate = new GUIStyleState();
        stylestate.textColor = Color.blue;
        style.normal = stylestate;
        
        // One-shot flag: it is cleared before InitBackLog runs, so the backlog is set up only on
        // the first Start that sees it set.
        if(ADVManager.initbacklog)
        {
            ADVManager.initbacklog = false;
            InitBackLog();
        }
        // Allows up to 12 ms per frame for asynchronous texture and mesh uploads.
        QualitySettings.asyncUploadTimeSlice = 12;
    }

    void OnDestroy()
    {
        FileManager.objlist.Clear();
        ADVManager.FaceObjDic.Clear();
        ADVManager.BodyObjDic.Clear();
        filemanager.InitSpriteDic();
        // Destroys each body and face instance still present and nulls its slot, walking the
        // arrays by index up to CharaDic.Count.
        for (int i = 0; i < CharaDic.Count; i++)
        {
            if(CharaObjects[i] != null)
            {
                Destroy(CharaObjects[i].gameObject);
                CharaObjects[i] = null;
            }
            if(CharaFaceObjects[i] != null)
            {
                Destroy(CharaFaceObjects[i].gameObject);
                CharaFaceObjects[i] = null;
            }
        }
        CharaObjects = null;
        CharaFaceObjects = null;
        // Collecting first drops the managed references just released, so UnloadUnusedAssets can
        // free the assets they held.
        GC.Collect();
        Resources.UnloadUnusedAssets();
        Application.targetFrameRate = 30;
        // Mathf.Clamp(0, -80, 0) evaluates to 0, so the master volume is set to 0 dB when the
        // scene ends.
        AudioManager.Mixer.SetFloat("MasterVolume", Mathf.Clamp(0, -80, 0));
    }


    void Update()
    {
        // Writes only when the value differs, so the canvas group is not re-assigned every frame.
        if(messageCanvasGroup.alpha != ADVManager.messageTransparent)
        {
            messageCanvasGroup.alpha = ADVManager.messageTransparent;
        }
        // Color is a struct, so changing only the alpha means building a new Color with the old r,
        // g and b and assigning it back.
        var col = maintext.GetComponent<Text>().color;
        if(col.a != ADVManager.messageTextTransparent)
        {
            maintext.GetComponent<Text>().color = new Color(
                maintext.GetComponent<Text>().color.r,
                maintext.GetComponent<Text>().color.g,
                maintext.GetComponent<Text>().color.b,
                ADVManager.messageTextTransparent
            );
        }
        // Input is read while the script allows it or while a choice is on screen, unless input is
        // explicitly disabled.
        if (caninput || select)
        {
            if (!inputDisable)
            {
                InputUpDate();
            }
        }
        if (convert) //ファイルを書き出す設定にした際、最後までオートプレイもどき
        {
            skip = true;
        }
    }

    /// <summary>
    /// Per-frame input router. Quick save, quick load, select jump and window hide are checked in
    /// that order, and inputed lets at most one of them fire in a frame. With forceauto set, every
    /// input is ignored.
    /// </summary>
    private void InputUpDate()
    {
        if(forceauto)
        {
            return;
        }
        // When a dialog is open, the else branch below hides the tap button and choice panel and
        // blocks their raycasts instead of reading input.
        if (!FileManager.myDialog.GetShowDialog())
        {
            if (systemmenuobj == null && !skipend_afterfuncFlag)
            {
                // Cleared at the start of every frame so that only one of the actions below can
                // claim the frame.
                inputed = false;
                if (!tapButton.gameObject.activeSelf)
                {
                    tapButton.gameObject.SetActive(true);
                }
                // While the Movie scene is loaded, only the advance check runs, in the else branch
                // further down.
                if (!SceneManager.GetSceneByName("Movie").isLoaded)
                {
                    // Re-enables choice raycasts that the dialog branch turned off.
                    if (!_selectobj.GetComponent<CanvasGroup>().blocksRaycasts)
                    {
                        _selectobj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                        _selectobj.SetActive(true);
                    }
                    // True when the backlog UI is unassigned or hidden; the else branch handles an
                    // open backlog.
                    if (!backlogui || !backlogui.activeSelf)
                    {
                        if (!inputed)
                        {
                            if (Input.GetKeyDown(KeyCode.R) || Input.GetButtonDown("Left Shoulder"))  //l キー
                            {
                                inputed = true;
                                // While skipping, the action is not run: its name is stored and
                                // the flag set, which blocks this whole branch until something
                                // clears it.
                                if (skip)
                                {
                                    skipend_afterfuncFlag = true;
                                    skipend_afterfunction = "StartCoroutine(QuickSave())";
                                }
                                else
                                {
                                    // Outside skip mode, skip and auto are stopped and their end
                                    // flags raised before the action starts.
                                    skip = false;
                                    skipend = true;
                                    auto = false;
                                    autoend = true;
                                    StartCoroutine(quickSaveFade());
                                }
                            }
                        }
                        if (!inputed)
                        {
                            if (Input.GetKeyDown(KeyCode.T) || Input.GetButtonDown("Right Shoulder"))  //r キー
                            {
                                inputed = true;
                                if (skip)
                                {
                                    skipend_afterfuncFlag = true;
                                    skipend_afterfunction = "StartCoroutine(QuickLoad())";
                                }
                                else
                                {
                                    skip = false;
                                    skipend = true;
                                    auto = false;
                                    autoend = true;
                                    StartCoroutine(quickLoadFade());
                                }
                            }
                        }

                        if (!inputed)
                        {
                            // Edge detection on the horizontal axis. At 0 the trigger is re-armed;
                            // the first frame with a positive value fires once and disarms it, and
                            // further frames held right do nothing until the axis returns to 0.
                            if (Input.GetAxisRaw(m_HorizontalAxis) == 0f)
                            {
                                axisX = true;
                            }
                            else if (axisX && Input.GetAxisRaw(m_HorizontalAxis) > 0f)
                            {
                                inputed = true;
                                axisX = false;
                                if (skip)
                                {
                                    skipend_afterfuncFlag = true;
                                    skipend_afterfunction = "StartCoroutine(SelectJump())";
                                }
                                else
                                {
                                    skip = false;
                                    skipend = true;
                                    auto = false;
                                    autoend = true;
                                    StartCoroutine(selectJumpCoroutine());
                                }
                            }
                        }

                        if (!inputed)
                        {
                            if (Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("Cross")) //b キー
                            {
                                inputed = true;
                                if (skip)
                                {
                                    skipend_afterfuncFlag = true;
                                    skipend_afterfunction = "MessageWindowShowHide()";
                                }
                                else
                                {
                                    skip = false;
                                    skipend = true;
                                    auto = false;
                                    autoend = true;
                                    MessageWindowShowHide();
                                }
                            }
                        }
                            // These checks run whenever the message window is active, even in a
                            // frame where one of the actions above already fired.
                            if (MessageWindow.active)
                            {
                                CheckEnter(false);
                                CheckLongPress();
                                CheckSkip(false);
                                CheckAuto(false);
                            }

                    }
                    else
                    {
                        // With the backlog open, B or Cross closes it, stops skip and auto and
                        // plays the cancel sound.
                        if (!inputed)
                        {
                            if (Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("Cross")) //b キー
                            {
                                inputed = true;
                                skip = false;
                                skipend = true;
                                auto = false;
                                autoend = true;
                                ADVManager.talkobjname = string.Empty; //バックログキャンセル時の音声だけ再生
                                audiomanager.PlaySysSEStart("sysse_cancel");
                                BackLogChangeActive();
                                // The message window is shown again only when no choice is
                                // pending.
                                if ((!select))
                                {
                                        messagescript.MessageShow();
                                }
                            }
                        }
                        // If a choice is showing while the backlog is open, the backlog is closed
                        // at once without waiting for a key.
                        if (ADVManager.select && _selectobj.activeSelf)
                        {
                            if (backlogui && backlogui.activeSelf)
                            {
                                ADVManager.skip = false;
                                skipend = true;
                                ADVManager.auto = false;
                                autoend = true;
                                ADVManager.talkobjname = string.Empty; //バックログキャンセル時の音声だけ再生
                                BackLogChangeActive();
                            }
                        }

                    }
                }
                else
                {
                    // During a movie, only advance input is passed on.
                    CheckEnter(false);
                }
            }
            else
            {
                if(tapButton.gameObject.activeSelf)
                {
                    tapButton.gameObject.SetActive(false);
                }
                if(_selectobj.activeSelf)
                {
                    _selectobj.SetActive(false);
                }
                // Canvas raycasts follow the config state while a dialog is open: they are off
                // when _config is set and on otherwise.
                if (_config && _canvasobj.GetComponent<CanvasGroup>().blocksRaycasts)
                {
                    _canvasobj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
                if (!_config && !_canvasobj.GetComponent<CanvasGroup>().blocksRaycasts)
                {
                    _canvasobj.GetComponent<CanvasGroup>().blocksRaycasts = true;
                }
                if(_selectobj.GetComponent<CanvasGroup>().blocksRaycasts)
                {
                    _selectobj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
            }
        }
    }

    /// <summary>
    /// Builds the script text. The route body is chosen by routeChoice (1 or 2; any other value
    /// falls back to route 1). Next come a seladd tag for each non-empty choice, then [select],
    /// then a label block for each non-empty choice scenario that ends with a jump to *gouryu, and
    /// finally the *gouryu label with the after-choice text. For example, route 2 with choice items
    /// 1 and 2 yields the route 2 text, two seladd lines, [select], two labelled blocks and the
    /// merge block.
    /// </summary>
    private string ConvertJsonScenarioText(NBPTMainSystem.ScenarioStart sd)//ステージ情報は解析側で解釈する
    {
        isSelectExist = false;
        var str = string.Empty;
        str += "*honbun01|" + "\n\n";

        if (sd.routeChoice == 1)
        {
            str = sd.route1ScenarioData + "\n";
        }
        else if (sd.routeChoice == 2)
        {
            str = sd.route2ScenarioData + "\n";
        }
        else
        {
            str = sd.route1ScenarioData + "\n";
        }

        // Both null and empty count as no choice.
        if (sd.choice1Item != string.Empty && sd.choice1Item != null)
        {
            str += "\n";
            // The trustadd value carries the story points granted for picking that choice.
            str += "[seladd text=\"" + sd.choice1Item + "\" target=*select01_01 trustadd=" + sd.choice1GetStoryPoint + "]\n";
        }
        if (sd.choice2Item != string.Empty && sd.choice2Item != null)
        {
            str += "\n";
            str += "[seladd text=\"" + sd.choice2Item + "\" target=*select01_02 trustadd=" + sd.choice2GetStoryPoint + "]\n";
        }
        if (sd.choice3Item != string.Empty && sd.choice3Item != null)
        {
            str += "\n";
            str += "[seladd text=\"" + sd.choice3Item + "\" target=*select01_03 trustadd=" + sd.choice3GetStoryPoint + "]\n";
        }

        // Whether [select] is written, and isSelectExist set, depends on choice 1 alone.
        if (sd.choice1Item != string.Empty && sd.choice1Item != null)
        {
            isSelectExist = true;
            str += "[select]\n\n";

        }
        if (sd.choice1ScenarioData != string.Empty && sd.choice1ScenarioData != null)
        {
            str += "*select01_01|" + "\n\n";
            str += sd.choice1ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }
        if (sd.choice2ScenarioData != string.Empty && sd.choice2ScenarioData != null)
        {
            str += "*select01_02|" + "\n\n";
            str += sd.choice2ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }
        if (sd.choice3ScenarioData != string.Empty && sd.choice3ScenarioData != null)
        {
            str += "*select01_03|" + "\n\n";
            str += sd.choice3ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }

        str += "\n";
        str += "*gouryu|" + "\n\n";
        str += sd.afterChoiceScenarioData + "\n";

        // A fresh finish record is created on each call, holding this scenario's ID and the chosen
        // route.
        NBPTMainSystem.scenarioFinish_Post = new NBPTMainSystem.ScenarioFinish_Post();
        NBPTMainSystem.scenarioFinish_Post.scenarioID = sd.scenarioID;
        NBPTMainSystem.scenarioFinish_Post.route = sd.routeChoice;

        bool boundFlag = false;
        // If the scenario was already read, isSelectExist is cleared even though the choice tags
        // stay in the text.
        if (isSelectExist && NBPTMainSystem.CheckScenarioReaded(sd))
        {
            isSelectExist = false;
        }

        // A read prologue story turns on isSkipNameEdit; this method only ever sets it, never
        // clears it.
        if (sd.storyID.IndexOf("prologue_") != -1 && NBPTMainSystem.CheckScenarioReaded(sd))
        {
            isSkipNameEdit = true;
        }
        return str;
    }

    /// <summary>
    /// Side-story version of the same layout; its seladd tags carry no trustadd value.
    /// </summary>
    private string ConvertJsonScenarioText(NBPTMainSystem.SideStoryStart sd)
    {
        isSelectExist = false;
        var str = string.Empty;
        str += "*honbun01|" + "\n\n";

        if (sd.routeChoice == 1)
        {
            str = sd.route1ScenarioData + "\n";
        }
        else if (sd.routeChoice == 2)
        {
            str = sd.route2ScenarioData + "\n";
        }
        else
        {
            str = sd.route1ScenarioData + "\n";
        }

        if (sd.choice1Item != string.Empty && sd.choice1Item != null)
        {
            str += "\n";
            str += "[seladd text=\"" + sd.choice1Item + "\" target=*select01_01]\n";
        }
        if (sd.choice2Item != string.Empty && sd.choice2Item != null)
        {
            str += "\n";
            str += "[seladd text=\"" + sd.choice2Item + "\" target=*select01_02]\n";
        }
        if (sd.choice3Item != string.Empty && sd.choice3Item != null)
        {
            str += "\n";
            str += "[seladd text=\"" + sd.choice3Item + "\" target=*select01_03]\n";
        }

        if (sd.choice1Item != string.Empty && sd.choice1Item != null)
        {
            isSelectExist = true;
            str += "[select]\n\n";
        }
        if (sd.choice1ScenarioData != string.Empty && sd.choice1ScenarioData != null)
        {
            str += "*select01_01|" + "\n\n";
            str += sd.choice1ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }
        if (sd.choice2ScenarioData != string.Empty && sd.choice2ScenarioData != null)
        {
            str += "*select01_02|" + "\n\n";
            str += sd.choice2ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }
        if (sd.choice3ScenarioData != string.Empty && sd.choice3ScenarioData != null)
        {
            str += "*select01_03|" + "\n\n";
            str += sd.choice3ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }

        str += "\n";
        str += "*gouryu|" + "\n\n";
        str += sd.afterChoiceScenarioData + "\n";

        // Writes into the existing sideStoryFinish_Post rather than creating one, so that object
        // must already exist.
        NBPTMainSystem.sideStoryFinish_Post.sideStoryID = sd.sideStoryID;
        bool boundFlag = false;
        return str;
    }

    /// <summary>
    /// Event-scenario version with the same layout and no trustadd values; it records the event ID
    /// and route in a new end record.
    /// </summary>
    private string ConvertJsonScenarioText(NBPTMainSystem.EventScenarioStart sd)
    {
        isSelectExist = false;
        var str = string.Empty;
        str += "*honbun01|" + "\n\n";

        if (sd.routeChoice == 1)
        {
            str = sd.route1ScenarioData + "\n";
        }
        else if (sd.routeChoice == 2)
        {
            str = sd.route2ScenarioData + "\n";
        }
        else
        {
            str = sd.route1ScenarioData + "\n";
        }

        if (sd.choice1Item != string.Empty && sd.choice1Item != null)
        {
            str += "\n";
            str += "[seladd text=\"" + sd.choice1Item + "\" target=*select01_01]\n";
        }
        if (sd.choice2Item != string.Empty && sd.choice2Item != null)
        {
            str += "\n";
            str += "[seladd text=\"" + sd.choice2Item + "\" target=*select01_02]\n";
        }
        if (sd.choice3Item != string.Empty && sd.choice3Item != null)
        {
            str += "\n";
            str += "[seladd text=\"" + sd.choice3Item + "\" target=*select01_03]\n";
        }

        if (sd.choice1Item != string.Empty && sd.choice1Item != null)
        {
            isSelectExist = true;
            str += "[select]\n\n";
        }
        if (sd.choice1ScenarioData != string.Empty && sd.choice1ScenarioData != null)
        {
            str += "*select01_01|" + "\n\n";
            str += sd.choice1ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }
        if (sd.choice2ScenarioData != string.Empty && sd.choice2ScenarioData != null)
        {
            str += "*select01_02|" + "\n\n";
            str += sd.choice2ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }
        if (sd.choice3ScenarioData != string.Empty && sd.choice3ScenarioData != null)
        {
            str += "*select01_03|" + "\n\n";
            str += sd.choice3ScenarioData + "\n\n";
            str += "[next target=*gouryu]" + "\n\n";
        }

        str += "\n";
        str += "*gouryu|" + "\n\n";
        str += sd.afterChoiceScenarioData + "\n";

        NBPTMainSystem.eventScenarioEnd_Post = new NBPTMainSystem.EventScenarioEnd_Post();
        NBPTMainSystem.eventScenarioEnd_Post.scenarioID = sd.eventScenarioID;
        NBPTMainSystem.eventScenarioEnd_Post.route = sd.routeChoice;
        bool boundFlag = false;
        return str;
    }

    /// <summary>
    /// Advance check; tapflag lets an on-screen tap reuse it. While skipping, advance only raises
    /// skipend; otherwise it sets enterkey.
    /// </summary>
    public void CheckEnter(bool tapflag = false)
    {
        if(forceauto)
        {
            return;
        }
        if (tapflag || Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Circle"))
        {
            if (skip == true)
            {
                skipend = true;
            }
            else
            {
                enterkey = true;
            }
        }
    }

    /// <summary>
    /// Called once per frame by InputUpDate. While advance is held, the count grows by one per
    /// frame and passes 20 on the 21st frame, which sets longpress; releasing resets both.
    /// </summary>
    public void CheckLongPress()
    {
        if (forceauto)
        {
            return;
        }
        if (longtapflag || Input.GetKey(KeyCode.Return) || Input.GetButton("Circle"))
        {
            presstime++;
            if (presstime > 20)
            {
                longpress = true;
            }
        }
        else
        {
            presstime = 0;
            longpress = false;
        }
    }

    /// <summary>
    /// Lets a UI hold event count as a held advance key for CheckLongPress.
    /// </summary>
    public void SetLongTapFlag(bool flag)
    {
        longtapflag = flag;
    }

    /// <summary>
    /// A pending enterkey first raises skipend. Space or Select toggles skip: turning it on clears
    /// skipend and shows the indicator, while turning it off only raises skipend and leaves skip
    /// itself true here. A long press forces skip on every frame it lasts.
    /// </summary>
    public void CheckSkip(bool flag = false)
    {
        if (forceauto)
        {
            return;
        }
        if (enterkey == true)
        {
            skipend = true;
        }
        if (flag || Input.GetKeyDown(KeyCode.Space)||
            Input.GetButtonDown("Select"))
        {
            if (ADVManager.skip == false)
            {
                skipend = false;
                skip = true;
                StartCoroutine(autoskipscript.AutoSkipShow());
            }
            else
            {
                skipend = true;
            }
        }
        if (longpress == true)
        {
            skip = true; 
        }
    }

    /// <summary>
    /// Key 5 or Start toggles auto mode the same way: turning it on clears autoend and shows the
    /// indicator, while turning it off only raises autoend.
    /// </summary>
    public void CheckAuto(bool flag = false)
    {
        if (forceauto)
        {
            return;
        }

        if (flag || Input.GetKeyDown(KeyCode.Alpha5)||
            Input.GetButtonDown("Start"))
        {
            if (auto == false)
            {
                autoend = false;
                auto = true;
                StartCoroutine(autoskipscript.AutoSkipShow());
            }
            else
            {
                autoend = true;
            }
        }
    }

    /// <summary>
    /// Clears auto and raises autoend together, unlike the toggle in CheckAuto, which leaves auto
    /// set.
    /// </summary>
    public void StopAuto()
    {
        auto = false;
        autoend = true;
    }

    /// <summary>
    /// Clears skip and raises skipend together.
    /// </summary>
    public void StopSkip()
    {
        skip = false;
        skipend = true;
    }

    /// <summary>
    /// Pulls a value out of a tag argument. With type 0 it first keeps the second space-separated
    /// word. A quoted value is then taken from between the first pair of quotes; otherwise the text
    /// after the first '=' is cut at a space (type 0) or at ']'. For example, [chara name=alice
    /// pos=1] with type 0 gives "name=alice" and then "alice", while name=a b] with type 1 gives "a
    /// b".
    /// </summary>
    private string GetNameEqual(string str, int type = 0)
    {
        string[] words;
        if (type == 0)
        {
            if (str.IndexOf(" ") != -1)
            {
                words = str.Split(' ');
                str = words[1];
            }
        }
        if (str.IndexOf('"') != -1)
        {
            words = str.Split('"');
            str = words[1];
        } else {
            // With no quote and no '=', words has one element and words[1] throws
            // IndexOutOfRangeException.
            words = str.Split('=');
            str = words[1];
            if (str.IndexOf(" ") != -1)
            {
                if (type == 0)
                {
                    words = str.Split(' ');
                    str = words[0];
                }
                else
                {
                    words = str.Split(']');
                    str = words[0];
                }
            } else {
                words = str.Split(']');
                str = words[0];
            }
        }
        return str;
    }
}
