/*
 * Holds the app's channel and ad-block configuration, fetched once as JSON from the Android
 * activity, plus static helpers for the user id, sharing, the privacy prompt and the startup ad
 * call. Most helpers reach the activity the same way Welletec8ADS does. ShareApplication depends
 * on data, and Welletec8All depends on the Welletec8ADS singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[SerializeField]
public class Welletec8CoreModel
{
    public Welletec8CoreModel(){
        tapdbid = "YOUR_TAPDB_APP_ID";
        subchannel = "welletec8";
        pack = "com.pujiadev.sharehouse";
        mobgikey = "YOUR_MOBGI_APP_KEY";
        mobgimov = "YOUR_MOBGI_VIDEO_BLOCK_ID";
        mobgiint = "YOUR_MOBGI_INTERSTITIAL_BLOCK_ID";
        mobgibanner = "YOUR_MOBGI_BANNER_BLOCK_ID";
        mobgibanner2 = "YOUR_MOBGI_BANNER2_BLOCK_ID";
        prurl = "https://www.publisher-portal.example/ads/?p=ios&b="+pack;//写死-》可替换
        appleid = "YOUR_APPLE_APP_ID";//写死-》可替换
    }

    public string tapdbid;
    public string aliid;
    public string subchannel;
    public string pack;
    public string mobgikey;
    public string mobgimov;
    public string mobgiint;
    /// <summary>
    /// The banner block id that Welletec8ADS passes to the show report and the click-permission
    /// call.
    /// </summary>
    public string mobgibanner;
    public string prurl;
    public string appleid;
    public string mobgibanner2;

    /// <summary>
    /// core model welletec8 information from java
    /// </summary>
    protected static Welletec8CoreModel mData = null;
    private static object mLock = new object();
    /// <summary>
    /// Fetched from the native getWelletec8Info call on first use and then cached. A null parse
    /// result is not cached, so the next access asks the native side again.
    /// </summary>
    public static Welletec8CoreModel data {
        get
        {
            // The lock makes concurrent first reads perform a single native fetch.
            lock (mLock)  // 如果c_instance为null，线程A阻塞并等待线程B获得的“排斥锁”
            {
                if (mData == null)
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                    string oninit = jo.Call<string>("getWelletec8Info");
                    Debug.Log("welletec8 oninit");
                    mData = JsonUtility.FromJson<Welletec8CoreModel>(oninit);
                }
                return mData; // 在同一时刻加了“排斥锁”的线程只有一个，因此不用担心"数据错乱"
            }
        }
    }
        
    /// <summary>
    /// 判断系统是否是中文系统 
    /// </summary>
    /// <returns></returns>
    public static bool isChinese()
    {
        // Covers the generic Chinese setting as well as both the simplified and traditional ones.
        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            return true;
        }
        return false;
    }



    /// <summary>
    /// Coroutine variant, to be started with StartCoroutine: texture here is a path or URL loaded
    /// with WWW, and once it finishes the Texture2D overload below does the sharing.
    /// </summary>
    public static IEnumerator ShareApplication(string text ,string url = null ,string texture = null ) {
        Debug.Log("welletec8 share " + texture);
        var www = new WWW(texture);
        yield return www;
        ShareApplication(text, url, www.texture);
    }

    /// <summary>
    /// A stored id wins, and a blank or whitespace-only id counts as missing. Whatever id is chosen
    /// is written back under "welletec8id", so later calls return the same value.
    /// </summary>
    public static string getUserId(){
        string tempuuid = PlayerPrefs.GetString("welletec8id", null);
        if (tempuuid != null && tempuuid.Trim() != string.Empty)
        {
            return tempuuid;
        }
        tempuuid = "Editor";
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        tempuuid = jo.Call<string>("getUID");
        if (tempuuid == null || tempuuid.Trim() == string.Empty)
        {
            // Fallback id when the activity returns a blank one: the long time string plus two
            // random floats in the range -10 to 10, passed through Welletec8Sever.GetMD5.
            tempuuid = DateTime.Now.ToLongTimeString() + UnityEngine.Random.Range(-10.0f, 10.0f) + UnityEngine.Random.Range(-10.0f, 10.0f);
            tempuuid = Welletec8Sever.GetMD5(tempuuid);
        }
        PlayerPrefs.SetString("welletec8id", tempuuid);
        return tempuuid;
    }

    /// <summary>
    /// 开启调用核心功能
    /// </summary>
    private static bool welletec8core = false;
    /// <summary>
    /// The static flag limits this to one run per process. ShowPrivacy is true only on the first
    /// launch, and ShowReview always returns false, so DoPRADS runs on every later launch. Because
    /// &amp;&amp; stops early, ShowReview is not called when the privacy prompt shows.
    /// </summary>
    public static void Welletec8All() {
        if (welletec8core)
        {
            return;
        }
        welletec8core = true;
        if (!ShowPrivacy() && !ShowReview(1, false))
        {
            // Instance creates the Welletec8ADS singleton if none exists yet.
            Welletec8ADS.Instance.DoPRADS();
        }
    }

    public static void ShareApplication(string text, string url = null, Texture2D texture = null)
    {
        string result = string.Empty;
        if (texture != null)
        {
            // The image goes to the activity as base64 PNG text; with no texture, an empty string
            // is sent.
            byte[] fileData = texture.EncodeToPNG();
            result = Convert.ToBase64String(fileData);
        }
        if (url == null)
        {
            // The default link is built from data.pack, which triggers the native config fetch if
            // it has not happened yet.
            url = "https://www.publisher-portal.example/library/game/" + Welletec8CoreModel.data.pack + "/";
        }
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("doShare", text, url, result);
    }

    /// <summary>
    /// 展示隐私
    /// </summary>
    /// <returns>true 展示 false 不展示</returns>
    public static bool ShowPrivacy()
    {
        // The welletec8first key marks the prompt as shown, so it is requested once per install
        // unless PlayerPrefs are cleared.
        if (!PlayerPrefs.HasKey("welletec8first"))
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call("showPrivacy");
            PlayerPrefs.SetInt("welletec8first", 1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 五星好评窗口入口，当前始终不展示
    /// </summary>
    /// <param name="type">评价类型（1)消除游戏，2)2048游戏， 3)棋牌游戏， 4)体育游戏， 5)射击游戏，6)跑酷游戏）</param>
    /// <param name="show">是否手动展示，若是手动的就无视游戏评价配置</param>
    /// <returns>true显示 false 不显示</returns>
    public static bool ShowReview(int type = 1, bool show = false)
    {
        return false;
    }

    /// <summary>
    /// 清除评论，当前不做处理
    /// </summary>
    public static void ClearReview() {
    }
}
