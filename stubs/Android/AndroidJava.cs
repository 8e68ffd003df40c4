// Stand-in for the Android device: Unity's Java bridge (AndroidJavaClass / AndroidJavaObject) and the
// one Java object the game reaches through it, the channel/ad SDK's activity
// (com.unity3d.player.UnityPlayer.currentActivity). The phone cannot be had here. The activity keeps
// its state in memory (ads loaded, banner shown, calls made), answers the "is ready" and data calls
// from that state, and sends its messages back the way UnitySendMessage does: to the object named
// "welletec8androidtounityads", on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;
        readonly Func<string, object[], object> invoke;

        internal AndroidJavaObject(string className, Func<string, object[], object> invoke) { this.className = className; this.invoke = invoke; }

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);

        public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)Invoke(methodName, args);

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (className == AndroidActivity.PlayerClass && fieldName == "currentActivity") return (FieldType)(object)AndroidActivity.Object;
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field '" + fieldName + "' in " + className);
        }

        object Invoke(string methodName, object[] args)
        {
            if (invoke == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no method '" + methodName + "' in " + className);
            return invoke(methodName, args ?? new object[0]);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null)
        {
            if (className != AndroidActivity.PlayerClass)
                throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }
    }

    /// <summary>
    /// The channel/ad SDK's activity on the stand-in device. Settings (set by the host or a test):
    /// ChannelInfo, UserId, AdsAvailable and Banner. State: what is loaded and shown, and every call made.
    /// </summary>
    public static class AndroidActivity
    {
        internal const string PlayerClass = "com.unity3d.player.UnityPlayer";
        const string Receiver = "welletec8androidtounityads";

        /// <summary>The banner ad the ad network has to give: a local image file, a title and a text.</summary>
        public class BannerAd
        {
            public string url;
            public string title;
            public string des;
        }

        /// <summary>JSON of the channel's settings (getWelletec8Info); fields left out keep the game's defaults.</summary>
        public static string ChannelInfo { get; set; } = "{}";
        /// <summary>The channel's user id (getUID); by default the device's id.</summary>
        public static string UserId { get; set; }
        /// <summary>Whether the ad network has ads to fill video and interstitial slots.</summary>
        public static bool AdsAvailable { get; set; } = true;
        /// <summary>The banner the network fills with; null: no banner to fill.</summary>
        public static BannerAd Banner { get; set; }

        /// <summary>Every method the game has called on the activity, in order.</summary>
        public static readonly List<string> Calls = new List<string>();
        /// <summary>Every share asked for: text, url and the Base64 image.</summary>
        public static readonly List<string[]> Shares = new List<string[]>();
        public static bool VideoReady { get; private set; }
        public static bool InterstitialReady { get; private set; }
        public static BannerAd LoadedBanner { get; private set; }
        public static bool BannerShowing { get; private set; }
        public static bool Banner2Loaded { get; private set; }
        public static bool Banner2Showing { get; private set; }

        internal static readonly AndroidJavaObject Object = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", Invoke);

        /// <summary>Forgets what is loaded, shown and called (settings stay).</summary>
        public static void Reset()
        {
            Calls.Clear(); Shares.Clear();
            VideoReady = InterstitialReady = BannerShowing = Banner2Loaded = Banner2Showing = false;
            LoadedBanner = null;
        }

        static object Invoke(string method, object[] args)
        {
            Calls.Add(method);
            Debug.Log("[Android] " + method);
            switch (method)
            {
                case "getWelletec8Info": return ChannelInfo;
                case "getUID": return UserId ?? SystemInfo.deviceUniqueIdentifier;
                case "showPrivacy": return null;
                case "prads": return null;
                case "doShare": Shares.Add(new[] { (string)args[0], (string)args[1], (string)args[2] }); return null;

                case "readyVideoAdReady": VideoReady = AdsAvailable; return null;
                case "readyVideoAdIsReady": return VideoReady;
                case "readyVideoAdShow":
                    if (!(bool)args[0] || !VideoReady) return false;
                    VideoReady = false;
                    // The video plays to its end; the next one is fetched behind it.
                    SendToGame("SendToAndroidMovieReward", "WELLETEC8SUCCESS");
                    VideoReady = AdsAvailable;
                    return true;

                case "intersAdReady": InterstitialReady = AdsAvailable; return null;
                case "intersAdIsReady": return InterstitialReady;
                case "intersAdShow":
                    if (!(bool)args[0] || !InterstitialReady) return false;
                    InterstitialReady = false;
                    SendToGame("InterstitialAdCallBack", "AggregationInterstitialPresentScreen");
                    SendToGame("InterstitialAdCallBack", "AggregationInterstitialDismissScreen");
                    return true;

                case "bannerReady": LoadedBanner = Banner; return null;
                case "bannerData":
                    BannerAd b = LoadedBanner;
                    return b == null ? "" : JsonUtility.ToJson(b);
                case "bannerShow": BannerShowing = LoadedBanner != null; return null;
                case "bannerClose": BannerShowing = false; return null;
                case "bannerClick": return LoadedBanner != null && BannerShowing ? "click" : "none";
                case "bannerReady2": Banner2Loaded = AdsAvailable; return null;
                case "bannerShow2": Banner2Showing = Banner2Loaded; return null;
            }
            Calls.RemoveAt(Calls.Count - 1);
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method '" + method + "' in the activity");
        }

        // UnitySendMessage: delivered on the next frame to the named object, if it is there then.
        static void SendToGame(string method, string message)
        {
            EngineLoop.Post(() =>
            {
                GameObject target = GameObject.Find(Receiver);
                if (target == null) Debug.LogWarning("UnitySendMessage: no object named " + Receiver + " for " + method);
                else target.SendMessage(method, message);
            });
        }
    }
}
