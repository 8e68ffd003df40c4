/*
 * Drives an editor screen for a two-part branching scenario. It fetches a list of scenario files
 * from a PHP backend into a dropdown, loads the chosen file's JSON into the form fields, and posts
 * the form back as a JSON file upload. Before switching to the "Main" scene for a preview, PreView
 * copies every field into static bak_ variables, builds a tagged script into scenarioText and sets
 * ADVManager.BoolDic["EventRoot_Scenario_Manager"] to true. When this scene loads again, Start
 * calls GetScenarioList, which with a saved dropdown index of 0 calls GetScenarioData; that flag
 * makes it restore the bak_ values instead of loading from the server, and then clears the flag.
 * Some network calls block the main thread by spinning on isDone, while PushProcessing and the
 * Coroutine-suffixed methods wait by yielding.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// MonoBehaviour whose widgets are all wired in the Inspector. The static fields below carry state
/// across scene loads because loading another scene destroys this instance.
/// </summary>
public class CreateEventRoot_Scenario_Manager : MonoBehaviour
{

    /// <summary>
    /// Serializable wrapper around a list of scenario records, so the whole list can be handled as
    /// one object.
    /// </summary>
    [Serializable]
    public class EventRoot_ScenarioList
    {
        /// <summary>
        /// Starts as an empty list rather than null, so a new wrapper can be appended to without a
        /// null check.
        /// </summary>
        public List<EventRoot_ScenarioData> data = new List<EventRoot_ScenarioData>();
    }

    //	シナリオデータ構造体
    [System.Serializable]
    public class EventRoot_ScenarioData
    {
        /// <summary>
        /// One scenario record as stored on the server. LitJson maps public fields to JSON keys by
        /// name, so renaming a field here changes the key it reads and writes, and existing files
        /// would no longer fill it. For a new scenario, PushProcessing fills id with the server's
        /// response.
        /// </summary>
        public string id = null;                                //  10000島目_ストーリー番号
        /// <summary>
        /// Filled by PushProcessing as "1_" + stage + "_" + storyNo; for example, stage 3 and
        /// storyNo 2 give "1_3_2".
        /// </summary>
        public string management_id = null;
        public string title = null;         //  保存するファイル名
        public string targetChara = null;                        //  対象キャラ名

        /// <summary>
        /// Stored as the ticket dropdown's index and written straight back to dropdown_ticket.value
        /// on load.
        /// </summary>
        public int ticket = 0;                                      //  通信券1・エリーの星0

        /// <summary>
        /// stage and storyNo are parsed from text fields with int.TryParse, so blank or non-numeric
        /// input is saved as 0.
        /// </summary>
        public int stage = 0;
        public int storyNo = 0;                          //  章番号

        public string arasuzi01 = null;                    //  あらすじ
        public string honbun01 = null;                  //  本文
        public string arasuzi02 = null;                    //  あらすじ
        public string honbun02 = null;                  //  本文
        /// <summary>
        /// Index of dropdown_honbun01Select. PreView and HonbunSelectCheck treat 1 as choices
        /// enabled and 0 as disabled.
        /// </summary>
        public int honbun01Select = 0;                  //  Select0~2

        public string honbun01Select01 = null;             //  選択肢01
        public string honbun01Select01_SelectText = null;
        /// <summary>
        /// An int in the record, but the bak_ copies keep it as raw text and it is parsed only on
        /// upload.
        /// </summary>
        public int honbun01Select01_Trust = 0;                     //  信頼度上昇値

        public string honbun01Select02 = null;                 //  選択肢02
        public string honbun01Select02_SelectText = null;
        public int honbun01Select02_Trust = 0;                     //  信頼度上昇値

        public string honbun01Select03 = null;                 //  選択肢03
        public string honbun01Select03_SelectText = null;
        public int honbun01Select03_Trust = 0;                     //  信頼度上昇値

        public int honbun02Select = 0;                  //  Select0~1

        public string honbun02Select01 = null;             //  選択肢01
        public string honbun02Select01_SelectText = null;
        public int honbun02Select01_Trust = 0;                     //  信頼度上昇値

        public string honbun02Select02 = null;                 //  選択肢02
        public string honbun02Select02_SelectText = null;
        public int honbun02Select02_Trust = 0;                     //  信頼度上昇値

        public string honbun02Select03 = null;                 //  選択肢03
        public string honbun02Select03_SelectText = null;
        public int honbun02Select03_Trust = 0;                     //  信頼度上昇値

        /// <summary>
        /// Rendered after both sections in the preview script under the *gouryu label, which every
        /// honbun02 choice branch jumps to.
        /// </summary>
        public string gouryu = null;                       //  合流文

        public int needPoint = 0;                                   //  必要ポイント

        public List<SelectData> selectData01;
        public List<SelectData> selectData02;
    }

    //	選択肢データ
    [Serializable]
    public class SelectData
    {
        /// <summary>
        /// One choice: its label, its trust gain and the text shown when it is picked.
        /// </summary>
        public string selectText = null;
        public int trust = 0;
        public string text = null;
    }

    /// <summary>
    /// When non-null at Start, its values are copied into the form once by
    /// InitEventRoot_Scenario_Manager and it is then reset to null.
    /// </summary>
    public static EventRoot_ScenarioData static_data = null;

    //	シナリオ表示用テキスト
    public static string scenarioText = null;
    /// <summary>
    /// Scenario dropdown index saved by PreView and applied again at the end of GetScenarioList. 0
    /// is the blank first entry, and it is also the only value that lets GetScenarioList trigger
    /// the bak_ restore.
    /// </summary>
    public static int dropdownValue = 0;

    //	バックアップ用変数
    public static string bak_text_id = null;
    /// <summary>
    /// The bak_ fields snapshot every form widget in PreView and are written back by
    /// GetScenarioData when the flag marks a return from preview. Being static, they survive the
    /// scene change. Text widgets are kept as strings and dropdowns as their int index.
    /// </summary>
    public static string bak_inputfield_title = null;
    public static string bak_inputfield_stage = null;
    public static string bak_inputfield_storyNo = null;

    public static int bak_dropdown_ticket = 0;

    public static string bak_inputfield_arasuzi01 = null;
    public static string bak_inputfield_honbun01 = null;
    public static string bak_inputfield_arasuzi02 = null;
    public static string bak_inputfield_honbun02 = null;
    public static int bak_dropdown_honbun01Select = 0;

    public static string bak_inputfield_honbun01Select01 = null;
    public static string bak_inputfield_honbun01Select01_SelectText = null;
    /// <summary>
    /// Trust values keep the raw typed string, so non-numeric text comes back exactly as entered
    /// rather than as 0.
    /// </summary>
    public static string bak_inputfield_honbun01Select01_Trust = null;

    public static string bak_inputfield_honbun01Select02 = null;
    public static string bak_inputfield_honbun01Select02_SelectText = null;
    public static string bak_inputfield_honbun01Select02_Trust = null;

    public static string bak_inputfield_honbun01Select03 = null;
    public static string bak_inputfield_honbun01Select03_SelectText = null;
    public static string bak_inputfield_honbun01Select03_Trust = null;

    public static int bak_dropdown_honbun02Select = 0;

    public static string bak_inputfield_honbun02Select01 = null;
    public static string bak_inputfield_honbun02Select01_SelectText = null;
    public static string bak_inputfield_honbun02Select01_Trust = null;

    public static string bak_inputfield_honbun02Select02 = null;
    public static string bak_inputfield_honbun02Select02_SelectText = null;
    public static string bak_inputfield_honbun02Select02_Trust = null;

    public static string bak_inputfield_honbun02Select03 = null;
    public static string bak_inputfield_honbun02Select03_SelectText = null;
    public static string bak_inputfield_honbun02Select03_Trust = null;

    public static string bak_inputfield_gouryu = null;

    public static string bak_inputfield_needPoint = null;       //  クリアに必要なポイント

    /// <summary>
    /// Holds the scenario id. When it is empty, PushProcessing treats the scenario as new and asks
    /// the server for an id first.
    /// </summary>
    [SerializeField]
    Text text_id = default;
    /// <summary>
    /// Its text is rebuilt in every Update, so anything written to it elsewhere, including by
    /// InitEventRoot_Scenario_Manager, is replaced on the next frame update.
    /// </summary>
    [SerializeField]
    Text text_Managementid = default;       //  エリーの星界における識別ID

    /// <summary>
    /// The scenario list dropdown. Option 0 is a blank entry and the rest are file names from the
    /// server; its caption text is the file name GetScenarioData requests.
    /// </summary>
    [Space(10)]
    [Header("ドロップダウン")]
    [SerializeField]
    Dropdown dropdown = default;        //  シナリオ一覧

    /// <summary>
    /// The InputFieldCustom widgets also provide SetScrollBarValue and ScrollListUpdate, which
    /// GetScenarioData calls on inputfield_honbun01.
    /// </summary>
    [Header("InputField")]
    public InputField inputfield_title = default;
    public InputField inputfield_stage = default;
    public InputField inputfield_storyNo = default;
    public InputFieldCustom inputfield_arasuzi01 = default;
    public InputFieldCustom inputfield_honbun01 = default;
    public InputFieldCustom inputfield_arasuzi02 = default;
    public InputFieldCustom inputfield_honbun02 = default;
    public InputFieldCustom inputfield_honbun01Select01 = default;
    public InputField inputfield_honbun01Select01_SelectText = default;
    public InputField inputfield_honbun01Select01_Trust = default;
    public InputFieldCustom inputfield_honbun01Select02 = default;
    public InputField inputfield_honbun01Select02_SelectText = default;
    public InputField inputfield_honbun01Select02_Trust = default;
    public InputFieldCustom inputfield_honbun01Select03 = default;
    public InputField inputfield_honbun01Select03_SelectText = default;
    public InputField inputfield_honbun01Select03_Trust = default;
    public InputFieldCustom inputfield_honbun02Select01 = default;
    public InputField inputfield_honbun02Select01_SelectText = default;
    public InputField inputfield_honbun02Select01_Trust = default;
    public InputFieldCustom inputfield_honbun02Select02 = default;
    public InputField inputfield_honbun02Select02_SelectText = default;
    public InputField inputfield_honbun02Select02_Trust = default;
    public InputFieldCustom inputfield_honbun02Select03 = default;
    public InputField inputfield_honbun02Select03_SelectText = default;
    public InputField inputfield_honbun02Select03_Trust = default;
    public InputFieldCustom inputfield_gouryu = default;

    /// <summary>
    /// dropdown_ticket's index is stored as ticket. The two honbun select dropdowns use 1 for
    /// choices on and 0 for off.
    /// </summary>
    [Header("ドロップダウン")]
    public Dropdown dropdown_ticket = default;
    public Dropdown dropdown_honbun01Select = default;
    public Dropdown dropdown_honbun02Select = default;

    public InputField inputfield_needPoint = default;     //  クリアに必要なポイント

    /// <summary>
    /// Guards PushProcessing against overlapping uploads. Every exit path must reset it, or all
    /// later pushes are silently skipped.
    /// </summary>
    bool isProcessing = false;
    Texture2D tex = null;

    /// <summary>
    /// Forces a 1280x720 windowed resolution each time this component wakes.
    /// </summary>
    void Awake()
    {
        Screen.SetResolution(1280, 720, false);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Runs before GetScenarioList, so when both apply, the bak_ restore inside GetScenarioData
        // overwrites the values copied from static_data.
        if (static_data != null) 
        {
            InitEventRoot_Scenario_Manager();
        }

        // TryGetValue leaves isReturned false when the key is missing. Writing false then
        // guarantees the key exists, so the later indexer reads in GetScenarioList and
        // GetScenarioData find it.
        bool isReturned = false;
        ADVManager.BoolDic.TryGetValue("EventRoot_Scenario_Manager", out isReturned);
        if (isReturned == false)
        {
            ADVManager.BoolDic["EventRoot_Scenario_Manager"] = false;
        }

        // Fills the scenario dropdown synchronously, so Start does not return until the server
        // answers.
        GetScenarioList();
    }

    // Update is called once per frame
    void Update()
    {
        // Rebuilds the management id preview every frame from the stage and chapter fields. Stage
        // "3" and storyNo "2" show "1_3_2", stage "3" alone shows "1_3", and both empty show "1".
        text_Managementid.text = "1";

        //  ステージが入力されているとき
        if (inputfield_stage.text != string.Empty)
        {
            text_Managementid.text += "_" + inputfield_stage.text;
        }

        //  章ナンバーが入力されているとき
        if (inputfield_storyNo.text != string.Empty)
        {
            text_Managementid.text += "_" + inputfield_storyNo.text;
        }
    }

    //  ステージ準備データ再表示
    void InitEventRoot_Scenario_Manager()
    {
        // Copies static_data into the form. Numeric fields become text, so a stored 0 shows as "0"
        // rather than an empty field.
        text_id.text = static_data.id;
        text_Managementid.text = static_data.management_id;

        inputfield_title.text = static_data.title;                          //  ファイル名
        inputfield_stage.text = static_data.stage.ToString();                           //  ステージ
        inputfield_storyNo.text = static_data.storyNo.ToString();                             //  章ナンバー

        inputfield_arasuzi01.text = static_data.arasuzi01;             //  シーン内あらすじ
        inputfield_arasuzi02.text = static_data.arasuzi02;             //  シーン外あらすじ
        inputfield_honbun01.text = static_data.honbun01;            //  シーン内テキスト

        inputfield_honbun01Select01.text = static_data.honbun01Select01;
        inputfield_honbun01Select01_SelectText.text = static_data.honbun01Select01_SelectText;
        inputfield_honbun01Select01_Trust.text = static_data.honbun01Select01_Trust.ToString();

        inputfield_honbun01Select02.text = static_data.honbun01Select02;
        inputfield_honbun01Select02_SelectText.text = static_data.honbun01Select02_SelectText;
        inputfield_honbun01Select02_Trust.text = static_data.honbun01Select02_Trust.ToString();

        inputfield_honbun01Select03.text = static_data.honbun01Select03;
        inputfield_honbun01Select03_SelectText.text = static_data.honbun01Select03_SelectText;
        inputfield_honbun01Select03_Trust.text = static_data.honbun01Select03_Trust.ToString();

        inputfield_honbun02.text = static_data.honbun02;                            //  シーン外あらすじ（後あらすじ）

        inputfield_honbun02Select01.text = static_data.honbun02Select01;
        inputfield_honbun02Select01_SelectText.text = static_data.honbun02Select01_SelectText;
        inputfield_honbun02Select01_Trust.text = static_data.honbun02Select01_Trust.ToString();

        inputfield_honbun02Select02.text = static_data.honbun02Select02;
        inputfield_honbun02Select02_SelectText.text = static_data.honbun02Select02_SelectText;
        inputfield_honbun02Select02_Trust.text = static_data.honbun02Select02_Trust.ToString();

        inputfield_honbun02Select03.text = static_data.honbun02Select03;
        inputfield_honbun02Select03_SelectText.text = static_data.honbun02Select03_SelectText;
        inputfield_honbun02Select03_Trust.text = static_data.honbun02Select03_Trust.ToString();

        inputfield_gouryu.text = static_data.gouryu;                           //  合流文

        // Dropdown indices are assigned directly; the Dropdown raises onValueChanged when the
        // assigned value differs from the current one.
        dropdown_ticket.value = static_data.ticket;

        dropdown_honbun01Select.value = static_data.honbun01Select;
        dropdown_honbun02Select.value = static_data.honbun02Select;

        // Cleared so the same data is applied only once, even if the scene is loaded again later.
        static_data = null;
    }

    //  シナリオデータを送る
    public void PushStoryText()
    {
        // Public entry point for uploading. The work runs as a coroutine so the requests can be
        // awaited without freezing frames.
        StartCoroutine(PushProcessing());
    }

    /// <summary>
    /// Builds an EventRoot_ScenarioData from the form, obtains an id from the server for a new
    /// scenario, uploads the JSON as a file, and loads the list scene only after a successful
    /// upload.
    /// </summary>
    IEnumerator PushProcessing()
    {
        // If a push is already running, this coroutine ends at once and does nothing.
        if (isProcessing == false)           //  同時に処理していたら止める
        {
            isProcessing = true;

            EventRoot_ScenarioData data = new EventRoot_ScenarioData();
            UnityEngine.Networking.UnityWebRequest request;
            // An empty id means a new scenario: the server is asked for a number, and its response
            // body is used verbatim as the id.
            if (text_id.text == string.Empty)
            {
                request = UnityEngine.Networking.UnityWebRequest.Get(Setting.phpURL + "NewEventRoute_Scenario_RegistrationCount.php");
                yield return request.Send();
                // On an HTTP error the flag is cleared before stopping; otherwise every later push
                // would be skipped.
                if (request.isHttpError)
                {
                    //失敗
                    Debug.Log(request.error);
                    isProcessing = false;
                    yield break;
                }
                //成功
                Debug.Log(request.responseCode);
                Debug.Log(request.downloadHandler.text);

                data.id = request.downloadHandler.text;
            }
            else
                data.id = text_id.text;

            // The upload name embeds the id, so id "12" gives
            // "EventRoute_Scenario_Registration_12.json". Pushing an existing id therefore
            // produces the same name again.
            string filename = "EventRoute_Scenario_Registration_" + data.id + ".json";
            data.title = inputfield_title.text;
            // int.TryParse writes 0 to intvalue on failure, so blank or non-numeric stage, chapter
            // or trust text is saved as 0. Reusing the variable for each parse works because
            // TryParse always overwrites it.
            int intvalue = 0;
            int.TryParse(inputfield_stage.text, out intvalue);
            data.stage = intvalue;
            int.TryParse(inputfield_storyNo.text, out intvalue);
            data.storyNo = intvalue;

            data.ticket = dropdown_ticket.value;

            data.arasuzi01 = inputfield_arasuzi01.text;
            data.arasuzi02 = inputfield_arasuzi02.text;
            data.honbun01 = inputfield_honbun01.text;
            data.honbun01Select = dropdown_honbun01Select.value;

            data.honbun01Select01 = inputfield_honbun01Select01.text;
            data.honbun01Select01_SelectText = inputfield_honbun01Select01_SelectText.text;
            int.TryParse(inputfield_honbun01Select01_Trust.text, out intvalue);
            data.honbun01Select01_Trust = intvalue;

            data.honbun01Select02 = inputfield_honbun01Select02.text;
            data.honbun01Select02_SelectText = inputfield_honbun01Select02_SelectText.text;
            int.TryParse(inputfield_honbun01Select02_Trust.text, out intvalue);
            data.honbun01Select02_Trust = intvalue;

            data.honbun01Select03 = inputfield_honbun01Select03.text;
            data.honbun01Select03_SelectText = inputfield_honbun01Select03_SelectText.text;
            int.TryParse(inputfield_honbun01Select03_Trust.text, out intvalue);
            data.honbun01Select03_Trust = intvalue;

            data.honbun02 = inputfield_honbun02.text;
            data.honbun02Select = dropdown_honbun02Select.value;

            data.honbun02Select01 = inputfield_honbun02Select01.text;
            data.honbun02Select01_SelectText = inputfield_honbun02Select01_SelectText.text;
            int.TryParse(inputfield_honbun02Select01_Trust.text, out intvalue);
            data.honbun02Select01_Trust = intvalue;

            data.honbun02Select02 = inputfield_honbun02Select02.text;
            data.honbun02Select02_SelectText = inputfield_honbun02Select02_SelectText.text;
            int.TryParse(inputfield_honbun02Select02_Trust.text, out intvalue);
            data.honbun02Select02_Trust = intvalue;

            data.honbun02Select03 = inputfield_honbun02Select03.text;
            data.honbun02Select03_SelectText = inputfield_honbun02Select03_SelectText.text;
            int.TryParse(inputfield_honbun02Select03_Trust.text, out intvalue);
            data.honbun02Select03_Trust = intvalue;

            data.gouryu = inputfield_gouryu.text;

            // Built from the parsed ints, not from the text Update shows. Blank stage and chapter
            // give "1_0_0" here, while the screen shows "1".
            data.management_id = "1_" + data.stage.ToString() + "_" + data.storyNo.ToString();

            // LitJson serializes the public fields to a JSON string. Regex.Unescape affects only
            // the logged copy, making escape sequences readable; the uploaded bytes keep the JSON
            // as produced.
            string date = LitJson.JsonMapper.ToJson(data);
            Debug.Log(Regex.Unescape(date));

            // Encoded as UTF-8 bytes for the multipart file part.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(date);

            var form = new UnityEngine.WWWForm();
            // dirname1 and dirname2 send only the last path segment of the directory strings held
            // by the two list classes.
            form.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
            form.AddField("dirname2", Path.GetFileName(CreateEventRoot_Scenario_List.static_dirname));
            // The file part is named "file" and carries the computed filename; the content type
            // string is passed as given.
            form.AddBinaryData("file", bytes, filename, "EventRoute_Scenario_Registration/json");
            request = UnityEngine.Networking.UnityWebRequest.Post(Setting.phpURL + "UpLoadEventRoute_Scenario_Registration.php", form);
            yield return request.Send();
            // Unlike the id request, this check treats network errors as a failure too.
            if (request.isHttpError || request.isNetworkError)
            {
                //失敗
                Debug.Log(request.error);
                // The editor stays open with what was typed, so it can be sent again.
                isProcessing = false;
                yield break;
            }
            else
            {
                //成功
                Debug.Log(request.responseCode);
                Debug.Log(request.downloadHandler.text);
            }

            // Cleared before the scene load, since that load destroys this object.
            isProcessing = false;

            // Reached only after a successful upload; no bak_ snapshot is taken on this path.
            SceneManager.LoadScene("EventRoute_Scenario_List");
        }
    }

    //  シナリオ一覧データ受け取り
    public void GetScenarioList()
    {
        // Requests the scenario file list for the current directories, then rebuilds both the
        // dropdown options and ADVManager.ScenarioID from it.
        var form = new UnityEngine.WWWForm();
        form.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        form.AddField("dirname2", Path.GetFileName(CreateEventRoot_Scenario_List.static_dirname));
        UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_Scenario_RegistrationList.php", form);
        request.Send();

        // Spins until the request completes, blocking the main thread for the whole round trip,
        // because the response is used immediately below.
        do { } while (!request.isDone);

        //  jsonデータを配列に代入する
        string[] filename = LitJson.JsonMapper.ToObject<string[]>(request.downloadHandler.text);

        // Options are rebuilt from scratch, so each call reflects the server's current list.
        dropdown.options.Clear();

        ADVManager.ScenarioID.Clear();
        // A blank first option makes index 0 mean "no scenario selected", so file entries start at
        // index 1.
        dropdown.options.Add(new Dropdown.OptionData() { text = string.Empty });
        if (ADVManager.ScenarioID.Count == 0)
        {
            // Each path is shown by its file name and registered in ScenarioID under its name
            // without extension, with its zero-based list position as the value. For example,
            // ["d/a.json","d/b.json"] gives the options "", "a.json", "b.json" and the ids a→0,
            // b→1, one less than their dropdown indices.
            for (int i = 0; i < filename.Length; i++)
            {
                dropdown.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(filename[i]) });
                ADVManager.ScenarioID.Add(Path.GetFileNameWithoutExtension(Path.GetFileName(filename[i])), i);
            }
        }
        else
        {
            for (int i = 0; i < filename.Length; i++)
                dropdown.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(filename[i]) });
        }

        //	Scenarioデータの初期表示
        if (dropdownValue == 0 && ADVManager.BoolDic["EventRoot_Scenario_Manager"])
        {
            // On a return from preview with no scenario selected, this discards the temporary name
            // and the Tmp_Scenario id that PreView may have set, then GetScenarioData restores the
            // saved form.
            ADVManager.scenario = string.Empty;
            ADVManager.ScenarioID.Remove("Tmp_Scenario");
            GetScenarioData();
        }

        // RefreshShownValue updates the caption for the new options. The saved index is then
        // reapplied, and any onValueChanged listener runs if it differs from the current value.
        dropdown.RefreshShownValue();
        dropdown.value = dropdownValue;
    }
    /// <summary>
    /// Same as GetScenarioList, but it waits for the request by yielding, so frames keep running.
    /// It must be started with StartCoroutine, and the follow-up data load is started as its own
    /// coroutine.
    /// </summary>
    public IEnumerator GetScenarioListCoroutine()
    {
        var form = new UnityEngine.WWWForm();
        form.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        form.AddField("dirname2", Path.GetFileName(CreateEventRoot_Scenario_List.static_dirname));
        UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_Scenario_RegistrationList.php", form);
        // Execution resumes here on a later frame, once the request has completed.
        yield return request.Send();

        //  jsonデータを配列に代入する
        string[] filename = LitJson.JsonMapper.ToObject<string[]>(request.downloadHandler.text);

        dropdown.options.Clear();

        ADVManager.ScenarioID.Clear();
        dropdown.options.Add(new Dropdown.OptionData() { text = string.Empty });
        if (ADVManager.ScenarioID.Count == 0)
        {
            for (int i = 0; i < filename.Length; i++)
            {
                dropdown.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(filename[i]) });
                ADVManager.ScenarioID.Add(Path.GetFileNameWithoutExtension(Path.GetFileName(filename[i])), i);
            }
        }
        else
        {
            for (int i = 0; i < filename.Length; i++)
                dropdown.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(filename[i]) });
        }

        //	Scenarioデータの初期表示
        if (dropdownValue == 0 && ADVManager.BoolDic["EventRoot_Scenario_Manager"])
        {
            ADVManager.scenario = string.Empty;
            ADVManager.ScenarioID.Remove("Tmp_Scenario");
            // On this path the flag is true, so the coroutine skips its request. The restore
            // therefore runs to completion inside StartCoroutine, before the dropdown lines below.
            StartCoroutine(GetScenarioDataCoroutine());
        }

        dropdown.RefreshShownValue();
        dropdown.value = dropdownValue;
    }

    //  シナリオデータ受け取り
    public void GetScenarioData()
    {
        // Loads the selected scenario into the form, or restores the pre-preview snapshot when
        // returning from preview. With a blank caption and no pending return there is nothing to
        // load, so it returns without touching the form or the scroll position.
        if (dropdown.captionText.text == string.Empty && ADVManager.BoolDic["EventRoot_Scenario_Manager"] == false)
        {
            return;
        }

        // The server load runs only when not returning from preview; on a return the bak_ values
        // are used instead.
        if (ADVManager.BoolDic["EventRoot_Scenario_Manager"] == false)
        {
            var form = new UnityEngine.WWWForm();
            // The caption shows the file name, and only its final path segment is posted as
            // filename.
            form.AddField("filename", Path.GetFileName(dropdown.captionText.text));
            UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(Setting.phpURL + "GetScenarioData.php", form);
            request.Send();

            // Blocks the main thread until the response arrives. LitJson then maps the JSON keys
            // onto the record's fields, and a null result leaves the form unchanged.
            do { } while (!request.isDone);

            //  jsonデータを配列に代入する
            EventRoot_ScenarioData scenarioData = LitJson.JsonMapper.ToObject<EventRoot_ScenarioData>(request.downloadHandler.text);

            //  受け取ったデータをセット
            if (scenarioData != null)
            {
                // Each widget receives the matching record field. Ints are shown with ToString, so
                // numbers absent from the JSON appear as "0".
                inputfield_title.text = scenarioData.title;                             //  ファイル名
                inputfield_stage.text = scenarioData.stage.ToString();                              //  ステージ
                inputfield_storyNo.text = scenarioData.storyNo.ToString();                                //  章ナンバー

                inputfield_arasuzi01.text = scenarioData.arasuzi01;                //  シーン内あらすじ
                inputfield_arasuzi02.text = scenarioData.arasuzi02;                //  シーン外あらすじ
                inputfield_honbun01.text = scenarioData.honbun01;               //  シーン内テキスト

                inputfield_honbun01Select01.text = scenarioData.honbun01Select01;
                inputfield_honbun01Select01_SelectText.text = scenarioData.honbun01Select01_SelectText;
                inputfield_honbun01Select01_Trust.text = scenarioData.honbun01Select01_Trust.ToString();

                inputfield_honbun01Select02.text = scenarioData.honbun01Select02;
                inputfield_honbun01Select02_SelectText.text = scenarioData.honbun01Select02_SelectText;
                inputfield_honbun01Select02_Trust.text = scenarioData.honbun01Select02_Trust.ToString();

                inputfield_honbun01Select03.text = scenarioData.honbun01Select03;
                inputfield_honbun01Select03_SelectText.text = scenarioData.honbun01Select03_SelectText;
                inputfield_honbun01Select03_Trust.text = scenarioData.honbun01Select03_Trust.ToString();

                inputfield_honbun02.text = scenarioData.honbun02;               //  シーン外テキスト

                inputfield_honbun02Select01.text = scenarioData.honbun02Select01;
                inputfield_honbun02Select01_SelectText.text = scenarioData.honbun02Select01_SelectText;
                inputfield_honbun02Select01_Trust.text = scenarioData.honbun02Select01_Trust.ToString();

                inputfield_honbun02Select02.text = scenarioData.honbun02Select02;
                inputfield_honbun02Select02_SelectText.text = scenarioData.honbun02Select02_SelectText;
                inputfield_honbun02Select02_Trust.text = scenarioData.honbun02Select02_Trust.ToString();

                inputfield_honbun02Select03.text = scenarioData.honbun02Select03;
                inputfield_honbun02Select03_SelectText.text = scenarioData.honbun02Select03_SelectText;
                inputfield_honbun02Select03_Trust.text = scenarioData.honbun02Select03_Trust.ToString();

                inputfield_gouryu.text = scenarioData.gouryu;              //  合流文

                dropdown_ticket.value = scenarioData.ticket;                     //  通信券かエリーの星か

                dropdown_honbun01Select.value = scenarioData.honbun01Select;
                dropdown_honbun02Select.value = scenarioData.honbun02Select;
            }
        }

        //	EventRoot_Scenarioから戻ってきたとき、入力データを戻す
        if (ADVManager.BoolDic["EventRoot_Scenario_Manager"])
        {
            // Restores the snapshot taken by PreView, including text_id, so a later push reuses
            // that id instead of requesting a new one.
            text_id.text = bak_text_id;
            inputfield_title.text = bak_inputfield_title;                             //  ファイル名
            inputfield_stage.text = bak_inputfield_stage;                              //  ステージ
            inputfield_storyNo.text = bak_inputfield_storyNo;                                //  章ナンバー

            inputfield_arasuzi01.text = bak_inputfield_arasuzi01;                //  シーン内あらすじ
            inputfield_arasuzi02.text = bak_inputfield_arasuzi02;                //  シーン外あらすじ
            inputfield_honbun01.text = bak_inputfield_honbun01;               //  シーン内テキスト

            dropdown_honbun01Select.value = bak_dropdown_honbun01Select;

            inputfield_honbun01Select01.text = bak_inputfield_honbun01Select01;
            inputfield_honbun01Select01_SelectText.text = bak_inputfield_honbun01Select01_SelectText;
            inputfield_honbun01Select01_Trust.text = bak_inputfield_honbun01Select01_Trust;

            inputfield_honbun01Select02.text = bak_inputfield_honbun01Select02;
            inputfield_honbun01Select02_SelectText.text = bak_inputfield_honbun01Select02_SelectText;
            inputfield_honbun01Select02_Trust.text = bak_inputfield_honbun01Select02_Trust;

            inputfield_honbun01Select03.text = bak_inputfield_honbun01Select03;
            inputfield_honbun01Select03_SelectText.text = bak_inputfield_honbun01Select03_SelectText;
            inputfield_honbun01Select03_Trust.text = bak_inputfield_honbun01Select03_Trust;

            inputfield_honbun02.text = bak_inputfield_honbun02;               //  シーン外テキスト

            dropdown_honbun02Select.value = bak_dropdown_honbun02Select;

            inputfield_honbun02Select01.text = bak_inputfield_honbun02Select01;
            inputfield_honbun02Select01_SelectText.text = bak_inputfield_honbun02Select01_SelectText;
            inputfield_honbun02Select01_Trust.text = bak_inputfield_honbun02Select01_Trust;

            inputfield_honbun02Select02.text = bak_inputfield_honbun02Select02;
            inputfield_honbun02Select02_SelectText.text = bak_inputfield_honbun02Select02_SelectText;
            inputfield_honbun02Select02_Trust.text = bak_inputfield_honbun02Select02_Trust;

            inputfield_honbun02Select03.text = bak_inputfield_honbun02Select03;
            inputfield_honbun02Select03_SelectText.text = bak_inputfield_honbun02Select03_SelectText;
            inputfield_honbun02Select03_Trust.text = bak_inputfield_honbun02Select03_Trust;

            inputfield_gouryu.text = bak_inputfield_gouryu;              //  合流文

            dropdown_ticket.value = bak_dropdown_ticket;                     //  通信券かエリーの星か

            // Clearing the flag ends the return state, so later selections in the dropdown load
            // from the server again.
            ADVManager.BoolDic["EventRoot_Scenario_Manager"] = false;
        }

        // Called on both paths with value 1, updating inputfield_honbun01's scroll bar and list
        // through InputFieldCustom.
        inputfield_honbun01.SetScrollBarValue(1);
        inputfield_honbun01.ScrollListUpdate();
    }
    /// <summary>
    /// Coroutine twin of GetScenarioData, with the same branches and field mapping, except that the
    /// server request is awaited by yielding, so the form fills on a later frame.
    /// </summary>
    public IEnumerator GetScenarioDataCoroutine()
    {
        if (dropdown.captionText.text == string.Empty && ADVManager.BoolDic["EventRoot_Scenario_Manager"] == false)
        {
            yield break;
        }

        if (ADVManager.BoolDic["EventRoot_Scenario_Manager"] == false)
        {
            var form = new UnityEngine.WWWForm();
            form.AddField("filename", Path.GetFileName(dropdown.captionText.text));
            UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Post(Setting.phpURL + "GetScenarioData.php", form);
            // The response is read only after this yield resumes. The restore branch below never
            // yields, so on a return from preview the whole coroutine completes in the frame it
            // was started.
            yield return request.Send();

            //  jsonデータを配列に代入する
            EventRoot_ScenarioData scenarioData = LitJson.JsonMapper.ToObject<EventRoot_ScenarioData>(request.downloadHandler.text);

            //  受け取ったデータをセット
            if (scenarioData != null)
            {
                inputfield_title.text = scenarioData.title;                             //  ファイル名
                inputfield_stage.text = scenarioData.stage.ToString();                              //  ステージ
                inputfield_storyNo.text = scenarioData.storyNo.ToString();                                //  章ナンバー

                inputfield_arasuzi01.text = scenarioData.arasuzi01;                //  シーン内あらすじ
                inputfield_arasuzi02.text = scenarioData.arasuzi02;                //  シーン外あらすじ
                inputfield_honbun01.text = scenarioData.honbun01;               //  シーン内テキスト

                inputfield_honbun01Select01.text = scenarioData.honbun01Select01;
                inputfield_honbun01Select01_SelectText.text = scenarioData.honbun01Select01_SelectText;
                inputfield_honbun01Select01_Trust.text = scenarioData.honbun01Select01_Trust.ToString();

                inputfield_honbun01Select02.text = scenarioData.honbun01Select02;
                inputfield_honbun01Select02_SelectText.text = scenarioData.honbun01Select02_SelectText;
                inputfield_honbun01Select02_Trust.text = scenarioData.honbun01Select02_Trust.ToString();

                inputfield_honbun01Select03.text = scenarioData.honbun01Select03;
                inputfield_honbun01Select03_SelectText.text = scenarioData.honbun01Select03_SelectText;
                inputfield_honbun01Select03_Trust.text = scenarioData.honbun01Select03_Trust.ToString();

                inputfield_honbun02.text = scenarioData.honbun02;               //  シーン外テキスト

                inputfield_honbun02Select01.text = scenarioData.honbun02Select01;
                inputfield_honbun02Select01_SelectText.text = scenarioData.honbun02Select01_SelectText;
                inputfield_honbun02Select01_Trust.text = scenarioData.honbun02Select01_Trust.ToString();

                inputfield_honbun02Select02.text = scenarioData.honbun02Select02;
                inputfield_honbun02Select02_SelectText.text = scenarioData.honbun02Select02_SelectText;
                inputfield_honbun02Select02_Trust.text = scenarioData.honbun02Select02_Trust.ToString();

                inputfield_honbun02Select03.text = scenarioData.honbun02Select03;
                inputfield_honbun02Select03_SelectText.text = scenarioData.honbun02Select03_SelectText;
                inputfield_honbun02Select03_Trust.text = scenarioData.honbun02Select03_Trust.ToString();

                inputfield_gouryu.text = scenarioData.gouryu;              //  合流文

                dropdown_ticket.value = scenarioData.ticket;                     //  通信券かエリーの星か

                dropdown_honbun01Select.value = scenarioData.honbun01Select;
                dropdown_honbun02Select.value = scenarioData.honbun02Select;
            }
        }

        //	EventRoot_Scenarioから戻ってきたとき、入力データを戻す
        if (ADVManager.BoolDic["EventRoot_Scenario_Manager"])
        {
            text_id.text = bak_text_id;
            inputfield_title.text = bak_inputfield_title;                             //  ファイル名
            inputfield_stage.text = bak_inputfield_stage;                              //  ステージ
            inputfield_storyNo.text = bak_inputfield_storyNo;                                //  章ナンバー

            inputfield_arasuzi01.text = bak_inputfield_arasuzi01;                //  シーン内あらすじ
            inputfield_arasuzi02.text = bak_inputfield_arasuzi02;                //  シーン外あらすじ
            inputfield_honbun01.text = bak_inputfield_honbun01;               //  シーン内テキスト

            dropdown_honbun01Select.value = bak_dropdown_honbun01Select;

            inputfield_honbun01Select01.text = bak_inputfield_honbun01Select01;
            inputfield_honbun01Select01_SelectText.text = bak_inputfield_honbun01Select01_SelectText;
            inputfield_honbun01Select01_Trust.text = bak_inputfield_honbun01Select01_Trust;

            inputfield_honbun01Select02.text = bak_inputfield_honbun01Select02;
            inputfield_honbun01Select02_SelectText.text = bak_inputfield_honbun01Select02_SelectText;
            inputfield_honbun01Select02_Trust.text = bak_inputfield_honbun01Select02_Trust;

            inputfield_honbun01Select03.text = bak_inputfield_honbun01Select03;
            inputfield_honbun01Select03_SelectText.text = bak_inputfield_honbun01Select03_SelectText;
            inputfield_honbun01Select03_Trust.text = bak_inputfield_honbun01Select03_Trust;

            inputfield_honbun02.text = bak_inputfield_honbun02;               //  シーン外テキスト

            dropdown_honbun02Select.value = bak_dropdown_honbun02Select;

            inputfield_honbun02Select01.text = bak_inputfield_honbun02Select01;
            inputfield_honbun02Select01_SelectText.text = bak_inputfield_honbun02Select01_SelectText;
            inputfield_honbun02Select01_Trust.text = bak_inputfield_honbun02Select01_Trust;

            inputfield_honbun02Select02.text = bak_inputfield_honbun02Select02;
            inputfield_honbun02Select02_SelectText.text = bak_inputfield_honbun02Select02_SelectText;
            inputfield_honbun02Select02_Trust.text = bak_inputfield_honbun02Select02_Trust;

            inputfield_honbun02Select03.text = bak_inputfield_honbun02Select03;
            inputfield_honbun02Select03_SelectText.text = bak_inputfield_honbun02Select03_SelectText;
            inputfield_honbun02Select03_Trust.text = bak_inputfield_honbun02Select03_Trust;

            inputfield_gouryu.text = bak_inputfield_gouryu;              //  合流文

            dropdown_ticket.value = bak_dropdown_ticket;                     //  通信券かエリーの星か

            ADVManager.BoolDic["EventRoot_Scenario_Manager"] = false;
        }

        inputfield_honbun01.SetScrollBarValue(1);
        inputfield_honbun01.ScrollListUpdate();
    }

    //  プレビュー表示
    public void PreView()
    {
        // 現在のステージの情報を一旦Adv側に記憶させておく
        bak_text_id = text_id.text;
        // Snapshots every widget into the static bak_ fields before leaving the scene. It then
        // builds a preview script from the form into scenarioText, sets the ADVManager flags and
        // loads "Main" asynchronously.
        bak_inputfield_title = inputfield_title.text;
        bak_inputfield_stage = inputfield_stage.text;
        bak_inputfield_storyNo = inputfield_storyNo.text;

        bak_inputfield_arasuzi01 = inputfield_arasuzi01.text;
        bak_inputfield_arasuzi02 = inputfield_arasuzi02.text;
        bak_inputfield_honbun01 = inputfield_honbun01.text;

        bak_dropdown_honbun01Select = dropdown_honbun01Select.value;

        bak_inputfield_honbun01Select01 = inputfield_honbun01Select01.text;
        bak_inputfield_honbun01Select01_SelectText = inputfield_honbun01Select01_SelectText.text;
        bak_inputfield_honbun01Select01_Trust = inputfield_honbun01Select01_Trust.text;

        bak_inputfield_honbun01Select02 = inputfield_honbun01Select02.text;
        bak_inputfield_honbun01Select02_SelectText = inputfield_honbun01Select02_SelectText.text;
        bak_inputfield_honbun01Select02_Trust = inputfield_honbun01Select02_Trust.text;

        bak_inputfield_honbun01Select03 = inputfield_honbun01Select03.text;
        bak_inputfield_honbun01Select03_SelectText = inputfield_honbun01Select03_SelectText.text;
        bak_inputfield_honbun01Select03_Trust = inputfield_honbun01Select03_Trust.text;

        bak_inputfield_honbun02 = inputfield_honbun02.text;

        bak_dropdown_honbun02Select = dropdown_honbun02Select.value;

        bak_inputfield_honbun02Select01 = inputfield_honbun02Select01.text;
        bak_inputfield_honbun02Select01_SelectText = inputfield_honbun02Select01_SelectText.text;
        bak_inputfield_honbun02Select01_Trust = inputfield_honbun02Select01_Trust.text;

        bak_inputfield_honbun02Select02 = inputfield_honbun02Select02.text;
        bak_inputfield_honbun02Select02_SelectText = inputfield_honbun02Select02_SelectText.text;
        bak_inputfield_honbun02Select02_Trust = inputfield_honbun02Select02_Trust.text;

        bak_inputfield_honbun02Select03 = inputfield_honbun02Select03.text;
        bak_inputfield_honbun02Select03_SelectText = inputfield_honbun02Select03_SelectText.text;
        bak_inputfield_honbun02Select03_Trust = inputfield_honbun02Select03_Trust.text;

        bak_inputfield_gouryu = inputfield_gouryu.text;

        bak_dropdown_ticket = dropdown_ticket.value;

        // The selected list index is saved so GetScenarioList can reselect it on return. Only
        // index 0 also lets GetScenarioList run the restore.
        dropdownValue = dropdown.value;


        //	scenarioText作成

        scenarioText = "*honbun01|\n";
        // The script has three labelled sections, *honbun01, *honbun02 and *gouryu, each written
        // as a label line followed by that field's text.
        scenarioText += inputfield_honbun01.text;

        //  本文01内の選択肢が有効になっているとき
        if (dropdown_honbun01Select.value == 1)
        {
            // A choice is offered only when its body field is non-empty, while the button label
            // comes from its SelectText field. With choices 1 and 3 filled, two seladd lines
            // targeting *select01_01 and *select01_03 are written, then [select], then those two
            // branch blocks.
            if (inputfield_honbun01Select01.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select01_SelectText.text + "\" target=*select01_01]\n";
            }
            if (inputfield_honbun01Select02.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select02_SelectText.text + "\" target=*select01_02]\n";
            }
            if (inputfield_honbun01Select03.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun01Select03_SelectText.text + "\" target=*select01_03]\n";
            }

            // Written after the seladd lines whenever choices are enabled; with all three bodies
            // empty, only this [select] line appears.
            scenarioText += "[select]\n";

            // The branch blocks use the same non-empty tests as the seladd lines, so every offered
            // target label exists. Each block ends with a jump to *honbun02, where the paths join.
            if (inputfield_honbun01Select01.text != string.Empty)
            {
                scenarioText += "*select01_01|\n\n";
                scenarioText += inputfield_honbun01Select01.text + "\n";
                scenarioText += "[next target=*honbun02]\n";
            }
            if (inputfield_honbun01Select02.text != string.Empty)
            {
                scenarioText += "*select01_02|\n\n";
                scenarioText += inputfield_honbun01Select02.text + "\n";
                scenarioText += "[next target=*honbun02]\n";
            }
            if (inputfield_honbun01Select03.text != string.Empty)
            {
                scenarioText += "*select01_03|\n\n";
                scenarioText += inputfield_honbun01Select03.text + "\n";
                scenarioText += "[next target=*honbun02]\n";
            }
        }

        // The leading newline puts the label on its own line even when the section text before it
        // has no trailing newline.
        scenarioText += "\n*honbun02|\n";
        scenarioText += inputfield_honbun02.text;

        //  本文02内の選択肢が有効になっているとき
        if (dropdown_honbun02Select.value == 1)
        {
            // Same pattern for the second section, with the labels *select02_01 to *select02_03
            // and jumps to *gouryu.
            if (inputfield_honbun02Select01.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select01_SelectText.text + "\" target=*select02_01]\n";
            }
            if (inputfield_honbun02Select02.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select02_SelectText.text + "\" target=*select02_02]\n";
            }
            if (inputfield_honbun02Select03.text != string.Empty)
            {
                scenarioText += "\n";
                scenarioText += "[seladd text=\"" + inputfield_honbun02Select03_SelectText.text + "\" target=*select02_03]\n";
            }

            scenarioText += "[select]\n";

            if (inputfield_honbun02Select01.text != string.Empty)
            {
                scenarioText += "*select02_01|\n\n";
                scenarioText += inputfield_honbun02Select01.text + "\n";
                scenarioText += "[next target=*gouryu]\n";
            }
            if (inputfield_honbun02Select02.text != string.Empty)
            {
                scenarioText += "*select02_02|\n\n";
                scenarioText += inputfield_honbun02Select02.text + "\n";
                scenarioText += "[next target=*gouryu]\n";
            }
            if (inputfield_honbun02Select03.text != string.Empty)
            {
                scenarioText += "*select02_03|\n\n";
                scenarioText += inputfield_honbun02Select03.text + "\n";
                scenarioText += "[next target=*gouryu]\n";
            }
        }

        // The closing section that every path reaches, whether or not either section used choices.
        scenarioText += "\n*gouryu|\n";
        scenarioText += inputfield_gouryu.text;

        // The preview runs under the selected file name. With the blank option selected, it falls
        // back to "Tmp_Scenario", registered in ScenarioID as 9999.
        ADVManager.scenario = dropdown.captionText.text;
        if (ADVManager.scenario == null || ADVManager.scenario == string.Empty)
        {
            ADVManager.scenario = "Tmp_Scenario";
            ADVManager.ScenarioID[ADVManager.scenario] = 9999;       //     ステージプレビュー用シナリオ
        }
        // The first two flags are cleared before the scene change. The EventRoot_Scenario_Manager
        // flag set here is what GetScenarioList and GetScenarioData check to restore the snapshot
        // when this scene loads again.
        ADVManager.BoolDic["isNormalPlay()"] = false;
        ADVManager.BoolDic["ScriptWork"] = false;
        ADVManager.BoolDic["EventRoot_Scenario_Manager"] = true;

        // Loaded only after all the static state above is written, since this scene and its
        // widgets are unloaded once Main replaces it.
        SceneManager.LoadSceneAsync("Main");
    }
    //	プレビュー表示
    public void PreView(InputFieldCustom inputfield)
    {
        // 現在のステージの情報を一旦Adv側に記憶させておく
        bak_text_id = text_id.text;
        // Same snapshot and scene switch as PreView(), but the preview script is the given field's
        // raw text, with no labels or choice tags added.
        bak_inputfield_title = inputfield_title.text;
        bak_inputfield_stage = inputfield_stage.text;
        bak_inputfield_storyNo = inputfield_storyNo.text;

        bak_inputfield_arasuzi01 = inputfield_arasuzi01.text;
        bak_inputfield_arasuzi02 = inputfield_arasuzi02.text;
        bak_inputfield_honbun01 = inputfield_honbun01.text;

        bak_dropdown_honbun01Select = dropdown_honbun01Select.value;

        bak_inputfield_honbun01Select01 = inputfield_honbun01Select01.text;
        bak_inputfield_honbun01Select01_SelectText = inputfield_honbun01Select01_SelectText.text;
        bak_inputfield_honbun01Select01_Trust = inputfield_honbun01Select01_Trust.text;

        bak_inputfield_honbun01Select02 = inputfield_honbun01Select02.text;
        bak_inputfield_honbun01Select02_SelectText = inputfield_honbun01Select02_SelectText.text;
        bak_inputfield_honbun01Select02_Trust = inputfield_honbun01Select02_Trust.text;

        bak_inputfield_honbun01Select03 = inputfield_honbun01Select03.text;
        bak_inputfield_honbun01Select03_SelectText = inputfield_honbun01Select03_SelectText.text;
        bak_inputfield_honbun01Select03_Trust = inputfield_honbun01Select03_Trust.text;

        bak_inputfield_honbun02 = inputfield_honbun02.text;

        bak_dropdown_honbun02Select = dropdown_honbun02Select.value;

        bak_inputfield_honbun02Select01 = inputfield_honbun02Select01.text;
        bak_inputfield_honbun02Select01_SelectText = inputfield_honbun02Select01_SelectText.text;
        bak_inputfield_honbun02Select01_Trust = inputfield_honbun02Select01_Trust.text;

        bak_inputfield_honbun02Select02 = inputfield_honbun02Select02.text;
        bak_inputfield_honbun02Select02_SelectText = inputfield_honbun02Select02_SelectText.text;
        bak_inputfield_honbun02Select02_Trust = inputfield_honbun02Select02_Trust.text;

        bak_inputfield_honbun02Select03 = inputfield_honbun02Select03.text;
        bak_inputfield_honbun02Select03_SelectText = inputfield_honbun02Select03_SelectText.text;
        bak_inputfield_honbun02Select03_Trust = inputfield_honbun02Select03_Trust.text;

        bak_inputfield_gouryu = inputfield_gouryu.text;

        bak_dropdown_ticket = dropdown_ticket.value;

        dropdownValue = dropdown.value;

        scenarioText = inputfield.text;

        ADVManager.scenario = dropdown.captionText.text;
        if (ADVManager.scenario == null || ADVManager.scenario == string.Empty)
        {
            ADVManager.scenario = "Tmp_Scenario";
            ADVManager.ScenarioID[ADVManager.scenario] = 9999;       //     ステージプレビュー用シナリオ
        }
        ADVManager.BoolDic["isNormalPlay()"] = false;
        ADVManager.BoolDic["ScriptWork"] = false;
        ADVManager.BoolDic["EventRoot_Scenario_Manager"] = true;

        SceneManager.LoadSceneAsync("Main");
    }

    //  テクスチャをスプライトに変換
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        // Wraps the whole texture in a sprite. A null or destroyed texture tests false and yields
        // null.
        Sprite texSprite = null;
        if (texture)
        {
            // Vector2.zero puts the pivot at the bottom-left corner; for example, a 256x128
            // texture gives a 256x128 rect anchored there.
            texSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return texSprite;
    }

    /// <summary>
    /// Loads an image file through Texture2DFromFile and wraps it in a sprite; a missing file gives
    /// null.
    /// </summary>
    public Sprite SpriteFromFile(string path)
    {
        Sprite texSprite = null;

        // This local tex shadows the class field, which stays untouched.
        Texture2D tex = Texture2DFromFile(path);
        if (tex)
        {
            texSprite = SpriteFromTexture2D(tex);
        }
        // Dropping the local reference does not free the texture, because the sprite still uses
        // it.
        tex = null;

        return texSprite;
    }

    /// <summary>
    /// Reads the whole file, takes a width and a height from fixed byte positions, creates a
    /// texture of that size and decodes the bytes into it. Returns null when the file does not
    /// exist.
    /// </summary>
    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D tex = null;

        if (File.Exists(path) == true)
        {
            FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(file);
            // The stream length is cast to int, and the whole file is read in one call. The reader
            // and stream are closed before decoding starts.
            byte[] bytes = bin.ReadBytes((int)bin.BaseStream.Length);
            bin.Close();
            file.Dispose();
            file = null;

            if (bytes != null)
            {
                // Reads four bytes from offset 16 as a big-endian number for width, then the next
                // four for height. Bytes 00 00 05 00 give ((0*256+0)*256+5)*256+0 = 1280. A file
                // shorter than 24 bytes makes this index past the array and throw.
                int pos = 16;
                int width = 0;
                for (int i = 0; i < 4; i++)
                {
                    width = (width * 256) + bytes[pos++];
                }
                int height = 0;
                for (int i = 0; i < 4; i++)
                {
                    height = (height * 256) + bytes[pos++];
                }

                // Created as RGBA32 without mipmaps at the size read above; Texture2D.LoadImage
                // then decodes the PNG or JPG bytes into it.
                tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
                tex.LoadImage(bytes);
            }
            bytes = null;
        }
        return tex;
    }

    //  本文選択肢有効化
    public void HonbunSelectCheck()
    {
        //  Select01
        switch (dropdown_honbun01Select.value)
        {
            // Shows or hides each section's three choice groups from that section's dropdown.
            // Value 0 deactivates the parent object of each choice field, value 1 activates it,
            // and any other value leaves them as they are; the two sections are handled
            // independently.
            case 0:
                inputfield_honbun01Select01.gameObject.transform.parent.gameObject.SetActive(false);
                inputfield_honbun01Select02.gameObject.transform.parent.gameObject.SetActive(false);
                inputfield_honbun01Select03.gameObject.transform.parent.gameObject.SetActive(false);
                break;
            case 1:
                inputfield_honbun01Select01.gameObject.transform.parent.gameObject.SetActive(true);
                inputfield_honbun01Select02.gameObject.transform.parent.gameObject.SetActive(true);
                inputfield_honbun01Select03.gameObject.transform.parent.gameObject.SetActive(true);
                break;
        }

        //  Select02
        switch (dropdown_honbun02Select.value)
        {
            case 0:
                inputfield_honbun02Select01.gameObject.transform.parent.gameObject.SetActive(false);
                inputfield_honbun02Select02.gameObject.transform.parent.gameObject.SetActive(false);
                inputfield_honbun02Select03.gameObject.transform.parent.gameObject.SetActive(false);
                break;
            case 1:
                inputfield_honbun02Select01.gameObject.transform.parent.gameObject.SetActive(true);
                inputfield_honbun02Select02.gameObject.transform.parent.gameObject.SetActive(true);
                inputfield_honbun02Select03.gameObject.transform.parent.gameObject.SetActive(true);
                break;
        }
    }

    //  シナリオ一覧に戻る
    public void ReturnEventRoute_Scenario_List()
    {
        // Returns to the list without uploading or snapshotting, so unsent edits are not kept;
        // PushProcessing is the path that uploads first.
        SceneManager.LoadScene("EventRoute_Scenario_List");
    }
}
