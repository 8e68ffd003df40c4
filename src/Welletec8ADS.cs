/*
 * Bridges game code to ad functions on the Android activity, and draws a native-ad banner itself
 * with IMGUI. Interstitial and video calls go straight to activity methods, and any callback
 * passed in is stored so replies routed back to this object can reach the game. The banner runs as
 * a loop. BannerReady sizes the strip and calls BannerShow(true), which asks the activity for
 * banner JSON, loads its image, fits the text and reports the show. OnGUI then draws the banner,
 * handles taps and, once the record countdown drops below zero, calls BannerShow(true) again. The
 * layout fields x, y, w and h, along with texture, title, des, record and bannerShow, are shared
 * between these methods.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;
using Debug = UnityEngine.Debug;
using Welletec.Singleton;
using AggregationAdsSDK;

public class Welletec8ADS : SingletonMono<Welletec8ADS>
{
    public static String InterstitialDismissScreen = "AggregationInterstitialDismissScreen";
    public static String VideoAdCanSendReward = "AggregationVideoAdCanSendReward";
    /// <summary>
    /// Set by setRewardCallBack, or by ReadyVideoAdShow when it gets a non-null callback; a null
    /// argument there keeps the previous one.
    /// </summary>
    private Action<String> rewardCallBack;
    private Action<String> interstitialCallBack;

    //banner show
    Texture2D texture;
    public Texture2D bannerInstall;
    float y = 0;
    float x = 0;
    float w = 0;
    float h = 0;
    /// <summary>
    /// Seconds until OnGUI refreshes the banner: 300 after a successful load, 10 after a failed
    /// one.
    /// </summary>
    float record;
    String title;
    String des;
    /// <summary>
    /// While this is true, OnGUI keeps counting down and refreshing even after a tap clears
    /// texture; only BannerShow(false) stops the loop.
    /// </summary>
    bool bannerShow;


    /// <summary>
    /// welletec8 banner data
    /// </summary>
    [System.Serializable]
    public class Welletec8BannerData
    {
        /// <summary>
        /// Filled by JsonUtility from the activity's bannerData string; BannerShow reads url as a
        /// local file path.
        /// </summary>
        [SerializeField]
        public string url;

        [SerializeField]
        public string title;

        [SerializeField]
        public string des;
    }

    void Start()
    {
        // The object is renamed so that messages addressing it by GameObject name, such as native
        // replies, can find it; the sender must use this exact name.
        gameObject.name = "welletec8androidtounityads";
    }

    public override void OnSingletonInit()
    {
        // Loads the install-button image from StreamingAssets and waits for the WWW request to
        // finish before returning, so the texture is ready for OnGUI's right-hand square.
        var uri = Application.streamingAssetsPath + "/welletec8install.png";

        var www = new WWW(uri);
        Debug.LogError(uri);
        while (!www.isDone) { }
        bannerInstall = www.texture;
    }

    #region interstitial and reward ads

    public void setRewardCallBack(Action<String> rewardCallBack)
    {
        this.rewardCallBack = rewardCallBack;
    }

    public void setInterstitialCallBack(Action<String> interstitialCallBack)
    {
        this.interstitialCallBack = interstitialCallBack;
    }

    /// <summary>
    /// 视频广告会调获取回调，调用设置的监听，回调视频广告的事件
    /// </summary>
    /// <param name="message"></param>
    void ReadyVideoAdCallBack(String message)
    {
        if (this.rewardCallBack != null)
        {
            this.rewardCallBack(message);
        }
    }

    /// <summary>
    /// 插屏广告会调获取回调，调用设置的监听，回调插屏广告的事件
    /// </summary>
    /// <param name="message"></param>
    void InterstitialAdCallBack(String message)
    {
        if (this.interstitialCallBack != null)
        {
            this.interstitialCallBack(message);
        }
    }

    /// <summary>
    /// Only the exact message "WELLETEC8SUCCESS" reaches the reward callback. Any other message is
    /// logged and dropped.
    /// </summary>
    public void SendToAndroidMovieReward(String message) {
        Debug.Log("welletec8 SendToAndroidMovieReward " + message);
        if (message == "WELLETEC8SUCCESS")
        {
            ReadyVideoAdCallBack(VideoAdCanSendReward);
        }
    }

    public void DoPRADS()
    {
        // Each native call in this class gets UnityPlayer.currentActivity and invokes a method by
        // name, so these wrappers work only in an Android player whose activity defines that
        // method.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("prads", true);
    }


    public void Banner2Ready()
    {

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("bannerReady2");
    }

    public void Banner2Show()
    {

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("bannerShow2");
    }

    public void BannerShow(bool show)
    {
        try
        {
            // Stored first so the OnGUI refresh loop follows this call even when the rest of the
            // method fails or throws.
            bannerShow = show;
            if (!show)
            {
                // Hiding drops the image, so nothing is drawn, and asks the activity to close its
                // banner.
                texture = null;
                AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo2 = jc2.GetStatic<AndroidJavaObject>("currentActivity");
                jo2.Call("bannerClose");
                return;
            }
            Debug.Log("welletec8 banner show " + show);
            
            //banner rewrite read file
            Welletec8BannerData data = JsonUtility.FromJson<Welletec8BannerData>( BannerData());
            if (data == null) {
                record = 10;//10秒放弃banner
                return;
            }
            // The loop body runs once. Each failure path sets record to 10 and returns before the
            // native bannerShow call at the end.
            for (int i = 0; i < 1; i++) {
                byte[] b1 = File.ReadAllBytes(data.url);
                // Files of 100 bytes or fewer are treated as having no image.
                if (b1.Length > 100) {
                    // The 13x13 texture acts as a marker: LoadImage resizes it on success, so a
                    // width still at 13 counts as a failed decode.
                    var _texture = new Texture2D(13, 13);
                    _texture.LoadImage(b1);
                    if (_texture.width != 13)
                    {
                        // Same layout as BannerReady, recomputed so a refresh from OnGUI uses the
                        // current screen size. Example for 1080x1920: 1920-1350=570 exceeds
                        // 1080*5/32=168.75, so h=168.75, w=1080, y=1751.25 and x=0.
                        h = Screen.height - Screen.width * 5.0f / 4.0f;
                        if (h < 0 || h > Screen.width * 5.0f / 32.0f)
                        {
                            h = Screen.width * 5.0f / 32.0f;
                        }
                        w = h * 32.0f / 5.0f;
                        y = Screen.height - h;
                        x = (Screen.width - w) * 0.5f;
                        // wi is the text width between the left image square and the right install
                        // square. With h=168.75, wi=742.5, and the title limit is c=742/52=14
                        // characters.
                        float wi = (w - h - h);
                        int c = (int)wi / (int)((h - 10.0f) / 3.0f);
                        title = data.title;
                        if (title.Length > c)
                        {
                            title = data.title.Substring(0, c);
                        }
                        
                        des = data.des.Replace("\n", string.Empty);
                        // The description font is (h-10)/4, so with h=168.75, c=742/39=19.
                        // Newlines are removed first. Text longer than 38 characters is cut to two
                        // lines of 19, and text of 20 to 38 characters is split after the 19th.
                        c = (int)wi / (int)((h - 10.0f) / 4.0f);
                        if (des.Length > 2 * c)
                        {
                            des = des.Substring(0, c) + "\n" + des.Substring(c, c);
                        } else if (des.Length > c) {
                            des = des.Substring(0, c) + "\n" + des.Substring(c);
                        }
                        texture = _texture;
                        // After a successful load, OnGUI waits about 300 seconds before refreshing
                        // the ad.
                        record = 300f;

                        //banner报送展示最后
                        AggregationAdsSDK.NativeAdDetailsInfo detailsInfo = new AggregationAdsSDK.NativeAdDetailsInfo();
                        detailsInfo.isGame = true;

                        //展示位置
                        string[] location = new string[4];
                        // The reported area is the right-hand install square: left edge w+x-h, top
                        // y, width and height h.
                        location[0] = (w + x - h).ToString();
                        location[1] = y.ToString();
                        location[2] = h.ToString();
                        location[3] = h.ToString();
                        AggregationAdsSDK.AggregationNativeAd.ReportNativeAdShow(Welletec8CoreModel.data.mobgibanner, location, detailsInfo);
                        AggregationAdsSDK.AggregationNativeAd.SetIsCanClick(Welletec8CoreModel.data.mobgibanner, true);
                    } else {
                        record = 10;//10秒放弃banner
                        return;
                    }
                }
                else
                {
                    record = 10;//10秒放弃banner
                    return;
                }
            }
            
            // Reached only after a successful load; this tells the activity the banner is shown.
            record = 300f;
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            {
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call("bannerShow");
            }
        }
        catch (Exception e)
        {
            // Any exception from the native calls, the file read or the JSON parse is logged, and
            // the banner fields stay as last set.
            Debug.LogError("welletec8 lib error " + e.ToString());
        }
    }

    /// <summary>
    /// Runs once per IMGUI event, and record drops by Time.deltaTime on each call. Once record is
    /// below zero it is reset to 10 before BannerShow(true), so a refresh that throws cannot
    /// retrigger on every event.
    /// </summary>
    void OnGUI() {
        if (bannerShow)
        {
            if (record < 0){
                record = 10;//10秒
                BannerShow(true);
                return;
            }
            record -= Time.deltaTime;
            // texture is null after a close or a failed load; in that case only the countdown
            // runs.
            if (texture != null)
            {
                GUIStyle style = new GUIStyle();
                style.normal.background = Texture2D.blackTexture;
                style.normal.textColor = Color.white;
                // The title font is a third of the inner image height, matching the character
                // limit BannerShow used for title.
                style.fontSize = (int)((h - 10)/3);
                
                GUI.DrawTexture(new Rect(x, y, w, h), Texture2D.blackTexture);
                GUI.DrawTexture(new Rect(x + 5, y + 5, h - 10, h - 10), texture);
                    
                GUI.Label(new Rect(x + h, y + 5, w-h-h, h / 5), title, style);
                style.fontSize = (int)((h - 10) / 4);
                GUI.Label(new Rect(x + h, y + 10 + (h-10)/3, w-h - h, h*0.4f), des, style);
                
                GUI.DrawTexture(new Rect(x + w-h-5, y + h/4, h, h/2), bannerInstall);
                style.fontSize = (int)h / 6;
                // A small tag, h/6 tall, in the bottom-left corner over the left image square,
                // which marks the close area.
                GUI.DrawTexture(new Rect(x, Screen.height - h / 6 - 5, h / 2,h / 6), Texture2D.blackTexture);
                GUI.Label(new Rect(x + 1, Screen.height - h / 6 - 5, h / 2, h / 6), "X 广告", style);
                //处理点击时间
                if (Input.touchCount == 1)
                {
                    Touch touch = Input.GetTouch(0);
                    float touchX = touch.position.x;
                    // Touch positions start at the bottom-left while GUI rects start at the
                    // top-left, so y is flipped before the hit tests.
                    float touchY = Screen.height - touch.position.y;
                    // The left h-by-h square, which holds the ad image and the close tag, closes
                    // the banner.
                    if (touchX >= x && touchX <= x + h && touchY >= y && touchY <= y + h)
                    {
                        //close banner
                        Debug.Log("welletec8 banner button " + Welletec8CoreModel.data.mobgibanner);
                        AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                        AndroidJavaObject jo2 = jc2.GetStatic<AndroidJavaObject>("currentActivity");
                        jo2.Call("bannerClose");
                        // Clearing texture stops drawing, but bannerShow stays true, so the
                        // countdown later reloads a banner.
                        texture = null;
                    }
                    else if (touchX >= x + w - h && touchX <= x + w && touchY >= y && touchY <= y + h) {
                        //click
                        Debug.Log("welletec8 banner button click " + Welletec8CoreModel.data.mobgibanner);
                        // A tap in the right square reports a click to the activity and then
                        // closes the banner; the returned type string is not used further.
                        AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                        AndroidJavaObject jo2 = jc2.GetStatic<AndroidJavaObject>("currentActivity");
                        String type = jo2.Call<String>("bannerClick");
                        jo2.Call("bannerClose");
                        texture = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The banner height is the space left below a 4:5 area of screen width, capped at the height
    /// of a 32:5 strip as wide as the screen; the strip is centred and placed at the bottom.
    /// </summary>
    public void BannerReady()
    {
        h = Screen.height - Screen.width * 5.0f / 4.0f;
        if (h < 0 || h > Screen.width * 5.0f / 32.0f)
        {
            h = Screen.width * 5.0f / 32.0f;
        }
        w = h * 32.0f / 5.0f;
        y = Screen.height - h;
        x = (Screen.width - w) * 0.5f;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("bannerReady");
        // Requests the banner right away instead of waiting for the countdown.
        BannerShow(true);
    }

    /// <summary>
    /// Returns the activity's banner JSON, which BannerShow parses as Welletec8BannerData.
    /// </summary>
    public string BannerData() {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        return jo.Call<string>("bannerData");
    }

    /// <summary>
    /// 展示插屏广告(需要人工展示)
    /// </summary>
    /// <param name="show"></param>
    /// <param name="interstitialCallBack">广告展示回调, 可用一级检测当前的广告状态</param>
    public bool IntersAdShow(bool show, Action<String> interstitialCallBack = null)
    {
        // A null callback leaves the earlier interstitial callback in place.
        if (interstitialCallBack != null)
        {
            this.setInterstitialCallBack(interstitialCallBack);
        }
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // The returned bool comes straight from the activity's intersAdShow.
        return jo.Call<bool>("intersAdShow", show);
    }

    /// <summary>
    /// 查询插屏广告是否已经缓存好，返回true时表示可以显示了
    /// </summary>
    /// <returns></returns>
    public bool IntersAdIsReady()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        return jo.Call<bool>("intersAdIsReady");
    }
    /// <summary>
    /// 针对插屏需要尽量提前缓存数据
    /// <para>您首先需要关闭插屏的自动缓存广告 然后在调用</para>
    /// 用法：游戏加载界面刚开始调用IntersAdReady  然后IntersAdIsReady 来查询是否已经缓存了数据
    /// 如果已经缓存了可以调用 IntersAdShow来显示插屏了
    /// </summary>
    public void IntersAdReady()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("intersAdReady");
    }

    /// <summary>
    /// 针对视频广告需要尽量提前缓存数据
    /// <para>您首先需要关闭视频的自动缓存广告 然后在调用</para>
    /// 用法：游戏加载界面刚开始调用ReadyVideoAdReady  然后ReadyVideoAdIsReady 来查询是否已经缓存了数据
    /// 如果已经缓存了可以调用ReadyVideoAdShow来显示视频了
    /// </summary>
    public void ReadyVideoAdReady()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("readyVideoAdReady");
    }

    /// <summary>
    /// 展示视频广告(需要人工展示)
    /// </summary>
    /// <param name="show"></param>
    /// <param name="rewardCallBack">视频广告结果回调：若结果返回是Pujia8ADS.VideoAdCanSendReward 则播放完成，否则视频广告没有播放完成</param>
    public bool ReadyVideoAdShow(bool show, Action<String> rewardCallBack = null)
    {
        // A null callback keeps the earlier reward callback; a reward reaches the callback only as
        // VideoAdCanSendReward, through SendToAndroidMovieReward.
        if (rewardCallBack != null)
        {
            this.setRewardCallBack(rewardCallBack);
        }
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        return jo.Call<bool>("readyVideoAdShow", show);
    }
    /// <summary>
    /// 查询视频广告是否已经缓存好，返回true时表示可以显示了
    /// </summary>
    /// <returns></returns>
    public bool ReadyVideoAdIsReady()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        return jo.Call<bool>("readyVideoAdIsReady");
    }

    #endregion
}
