/*
 * Builds a list of event registration entries fetched from server PHP scripts: one request returns
 * the file paths, one post per file returns that entry's JSON, and each entry becomes a row with
 * edit, delete and route buttons. One version spins on each request inside the frame, and a
 * coroutine version yields to them instead; both clear and refill event_dataList and then add rows
 * under contentObj. Edit and route pass their target through static fields before loading another
 * scene, and delete posts the file name, destroys the rows and rebuilds the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.SceneManagement;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CreateEventList : MonoBehaviour
{

    /// <summary>
    /// Parent of the rows; deletion destroys every child of it before the rebuild.
    /// </summary>
    [SerializeField] private GameObject contentObj = null;

    [SerializeField] private GameObject eventListObjectPrefab = null;

    /// <summary>
    /// Cleared at the start of each rebuild; its indices line up with that rebuild's filenames
    /// array, one entry per file.
    /// </summary>
    CreateEventManager.EventRegistrationDataList event_dataList = new CreateEventManager.EventRegistrationDataList();

    // Use this for initialization
    void Start()
    {
        GetEventRegistrationList();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GetEventRegistrationList()
    {
        event_dataList.data.Clear();

        UnityWebRequest www;

        //php実行
        www = UnityWebRequest.Get(Setting.phpURL + "GetEventRegistrationList.php");
        //php実行結果取得
        www.Send();
        // Spins on the main thread until isDone, blocking the frame for the whole request.
        while (!www.isDone) { }
        //jsonから変換
        string[] filenames = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        //送信したデータをセットできるクラスをインスタンス化
        WWWForm form = new WWWForm();

        //①配列①の大きさだけループ
        for (int i = 0; i < filenames.Length; i++)
        {
            //送信データをセット([変数名] , [値])
            form.AddField("filename", Path.GetFileName(filenames[i]));

            //php実行
            www = UnityWebRequest.Post(Setting.phpURL + "GetEventRegistrationData.php", form);
            //php実行結果取得
            www.Send();
            while (!www.isDone) { }
            //取得した値(json)を出力
            Debug.Log(www.downloadHandler.text);
            // Each response is mapped onto one EventRegistrationData and appended in file order.
            CreateEventManager.EventRegistrationData json_data = LitJson.JsonMapper.ToObject<CreateEventManager.EventRegistrationData>(www.downloadHandler.text);

            event_dataList.data.Add(json_data);
        }


        //②Listの個数分オブジェクトを作成する
        for (int i = 0; i < event_dataList.data.Count; i++)
        {
            GameObject obj = Instantiate(eventListObjectPrefab, new Vector3(0f, 0f, 0f), this.transform.rotation);
            obj.name = "eventListObject_" + i;
            // With worldPositionStays false, the row keeps the prefab's local layout relative to
            // the content object.
            obj.transform.SetParent(contentObj.transform, false);

            CreateEventListObjectScript objScript = obj.GetComponent<CreateEventListObjectScript>();
            objScript.text_managementID.text = event_dataList.data[i].management_id;
            objScript.text_name.text = event_dataList.data[i].eventName;

            // Copies the loop index so each listener keeps its own row's index rather than the
            // loop variable's final value.
            int tmp = i;

            //ボタンが押されたら編集画面へ遷移する
            objScript.button_hensyu.onClick.AddListener(() =>
            {
                // Reads the list at click time, so it uses whatever event_dataList holds at that
                // moment.
                EditEventRegistrationData(event_dataList.data[tmp]);
            });

            //削除ボタンが押されたら削除＆Listのリロード
            int tmp2 = i;
            objScript.button_delete.onClick.AddListener(() =>
            {
                // Delete and route pass the full path from the list; delete trims it to a file
                // name itself.
                DeleteEventRegistrationData(filenames[tmp2]);
            });

            objScript.button_route.onClick.AddListener(() =>
            {
                EditEventRoot_RegistrationDataList(filenames[tmp2]);
            });
        }
    }

    /// <summary>
    /// Runs the same steps as GetEventRegistrationList, but it yields each request so that frames
    /// keep running; it has to be started with StartCoroutine.
    /// </summary>
    public IEnumerator GetEventRegistrationListCoroutine()
    {
        event_dataList.data.Clear();

        UnityWebRequest www;

        //php実行
        www = UnityWebRequest.Get(Setting.phpURL + "GetEventRegistrationList.php");
        //php実行結果取得
        yield return www.Send();
        //jsonから変換
        string[] filenames = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        //送信したデータをセットできるクラスをインスタンス化
        WWWForm form = new WWWForm();

        //①配列①の大きさだけループ
        for (int i = 0; i < filenames.Length; i++)
        {
            //送信データをセット([変数名] , [値])
            form.AddField("filename", Path.GetFileName(filenames[i]));

            //php実行
            www = UnityWebRequest.Post(Setting.phpURL + "GetEventRegistrationData.php", form);
            //php実行結果取得
            yield return www.Send();
            //取得した値(json)を出力
            Debug.Log(www.downloadHandler.text);
            CreateEventManager.EventRegistrationData json_data = LitJson.JsonMapper.ToObject<CreateEventManager.EventRegistrationData>(www.downloadHandler.text);

            event_dataList.data.Add(json_data);
        }


        //②Listの個数分オブジェクトを作成する
        for (int i = 0; i < event_dataList.data.Count; i++)
        {
            GameObject obj = Instantiate(eventListObjectPrefab, new Vector3(0f, 0f, 0f), this.transform.rotation);
            obj.name = "eventListObject_" + i;
            obj.transform.SetParent(contentObj.transform, false);

            CreateEventListObjectScript objScript = obj.GetComponent<CreateEventListObjectScript>();
            objScript.text_managementID.text = event_dataList.data[i].management_id;
            objScript.text_name.text = event_dataList.data[i].eventName;

            int tmp = i;

            //ボタンが押されたら編集画面へ遷移する
            objScript.button_hensyu.onClick.AddListener(() =>
            {
                EditEventRegistrationData(event_dataList.data[tmp]);
            });

            //削除ボタンが押されたら削除＆Listのリロード
            int tmp2 = i;
            objScript.button_delete.onClick.AddListener(() =>
            {
                DeleteEventRegistrationData(filenames[tmp2]);
            });

            objScript.button_route.onClick.AddListener(() =>
            {
                EditEventRoot_RegistrationDataList(filenames[tmp2]);
            });
        }
    }

    public void EditEventRegistrationData(CreateEventManager.EventRegistrationData data)
    {
        // Hands the entry over through a static field, set before the scene load replaces this
        // scene.
        CreateEventManager.static_data = data;

        SceneManager.LoadScene("EventManager");
    }

    public void EditEventRoot_RegistrationDataList(string dirname)
    {
        // The directory name is handed over the same way, through a static field set before the
        // load.
        CreateEventRoot_List.static_dirname = dirname;

        SceneManager.LoadScene("EventRoute_List");
    }

    public void DeleteEventRegistrationData(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        // Only the file-name part of the path is sent; a listed path events/a.json is sent as
        // a.json.
        form.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest www;

        //php実行
        www = UnityWebRequest.Post(Setting.phpURL + "DeleteEventRegistrationData.php" , form);
        //php実行結果取得
        www.Send();
        while (!www.isDone) { }
        //取得した値(json)を出力
        Debug.Log(www.downloadHandler.text);

        //①リストのコンテンツ内をクリア
        List<GameObject> children = GetAllChildren.GetAll(contentObj);
        // Destroy takes effect at the end of the frame, so the old rows are still present while
        // the rebuild below adds the new ones in the same call.
        foreach (GameObject child in children)
        {
            Destroy(child);
        }

        GetEventRegistrationList();
    }

    public IEnumerator DeleteEventRegistrationDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest www;

        //php実行
        www = UnityWebRequest.Post(Setting.phpURL + "DeleteEventRegistrationData.php", form);
        //php実行結果取得
        yield return www.Send();
        //取得した値(json)を出力
        Debug.Log(www.downloadHandler.text);

        //①リストのコンテンツ内をクリア
        List<GameObject> children = GetAllChildren.GetAll(contentObj);
        foreach (GameObject child in children)
        {
            Destroy(child);
        }

        // Rebuilds through the coroutine version, so the whole delete path stays non-blocking.
        StartCoroutine(GetEventRegistrationListCoroutine());
    }


    public void EditNewEventRegistrationData()
    {
        // Loads the editor without setting CreateEventManager.static_data, unlike
        // EditEventRegistrationData.
        SceneManager.LoadScene("EventManager");
    }
}
