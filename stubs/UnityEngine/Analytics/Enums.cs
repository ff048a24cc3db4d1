// Engine stand-in: the Unity Analytics standard-event enums (UnityEngine.Analytics.Experimental), written from their callers in src.
namespace UnityEngine.Analytics.Experimental
{
    /// <summary>Kind of currency an item was acquired or spent with.</summary>
    public enum AcquisitionType
    {
        Soft,
        Premium
    }

    /// <summary>Ad network of an ad event.</summary>
    public enum AdvertisingNetwork
    {
        None,
        UnityAds
    }

    /// <summary>Network a user signed up through.</summary>
    public enum AuthorizationNetwork
    {
        None,
        Facebook,
        Google
    }

    /// <summary>Standard screen names of a screen visit.</summary>
    public enum ScreenName
    {
        None
    }

    /// <summary>What was shared.</summary>
    public enum ShareType
    {
        None
    }

    /// <summary>Where it was shared.</summary>
    public enum SocialNetwork
    {
        None
    }

    /// <summary>Kind of store opened.</summary>
    public enum StoreType
    {
        Soft,
        Premium
    }
}
