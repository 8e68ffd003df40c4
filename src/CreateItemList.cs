/*
 * Fetches item registration entries from a PHP backend and builds one row per entry under
 * contentObj, wiring each row's edit and delete buttons. GetItemRegistrationList.php returns an
 * array of file paths, then GetItemRegistrationData.php is asked for each file's JSON, which is
 * parsed and appended to ir_dataList. Deleting destroys every row and calls a list method again to
 * rebuild from the server. Editing hands an entry to the ItemManager scene through a static field
 * before loading it.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class CreateItemList : MonoBehaviour {
    [SerializeField]
    GameObject contentObj;
    [SerializeField]
    GameObject itemListObjectPrefab;

    /// <summary>
    /// Parsed entries, kept in the same order as the path array from the server, so index i in both
    /// refers to the same file.
    /// </summary>
    private ItemManager.ItemRegistrationDataList ir_dataList = new ItemManager.ItemRegistrationDataList();

	// Use this for initialization
	void Start () {
        GetItemRegistrationList();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void GetItemRegistrationList()
    {
        // Clearing keeps entries from an earlier load out of the cache; rows already under
        // contentObj are not removed here, which is why delete destroys them before calling this.
        ir_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get(Setting.phpURL + "GetItemRegistrationList.php");
        www.Send();
        // Waits in a loop until the request completes, so the method does not return until the
        // server has answered; the same holds for each per-file request below.
        while (!www.isDone) {}
        string[] strArray = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();
        for (int i = 0;i < strArray.Length;i++){
            // Only the file name part of each path is sent; a path ending in items/a.json sends
            // a.json.
            form.AddField("filename", Path.GetFileName(strArray[i]));

            www = UnityWebRequest.Post(Setting.phpURL + "GetItemRegistrationData.php",form);
            www.Send();
            while (!www.isDone) {}

            Debug.Log(www.downloadHandler.text);
            ItemManager.ItemRegistrationData data = LitJson.JsonMapper.ToObject<ItemManager.ItemRegistrationData>(www.downloadHandler.text);
            ir_dataList.data.Add(data);
        }

		for (int i = 0; i < ir_dataList.data.Count; i++)
		{
			GameObject go = Instantiate(
				original: itemListObjectPrefab,
				position: new Vector3(0, 0, 0),
				rotation: this.transform.rotation) as GameObject;

			go.name = "itemListObject_" + i;
            go.transform.SetParent(contentObj.transform, false);

			ItemListObjectScript ilo = go.GetComponent<ItemListObjectScript>();
			ilo.text_managementID.text = ir_dataList.data[i].management_id;
			ilo.text_type.text = ir_dataList.data[i].type.ToString();
			ilo.text_name.text = ir_dataList.data[i].itemName;
            ilo.text_effect.text = ir_dataList.data[i].effect.ToString();

			// tmp copies i because a C# for loop reuses one variable for all iterations; capturing
			// i directly would make every button use the final count.
			int tmp = i;

            //ここからボタンにイベント追加
            ilo.button_hensyu.onClick.AddListener(() =>{
                EditItemRegistrationData(ir_dataList.data[tmp]);
			});

			ilo.button_delete.onClick.AddListener(() =>
			{
                // Delete passes the raw server path while edit passes the parsed entry; both index
                // with tmp, so they refer to the same row.
                DeleteItemRegistrationData(strArray[tmp]);
			});
		}
	}

    public IEnumerator GetItemRegistrationListCoroutine()
    {
        ir_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get(Setting.phpURL + "GetItemRegistrationList.php");
        // Yielding the send operation resumes the coroutine after the response arrives, so the
        // frame is not held while waiting.
        yield return www.Send();
        string[] strArray = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();
        for (int i = 0;i < strArray.Length;i++){
            form.AddField("filename", Path.GetFileName(strArray[i]));

            www = UnityWebRequest.Post(Setting.phpURL + "GetItemRegistrationData.php",form);
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);
            ItemManager.ItemRegistrationData data = LitJson.JsonMapper.ToObject<ItemManager.ItemRegistrationData>(www.downloadHandler.text);
            ir_dataList.data.Add(data);
        }

		for (int i = 0; i < ir_dataList.data.Count; i++)
		{
			GameObject go = Instantiate(
				original: itemListObjectPrefab,
				position: new Vector3(0, 0, 0),
				rotation: this.transform.rotation) as GameObject;

			go.name = "itemListObject_" + i;
            go.transform.SetParent(contentObj.transform, false);

			ItemListObjectScript ilo = go.GetComponent<ItemListObjectScript>();
			ilo.text_managementID.text = ir_dataList.data[i].management_id;
			ilo.text_type.text = ir_dataList.data[i].type.ToString();
			ilo.text_name.text = ir_dataList.data[i].itemName;
            ilo.text_effect.text = ir_dataList.data[i].effect.ToString();

			int tmp = i;

            //ここからボタンにイベント追加
            ilo.button_hensyu.onClick.AddListener(() =>{
                EditItemRegistrationData(ir_dataList.data[tmp]);
			});

			ilo.button_delete.onClick.AddListener(() =>
			{
				DeleteItemRegistrationData(strArray[tmp]);
			});
		}
    }

    /**
     * ItemRegistrationを編集
     */
    public void EditItemRegistrationData(ItemManager.ItemRegistrationData ir_data)
    {
        // The static field outlives the scene change, which is how the ItemManager scene receives
        // the entry to edit.
        ItemManager.static_data = ir_data;

        SceneManager.LoadScene("ItemManager");
    }

    public void DeleteItemRegistrationData(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "DeleteItemRegistrationData.php", form);
        www.Send();
        while (!www.isDone) {}

        Debug.Log(www.downloadHandler.text);

        // Unity's Destroy takes effect at the end of the frame, so the old rows still exist while
        // the rebuild below adds new ones.
        List<GameObject> childs = GetAllChildren.GetAll(contentObj);
        foreach (GameObject child in childs)
        {
            Destroy(child);
        }

        // Rebuilding fetches the whole list again, one request per file, rather than removing just
        // the deleted row.
        GetItemRegistrationList();
    }

    public IEnumerator DeleteItemRegistrationDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "DeleteItemRegistrationData.php", form);
        yield return www.Send();

        Debug.Log(www.downloadHandler.text);

        List<GameObject> childs = GetAllChildren.GetAll(contentObj);
        foreach (GameObject child in childs)
        {
            Destroy(child);
        }

        /**
         * リストのオブジェクトが全消しなのは、指定した番号の一部を変更する方法が分からない。
         * リストを編集したらそれを送る動作が増えるが、まだリストを送る方法を知らない。
         * 送る場合、スクロールをどうやって初期位置に持っていくのかを知らない。
         * ので、現状はこの方法をとる。
         */
        //ここで編集したListの表示
        StartCoroutine(GetItemRegistrationListCoroutine());
    }

    public void EditNewItemRegistrationData()
    {
        // Loads the editor without touching ItemManager.static_data, so any value left there from
        // an earlier edit stays set.
        SceneManager.LoadScene("ItemManager");
    }
}
