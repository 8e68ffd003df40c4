/*
 * Edits one event registration. Another scene hands in an existing entry through static_data, and
 * Start copies it into the id label and input fields. Saving runs as a coroutine: it takes the id
 * from the label, or asks the server for a new one when the label is empty. It then serializes the
 * fields with LitJson, uploads them as a JSON file and returns to the EventList scene. The
 * isProcessing flag, shared across that coroutine, stops repeated presses from sending twice.
 * Helpers also build Sprites and Textures from PNG files on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;

public class CreateEventManager : MonoBehaviour
{
    [Serializable]
    public class EventRegistrationDataList
    {
        public List<EventRegistrationData> data = new List<EventRegistrationData>();
    }

    [Serializable]
    public class EventRegistrationData
    {
        /// <summary>
        /// These fields are what JsonMapper writes into the uploaded JSON file.
        /// </summary>
        public string id;    // 管理ID
        public string management_id;    // イベントID
        public string eventName;    //　イベント名
        public CreateEventRoot_Manager.EventRoot_RegistrationDataList eventRoot_RegistrationDataList;
    }

    /// <summary>
    /// Set by another scene before this one loads; Start reads it only when it is non-null.
    /// </summary>
    public static EventRegistrationData static_data;
    public static int dropdownValue;

    [Space(5f)]
    [SerializeField] private Text text_id;    // 管理ID
    [SerializeField] private Text text_Managementid;

    [Space(5f)]
    [SerializeField] private Dropdown dropdown;   // ルート検索画面リンク

    [Space(5f)]
    public InputField inputfield_Managementid;
    public InputField inputfield_eventName;

    CreateEventRoot_Manager.EventRoot_RegistrationDataList eventRoot_RegistrationDataList;
    private bool isProcessing;
    private Texture2D tex;

    private void Awake()
    {
        // Forces a 1280x720 windowed display each time this manager wakes.
        Screen.SetResolution(1280, 720, false);
    }

    // Start is called before the first frame update
    void Start()
    {
        if (static_data != null)
        {
            InitEventManager();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void InitEventManager()
    {
        text_id.text = static_data.id;
        inputfield_Managementid.text = static_data.management_id;
        inputfield_eventName.text = static_data.eventName;
        eventRoot_RegistrationDataList = static_data.eventRoot_RegistrationDataList;
        // Cleared so the entry is consumed once; reopening the scene without setting it again
        // gives a blank form.
        static_data = null;
    }
    // イベント登録を行う
    public void PushEventRegistration()
    {
        StartCoroutine(PushEventRegistrationProcessing());

    }

    private IEnumerator PushEventRegistrationProcessing()
    {
        // A second press while an upload is pending ends here at once; every exit path below
        // resets the flag so the button works again.
        if (isProcessing) { yield break; }

        isProcessing = true;

        EventRegistrationData eventRegistrationData = new EventRegistrationData();

        UnityWebRequest www;

        // An empty id label means a new entry, so the server supplies the id as the plain response
        // text; an existing entry keeps the id loaded in InitEventManager.
        if (text_id.text == string.Empty)
        {
            www = UnityWebRequest.Get(Setting.phpURL + "NewEventRegistrationCount.php");
            yield return www.Send();

            if (www.isHttpError)
            {
                Debug.Log(www.error);
                isProcessing = false;
                yield break;
            }
            else
            {
                Debug.Log(www.responseCode);
                Debug.Log(www.downloadHandler.text);
                eventRegistrationData.id = www.downloadHandler.text;
            }
        }
        else
        {
            eventRegistrationData.id = text_id.text;
        }

        eventRegistrationData.management_id = inputfield_Managementid.text;
        eventRegistrationData.eventName = inputfield_eventName.text;

        // Without loaded route data, this field stays null in the serialized object.
        if (eventRoot_RegistrationDataList != null)
        {
            eventRegistrationData.eventRoot_RegistrationDataList = eventRoot_RegistrationDataList;
        }

        // ファイル名
        string filename = "EventRegistration_" + eventRegistrationData.id + ".json";
        // データ　JSONのデータ
        string postStr = JsonMapper.ToJson(eventRegistrationData);

        Debug.Log(Regex.Unescape(postStr));

        //string のままだと送れないので、byte[] に変換
        byte[] postBytes = Encoding.UTF8.GetBytes(postStr);

        //フィールド名,ファイル名,データ,MIMEタイプをWWWFormにセット
        WWWForm form = new WWWForm();
        // The server receives the JSON as an uploaded file under the field name file, named from
        // the id; for example, id 4 gives EventRegistration_4.json.
        form.AddBinaryData("file", postBytes, filename, "EventRegistration/json");

        //WWWにフォームを送ってリクエストを送信。
        www = UnityWebRequest.Post(Setting.phpURL + "UpLoadEventRegistration.php", form);

        yield return www.Send();

        if (www.isHttpError || www.isNetworkError)
        {
            Debug.Log(www.error);
            // The editor stays open with what was typed, so it can be sent again.
            isProcessing = false;
            yield break;
        }
        else
        {
            Debug.Log(www.responseCode);
            Debug.Log(www.downloadHandler.text);
        }

        // The scene switch below happens only after a successful upload, and loading it ends this
        // coroutine along with the manager.
        isProcessing = false;

        //イベントリストに戻る
        SceneManager.LoadScene("EventList");
    }

    // イベント登録リストを取得する
    public void GetEventRegistrationList()
    {
        // The spin loop below holds the main thread until the response arrives. The id label is
        // then set to the server's file count plus one; for example, three names give 4.
        UnityWebRequest www = UnityWebRequest.Get(Setting.phpURL + "GetEventRegistrationList.php");

        www.Send();

        while (!www.isDone) ;

        string[] filenames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        text_id.text = (filenames.Length + 1).ToString();
    }

    /// <summary>
    /// Gives the same result as GetEventRegistrationList but yields while waiting, so it must be
    /// started with StartCoroutine.
    /// </summary>
    public IEnumerator GetEventRegistrationListCoroutine()
    {
        UnityWebRequest www = UnityWebRequest.Get(Setting.phpURL + "GetEventRegistrationList.php");

        yield return www.Send();

        string[] filenames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        text_id.text = (filenames.Length + 1).ToString();
    }

    // テクスチャーからSpriteを作成する
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        // テクスチャーからSpriteを作成し返す
        Sprite sp = null;

        if (texture)
        {
            // Uses the whole texture as the sprite rect, with the pivot at the bottom-left corner;
            // a missing texture leaves sp null.
            sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return sp;
    }

    /// ファイルからSpriteを生成
    public Sprite SpriteFromFile(string path)
    {
        Sprite sp = null;        //生成用のSpriteインスタンス
        Texture2D texture = Texture2DFromFile(path);

        if (texture)
        {
            sp = SpriteFromTexture2D(texture);
        }
        texture = null;
        return sp;
    }

    /// <summary>
    /// Returns null when the file does not exist; otherwise reads the whole file into memory before
    /// decoding.
    /// </summary>
    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D tex = null;

        if (File.Exists(path))
        {
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fs);
            byte[] rb = bin.ReadBytes((int)bin.BaseStream.Length);
            bin.Close();
            fs.Dispose();
            fs = null;

            if (rb != null)
            {
                //pngファイルの場合
                //16文字分(0x10)はpng形式でないので余分なデータと判断
                int index = 0x10;
                int width = 0;
                for (int i = 0; i < 4; i++)
                {
                    // Bytes 16 to 19 form the PNG IHDR width as a big-endian integer; for example,
                    // 00 00 05 00 gives 5*256 = 1280. The height follows in bytes 20 to 23, and a
                    // file shorter than 24 bytes makes this indexing throw.
                    width = width * 256 + rb[index++];
                }

                int height = 0;
                for (int i = 0; i < 4; i++)
                {
                    height = height * 256 + rb[index++];
                }

                tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
                // LoadImage decodes the bytes and resizes the texture to the image, so the header
                // sizes only set the initial allocation.
                tex.LoadImage(rb);
            }
            rb = null;
        }
        return tex;
    }

    // イベント一覧画面へ戻る
    public void ReturnEventList()
    {
        SceneManager.LoadScene("EventList");
    }

}
