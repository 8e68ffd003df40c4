/*
 * Loads Unity asset bundles from local files and hands out the sprites, audio clips and text
 * inside them, caching both the opened bundles and the loaded assets in static dictionaries.
 * Before a sprite getter can find anything, the matching *_AssetBundleManifestLoadAsync coroutine
 * must have filled its manifest dictionary, which maps each name in a bundleName_* list to the
 * asset names that bundle holds. The getter then searches those lists, finds the bundle file,
 * opens it once and caches it. Audio getters skip the manifests and read bundles that Load has put
 * in assetBundleDic. Every file lookup tries the plain bundle name first and
 * Encrypt_Decrypt.EncryptionString of it second. Release works at three levels:
 * LoadedDataCacheClear drops cached sprites, UnLoadAssetBundle releases per-category bundles but
 * keeps loaded assets, and CacheClear destroys the bundles in assetBundleDic together with their
 * assets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using LitJson;

using UnityEngine.Networking;

 
/// <summary>
/// Every member is static, so the component holds no per-instance state and all callers share the
/// dictionaries below until they are cleared. The IEnumerator methods do nothing until something
/// drives them, for example StartCoroutine on any MonoBehaviour.
/// </summary>
public class MyAssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// キャッシュしているDictionaryのClear
    /// </summary>
    public static void LoadedDataCacheClear()
    {
        // Only the BG, CG, BANNER and ADVBT sprite caches are emptied; the UI cache keeps its
        // entries. Opened bundles stay in their dictionaries, so a later BG, CG or BANNER getter
        // call for a dropped name takes the already-open-bundle branch and loads the sprite from
        // it again.
        assetBundleLoadedDataDic_BG.Clear();
        assetBundleLoadedDataDic_CG.Clear();

        assetBundleLoadedDataDic_BANNER.Clear();
        assetBundleLoadedDataDic_ADVBT.Clear();

        // Runs after the Clear calls, so sprites that only these caches referenced are now
        // unreferenced and can be freed. The returned AsyncOperation is not awaited here.
        Resources.UnloadUnusedAssets();
       
    }

    /// <summary>
    /// すべてのアセットバンドルをアンロードする
    /// </summary>
    public static void UnLoadAssetBundle()
    {
        // Each category is released with Unload(false). This frees the bundle data but keeps the
        // assets already loaded from it, so sprites still held in the assetBundleLoadedDataDic_*
        // caches stay usable. assetBundleDic and the assetBundle_BANNER and assetBundle_ADVBT
        // fields are not touched.
        UnloadAssetBundleDic(assetBundleDic_BG, bundleName_BG);
        UnloadAssetBundleDic(assetBundleDic_CG, bundleName_CG);

        UnloadAssetBundleDic(assetBundleDic_ADVBT, bundleName_ADVBT);

        UnloadAssetBundleDic(assetBundleDic_BANNER, bundleName_BANNER);
        UnloadAssetBundleDic(assetBundleDic_BGM, bundleName_BGM);
        UnloadAssetBundleDic(assetBundleDic_UI, bundleName_UI);

        // Frees assets that nothing references any more, such as sprites from the bundles just
        // released that no cache or scene object still holds.
        Resources.UnloadUnusedAssets();               

    }

    /// <summary>
    /// Walks the bundleName list, not the dictionary's keys, so Unload(false) is called only for
    /// entries stored under a listed name; the Clear at the end then drops every entry either way.
    /// For a listed name with no entry, TryGetValue leaves ab null and that name is skipped.
    /// </summary>
    public static void UnloadAssetBundleDic(Dictionary<string, AssetBundle> dictionary, List<string> bundleName)
    {
        for (int i = 0; i < bundleName.Count; i++)
        {
            AssetBundle ab = null;
            dictionary.TryGetValue(bundleName[i], out ab);
            if (ab != null)
            {
                ab.Unload(false);
            }
        }

        // After this Clear the next getter call misses the dictionary and opens the bundle file
        // again, instead of reusing a handle that was just released.
        dictionary.Clear();
    }


    /// <summary>
    /// Returns true as soon as any of the six per-category bundle dictionaries that
    /// UnLoadAssetBundle releases holds an entry, and false only when all six are empty.
    /// assetBundleDic and the single-bundle fields are not inspected.
    /// </summary>
    public static bool CheckUnloadAssetBundle()
    {

        if(assetBundleDic_ADVBT.Count != 0)
        {
            return true;
        }

        if (assetBundleDic_BANNER.Count != 0)
        {
            return true;
        }

        if (assetBundleDic_BG.Count != 0)
        {
            return true;
        }

        if (assetBundleDic_BGM.Count != 0)
        {
            return true;
        }
        if (assetBundleDic_CG.Count != 0)
        {
            return true;
        }
        if (assetBundleDic_UI.Count != 0)
        {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Opens one bundle file into assetBundleDic. The key is the name the caller passed, even when
    /// the file was found under its encrypted name, and that plain name is the key the audio
    /// getters look up. count and isDone form a counter shared by every Load running at once: count
    /// rises on entry and falls on each exit path, and isDone becomes true only when count is back
    /// at zero.
    /// </summary>
    public static IEnumerator Load(string BundleName,string category)
    {

        // Example: three Load coroutines started together raise count to 3 and set isDone to
        // false. As the first two finish, count drops to 2 and then 1, and only the third sets
        // isDone back to true.
        count++;

        isDone = false;

        //BundleNameが存在するか
        string Bundle = string.Empty;

        // The plain name is tried first, then its encrypted form. Only the file path changes; the
        // dictionary key stays BundleName.
        if (fileManager.FileExists(BundleName))
        {
            Bundle = BundleName;
        }
        else
        {
            //アセットバンドル名を暗号化
            Bundle = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(Bundle))
            {
         
            }
            else
            {
                // The early exit undoes the increment as well. Without it count would never return
                // to zero, and isDone would stay false for every later waiter.
                count--;
                if (count == 0)
                    isDone = true;

                yield break;
            }
      
        }


        // Opens the bundle straight from its file path. The manifest and list loaders instead read
        // the whole file into memory through UnityWebRequest first.
        var myLoadedAssetBundle = AssetBundle.LoadFromFileAsync(fileManager.FilePath(Bundle));//Streaming All
        yield return myLoadedAssetBundle;

        // A package already stored under this name is kept when the open fails.
        // assetBundleNameList, however, gets the name again on each successful open, so CacheClear
        // may visit the same key more than once.
        if (myLoadedAssetBundle.assetBundle != null)
        {
            assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
            assetBundleNameList.Add(BundleName);
        }
        // Logged whether or not the open succeeded.
        Debug.Log(BundleName);

        // One more frame passes before the counter drops, so isDone turns true no earlier than the
        // frame after the last bundle finished opening.
        yield return null;

        count--;
        if(count == 0)
        isDone = true;
    }


    /// <summary>
    /// BG
    /// </summary>
    /// <returns></returns>
    public static IEnumerator BG_AssetBundleManifestLoadAsync()
    {
        //manifestのみのを先に読み込む
        string BundleName = "bg_assetbundlemanifestlist";

        // Reads the BG manifest bundle. If neither the plain nor the encrypted file exists, the
        // coroutine ends before the Clear below, so assetBundleManifestDic_BG keeps whatever it
        // held before.
        if (fileManager.FileExists(BundleName))
        {

        }
        else
        {

            //アセットバンドル名を暗号化
            BundleName = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(BundleName))
            {
 
            }
            else
            {
                Debug.Log("AssetBundleManifestLoadAsync : " + BundleName);
                yield break;
            }

        }
        Debug.Log("AssetBundleManifestLoadAsync : " + BundleName);

        // The manifest file is read as bytes through UnityWebRequest, with FileManager.URI put in
        // front of the local path, and the bundle is then opened from those bytes.
        UnityWebRequest request = UnityWebRequest.Get(FileManager.URI + fileManager.FilePath(BundleName));
        yield return request.SendWebRequest();

        var myLoadedAssetBundle = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
        yield return myLoadedAssetBundle;

        // Stored under the file name actually found, which may be the encrypted one, and added to
        // assetBundleNameList so that CacheClear later destroys it together with its text assets.
        assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
        assetBundleNameList.Add(BundleName);
        TextAsset TextData = null;

        // Cleared only after the new manifest bundle is open, then refilled with one entry per BG
        // bundle name that has a text asset. A bundle name with no text asset gets no entry, and
        // the getters skip such bundles.
        assetBundleManifestDic_BG.Clear();
        for (int i = 0; i < bundleName_BG.Count; i++)
        {
            // The text asset is looked up by the content bundle's own name, so the manifest bundle
            // has to contain one text asset named after each bundle in bundleName_BG.
            TextData = myLoadedAssetBundle.assetBundle.LoadAsset<TextAsset>(bundleName_BG[i]);

            if (TextData != null)
            {
                List<string> strList = new List<string>();

                using (StringReader sr = new StringReader(TextData.text))
                {
                    string text;

                    while ((text = sr.ReadLine()) != null)
                    {
                        // Only lines containing "Assets/" count, and each is cut down to a file
                        // name without extension. A line ending in Assets/BG/bg_001.png becomes
                        // bg_001, so a getter's filename must be given in that form to match.
                        if( text.IndexOf("Assets/") != -1 )
                            strList.Add(Path.GetFileNameWithoutExtension(text));
                    }

                    // Keyed by the content bundle's plain name, which is the key the getters use
                    // even when the bundle files are stored under encrypted names.
                    assetBundleManifestDic_BG[bundleName_BG[i]] = strList;

                }

            }
            
        }
        // One frame is yielded after parsing, so a caller waiting on this coroutine resumes no
        // earlier than the next frame.
        yield return null;

    }

    /// <summary>
    /// CG
    /// </summary>
    /// <returns></returns>
    public static IEnumerator CG_AssetBundleManifestLoadAsync()
    {
        //manifestのみのを先に読み込む
        string BundleName = "cg_assetbundlemanifestlist";

        // Same steps as the BG manifest loader, applied to the CG manifest file, bundleName_CG and
        // assetBundleManifestDic_CG. A missing file leaves the previous CG entries in place.
        if (fileManager.FileExists(BundleName))
        {

        }
        else
        {

            //アセットバンドル名を暗号化
            BundleName = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(BundleName))
            {

            }
            else
            {
                Debug.Log("AssetBundleManifestLoadAsync : " + BundleName);
                yield break;
            }

        }
        Debug.Log("AssetBundleManifestLoadAsync : " + BundleName);

        UnityWebRequest request = UnityWebRequest.Get(FileManager.URI + fileManager.FilePath(BundleName));
        yield return request.SendWebRequest();

        var myLoadedAssetBundle = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
        yield return myLoadedAssetBundle;

        // The manifest bundle stays open in assetBundleDic until CacheClear. Running this
        // coroutine again adds the same name to assetBundleNameList once more.
        assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
        assetBundleNameList.Add(BundleName);
        TextAsset TextData = null;

        // Filled only from bundle names already present in bundleName_CG. If the list is empty
        // when this runs, the dictionary stays empty and every CG getter returns null.
        assetBundleManifestDic_CG.Clear();
        for (int i = 0; i < bundleName_CG.Count; i++)
        {
            TextData = myLoadedAssetBundle.assetBundle.LoadAsset<TextAsset>(bundleName_CG[i]);

            if (TextData != null)
            {
                List<string> strList = new List<string>();

                using (StringReader sr = new StringReader(TextData.text))
                {
                    string text;

                    while ((text = sr.ReadLine()) != null)
                    {
                        // No quote stripping here, unlike the BANNER, UI and ADVBT loaders. A
                        // quote left in a line can therefore end up in the stored name and stop it
                        // matching a plain filename.
                        if (text.IndexOf("Assets/") != -1)
                            strList.Add(Path.GetFileNameWithoutExtension(text));
                    }

                    assetBundleManifestDic_CG[bundleName_CG[i]] = strList;

                }

            }
           
        }
        yield return null;

    }

    /// <summary>
    /// BGM
    /// </summary>
    /// <returns></returns>
    public static IEnumerator BGM_AssetBundleManifestLoadAsync()
    {
        //manifestのみのを先に読み込む
        string BundleName = "bgm_assetbundlemanifestlist";

        // Fills assetBundleManifestDic_BGM in the same way. The audio getters below search
        // assetBundleDic directly and do not read this dictionary.
        if (fileManager.FileExists(BundleName))
        {

        }
        else
        {

            //アセットバンドル名を暗号化
            BundleName = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(BundleName))
            {

            }
            else
            {
                Debug.Log("AssetBundleManifestLoadAsync : " + BundleName);
                yield break;
            }

        }
        Debug.Log("AssetBundleManifestLoadAsync : " + BundleName);

        UnityWebRequest request = UnityWebRequest.Get(FileManager.URI + fileManager.FilePath(BundleName));
        yield return request.SendWebRequest();

        var myLoadedAssetBundle = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
        yield return myLoadedAssetBundle;

        assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
        assetBundleNameList.Add(BundleName);
        TextAsset TextData = null;

        assetBundleManifestDic_BGM.Clear();
        // Each bundleName_BGM entry needs a text asset of the same name in this manifest bundle to
        // get a list.
        for (int i = 0; i < bundleName_BGM.Count; i++)
        {
            TextData = myLoadedAssetBundle.assetBundle.LoadAsset<TextAsset>(bundleName_BGM[i]);

            if (TextData != null)
            {
                List<string> strList = new List<string>();

                using (StringReader sr = new StringReader(TextData.text))
                {
                    string text;

                    while ((text = sr.ReadLine()) != null)
                    {
                        if (text.IndexOf("Assets/") != -1)
                            strList.Add(Path.GetFileNameWithoutExtension(text));
                    }

                    assetBundleManifestDic_BGM[bundleName_BGM[i]] = strList;

                }

            }


        }
        yield return null;

    }

    /// <summary>
    /// BANNER
    /// </summary>
    /// <returns></returns>
    public static IEnumerator BANNER_AssetBundleManifestLoadAsync()
    {
        //manifestのみのを先に読み込む
        string BundleName = "banner_assetbundlemanifestlist";

        // Same flow for banners. The log messages carry the method name so that BANNER manifest
        // failures can be told apart in the log.
        if (fileManager.FileExists(BundleName))
        {

        }
        else
        {

            //アセットバンドル名を暗号化
            BundleName = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(BundleName))
            {

            }
            else
            {
                Debug.Log("AssetBundleManifestLoadAsync :BANNER_AssetBundleManifestLoadAsync !exit " + BundleName);
                yield break;
            }

        }
        Debug.Log("AssetBundleManifestLoadAsync :BANNER_AssetBundleManifestLoadAsync  " + BundleName);

        UnityWebRequest request = UnityWebRequest.Get(FileManager.URI + fileManager.FilePath(BundleName));
        yield return request.SendWebRequest();

        var myLoadedAssetBundle = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
        yield return myLoadedAssetBundle;

        assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
        assetBundleNameList.Add(BundleName);
        TextAsset TextData = null;

        assetBundleManifestDic_BANNER.Clear();
        for (int i = 0; i < bundleName_BANNER.Count; i++)
        {
            TextData = myLoadedAssetBundle.assetBundle.LoadAsset<TextAsset>(bundleName_BANNER[i]);

            if (TextData != null)
            {
                List<string> strList = new List<string>();

                using (StringReader sr = new StringReader(TextData.text))
                {
                    string text;

                    while ((text = sr.ReadLine()) != null)
                    {

                        // Double quotes are removed before the name is taken, so the stored name
                        // never contains a quote character. The cleaned line is logged first.
                        if (text.IndexOf("Assets/") != -1)
                        {
                            Debug.Log(text.Replace("\"", string.Empty));

                            strList.Add(Path.GetFileNameWithoutExtension(text.Replace("\"", string.Empty)));
                        }
                    }

                    // These lists decide which sprites TestBANNER preloads and where the BANNER
                    // getters look.
                    assetBundleManifestDic_BANNER[bundleName_BANNER[i]] = strList;

                }

            }

        }


        yield return null;

    }

    /// <summary>
    /// UI
    /// </summary>
    /// <returns></returns>
    public static IEnumerator UI_AssetBundleManifestLoadAsync()
    {
        //manifestのみのを先に読み込む
        string BundleName = "ui_assetbundlemanifestlist";

        // Same flow for the UI manifest, with the same quote stripping as BANNER.
        if (fileManager.FileExists(BundleName))
        {

        }
        else
        {

            //アセットバンドル名を暗号化
            BundleName = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(BundleName))
            {

            }
            else
            {
                Debug.Log("AssetBundleManifestLoadAsync : UI_AssetBundleManifestLoadAsync !exit " + BundleName);
                yield break;
            }

        }
        Debug.Log("AssetBundleManifestLoadAsync : UI_AssetBundleManifestLoadAsync " + BundleName);

        UnityWebRequest request = UnityWebRequest.Get(FileManager.URI + fileManager.FilePath(BundleName));
        yield return request.SendWebRequest();

        var myLoadedAssetBundle = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
        yield return myLoadedAssetBundle;

        assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
        assetBundleNameList.Add(BundleName);
        TextAsset TextData = null;

        assetBundleManifestDic_UI.Clear();
        for (int i = 0; i < bundleName_UI.Count; i++)
        {
            TextData = myLoadedAssetBundle.assetBundle.LoadAsset<TextAsset>(bundleName_UI[i]);

            if (TextData != null)
            {
                List<string> strList = new List<string>();

                using (StringReader sr = new StringReader(TextData.text))
                {
                    string text;

                    while ((text = sr.ReadLine()) != null)
                    {

                        if( text.IndexOf("Assets/") != -1 )
                        {
                            // Stripping quotes in place means the file name below is taken from
                            // the cleaned text.
                            text = text.Replace("\"", string.Empty);

                            strList.Add(Path.GetFileNameWithoutExtension(text));
                        }
    
                    }

                    // Searched by both UI getters. A UI name missing from these lists makes
                    // GetAssetBundleUIAsync end without yielding anything.
                    assetBundleManifestDic_UI[bundleName_UI[i]] = strList;

                }

            }

        }


        yield return null;

    }

    /// <summary>
    /// ADVBT
    /// </summary>
    /// <returns></returns>
    public static IEnumerator ADVBT_AssetBundleManifestLoadAsync()
    {
        //manifestのみのを先に読み込む
        string BundleName = "bt_assetbundlemanifestlist";

        // Same flow for the ADVBT category. The file name here does not follow the category name,
        // but the lists and dictionaries used are the ADVBT ones.
        if (fileManager.FileExists(BundleName))
        {

        }
        else
        {

            //アセットバンドル名を暗号化
            BundleName = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(BundleName))
            {
 
            }
            else
            {
                Debug.Log("AssetBundleManifestLoadAsync : ADVBT_AssetBundleManifestLoadAsync() !exit " + BundleName);
                yield break;
            }

        }
        Debug.Log("AssetBundleManifestLoadAsync : ADVBT_AssetBundleManifestLoadAsync() " + BundleName);

        UnityWebRequest request = UnityWebRequest.Get(FileManager.URI + fileManager.FilePath(BundleName));
        yield return request.SendWebRequest();

        var myLoadedAssetBundle = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
        yield return myLoadedAssetBundle;

        assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
        assetBundleNameList.Add(BundleName);
        TextAsset TextData = null;

        assetBundleManifestDic_ADVBT.Clear();
        for (int i = 0; i < bundleName_ADVBT.Count; i++)
        {
            TextData = myLoadedAssetBundle.assetBundle.LoadAsset<TextAsset>(bundleName_ADVBT[i]);
            // Logs every bundle name tried, including those whose text asset is missing and that
            // therefore get no entry.
            Debug.Log(bundleName_ADVBT[i]);
            if (TextData != null)
            {
                List<string> strList = new List<string>();

                using (StringReader sr = new StringReader(TextData.text))
                {
                    string text;

                    while ((text = sr.ReadLine()) != null)
                    {
               
                        if (text.IndexOf("Assets/") != -1)
                        {
                            text = text.Replace("\"", string.Empty);

                            strList.Add(Path.GetFileNameWithoutExtension(text));
                        }
                    }

                    assetBundleManifestDic_ADVBT[bundleName_ADVBT[i]] = strList;

                }

            }

        }


        yield return null;

    }

    //IAPLIstちぇく
    public static IEnumerator IAPListLoadAsync()
    {
        // Loads the iaplist bundle, reads its IAPList text asset as JSON with LitJson into
        // NBPTMainSystem.IAPList, and keeps only that object's list in
        // NBPTMainSystem.purchaseProducts.
        string BundleName = "iaplist";

        // fileName is the asset name inside the bundle and keeps its mixed case. BundleName is the
        // file name, which may be replaced by its encrypted form.
        string fileName = "IAPList";

        if (fileManager.FileExists(BundleName))
        {

        }
        else
        {

            //アセットバンドル名を暗号化
            BundleName = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(BundleName))
            {

            }
            else
            {
                Debug.Log("IAPListLoadAsync : " + BundleName);
                yield break;
            }

        }
        Debug.Log("IAPListLoadAsync : " + BundleName);

        UnityWebRequest request = UnityWebRequest.Get(FileManager.URI + fileManager.FilePath(BundleName));
        yield return request.SendWebRequest();

        var myLoadedAssetBundle = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
        yield return myLoadedAssetBundle;

        // Stored under the name actually found and added to assetBundleNameList, so CacheClear
        // destroys this bundle with the others.
        assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
        assetBundleNameList.Add(BundleName);

        // If the asset is absent, TextData is null and reading .text throws a
        // NullReferenceException. The coroutine then stops before purchaseProducts is assigned.
        var TextData = myLoadedAssetBundle.assetBundle.LoadAsset<TextAsset>(fileName);
        var jsonData = JsonMapper.ToObject<NBPTMainSystem.IAPList>(TextData.text);
        NBPTMainSystem.purchaseProducts = jsonData.list;
        yield return null;

    }

    /// <summary>
    /// Same steps as the iaplist loader for the assetbundlelist bundle, except that the whole
    /// deserialized NBPTMainSystem.AssetBundleList object is assigned rather than one member of it.
    /// </summary>
    public static IEnumerator AssetBundleListLoadAsync()
    {
        //assetbundlelistを読み込む
        string BundleName = "assetbundlelist";

        string fileName = "AssetBundleList";

        if (fileManager.FileExists(BundleName))
        {

        }
        else
        {

            //アセットバンドル名を暗号化
            BundleName = Encrypt_Decrypt.EncryptionString(BundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(BundleName))
            {

            }
            else
            {
                 
                Debug.Log("AssetBundleListLoadAsync !exit: " + BundleName);
                yield break;
            }

        }
        // Logs the full request target, FileManager.URI plus the local path, before the request is
        // sent.
        Debug.Log("AssetBundleListLoadAsync : " + BundleName + "  "+ FileManager.URI + fileManager.FilePath(BundleName));

        UnityWebRequest request = UnityWebRequest.Get(FileManager.URI + fileManager.FilePath(BundleName));
        yield return request.SendWebRequest();

        var myLoadedAssetBundle = AssetBundle.LoadFromMemoryAsync(request.downloadHandler.data);
        yield return myLoadedAssetBundle;

        assetBundleDic[BundleName] = myLoadedAssetBundle.assetBundle;
        assetBundleNameList.Add(BundleName);
        var TextData = myLoadedAssetBundle.assetBundle.LoadAsset<TextAsset>(fileName);
        // A missing AssetBundleList asset makes this line throw, and
        // NBPTMainSystem.assetBundleList keeps its previous value.
        var jsonData = JsonMapper.ToObject<NBPTMainSystem.AssetBundleList>(TextData.text);
        NBPTMainSystem.assetBundleList = jsonData;
        yield return null;

    }


    public enum SpriteType
    {
        Sprite,
        SpriteAtlas,
    }

    /// <summary>
    /// Yields the CG sprite named filename as its last value; earlier yields are the load requests,
    /// so a caller must take the final value. Lookup order is the sprite cache first, then each CG
    /// bundle name in list order whose manifest list contains filename exactly. The first match
    /// decides, so a later bundle listing the same name is never tried. A match whose file is
    /// missing, or whose bundle fails to open, ends the coroutine without yielding a sprite.
    /// </summary>
    public static IEnumerator GetAssetBundleCGAsync(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        // Reset on every call, cache hits included.
        unloadTime = 0;
        Debug.Log("filename cg= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_CG.TryGetValue(filename, out sprite);
        // A cached null, stored when an opened bundle held no sprite of that name, counts as a
        // miss, and the search runs again.
        if (sprite != null)
        {
            yield return sprite;
            yield break;
        }

        for (int num = 0; num < bundleName_CG.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            // TryGetValue overwrites strList and leaves it null when this bundle name has no
            // manifest entry, either because the manifest was not loaded or because it had no text
            // asset for this name. That bundle is then skipped.
            assetBundleManifestDic_CG.TryGetValue(bundleName_CG[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {
                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        // The file may be found under the plain or the encrypted name, but both
                        // dictionaries below are keyed by the plain bundle name.
                        if (fileManager.FileExists(bundleName_CG[num]))
                        {
                            BundleName = bundleName_CG[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_CG[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                yield break;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_CG.TryGetValue(bundleName_CG[num], out  ab);

                        // An already open bundle is reused with a synchronous LoadAsset. The
                        // result is not added to assetBundleLoadedDataDic_CG, so a name loaded
                        // this way passes through this branch on every call.
                        if (ab != null)
                        {
                            sprite = ab.LoadAsset<Sprite>(filename);
                            yield return sprite;

                            yield break;
                        }

                        //対象のAssetBundleを読み込む

                        var cor = AssetBundle.LoadFromFileAsync(fileManager.FilePath(BundleName));
                        // Suspends until Unity has finished opening the bundle. assetBundle is
                        // null when the file cannot be opened, and nothing is cached then, so a
                        // later call tries again.
                        yield return cor;

                        if (cor.assetBundle == null)
                            yield break;

                        // loadAssetsの第2引数をSpriteにし、キャッシュしておかないと、
                        var cor2 = cor.assetBundle.LoadAssetAsync(filename, typeof(Sprite));
                        yield return cor2;

                        //越えた時点で使われていないimageアセットがメモリから消えてしまうため

                        sprite = cor2.asset as Sprite;


                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_CG[bundleName_CG[num]] = cor.assetBundle;

                        // Stored even when the load returned null; see the null-as-miss rule at
                        // the cache check above.
                        assetBundleLoadedDataDic_CG[filename] = sprite;

                        yield return sprite;

                        yield break;
                    }
                }
            }
        }

        // Reached only when no manifest list contains filename, and the value yielded is then
        // null.
        yield return sprite;

    }
    /// <summary>
    /// Synchronous counterpart of GetAssetBundleCGAsync, with the same lookup order and caching. It
    /// blocks on LoadFromFile and LoadAsset and returns null wherever the coroutine would stop
    /// without a sprite. Both share assetBundleDic_CG, so a bundle opened by one is reused by the
    /// other.
    /// </summary>
    public static Sprite GetAssetBundleCG(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        unloadTime = 0;
        Debug.Log("filename cg= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_CG.TryGetValue(filename, out sprite);
        if (sprite != null)
        {
            return sprite;
        }

        for (int num = 0; num < bundleName_CG.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_CG.TryGetValue(bundleName_CG[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {
                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_CG[num]))
                        {
                            BundleName = bundleName_CG[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_CG[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                // A missing file ends the whole search at the first match, without
                                // checking later bundles.
                                return null;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_CG.TryGetValue(bundleName_CG[num],out  ab);

                        if (ab != null)
                        {
                            sprite = ab.LoadAsset<Sprite>(filename); 
                            return sprite;
                        }

                        //対象のAssetBundleを読み込む

                        AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(fileManager.FilePath(BundleName));

                        // LoadFromFile returns null when the bundle cannot be opened. Nothing is
                        // cached then, so the next call retries the file.
                        if (myLoadedAssetBundle == null)
                            return null;

                        sprite = myLoadedAssetBundle.LoadAsset<Sprite>(filename);

                       

                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_CG[bundleName_CG[num]] = myLoadedAssetBundle;

                        assetBundleLoadedDataDic_CG[filename] = sprite;

                        return sprite;
                    }
                }
            }
        }

       return sprite;

    }


    /// <summary>
    /// Same lookup and caching as the CG coroutine, over the BG lists, manifest and dictionaries.
    /// Because both BG getters read assetBundleDic_BG, a bundle opened here is reused by
    /// GetAssetBundleBG, and the other way round.
    /// </summary>
    public static IEnumerator GetAssetBundleBGAsync(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        unloadTime = 0;
        Debug.Log("filename bg= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_BG.TryGetValue(filename, out sprite);
        if (sprite != null)
        {
            yield return sprite;
            yield break;
        }

        for (int num = 0; num < bundleName_BG.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_BG.TryGetValue(bundleName_BG[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {
                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_BG[num]))
                        {
                            BundleName = bundleName_BG[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_BG[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                yield break;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_BG.TryGetValue(bundleName_BG[num], out  ab);

                        if (ab != null)
                        {
                            sprite = ab.LoadAsset<Sprite>(filename);
                            yield return sprite;

                            yield break;
                        }

                        //対象のAssetBundleを読み込む

                        var cor2 = AssetBundle.LoadFromFileAsync(fileManager.FilePath(BundleName));
                        yield return cor2;

                        // Stops without yielding a sprite when the file exists but cannot be
                        // opened as a bundle.
                        if (cor2.assetBundle == null)
                            yield break;

                        // loadAssetsの第2引数をSpriteにし、キャッシュしておかないと、
                        var cor3 = cor2.assetBundle.LoadAssetAsync(filename, typeof(Sprite));
                        yield return cor3;

                        //越えた時点で使われていないimageアセットがメモリから消えてしまうため

                        sprite = cor3.asset as Sprite;



                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_BG[bundleName_BG[num]] = cor2.assetBundle;

                        assetBundleLoadedDataDic_BG[filename] = sprite;

                        yield return sprite;

                        yield break;
                    }
                }
            }
        }

        yield return sprite;

    }
    /// <summary>
    /// Same behaviour as GetAssetBundleCG for the BG category. A Debug.Log after each step means
    /// the last message printed shows which branch produced a null result.
    /// </summary>
    public static Sprite GetAssetBundleBG(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        unloadTime = 0;
        Debug.Log("filename bg= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_BG.TryGetValue(filename, out sprite);
        Debug.Log("assetBundleLoadedDataDic_BG.TryGetValue(filename, out sprite):通過");
        if (sprite != null)
        {
            Debug.Log("sprite != null");
            return sprite;
        }

        for (int num = 0; num < bundleName_BG.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_BG.TryGetValue(bundleName_BG[num], out strList);
            Debug.Log("assetBundleManifestDic_BG.TryGetValue(bundleName_BG[i], out strList);:通過");

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {
                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_BG[num]))
                        {
                            Debug.Log("fileManager.FileExists(bundleName_BG[i]) == true");
                            BundleName = bundleName_BG[num];
                            Debug.Log("BundleName = bundleName_BG[i]:通過");
                        }
                        else
                        {
                            Debug.Log("fileManager.FileExists(bundleName_BG[i]) == false");
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_BG[num]);
                            Debug.Log("BundleName = Encrypt_Decrypt.EncryptionString(bundleName_BG[i]);:通過");
                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                // This message directly precedes a null return for a listed sprite
                                // whose bundle file cannot be found under either name.
                                Debug.Log("fileManager.FileExists(BundleName) == false");
                                return null;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_BG.TryGetValue(bundleName_BG[num],out  ab);
                        Debug.Log("assetBundleDic_BG.TryGetValue(bundleName_BG[i], out ab);:通過");
                        if (ab != null)
                        {
                            Debug.Log("ab != null");
                            sprite = ab.LoadAsset<Sprite>(filename);
                            Debug.Log("sprite = ab.LoadAsset<Sprite>(filename);:通過");
                            return sprite;
                        }

                        //対象のAssetBundleを読み込む

                        AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(fileManager.FilePath(BundleName));
                        Debug.Log("var myLoadedAssetBundle = AssetBundle.LoadFromFile(fileManager.FilePath(BundleName));:通過");
                        if (myLoadedAssetBundle == null)
                        {
                            Debug.Log("myLoadedAssetBundle == null");
                            return null;
                        }

                        sprite = myLoadedAssetBundle.LoadAsset<Sprite>(filename);
                        Debug.Log("sprite = myLoadedAssetBundle.LoadAsset<Sprite>(filename);:通過");


                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_BG[bundleName_BG[num]] =  myLoadedAssetBundle;
                        Debug.Log("assetBundleDic_BG[bundleName_BG[i]] = myLoadedAssetBundle;:通過");
                        assetBundleLoadedDataDic_BG[filename] = sprite;
                        Debug.Log("assetBundleLoadedDataDic_BG[filename] = sprite;:通過");
                        return sprite;
                    }
                }
            }
        }

        return sprite;

    }

    /// <summary>
    /// Searches the bundles that Load put in assetBundleDic under each BGM bundle name, in list
    /// order, and yields the first clip found. No manifest, clip cache or file access is involved:
    /// a bundle that was never loaded is skipped, and the value yielded is null if no bundle holds
    /// the clip.
    /// </summary>
    public static IEnumerator GetAssetBundleBGMAsync(string filename)
    {
        AssetBundle ab = null;
        AudioClip audioClip = null;

        for (int num = 0; num < bundleName_BGM.Count; num++)
        {
            Debug.Log(bundleName_BGM[num]);
            assetBundleDic.TryGetValue(bundleName_BGM[num], out ab);

            if (ab != null)
            {
                // The extension is stripped before the lookup, so "title.mp3" becomes "title"; a
                // name without an extension passes through unchanged.
                audioClip = ab.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(filename));
                
                if (audioClip != null)
                {
                    //filename(".mp3")は含まれていない
                    yield return audioClip;
       
                    yield break;
                }
            }
        }

        yield return audioClip;
    }

    /// <summary>
    /// Synchronous form of the same search. Clips are not cached, so each call repeats LoadAsset on
    /// the bundles.
    /// </summary>
    public static AudioClip GetAssetBundleBGM(string filename)
    {
        AssetBundle ab = null;
        AudioClip audioClip = null;

        for (int num = 0; num < bundleName_BGM.Count; num++)
        {
            assetBundleDic.TryGetValue(bundleName_BGM[num],out ab);

            if (ab != null)
            {
                //filename(".mp3")は含まれていない
                audioClip = ab.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(filename));
                if (audioClip != null)
                {
                    return audioClip;
                }
            }
        }

        return audioClip;
    }

    /// <summary>
    /// Same search as the BGM getters, over bundleName_SE, in assetBundleDic.
    /// </summary>
    public static IEnumerator GetAssetBundleSEAsync(string filename)
    {
        AssetBundle ab = null;
        AudioClip audioClip = null;

        for (int num = 0; num < bundleName_SE.Count; num++)
        {
            assetBundleDic.TryGetValue(bundleName_SE[num], out ab);

            if (ab != null)
            {
                    //filename(".mp3")は含まれていない
                    audioClip = ab.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(filename));
                if (audioClip != null)
                {
                    yield return audioClip;

                    yield break;
                }
            }
        }

        yield return audioClip;
    }

    /// <summary>
    /// Synchronous SE lookup; returns null when no loaded SE bundle holds the clip.
    /// </summary>
    public static AudioClip GetAssetBundleSE(string filename)
    {
        AssetBundle ab = null;
        AudioClip audioClip = null;

        for (int num = 0; num < bundleName_SE.Count; num++)
        {
            assetBundleDic.TryGetValue(bundleName_SE[num], out ab);

            if (ab != null)
            {
                //filename(".mp3")は含まれていない
                audioClip = ab.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(filename));
                if (audioClip != null)
                {
                    return audioClip;
                }
            }
        }

        return audioClip;
    }
    /// <summary>
    /// Same search over bundleName_SYSSE. A name present in several lists is found by whichever
    /// getter is called, because all of them read the one assetBundleDic.
    /// </summary>
    public static IEnumerator GetAssetBundleSysSEAsync(string filename)
    {
        AssetBundle ab = null;
        AudioClip audioClip = null;

        for (int num = 0; num < bundleName_SYSSE.Count; num++)
        {
            assetBundleDic.TryGetValue(bundleName_SYSSE[num], out ab);

            if (ab != null)
            {
                //filename(".mp3")は含まれていない
                audioClip = ab.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(filename));
                if (audioClip != null)
                {
                    yield return audioClip;

                    yield break;
                }
            }
        }

        yield return audioClip;
    }

    /// <summary>
    /// Synchronous SYSSE lookup with the same first-match rule.
    /// </summary>
    public static AudioClip GetAssetBundleSysSE(string filename)
    {
        AssetBundle ab = null;
        AudioClip audioClip = null;

        for (int num = 0; num < bundleName_SYSSE.Count; num++)
        {
            assetBundleDic.TryGetValue(bundleName_SYSSE[num], out ab);

            if (ab != null)
            {
                //filename(".mp3")は含まれていない
                audioClip = ab.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(filename));
                if (audioClip != null)
                {
                    return audioClip;
                }
            }
        }

        return audioClip;
    }

    /// <summary>
    /// Same search over bundleName_VOICE. Clips come from bundles that CacheClear later destroys
    /// with Unload(true), so clips held past that point become invalid.
    /// </summary>
    public static IEnumerator GetAssetBundleVOICEAsync(string filename)
    {
        AssetBundle ab = null;
        AudioClip audioClip = null;

        for (int num = 0; num < bundleName_VOICE.Count; num++)
        {
            assetBundleDic.TryGetValue(bundleName_VOICE[num], out ab);

            if (ab != null)
            {
                //filename(".mp3")は含まれていない
                audioClip = ab.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(filename));
                if (audioClip != null)
                {
                    yield return audioClip;

                    yield break;
                }
            }
        }

        yield return audioClip;
    }

    /// <summary>
    /// Synchronous VOICE lookup with the same first-match rule.
    /// </summary>
    public static AudioClip GetAssetBundleVOICE(string filename)
    {
        AssetBundle ab = null;
        AudioClip audioClip = null;

        for (int num = 0; num < bundleName_VOICE.Count; num++)
        {
            assetBundleDic.TryGetValue(bundleName_VOICE[num], out ab);

            if (ab != null)
            {
                //filename(".mp3")は含まれていない
                audioClip = ab.LoadAsset<AudioClip>(Path.GetFileNameWithoutExtension(filename));
                if (audioClip != null)
                {
                    return audioClip;
                }
            }
        }

        return audioClip;
    }

    /// <summary>
    /// Preloads every banner sprite. For each banner bundle in list order it opens the file, loads
    /// every name listed in that bundle's manifest entry into assetBundleLoadedDataDic_BANNER, and
    /// then releases the bundle with Unload(false), so the sprites stay usable through the cache
    /// while no bundle stays open. The BANNER manifest must be loaded first; a bundle without a
    /// manifest entry is opened and released with nothing cached.
    /// </summary>
    public static IEnumerator TestBANNER()
    {
        Sprite sprite = null;      

        for (int Num = 0; Num < bundleName_BANNER.Count; Num++)
        {
            //対象のAssetBundl存在チェック
            string BundleName = string.Empty;

            if (fileManager.FileExists(bundleName_BANNER[Num]))
            {
                BundleName = bundleName_BANNER[Num];
            }
            else
            {
                //アセットバンドル名を暗号化
                BundleName = Encrypt_Decrypt.EncryptionString(bundleName_BANNER[Num]);

                //存在しない場合処理終了
                if (fileManager.FileExists(BundleName))
                {

                }
                else
                {
                    // A missing file ends the whole preload, so bundles later in the list are not
                    // visited. A bundle that fails to open is only skipped by the continue below.
                    yield break;
                }
            }


            //対象のAssetBundleを読み込む

            var cor2 = AssetBundle.LoadFromFileAsync(fileManager.FilePath(BundleName));
            yield return cor2;

            if (cor2.assetBundle == null)
                continue;

            List<string> strList = new List<string>();

            assetBundleManifestDic_BANNER.TryGetValue(bundleName_BANNER[Num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    // Manifest names already lack an extension, so this normally returns them
                    // unchanged. The cache key is the manifest name itself.
                    string filename = Path.GetFileNameWithoutExtension(strList[i]);


                    // loadAssetsの第2引数をSpriteにし、キャッシュしておかないと、
                    var cor3 = cor2.assetBundle.LoadAssetAsync(filename, typeof(Sprite));
                    yield return cor3;

                    //越えた時点で使われていないimageアセットがメモリから消えてしまうため

                    sprite = cor3.asset as Sprite;

                    assetBundleLoadedDataDic_BANNER[strList[i]] = sprite;

                }
            }


            // Holds only the current iteration's bundle, which is released at once. None of these
            // bundles goes into assetBundleDic_BANNER, so a BANNER getter asking for a name that
            // is not cached opens the file again.
            assetBundle_BANNER = cor2.assetBundle;

            if (assetBundle_BANNER != null)
            {
                assetBundle_BANNER.Unload(false);
            }

        }



    }

    /// <summary>
    /// Same flow as the CG coroutine over the banner data. Sprites preloaded by TestBANNER are
    /// returned at the first cache check.
    /// </summary>
    public static IEnumerator GetAssetBundleBANNERAsync(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        unloadTime = 0;
        Debug.Log("filename = ba" + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_BANNER.TryGetValue(filename, out sprite);
        if (sprite != null)
        {        
            yield return sprite;
            yield break;
        }


        for (int num = 0; num < bundleName_BANNER.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_BANNER.TryGetValue(bundleName_BANNER[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {

                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_BANNER[num]))
                        {
                            BundleName = bundleName_BANNER[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_BANNER[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                yield break;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_BANNER.TryGetValue(bundleName_BANNER[num], out ab);

                        if (ab != null)
                        {
                            sprite = ab.LoadAsset<Sprite>(filename);
                            yield return sprite;


                            yield break;
                        }

                        //対象のAssetBundleを読み込む

                        var cor2 = AssetBundle.LoadFromFileAsync(fileManager.FilePath(BundleName));
                        yield return cor2;

                        // Stops without yielding a sprite when the bundle cannot be opened.
                        if (cor2.assetBundle == null)
                            yield break;


                        // loadAssetsの第2引数をSpriteにし、キャッシュしておかないと、
                        var cor3 = cor2.assetBundle.LoadAssetAsync(filename, typeof(Sprite));
                        yield return cor3;

                        //越えた時点で使われていないimageアセットがメモリから消えてしまうため

                        sprite = cor3.asset as Sprite;



                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_BANNER[bundleName_BANNER[num]] = cor2.assetBundle;

                        assetBundleLoadedDataDic_BANNER[filename] = sprite;

                        yield return sprite;

                        yield break;
                    }
                }
            }
        }

        yield return sprite;

    }
    /// <summary>
    /// Synchronous banner lookup that shares assetBundleDic_BANNER and the banner sprite cache with
    /// the coroutine above.
    /// </summary>
    public static Sprite GetAssetBundleBANNER(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        unloadTime = 0;
        Debug.Log("filename ba= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_BANNER.TryGetValue(filename, out sprite);
        if (sprite != null)
        {
            return sprite;
        }


        for (int num = 0; num < bundleName_BANNER.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_BANNER.TryGetValue(bundleName_BANNER[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {

                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_BANNER[num]))
                        {
                            BundleName = bundleName_BANNER[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_BANNER[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                return null;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_BANNER.TryGetValue(bundleName_BANNER[num], out ab);

                        if (ab != null)
                        {
                            sprite = ab.LoadAsset<Sprite>(filename);
                            return sprite;
                        }

                        //対象のAssetBundleを読み込む

                        AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(fileManager.FilePath(BundleName));

                        if (myLoadedAssetBundle == null)
                            return null;

                        sprite = myLoadedAssetBundle.LoadAsset<Sprite>(filename);



                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_BANNER[bundleName_BANNER[num]] = myLoadedAssetBundle;

                        assetBundleLoadedDataDic_BANNER[filename] = sprite;

                        return sprite;
                    }
                }
            }
        }

        return sprite;

    }


    /// <summary>
    /// Same lookup as the other sprite coroutines over the UI data. The difference: on a cache miss
    /// where no manifest list contains filename, the coroutine ends without yielding anything at
    /// all.
    /// </summary>
    public static IEnumerator GetAssetBundleUIAsync(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        unloadTime = 0;
        Debug.Log("filename ui= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_UI.TryGetValue(filename, out sprite);
        if (sprite != null)
        {
            yield return sprite;
            yield break;
        }


        for (int num = 0; num < bundleName_UI.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_UI.TryGetValue(bundleName_UI[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {

                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_UI[num]))
                        {
                            BundleName = bundleName_UI[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_UI[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                yield break;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_UI.TryGetValue(bundleName_UI[num], out ab);

                        if (ab != null)
                        {
                            sprite = ab.LoadAsset<Sprite>(filename);
                            yield return sprite;


                            yield break;
                        }

                        //対象のAssetBundleを読み込む

                        var cor2 = AssetBundle.LoadFromFileAsync(fileManager.FilePath(BundleName));
                        yield return cor2;

                        if (cor2.assetBundle == null)
                            yield break;


                        // loadAssetsの第2引数をSpriteにし、キャッシュしておかないと、
                        var cor3 = cor2.assetBundle.LoadAssetAsync(filename, typeof(Sprite));
                        yield return cor3;

                        //越えた時点で使われていないimageアセットがメモリから消えてしまうため

                        sprite = cor3.asset as Sprite;



                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_UI[bundleName_UI[num]] = cor2.assetBundle;

                        // Cached sprites here survive LoadedDataCacheClear, which does not empty
                        // the UI cache.
                        assetBundleLoadedDataDic_UI[filename] = sprite;

                        yield return sprite;

                        yield break;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Synchronous UI lookup. Unlike the coroutine, it returns null at the end when no manifest
    /// entry matches.
    /// </summary>
    public static Sprite GetAssetBundleUI(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        unloadTime = 0;
        Debug.Log("filename ui= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_UI.TryGetValue(filename, out sprite);
        if (sprite != null)
        {
            return sprite;
        }


        for (int num = 0; num < bundleName_UI.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_UI.TryGetValue(bundleName_UI[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {

                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_UI[num]))
                        {
                            BundleName = bundleName_UI[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_UI[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                return null;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_UI.TryGetValue(bundleName_UI[num], out ab);

                        if (ab != null)
                        {
                            sprite = ab.LoadAsset<Sprite>(filename);
                            return sprite;
                        }

                        //対象のAssetBundleを読み込む

                        AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(fileManager.FilePath(BundleName));

                        if (myLoadedAssetBundle == null)
                            return null;

                        sprite = myLoadedAssetBundle.LoadAsset<Sprite>(filename);



                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_UI[bundleName_UI[num]] = myLoadedAssetBundle;

                        assetBundleLoadedDataDic_UI[filename] = sprite;

                        return sprite;
                    }
                }
            }
        }

        return sprite;

    }




    /// <summary>
    /// Keeps at most one ADVBT bundle open, through assetBundle_ADVBT rather than
    /// assetBundleDic_ADVBT. The previous bundle is released on every call, before the cache check,
    /// and unloadTime is not reset here. Every match therefore reopens the bundle file, and sprites
    /// survive only through assetBundleLoadedDataDic_ADVBT. When no manifest entry matches, nothing
    /// is yielded.
    /// </summary>
    public static IEnumerator GetAssetBundleADVBTAsync(string filename)
    {
        // Unload(false) keeps sprites already loaded from the old bundle, so entries in the ADVBT
        // sprite cache stay valid after it is released.
        if (assetBundle_ADVBT != null)
        {
            assetBundle_ADVBT.Unload(false);
        }

        AssetBundle ab = null;
        Sprite sprite = null;
        Debug.Log("filename adv= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_ADVBT.TryGetValue(filename, out sprite);
        if (sprite != null)
        {
            yield return sprite;
            yield break;
        }


        for (int num = 0; num < bundleName_ADVBT.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_ADVBT.TryGetValue(bundleName_ADVBT[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {

                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_ADVBT[num]))
                        {
                            BundleName = bundleName_ADVBT[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_ADVBT[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                yield break;
                            }
                        }


                        //対象のAssetBundleを読み込む
                        var cor2 = AssetBundle.LoadFromFileAsync(fileManager.FilePath(BundleName));
                        yield return cor2;

                        // Stops without yielding a sprite when the bundle fails to open. The field
                        // still refers to the bundle released at the start of the call.
                        if (cor2.assetBundle == null)
                            yield break;

         

                        // loadAssetsの第2引数をSpriteにし、キャッシュしておかないと、
                        var cor3 = cor2.assetBundle.LoadAssetAsync(filename, typeof(Sprite));
                        yield return cor3;

                        //越えた時点で使われていないimageアセットがメモリから消えてしまうため

                        sprite = cor3.asset as Sprite;



                        //取得したAssetBUndleをキャッシュしておく
                        assetBundle_ADVBT = cor2.assetBundle;

                        // The bundle stored in assetBundle_ADVBT just above is released by the
                        // next call, and this cache entry is what keeps the sprite reachable after
                        // that.
                        assetBundleLoadedDataDic_ADVBT[filename] = sprite;

                        yield return sprite;

                        yield break;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Synchronous ADVBT lookup. Unlike the coroutine, it caches the opened bundle in
    /// assetBundleDic_ADVBT like the other categories, reuses it on later calls, and resets
    /// unloadTime.
    /// </summary>
    public static Sprite GetAssetBundleADVBT(string filename)
    {
        AssetBundle ab = null;
        Sprite sprite = null;
        unloadTime = 0;
        Debug.Log("filename adv= " + filename);
        //すでに読み込まれていたら即返す
        assetBundleLoadedDataDic_ADVBT.TryGetValue(filename, out sprite);
        if (sprite != null)
        {
            return sprite;
        }


        for (int num = 0; num < bundleName_ADVBT.Count; num++)
        {
            //filenameと一致するか
            List<string> strList = new List<string>();

            assetBundleManifestDic_ADVBT.TryGetValue(bundleName_ADVBT[num], out strList);

            if (strList != null)
            {
                for (int i = 0; i < strList.Count; i++)
                {
                    if (strList[i] == filename)
                    {

                        //一致
                        //対象のAssetBundl存在チェック
                        string BundleName = string.Empty;

                        if (fileManager.FileExists(bundleName_ADVBT[num]))
                        {
                            BundleName = bundleName_ADVBT[num];
                        }
                        else
                        {
                            //アセットバンドル名を暗号化
                            BundleName = Encrypt_Decrypt.EncryptionString(bundleName_ADVBT[num]);

                            //存在しない場合処理終了
                            if (fileManager.FileExists(BundleName))
                            {

                            }
                            else
                            {
                                return null;
                            }
                        }

                        //すでに読み込まれていたら即返す
                        assetBundleDic_ADVBT.TryGetValue(bundleName_ADVBT[num], out ab);

                        if (ab != null)
                        {
                            sprite = ab.LoadAsset<Sprite>(filename);
                            return sprite;
                        }

                        //対象のAssetBundleを読み込む

                        AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(fileManager.FilePath(BundleName));

                        if (myLoadedAssetBundle == null)
                            return null;

                        sprite = myLoadedAssetBundle.LoadAsset<Sprite>(filename);



                        //取得したAssetBUndleをキャッシュしておく
                        assetBundleDic_ADVBT[bundleName_ADVBT[num]] = myLoadedAssetBundle;

                        assetBundleLoadedDataDic_ADVBT[filename] = sprite;

                        return sprite;
                    }
                }
            }
        }

        return sprite;

    }

    

    /// <summary>
    /// Opens bundleName synchronously, copies the text of the text asset named filename, and
    /// unloads the bundle with Unload(true) before returning. Returns null when neither file name
    /// exists, when the bundle cannot be opened, or when the asset is absent. Nothing is cached, so
    /// each call reads the file again.
    /// </summary>
    public static string GetAssetBundleTextAsset(string bundleName, string filename)
    {
        AssetBundle ab = null;
        TextAsset textData = null;
        unloadTime = 0;
        Debug.Log("filename ta= " + filename);

        // The encrypted name replaces the parameter only for this call's file lookup and path.
        if (fileManager.FileExists(bundleName))
        {

        }
        else
        {
            //アセットバンドル名を暗号化
            bundleName = Encrypt_Decrypt.EncryptionString(bundleName);

            //存在しない場合処理終了
            if (fileManager.FileExists(bundleName))
            {

            }
            else
            {
                return null;
            }
        }

        AssetBundle myLoadedAssetBundle = AssetBundle.LoadFromFile(fileManager.FilePath(bundleName));

        if (myLoadedAssetBundle == null)
        {
            return null;
        }



        textData = myLoadedAssetBundle.LoadAsset<TextAsset>(filename);
        // A missing asset gives null instead of an exception, and the bundle is still unloaded
        // below.
        string generateData = textData != null ? textData.text : null;

        // Unload(true) destroys the TextAsset too, which is why its text is copied into
        // generateData first.
        myLoadedAssetBundle.Unload(true);

        return generateData;
    }



   
    /// <summary>
    /// Destroys every bundle recorded in assetBundleNameList with Unload(true), which also destroys
    /// assets loaded from them, such as clips returned by the audio getters. The per-category
    /// dictionaries and sprite caches are left as they are. The loop must run before the two Clear
    /// calls, because afterwards nothing here refers to those bundles any more.
    /// </summary>
    public static void CacheClear()
    {
        for (int j = 0; j < assetBundleNameList.Count; j++)
        {
            Debug.Log(assetBundleNameList[j]);
            // Every name in the list was added together with a dictionary key, and only this
            // method clears either of them, so the indexer finds each name. A stored null bundle
            // is skipped.
            if (assetBundleDic[assetBundleNameList[j]] != null)
            {
                assetBundleDic[assetBundleNameList[j]].Unload(true);
            }
        }

        // キャッシュしたAssetBundleが保持したままだとメモリリークが発生するのでUnload
        assetBundleNameList.Clear();
        assetBundleDic.Clear();

    }

    /// <summary>
    /// Shared by Load, the manifest and list loaders, and the audio getters. Load keys it by the
    /// caller's plain name; the manifest and list loaders key it by the file name actually found,
    /// which may be encrypted.
    /// </summary>
    public static Dictionary<string, AssetBundle>  assetBundleDic = new Dictionary<string, AssetBundle>();
    public static List<string> assetBundleNameList = new List<string>();//assetBundleDicの要素のindex
    /// <summary>
    /// Read once when the class's static fields are initialized, so it keeps whatever
    /// FileManager.Instance returned at that moment.
    /// </summary>
    public static FileManager fileManager = FileManager.Instance;
    /// <summary>
    /// Starts true, so waiting on it before any Load has run finishes at once. Only Load changes
    /// it, together with count.
    /// </summary>
    public static bool isDone = true;
    public static int count = 0;

    /// <summary>
    /// Bundle names per category. Their order is the getters' search order, and the first manifest
    /// list containing a name wins; if a list is empty, that category's getters return null.
    /// </summary>
    public static List<string> bundleName_CG = new List<string>();
    public static List<string> bundleName_BG = new List<string>();
    public static List<string> bundleName_BGM = new List<string>();
    public static List<string> bundleName_VOICE = new List<string>();
    public static List<string> bundleName_SE = new List<string>();
    public static List<string> bundleName_SYSSE = new List<string>();

    public static List<string> bundleName_BANNER = new List<string>();

    public static List<string> bundleName_ADVBT = new List<string>();
    public static List<string> bundleName_UI = new List<string>();


    /// <summary>
    /// Maps a plain bundle name to the extension-less asset names read from its manifest text.
    /// Filled by the *_AssetBundleManifestLoadAsync coroutines and searched by the sprite getters
    /// and TestBANNER.
    /// </summary>
    public static Dictionary<string, List<string>> assetBundleManifestDic_BG = new Dictionary<string, List<string>>();
    public static Dictionary<string, List<string>> assetBundleManifestDic_CG = new Dictionary<string, List<string>>();
    public static Dictionary<string, List<string>> assetBundleManifestDic_BGM = new Dictionary<string, List<string>>();
    public static Dictionary<string, List<string>> assetBundleManifestDic_BANNER = new Dictionary<string, List<string>>();

    public static Dictionary<string, List<string>> assetBundleManifestDic_UI = new Dictionary<string, List<string>>();
    public static Dictionary<string, List<string>> assetBundleManifestDic_ADVBT = new Dictionary<string, List<string>>();

    public static AssetBundle assetBundle_BG = new AssetBundle();//読み込んだアセットバンドルの格納。画像の連続読み込みで重構造になるため単一にてアンロード
    public static AssetBundle assetBundle_CG = new AssetBundle();
    public static AssetBundle assetBundle_BGM = new AssetBundle();

    /// <summary>
    /// Holds the bundle of the current TestBANNER iteration, which is released right after its
    /// sprites are cached.
    /// </summary>
    public static AssetBundle assetBundle_BANNER = new AssetBundle();

    public static AssetBundle assetBundle_UI = new AssetBundle();

    /// <summary>
    /// Holds the one bundle opened by GetAssetBundleADVBTAsync; the next call to that coroutine
    /// releases it with Unload(false).
    /// </summary>
    public static AssetBundle assetBundle_ADVBT = new AssetBundle();

    /// <summary>
    /// Opened bundles per category, keyed by plain bundle name. The sprite getters fill them; here
    /// they are emptied only through UnloadAssetBundleDic, and CheckUnloadAssetBundle tests them.
    /// </summary>
    public static Dictionary<string, AssetBundle> assetBundleDic_BG = new Dictionary<string, AssetBundle>();
    public static Dictionary<string, AssetBundle> assetBundleDic_CG = new Dictionary<string, AssetBundle>();
    public static Dictionary<string, AssetBundle> assetBundleDic_BGM = new Dictionary<string, AssetBundle>();

    public static Dictionary<string, AssetBundle> assetBundleDic_BANNER = new Dictionary<string, AssetBundle>();

    public static Dictionary<string, AssetBundle> assetBundleDic_UI = new Dictionary<string, AssetBundle>();

    public static Dictionary<string, AssetBundle> assetBundleDic_ADVBT = new Dictionary<string, AssetBundle>();

    
    /// <summary>
    /// Loaded sprites keyed by the filename callers pass. A stored null counts as a miss on the
    /// next lookup.
    /// </summary>
    public static Dictionary<string, Sprite> assetBundleLoadedDataDic_BG = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> assetBundleLoadedDataDic_CG = new Dictionary<string, Sprite>();
    public static Dictionary<string, AudioClip> assetBundleLoadedDataDic_BGM = new Dictionary<string,AudioClip>();

    public static Dictionary<string, Sprite> assetBundleLoadedDataDic_BANNER = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> assetBundleLoadedDataDic_UI = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> assetBundleLoadedDataDic_ADVBT = new Dictionary<string, Sprite>();


    /// <summary>
    /// Reset to 0 on each call by GetAssetBundleTextAsset and by every sprite getter except
    /// GetAssetBundleADVBTAsync and TestBANNER.
    /// </summary>
    public static int unloadTime = 0;

}
