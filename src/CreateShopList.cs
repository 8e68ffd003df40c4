/*
 * Builds the shop registration list screen. It fetches a JSON array of names from the server, then
 * posts each name to fetch one registration record. The records are collected in shop_dataList,
 * and one prefab row per record is created under contentObj. Start uses the version that waits in
 * a loop for each request; the coroutine versions do the same work across frames through yield.
 * Each row's edit button passes its record to the ShopManager scene through a static field. Each
 * delete button removes the file on the server, destroys every row and rebuilds the whole list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System;							//FileInfoクラスを使用するために必要
using System.IO;						//FileInfoクラスを使用するために必要

using LitJson;

public class CreateShopList : MonoBehaviour
{
    [SerializeField]
    private GameObject contentObj;      //シリアライズ化して、インスペクタから代入
    [SerializeField]
    private GameObject shopListObjectPrefab;    //シリアライズ化して、インスペクタから代入

    /// <summary>
    /// Holds the records of the last fetch in response order, so record i belongs to row i and came
    /// from txtNames[i]; every fetch clears it first.
    /// </summary>
    CreateShopManager.ShopRegistrationDataList shop_dataList = new CreateShopManager.ShopRegistrationDataList();

    // Use this for initialization
    void Start()
    {
        // Fills the list as soon as the scene starts, using the version that polls each request in
        // place rather than the coroutine.
        GetShopRegistrationList();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    ///ショップ登録リスト一覧取得
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetShopRegistrationListCoroutine()
    {
        // Clearing first keeps a refetch from appending to the old records and building their rows
        // a second time.
        shop_dataList.data.Clear();

        UnityWebRequest request = UnityWebRequest.Get(Setting.phpURL + "GetShopRegistrationList.php");

        yield return request.Send();



        // The list endpoint answers with a JSON array of strings; an entry may include a path,
        // which Path.GetFileName removes before the name is posted.
        string[] txtNames = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < txtNames.Length; i++)
        {
            form.AddField("filename", Path.GetFileName(txtNames[i]));

            //アップロード処理
            request = UnityWebRequest.Post(Setting.phpURL + "GetShopRegistrationData.php", form);

            yield return request.Send();

            Debug.Log(request.downloadHandler.text);

            // Each response is one JSON object mapped onto ShopRegistrationData, whose
            // management_id, type, itemName and price fill the row texts below.
            CreateShopManager.ShopRegistrationData dataDic = JsonMapper.ToObject<CreateShopManager.ShopRegistrationData>(request.downloadHandler.text);

            shop_dataList.data.Add(dataDic);
        }


        for (int i = 0; i < shop_dataList.data.Count; i++)
        {
            // Rows are created at the origin and then parented with worldPositionStays false, so
            // each keeps its local position, rotation and scale relative to contentObj.
            GameObject listObject = GameObject.Instantiate(shopListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            // Rows are named shopListObject_0, shopListObject_1 and so on, in record order.
            listObject.name = "shopListObject_" + i;





            //子オブジェクトにする処理
            listObject.transform.SetParent(contentObj.transform, false);

            CreateShopListObjectScript listObjectScript = listObject.GetComponent<CreateShopListObjectScript>();

            listObjectScript.text_managementID.text = shop_dataList.data[i].management_id;
            listObjectScript.text_type.text = shop_dataList.data[i].type.ToString();
            listObjectScript.text_name.text = shop_dataList.data[i].itemName;
            listObjectScript.text_price.text = shop_dataList.data[i].price.ToString();

            // Every closure shares the loop variable, so copying it into tmp gives each button its
            // own index; the third row's buttons use 2 rather than the final count.
            int tmp = i;

            listObjectScript.button_hensyu.onClick.AddListener(() => EditShopRegistrationData(shop_dataList.data[tmp]));

            // Delete receives the raw entry from the list response, not the record, and
            // DeleteShopRegistrationData reduces it to a file name.
            listObjectScript.button_delete.onClick.AddListener(() => DeleteShopRegistrationData(txtNames[tmp]));


        }
    }

	/// <summary>
	///ショップ登録リスト一覧取得
	/// </summary>
	public void GetShopRegistrationList()
    {
        shop_dataList.data.Clear();

        UnityWebRequest request = UnityWebRequest.Get(Setting.phpURL + "GetShopRegistrationList.php");

        // Send only starts the request; the empty loop polls isDone, so the response text is read
        // only after the request has finished.
        request.Send();

        while (request.isDone == false)
        {

        }


        string[] txtNames = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < txtNames.Length; i++)
        {
            form.AddField("filename", Path.GetFileName(txtNames[i]));

            //アップロード処理
            request = UnityWebRequest.Post(Setting.phpURL + "GetShopRegistrationData.php", form);

            request.Send();

            while (request.isDone == false)
            {

            }

            Debug.Log(request.downloadHandler.text);

            CreateShopManager.ShopRegistrationData dataDic = JsonMapper.ToObject<CreateShopManager.ShopRegistrationData>(request.downloadHandler.text);

            shop_dataList.data.Add(dataDic);
        }


        for (int i = 0; i < shop_dataList.data.Count; i++)
        {
            GameObject listObject = GameObject.Instantiate(shopListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            listObject.name = "shopListObject_" + i;

            //子オブジェクトにする処理
            listObject.transform.SetParent(contentObj.transform, false);

            CreateShopListObjectScript listObjectScript = listObject.GetComponent<CreateShopListObjectScript>();

            listObjectScript.text_managementID.text = shop_dataList.data[i].management_id;
            listObjectScript.text_type.text = shop_dataList.data[i].type.ToString();           
            listObjectScript.text_name.text = shop_dataList.data[i].itemName;
			listObjectScript.text_price.text = shop_dataList.data[i].price.ToString();

            int tmp = i;

            listObjectScript.button_hensyu.onClick.AddListener(() => EditShopRegistrationData(shop_dataList.data[tmp]));

            listObjectScript.button_delete.onClick.AddListener(() => DeleteShopRegistrationData(txtNames[tmp]));

        }


    }

    /// <summary>
    /// The record goes into a static field, which outlives the scene change, so it is still set
    /// after ShopManager loads.
    /// </summary>
    public void EditShopRegistrationData(CreateShopManager.ShopRegistrationData data)
    {
        //サーバー上からのデータを反映させる
        CreateShopManager.static_data = data;

        SceneManager.LoadScene("ShopManager");

    }

    /// <summary>
    /// Deletes one registration on the server, then rebuilds from scratch: every child of
    /// contentObj is destroyed and GetShopRegistrationList fetches and recreates all rows.
    /// </summary>
    public void DeleteShopRegistrationData(string filename)
    {
		WWWForm form = new WWWForm();

		Debug.Log(filename);

		form.AddField("filename", Path.GetFileName(filename));

        //アップロード処理
        UnityWebRequest request = UnityWebRequest.Post(Setting.phpURL + "DeleteShopRegistrationData.php", form);

        request.Send();

        while (request.isDone == false)
        {

        }

        Debug.Log(request.downloadHandler.text);

        //子オブジェクトを取得
        List<GameObject> childrenList = GetAllChildren.GetAll(contentObj);

        // Destroy takes effect at the end of the frame, so the old rows still exist while the new
        // ones are added in the same call.
        foreach (GameObject obj in childrenList)
        {
            Destroy(obj);
        }

        GetShopRegistrationList();
    }


    /// <summary>
    /// ショップ登録データを削除してから一覧リストを消して再取得
    /// </summary>
    /// <returns></returns>
    public IEnumerator DeleteShopRegistrationDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();

        Debug.Log(filename);

        form.AddField("filename", Path.GetFileName(filename));

        //アップロード処理
        UnityWebRequest request = UnityWebRequest.Post(Setting.phpURL + "DeleteShopRegistrationData.php", form);

        yield return request.Send();

        Debug.Log(request.downloadHandler.text);

        //子オブジェクトを取得
        List<GameObject> childrenList = GetAllChildren.GetAll(contentObj);

        foreach (GameObject obj in childrenList)
        {
            Destroy(obj);
        }

        // The refetch starts only after the delete response has arrived, as a separate coroutine.
        StartCoroutine(GetShopRegistrationListCoroutine());
    }


    /// <summary>
    /// Unlike EditShopRegistrationData, this sets no static record before loading the editor scene.
    /// </summary>
    public void EditNewEventRegistrationData()
    {

        //ショップ登録の編集画面へ移動
        SceneManager.LoadScene("ShopManager");
    }



}
