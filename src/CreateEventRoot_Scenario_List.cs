/*
 * Shows the scenario records of one event route as a scrolling list, read from a server directory
 * two levels deep: CreateEventRoot_List.static_dirname, then this class's static_dirname. It first
 * asks the server for the file names, then fetches and parses each file in turn into
 * eventRoot_Scenario_List, keeping the same order. One row prefab is made per record under
 * contentObj, and its buttons are bound to edit or delete that record. Deleting posts the file
 * name, destroys every row and rebuilds the list from the server. Each operation exists twice: a
 * blocking version that spins until the request completes, and a coroutine version that yields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;
using System.IO;

public class CreateEventRoot_Scenario_List : MonoBehaviour
{
    /// <summary>
    /// Name of the second directory level; only its last path segment is sent to the server.
    /// </summary>
    public static string static_dirname = null;

    [SerializeField] GameObject contentObj;
    [SerializeField] GameObject eventroot_Scenario_ListObjectPrefab;

    /// <summary>
    /// Records in the same order as the file names they came from, so index i in both refers to the
    /// same file.
    /// </summary>
    private CreateEventRoot_Scenario_Manager.EventRoot_ScenarioList eventRoot_Scenario_List
                    = new CreateEventRoot_Scenario_Manager.EventRoot_ScenarioList();     //jsonクラス

    // Start is called before the first frame update
    void Start()
    {
        GetScenarioList();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GetScenarioList()
    {

        // Cleared first so a rebuild after a delete does not keep the records from the previous
        // load.
        eventRoot_Scenario_List.data.Clear();

        WWWForm form = new WWWForm();
        form.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        form.AddField("dirname2", Path.GetFileName(static_dirname));

        UnityWebRequest file = UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_Scenario_RegistrationList.php", form);
        file.Send();
        // Spins on isDone, so this method returns only after the response has arrived and holds
        // the current frame until then.
        while (!file.isDone) { }

        // The list endpoint's reply is parsed as a JSON array of strings; an empty array means no
        // records are fetched and no rows are made.
        var filenameList = JsonMapper.ToObject<string[]>(file.downloadHandler.text);

        form = new WWWForm();

        //データを取得
        for (int i = 0; i < filenameList.Length; ++i)
        {

            form.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
            form.AddField("dirname2", Path.GetFileName(static_dirname));
            form.AddField("filename", Path.GetFileName(filenameList[i]));

            file = UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_Scenario_RegistrationData.php", form);
            file.Send();
            while (!file.isDone) { }

            Debug.Log(file.downloadHandler.text);

            // Each file's body is parsed straight into a scenario record and appended in file-name
            // order.
            CreateEventRoot_Scenario_Manager.EventRoot_ScenarioData loaddata = JsonMapper.ToObject<CreateEventRoot_Scenario_Manager.EventRoot_ScenarioData>(file.downloadHandler.text);

            eventRoot_Scenario_List.data.Add(loaddata);
        }

        //表示させるシナリオリストの数を決定する
        for (int i = 0; i < eventRoot_Scenario_List.data.Count; ++i)
        {
            //GameObjectの用意
            GameObject emptyObj = GameObject.Instantiate(eventroot_Scenario_ListObjectPrefab
                                                        , new Vector3(0, 0, 0), transform.rotation) as GameObject;

            //エンプティの名前
            emptyObj.name = "storyListObject_" + i;

            //親を設定
            emptyObj.transform.SetParent(contentObj.transform, false);

            CreateEventRoot_Scenario_ListObjectScript scrobjScript
                                    = emptyObj.GetComponent<CreateEventRoot_Scenario_ListObjectScript>();

            scrobjScript.text_managementID.text = eventRoot_Scenario_List.data[i].management_id;     //管理ID
            scrobjScript.text_title.text = eventRoot_Scenario_List.data[i].title;               //タイトル
            scrobjScript.text_targetChara.text = eventRoot_Scenario_List.data[i].targetChara;   //対象キャラ
            scrobjScript.text_stage.text = eventRoot_Scenario_List.data[i].stage.ToString();    //ステージ
            scrobjScript.text_storyNo.text = eventRoot_Scenario_List.data[i].storyNo.ToString();//ストーリーNo

            // The loop variable is shared by every closure made in the loop, so each listener
            // captures its own copy; without it, every row would use the final index.
            int tmp = i;

            //編集ボタンで読み込み
            scrobjScript.button_hensyu.onClick.AddListener(delegate
            {
                this.EditScenarioData(eventRoot_Scenario_List.data[tmp]);
            });

            //削除ボタンで削除
            scrobjScript.button_delete.onClick.AddListener(delegate
            {
                // Deletes by file name, not by record, relying on both lists sharing the same
                // index.
                this.DeleteScenarioData(filenameList[tmp]);
            });

        }


    }

    /// <summary>
    /// Does the same as GetScenarioList but yields on each request, so frames keep running while it
    /// waits.
    /// </summary>
    public IEnumerator GetScenarioListCoroutine()       //コルーチンで取得待ち制御
    {
        eventRoot_Scenario_List.data.Clear();

        WWWForm form = new WWWForm();
        form.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        form.AddField("dirname2", Path.GetFileName(static_dirname));

        UnityWebRequest file = UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_Scenario_RegistrationList.php", form);
        yield return file.Send();

        // Read after the yield, when the list request has completed.
        string[] filenameList = JsonMapper.ToObject<string[]>(file.downloadHandler.text);

        form = new WWWForm();

        //データを取得
        for (int i = 0; i < filenameList.Length; ++i)
        {

            form.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
            form.AddField("dirname2", Path.GetFileName(static_dirname));
            form.AddField("filename", Path.GetFileName(filenameList[i]));

            file = UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_Scenario_RegistrationData.php", form);
            yield return file.Send();

            Debug.Log(file.downloadHandler.text);

            CreateEventRoot_Scenario_Manager.EventRoot_ScenarioData loaddata = JsonMapper.ToObject<CreateEventRoot_Scenario_Manager.EventRoot_ScenarioData>(file.downloadHandler.text);

            eventRoot_Scenario_List.data.Add(loaddata);
        }

        //表示させるシナリオリストの数を決定する
        for (int i = 0; i < eventRoot_Scenario_List.data.Count; ++i)
        {
            //GameObjectの用意
            GameObject emptyObj = GameObject.Instantiate(eventroot_Scenario_ListObjectPrefab
                                                        , new Vector3(0, 0, 0), transform.rotation) as GameObject;

            //エンプティの名前
            emptyObj.name = "storyListObject_" + i;

            //親を設定
            emptyObj.transform.SetParent(contentObj.transform, false);

            CreateEventRoot_Scenario_ListObjectScript scrobjScript
                                    = emptyObj.GetComponent<CreateEventRoot_Scenario_ListObjectScript>();

            scrobjScript.text_managementID.text = eventRoot_Scenario_List.data[i].management_id;     //管理ID
            scrobjScript.text_title.text = eventRoot_Scenario_List.data[i].title;               //タイトル
            scrobjScript.text_targetChara.text = eventRoot_Scenario_List.data[i].targetChara;   //対象キャラ
            scrobjScript.text_stage.text = eventRoot_Scenario_List.data[i].stage.ToString();    //ステージ
            scrobjScript.text_storyNo.text = eventRoot_Scenario_List.data[i].storyNo.ToString();//ストーリーNo

            int tmp = i;

            //編集ボタンで読み込み
            scrobjScript.button_hensyu.onClick.AddListener(delegate
            {
                this.EditScenarioData(eventRoot_Scenario_List.data[tmp]);
            });

            //削除ボタンで削除
            scrobjScript.button_delete.onClick.AddListener(delegate
            {
                this.DeleteScenarioData(filenameList[tmp]);
            });

        }


    }

    //編集
    public void EditScenarioData(CreateEventRoot_Scenario_Manager.EventRoot_ScenarioData data)
    {
        // Hands the chosen record to the scenario editor through its static field; the scene load
        // that follows reads it there.
        CreateEventRoot_Scenario_Manager.static_data
            = data;

        SceneManager.LoadScene("EventRoute_Scenario_Manager");
    }

    //削除
    public void DeleteScenarioData(string filename)
    {
        WWWForm file = new WWWForm();

        Debug.Log(filename);

        file.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        file.AddField("dirname2", Path.GetFileName(static_dirname));
        file.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest postData = UnityWebRequest.Post(Setting.phpURL + "DeleteEventRoute_Scenario_RegistrationData.php", file);
        postData.Send();
        while (!postData.isDone);

        Debug.Log(postData.downloadHandler.text);

        List<GameObject> obj;

        // Every object GetAllChildren.GetAll returns for contentObj is destroyed.
        obj = GetAllChildren.GetAll(contentObj);

        foreach (GameObject child in obj)
        {
            // Destroy takes effect at the end of the frame, so the new rows are created in the
            // same call while the old ones still exist.
            GameObject.Destroy(child);
        }

        // The rebuild asks the server again instead of removing one row locally.
        GetScenarioList();

    }

    /// <summary>
    /// Does the same as DeleteScenarioData but yields on the request and rebuilds through the
    /// coroutine version of the list load.
    /// </summary>
    public IEnumerator DeleteScenarioDataCoroutine(string filename)
    {
        WWWForm file = new WWWForm();

        Debug.Log(filename);

        file.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        file.AddField("dirname2", Path.GetFileName(static_dirname));
        file.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest postData = UnityWebRequest.Post(Setting.phpURL + "DeleteEventRoute_Scenario_RegistrationData.php", file);
        yield return postData.Send();

        Debug.Log(postData.downloadHandler.text);

        List<GameObject> obj;

        obj = GetAllChildren.GetAll(contentObj);

        foreach(GameObject child in obj)
        {
            GameObject.Destroy(child);
        }

        // Started as its own coroutine, so this one ends without waiting for the reload.
        StartCoroutine(GetScenarioListCoroutine());

        yield break;
    }

    //シナリオデータ編集画面に移動する
    public void EditNewEventRoute_Scenario_RegistrationData()
    {
        // Opens the scenario editor without setting its static data, so it starts from a new,
        // empty record.
        SceneManager.LoadScene("EventRoute_Scenario_Manager");
    }

    //イベントルートリストへ戻る
    public void ReturnScene()
    {
        SceneManager.LoadScene("EventRoute_List");
    }
}
