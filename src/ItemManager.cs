/*
 * Edits one item registration and uploads it to the server as a JSON file. Start copies any record
 * left in static_data into the form, then fetches the image named in the URL field and shows it
 * scaled to fit. On submit, an empty id label first gets an id from the server. The form is then
 * serialized to JSON and posted as a file, and the ItemList scene loads on success. The upload and
 * image coroutines share isProcessing, so while one runs the other exits at once. Helpers turn
 * textures and image files into sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

using System;							//FileInfoクラスを使用するために必要
using System.IO;						//FileInfoクラスを使用するために必要
using System.Net;						//WebRequestを使用するために必要
using System.Text;

using System.Security.Cryptography;		//AES暗号化用

using LitJson;

public class ItemManager : MonoBehaviour
{
	[Serializable]
    public class ItemRegistrationDataList
	{
		public List<ItemRegistrationData> data = new List<ItemRegistrationData>();
	}

    [Serializable]
    public class ItemRegistrationData
    {
        public string id;
        public string management_id;
        public int type;
        public string itemName;
        public string setsumei;
        public int effect;

        public string ImageURL;

    }

    /// <summary>
    /// Read in Start; InitItemManager sets it back to null after copying, so a later load of this
    /// scene starts with an empty form unless it is set again.
    /// </summary>
    static public ItemRegistrationData static_data;
    static public int dropdownValue;

    [SerializeField]
	private Text text_id;												//シリアライズ化して、インスペクタから代入
    [SerializeField]
	private Text text_Managementid;										//シリアライズ化して、インスペクタから代入
    [SerializeField]
    private Dropdown dropdown;      //シリアライズ化して、インスペクタから代入

	public InputField inputfield_Managementid;							//シリアライズ化して、インスペクタから代入
    public Dropdown dropdown_type;                                      //シリアライズ化して、インスペクタから代入
	public InputField inputfield_itemName;								//シリアライズ化して、インスペクタから代入				
	public InputFieldCustom inputfield_setsumei;						//シリアライズ化して、インスペクタから代入		
	public InputField inputfield_item_effect;                           //シリアライズ化して、インスペクタから代入

    public InputField inputfield_itemImageURL;


    public Image itemImage;

    /// <summary>
    /// Both the upload and the image coroutine return early while this is true; the upload clears
    /// it on each exit after setting it, and the image coroutine clears it when it finishes.
    /// </summary>
    private bool isProcessing;				//リスト送信処理中フラグ


    void Awake()
    {
        // Forces a 1280x720 windowed resolution before Start runs.
        Screen.SetResolution(1280, 720, false);
    }

    // Use this for initialization
    void Start()
    {
        if (static_data != null)
        {
            InitItemManager();
        }

        // Runs after the form is filled, so the image request uses the copied ImageURL; with no
        // record, the URL field keeps whatever text it already has.
        GetImage();
    }

    // Update is called once per frame
    void Update()
    {

    }

	private void InitItemManager()
    {
        // text_id is a label, not an input, and whether it is empty decides later if the upload
        // asks the server for a new id.
        text_id.text = static_data.id;
        inputfield_Managementid.text = static_data.management_id;
        dropdown_type.value = static_data.type;
        inputfield_itemName.text = static_data.itemName;
        inputfield_setsumei.text = static_data.setsumei;
        inputfield_item_effect.text = static_data.effect.ToString();
        inputfield_itemImageURL.text = static_data.ImageURL;

        static_data = null;
    }

	public void PushItemRegistration()
	{
		StartCoroutine(PushItemRegistrationProcessing());
	}

	/// <summary>
	/// 送信処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator PushItemRegistrationProcessing()
	{
		if (isProcessing)
			yield break;

		//トグルを押してから送信ボタンを連打した時の多重処理を防ぐ
		isProcessing = true;

		ItemRegistrationData data = new ItemRegistrationData();

		// An empty id label means the server supplies the id as the plain response text; an
		// existing id is reused, so the upload keeps the same file name.
		if (text_id.text == string.Empty)
		{
			UnityWebRequest request = UnityWebRequest.Get(Setting.phpURL + "NewItemRegistrationCount.php");

			yield return request.Send();

			if (request.isHttpError)
			{
				Debug.Log(request.error);

				isProcessing = false;

				yield break;
			}
			else
			{
				Debug.Log(request.responseCode);
				Debug.Log(request.downloadHandler.text);

				data.id = request.downloadHandler.text;

			}
		}
		else
		{
			data.id = text_id.text;
		}


		data.management_id = inputfield_Managementid.text;
		data.type = dropdown_type.value;
		data.itemName = inputfield_itemName.text;
		data.setsumei = inputfield_setsumei.text;
		int outValue = 0;
		// Empty or non-numeric effect text leaves outValue at 0, so effect becomes 0 instead of
		// throwing.
		int.TryParse(inputfield_item_effect.text, out outValue);
		data.effect = outValue;
		data.ImageURL = inputfield_itemImageURL.text;

		// For id 12 the file name is ItemRegistration_12.json.
		string fileName = "ItemRegistration_" + data.id + ".json";

		string json = JsonMapper.ToJson(data);

		// Regex.Unescape affects only what is logged; the body is built from json exactly as
		// serialized.
		Debug.Log(System.Text.RegularExpressions.Regex.Unescape(json));

		//アップロード用データ作成
		byte[] body = System.Text.Encoding.UTF8.GetBytes(json);

		WWWForm form = new WWWForm();

		// The JSON is sent as a file part named file that carries the registration file name.
		form.AddBinaryData("file", body, fileName, "ItemRegistration/json");


		//サーバーへのアップロード処理
		UnityWebRequest request2 = UnityWebRequest.Post(Setting.phpURL + "UpLoadItemRegistration.php", form);

		yield return request2.Send();

		if (request2.isHttpError || request2.isNetworkError)
		{
			Debug.Log(request2.error);

			// The editor stays open with the user's edits, so they can be sent again.
			isProcessing = false;

			yield break;
		}
		else
		{
			Debug.Log(request2.responseCode);
			Debug.Log(request2.downloadHandler.text);

		}

		// After a successful upload the flag is reset first, then the list scene loads.
		isProcessing = false;


		SceneManager.LoadScene("ItemList");


	}

	/// <summary>
	/// 画像を表示するメソッド
	/// </summary>
	public void GetImage()
	{
		StartCoroutine(GetImageCoroutine());
	}

	/// <summary>
	/// 画像を表示する処理
	/// </summary>
	/// <returns></returns>
	private IEnumerator GetImageCoroutine()
	{
		// While an upload is running this returns without changing the image, and while it runs,
		// an upload press returns at once.
		if (isProcessing)
			yield break;

		//トグルを押してから送信ボタンを連打した時の多重処理を防ぐ
		isProcessing = true;


		WWWForm form  = new WWWForm();

        // The URL field's text is posted as filename, even when it is empty.
        form.AddField("filename", inputfield_itemImageURL.text);

        //アップロード処理
        UnityWebRequest request = UnityWebRequest.Post(Setting.phpURL + "GetImageData.php", form);

        yield return request.Send();

        Debug.Log(request.downloadHandler.text);
        Debug.Log("request.downloadHandler.text.Length = " + request.downloadHandler.text.Length);


        // A sprite is built only when the response has data and its text length is neither 0 nor
        // 512; anything else clears the image to an empty 300x300 box.
        if (request.downloadHandler.data != null && request.downloadHandler.text.Length != 512 && request.downloadHandler.text.Length != 0)
        {

            // The 2x2 size is only a starting size, because LoadImage resizes the texture to the
            // decoded image.
            tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);

            tex.LoadImage(request.downloadHandler.data);

            itemImage.sprite = SpriteFromTexture2D(tex);
            itemImage.SetNativeSize();

            // Shrinks to 900 wide while keeping the aspect ratio, then to 300 high if it is still
            // too tall; 1200x800 becomes 900x600 and then 450x300, and the int casts drop
            // fractions.
            if (itemImage.rectTransform.sizeDelta.x > 900)
            {
                itemImage.rectTransform.sizeDelta = new Vector2((int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.x / 900)), (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.x / 900)));
            }

            if (itemImage.rectTransform.sizeDelta.y > 300)
            {
                itemImage.rectTransform.sizeDelta = new Vector2((int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.y / 300)), (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.y / 300)));
            }

        }
        else
        {
            itemImage.sprite = null;
            itemImage.rectTransform.sizeDelta = new Vector2(300, 300);
        }

       
        isProcessing = false;

    }

    /// <summary>
    /// Decrypts in CBC mode with 128-bit blocks and zero padding, passing the whole input to
    /// TransformFinalBlock in one call.
    /// </summary>
    private byte[] Aes256CBCDecode(byte[] input, string Key, string IV)
    {
        // インスタンス
        AesManaged aes = new AesManaged();

        // CBC, Zero Paddingで復号
        aes.KeySize = 256;
        aes.BlockSize = 128;
        aes.Mode = CipherMode.CBC;
        aes.IV = Encoding.UTF8.GetBytes("0123456789012345");
        aes.Key = Encoding.UTF8.GetBytes("YOUR_AES_KEY_16B");
        aes.Padding = PaddingMode.Zeros;

        // 復号
        ICryptoTransform decryptor = aes.CreateDecryptor();
        return decryptor.TransformFinalBlock(input, 0, input.Length);
    }



	//アイテム登録リスト一覧取得
	public void GetItemRegistrationList()
    {
        UnityWebRequest request = UnityWebRequest.Get(Setting.phpURL + "GetItemRegistrationList.php");

        request.Send();

        while (request.isDone == false)
        {

        }

        string[] txtNames = JsonMapper.ToObject<String[]>(request.downloadHandler.text);

        // The shown id is the number of listed files plus one, so four names give 5.
        text_id.text = (txtNames.Length + 1).ToString();
    }


	/// <summary>
	///アイテム登録リスト一覧取得
	/// </summary>
	/// <returns></returns>
	public IEnumerator GetItemRegistrationListCoroutine()
	{
		UnityWebRequest request = UnityWebRequest.Get(Setting.phpURL + "GetItemRegistrationList.php");

		yield return request.Send();

		string[] txtNames = JsonMapper.ToObject<String[]>(request.downloadHandler.text);

		text_id.text = (txtNames.Length + 1).ToString();

	}

	/// <summary>
	/// Holds the texture most recently loaded by GetImageCoroutine; each new image replaces the
	/// reference.
	/// </summary>
	private Texture2D tex;
	//画像をSpriteに変換するメソッド
	public Sprite SpriteFromTexture2D(Texture2D texture)
	{

		Sprite s = null;
		if (texture)
			s = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
		return s;
	}


	//画像をSpriteに変換するメソッド
	public Sprite SpriteFromFile(string path)
	{

		Sprite s = null;
		// Texture2DFromFile returns null for a missing file, and this method then returns null
		// too.
		Texture2D t = Texture2DFromFile(path);
		if (t)
			s = SpriteFromTexture2D(t);
		t = null;
		return s;
	}

	//ファイルパスからTexture2D変換
	public Texture2D Texture2DFromFile(string path)
	{

		Texture2D t = null;
		if (File.Exists(path))
		{
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			BinaryReader bin = new BinaryReader(fileStream);
			byte[] b = bin.ReadBytes((int)bin.BaseStream.Length);
			bin.Close();
			fileStream.Dispose();
			fileStream = null;
			if (b != null)
			{
				// Reads two big-endian 4-byte integers from bytes 16 to 23 as width and height, so
				// bytes 0,0,2,128 give 640; a file shorter than 24 bytes throws an index exception
				// here.
				int index = 16;
				int w = 0;
				for (int i = 0; i < 4; i++)
				{
					w *= 256;
					w += b[index++];
				}
				int h = 0;
				for (int i = 0; i < 4; i++)
				{
					h *= 256;
					h += b[index++];
				}
				t = new Texture2D(w, h, TextureFormat.RGBA32, false);
				// LoadImage decodes the whole file and resizes the texture to the decoded size.
				t.LoadImage(b);
			}
			b = null;
		}
		return t;
	}

    /// <summary>
    /// Leaves for the ItemList scene without uploading, so unsent edits are dropped.
    /// </summary>
    public void ReturnItemList()
    {
        SceneManager.LoadScene("ItemList");
    }

}
