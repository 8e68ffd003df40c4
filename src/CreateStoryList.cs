/*
 * Downloads a list of scenario file paths from a PHP server, then fetches each file's story data
 * and builds one list row per story under a content object. It also wires each row's edit and
 * delete buttons. Edit stores the chosen story in CreateStoryManager.static_data and loads the
 * StoryManager scene. Delete posts the file name to the server, destroys every row under the
 * content object and rebuilds the whole list. storyDataList is cleared at the start of each
 * rebuild, and its indices line up with the downloaded path array.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class CreateStoryList : MonoBehaviour
{
    /// <summary>
    /// Parent that every created row is attached to; deletion destroys all of its children before
    /// the list is rebuilt.
    /// </summary>
    [SerializeField]
    GameObject contentObj = null;

    /// <summary>
    /// Row prefab, which must carry a CreateStoryListObjectScript because its texts and buttons are
    /// filled in right after instantiation.
    /// </summary>
    [SerializeField]
    GameObject storyListObjectPrefab = null;

    /// <summary>
    /// Stories in the order the server listed them; row i and its buttons refer to entry i.
    /// </summary>
    CreateStoryManager.StoryDataList storyDataList = new CreateStoryManager.StoryDataList();

    // Start is called before the first frame update
    void Start()
    {
        GetScenarioList();
    }

    // Update is called once per frame
    void Update()
    {
       
    }

    /// <summary>
    /// シナリオリストをサーバからローカルにダウンロード
    /// </summary>
    public void GetScenarioList()
    {
        // Cleared first so a rebuild after a delete does not append to the stories from the
        // previous build.
        storyDataList.data.Clear();

        var req = UnityWebRequest.Get(Setting.phpURL + "GetScenarioList.php");
        req.Send();
        // Spins until the request has finished, so the response text is complete before it is
        // parsed.
        while (!req.isDone) { }
        // The reply is a JSON array of file paths; its length sets how many data requests follow.
        string[] strArray = LitJson.JsonMapper.ToObject<string[]>(req.downloadHandler.text);

        WWWForm wf = new WWWForm();

        for (int i = 0; i < strArray.Length; i++)
        {
            // Only the file-name part of each listed path is sent to the server.
            wf.AddField("filename", Path.GetFileName(strArray[i]));
            req = UnityWebRequest.Post(Setting.phpURL + "GetScenarioData.php", wf);
            req.Send();
            while (!req.isDone) { }
            Debug.Log(req.downloadHandler.text);

            var wordDataItem = LitJson.JsonMapper.ToObject<CreateStoryManager.StoryData>(req.downloadHandler.text);

            // One story is added per listed path, so storyDataList.data[i] and strArray[i]
            // describe the same file.
            storyDataList.data.Add(wordDataItem);
        }

        for (int i = 0; i < storyDataList.data.Count; i++)
        {
            GameObject listObj = (GameObject)Instantiate(storyListObjectPrefab, new Vector3(0, 0, 0), transform.rotation);
            listObj.name = "storyListObject_" + i;
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            listObj.transform.SetParent(contentObj.transform, false);


            CreateStoryListObjectScript script = listObj.GetComponent<CreateStoryListObjectScript>();
            script.text_managementID.text = storyDataList.data[i].management_id;
            script.text_title.text = storyDataList.data[i].title;
            script.text_targetChara.text = storyDataList.data[i].targetChara;
            script.text_stage.text = storyDataList.data[i].stage.ToString();
            script.text_storyNo.text = storyDataList.data[i].storyNo.ToString();

            // Per-iteration copy of i for the closures; capturing the loop variable itself would
            // hand every button the value i has after the loop ends.
            int tmp = i;
            script.button_hensyu.onClick.AddListener(() =>
            {
                EditScenarioData(storyDataList.data[tmp]);
            });

            script.button_delete.onClick.AddListener(() =>
            {
                // The full listed path is passed; DeleteScenarioData reduces it to a file name
                // before posting.
                DeleteScenarioData(strArray[tmp]);
            });

        }
    }

    /// <summary>
    /// Coroutine form of GetScenarioList that yields on each Send, so requests complete across
    /// frames before the same parsing and row building run.
    /// </summary>
    public IEnumerator GetScenarioListCoroutine()
    {
        storyDataList.data.Clear();

        var req = UnityWebRequest.Get(Setting.phpURL + "GetScenarioList.php");
        yield return req.Send();
        while (!req.isDone) { }
        string[] strArray = LitJson.JsonMapper.ToObject<string[]>(req.downloadHandler.text);

        WWWForm wf = new WWWForm();

        for (int i = 0; i < strArray.Length; i++)
        {
            wf.AddField("filename", Path.GetFileName(strArray[i]));
            req = UnityWebRequest.Post(Setting.phpURL + "GetScenarioData.php", wf);
            yield return req.Send();
            while (!req.isDone) { }
            Debug.Log(req.downloadHandler.text);

            var wordDataItem = LitJson.JsonMapper.ToObject<CreateStoryManager.StoryData>(req.downloadHandler.text);

            storyDataList.data.Add(wordDataItem);
        }

        for (int i = 0; i < storyDataList.data.Count; i++)
        {
            GameObject listObj = (GameObject)Instantiate(storyListObjectPrefab, new Vector3(0, 0, 0), transform.rotation);
            listObj.name = "storyListObject_" + i;
            listObj.transform.SetParent(contentObj.transform, false);


            CreateStoryListObjectScript script = listObj.GetComponent<CreateStoryListObjectScript>();
            script.text_managementID.text = storyDataList.data[i].management_id;
            script.text_title.text = storyDataList.data[i].title;
            script.text_targetChara.text = storyDataList.data[i].targetChara;
            script.text_stage.text = storyDataList.data[i].stage.ToString();
            script.text_storyNo.text = storyDataList.data[i].storyNo.ToString();

            int tmp = i;
            script.button_hensyu.onClick.AddListener(() =>
            {
                EditScenarioData(storyDataList.data[tmp]);
            });

            script.button_delete.onClick.AddListener(() =>
            {
                DeleteScenarioData(strArray[tmp]);
            });

        }
    }

    /// <summary>
    /// シナリオ情報編集
    /// </summary>
    public void EditScenarioData(CreateStoryManager.StoryData data)
    {
        // The StoryManager scene reads the chosen story from this static field, so it is set
        // before the scene loads.
        CreateStoryManager.static_data = data;
        SceneManager.LoadScene("StoryManager");
    }

    /// <summary>
    /// シナリオ情報削除
    /// </summary>
    public void DeleteScenarioData(string filename)
    {
        WWWForm wf = new WWWForm();
        Debug.Log(filename);
        wf.AddField("filename", Path.GetFileName(filename));
        var req = UnityWebRequest.Post(Setting.phpURL + "DeleteScenarioData.php", wf);
        req.Send();
        while (!req.isDone) { }
        Debug.Log(req.downloadHandler.text);

        // All existing rows are removed so the rebuild below does not add a second copy of each
        // row.
        List<GameObject> list = GetAllChildren.GetAll(contentObj);
        foreach (GameObject item in list)
        {
            Destroy(item);
        }
        // Rebuilds from the server so the list reflects the deletion.
        GetScenarioList();
    }

    /// <summary>
    /// Coroutine form of DeleteScenarioData: it yields on the delete request, then rebuilds with
    /// the non-coroutine GetScenarioList.
    /// </summary>
    public IEnumerator DeleteScenarioDataCoroutine(string filename)
    {
        WWWForm wf = new WWWForm();
        Debug.Log(filename);
        wf.AddField("filename", Path.GetFileName(filename));
        var req = UnityWebRequest.Post(Setting.phpURL + "DeleteScenarioData.php", wf);
        yield return req.Send();
        while (!req.isDone) { }
        Debug.Log(req.downloadHandler.text);

        List<GameObject> list = GetAllChildren.GetAll(contentObj);
        foreach (GameObject item in list)
        {
            Destroy(item);
        }
        GetScenarioList();
    }

    /// <summary>
    /// Opens the StoryManager scene without assigning CreateStoryManager.static_data, unlike
    /// EditScenarioData.
    /// </summary>
    public void EditNewItemRegistrationData()
    {
        SceneManager.LoadScene("StoryManager");
    }
}
