/*
 * Groups fixed string names for ad banner templates, banner and interstitial log levels, and
 * interstitial and video ad callback events. It also declares an enum for the four corners where a
 * native ad logo can sit. Only constants and the enum are declared here; nothing in this file
 * reads or sends them.
 */
namespace Ads
{
    public static class CrossPromoteAdBannerTemplate
    {
        public const string Template1 = "TEMPLATE1";
        public const string Template2 = "TEMPLATE2";
        public const string Template3 = "TEMPLATE3";
        public const string Template4 = "TEMPLATE4";
    }
}

namespace AggregationAdsSDK
{
    public static class AggregationBannerAdLogLevel
    {
        public const string LOG_INFO = "LOG_INFO";
        public const string LOG_DEBUG = "LOG_DEBUG";
        public const string LOG_ERROR = "LOG_ERROR";
    }

    /// <summary>
    /// Holds the same three strings as the banner log-level class, so a value from either one
    /// compares equal.
    /// </summary>
    public static class AggregationInterstitialAdLogLevel
    {
        public const string LOG_INFO = "LOG_INFO";
        public const string LOG_DEBUG = "LOG_DEBUG";
        public const string LOG_ERROR = "LOG_ERROR";
    }

    public static class AggregationInterstitialAdCallback
    {
        public const string AggregationInterstitialDismissScreen = "AggregationInterstitialDismissScreen";
        public const string AggregationInterstitialPresentScreen = "AggregationInterstitialPresentScreen";
    }

    public static class AggregationVideoAdkCallback
    {
        public const string PlayVideoAdError = "PlayVideoAdError";
        public const string AggregationVideoAdCanSendReward = "AggregationVideoAdCanSendReward";
        public const string AggregationVideoAdCannotSendReward = "AggregationVideoAdCannotSendReward";
    }

    public enum NativeLogoLocation
    {
        NativeLogoTopLeft = 1,
        /// <summary>
        /// Implicit numbering continues from the explicit 1: TopRight is 2, BottomLeft 3 and
        /// BottomRight 4, and no member has the value 0.
        /// </summary>
        NativeLogoTopRight,
        NativeLogoBottomLeft,
        NativeLogoBottomRight
    }
}
