/*
 * Runs an options screen that edits shared audio and text settings in place and lets the player
 * keep or drop the edits. Awake copies the current mixer volumes and ADVManager and
 * PlayerFaceConfig values into the _BAK fields. Confirming in SaveDialog copies them again, and
 * leaving through NoSaveDialog writes them back. Update maps pad buttons and keys to cancel,
 * switch panel, reset and confirm, and each dialog coroutine blocks input through upDateStop until
 * it finishes. The static helpers at the end read and store the language choice in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Config : MonoBehaviour
{
    public static string returnScene = null;
    static public int languageType = 2;

    private AudioManager audiomanager;
    public CommonUI commonUI;
    public GameObject ChangeUI_L;
    public GameObject ChangeUI_R;

    /// <summary>
    /// Last confirmed values, used to undo unsaved edits.
    /// </summary>
    private float BGMGROUP_VOLUME_BAK;
    private float SEGROUP_VOLUME_BAK;
    private float VOICEGROUP_VOLUME_BAK;
    private float ETC_VOICE_VOLUME_BAK;

    private int sysvoiceCharaNo_BAK;

    private float messageSpeed_BAK;
    private float messageTransparent_BAK;
    private float autoSpeed_BAK;
    private float skipSpeed_BAK;
    private bool forceskip_BAK;
    private bool faceON_BAK;

    private int time = 0;

    /// <summary>
    /// When true, cancel asks before leaving and confirm opens the save dialog; saving or
    /// discarding clears it.
    /// </summary>
    public static bool changeParam;
    /// <summary>
    /// Raised by InitConfig and cleared by the next Update that handles input, so it stays true for
    /// about one frame after a reset.
    /// </summary>
    public static bool initConfig;

    /// <summary>
    /// While true, Update ignores all input. It is held while a dialog is open
    /// and cleared when any dialog coroutine finishes.
    /// </summary>
    public static bool upDateStop;
    /// <summary>
    /// Held by each dialog coroutine so Update re-raises upDateStop every frame until the dialog
    /// ends.
    /// </summary>
    private bool forceUpDateStop;

    private void Awake()
    {
        audiomanager = AudioManager.Instance;
        // Mixer values are in decibels; SetBackUpConfig writes them back as they are.
        AudioManager.Mixer.GetFloat("BGMVolume", out BGMGROUP_VOLUME_BAK);
        AudioManager.Mixer.GetFloat("SEVolume", out SEGROUP_VOLUME_BAK);
        AudioManager.Mixer.GetFloat("VOICEVolume", out VOICEGROUP_VOLUME_BAK);
        AudioManager.Mixer.GetFloat("ETCVolume", out ETC_VOICE_VOLUME_BAK);

        sysvoiceCharaNo_BAK = AudioManager.sysvoiceCharaNo;

        messageSpeed_BAK = ADVManager.messageSpeed;
        messageTransparent_BAK = ADVManager.messageTransparent;
        autoSpeed_BAK = ADVManager.autoSpeed;
        skipSpeed_BAK = ADVManager.skipSpeed;
        forceskip_BAK = ADVManager.forceskip;
        faceON_BAK = PlayerFaceConfig.faceON;
    }
    // Start is called before the first frame update
    void Start()
    {
    }
    void OnEnable()
    {
        time = 0;
    }

    void OnDestroy()
    {
    }


    // Update is called once per frame
    void Update()
    {
        if (forceUpDateStop)
        {
            upDateStop = true;
        }
        if (!upDateStop)
        {
            if (initConfig)
            {
                initConfig = false;
            }

            // The else-if chain handles one action per frame, and each action has a keyboard key
            // as well as a pad button.
            if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
            {
                audiomanager.PlaySysSEStart("sysse_cancel");
                // Unsaved edits need confirmation before leaving; otherwise the screen goes
                // straight to the first cancel target.
                if (changeParam)
                {
                    StartCoroutine(NoSaveDialog());
                }
                else
                {
                    commonUI.ChangeUI(commonUI.cancelUI[0]);
                }
            }
            else if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
            {
                audiomanager.PlaySysSEStart("sysse_select");
                ChangeUI_L.SetActive(true);
                // Hides this panel after showing the other one; OnEnable resets the counter when
                // it is shown again.
                gameObject.SetActive(false);
            }
            else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
            {
                audiomanager.PlaySysSEStart("sysse_select");
                ChangeUI_R.SetActive(true);
                gameObject.SetActive(false);
            }
            else if (Input.GetButtonDown("Triangle") || Input.GetKeyDown(KeyCode.I))
            {
                Debug.Log("upDateStop = " + upDateStop);
                audiomanager.PlaySysSEStart("sysse_ok");
                StartCoroutine(InitDialog());
            }
            else if (Input.GetButtonDown("Circle") || Input.GetKeyDown(KeyCode.Return))
            {
                // Confirming only opens a dialog after a change; otherwise just the error sound
                // plays.
                if (changeParam)
                {
                    audiomanager.PlaySysSEStart("sysse_ok");
                    StartCoroutine(SaveDialog());
                }
                else
                {
                    audiomanager.PlaySysSEStart("sysse_error");
                }
            }
        }
        time++;
    }

    /// <summary>
    /// Sets defaults without saving them; the caller marks changeParam so the player still confirms
    /// or discards.
    /// </summary>
    void InitConfig()
    {
        initConfig = true;

        float dbVol;
        float vol;
        // Converts linear volume to decibels. Example: a max of 1 gives 0.8, and 20 × log10(0.8) ≈
        // -1.9 dB. The 0.0001 floor gives -80 dB, the mixer's lowest setting, and keeps log10 away
        // from zero.
        vol = Mathf.Clamp(0.8f * AudioManager.bgmMaxVol, 0.0001f, AudioManager.bgmMaxVol);
        dbVol = 20.0f * Mathf.Log10(vol);
        AudioManager.Mixer.SetFloat("BGMVolume", Mathf.Clamp(dbVol, -80, 0));

        vol = Mathf.Clamp(0.8f * AudioManager.seMaxVol, 0.0001f, AudioManager.seMaxVol);
        dbVol = 20.0f * Mathf.Log10(vol);
        AudioManager.Mixer.SetFloat("SEVolume", Mathf.Clamp(dbVol, -80, 0));

        vol = Mathf.Clamp(0.8f, 0.0001f, 1.0f);
        dbVol = 20.0f * Mathf.Log10(vol);
        AudioManager.Mixer.SetFloat("VOICEVolume", Mathf.Clamp(dbVol, -80, 0));

        // 0 dB leaves this group at full level.
        AudioManager.Mixer.SetFloat("ETCVolume", 0);

        AudioManager.sysvoiceCharaNo = 0;

        ADVManager.messageSpeed = 0.8f;
        ADVManager.messageTransparent = 0.8f;
        ADVManager.autoSpeed = 0.8f;
        ADVManager.skipSpeed = 0.8f;
        ADVManager.forceskip = false;
        PlayerFaceConfig.faceON = true; 
    }

    void SetBackUpConfig()
    {
        AudioManager.Mixer.SetFloat("BGMVolume", BGMGROUP_VOLUME_BAK);
        AudioManager.Mixer.SetFloat("SEVolume", SEGROUP_VOLUME_BAK);
        AudioManager.Mixer.SetFloat("VOICEVolume", VOICEGROUP_VOLUME_BAK);
        AudioManager.Mixer.SetFloat("ETCVolume", ETC_VOICE_VOLUME_BAK);

        AudioManager.sysvoiceCharaNo = sysvoiceCharaNo_BAK;

        ADVManager.messageSpeed = messageSpeed_BAK;
        ADVManager.messageTransparent = messageTransparent_BAK;
        ADVManager.autoSpeed = autoSpeed_BAK;
        ADVManager.skipSpeed = skipSpeed_BAK;
        ADVManager.forceskip = forceskip_BAK;
        PlayerFaceConfig.faceON = faceON_BAK;
    }
    IEnumerator InitDialog()
    {
        forceUpDateStop = true;
        // Remembered because the dialog takes the UI selection; it is restored afterwards so the
        // menu keeps focus.
        GameObject selectObject = EventSystem.current.currentSelectedGameObject;
        yield return FileManager.myDialog.ShowDialogYESNO("要初始化設定嗎？", string.Empty, MyDialog.POPSIZE.M, 24, 1.0f, 36, 1.0f);
        // On yes the defaults apply at once and count as an unsaved change.
        if (FileManager.myDialog.GetReturnYESNO())
        {
            InitConfig();
            changeParam = true;
        }
        EventSystem.current.SetSelectedGameObject(selectObject);
        upDateStop = false;
        forceUpDateStop = false;
    }

    IEnumerator SaveDialog()
    {
        forceUpDateStop = true;
        GameObject selectObject = EventSystem.current.currentSelectedGameObject;
        yield return FileManager.myDialog.ShowDialogYESNO("變更設定。\n確定嗎？", string.Empty, MyDialog.POPSIZE.M, 24, 1.0f, 36, 1.0f);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            // Makes the current values the new undo point.
            AudioManager.Mixer.GetFloat("BGMVolume", out BGMGROUP_VOLUME_BAK);
            AudioManager.Mixer.GetFloat("SEVolume", out SEGROUP_VOLUME_BAK);
            AudioManager.Mixer.GetFloat("VOICEVolume", out VOICEGROUP_VOLUME_BAK);
            AudioManager.Mixer.GetFloat("ETCVolume", out ETC_VOICE_VOLUME_BAK);

            sysvoiceCharaNo_BAK = AudioManager.sysvoiceCharaNo;

            messageSpeed_BAK = ADVManager.messageSpeed;
            messageTransparent_BAK = ADVManager.messageTransparent;
            autoSpeed_BAK = ADVManager.autoSpeed;
            skipSpeed_BAK = ADVManager.skipSpeed;
            forceskip_BAK = ADVManager.forceskip;
            faceON_BAK = PlayerFaceConfig.faceON;
            changeParam = false;
        }
        EventSystem.current.SetSelectedGameObject(selectObject);
        upDateStop = false;
        forceUpDateStop = false;
    }
    IEnumerator NoSaveDialog()
    {
        forceUpDateStop = true;
        GameObject selectObject = EventSystem.current.currentSelectedGameObject;
        yield return FileManager.myDialog.ShowDialogYESNO("設定變更沒有保存。\n確定要放棄變更內容嗎？", string.Empty, MyDialog.POPSIZE.M, 24, 1.0f, 36, 1.0f);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            // Undoes the edits before leaving; on no, the screen stays with the edits in place.
            SetBackUpConfig();
            commonUI.ChangeUI(commonUI.cancelUI[0]);
            changeParam = false;
        }
        EventSystem.current.SetSelectedGameObject(selectObject);
        upDateStop = false;
        forceUpDateStop = false;
    }


    /// <summary>
    /// Stores the choice in PlayerPrefs and writes it out at once.
    /// </summary>
    public static void SetLanguageType(int type)
    {
        languageType = type;
        PlayerPrefs.SetInt("nbpt_language_type", type);
         PlayerPrefs.Save();
    }

    public static string GetLanguage()
    {
        // Returns the same suffix whatever languageType holds.
        string ret = string.Empty;
        ret = "_ja";
        return ret;
    }

    public static void LoadConfig()
    {
        // Falls back to 3 when nothing has been stored.
        languageType = PlayerPrefs.GetInt("nbpt_language_type", 3);
        PlayerPrefs.Save();
    }
}
