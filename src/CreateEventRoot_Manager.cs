/*
 * Edits one event-route registration record and uploads it as a JSON file to the server under
 * Setting.phpURL. When another scene has put a record in static_data before this scene starts,
 * Start copies it into the input fields and clears it. On save, a record with no id first gets one
 * from the server; then the fields are read, serialized with LitJson and posted as a file. A
 * successful upload loads the EventRoute_List scene. The sprite and texture helpers load an image
 * file from disk into a Texture2D or Sprite and do not touch the record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine.Rendering;

public class CreateEventRoot_Manager : MonoBehaviour
{
    /// <summary>
    /// Wraps a list of registration records in one serializable object.
    /// </summary>
    [System.Serializable]
    public class EventRoot_RegistrationDataList
    {
        public List<EventRoot_RegistrationData> data = new List<EventRoot_RegistrationData>();
    }

    [System.Serializable]
    public class EventRoot_RegistrationData
    {
        public string id;
        public string management_id;
        public int type;
        public string titleName;
        public int root01_needPoint;
        public int root02_needPoint;
        public int root03_needPoint;
        public string root01_rootid;
        public string root02_rootid;
        public string root03_rootid;
        public string clear_Result;
        /// <summary>
        /// Starts as an empty list, so a record built here never serializes this member as null.
        /// </summary>
        public CreateEventRoot_Scenario_Manager.EventRoot_ScenarioList eventRoot_Scenario_List
                        = new CreateEventRoot_Scenario_Manager.EventRoot_ScenarioList();
    }


    /// <summary>
    /// Handoff slot: set before this scene loads to open the form on an existing record, and
    /// cleared once it has been copied.
    /// </summary>
    public static EventRoot_RegistrationData static_data = null;        //編集用静的データ

    public static int dropdownValue = new int();

    [SerializeField] private Text text_id;
    [SerializeField] private Text text_Managementid;

    [SerializeField] private Dropdown dropdown;

    public InputField inputfield_Managementid;
    public Dropdown dropdown_type;
    public InputField inputfield_titleName;
    public InputField inputfield_root01_needPoint;
    public InputField inputfield_root02_needPoint;
    public InputField inputfield_root03_needPoint;
    public InputField inputfield_root01_rootid;
    public InputField inputfield_root02_rootid;
    public InputField inputfield_root03_rootid;
    public InputField inputfield_clear_Result;


    /// <summary>
    /// Set while an upload runs, so a second press of the add button returns at once instead of
    /// sending the record twice.
    /// </summary>
    private bool isProcessing = false;

    private CreateEventRoot_Scenario_Manager.EventRoot_ScenarioList eventRoot_Scenario_List;

    private Texture2D tex = null;


    void Awake()
    {
        // Fixes the window at 1280x720, not full screen.
        Screen.SetResolution(1280, 720, false);
    }

    void Start()
    {
        //更新時
        if (static_data != null)
        {
            InitEventRoot_Manager();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Copies static_data into the form; type becomes the dropdown index and the three point values
    /// are shown as decimal text.
    /// </summary>
    private void InitEventRoot_Manager()
    {
        // The id goes to a read-only Text, not an input, so saving keeps this id and updates the
        // same record.
        text_id.text = static_data.id;
        inputfield_Managementid.text = static_data.management_id;
        dropdown_type.value = static_data.type;
        inputfield_titleName.text = static_data.titleName;
        inputfield_root01_needPoint.text = static_data.root01_needPoint.ToString();
        inputfield_root02_needPoint.text = static_data.root02_needPoint.ToString();
        inputfield_root03_needPoint.text = static_data.root03_needPoint.ToString();
        inputfield_root01_rootid.text = static_data.root01_rootid;
        inputfield_root02_rootid.text = static_data.root02_rootid;
        inputfield_root03_rootid.text = static_data.root03_rootid;
        inputfield_clear_Result.text = static_data.clear_Result;
        
        // Cleared so that opening this scene again without a new selection gives an empty form.
        static_data = null;
    }

    //追加ボタンで呼び出し
    public void PushEventRoute_Registration()
    {
        StartCoroutine(PushEventRoute_RegistrationProcessing());
    }

    /// <summary>
    /// Every exit path resets isProcessing; returning early without doing so would block all later
    /// saves.
    /// </summary>
    private IEnumerator PushEventRoute_RegistrationProcessing()       //コルーチンで取得待ち制御
    {
        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;
        
        EventRoot_RegistrationData eventRoot_RegistrationData = new EventRoot_RegistrationData();    //jsonのデータ定義

        UnityWebRequest www;

        // An empty id means a new record: the server's response body is used as the id exactly as
        // received.
        if (text_id.text == string.Empty)
        {
            //設定
            www = UnityWebRequest.Get(Setting.phpURL + "NewEventRoute_RegistrationCount.php");        //同じアドレスに存在する「NewEventRoute_RegistrationCount.php」をダウンロードする
            // The coroutine resumes here only after the request has finished.
            yield return www.Send();

            if (www.isHttpError)                                    //通信エラーが発生したかどうか
            {
                Debug.Log(www.error);
                isProcessing = false;
                yield break;
            }
            //ステータスコードとダウンロード内容をコンソールに出力する
            Debug.Log(www.responseCode);
            Debug.Log(www.downloadHandler.text);
            eventRoot_RegistrationData.id = www.downloadHandler.text;
        }
        else
        {
            eventRoot_RegistrationData.id = text_id.text;
        }

        //入力欄からデータを取得
        eventRoot_RegistrationData.management_id = inputfield_Managementid.text;
        eventRoot_RegistrationData.type = dropdown_type.value;
        eventRoot_RegistrationData.titleName = inputfield_titleName.text;
        // TryParse writes 0 when the text is not a whole number, so "" or "abc" is saved as 0 and
        // "12" as 12.
        int.TryParse(inputfield_root01_needPoint.text, out eventRoot_RegistrationData.root01_needPoint);
        int.TryParse(inputfield_root02_needPoint.text, out eventRoot_RegistrationData.root02_needPoint);
        int.TryParse(inputfield_root03_needPoint.text, out eventRoot_RegistrationData.root03_needPoint);
        eventRoot_RegistrationData.root01_rootid = inputfield_root01_rootid.text;
        eventRoot_RegistrationData.root02_rootid = inputfield_root02_rootid.text;
        eventRoot_RegistrationData.root03_rootid = inputfield_root03_rootid.text;
        eventRoot_RegistrationData.clear_Result = inputfield_clear_Result.text;

        //jsonファイルの作成と保存
        string jsonfileNameWithExt_ = "EventRoute_Registration_" + eventRoot_RegistrationData.id + ".json";
        string jsonstr = JsonMapper.ToJson(eventRoot_RegistrationData);
        // Unescape is for the log only; the uploaded string is left as JsonMapper produced it.
        Debug.Log(Regex.Unescape(jsonstr));

        //jsonファイルアップロード
        byte[] jsonbin = System.Text.Encoding.UTF8.GetBytes(jsonstr);

        WWWForm jsonform = new WWWForm();
        jsonform.AddBinaryData("file", jsonbin, jsonfileNameWithExt_, "EventRoute_Registration/json");
        // GetFileName keeps only the last path segment, so "Data/Event01" is sent as "Event01".
        jsonform.AddField("dirname", Path.GetFileName(CreateEventRoot_List.static_dirname));

        www = UnityWebRequest.Post(Setting.phpURL + "UpLoadEventRoute_Registration.php", jsonform);
        yield return www.Send();

        // This check covers both HTTP status errors and connection failures.
        if (www.isHttpError || www.isNetworkError)              //通信エラーが発生したかどうか
        {
            Debug.Log(www.error);
            // The editor stays open with what was typed, so it can be sent again.
            isProcessing = false;
            yield break;
        }
        else
        {
            //ステータスコードとダウンロード内容をコンソールに出力する
            Debug.Log(www.responseCode);
            Debug.Log(www.downloadHandler.text);
        }

        isProcessing = false;

        // Reached only after a successful upload.
        SceneManager.LoadScene("EventRoute_List");
        yield break;
    }

    /// <summary>
    /// Makes a sprite covering the whole texture with its pivot at the bottom-left corner; a null
    /// or destroyed texture gives null.
    /// </summary>
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite sprite = null;

        if (texture)
        {
            sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
        }

        return sprite;
    }

    /// <summary>
    /// Returns null when the file is missing or cannot be read into a texture.
    /// </summary>
    public Sprite SpriteFromFile(string path)
    {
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
    /// Reads the whole file into memory, makes a texture of the size found in its header, then lets
    /// LoadImage decode the bytes into it; a missing file gives null.
    /// </summary>
    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D tex2d = null;

        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fileStream);
            byte[] bytes = bin.ReadBytes((int)bin.BaseStream.Length);
            bin.Close();
            fileStream.Dispose();
            fileStream = null;

            if (bytes != null)
            {
                // Bytes 16–19 and 20–23 are read as big-endian integers, where a PNG header stores
                // width and height; 00 00 05 00 gives 5*256 = 1280. The file needs at least 24
                // bytes.
                int pos = 16;
                int width = 0;
                for (int i = 0; i < 4; i++)
                {
                    width = width * 256 + bytes[pos++];
                }
                int height = 0;
                for (int i = 0; i < 4; i++)
                {
                    height = height * 256 + bytes[pos++];
                }

                tex2d = new Texture2D(width, height, TextureFormat.RGBA32, false);
                tex2d.LoadImage(bytes);
            }
            bytes = null;
        }

        return tex2d;
    }


    /// <summary>
    /// Leaves without saving anything typed.
    /// </summary>
    public void ReturnEventRoute_List()
    {
        SceneManager.LoadScene("EventRoute_List");
    }
}
