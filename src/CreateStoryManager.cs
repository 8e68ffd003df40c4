/*
 * Runs a story editor screen whose UI fields hold one StoryData record: title, stage, story
 * number, ticket, two synopsis/body pairs, up to three choices after each body, and a merge text.
 * The record can be loaded from the server, uploaded back as JSON, or turned into a script and
 * previewed in the Main scene. On Start the form is filled from static_data if it is set, then
 * GetScenarioList fills the scenario dropdown from the server, and GetScenarioData fills the form
 * from the file the dropdown caption names. PreView copies every field into the static bak_
 * members, sets ADVManager.BoolDic["StoryManager"] and loads Main. When this scene starts again,
 * GetScenarioList sees that flag, and GetScenarioData restores the form from those statics and
 * clears the flag. All server calls post to PHP scripts under Setting.phpURL, and the upload and
 * image coroutines each return at once while isProcessing is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;
using UnityEngine.Networking;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;

/// <summary>
/// Serialized fields are wired in the inspector. The dropdown indices used below are stored in
/// StoryData unchanged, so the option order in each dropdown is part of the saved data format.
/// </summary>
public class CreateStoryManager : MonoBehaviour
{
    /// <summary>
    /// Holds the record id. When it is empty, PushProcessing treats the form as a new record and
    /// asks the server for an id instead of reusing this text.
    /// </summary>
    [SerializeField] private Text text_id;
    /// <summary>
    /// Update rewrites this every frame from the stage and story number fields, so any value
    /// written here elsewhere lasts only until the next frame.
    /// </summary>
    [SerializeField] private Text text_Managementid;
    /// <summary>
    /// Lists the server's scenario files after an empty first entry. Its caption names the file
    /// GetScenarioData loads and the scenario name PreView hands to ADVManager.
    /// </summary>
    [SerializeField] private Dropdown dropdown;
    public InputField inputfield_title;
    public InputField inputfield_stage;
    public InputField inputfield_storyNo;
    public InputFieldCustom inputfield_arasuzi01;
    public InputFieldCustom inputfield_honbun01;
    public InputFieldCustom inputfield_arasuzi02;
    public InputFieldCustom inputfield_honbun02;
    /// <summary>
    /// Each choice uses three fields: its body text (InputFieldCustom), its button label
    /// (_SelectText) and its trust value, which is typed as text and parsed to int on upload.
    /// </summary>
    public InputFieldCustom inputfield_honbun01Select01;
    public InputField inputfield_honbun01Select01_SelectText;
    public InputField inputfield_honbun01Select01_Trust;
    public InputFieldCustom inputfield_honbun01Select02;
    public InputField inputfield_honbun01Select02_SelectText;
    public InputField inputfield_honbun01Select02_Trust;
    public InputFieldCustom inputfield_honbun01Select03;
    public InputField inputfield_honbun01Select03_SelectText;
    public InputField inputfield_honbun01Select03_Trust;
    public InputFieldCustom inputfield_honbun02Select01;
    public InputField inputfield_honbun02Select01_SelectText;
    public InputField inputfield_honbun02Select01_Trust;
    public InputFieldCustom inputfield_honbun02Select02;
    public InputField inputfield_honbun02Select02_SelectText;
    public InputField inputfield_honbun02Select02_Trust;
    public InputFieldCustom inputfield_honbun02Select03;
    public InputField inputfield_honbun02Select03_SelectText;
    public InputField inputfield_honbun02Select03_Trust;
    public InputFieldCustom inputfield_gouryu;
    /// <summary>
    /// Its selected index is stored directly as StoryData.ticket, and it is set back from that int
    /// when a record is loaded.
    /// </summary>
    public Dropdown dropdown_ticket;
    /// <summary>
    /// Index 0 means body 1 has no choices and index 1 means it has them. HonbunSelectCheck hides
    /// or shows the choice panels from it, and PreView writes choice markup only when it is 1.
    /// </summary>
    public Dropdown dropdown_honbun01Select;
    public Dropdown dropdown_honbun02Select;
    /// <summary>
    /// Busy flag shared by TestGetImage, PushImageDataProcessing and PushProcessing. Each of them
    /// returns at once while it is set and clears it again before finishing.
    /// </summary>
    bool isProcessing = false;
    /// <summary>
    /// Holds the last image fetched by TestGetImage and is kept between calls, so a failed fetch
    /// leaves any earlier texture in place.
    /// </summary>
    Texture2D tex;

    //ADVから飛んで戻ってきた時に使う。
    //保存用
    public static StoryData static_data;
    /// <summary>
    /// Script text built by PreView. It is static, so it outlives the switch to the Main scene.
    /// </summary>
    public static string scenarioText;
    /// <summary>
    /// Index of the scenario dropdown saved by PreView. GetScenarioList selects it again after
    /// rebuilding the options.
    /// </summary>
    public static int dropdownValue;
    /// <summary>
    /// The bak_ statics mirror every form field at the moment PreView leaves the scene, and
    /// GetScenarioData copies them back while ADVManager.BoolDic["StoryManager"] is true. Trust
    /// values are kept as raw text, so input that would not parse comes back exactly as it was
    /// typed.
    /// </summary>
    public static string bak_text_id;
    public static string bak_inputfield_title;
    public static string bak_inputfield_stage;
    public static string bak_inputfield_storyNo;
    public static int bak_dropdown_ticket;
    public static string bak_inputfield_arasuzi01;
    public static string bak_inputfield_honbun01;
    public static string bak_inputfield_arasuzi02;
    public static string bak_inputfield_honbun02;
    public static int bak_dropdown_honbun01Select;
    public static string bak_inputfield_honbun01Select01;
    public static string bak_inputfield_honbun01Select01_SelectText;
    public static string bak_inputfield_honbun01Select01_Trust;
    public static string bak_inputfield_honbun01Select02;
    public static string bak_inputfield_honbun01Select02_SelectText;
    public static string bak_inputfield_honbun01Select02_Trust;
    public static string bak_inputfield_honbun01Select03;
    public static string bak_inputfield_honbun01Select03_SelectText;
    public static string bak_inputfield_honbun01Select03_Trust;
    public static int bak_dropdown_honbun02Select;
    public static string bak_inputfield_honbun02Select01;
    public static string bak_inputfield_honbun02Select01_SelectText;
    public static string bak_inputfield_honbun02Select01_Trust;
    public static string bak_inputfield_honbun02Select02;
    public static string bak_inputfield_honbun02Select02_SelectText;
    public static string bak_inputfield_honbun02Select02_Trust;
    public static string bak_inputfield_honbun02Select03;
    public static string bak_inputfield_honbun02Select03_SelectText;
    public static string bak_inputfield_honbun02Select03_Trust;
    public static string bak_inputfield_gouryu;


    /// <summary>
    /// Holds several StoryData records in one list field.
    /// </summary>
    [System.Serializable]
    public class StoryDataList
    {
        public List<StoryData> data = new List<StoryData>();
    }

    /// <summary>
    /// One story event, as uploaded by PushProcessing and read back by GetScenarioData. JsonMapper
    /// maps its public fields by name, so renaming a field changes the JSON keys and stops older
    /// files from filling it.
    /// </summary>
    [System.Serializable]
    public class StoryData
    {
        public string id;
        /// <summary>
        /// Built as "1_" + stage + "_" + storyNo from the parsed numbers, so stage 2 and storyNo 3
        /// give "1_2_3".
        /// </summary>
        public string management_id;
        public string title;
        public string targetChara;  //誰の
        public int ticket;  //何枚のチケットを消費して開放されるか
        public int stage;   //何ステージ目か (アズマのステージ2のとき・・・ 2)
        public int storyNo; //ステージのどこの会話イベントか (アズマのステージ2のとき・・・０(ステージ開始会話)orX(途中会話)orX(選択肢後会話)orY(ステージ終了会話))
        public string arasuzi01;    //あらすじ１
        public string honbun01;     //本文１
        public string arasuzi02;    //あらすじ２
        public string honbun02;     //本文２
        /// <summary>
        /// Copied from the body 1 choice dropdown index: 0 for no choices, 1 for choices.
        /// </summary>
        public int honbun01Select;  //本文１に選択肢があるか
        public string honbun01Select01;   //選択肢１の中身
        public string honbun01Select01_SelectText;    //選択肢１の選択肢文
        public int honbun01Select01_Trust;    //選択肢１の影響度
        public string honbun01Select02;   //選択肢２の中身
        public string honbun01Select02_SelectText;    //選択肢２の選択肢文
        public int honbun01Select02_Trust;    //選択肢２の影響度
        public string honbun01Select03;   //選択肢３の中身
        public string honbun01Select03_SelectText;    //選択肢３の選択肢文
        public int honbun01Select03_Trust;    //選択肢３の影響度
        public int honbun02Select;  //本文２に選択肢があるか
        public string honbun02Select01;   //選択肢１の中身
        public string honbun02Select01_SelectText;    //選択肢１の選択肢文
        public int honbun02Select01_Trust;    //選択肢１の影響度
        public string honbun02Select02;   //選択肢２の中身
        public string honbun02Select02_SelectText;    //選択肢２の選択肢文
        public int honbun02Select02_Trust;    //選択肢２の影響度
        public string honbun02Select03;   //選択肢３の中身
        public string honbun02Select03_SelectText;    //選択肢３の選択肢文
        public int honbun02Select03_Trust;    //選択肢３の影響度
        public string gouryu;   //合流後の本文
        public List<SelectData> selectData01;
        public List<SelectData> selectData02;
    }

    /// <summary>
    /// One choice as a trio: the button label, its trust value and the text shown after it is
    /// picked.
    /// </summary>
    [System.Serializable]
    public class SelectData
    {
        public string selectText;   //選択肢の文
        public int trust;   //影響度
        public string text;    //選択肢の中身
    }



    // Use this for initialization
    //初期化処理
    void Start()
    {
        // This runs before GetScenarioList, so on a return from preview the bak_ statics can still
        // overwrite what is copied in here.
        if (static_data != null)
        {
            InitStoryManager();
        }
        bool flag = false;
        // TryGetValue leaves flag false when the key is missing, and the key is then created so
        // the later direct reads of BoolDic["StoryManager"] in this class find it. An existing
        // true value is left alone so that GetScenarioList can restore the form.
        ADVManager.BoolDic.TryGetValue("StoryManager", out flag);
        if (!flag)
        {
            ADVManager.BoolDic["StoryManager"] = false;
        }

        // Fills the scenario dropdown and, after a preview, restores the form. It waits for the
        // server response before Start returns.
        GetScenarioList();
    }

    void Awake()
    {
        // Sets a fixed 1280x720 windowed mode in Awake, which runs before Start.
        Screen.SetResolution(1280, 720, false);
    }

    // Update is called once per frame
    //更新処理
    void Update()
    {
        // Rebuilt from scratch each frame. With stage "2" and story number "3" it reads "1_2_3",
        // and with stage empty and story number "3" it reads "1_3". PushProcessing builds its own
        // id, where an empty field parses to 0, so the same form uploads "1_0_3".
        text_Managementid.text = "1";
        if (inputfield_stage.text != string.Empty)
        {
            text_Managementid.text += "_" + inputfield_stage.text;
        }
        if (inputfield_storyNo.text != string.Empty)
        {
            text_Managementid.text += "_" + inputfield_storyNo.text;
        }
    }
    /// <summary>
    /// Copies a record handed over in static_data into the form. Only Start calls it, and only when
    /// static_data is set.
    /// </summary>
    void InitStoryManager()
    {
        text_id.text = static_data.id;
        text_Managementid.text = static_data.management_id;
        inputfield_title.text = static_data.title;
        inputfield_stage.text = static_data.stage.ToString();
        inputfield_storyNo.text = static_data.storyNo.ToString();
        inputfield_arasuzi01.text = static_data.arasuzi01;
        inputfield_arasuzi02.text = static_data.arasuzi02;
        inputfield_honbun01.text = static_data.honbun01;
        inputfield_honbun01Select01.text = static_data.honbun01Select01;
        inputfield_honbun01Select01_SelectText.text = static_data.honbun01Select01_SelectText;
        inputfield_honbun01Select01_Trust.text = static_data.honbun01Select01_Trust.ToString();
        inputfield_honbun01Select02.text = static_data.honbun01Select02;
        inputfield_honbun01Select02_SelectText.text = static_data.honbun01Select02_SelectText;
        inputfield_honbun01Select02_Trust.text = static_data.honbun01Select02_Trust.ToString();
        inputfield_honbun01Select03.text = static_data.honbun01Select03;
        inputfield_honbun01Select03_SelectText.text = static_data.honbun01Select03_SelectText;
        inputfield_honbun01Select03_Trust.text = static_data.honbun01Select03_Trust.ToString();
        inputfield_honbun02.text = static_data.honbun02;
        inputfield_honbun02Select01.text = static_data.honbun02Select01;
        inputfield_honbun02Select01_SelectText.text = static_data.honbun02Select01_SelectText;
        inputfield_honbun02Select01_Trust.text = static_data.honbun02Select01_Trust.ToString();
        inputfield_honbun02Select02.text = static_data.honbun02Select02;
        inputfield_honbun02Select02_SelectText.text = static_data.honbun02Select02_SelectText;
        inputfield_honbun02Select02_Trust.text = static_data.honbun02Select02_Trust.ToString();
        inputfield_honbun02Select03.text = static_data.honbun02Select03;
        inputfield_honbun02Select03_SelectText.text = static_data.honbun02Select03_SelectText;
        inputfield_honbun02Select03_Trust.text = static_data.honbun02Select03_Trust.ToString();
        inputfield_gouryu.text = static_data.gouryu;
        // The stored ints are dropdown indices, so they go straight back as selections.
        dropdown_ticket.value = static_data.ticket;
        dropdown_honbun01Select.value = static_data.honbun01Select;
        dropdown_honbun02Select.value = static_data.honbun02Select;
        // Cleared so the handed-over record is applied only once and a later start of this scene
        // does not apply it again.
        static_data = null;
    }

    //バトルシーン用の画像取得処理
    IEnumerator TestGetImage()
    {
        // While another coroutine holds the busy flag, this returns without touching tex or the
        // sprite.
        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;
        WWWForm form = new WWWForm();
        // Asks GetImageData.php for a fixed file name. The whole response body is then treated as
        // raw image bytes.
        form.AddField("filename", "test.png");
        UnityWebRequest www2 = UnityWebRequest.Post(Setting.phpURL + "GetImageData.php", form);
        // Send starts the request, and the coroutine resumes only when the request has completed.
        yield return www2.Send();
        Debug.Log(www2.downloadHandler.text.Length);
        // Decoding happens only when there is a body and neither an HTTP nor a network error.
        if (www2.downloadHandler.data != null && !www2.isHttpError && !www2.isNetworkError)
        {

            // Reads bytes 16 to 19 as a big-endian width and bytes 20 to 23 as the height. For
            // example, bytes 0,0,5,0 give ((0*256+0)*256+5)*256+0 = 1280. The body must be at
            // least 24 bytes long for these reads.
            int pw = 16;
            int w = 0;
            for (int i = 0; i < 4; ++i)
            {
                w = w * 256 + www2.downloadHandler.data[pw++];
            }
            int h = 0;
            for (int i = 0; i < 4; ++i)
            {
                h = h * 256 + www2.downloadHandler.data[pw++];
            }
            // LoadImage resizes the texture to the decoded image, so the size read above only sets
            // the first allocation.
            tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
            tex.LoadImage(www2.downloadHandler.data);
        }
        // If no image arrived, tex stays as it was, possibly null, and SpriteFromTexture2D then
        // returns null.
        inputfield_honbun01.GetComponent<Image>().sprite = SpriteFromTexture2D(tex);
        // Sizes the body field's Image to the sprite's pixel size. When the sprite is null,
        // nothing is shown.
        inputfield_honbun01.GetComponent<Image>().SetNativeSize();
        isProcessing = false;
    }

    //管理ページへpushボタンをおした
    public void PushStoryText()
    {
        // Button handler. The coroutine checks the busy flag itself, so repeated presses during an
        // upload do nothing.
        StartCoroutine(PushProcessing());
    }

    //画像保存のためのボタンイベント
    public void PushImageData()
    {
        // Button handler for the image upload. Like PushStoryText, it only starts the coroutine.
        StartCoroutine(PushImageDataProcessing());
    }

    //行うべき処理
    IEnumerator PushImageDataProcessing()
    {
        // Checked before fetching, so the fetch and upload never start while a story upload is
        // running.
        if (isProcessing)
        {
            yield break;
        }
        //アップロードする画像をサーバーから取得する
        yield return TestGetImage();
        // TestGetImage ran to completion on the line above and set and cleared isProcessing
        // itself, which is why this coroutine sets the flag only afterwards. If that fetch failed,
        // tex may still hold an image from an earlier run and is uploaded again.
        if (tex == null)
        {
            // No image to send.
            yield break;
        }
        isProcessing = true;
        string fileName = @"test.png";

        // Encodes the texture's pixels to PNG afresh, so the uploaded bytes come from the decoded
        // image and not from the downloaded file.
        var postData = tex.EncodeToPNG();

        WWWForm form = new WWWForm();
        // Sent as the multipart field "file" under the fixed name test.png, with a PNG content
        // type.
        form.AddBinaryData("file", postData, fileName, "image/png");

        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "UpLoadPNG.php", form);
        yield return www.Send();

        // Only an HTTP error status is logged as a failure here. Every outcome reaches the line
        // that clears the busy flag.
        if (www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log(www.responseCode);
            Debug.Log(www.downloadHandler.text);
        }
        isProcessing = false;
    }

    //登録処理自体
    IEnumerator PushProcessing()
    {
        // Refuses to start while another upload or image fetch holds the flag, so a double click
        // sends a single record.
        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;

        StoryData storyData = new StoryData();
        // An empty id marks a new record. The server's count script returns the new id as plain
        // text, and that text is used unchanged in the record and in the file name.
        if (text_id.text == string.Empty)
        {
            //idを取得。idの数だけカウントしてる。
            UnityWebRequest www_getID = UnityWebRequest.Get(Setting.phpURL + "NewScenarioDataRegistrationCount.php");
            yield return www_getID.Send();
            if (www_getID.isHttpError)
            {
                Debug.Log(www_getID.error);
                // Releases the flag before leaving, so the user can press the button again.
                isProcessing = false;
                yield break;
            }
            else
            {
                Debug.Log(www_getID.responseCode);
                Debug.Log(www_getID.downloadHandler.text);
                storyData.id = www_getID.downloadHandler.text;
            }
        }
        else
        {   //変更ならidを変えない。
            // Editing an existing record keeps its id, so the upload reuses the same file name.
            storyData.id = text_id.text;
        }

        //作成するファイル名を"ScenarioDataRegistration_"+ID+".json"にする。
        string fileName = "ScenarioDataRegistration_" + storyData.id + ".json";


        // temp is reused for every parse. int.TryParse sets it to 0 on failure, so an empty or
        // non-numeric field such as stage "abc" is stored as 0.
        int temp;
        storyData.title = inputfield_title.text;
        int.TryParse(inputfield_stage.text, out temp);
        storyData.stage = temp;
        int.TryParse(inputfield_storyNo.text, out temp);
        storyData.storyNo = temp;
        storyData.ticket = dropdown_ticket.value;
        storyData.arasuzi01 = inputfield_arasuzi01.text;
        storyData.arasuzi02 = inputfield_arasuzi02.text;
        storyData.honbun01 = inputfield_honbun01.text;
        storyData.honbun01Select = dropdown_honbun01Select.value;
        storyData.honbun01Select01 = inputfield_honbun01Select01.text;
        storyData.honbun01Select01_SelectText = inputfield_honbun01Select01_SelectText.text;
        int.TryParse(inputfield_honbun01Select01_Trust.text, out temp);
        storyData.honbun01Select01_Trust = temp;
        storyData.honbun01Select02 = inputfield_honbun01Select02.text;
        storyData.honbun01Select02_SelectText = inputfield_honbun01Select02_SelectText.text;
        int.TryParse(inputfield_honbun01Select02_Trust.text, out temp);
        storyData.honbun01Select02_Trust = temp;
        storyData.honbun01Select03 = inputfield_honbun01Select03.text;
        storyData.honbun01Select03_SelectText = inputfield_honbun01Select03_SelectText.text;
        int.TryParse(inputfield_honbun01Select03_Trust.text, out temp);
        storyData.honbun01Select03_Trust = temp;
        storyData.honbun02 = inputfield_honbun02.text;
        storyData.honbun02Select = dropdown_honbun02Select.value;
        storyData.honbun02Select01 = inputfield_honbun02Select01.text;
        storyData.honbun02Select01_SelectText = inputfield_honbun02Select01_SelectText.text;
        int.TryParse(inputfield_honbun02Select01_Trust.text, out temp);
        storyData.honbun02Select01_Trust = temp;
        storyData.honbun02Select02 = inputfield_honbun02Select02.text;
        storyData.honbun02Select02_SelectText = inputfield_honbun02Select02_SelectText.text;
        int.TryParse(inputfield_honbun02Select02_Trust.text, out temp);
        storyData.honbun02Select02_Trust = temp;
        storyData.honbun02Select03 = inputfield_honbun02Select03.text;
        storyData.honbun02Select03_SelectText = inputfield_honbun02Select03_SelectText.text;
        int.TryParse(inputfield_honbun02Select03_Trust.text, out temp);
        storyData.honbun02Select03_Trust = temp;
        storyData.gouryu = inputfield_gouryu.text;
        // Derived from the parsed numbers rather than the on-screen text, so stage "" and storyNo
        // "3" give "1_0_3", not the "1_3" that Update shows.
        storyData.management_id = "1" + "_" + storyData.stage.ToString() + "_" + storyData.storyNo.ToString();

        //上までで入力された値をjsonに変換する。
        string json = JsonMapper.ToJson(storyData);
        // Regex.Unescape affects only the logged copy. The posted bytes come from json unchanged.
        Debug.Log(Regex.Unescape(json));
        // The UTF-8 bytes of the JSON become the body of the multipart file.
        var postData = System.Text.Encoding.UTF8.GetBytes(json);

        //idのファイル名でjsonを記憶させるっぽい。
        WWWForm form = new WWWForm();
        // The file name carries the id, so id "12" gives ScenarioDataRegistration_12.json. The
        // content type string is sent exactly as written.
        form.AddBinaryData("file", postData, fileName, "scenario/json");

        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "upload.php", form);
        yield return www.Send();

        if (www.isHttpError || www.isNetworkError)
        {
            Debug.Log(www.error);
            // The editor stays open with what was typed, so the user can send it again.
            isProcessing = false;
            yield break;
        }
        else
        {
            Debug.Log(www.responseCode);
            Debug.Log(www.downloadHandler.text);
        }
        // Cleared before the scene change.
        isProcessing = false;
        // Goes to the story list only after an upload with no error. On failure the coroutine
        // returned above and the form stays open.
        SceneManager.LoadScene("StoryList");
    }


    //シナリオ選択のドロップダウンを更新
    public void GetScenarioList()
    {
        // Fetches a JSON array of file paths and rebuilds the dropdown as an empty entry followed
        // by each file name. Each name without its extension is mapped to its array index in
        // ADVManager.ScenarioID. For example, ["a/s1.json","a/s2.json"] gives the options "",
        // "s1.json" and "s2.json", with s1→0 and s2→1, so each option's index is one more than its
        // stored value.
        UnityWebRequest www = UnityWebRequest.Get(Setting.phpURL + "GetScenarioList.php");
        // Send returns at once, and the loop below waits on isDone. This method therefore returns
        // only after the response has arrived, and the frame is held until then.
        www.Send();
        while (!www.isDone) { }
        // The response must be a JSON array of strings for this conversion.
        string[] scenarioList = JsonMapper.ToObject<string[]>(www.downloadHandler.text);
        //最初に一度ドロップダウンの項目をクリアする
        dropdown.options.Clear();
        //シナリオのファイル名を保存するディクショナリももう一度クリアする
        ADVManager.ScenarioID.Clear();
        //最初に空白を入れて、ADVに返した時、シナリオが無い状態にする。
        dropdown.options.Add(new Dropdown.OptionData() { text = string.Empty });
        if (ADVManager.ScenarioID.Count == 0)
        {
            for (int i = 0; i < scenarioList.Length; i++)
            {
                dropdown.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(scenarioList[i]) });
                ADVManager.ScenarioID.Add(Path.GetFileNameWithoutExtension(Path.GetFileName(scenarioList[i])), i);
            }
        }
        else
        {
            for (int i = 0; i < scenarioList.Length; i++)
            {
                dropdown.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(scenarioList[i]) });
            }
        }
        // Runs only on a return from preview with the empty entry saved as selected. It clears
        // ADVManager.scenario and removes the Tmp_Scenario key that PreView may have added, then
        // restores the form from the bak_ statics through GetScenarioData, which also resets the
        // flag.
        if (dropdownValue == 0 && ADVManager.BoolDic["StoryManager"])
        {
            ADVManager.scenario = string.Empty;
            ADVManager.ScenarioID.Remove("Tmp_Scenario");
            GetScenarioData();
        }
        // Setting value after the options are rebuilt selects the index PreView saved. Unity's
        // Dropdown raises its value-changed event when the new value differs from the current one.
        dropdown.RefreshShownValue();
        dropdown.value = dropdownValue;
    }

    /// <summary>
    /// Follows the same steps as GetScenarioList, but it yields on the request, so the frame is not
    /// held while it waits.
    /// </summary>
    public IEnumerator GetScenarioListCoroutine()
    {
        UnityWebRequest www = UnityWebRequest.Get(Setting.phpURL + "GetScenarioList.php");
        yield return www.Send();
        string[] scenarioList = JsonMapper.ToObject<string[]>(www.downloadHandler.text);
        //最初に一度ドロップダウンの項目をクリアする
        dropdown.options.Clear();
        //シナリオのファイル名を保存するディクショナリももう一度クリアする
        ADVManager.ScenarioID.Clear();
        //最初に空白を入れて、ADVに返した時、シナリオが無い状態にする。
        dropdown.options.Add(new Dropdown.OptionData() { text = string.Empty });
        if (ADVManager.ScenarioID.Count == 0)
        {
            for (int i = 0; i < scenarioList.Length; i++)
            {
                dropdown.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(scenarioList[i]) });
                ADVManager.ScenarioID.Add(Path.GetFileNameWithoutExtension(Path.GetFileName(scenarioList[i])), i);
            }
        }
        else
        {
            for (int i = 0; i < scenarioList.Length; i++)
            {
                dropdown.options.Add(new Dropdown.OptionData() { text = Path.GetFileName(scenarioList[i]) });
            }
        }
        if (dropdownValue == 0 && ADVManager.BoolDic["StoryManager"])
        {
            ADVManager.scenario = string.Empty;
            ADVManager.ScenarioID.Remove("Tmp_Scenario");
            GetScenarioData();
        }
        dropdown.RefreshShownValue();
        dropdown.value = dropdownValue;
    }

    //シナリオ選択のドロップダウンにより、内容の更新
    public void GetScenarioData()
    {
        // There is nothing to load when the empty entry is shown, unless the form is being
        // restored after a preview. This early return also skips the scroll reset at the end.
        if (dropdown.captionText.text == string.Empty && !ADVManager.BoolDic["StoryManager"])
        {
            return;
        }
        //シナリオボタンが飛ばしてきた時は呼ばない
        if (!ADVManager.BoolDic["StoryManager"])
        {
            // Posts the caption's file name to GetScenarioData.php and waits in a loop on isDone,
            // as GetScenarioList does.
            WWWForm form = new WWWForm();
            form.AddField("filename", Path.GetFileName((dropdown.captionText.text)));
            UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "GetScenarioData.php", form);
            www.Send();
            while (!www.isDone) { }
            // When the result is null, the form is left as it was.
            StoryData storyData = JsonMapper.ToObject<StoryData>(www.downloadHandler.text);
            if (storyData != null)
            {
                inputfield_title.text = storyData.title;
                inputfield_stage.text = storyData.stage.ToString();
                inputfield_storyNo.text = storyData.storyNo.ToString();
                inputfield_arasuzi01.text = storyData.arasuzi01;
                inputfield_arasuzi02.text = storyData.arasuzi02;
                inputfield_honbun01.text = storyData.honbun01;
                inputfield_honbun01Select01.text = storyData.honbun01Select01;
                inputfield_honbun01Select01_SelectText.text = storyData.honbun01Select01_SelectText;
                inputfield_honbun01Select01_Trust.text = storyData.honbun01Select01_Trust.ToString();
                inputfield_honbun01Select02.text = storyData.honbun01Select02;
                inputfield_honbun01Select02_SelectText.text = storyData.honbun01Select02_SelectText;
                inputfield_honbun01Select02_Trust.text = storyData.honbun01Select02_Trust.ToString();
                inputfield_honbun01Select03.text = storyData.honbun01Select03;
                inputfield_honbun01Select03_SelectText.text = storyData.honbun01Select03_SelectText;
                inputfield_honbun01Select03_Trust.text = storyData.honbun01Select03_Trust.ToString();
                inputfield_honbun02.text = storyData.honbun02;
                inputfield_honbun02Select01.text = storyData.honbun02Select01;
                inputfield_honbun02Select01_SelectText.text = storyData.honbun02Select01_SelectText;
                inputfield_honbun02Select01_Trust.text = storyData.honbun02Select01_Trust.ToString();
                inputfield_honbun02Select02.text = storyData.honbun02Select02;
                inputfield_honbun02Select02_SelectText.text = storyData.honbun02Select02_SelectText;
                inputfield_honbun02Select02_Trust.text = storyData.honbun02Select02_Trust.ToString();
                inputfield_honbun02Select03.text = storyData.honbun02Select03;
                inputfield_honbun02Select03_SelectText.text = storyData.honbun02Select03_SelectText;
                inputfield_honbun02Select03_Trust.text = storyData.honbun02Select03_Trust.ToString();
                inputfield_gouryu.text = storyData.gouryu;
                // The stored ticket and choice values are dropdown indices, so they select the
                // matching options directly.
                dropdown_ticket.value = storyData.ticket;
                dropdown_honbun01Select.value = storyData.honbun01Select;
                dropdown_honbun02Select.value = storyData.honbun02Select;
            }
        }
        //ADVから飛んで帰ってきた場合
        if (ADVManager.BoolDic["StoryManager"])
        {
            // Restores the form exactly as PreView saved it, including text_id and the trust
            // fields as raw text.
            text_id.text = bak_text_id;
            inputfield_title.text = bak_inputfield_title;
            inputfield_stage.text = bak_inputfield_stage;
            inputfield_storyNo.text = bak_inputfield_storyNo;
            inputfield_arasuzi01.text = bak_inputfield_arasuzi01;
            inputfield_arasuzi02.text = bak_inputfield_arasuzi02;
            inputfield_honbun01.text = bak_inputfield_honbun01;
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
            inputfield_honbun02.text = bak_inputfield_honbun02;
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
            inputfield_gouryu.text = bak_inputfield_gouryu;
            dropdown_ticket.value = bak_dropdown_ticket;
            //使ったら戻しておく
            ADVManager.BoolDic["StoryManager"] = false;
        }

        // Runs after both the server load and the restore path, and moves the body 1 field's
        // scroll bar to 1 and refreshes its list.
        inputfield_honbun01.SetScrollBarValue(1);
        inputfield_honbun01.ScrollListUpdate();
    }

    //シナリオ選択のドロップダウンにより、内容の更新
    public IEnumerator GetScenarioDataCoroutine()
    {
        // Follows the same logic as GetScenarioData, but yields on the request instead of waiting
        // in a loop.
        if (dropdown.captionText.text == string.Empty && !ADVManager.BoolDic["StoryManager"])
        {
            yield break;
        }
        //シナリオボタンが飛ばしてきた時は呼ばない
        if (!ADVManager.BoolDic["StoryManager"])
        {
            WWWForm form = new WWWForm();
            form.AddField("filename", Path.GetFileName((dropdown.captionText.text)));
            UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "GetScenarioData.php", form);
            yield return www.Send();
            StoryData storyData = JsonMapper.ToObject<StoryData>(www.downloadHandler.text);
            if (storyData != null)
            {
                inputfield_title.text = storyData.title;
                inputfield_stage.text = storyData.stage.ToString();
                inputfield_storyNo.text = storyData.storyNo.ToString();
                inputfield_arasuzi01.text = storyData.arasuzi01;
                inputfield_arasuzi02.text = storyData.arasuzi02;
                inputfield_honbun01.text = storyData.honbun01;
                inputfield_honbun01Select01.text = storyData.honbun01Select01;
                inputfield_honbun01Select01_SelectText.text = storyData.honbun01Select01_SelectText;
                inputfield_honbun01Select01_Trust.text = storyData.honbun01Select01_Trust.ToString();
                inputfield_honbun01Select02.text = storyData.honbun01Select02;
                inputfield_honbun01Select02_SelectText.text = storyData.honbun01Select02_SelectText;
                inputfield_honbun01Select02_Trust.text = storyData.honbun01Select02_Trust.ToString();
                inputfield_honbun01Select03.text = storyData.honbun01Select03;
                inputfield_honbun01Select03_SelectText.text = storyData.honbun01Select03_SelectText;
                inputfield_honbun01Select03_Trust.text = storyData.honbun01Select03_Trust.ToString();
                inputfield_honbun02.text = storyData.honbun02;
                inputfield_honbun02Select01.text = storyData.honbun02Select01;
                inputfield_honbun02Select01_SelectText.text = storyData.honbun02Select01_SelectText;
                inputfield_honbun02Select01_Trust.text = storyData.honbun02Select01_Trust.ToString();
                inputfield_honbun02Select02.text = storyData.honbun02Select02;
                inputfield_honbun02Select02_SelectText.text = storyData.honbun02Select02_SelectText;
                inputfield_honbun02Select02_Trust.text = storyData.honbun02Select02_Trust.ToString();
                inputfield_honbun02Select03.text = storyData.honbun02Select03;
                inputfield_honbun02Select03_SelectText.text = storyData.honbun02Select03_SelectText;
                inputfield_honbun02Select03_Trust.text = storyData.honbun02Select03_Trust.ToString();
                inputfield_gouryu.text = storyData.gouryu;
                dropdown_ticket.value = storyData.ticket;
                dropdown_honbun01Select.value = storyData.honbun01Select;
                dropdown_honbun02Select.value = storyData.honbun02Select;
            }
        }
        //ADVから飛んで帰ってきた場合
        if (ADVManager.BoolDic["StoryManager"])
        {
            text_id.text = bak_text_id;
            inputfield_title.text = bak_inputfield_title;
            inputfield_stage.text = bak_inputfield_stage;
            inputfield_storyNo.text = bak_inputfield_storyNo;
            inputfield_arasuzi01.text = bak_inputfield_arasuzi01;
            inputfield_arasuzi02.text = bak_inputfield_arasuzi02;
            inputfield_honbun01.text = bak_inputfield_honbun01;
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
            inputfield_honbun02.text = bak_inputfield_honbun02;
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
            inputfield_gouryu.text = bak_inputfield_gouryu;
            dropdown_ticket.value = bak_dropdown_ticket;
            //使ったら戻しておく
            ADVManager.BoolDic["StoryManager"] = false;
        }
        inputfield_honbun01.SetScrollBarValue(1);
        inputfield_honbun01.ScrollListUpdate();
    }

    //プレビュー
    public void PreView()
    {
        //ADVから飛んで帰ってきた場合の再現用
        bak_text_id = text_id.text;
        // Every field is saved before anything else, so GetScenarioData can rebuild the form when
        // this scene is loaded again after the preview.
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
        // Also keeps the scenario dropdown's index, for GetScenarioList to select again.
        dropdownValue = dropdown.value;

        // Builds a script from the form. Labels end in "|", each body is followed by seladd lines
        // and a [select] when its dropdown is 1, and each choice label then jumps on with [next].
        // For example, body 1 "A" with only choice 1 filled, label "Yes" and text "B", gives
        // "*honbun01|\nA\n[seladd text=\"Yes\"
        // target=*select01_01]\n[select]\n*select01_01|\n\nB\n[next target=*honbun02]\n", followed
        // by "\n*honbun02|\n" and the rest.
        scenarioText = "*honbun01|\n";
        scenarioText += inputfield_honbun01.text;
        if (dropdown_honbun01Select.value == 1)
        {
            // A choice is included when its body text is non-empty. The label text is not checked,
            // so an empty label still produces a seladd line.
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

            // Written whenever the dropdown is 1, even when all three choice texts are empty.
            scenarioText += "[select]\n";

            if (inputfield_honbun01Select01.text != string.Empty)
            {
                scenarioText += "*select01_01|\n\n";
                scenarioText += inputfield_honbun01Select01.text + "\n";
                // Every body 1 choice jumps to *honbun02, where the branches meet again.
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
        // Written whether or not body 1 had choices, so without choices the text runs straight
        // from body 1 into the body 2 label.
        scenarioText += "\n*honbun02|\n";
        scenarioText += inputfield_honbun02.text;
        if (dropdown_honbun02Select.value == 1)
        {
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
                // Every body 2 choice rejoins at *gouryu.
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
        // The merge label and its text close the script, with no jump after them.
        scenarioText += "\n*gouryu|\n";
        scenarioText += inputfield_gouryu.text;

        // The dropdown caption becomes the scenario name. With the empty entry selected, the name
        // Tmp_Scenario is registered in ScenarioID with 9999, and GetScenarioList removes that key
        // on the way back.
        ADVManager.scenario = dropdown.captionText.text;
        if (ADVManager.scenario == null || ADVManager.scenario == string.Empty)
        {
            ADVManager.scenario = "Tmp_Scenario";
            ADVManager.ScenarioID[ADVManager.scenario] = 9999;
        }
        // These flags are set before the asynchronous load, so they are in place when the Main
        // scene starts. StoryManager set to true is what makes this scene restore the form when it
        // is loaded again.
        ADVManager.BoolDic["isNormalPlay()"] = false;
        ADVManager.BoolDic["ScriptWork"] = false;
        ADVManager.BoolDic["StoryManager"] = true;
        SceneManager.LoadSceneAsync("Main");
    }

    /// <summary>
    /// Follows the same save-and-launch sequence as PreView(), but uses the given field's text as
    /// the script unchanged instead of assembling one from the form.
    /// </summary>
    public void PreView(InputFieldCustom inputfield)
    {

        //ADVから飛んで帰ってきた場合の再現用
        bak_text_id = text_id.text;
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

        // No labels or choice markup are added, so the field must already hold a complete script.
        scenarioText = inputfield.text;

        ADVManager.scenario = dropdown.captionText.text;
        if (ADVManager.scenario == null || ADVManager.scenario == string.Empty)
        {
            ADVManager.scenario = "Tmp_Scenario";
            ADVManager.ScenarioID[ADVManager.scenario] = 9999;
        }
        ADVManager.BoolDic["isNormalPlay()"] = false;
        ADVManager.BoolDic["ScriptWork"] = false;
        ADVManager.BoolDic["StoryManager"] = true;
        SceneManager.LoadSceneAsync("Main");
    }

    //Spriteの作成
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        // Builds a sprite over the whole texture with its pivot at the bottom-left corner
        // (Vector2.zero). It returns null when the texture is null or destroyed, because a Unity
        // object converts to false in both cases.
        Sprite sprite = null;
        if (texture)
        {
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return sprite;
    }

    //Spriteの作成
    public Sprite SpriteFromFile(string path)
    {
        // Loads the file into a texture and wraps it in a sprite. It returns null when the file
        // does not exist.
        Sprite sprite = null;
        Texture2D texture = Texture2DFromFile(path);
        if (texture)
        {
            sprite = SpriteFromTexture2D(texture);
        }
        texture = null;
        return sprite;
    }

    /// <summary>
    /// Reads the file's bytes and sizes a texture from the big-endian width at bytes 16 to 19 and
    /// the height at bytes 20 to 23, using the same arithmetic as TestGetImage. LoadImage then
    /// decodes the bytes. It returns null when the file does not exist, and the file must be at
    /// least 24 bytes long for the size reads.
    /// </summary>
    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D tex2d = null;
        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fileStream);
            // Reads the whole file in one call, using the stream's length as the byte count.
            byte[] b = bin.ReadBytes((int)bin.BaseStream.Length);
            // The reader and the stream are closed before decoding, so the file is no longer held
            // open while LoadImage runs.
            bin.Close();
            fileStream.Dispose();
            fileStream = null;
            if (b != null)
            {
                //横幅をbyte配列から取ってきます。
                int pw = 16;
                int w = 0;
                for (int i = 0; i < 4; ++i)
                {
                    w = w * 256 + b[pw++];
                }
                //高さをbyte配列から取ってきます。
                int h = 0;
                for (int i = 0; i < 4; ++i)
                {
                    h = h * 256 + b[pw++];
                }
                //テクスチャサイズに横幅高さを記入し、画像を読み込みます。
                tex2d = new Texture2D(w, h, TextureFormat.RGBA32, false);
                tex2d.LoadImage(b);
            }
            b = null;
        }
        return tex2d;
    }

    //本文1の選択を2だとするが、一旦選択しないことも考慮して0,1を選択させる
    public void HonbunSelectCheck()
    {
        // Index 0 hides and index 1 shows the parent panels of the three body 1 choices. Any other
        // index leaves them as they are, and the same is then done for body 2.
        int index = dropdown_honbun01Select.value;
        switch (index)
        {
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

        index = dropdown_honbun02Select.value;
        switch (index)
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

    //物語リストに戻る
    public void ReturnStoryList()
    {
        // Loads the list scene without uploading and without updating the bak_ statics, so edits
        // that were not sent exist only in this scene's UI.
        SceneManager.LoadScene("StoryList");
    }
}
