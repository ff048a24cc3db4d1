// Engine stand-in: UnityEngine.Analytics.AnalyticsResult, written from its callers in src.
namespace UnityEngine.Analytics
{
    /// <summary>What an analytics call reports back.</summary>
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }
}
