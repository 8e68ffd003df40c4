/*
 * Extra detail sent with a native-ad show report; Welletec8ADS sets isGame.
 */
namespace AggregationAdsSDK
{
    public class NativeAdDetailsInfo
    {
        public bool isGame { get; set; }
    }
}
