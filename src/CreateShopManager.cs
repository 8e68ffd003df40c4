/*
 * Edits one shop entry in a form. At start it fills the form from static_data when that is set,
 * then fetches the item image named in the URL field. The push button reads the form and, if the
 * id label is empty, asks the server for an id. It then uploads the entry as a JSON file and loads
 * the ShopList scene. The upload and the image fetch share isProcessing, so a call made while the
 * other coroutine is running returns at once and does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class CreateShopManager : MonoBehaviour
{
	[Serializable]
	public class ShopRegistrationDataList
	{
		private WWWForm form = new WWWForm();

		public List<ShopRegistrationData> data = new List<ShopRegistrationData>();
	}

	/// <summary>
	/// LitJson serializes this field by field, so each field name is the JSON key the server
	/// receives, and renaming one changes the uploaded key.
	/// </summary>
	[Serializable]
	public class ShopRegistrationData
	{
		public string id;

		public string management_id;

		public int type;

		public string itemName;

		public string item_management_id;

		public int item_num;

		public string setsumei;

		public int price;

		public int price_free;

		public string ImageURL;
	}

	/// <summary>
	/// When this is not null at Start, it seeds the form. InitShopManager clears it afterwards, so
	/// a later visit with nothing set opens the form as laid out in the scene.
	/// </summary>
	public static ShopRegistrationData static_data;

	public static int dropdownValue;

	[SerializeField]
	private Text text_id;

	[SerializeField]
	private Text text_Managementid;

	[SerializeField]
	private Dropdown dropdown;

	public InputField inputfield_Managementid;

	public Dropdown dropdown_type;

	public InputField inputfield_itemName;

	public InputField inputfield_item_Managementid;

	public InputField inputfield_item_Num;

	public InputFieldCustom inputfield_setsumei;

	public InputField inputfield_item_price;

	public InputField inputfield_item_price_free;

	public InputField inputfield_itemImageURL;

	public Image itemImage;

	/// <summary>
	/// Set at the start of both coroutines and cleared on every exit path, because a run that
	/// leaves it true blocks all later pushes and image loads.
	/// </summary>
	private bool isProcessing;

	private Texture2D tex;

	private void Awake()
	{
		Screen.SetResolution(1280, 720, fullscreen: false);
	}

	private void Start()
	{
		if (static_data != null)
		{
			InitShopManager();
		}
		// Runs whether or not an entry was loaded, with whatever text the URL field holds at that
		// moment.
		GetImage();
	}

	private void Update()
	{
	}

	private void InitShopManager()
	{
		text_id.text = static_data.id;
		inputfield_Managementid.text = static_data.management_id;
		dropdown_type.value = static_data.type;
		inputfield_itemName.text = static_data.itemName;
		inputfield_item_Managementid.text = static_data.item_management_id;
		inputfield_item_Num.text = static_data.item_num.ToString();
		inputfield_setsumei.text = static_data.setsumei;
		inputfield_item_price.text = static_data.price.ToString();
		inputfield_item_price_free.text = static_data.price_free.ToString();
		inputfield_itemImageURL.text = static_data.ImageURL;
		// Consumed once, so returning to this scene does not refill the form with stale data.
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
		ShopRegistrationData shoprRegistrationData = new ShopRegistrationData();
		// An empty id label means a new entry; the count endpoint's response body becomes the id
		// exactly as returned.
		if (!(text_id.text != string.Empty))
		{
			UnityWebRequest www5 = UnityWebRequest.Get(Setting.phpURL + "NewShopRegistrationCount.php");
			yield return www5.Send();
			if (www5.isHttpError)
			{
				Debug.Log(www5.error);
				isProcessing = false;
				yield break;
			}
			Debug.Log(www5.responseCode);
			Debug.Log(www5.downloadHandler.text);
			shoprRegistrationData.id = www5.downloadHandler.text;
		}
		else
		{
			shoprRegistrationData.id = text_id.text;
		}
		shoprRegistrationData.management_id = inputfield_Managementid.text;
		shoprRegistrationData.type = dropdown_type.value;
		shoprRegistrationData.itemName = inputfield_itemName.text;
		shoprRegistrationData.item_management_id = inputfield_item_Managementid.text;
		// TryParse leaves result at 0 on failure, so an empty or non-numeric count or price field
		// (for example "abc") uploads as 0.
		int.TryParse(inputfield_item_Num.text, out var result);
		shoprRegistrationData.item_num = result;
		shoprRegistrationData.setsumei = inputfield_setsumei.text;
		int.TryParse(inputfield_item_price.text, out result);
		shoprRegistrationData.price = result;
		int.TryParse(inputfield_item_price_free.text, out result);
		shoprRegistrationData.price_free = result;
		shoprRegistrationData.ImageURL = inputfield_itemImageURL.text;
		// For example, id "12" gives "ShopRegistration_12.json".
		string fileName = "ShopRegistration_" + shoprRegistrationData.id + ".json";
		string data = JsonMapper.ToJson(shoprRegistrationData);
		Debug.Log(Regex.Unescape(data));
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		WWWForm form = new WWWForm();
		form.AddBinaryData("file", bytes, fileName, "ShopRegistration/json");
		UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "UpLoadShopRegistration.php", form);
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
		// Cleared before LoadScene, which unloads this object along with the rest of the scene.
		isProcessing = false;
		SceneManager.LoadScene("ShopList");
	}

	public void GetImage()
	{
		StartCoroutine(GetImageCoroutine());
	}

	private IEnumerator GetImageCoroutine()
	{
		if (isProcessing)
		{
			yield break;
		}
		isProcessing = true;
		WWWForm form = new WWWForm();
		// The URL field's text is sent as the "filename" form value, and the response body is read
		// as raw image bytes.
		form.AddField("filename", inputfield_itemImageURL.text);
		UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "GetImageData.php", form);
		yield return www.Send();
		Debug.Log(www.downloadHandler.text.Length);
		// A body whose text length is 0 or exactly 512 is treated as no image and goes to the
		// blank branch.
		if (www.downloadHandler.data != null && www.downloadHandler.text.Length != 512 && www.downloadHandler.text.Length != 0)
		{
			// LoadImage resizes this 2x2 texture to the decoded image's own dimensions.
			tex = new Texture2D(2, 2);
			tex.LoadImage(www.downloadHandler.data);
			itemImage.sprite = SpriteFromTexture2D(tex);
			itemImage.SetNativeSize();
			// Dividing both sides by x/900 sets width to 900 and keeps the aspect ratio; for
			// example, 1800x600 becomes 900x300, which then passes the height check unchanged.
			if (itemImage.rectTransform.sizeDelta.x > 900f)
			{
				itemImage.rectTransform.sizeDelta = new Vector2((int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.x / 900f)), (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.x / 900f)));
			}
			// The same scaling caps the height at 300; for example, 600x900 is divided by 3 to
			// give 200x300. After both steps the image fits within 900x300, with values truncated
			// to whole numbers.
			if (itemImage.rectTransform.sizeDelta.y > 300f)
			{
				itemImage.rectTransform.sizeDelta = new Vector2((int)(itemImage.rectTransform.sizeDelta.x / (itemImage.rectTransform.sizeDelta.y / 300f)), (int)(itemImage.rectTransform.sizeDelta.y / (itemImage.rectTransform.sizeDelta.y / 300f)));
			}
		}
		else
		{
			itemImage.sprite = null;
			// With no image, the sprite is cleared and the box is reset to a fixed 300x300.
			itemImage.rectTransform.sizeDelta = new Vector2(300f, 300f);
		}
		isProcessing = false;
	}

	public void GetShopRegistrationList()
	{
		// Loops on the calling frame until the request finishes, so the whole app stalls for the
		// request's duration; the coroutine below does the same work across frames.
		UnityWebRequest uwr = UnityWebRequest.Get(Setting.phpURL + "GetShopRegistrationList.php");
		uwr.Send();
		while (!uwr.isDone)
		{
		}
		string[] array = JsonMapper.ToObject<string[]>(uwr.downloadHandler.text);
		// The next id is the list length plus one; for example, 4 entries give "5".
		text_id.text = (array.Length + 1).ToString();
	}

	public IEnumerator GetShopRegistrationListCoroutine()
	{
		UnityWebRequest uwr = UnityWebRequest.Get(Setting.phpURL + "GetShopRegistrationList.php");
		yield return uwr.Send();
		string[] array = JsonMapper.ToObject<string[]>(uwr.downloadHandler.text);
		text_id.text = (array.Length + 1).ToString();
	}

	public Sprite SpriteFromTexture2D(Texture2D texture)
	{
		Sprite result = null;
		if ((bool)texture)
		{
			// Uses the whole texture, with the pivot at the bottom-left corner; a null or
			// destroyed texture yields null.
			result = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
		}
		return result;
	}

	public Sprite SpriteFromFile(string path)
	{
		Sprite result = null;
		Texture2D texture2D = Texture2DFromFile(path);
		if ((bool)texture2D)
		{
			result = SpriteFromTexture2D(texture2D);
		}
		texture2D = null;
		return result;
	}

	public Texture2D Texture2DFromFile(string path)
	{
		Texture2D texture2D = null;
		if (File.Exists(path))
		{
			FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
			BinaryReader binaryReader = new BinaryReader(fileStream);
			// The whole file is read into memory at once.
			byte[] array = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
			binaryReader.Close();
			fileStream.Dispose();
			fileStream = null;
			if (array != null)
			{
				// Reads big-endian 32-bit integers at byte offsets 16 and 20 as width and height;
				// for example, bytes 00 00 01 00 give 256. A file shorter than 24 bytes throws
				// here.
				int num = 16;
				int num2 = 0;
				for (int i = 0; i < 4; i++)
				{
					num2 = num2 * 256 + array[num++];
				}
				int num3 = 0;
				for (int j = 0; j < 4; j++)
				{
					num3 = num3 * 256 + array[num++];
				}
				texture2D = new Texture2D(num2, num3, TextureFormat.RGBA32, mipChain: false);
				// LoadImage replaces the size given above with the decoded image's own size.
				texture2D.LoadImage(array);
			}
			array = null;
		}
		return texture2D;
	}

	public void ReturnShopList()
	{
		SceneManager.LoadScene("ShopList");
	}
}
