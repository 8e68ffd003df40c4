/*
 * Builds a list of shop registration records from a server and shows each one as a row under
 * contentObj. A GET to GetShopRegistrationList.php returns a JSON array of filenames, then each
 * record is fetched by POSTing its filename to GetShopRegistrationData.php. Each record is stored
 * in shop_dataList and gets one prefab row with edit and delete buttons. Loading and deleting each
 * come in a blocking form and a coroutine form. Edit hands the record to the ShopManager scene
 * through a static field, and delete removes every row and reloads the whole list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;

public class CommentDataList : MonoBehaviour
{
    // Start is called before the first frame update
    [SerializeField] GameObject contentObj;
    [SerializeField] GameObject shopListObjectPrefab;

    /// <summary>
    /// Holds the records in the order the server returned their filenames, so data[i] lines up with
    /// filenames[i] and with the row named shopListObject_i.
    /// </summary>
    CreateShopManager.ShopRegistrationDataList shop_dataList = new CreateShopManager.ShopRegistrationDataList();
    void Start()
    {
        // Uses the blocking loader, so Start does not return until every request has finished.
        GetShopRegistrationList();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public IEnumerator GetShopRegistrationListCoroutine()
    {
        // Only the data is cleared here; existing rows stay under contentObj unless the caller
        // destroys them first, as the delete methods do.
        shop_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get(Setting.phpURL + "GetShopRegistrationList.php");
        yield return www.Send();

        // Each entry is passed through Path.GetFileName before sending, so "dir/a.json" is posted
        // as "a.json".
        string[] filenames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();
        // Requests run one after another, and each record is appended in filename order.
        for (int i = 0; i < filenames.Length; i++)
        {
            form.AddField("filename", Path.GetFileName(filenames[i]));
            www = UnityWebRequest.Post(Setting.phpURL + "GetShopRegistrationData.php", form);
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);
            CreateShopManager.ShopRegistrationData data = JsonMapper.ToObject<CreateShopManager.ShopRegistrationData>(www.downloadHandler.text);

            shop_dataList.data.Add(data);
        }

        for (int i = 0; i < shop_dataList.data.Count; i++)
        {
            // Passing false to SetParent keeps the prefab's local layout values instead of its
            // world position, so contentObj's layout decides where the row sits.
            GameObject obj = Instantiate(shopListObjectPrefab, new Vector3(0, 0, 0), transform.rotation);
            obj.name = "shopListObject_" + i;
            obj.transform.SetParent(contentObj.transform, false);


            CreateShopListObjectScript shopListObjectScript = obj.GetComponent<CreateShopListObjectScript>();
            shopListObjectScript.text_managementID.text = shop_dataList.data[i].management_id;
            shopListObjectScript.text_type.text = shop_dataList.data[i].type.ToString();
            shopListObjectScript.text_name.text = shop_dataList.data[i].itemName;
            shopListObjectScript.text_price.text = shop_dataList.data[i].price.ToString();

            // The lambdas need their own copy of the index. A lambda that captured i directly
            // would see its final value, equal to Count, and index past the end when clicked.
            int tmp = i;
            shopListObjectScript.button_hensyu.onClick.AddListener(() => EditShopRegistrationData(shop_dataList.data[tmp]));
            // Passes the full entry from the server list; the delete method strips the path
            // itself.
            shopListObjectScript.button_delete.onClick.AddListener(() => DeleteShopRegistrationData(filenames[tmp]));
        }
    }

    public void GetShopRegistrationList()
    {
        shop_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get(Setting.phpURL + "GetShopRegistrationList.php");
        www.Send();
        // Spins on isDone, so the main thread is held and no frame is drawn until the response
        // arrives.
        do
        {

        } while (!www.isDone);

        string[] filenames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();
        for (int i = 0; i < filenames.Length; i++)
        {
            form.AddField("filename", Path.GetFileName(filenames[i]));
            www = UnityWebRequest.Post(Setting.phpURL + "GetShopRegistrationData.php", form);
            www.Send();
            do
            {

            } while (!www.isDone);


            Debug.Log(www.downloadHandler.text);
            CreateShopManager.ShopRegistrationData data = JsonMapper.ToObject<CreateShopManager.ShopRegistrationData>(www.downloadHandler.text);

            shop_dataList.data.Add(data);
        }

        for (int i = 0; i < shop_dataList.data.Count; i++)
        {
            GameObject obj = Instantiate(shopListObjectPrefab, new Vector3(0, 0, 0), transform.rotation);
            obj.name = "shopListObject_" + i;
            obj.transform.SetParent(contentObj.transform, false);


            CreateShopListObjectScript shopListObjectScript = obj.GetComponent<CreateShopListObjectScript>();
            shopListObjectScript.text_managementID.text = shop_dataList.data[i].management_id;
            shopListObjectScript.text_type.text = shop_dataList.data[i].type.ToString();
            shopListObjectScript.text_name.text = shop_dataList.data[i].itemName;
            shopListObjectScript.text_price.text = shop_dataList.data[i].price.ToString();

            int tmp = i;

            shopListObjectScript.button_hensyu.onClick.AddListener(() => EditShopRegistrationData(shop_dataList.data[tmp]));
            shopListObjectScript.button_delete.onClick.AddListener(() => DeleteShopRegistrationData(filenames[tmp]));
        }
    }

    public void EditShopRegistrationData(CreateShopManager.ShopRegistrationData data)
    {
        // A static field keeps its value across SceneManager.LoadScene, which lets the ShopManager
        // scene read the chosen record.
        CreateShopManager.static_data = data;
        SceneManager.LoadScene("ShopManager");
    }

    public void DeleteShopRegistrationData(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", Path.GetFileName(filename));


        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "DeleteShopRegistrationData.php", form);
        www.Send();
        do
        {

        } while (!www.isDone);
        Debug.Log(www.downloadHandler.text);

        //コンテナ削除処理
        List<GameObject> gameObjList = GetAllChildren.GetAll(contentObj);
        foreach (GameObject obj in gameObjList)
        {
            Destroy(obj);
        }

        // Refetches every filename and record rather than removing only the deleted row.
        GetShopRegistrationList();
    }

    public IEnumerator DeleteShopRegistrationDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", Path.GetFileName(filename));


        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "DeleteShopRegistrationData.php", form);
        // Yielding lets frames keep rendering while the delete request is pending.
        yield return www.Send();
        Debug.Log(www.downloadHandler.text);

        //コンテナ削除処理
        List<GameObject> gameObjList = GetAllChildren.GetAll(contentObj);
        foreach (GameObject obj in gameObjList)
        {
            Destroy(obj);
        }

        // Starts the reload as a separate coroutine, so this one finishes before the new list has
        // been fetched.
        StartCoroutine(GetShopRegistrationListCoroutine());
    }

    public void EditNewEventRegistrationData()
    {
        // Opens ShopManager without assigning CreateShopManager.static_data here.
        SceneManager.LoadScene("ShopManager");
    }


}
