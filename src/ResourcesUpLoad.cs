/*
 * Keeps local copies of server resource files up to date and uploads local files to the same
 * server. On start, a coroutine compares a server timestamp with a cached copy. If they differ, or
 * no cache exists, it fetches the file list and per-file dates, queues changed or unknown files,
 * and downloads them one at a time into persistentDataPath. It writes both caches only if every
 * download succeeded. Dialog handlers post one file or a whole folder to an upload script. The
 * isProcessing flag is shared by every coroutine here: it serializes requests and ends the
 * progress displays. Helpers turn image files into textures and sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Networking;
using System.Diagnostics;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using LitJson;

public class ResourcesUpLoad : MonoBehaviour
{
    public Text text;
    public Image image;
    public Text filenametext;
    public Text progress;
    public Text num;
    /// <summary>
    /// True while a request is in flight. Sequential loops wait on it, progress coroutines run only
    /// while it is set, and the upload entry points do nothing if it is already true.
    /// </summary>
    private bool isProcessing;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Test());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator Test()
    {


        // Claimed before the first request, so an upload started during the sync check returns
        // without sending anything.
        isProcessing = true;
        bool is_dateLoad = false;

        UnityWebRequest request = UnityWebRequest.Get(Setting.phpURL + "GetResourcesCreateTime.php");
        yield return request.Send();
        // Cached only once every file it stands for has come down.
        byte[] createTime = request.downloadHandler.data;

        if (File.Exists(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesCreateTime.dat")))
        {
            string cache_time;

            using (StreamReader streamReader = new StreamReader((new FileInfo(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesCreateTime.dat"))).OpenRead(), System.Text.Encoding.UTF8))
            {
                cache_time = streamReader.ReadToEnd();
            }


            // Compared as raw strings, so any difference in the response text triggers a resync,
            // as does a missing cache file.
            if (cache_time != request.downloadHandler.text)
            {

                is_dateLoad = true;
            }
            else
            {
                Debug.Log("あああああ");
            }
        }
        else
        {
            is_dateLoad = true;
        }

        if (is_dateLoad)
        {
            List<string> dateUpdateList = new List<string>();


            request = UnityWebRequest.Get(Setting.phpURL + "GetResourcesFileName.php");
            yield return request.Send();
            // The name list is expected to be a JSON array of strings.
            string[] filenames = JsonMapper.ToObject<string[]>(request.downloadHandler.text);
            byte[] bytes = request.downloadHandler.data;


            request = UnityWebRequest.Get(Setting.phpURL + "GetResourcesDate.php");
            yield return request.Send();
            byte[] bytes2 = request.downloadHandler.data;
            // Parsed as a JSON object keyed by file name. The raw bytes2 are kept so this exact
            // response can become the new date cache after a full success.
            JsonData ResourcesCreateDateJsonData = JsonMapper.ToObject(request.downloadHandler.text);

            UnityEngine.Debug.Log(request.downloadHandler.text);


            if (File.Exists(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesDate.dat")))
            {
                UnityEngine.Debug.Log("いいいいい");
                JsonData cacheCreateDateJsonData;

                using (StreamReader streamReader = new StreamReader((new FileInfo(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesDate.dat"))).OpenRead(), System.Text.Encoding.UTF8))
                {
                    cacheCreateDateJsonData = JsonMapper.ToObject(streamReader.ReadToEnd());
                }


                // A file is queued when its date string differs from the cached one. The catch
                // also queues names missing from either object, because the LitJson string indexer
                // throws on an absent key. For example, a file new on the server is not in the
                // cache, so it is added.
                for (int i = 0; i < filenames.Length; i++)
                {
                    try
                    {
                        if(ResourcesCreateDateJsonData[filenames[i]].ToString() != cacheCreateDateJsonData[filenames[i]].ToString())
                        {
                            dateUpdateList.Add(filenames[i]);
                        }
                    }
                    catch
                    {
                        dateUpdateList.Add(filenames[i]);
                    }
                }

            }
            else
            {
                // Without a date cache there is nothing to compare against, so every listed file
                // is downloaded.
                for (int i = 0; i < filenames.Length; i++)
                {
                    dateUpdateList.Add(filenames[i]);
                }
            }

            filenametext.text = string.Empty;
            progress.text = string.Empty;
            num.text = string.Empty;
            filenametext.gameObject.SetActive(true);
            progress.gameObject.SetActive(true);
            num.gameObject.SetActive(true);

            // Cleared so the first iteration does not wait. Each later iteration waits until the
            // previous download releases the flag, then claims it.
            isProcessing = false;
            for (int i = 0; i < dateUpdateList.Count; i++)
            {
                while (isProcessing)
                {
                    yield return null;
                }
                isProcessing = true;

                WWWForm form;
                form = new WWWForm();
                UnityEngine.Debug.Log(dateUpdateList[i]);
                form.AddField("filename", dateUpdateList[i]);
                request = UnityWebRequest.Post(Setting.phpURL + "DownloadResources.php", form);

                // The counter is 1-based: the third of five files shows "3 / 5".
                num.text = (i + 1) + " / " + dateUpdateList.Count;
                // Started before Send. It polls the request every frame until the flag drops or
                // progress reaches 1.
                StartCoroutine(UnityWebRequestDownloadProgressShow(dateUpdateList[i], request));
                yield return request.Send();
                while (request.downloadProgress < 1)
                    yield return null;

                // A failed file is skipped, not retried. Clearing is_dateLoad keeps both caches
                // unwritten. On the next start the old timestamp cache forces a resync, and the
                // old date entry re-queues the failed file.
                if (request.isNetworkError || request.isHttpError)
                {
                    is_dateLoad = false;
                    isProcessing = false;
                    continue;
                }
                // Stored under its bare file name, overwriting any earlier copy. Directory parts
                // of the server name are dropped.
                File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName(dateUpdateList[i]), request.downloadHandler.data);
                isProcessing = false;
            }
            // Reached with is_dateLoad still true only when no download failed in this pass.
            if (is_dateLoad)
            {
                File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesDate.dat"), bytes2);
                File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesCreateTime.dat"), createTime);
            }

            filenametext.gameObject.SetActive(false);
            progress.gameObject.SetActive(false);
            num.gameObject.SetActive(false);
        }


            // Released on every path, including when nothing needed downloading, so uploads can
            // start afterwards.
            isProcessing = false;
    }


    /// <summary>
    /// Reads every file directly inside the chosen folder (not subfolders) fully into memory before
    /// the upload starts. A null dialog result means no folder was chosen, so nothing happens.
    /// </summary>
    public void Folder_Browser_Dialog()
    {
        string folder = FileDialog.OpenFolder();
        if (folder == null) return;
        List<string> filenames = new List<string>();
        List<byte[]> dataList = new List<byte[]>();
        foreach (string path in Directory.GetFiles(folder))
        {
            filenames.Add(Path.GetFileName(path));
            dataList.Add(File.ReadAllBytes(path));
        }
        StartCoroutine(PushMultiDataProcessing(filenames, dataList));
    }

    /// <summary>
    /// Single-file variant: the whole file is read into memory and sent under its bare name.
    /// </summary>
    public void Open_File_Dialog()
    {
        string path = FileDialog.OpenFile();
        if (path == null) return;
        StartCoroutine(PushDataProcessing(Path.GetFileName(path), File.ReadAllBytes(path)));
    }


    /// <summary>
    /// Sends each file in list order, one request at a time. The lists must be index-aligned, and
    /// dataList's count drives the loop. If another operation holds the flag, the call ends
    /// immediately and these files are not sent.
    /// </summary>
    private IEnumerator PushMultiDataProcessing(List<string> filenames, List<byte[]> dataList)
    {
        if (isProcessing==false)
        {
            filenametext.text = string.Empty;
            progress.text = string.Empty;
            num.text = string.Empty;
            filenametext.gameObject.SetActive(true);
            progress.gameObject.SetActive(true);
            num.gameObject.SetActive(true);

            for (int i = 0; i < dataList.Count; i++)
            {
                while (isProcessing)
                {
                    yield return null;
                }
                isProcessing = true;

                WWWForm form;
                form = new WWWForm();
                UnityEngine.Debug.Log(filenames[i]);
                // The bytes go as a form file part called "file", and the name is sent again as a
                // plain "filename" field.
                form.AddBinaryData("file", dataList[i], filenames[i], "file");
                form.AddField("filename", filenames[i]);
                UnityWebRequest request = UnityWebRequest.Post(Setting.phpURL + "UpLoadFile.php", form);

                num.text = (i + 1) + " / " + dataList.Count;
                StartCoroutine(UnityWebRequestUpLoadProgressShow(filenames[i], request));
                yield return request.Send();

                // Only isHttpError is checked. Otherwise the response code and body are logged,
                // and either way the loop continues with the next file.
                if (request.isHttpError)
                {
                    UnityEngine.Debug.Log(request.error);
                }
                else
                {
                    UnityEngine.Debug.Log(request.responseCode);
                    UnityEngine.Debug.Log(request.downloadHandler.text);
                }

                isProcessing = false;
            }

            filenametext.gameObject.SetActive(false);
            progress.gameObject.SetActive(false);
            num.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Unlike the batch version, this claims the flag itself because there is no waiting loop, and
    /// it leaves the num counter untouched.
    /// </summary>
    private IEnumerator PushDataProcessing(string filename, byte[] data)
    {
        if (isProcessing == false)
        {
            isProcessing = true;
            filenametext.text = string.Empty;
            progress.text = string.Empty;
            filenametext.gameObject.SetActive(true);
            progress.gameObject.SetActive(true);


            WWWForm form;
            form = new WWWForm();
            UnityEngine.Debug.Log(filename);
            form.AddBinaryData("file", data, filename, "file");
            form.AddField("filename", filename);
            UnityWebRequest request = UnityWebRequest.Post(Setting.phpURL + "UpLoadFile.php", form);

            StartCoroutine(UnityWebRequestUpLoadProgressShow(filename, request));
            yield return request.Send();

            if (request.isHttpError)
            {
                UnityEngine.Debug.Log(request.error);
            }
            else
            {
                UnityEngine.Debug.Log(request.responseCode);
                UnityEngine.Debug.Log(request.downloadHandler.text);
            }

            isProcessing = false;

            filenametext.gameObject.SetActive(false);
            progress.gameObject.SetActive(false);
        }
    }


    // UnityWebRequestでアップロードをしてるときの進捗状況を表示する
    public IEnumerator UnityWebRequestUpLoadProgressShow(string filename, UnityWebRequest request)
    {
        // Each frame it shows the truncated percentage, for example 0.756 becomes "75%". It stops
        // when upload progress reaches 1 or the owning coroutine clears the flag.
        while (isProcessing)
        {
            UnityEngine.Debug.Log(filename +" : " + request.uploadProgress);
            filenametext.text = filename;
            progress.text = ((int)(request.uploadProgress * 100)).ToString() + "%";
            if (request.uploadProgress >= 1)
            {
                break;
            }
            yield return null;
        }
    }

    // UnityWebRequestでダウンロードをしてるときの進捗状況を表示する
    public IEnumerator UnityWebRequestDownloadProgressShow(string filename, UnityWebRequest request)
    {
        // Holds the highest progress seen, so the shown percentage never moves backwards even if
        // downloadProgress reads lower on a later frame.
        float progressFloat = 0;

        while (isProcessing)
        {
            if (progressFloat < request.downloadProgress)
            {
                progressFloat = request.downloadProgress;
            }
            UnityEngine.Debug.Log(filename +" : " + progressFloat);
            filenametext.text = filename;
            progress.text = ((int)(progressFloat * 100)).ToString() + "%";
            if (progressFloat >= 1)
            {
                break;
            }
            yield return null;
        }
    }


    /// <summary>
    /// A null or destroyed texture fails Unity's bool conversion and yields null. The sprite covers
    /// the whole texture with its pivot at the bottom-left corner.
    /// </summary>
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite Sprite = null;
        if (texture)
        {
            Sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
        }
        return Sprite;
    }

    /// <summary>
    /// Returns null when the file does not exist, because no texture is produced.
    /// </summary>
    public Sprite SpriteFromFile(string path)
    {
        Sprite Sprite = null;
        Texture2D Texture2D = Texture2DFromFile(path);
        if (Texture2D)
        {
            Sprite = SpriteFromTexture2D(Texture2D);
        }
        Texture2D = null;
        return Sprite;
    }

    /// <summary>
    /// Reads the whole file in one call; the int cast limits this to lengths that fit in an int.
    /// </summary>
    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D Texture2D = null;
        if (System.IO.File.Exists(path)) {
            FileStream File = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader Binary = new BinaryReader(File);
            byte[] bytes = Binary.ReadBytes((int)Binary.BaseStream.Length);
            Binary.Close();
            File.Dispose();
            File = null;
            if (bytes != null)
            {
                // The 2x2 size is only a starting size. LoadImage resizes the texture to the
                // decoded image when given PNG or JPG data.
                Texture2D = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                Texture2D.LoadImage(bytes);
            }
                bytes = null;
        }
        return Texture2D;
    }
}
