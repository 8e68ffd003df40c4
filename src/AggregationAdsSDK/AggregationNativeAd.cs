/*
 * Static ad-SDK entry points for Unity that each begin by calling InitReceiver, so the first call
 * to any of them creates one persistent receiver object carrying this component. Apart from that
 * setup, the methods only log, return an empty version string, return false from the two report
 * calls, or hand back a fixed native-ad record. None of them reads its arguments.
 * Welletec8ADS.BannerShow calls ReportNativeAdShow and SetIsCanClick after it prepares a banner,
 * and it does not use their results.
 */
using System;
using UnityEngine;

namespace AggregationAdsSDK
{
    public class AggregationNativeAd : MonoBehaviour
    {
        private static AggregationNativeAd _instance;

        public class AggregationNativeAdAndroid
        {
        }

        /// <summary>
        /// 初始化SDK
        /// <para>appkey: 应用ID</para>
        /// <para>blockids: 广告位ID</para>
        /// </summary>
        public static void InitSDK(String appkey, String[] blockids)
        {
            InitReceiver();
        }


        /// <summary>设置是否开启SDK 默认日志打印</summary>
        public static void SetDefaultLogPrint(bool isEnable)
        {
            InitReceiver();
        }

        /// <summary>设置是否开启SDK 调试模式</summary>
        public static void SetDebug(bool isDebug)
        {
            InitReceiver();
        }

        /// <summary>设置是否开启SDK 日志文件写入</summary>
        public static void SetWriteLogFile(bool isWriteLogFile)
        {
            InitReceiver();
        }

        /// <summary>
        /// 集成验证
        /// </summary>
        public static void ValidateIntergration()
        {
            InitReceiver();
            Debug.Log("AggregationNativeAd:ValidateIntergration");
        }

        /// <summary>
        /// 获取SDK的版本号
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentSDKVersion()
        {
            InitReceiver();
            Debug.Log("AggregationNativeAd:GetCurrentSDKVersion");
            return string.Empty;
        }

        /// <summary>
        /// 日志等级设置
        /// </summary>
        /// <param name="logLevel">
        /// <para>V代表Verbose（显示所有的日志信息） </para>
        /// <para>D代表Debug  </para>
        /// <para>I代表Info  </para>
        /// <para>W代表Warn </para>
        /// <para>E代表Error</para>
        /// <para>S代表Silent </para>
        /// </param>
        public static void SetLogLevel(string logLevel)
        {
            InitReceiver();
            Debug.Log("AggregationNativeAd:SetLogLevel");
        }

        /// <summary>设置广告位的附属信息</summary>
        public static void SetOptionInfo(NativeAdExtraOptionInfo optionInfo)
        {
            InitReceiver();
        }


        /// <summary>获取NativeAd的广告数据。</summary>
        public static NativeAdDataInfo GetNativeAdData(string blockid)
        {
            InitReceiver();
            // A new record is built on every call and blockid is not consulted, so every block id
            // gets the same values: fixed text, a rating of 5 and an install caption.
            NativeAdDataInfo returnInfo = new NativeAdDataInfo();
            returnInfo.blockid = "demo_blockid";
            returnInfo.adName = "demo_adName";
            returnInfo.title = "demo_title";
            returnInfo.iconLocalURL = "demo_iconLocalURL";
            // This second assignment leaves iconLocalURL empty in the returned record.
            returnInfo.iconLocalURL = string.Empty;
            // The main-image list always holds two entries, both empty strings.
            string[] urls = { string.Empty, string.Empty };
            returnInfo.mainfigureLocalImgUrls = urls;
            returnInfo.descriptionText = "demo_descriptionText";
            returnInfo.rating = 5;
            returnInfo.actionLanguageText = "立即安装";
            return returnInfo;
        }

        /// <summary>设置广告是否可点击，防止广告频繁点击</summary>
        public static void SetIsCanClick(string blockid, bool isCanClick)
        {
            InitReceiver();
        }

        /// <summary>报送广告被点击</summary>
        public static void ReportNativeAdClick(string blockid)
        {
            InitReceiver();
        }

        /// <summary>报送原生展示叉叉关闭</summary>
        public static bool ReportNativeAdClose(string blockid)
        {
            InitReceiver();
            return false;
        }

        /// <summary>报送原生展示</summary>
        public static bool ReportNativeAdShow(string blockid, string[] location, NativeAdDetailsInfo detailsInfo)
        {
            InitReceiver();
            return false;
        }

        /// <summary>
        /// Lazily creates the receiver: a GameObject named AggregationNativeAd with this component,
        /// kept across scene loads by DontDestroyOnLoad. The null check makes repeat calls cheap.
        /// If that object is destroyed, Unity's overloaded null comparison reports the reference as
        /// null, and the next call builds a fresh one.
        /// </summary>
        public static void InitReceiver()
        {
            if (_instance == null)
            {
                var go = new GameObject("AggregationNativeAd");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AggregationNativeAd>();
            }
        }
    }

}
