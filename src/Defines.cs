using UnityEngine;

public class Defines 
{
    public const string DEFAULT_NAME = "Zlatan#";

    #region Defines

    public static float recordingVersion = 0.5f;
    public static float minePulseSpeed = 3.5f;

    //debug
    private static bool debugMode = false;

    private static bool verboseLogging = true; // Allows debug messages to be printed to the console
    public static bool verboseAnalyticEvents = true; // Turn this off to stop pringing of analytic events
    public static bool stealthMode = false; // Stealth mode makes sure that no labels are printed on the screen (Used in movies)
    public static bool playTest = false; // Restricts debug functions to Unity editor
    public static bool ignoreLevelLock = false;
    public static bool requireServicesToStart = true; // Game will not start until services check succeeds
    public static bool isIOSSandboxUserforIAP = false; // Defines if ios in app purchasing system is in use "SandboxTest User" must also be turned on
    public static bool requireGhosts = false; 
    public static bool disableSocialAuth = false;
    public static bool drawLevelColliders = true; // If not set by Inspector will be turnet of in builds and on in editor. Used for rendering level colliders. 
    public static bool loadLocalAssetBundles = true; // Should load local asset bundles instead of hosted ones

    public static bool verifyCompressedGhosts = false; // Uncompresses a ghosts indavidualy to make sure each one works as expected when uploading

    public static bool skipIntroAndTutorials = false; // If players skips tutorials, they will be saved. 
    public static bool facebookEnabled = true;
    public static bool showGameSparksText = false;
    public static bool showAimingLine = true;
    public static bool enableHiddenEndlessButton = true; // To enable or disable hidden shortcut to endless mode
    public static bool enableShopDebugButton = false; // Use the lock icon button from the start scene to add all items
    public static bool enableDamageNumbers = true; // To enable or disable the damage numbers for the blue ball when torpedo hits

    //client level variables
    public static bool skipGhosts = false;
    public static bool autoSaveGhost = true;
    public static bool localGhosts = false;
    public static bool cacheGhosts = false;
    public static int maxNumberOfGhosts = 4;

    public static float perfectChargeRange = 0.2f;

    //server level variables
    public static float perfectStartRange = 0.2f;
    public static float perfectStartBoost = 5.0f;

    public static float minimumDriftMagnitude = 2.0f;
    public static float projectileMaxSpeed = 50.0f;
    public static float projectileMinSpeed = 2.0f;

    public static float boostFieldPower = 10.0f;
    public static float laserBreakPower = 6.0f;
    public static float laserStunDuration = 2.0f; // Time in seconds from your engine is back on until you can move again

    public static float finishRaceDelay = 1.5f;

    public static float bounceSpeedBoost = 2.5f;

    //RACE END
    public static long endlessModeTimelimit = 30000; 
    public static long pickupTimeBonus = 1000; // In ms
    public static long deluxePickupTimeBonus = 1000; // In ms

    public static int seed = 0; // Used for testing purposes, set the seed for the random track generator

    public static float maxCameraDollyCharge = 1.8f;
    /// <summary>
    /// Values of 10 or more cause zig-zag camera motion.
    /// </summary>
    public static float cameraDollySpeed = 8.0f; // Keep under 10 or else zig zag
    public static float bounceCameraImpact = 0.6f;
    public static float explodeCameraShake = 0.6f; // Override ingame timed camera scale
    public static float chargeCameraShake = 0.4f;
    public static int connectionTimeout = 30; // in seconds

    //AssetBundles
    public static string assetBundleOutputPath = "AssetBundles";
    #endregion

    /// <summary>
    /// Evaluated once, when Defines is first used; changing basePath later moves all three folders
    /// below.
    /// </summary>
    public static string basePath = Application.persistentDataPath;
    public static bool fakeIsIphoneX = false;

    #region Getters

    public static string SettingsFolder
    {
        get
        {
            return basePath + "/settings";
        }
    }

    public static string RecordingFolder
    {
        get
        {
            return basePath + "/recordings";
        }
    }

    public static string DownloadsFolder
    {
        get
        {
           return basePath + "/downloads";
        }
    }


    public static string FullVersion
    {
        get
        {
            //Load version from Resources
            version = "0.0.0.0";

            // Loads from Resources on every read, so callers should cache the result.
            try
            {
                TextAsset versionText = Resources.Load<TextAsset>("version");
                version = versionText.text;
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }

            return version;
        }
    }

    public static int BuildVersion
    {
        get
        {
            System.Version version = new System.Version(FullVersion);
            return version.Build;
        }
    }

    public static int Revision
    {
        get
        {
            System.Version version = new System.Version(FullVersion);
            return version.Revision;
        }
    }

    public static float TopExtent
    {
        get
        {
            return 0;
        }
    }
    public static float BottomExtent
    {
        get
        {
            return 0;
        }
    }
    #endregion

    static string version = string.Empty;

    public static string PlatformName
    {
        get
        {
            return GetPlatformName(Application.platform);
        }
    }

    /// <summary>
    /// Covers players only, unlike AssetBundleLoader.PlatformName, so editor platforms give null
    /// here.
    /// </summary>
    static string GetPlatformName(RuntimePlatform target)
    {
        switch (target)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.OSXPlayer:
                return "OSX";
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            case RuntimePlatform.WebGLPlayer:
                return "WebGL";
        }

        return null;
    }

    #region Accessors

    public static bool DebugMode {
        get {
            return debugMode;
        }
        set {
            debugMode = value;
        }
    }

    /// <summary>
    /// True only when debugMode is also on, so setting verboseLogging alone prints nothing.
    /// </summary>
    public static bool VerboseLogging {
        get {
            return debugMode && verboseLogging;
        }
    }

    #endregion
}
