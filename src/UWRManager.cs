/*
 * Runs UnityWebRequests as coroutines on a hidden host object kept across scene loads, so a
 * request outlives the scene that started it. Every overload forwards to the seven-parameter
 * StartWebRequest, passing nulls for what it omits. That method checks its input, finds a host and
 * starts ConnectionWebRequest. ConnectionWebRequest builds the request, adds headers, reports
 * download progress each frame and passes the finished request to the callback. The callback
 * receives null instead of a request when the url is empty or no host is found.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// UnityWebRequestを遷移と関係なくコール
/// </summary>
public static class UWRManager
{
    public delegate void UWRCallback(UnityWebRequest uwr);
    public delegate void ProgressCallback(float progress);

    public static void StartWebRequest(string url, UWRCallback callback)
    {
        StartWebRequest(url, null, null, null, null, callback, null);
    }

    public static void StartWebRequest(string url, string method, UWRCallback callback)
    {
        StartWebRequest(url, method, null, null, null, callback, null);
    }

    public static void StartWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler, UWRCallback callback)
    {
        StartWebRequest(url, method, downloadHandler, uploadHandler, null, callback, null);
    }

    public static void StartWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler, UWRCallback callback, ProgressCallback progress)
    {
        StartWebRequest(url, method, downloadHandler, uploadHandler, null, callback, progress);
    }

    public static void StartWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler, Dictionary<string, string> headers, UWRCallback callback)
    {
        StartWebRequest(url, method, downloadHandler, uploadHandler, headers, callback, null);
    }

    public static void StartWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler, Dictionary<string, string> headers, UWRCallback callback, ProgressCallback progress)
    {
        // With no callback there is nothing to receive the result, so no request is made.
        if (callback == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(url))
        {
            callback.Invoke(null);
            return;
        }

        MonoBehaviour monoBehaviour = GetMonoBehaviour();

        if (monoBehaviour == null)
        {
            callback.Invoke(null);
            return;
        }

        monoBehaviour.StartCoroutine(ConnectionWebRequest(url, method, downloadHandler, uploadHandler, headers, callback, progress));
    }

    /// <summary>
    /// Convenience for JSON APIs: sends a POST with a Content-Type of application/json.
    /// </summary>
    public static void StartWebRequestJson(string url, DownloadHandler downloadHandler, UploadHandler uploadHandler, UWRCallback callback)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        StartWebRequest(url, "POST", downloadHandler, uploadHandler, headers, callback, null);
    }

    static IEnumerator ConnectionWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler, Dictionary<string, string> headers, UWRCallback callback, ProgressCallback progress)
    {
        UnityWebRequest uwr = null;

        if (string.IsNullOrEmpty(url))
        {
            if (callback != null)
            {
                callback(uwr);
            }
            yield break;
        }
        // Either handler selects the four-argument constructor; otherwise a non-empty method or
        // the url-only constructor is used.
        if (downloadHandler != null || uploadHandler != null)
        {
            uwr = new UnityWebRequest(url, method, downloadHandler, uploadHandler);
        }
        else if (!string.IsNullOrEmpty(method))
        {
            uwr = new UnityWebRequest(url, method);
        }
        else
        {
            uwr = new UnityWebRequest(url);
        }

        if (headers != null)
        {
            foreach (KeyValuePair<string, string> item in headers)
            {
                uwr.SetRequestHeader(item.Key, item.Value);
            }
        }

        // Send is not yielded on; the loop below polls isDone once per frame so progress can be
        // reported while the request runs.
        uwr.Send();

        while (!uwr.isDone)
        {
            if (progress != null)
            {
                progress(uwr.downloadProgress);
            }
            yield return null;
        }

        // The callback gets the request whether it succeeded or failed, so callers inspect its
        // error and response code themselves.
        if (callback != null)
        {
            callback(uwr);
        }

    }

    /// <summary>
    /// Coroutine host created on first use; Unity's null check also reports a destroyed host as
    /// null, so a destroyed host is recreated.
    /// </summary>
    static MonoBehaviour host;

    class UWRHost : MonoBehaviour
    {
    }

    static MonoBehaviour GetMonoBehaviour()
    {
        if (host == null)
        {
            GameObject hostObject = new GameObject("UWRManager");
            Object.DontDestroyOnLoad(hostObject);
            host = hostObject.AddComponent<UWRHost>();
        }

        MonoBehaviour mb = host;
        if (mb != null)
        {
            return mb;
        }

        // Fallback: the first active GameObject that has any MonoBehaviour is borrowed to run the
        // coroutine.
        foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
        {
            if (go.activeInHierarchy)
            {
                var script = go.GetComponent<MonoBehaviour>();
                if (script != null)
                {
                    mb = script;
                    break;
                }
            }
        }

        return mb;
    }
}
