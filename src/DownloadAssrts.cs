/*
 * Downloads the asset set for the current language from the server into a Cache folder under
 * persistent data, then loads the "Loading" scene. Start creates the folder and runs APIAccess.
 * APIAccess awaits a time check, posts a version request, and then posts an asset request carrying
 * the last saved timestamp. It queues one GetAssetsAsync per returned asset, and
 * StartGetObjectCoroutine starts those at most ten at a time. Each finished download raises
 * endCount; Update turns that into the gauge and percent text and, once it equals assetCount,
 * saves the new timestamp and changes scene. The S3 and PHP based methods name cached files with
 * the same encrypted, Base64 scheme.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using LitJson;
using System.Text;
using System;
using System.Security.Cryptography;
using UnityEngine.UI;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.Util;
using UnityEngine.SceneManagement;

/// <summary>
/// 音源等アセット取得スクリプト
/// </summary>
public class DownloadAssrts : MonoBehaviour
{
    /// <summary>
    /// UI targets for the progress display: the percent label and gauge set by Update, and the
    /// layer shown once downloads begin.
    /// </summary>
    public Text text;
	public GaugeMaskScript gaugeMaskScript;
	public GameObject loadingLayer;
    /// <summary>
    /// Gate used by Test to run one PHP download at a time, and by the progress watchers to know
    /// when to stop.
    /// </summary>
    bool isProcessing;
    FileManager filemanager;
    S3Manager s3manager;
    bool test = false;

    /// <summary>
    /// Number of downloads in flight; GetAssetsAsync and the S3 methods raise it on start and lower
    /// it on completion, and S3Response treats zero as all done.
    /// </summary>
    int count;
    /// <summary>
    /// Completed downloads; StartGetObjectCoroutine frees a concurrency slot when it rises, and
    /// Update finishes the batch when it equals assetCount.
    /// </summary>
    int endCount;
    /// <summary>
    /// Total assets queued by APIAccess; zero means no batch has been set up, which keeps Update
    /// from dividing by zero or finishing early.
    /// </summary>
    int assetCount;
    /// <summary>
    /// Set once the scene change has been requested, so Update asks for it only once.
    /// </summary>
    bool isLoadScene = false;
	List<AmazonS3Client> s3ClientList = new List<AmazonS3Client> ();

	private void Awake() 
	{
	}

    private void Start()
    {
        filemanager = FileManager.Instance;
        s3manager = S3Manager.Instance;
        // The cache folder must exist before any download writes to it, because File.WriteAllBytes
        // does not create directories.
        if (Directory.Exists(Application.persistentDataPath + "/Cache") == false)
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Cache");
        }
        StartCoroutine(APIAccess());
    }
    
    private void Update()
    {
        // The gauge updates only once asset info exists and at least one asset is queued.
        if (NBPTMainSystem.assetGet != null && assetCount != 0)
        {
            // The percent is truncated to a whole number: with endCount 3 and assetCount 8,
            // 3/8*100 = 37.5 becomes 37, so the gauge gets 0.37 and the text shows "37%".
            float a = (int)(((float)endCount / (float)assetCount) * 100f);
            gaugeMaskScript.value = a / 100f;
            text.text = (int)a + "%";
        }
        
        if(assetCount != 0 && assetCount == endCount && !isLoadScene)
        {
            // Stores the server timestamp under a per-language key, so the next APIAccess sends it
            // with the asset request; a language code other than the four listed stores nothing.
            switch (Config.GetLanguage())
            {
                case "_ja":
                    PlayerPrefs.SetString("nbpt_timestamp_ja", NBPTMainSystem.assetGet.timestamp);
                    break;
                case "_en":
                    PlayerPrefs.SetString("nbpt_timestamp_en", NBPTMainSystem.assetGet.timestamp);
                    break;
                case "_de":
                    PlayerPrefs.SetString("nbpt_timestamp_de", NBPTMainSystem.assetGet.timestamp);
                    break;
                case "_fr":
                    PlayerPrefs.SetString("nbpt_timestamp_fr", NBPTMainSystem.assetGet.timestamp);
                    break;
            }

            // Save writes the timestamp out before the scene change starts.
            PlayerPrefs.Save();
            NBPTMainSystem.eventSystemObj.SetActive(true);
            SceneManager.LoadSceneAsync("Loading");
            // Without this flag the scene load and PlayerPrefs writes would repeat every frame
            // while the counts stay equal.
            isLoadScene = true;
        }
    }
    
    /// <summary>
    /// 最新のアプリバージョンの取得
    /// </summary>
    /// <returns></returns>
    IEnumerator APIAccess()
    {
        WWWForm request;

        IEnumerator coroutine = null;
        List<IEnumerator> coroutines = new List<IEnumerator>();

        // Any time-check coroutine already running is stopped before a fresh check is awaited.
        if (ApplicationManager.Instance.timeCheckCoroutine != null)
        {
            StopCoroutine(ApplicationManager.Instance.timeCheckCoroutine);
        }

        yield return ApplicationManager.Instance.TimeCheckCoroutine();

        yield return null;

        // isStop is read after the time check; when it is set, nothing is requested and the scene
        // stays as it is.
        if (!ApplicationManager.Instance.isStop)
        {
            request = new WWWForm();

            string timestampFromLocal = string.Empty;

            // The coroutine's last Current value, cast to bool, is taken as the request result;
            // false ends the method with only the event system re-enabled.
            coroutine = MyWebRequest.Post("app/version/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true, null, null);
            yield return StartCoroutine(coroutine);

            if (!(bool) coroutine.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }

            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield return null;

            request = new WWWForm();
            // Reads the same per-language key that Update and S3Response write.
            switch (Config.GetLanguage())
            {
                case "_ja":
                    timestampFromLocal = PlayerPrefs.GetString("nbpt_timestamp_ja", string.Empty);
                    break;
                case "_en":
                    timestampFromLocal = PlayerPrefs.GetString("nbpt_timestamp_en", string.Empty);
                    break;
                case "_de":
                    timestampFromLocal = PlayerPrefs.GetString("nbpt_timestamp_de", string.Empty);
                    break;
                case "_fr":
                    timestampFromLocal = PlayerPrefs.GetString("nbpt_timestamp_fr", string.Empty);
                    break;
            }

            // Without a saved timestamp for this language the field is left out entirely, so a
            // first run sends no timestamp.
            if (timestampFromLocal != string.Empty)
            {
                request.AddField("timestamp", timestampFromLocal);
            }

            request.AddField("platform", "android");
            // Only the part after the underscore is sent: "_ja" splits into "" and "ja", and "ja"
            // is used.
            request.AddField("lang", Config.GetLanguage().Split('_')[1]);

            coroutine = MyWebRequest.Post("asset/get", MyWebRequest.ErrorDialogType.OK_RETRY, request, true, null, null);
            yield return StartCoroutine(coroutine);

            if(!(bool) coroutine.Current)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
            NBPTMainSystem.eventSystemObj.SetActive(true);

            // An empty asset list goes straight to the Loading scene without touching the saved
            // timestamp.
            if(NBPTMainSystem.assetGet.assets.Count == 0)
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                SceneManager.LoadSceneAsync("Loading");
                yield break;
            }
            bool loadAssetCount = true;

            for (int i = 0; i < NBPTMainSystem.assetGet.assets.Count; ++i)
            {
                // Splits an S3 URL into bucket and key. For
                // ".../s3.amazonaws.com/mybucket/bgm/a.ogg", url_file is "mybucket/bgm/a.ogg",
                // bucketName is "mybucket" and fileName is "bgm/a.ogg"; the bucket is only logged.
                var filePath = NBPTMainSystem.assetGet.assets[i].fileURL;
                var FIND = "amazonaws.com/";
                var target_index = filePath.IndexOf(FIND);
                string url_file = filePath.Substring(target_index + FIND.Length, filePath.Length - target_index - FIND.Length);
                string bucketName = url_file.Split('/')[0];
                target_index = url_file.IndexOf(bucketName + "/");
                string fileName = url_file.Substring(target_index + bucketName.Length + 1, url_file.Length - target_index - bucketName.Length - 1);
                string saveFileName = NBPTMainSystem.assetGet.assets[i].assetID;
                // Strips an "_android" suffix from the asset ID so the cache name uses the plain
                // ID, for example "bgm01_android" becomes "bgm01"; shorter IDs and other endings
                // are kept as they are.
                if(saveFileName.Length >= 8)
                {
                    if(saveFileName.Substring(saveFileName.Length - 8, 8) == "_android")
                    {
                        saveFileName = saveFileName.Substring(0, saveFileName.Length - 8);
                    }
                }
				loadAssetCount = false;
                // assetCount counts every queued asset and gives Update its total.
                assetCount++;
			    Debug.Log("fileName : " + fileName);
                Debug.Log("BucketName : " + bucketName);
                Debug.Log("savefileName : " + saveFileName);
                // The enumerator is only created here; nothing runs until StartGetObjectCoroutine
                // starts it.
                coroutines.Add(GetAssetsAsync (filePath, fileName, saveFileName));

            }

			// Stays true only when the loop queued nothing, in which case the Loading scene is
			// loaded directly.
			if (loadAssetCount) 
			{
				NBPTMainSystem.eventSystemObj.SetActive (true);
				SceneManager.LoadSceneAsync ("Loading");
				yield break;
			}

			loadingLayer.SetActive (true);
			// This is not awaited, so APIAccess ends here while the downloads and Update carry the
			// batch to completion.
			StartCoroutine (StartGetObjectCoroutine (coroutines));

        }
         
    }
    
    /// <summary>
    /// Downloads one asset over HTTP and stores it in the cache. The cache name is saveFileName (or
    /// fileName when that is null) cut to its last path part, encrypted, then Base64 encoded with
    /// "/" replaced by "_". Stalled or failed requests are restarted with no limit on attempts, and
    /// endCount rises only after the file is written.
    /// </summary>
    IEnumerator GetAssetsAsync(string url, string fileName, string saveFileName)
    {
        count++;
        yield return null;
        byte[] fileNames = null;
        if (saveFileName != null)
        {
            yield return fileNames = Encoding.UTF8.GetBytes(Path.GetFileName(saveFileName));
        }
        else
        {
            yield return fileNames = Encoding.UTF8.GetBytes(Path.GetFileName(fileName));
        }
        yield return fileNames = Encrypt_Decrypt.Encryption(fileNames);
        string str = Convert.ToBase64String(fileNames);
        // The replacement keeps the Base64 text usable as a single file name, since "/" would be
        // read as a folder separator.
        str = str.Replace("/", "_");
        // Escaping applies only to the URL; the file on disk is named with the unescaped str, so
        // "+" and "=" stay literal in the name.
        string str1 = WWW.EscapeURL(str);

        string str2 = Welletec8Sever.url + "/ios/" + str1;

        str2 = Welletec8Sever.url + "/android/" + str1;
        
        WWW www = new WWW(str2);
        Debug.LogError(str2);

        // Each pass waits for the current request; a stall or an error replaces www with a new
        // request for the same URL and loops again.
        while (true)
        {
            bool flag = false;
            float waitWeaponTimer = 0f;
            float old = 0f;
            int timeOutCount = 40;

            // Time.deltaTime is added only while progress is zero or unchanged from the last
            // frame, and any movement resets the timer. The request is therefore restarted after
            // 40 seconds without progress, not after 40 seconds in total.
            while(!(www.isDone))
            {
                if (waitWeaponTimer >= timeOutCount)
                {
                    flag = true;
                    break;
                }
                if (www.progress <= 0f || www.progress == old)
                {
                    waitWeaponTimer += Time.deltaTime;
                }
                else
                {
                    waitWeaponTimer = 0f;
                }
                old = www.progress;
                yield return null;
            }

            if (flag)
            {
                Debug.Log("繼續類型A");
                Debug.Log(saveFileName + " " + str2);
                www = new WWW(str2);
                timeOutCount += 40;
                continue;
            }

            // An error text that is empty or only whitespace counts as success.
            if (www.error != null && www.error.Trim() != string.Empty)
            {
                timeOutCount += 40;
                Debug.Log("繼續類型B");
                Debug.Log(saveFileName + " " + str2);
                Debug.LogError(www.error);
                www = new WWW(str2);
                continue;
            }

            break;
        }

        // Reached only after a request finished without error.
        var data = www.bytes;

        Debug.LogWarning(Application.persistentDataPath + "/Cache/" + str + "   " + Encrypt_Decrypt.DecryptionString(str));
        File.WriteAllBytes(Application.persistentDataPath + "/Cache/" + str, data);

        // Update may change scene as soon as endCount reaches assetCount, so endCount rises only
        // after the file is on disk.
        count--;
        endCount++;
        Debug.Log("endCount = " + endCount);
    }

	/// <summary>
	/// Starts the get object coroutine.
	/// </summary>
	/// <returns>The get object coroutine.</returns>
	/// <param name="coroutines">Coroutines.</param>
	IEnumerator StartGetObjectCoroutine(List<IEnumerator> coroutines)
	{
		
		// oldEndCount follows endCount one step per frame, and each step frees one slot in
		// useCount. Several downloads finishing in the same frame therefore free their slots over
		// the following frames.
		int oldEndCount = endCount;
		int useCount = 0;

        // Maximum number of downloads that have been started but not yet counted as finished.
        int max = 10;

        // The loop ends once every enumerator has been started, without waiting for the last
        // downloads; Update handles completion. With 25 assets, one starts per frame until 10 are
        // running, and each later start waits for a completion to be counted.
        for (int i = 0; endCount < coroutines.Count && i < coroutines.Count;)
		{
            if(useCount < max)
            {
                StartCoroutine(coroutines[i]);
                useCount++;
                i++;
            }

			if (oldEndCount != endCount) 
			{
				oldEndCount++;
				useCount--;
			}

			yield return null;
		}
	}

    /// <summary>
    /// Requests one S3 object through the AWS SDK and hands the result to S3Response. count is
    /// raised here and lowered by S3Response before each retry, so a retry leaves it unchanged.
    /// </summary>
    void GetObject(AmazonS3Client Client, string fileName, string BucketName, string saveFileName = null)
    {
        count++;
        Client.GetObjectAsync(BucketName, fileName, 
            responseObj =>
        {
            S3Response(Client, fileName, BucketName, saveFileName, responseObj);
            return;
        }, null);
    }
    
    /// <summary>
    /// S3取得資源をいったん個別コルーチンで実行
    /// </summary>
    /// <param name="Client"></param>
    /// <param name="fileName"></param>
    /// <param name="BucketName"></param>
    IEnumerator GetObjectCoroutine(AmazonS3Client Client, string fileName, string BucketName, string saveFileName = null)
    {
        // Makes the same request as GetObject, but runs the callback on the Unity main thread; the
        // coroutine ends one frame later without waiting for the response.
        count++;
        var options = new AsyncOptions()
        {
            ExecuteCallbackOnMainThread = true
        };
        Client.GetObjectAsync(BucketName, fileName, 
            responseObj =>
        {
            S3Response(Client, fileName, BucketName, saveFileName, responseObj);
        }, options);
        yield return null;
    }

    /// <summary>
    /// S3レスポンス
    /// </summary>
    /// <param name="Client"></param>
    /// <param name="fileName"></param>
    /// <param name="BucketName"></param>
    /// <param name="responseObj"></param>
    void S3Response(AmazonS3Client Client, string fileName, string BucketName, string saveFileName, AmazonServiceResult<GetObjectRequest, GetObjectResponse> responseObj)
    {
        // A missing result or missing response is retried through GetObject with the same
        // arguments, with no limit on attempts; count is lowered first because GetObject raises it
        // again.
        if ((responseObj == null))
       {
            Debug.Log("responseObjはnullです");
            count--;
            GetObject(Client, fileName, BucketName,saveFileName);
            return;
        }
        Debug.Log("responseObjはnullじゃないです");
        if (responseObj.Response == null)
        {
            Debug.Log("responseObj.Responseはnullです");
            count--;
            GetObject(Client, fileName, BucketName, saveFileName);
            return;
        }
        Debug.Log("responseObj.Responseはnullじゃないです");
        var response = responseObj.Response;
        if ((response.ResponseStream != null))
        {
            // The whole stream is read in one call, using its reported length.
            var reader = new BinaryReader(response.ResponseStream);
            var data = reader.ReadBytes((int)reader.BaseStream.Length);


            // Uses the same cache naming as GetAssetsAsync, so either path writes a given asset
            // under the same file name.
            byte[] fileNames;
            if (saveFileName != null)
            {
                fileNames = Encoding.UTF8.GetBytes(Path.GetFileName(saveFileName));
            }
            else
            {
                fileNames = Encoding.UTF8.GetBytes(Path.GetFileName(fileName));
            }
            fileNames = Encrypt_Decrypt.Encryption(fileNames);

            string str = Convert.ToBase64String(fileNames);
            str = str.Replace("/", "_");
            Debug.Log(str);
            Debug.Log(Encrypt_Decrypt.DecryptionString(str));
            File.WriteAllBytes(Application.persistentDataPath + "/Cache/" + str, data);

            count--;
            endCount++;
            Debug.Log("endCount = " + endCount);
            // Completion is judged here by count reaching zero rather than by assetCount; the
            // timestamp is then saved and Loading is loaded, as Update does.
            if (count == 0)
            {
                switch (Config.GetLanguage())
                {
                    case "_ja":
                        PlayerPrefs.SetString("nbpt_timestamp_ja", NBPTMainSystem.assetGet.timestamp);
                        break;
                    case "_en":
                        PlayerPrefs.SetString("nbpt_timestamp_en", NBPTMainSystem.assetGet.timestamp);
                        break;
                    case "_de":
                        PlayerPrefs.SetString("nbpt_timestamp_de", NBPTMainSystem.assetGet.timestamp);
                        break;
                    case "_fr":
                        PlayerPrefs.SetString("nbpt_timestamp_fr", NBPTMainSystem.assetGet.timestamp);
                        break;
                }

                PlayerPrefs.Save();
                NBPTMainSystem.eventSystemObj.SetActive(true);
                SceneManager.LoadSceneAsync("Loading");

            }
        }

    }

   
    /// <summary>
    /// Updates resources through PHP endpoints. It compares the server's resource creation time
    /// with a locally saved copy; if that copy differs or is missing, it fetches the file list and
    /// per-file dates. Every file whose date differs from the saved one is downloaded, and the new
    /// time and dates are saved only when all of those downloads succeed.
    /// </summary>
    IEnumerator Test()
    {
        isProcessing = true;

        if (Directory.Exists(Application.persistentDataPath + "/Cache") == false)
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Cache");
        }
        bool useUpdateFile = false;
        byte[] time = null;
        // The server time is fetched before the local check, and its raw bytes are kept in time so
        // they can be saved at the end.
        UnityWebRequest request = UnityWebRequest.Get(Setting.phpURL + "GetResourcesCreateTime.php");
        yield return request.Send();
        if(File.Exists(filemanager.FilePath(Path.GetFileName("GetResourcesCreateTime.dat"))))
        {
            var getTime = request.downloadHandler.text;

            FileInfo fi = new FileInfo(filemanager.FilePath(Path.GetFileName("GetResourcesCreateTime.dat")));
            string localGetTime;
            using (StreamReader sr = new StreamReader(fi.OpenRead(), Encoding.UTF8))
            {
                localGetTime = sr.ReadToEnd();
            }

            // Plain text comparison, so any difference, even in whitespace, counts as an update.
            if(getTime != localGetTime)
            {
                time = request.downloadHandler.data;
                useUpdateFile = true;
            }
        }
        else
        {
            time = request.downloadHandler.data;
            useUpdateFile = true;
        }

        if (useUpdateFile)
        {
            List<string> newFileNames = new List<string>();
            request = UnityWebRequest.Get(Setting.phpURL + "GetResourcesFileName.php");
            yield return request.Send();

            // fileNames comes from a JSON array of names and getDate from a JSON object indexed by
            // those names; on is kept to save as the new local date file.
            string[] fileNames = JsonMapper.ToObject<string[]>(request.downloadHandler.text);
            byte[] date = request.downloadHandler.data;
            request = UnityWebRequest.Get(Setting.phpURL + "GetResourcesDate.php");
            yield return request.Send();
            byte[] on = request.downloadHandler.data;
            JsonData getDate = JsonMapper.ToObject(request.downloadHandler.text);
            UnityEngine.Debug.Log(request.downloadHandler.text);
            if (File.Exists(filemanager.FilePath(Path.GetFileName("GetResourcesDate.dat"))))
            {
                FileInfo fi = new FileInfo(filemanager.FilePath(Path.GetFileName("GetResourcesDate.dat")));
                JsonData localDates;
                using (StreamReader sr = new StreamReader(fi.OpenRead(), Encoding.UTF8))
                {
                    string localDate = sr.ReadToEnd();
                    localDates = JsonMapper.ToObject(localDate);
                }
                for (int i = 0; i < fileNames.Length; ++i)
                {
                    // Any exception during the comparison is treated as a changed file, so the
                    // file is downloaded rather than skipped.
                    try
                    {
                        if (getDate[fileNames[i]].ToString() != localDates[fileNames[i]].ToString())
                        {
                            newFileNames.Add(fileNames[i]);
                        }
                    }
                    catch
                    {
                        newFileNames.Add(fileNames[i]);
                    }
                }
            }
            else
            {
                for (int i = 0; i < fileNames.Length; ++i)
                {
                    newFileNames.Add(fileNames[i]);
                }
            }
            // isProcessing acts as a one-at-a-time gate: each iteration waits until it is false,
            // sets it for its own download, and clears it when done or failed.
            isProcessing = false;
            for (int index = 0; index < newFileNames.Count; ++index)
            {
                while (isProcessing)
                {
                    yield return null;
                }
                isProcessing = true;
                WWWForm form = new WWWForm();
                form.AddField("filename", newFileNames[index]);
                request = UnityWebRequest.Post(Setting.phpURL + "DownloadResources.php", form);
                // The watcher runs while isProcessing is true and stops once progress reaches 1.
                StartCoroutine(UnityWebRequestDownloadProgressShow(newFileNames[index], request));
                yield return request.Send();
                // After Send completes, the loop also waits for downloadProgress to reach 1.
                while (request.downloadProgress < 1f)
                {
                    yield return null;
                }
                // A failed file is skipped, but clearing useUpdateFile stops the time and date
                // files from being saved, so the next run compares against the old ones and tries
                // again.
                if (request.isNetworkError || request.isHttpError)
                {
                    useUpdateFile = false;
                    isProcessing = false;
                    continue;
                }
                byte[] data = request.downloadHandler.data;
                byte[] fileName = Encoding.UTF8.GetBytes(Path.GetFileName(newFileNames[index]));
				fileName = Encrypt_Decrypt.Encryption(fileName);
                string str = Convert.ToBase64String(fileName);
                UnityEngine.Debug.Log(str);
                str = str.Replace("/", "_");
                UnityEngine.Debug.Log(Encrypt_Decrypt.DecryptionString(str));
                File.WriteAllBytes(Application.persistentDataPath + "/Cache/" +
						str, data);
                isProcessing = false;
            }
            
            if (useUpdateFile)
            {
                File.WriteAllBytes(Application.persistentDataPath + "/Cache/" + Path.GetFileName("GetResourcesCreateTime.dat"), time);
                File.WriteAllBytes(Application.persistentDataPath + "/Cache/" + Path.GetFileName("GetResourcesDate.dat"), on);
            }
        }

        // Records that a first startup has happened; the flag is set to 1 once and not reset here.
        int firstStartup = 0;
        firstStartup = PlayerPrefs.GetInt("nbpt_first_startup", 0);
        if (firstStartup == 0) {
            firstStartup = 1;
            PlayerPrefs.SetInt("nbpt_first_startup", 1);
            PlayerPrefs.Save();
        }

		// The scene load is awaited before isProcessing is cleared.
		yield return SceneManager.LoadSceneAsync("Loading");
        isProcessing = false;
    }
    
	/// <returns>The request upload progress show.</returns>
	/// <param name="filename">Filename.</param>
	/// <param name="request">Request.</param>
    public IEnumerator UnityWebRequestUpLoadProgressShow(string filename, UnityWebRequest request)
    {
        // Waits until the upload reports full progress or isProcessing is cleared; it only tracks
        // progress and sets no UI.
        while (isProcessing)
        {
            if (request.uploadProgress >= 1.0f)
            {
                break;
            }
            yield return null;
        }
    }

	/// <returns>The request down load progress show.</returns>
	/// <param name="filename">Filename.</param>
	/// <param name="request">Request.</param>
	public IEnumerator UnityWebRequestDownloadProgressShow(string filename, UnityWebRequest request)
	{
	    // Keeps the highest download progress seen and stops once it reaches 1 or isProcessing is
	    // cleared; no UI is updated here.
	    float oldTime = 0;
        while (isProcessing)
        {
            if (oldTime < request.downloadProgress)
            {
                oldTime = request.downloadProgress;
            }
            if (oldTime >= 1f)
            {
                break;
            }
            yield return null;
        }
	}
}
