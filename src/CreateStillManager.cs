/*
 * Edits a list of still entries shown as prefab rows under Content. The dropdown selects which
 * numbered file is loaded at start and saved on push, where dropdown value v maps to
 * StillRegistration_(v+1).json. stillRegistrationList mirrors the rows in Content's child order,
 * and UpdateStillRegistration rebuilds it and every row's 1-based label after each insert, move or
 * delete. isProcessing keeps a load and a save from overlapping.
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

public class CreateStillManager : MonoBehaviour
{
	[Serializable]
	public class StillRegistrationData
	{
		public List<StillData> data;

		/// <summary>
		/// The list is created here so a fresh or deserialized object always has a list to add to.
		/// </summary>
		public StillRegistrationData()
		{
			data = new List<StillData>();
		}
	}

	[Serializable]
	public class StillData
	{
		public string stillFileName;

		public int openType;

		public string defaultThumnail;

		public string closeThumnail;

		public string openThumnail;
	}

	[SerializeField]
	private GameObject stillRegistration_prefab;

	[SerializeField]
	private GameObject Content;

	[SerializeField]
	private Dropdown dropdown_RegistrationFile;

	/// <summary>
	/// Index i is the row shown i-th, and it matches that row's stillRegistrationNo after each
	/// rebuild.
	/// </summary>
	private List<CreateStillRegistration> stillRegistrationList = new List<CreateStillRegistration>();

	/// <summary>
	/// Raised inside InstantiateStillRegistration and again by the no-argument
	/// AddStillRegistration, and lowered on delete. It only serves as the requested insert
	/// position, which InstantiateStillRegistration clamps to the list count, so those adds still
	/// append.
	/// </summary>
	private int stillNum;

	private bool isProcessing;

	private void Start()
	{
		GetStillRegistrationData();
	}

	private void Update()
	{
	}

	public void PushStillRegistration()
	{
		StartCoroutine(PushStillRegistrationProcessing());
	}

	private IEnumerator PushStillRegistrationProcessing()
	{
		if (isProcessing)
		{
			yield break;
		}
		isProcessing = true;
		StillRegistrationData stillRegistrationData = new StillRegistrationData();
		// Entries are written in list order, which is the on-screen order.
		for (int j = 0; j < stillRegistrationList.Count; j++)
		{
			StillData stillData = new StillData();
			stillData.stillFileName = stillRegistrationList[j].stillFileName.text;
			stillData.openType = stillRegistrationList[j].openType.value;
			stillData.openThumnail = stillRegistrationList[j].thumnail_open.text;
			stillData.closeThumnail = stillRegistrationList[j].thumnail_close.text;
			stillData.defaultThumnail = stillRegistrationList[j].thumnail_default.text;
			stillRegistrationData.data.Add(stillData);
		}
		// For example, dropdown value 0 saves to StillRegistration_1.json.
		string fileName = "StillRegistration_" + (dropdown_RegistrationFile.value + 1) + ".json";
		string data = JsonMapper.ToJson(stillRegistrationData);
		Debug.Log(Regex.Unescape(data));
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		WWWForm form = new WWWForm();
		form.AddBinaryData("file", bytes, fileName, "StillRegistration/json");
		UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "UpLoadStillRegistration.php", form);
		yield return www.Send();
		// The response is only logged; isProcessing is reset whether or not the upload succeeded.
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

	public void GetStillRegistrationData()
	{
		StartCoroutine(GetStillRegistrationDataCoroutine());
	}

	public IEnumerator GetStillRegistrationDataCoroutine()
	{
		if (isProcessing)
		{
			yield break;
		}
		isProcessing = true;
		WWWForm form = new WWWForm();
		form.AddField("filename", Path.GetFileName("StillRegistration_" + (dropdown_RegistrationFile.value + 1) + ".json"));
		Debug.Log("StillRegistration_" + (dropdown_RegistrationFile.value + 1) + ".json");
		UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "GetStillRegistrationData.php", form);
		yield return www.Send();
		// When the response parses to null, the rows are still cleared, leaving an empty editor.
		// A response that is not JSON leaves the rows as they are.
		StillRegistrationData stillRegistrationData;
		try
		{
			stillRegistrationData = JsonMapper.ToObject<StillRegistrationData>(www.downloadHandler.text);
		}
		catch (Exception)
		{
			isProcessing = false;
			yield break;
		}
		// Runs only after a successful parse, so the old rows survive a bad response.
		stillRegistrationList.Clear();
		InitStillRegistration();
		if (stillRegistrationData != null)
		{
			// Each AddStillRegistration appends a row, so row i is list index i and can be filled
			// straight after it is created.
			for (int i = 0; i < stillRegistrationData.data.Count; i++)
			{
				AddStillRegistration();
				stillRegistrationList[i].stillFileName.text = stillRegistrationData.data[i].stillFileName;
				stillRegistrationList[i].openType.value = stillRegistrationData.data[i].openType;
				stillRegistrationList[i].thumnail_open.text = stillRegistrationData.data[i].openThumnail;
				stillRegistrationList[i].thumnail_close.text = stillRegistrationData.data[i].closeThumnail;
				stillRegistrationList[i].thumnail_default.text = stillRegistrationData.data[i].defaultThumnail;
			}
		}
		isProcessing = false;
	}

	public void AddStillRegistration()
	{
		InstantiateStillRegistration(stillNum);
		stillNum++;
	}

	public void AddStillRegistration(int insertPos)
	{
		InstantiateStillRegistration(insertPos);
	}

	private void InstantiateStillRegistration(int No)
	{
		// An index past the end becomes an append; for example, with 3 rows a request for 7
		// inserts at 3 and the row is labelled with a full-width 4.
		if (No > stillRegistrationList.Count)
		{
			No = stillRegistrationList.Count;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate(stillRegistration_prefab, new Vector3(0f, 0f, 0f), base.transform.rotation);
		gameObject.name = "stillRegistration";
		// worldPositionStays false makes the row take its position from Content's layout rather
		// than keeping its world placement.
		gameObject.transform.SetParent(Content.transform, worldPositionStays: false);
		// The sibling index counts every child of Content, while the list holds only rows, so the
		// two agree only while Content contains nothing but rows.
		gameObject.transform.SetSiblingIndex(No);
		CreateStillRegistration component = gameObject.GetComponent<CreateStillRegistration>();
		component.stillNoText.text = "插畫" + StringWidthConverter.ConvertToFullWidth((No + 1).ToString());
		component.stillManager = this;
		component.stillRegistrationNo = No;
		stillRegistrationList.Insert(No, component);
		stillNum++;
		UpdateStillRegistration();
	}

	public void ChangeInsertStillRegistration(int BaseNo, int InsertNo)
	{
		// For example, with 3 rows a typed 10 becomes index 9 and is clamped to 2, the last row;
		// negative values become 0.
		if (InsertNo > stillRegistrationList.Count)
		{
			InsertNo = stillRegistrationList.Count - 1;
		}
		if (InsertNo < 0)
		{
			InsertNo = 0;
		}
		Debug.Log("BaseNo = " + BaseNo);
		Debug.Log("InsertNo = " + InsertNo);
		// Only the hierarchy moves here; the list is reordered by the rebuild, which reads the
		// child order.
		stillRegistrationList[BaseNo].transform.SetSiblingIndex(InsertNo);
		UpdateStillRegistration();
	}

	public void UpdateStillRegistration(int RemoveNo = -1)
	{
		// The list is rebuilt from Content's children immediately afterwards, so this removal only
		// affects stillNum. A deleted row therefore has to be detached from Content already, or it
		// would reappear in the list.
		if (RemoveNo != -1 && RemoveNo < stillRegistrationList.Count)
		{
			stillRegistrationList.RemoveAt(RemoveNo);
			stillNum--;
		}
		stillRegistrationList.Clear();
		int num = 0;
		// Children are walked in sibling order, and any child without a row component is skipped
		// and takes no number.
		foreach (Transform item in Content.transform)
		{
			CreateStillRegistration component;
			if ((component = item.GetComponent<CreateStillRegistration>()) != null)
			{
				stillRegistrationList.Add(component);
				component.stillNoText.text = "插畫" + StringWidthConverter.ConvertToFullWidth((num + 1).ToString());
				component.stillRegistrationNo = num;
				num++;
			}
		}
		for (int i = 0; i < stillRegistrationList.Count; i++)
		{
			stillRegistrationList[i].stillNoText.text = "插畫" + StringWidthConverter.ConvertToFullWidth((i + 1).ToString());
			stillRegistrationList[i].stillRegistrationNo = i;
		}
	}

	public void InitStillRegistration()
	{
		// Detached before Destroy, as DeleteThisObject does, so the rows added next in the same frame are not
		// listed together with the dying ones; backwards, as detaching shortens the child list.
		for (int i = Content.transform.childCount - 1; i >= 0; i--)
		{
			Transform item = Content.transform.GetChild(i);
			if (item.GetComponent<CreateStillRegistration>() != null)
			{
				item.SetParent(null, worldPositionStays: false);
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		stillRegistrationList.Clear();
	}
}
