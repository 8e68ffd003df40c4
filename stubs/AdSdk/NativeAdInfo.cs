// Stand-in for the aggregation ad SDK's native-ad data types (NativeAdDataInfo,
// NativeAdExtraOptionInfo); the SDK cannot be had here. They are plain data holders, filled by
// src/AggregationAdsSDK/AggregationNativeAd.cs.
namespace AggregationAdsSDK
{
    public class NativeAdDataInfo
    {
        public string blockid;
        public string adName;
        public string title;
        public string iconLocalURL;
        public string[] mainfigureLocalImgUrls;
        public string descriptionText;
        public int rating;
        public string actionLanguageText;
    }

    /// <summary>Extra options for an ad slot; callers pass it whole, reading nothing from it.</summary>
    public class NativeAdExtraOptionInfo { }
}
