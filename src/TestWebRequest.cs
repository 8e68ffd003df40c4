/*
 * When the component starts, posts scenario_id as a form field to URL and logs the response body
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class TestWebRequest : MonoBehaviour
{
    
    public string URL;
    public string scenario_id;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Test());
    }

    IEnumerator Test()
    {
        WWWForm data = new WWWForm();
        data.AddField("scenario_id", this.scenario_id);
        UnityWebRequest request = UnityWebRequest.Post(this.URL, data);
        yield return request.Send();
        Debug.Log(request.downloadHandler.text);
    }
}
