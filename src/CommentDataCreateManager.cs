/*
 * Drives a Unity editing screen for one record with an id and a management id. A record placed in
 * static_data before the scene loads fills the form once in Start. PushShopRegistration serializes
 * the form to JSON and uploads it as a file to a PHP endpoint, then returns to the ShopList scene.
 * GetImage asks another endpoint for image bytes by the file name typed in the URL field, and fits
 * the result into a preview box. Both coroutines share isProcessing, so a call made while the
 * other is running ends at once and is not retried.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CommentDataCreateManager : MonoBehaviour
{
    [System.Serializable]
    public class CommentDataList
    {
        public List<CommentData> data = new List<CommentData>();
    }

    /// <summary>
    /// LitJson serializes the public fields under these names. The upload fills only id and
    /// management_id, so the four text fields go out as null.
    /// </summary>
    [System.Serializable]
    public class CommentData
    {
        public string id;
        public string management_id;
        public string text_ja;
        public string text_en;
        public string text_fr;
        public string text_de;
    }


    [System.Serializable]
    public class CommentFlag
    {
        
    }

    /// <summary>
    /// Start reads this once and InitShopManager clears it. A record handed over from another scene
    /// therefore fills the form a single time.
    /// </summary>
    public static CommentData static_data;

    public static int dropdownValue;

    [SerializeField]
    Text text_id;

    [SerializeField]
    Text text_Managementid;

    [SerializeField]
    Dropdown dropdown;

    [SerializeField]
    public InputField inputfield_Managementid;

    [SerializeField]
    public Dropdown dropdown_type;

    [SerializeField]
    public InputField inputfield_itemName;

    [SerializeField]
    public InputField inputfield_item_Managementid;

    [SerializeField]
    public InputField inputfield_item_Num;

    [SerializeField]
    public InputFieldCustom inputfield_setsumei;

    [SerializeField]
    public InputField inputfield_item_price;

    [SerializeField]
    public InputField inputfield_item_price_free;

    [SerializeField]
    public InputField inputfield_itemImageURL;

    [SerializeField]
    public Image itemImage;

    /// <summary>
    /// Set at the start of each coroutine and reset on every exit path, including failures, so the
    /// buttons stay usable afterwards.
    /// </summary>
    bool isProcessing = false;

    private Texture2D tex;

    void Awake()
    {
        // Runs on every Awake, forcing a 1280x720 window each time this scene loads.
        Screen.SetResolution(1280, 720, false);
    }

    // Start is called before the first frame update
    void Start()
    {
        if (static_data != null)
        {
            InitShopManager();
        }
        // Runs even without a handed-over record, so the preview loads for whatever the URL field
        // holds in the scene.
        GetImage();
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    /// <summary>
    /// ショップ情報初期化
    /// </summary>
    void InitShopManager()
    {
        text_id.text = static_data.id;
        inputfield_Managementid.text = static_data.management_id;
        
        // Cleared so a later load of this scene without a new hand-off starts with whatever the
        // scene itself holds.
        static_data = null;
    }

    public void PushShopRegistration()
    {
        StartCoroutine(PushShopRegistrationProcessing());
    }


    private IEnumerator PushShopRegistrationProcessing()
    {
        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;

        CommentData commentData = new CommentData();

        // An empty id marks a new record. The server's response text is taken verbatim as the new
        // id.
        if (text_id.text == string.Empty)
        {
            UnityWebRequest req = UnityWebRequest.Get(Setting.phpURL + "NewShopRegistrationCount.php");
            yield return req.Send();

            if(req.isHttpError == true)
            {
                Debug.Log(req.error);
                // Releasing the flag lets the user press the button again after a failed id
                // request.
                isProcessing = false;
                yield break;
            }

            Debug.Log(req.responseCode);
            Debug.Log(req.downloadHandler.text);
            commentData.id = req.downloadHandler.text;
        }
        else
        {
            commentData.id = text_id.text;
        }


        commentData.management_id = inputfield_Managementid.text;


        // For example, an id of "12" gives "ShopRegistration_12.json", so one id always maps to
        // the same file name.
        string fileName = "ShopRegistration_" + commentData.id+ ".json";

        string jsonData = LitJson.JsonMapper.ToJson(commentData);
        Debug.Log(Regex.Unescape(jsonData));
        byte[] data = Encoding.UTF8.GetBytes(jsonData);

        WWWForm wf = new WWWForm();
        // Sent as a multipart file part named "file", carrying the UTF-8 JSON bytes and the file
        // name above.
        wf.AddBinaryData("file", data, fileName, "ShopRegistration/json");

        UnityWebRequest req2 = UnityWebRequest.Post(Setting.phpURL + "UpLoadShopRegistration.php", wf);
        yield return req2.Send();

        if (req2.isHttpError == true || req2.isNetworkError)
        {
            Debug.Log(req2.error);
            // The editor stays open with what was typed, so it can be sent again.
            isProcessing = false;
            yield break;
        }
        else
        {
            Debug.Log(req2.responseCode);
            Debug.Log(req2.downloadHandler.text);
        }

        isProcessing = false;

        // Reached only when the upload returned no error, so a failure leaves the user on this
        // screen.
        SceneManager.LoadScene("ShopList");
    }

    public void GetImage()
    {
        StartCoroutine(GetImageCoroutine());
    }


    /// <summary>
    /// テクスチャ表示
    /// </summary>
    IEnumerator GetImageCoroutine()
    {
        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;

        WWWForm wf = new WWWForm();
        // The typed file name is posted as a form field. The endpoint's reply body is treated as
        // raw image bytes.
        wf.AddField("filename", inputfield_itemImageURL.text );

        UnityWebRequest req = UnityWebRequest.Post(Setting.phpURL + "GetImageData.php", wf);
        yield return req.Send();

        Debug.Log(req.downloadHandler.text.Length);

        //テクスチャ表示
        if (req.downloadHandler.data == null || req.downloadHandler.text.Length == 512 || req.downloadHandler.text.Length == 0)
        {
            // No data, an empty body, or a body of exactly 512 characters all mean "no image": the
            // sprite is cleared and the box set to 300x300.
            itemImage.sprite = null;
            itemImage.rectTransform.sizeDelta = new Vector2(300, 300);
        }
        else
        {
            // ダウンロードした画像をテクスチャに貼り付ける
            tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            // LoadImage resizes the 2x2 placeholder texture to the decoded image's real size,
            // which SetNativeSize then copies to the rect.
            tex.LoadImage(req.downloadHandler.data);
            itemImage.sprite = SpriteFromTexture2D(tex);
            itemImage.SetNativeSize();

            // Both arguments are evaluated before the assignment, so both divide by the old width.
            // Example: 1000x800 becomes 900x720, then the height step below uses 720/300 = 2.4 to
            // give 375x300. The aspect ratio is kept, up to int truncation.
            if (itemImage.rectTransform.sizeDelta.x > 900)
            {
                itemImage.rectTransform.sizeDelta = 
                    new Vector2(
                        (int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.x / 900)),
                        (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.x / 900))
                    );
            }

            if (itemImage.rectTransform.sizeDelta.y > 300)
            {
                itemImage.rectTransform.sizeDelta =
                    new Vector2(
                        (int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.y / 300)),
                        (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.y / 300))
                    );
            }
        }

        isProcessing = false;


    }

    public void GetShopRegistrationList()
    {
        UnityWebRequest req = UnityWebRequest.Get(Setting.phpURL + "GetShopRegistrationList.php");
        req.Send();
        // The loop spins on the calling thread until the request finishes, holding up the frame
        // meanwhile.
        while (!req.isDone) { }
        string[] strArray = LitJson.JsonMapper.ToObject<string[]>(req.downloadHandler.text);

        // The next id is the list length plus one; a list of 4 entries gives "5".
        text_id.text = (strArray.Length + 1).ToString();
    }

    public IEnumerator GetShopRegistrationListCoroutine()
    {
        UnityWebRequest req = UnityWebRequest.Get(Setting.phpURL + "GetShopRegistrationList.php");
        // Does the same as GetShopRegistrationList but yields while waiting instead of spinning.
        yield return req.Send();
        string[] strArray = LitJson.JsonMapper.ToObject<string[]>(req.downloadHandler.text);

        text_id.text = (strArray.Length + 1).ToString();
    }

    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite sp = null;

        if (texture)
        {
            // Uses the whole texture with pivot Vector2.zero, the bottom-left corner.
            sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return sp;
    }

    public Sprite SpriteFromFile(string path)
    {
        Sprite sp = null;
        Texture2D tex = Texture2DFromFile(path);
        if (tex)
        {
            sp = SpriteFromTexture2D(tex);
        }
        // Only clears this local reference; the returned sprite still uses the texture.
        tex = null;
        return sp;
    }

    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D texture2D = null;

        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader binaryReader = new BinaryReader(fileStream);
            byte[] bytes = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
            binaryReader.Close();
            fileStream.Dispose();
            fileStream = null;

            if (bytes != null)
            {

                // Reads two big-endian 32-bit values at byte offsets 16 and 20, where a PNG header
                // stores width and height. For example, bytes 00 00 01 E0 give 480.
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
                texture2D = new Texture2D(width, height, TextureFormat.RGBA32, false);
                // LoadImage replaces the size taken from the header with the decoded image's own
                // size.
                texture2D.LoadImage(bytes);
            }

            bytes = null;
        }
        return texture2D;
    }

    /// <summary>
    /// ショップ一覧画面へ遷移
    /// </summary>
    public void ReturnShopList()
    {
        // Leaves without uploading, so unsaved edits are discarded.
        SceneManager.LoadScene("ShopList");
    }

    
}
