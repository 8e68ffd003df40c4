/*
 * Lists the route registrations stored under the event directory named in static_dirname. Loading
 * posts that directory name to get a list of file names, then posts each name to fetch its data.
 * Each result is parsed into eventroot_dataList and shown as one prefab row under contentObj. A
 * row's buttons either open the route editor or scenario list, handing data through static fields
 * before a scene load, or delete the entry on the server and rebuild every row. The plain methods
 * spin until each request finishes, while the Coroutine variants yield and must be run with
 * StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;

public class CreateEventRoot_List : MonoBehaviour
{
    /// <summary>
    /// Set by the scene that opens this list. Only its last path segment is sent, because
    /// Path.GetFileName drops everything before the final separator; for example, a/b sends b.
    /// </summary>
    public static string static_dirname;

    [SerializeField] private GameObject contentObj;
    [SerializeField] private GameObject eventroot_ListObjectPrefab;

    /// <summary>
    /// Shared by every load; it is cleared at the start so a rebuild after a delete does not keep
    /// earlier entries.
    /// </summary>
    private CreateEventRoot_Manager.EventRoot_RegistrationDataList eventroot_dataList = new CreateEventRoot_Manager.EventRoot_RegistrationDataList();

    // Start is called before the first frame update
    void Start()
    {
        GetEventRoot_RegistrationList();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GetEventRoot_RegistrationList()
    {
        WWWForm form = new WWWForm();
        eventroot_dataList.data.Clear();
        form.AddField("dirname", Path.GetFileName(static_dirname));
        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_RegistrationList.php", form);
        // The empty while loop below holds the main thread until the response is done, so the
        // whole list loads within one frame.
        www.Send();

        while (!www.isDone) ;
        // The response must be a JSON array of file names. Index i in it matches both
        // eventroot_dataList.data[i] and the row built below.
        string[] filenames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        form = new WWWForm();
        for (int i = 0; i < filenames.Length; i++)
        {
            // 指定したイベントIDを送信する
            form.AddField("dirname", Path.GetFileName(static_dirname));
            form.AddField("filename", Path.GetFileName(filenames[i]));
            www = UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_RegistrationData.php", form);
            www.Send();

            // 送信待ち
            while (!www.isDone) ;

            Debug.Log(www.downloadHandler.text);

            // Each response is parsed as one route entry; a body that is not valid JSON for that
            // type makes JsonMapper throw and stops the loop.
            CreateEventRoot_Manager.EventRoot_RegistrationData eventroot_data = JsonMapper.ToObject<CreateEventRoot_Manager.EventRoot_RegistrationData>(www.downloadHandler.text);
            eventroot_dataList.data.Add(eventroot_data);
        }

        for (int i = 0; i < eventroot_dataList.data.Count; i++)
        {
            // Rows are created in file-list order and named by index. SetParent with false keeps
            // the prefab's local layout instead of its world position.
            GameObject displayObject = (GameObject)Instantiate(eventroot_ListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            displayObject.name = "eventroot_ListObject_" + i;

            // displayObjectを、contentObjの子として設定する
            displayObject.transform.SetParent(contentObj.transform, false);

            //Prefabにアタッチしているスクリプトにアクセスして、数字をセットしている
            CreateEventRoot_ListObjectScript getScript = displayObject.GetComponent<CreateEventRoot_ListObjectScript>();

            // eventroot_Manager作成時の初期値設定
            getScript.text_managementID.text = eventroot_dataList.data[i].management_id;
            // type is turned into text with ToString, so the label shows its default string form.
            getScript.text_type.text = eventroot_dataList.data[i].type.ToString();
            getScript.text_name.text = eventroot_dataList.data[i].titleName;

            // A copy is needed because the for loop shares one variable i across iterations.
            // Without tmp, every listener would read i after the loop, equal to the count, and
            // index past the end.
            int tmp = i;

            getScript.button_hensyu.onClick.AddListener(() =>
            {
                // Uses the entry and file name captured for this row, not whatever the list holds
                // at some other index.
                EditEventRoot_RegistrationData(eventroot_dataList.data[tmp], filenames[tmp]);
            });

            getScript.button_delete.onClick.AddListener(() =>
            {
                DeleteEventRoot_RegistrationData(filenames[tmp]);
            });
            getScript.button_scenario.onClick.AddListener(() =>
            {
                EditEventRoute_Scenario_RegistrationDataList(filenames[tmp]);
            });
        }
    }

    public IEnumerator GetEventRoot_RegistrationListCoroutine()
    {
        WWWForm form = new WWWForm();
        eventroot_dataList.data.Clear();
        form.AddField("dirname", Path.GetFileName(static_dirname));
        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_RegistrationList.php", form);

        // Yielding lets frames continue while each request runs; rows appear only after all
        // entries are fetched.
        yield return www.Send();

        string[] filenames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        form = new WWWForm();
        for (int i = 0; i < filenames.Length; i++)
        {
            // 指定したイベントIDを送信する
            form.AddField("dirname", Path.GetFileName(static_dirname));
            form.AddField("filename", Path.GetFileName(filenames[i]));
            www = UnityWebRequest.Post(Setting.phpURL + "GetEventRoute_RegistrationData.php", form);

            // 送信待ち
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);

            CreateEventRoot_Manager.EventRoot_RegistrationData eventroot_data = JsonMapper.ToObject<CreateEventRoot_Manager.EventRoot_RegistrationData>(www.downloadHandler.text);
            eventroot_dataList.data.Add(eventroot_data);
        }

        for (int i = 0; i < eventroot_dataList.data.Count; i++)
        {
            GameObject displayObject = (GameObject)Instantiate(eventroot_ListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            displayObject.name = "eventroot_ListObject_" + i;

            // displayObjectを、contentObjの子として設定する
            displayObject.transform.SetParent(contentObj.transform, false);

            //Prefabにアタッチしているスクリプトにアクセスして、数字をセットしている
            CreateEventRoot_ListObjectScript getScript = displayObject.GetComponent<CreateEventRoot_ListObjectScript>();

            getScript.text_managementID.text = eventroot_dataList.data[i].management_id;
            getScript.text_type.text = eventroot_dataList.data[i].type.ToString();
            getScript.text_name.text = eventroot_dataList.data[i].titleName;

            // Per-row copy of the index for the listeners, as in the synchronous version.
            int tmp = i;

            getScript.button_hensyu.onClick.AddListener(() =>
            {
                EditEventRoot_RegistrationData(eventroot_dataList.data[tmp], filenames[tmp]);
            });

            getScript.button_delete.onClick.AddListener(() =>
            {
                DeleteEventRoot_RegistrationData(filenames[tmp]);
            });
            getScript.button_scenario.onClick.AddListener(() =>
            {
                EditEventRoute_Scenario_RegistrationDataList(filenames[tmp]);
            });
        }
    }

    // イベントルーティング情報を編集する
    public void EditEventRoot_RegistrationData(CreateEventRoot_Manager.EventRoot_RegistrationData data, string dirname)
    {
        // Hands the entry to the route editor scene through a static field, which must be set
        // before the scene load.
        CreateEventRoot_Manager.static_data = data;

        SceneManager.LoadScene("EventRoute_Manager");
    }

    // イベントルーティング情報を編集する
    public void EditEventRoute_Scenario_RegistrationDataList(string dirname)
    {
        // staticファイルネームにイベントルーティングの情報を入れる
        CreateEventRoot_Scenario_List.static_dirname = dirname;
        // The scenario list scene reads the chosen file name from its static_dirname.
        SceneManager.LoadScene("EventRoute_Scenario_List");
    }

    // イベントルーティング情報を削除する
    public void DeleteEventRoot_RegistrationData(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("dirname", Path.GetFileName(static_dirname));
        form.AddField("filename", Path.GetFileName(filename));
        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "DeleteEventRoute_RegistrationData.php", form);
        www.Send();

        while (!www.isDone) ;
        Debug.Log(www.downloadHandler.text);

        // Every row under contentObj is destroyed before the list is fetched again, so rows are
        // not duplicated; Unity removes destroyed objects at the end of the frame.
        List<GameObject> displayobjectList = GetAllChildren.GetAll(contentObj);
        foreach (var displayObject in displayobjectList)
        {
            Destroy(displayObject);
        }
        // Rebuilds synchronously, repeating both request steps for all remaining files.
        GetEventRoot_RegistrationList();
    }

    // イベントルーティング情報を削除する
    public IEnumerator DeleteEventRoot_RegistrationDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("dirname", Path.GetFileName(static_dirname));
        form.AddField("filename", Path.GetFileName(filename));
        UnityWebRequest www = UnityWebRequest.Post(Setting.phpURL + "DeleteEventRoute_RegistrationData.php", form);

        yield return www.Send();

        Debug.Log(www.downloadHandler.text);

        List<GameObject> displayobjectList = GetAllChildren.GetAll(contentObj);
        foreach (var displayObject in displayobjectList)
        {
            Destroy(displayObject);
        }
        // The rebuild runs as its own coroutine, so this method returns before the new rows exist.
        StartCoroutine(GetEventRoot_RegistrationListCoroutine());
    }

    // イベントルーティング情報を編集する
    public void EditNewEventRoot_RegistrationData()
    {
        // Opens the route editor without setting CreateEventRoot_Manager.static_data here, so
        // whatever value it already holds is left unchanged.
        SceneManager.LoadScene("EventRoute_Manager");
    }

    // イベント一覧画面へ戻る
    public void ReturnScene()
    {
        // Returns to the event list; the entries loaded here are not kept.
        SceneManager.LoadScene("EventList");
    }
}
