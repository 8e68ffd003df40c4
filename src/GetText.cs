/*
 * Fetches text with UnityWebRequest synchronously, spinning until the request finishes or reports
 * an HTTP or network error, and returns null on any failure. When the URL has no extension, the
 * AutoExtention variant tries ".txt" and then ".csv" after the plain request.
 */
using UnityEngine;
using UnityEngine.Events;
using System.IO;
using UnityEngine.Networking;

public class GetText : MonoBehaviour
{

    public static string TextFromWebRequestAutoExtention(string url)
    {
        string text = null;

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.Send();
            while (!www.isDone)
            {
                if (www.isHttpError || www.isNetworkError)
                {
                    break;
                }
            }
            if (!www.isHttpError && !www.isNetworkError)
            {
                text = www.downloadHandler.text;
            }
        }
        // Path.GetExtension of "data/scene" is empty, so "data/scene.txt" and then
        // "data/scene.csv" are tried, and their result replaces the text from the bare URL.
        if (Path.GetExtension(url) == null || Path.GetExtension(url) == string.Empty)
        {
            text = TextFromWebRequest(url + ".txt");
            if (text == null)
            {
                text = TextFromWebRequest(url + ".csv");
            }
        }

        return text;
    }
    public static string TextFromWebRequest(string url)
    {
        string text = null;

        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            www.Send();
            while (!www.isDone)
            {
                if (www.isHttpError || www.isNetworkError)
                {
                    break;
                }
            }
            if (!www.isHttpError && !www.isNetworkError)
            {
                text = www.downloadHandler.text;
            }
        }

        return text;
    }
}
