/*
 * Wraps the static Unity Ads API so game code can show a named placement and get back a simple
 * AdResult. Init starts the SDK when the platform supports it. ShowVideo checks readiness through
 * IsReady, shows the ad with HandleShowAdResult as the SDK's result callback, and records
 * analytics. The caller's callback lives in the single static m_callback, so a new ShowVideo call
 * replaces any earlier pending one. Finished and Skipped reach the caller as soon as the SDK
 * reports them. A failure during an attempted show reaches the caller only after the player
 * presses OK on a warning popup.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics.Experimental;

public class AdManager
{
    public const string DEFAULT_VIDEO = "video";
    public const string DEFAULT_REWARD_VIDEO = "rewardedVideo";
    public const string TICKET_REWARD_VIDEO = "oneTicketVideo";
    public const string LEAGUE_TICKET_REWARD_VIDEO = "oneLeagueTicketVideo";
    public const string RESUME_BOSS_REWARD_VIDEO = "resumeBossStreakVideo";
    public const string ENERGIZE_BONUS_REWARD_VIDEO = "energizeBonusVideo";
    public const string DOUBLE_RESULT_SCORE_REWARD_VIDEO = "doubleResultScoreVideo";
    public const string CONTINUE_ENDLESS = "continueEndlessVideo";

    public static string adDebugMessage = String.Empty;

    /// <summary>
    /// Holds one pending caller callback. Every path that invokes it sets it to null right after,
    /// so each callback fires at most once.
    /// </summary>
    private static System.Action<AdResult> m_callback;

	public static void Init()
    {
		string storeId = "UNITY_ADS_OLD_GAME_ID";

        storeId = "UNITY_ADS_GAME_ID"; //Single Id for Android & iOS

		Debug.Log ("Unity Ads :: IS ANDROID");

        if (Advertisement.isSupported)
        {
			Advertisement.Initialize(storeId, true);
			Debug.Log ("Unity Ads :: Initialized : " + Advertisement.isInitialized);
        }
		else
		{
			Debug.Log ("Unity Ads :: is not supported");
		}
    }

    /// <summary>
    /// Returns false when ads are unsupported, and then leaves adDebugMessage unchanged. Otherwise
    /// it stores the placement state text in adDebugMessage before asking the SDK whether the
    /// placement is ready.
    /// </summary>
    public static bool IsReady(string identifier)
    {
		Debug.Log ("Is Unity Ads ready :: debug 1 : " + identifier + " :: is ads initialized : " + Advertisement.isInitialized);

        if (Advertisement.isSupported)
        {
			Debug.Log ("Is Unity Ads ready :: debug 2 :: GetPlacementState(" + identifier + ") : " + GetPlacementState(identifier));      
			adDebugMessage = "PlacementState(" + identifier + ") : " + GetPlacementState(identifier);
			return Advertisement.IsReady (identifier);
        }else{
			Debug.Log ("Is Unity Ads ready :: debug 3 :: Not supported");
		}
        return false;
    }

    /// <summary>
    /// Returns the SDK placement state as text, or "NotSupported", so callers can log or display it
    /// either way.
    /// </summary>
    public static string GetPlacementState(string identifier)
    {
        if (Advertisement.isSupported)
        {
			Debug.Log ("Unity Ads :: GetPlacementState :: identifier : " + identifier);
			return Advertisement.GetPlacementState (identifier).ToString ();
        }
        return "NotSupported";
    }

	/// <summary>
	/// Has three outcomes: ready placements are shown; an unready placement shows a popup and
	/// reports Failed once OK is pressed; on an unsupported platform it reports Failed at once with
	/// no popup. A null callback is allowed.
	/// </summary>
	public static void ShowVideo(string identifier, System.Action<AdResult> callback)
    {
		m_callback = callback;

		bool m_toggleCurrencyButtonOverlay = false;

        if (Advertisement.isSupported)
        {
            if (IsReady(identifier))
			{
                ShowOptions options = new ShowOptions();
                options.resultCallback = HandleShowAdResult;
                options.gamerSid = Backend.Services.UserService.User.id;

				Advertisement.Show(identifier, options);
				AnalyticsManager.AdStart(true, AdvertisingNetwork.UnityAds, identifier);

				if(m_toggleCurrencyButtonOverlay == true){
					UIManager.instance.topBarScreen.currencyOverlay.addCurrencyButton.gameObject.SetActive (false); 
				}
            }
            else
            {
                Debug.LogError("Unity Ads :: The ad failed to be shown :: placement is not ready");
				PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]{new PopupManager.PopupButtonData("ID_POPUP_OK") };
				// The Failed result is held back until the player presses OK.
				buttons[0].callback = ()=>{
					if(m_callback != null){
						m_callback(AdResult.Failed);
						m_callback = null;
					}
				};
				PopupManager.Show ("ID_POPUP_VIDEO_UNAVAILABLE_HEADER", "ID_POPUP_VIDEO_UNAVAILABLE_DESCRIPTION", buttons, PopupManager.PopupTypes.Warning);
            }
        }
		else if(m_callback != null)
		{
			m_callback(AdResult.Failed);
			m_callback = null;
		}
    }

	/// <summary>
	/// Failed also covers the not-ready and unsupported cases in ShowVideo.
	/// </summary>
	public enum AdResult
	{
		Finished,
		Skipped,
		Failed
	}

    /// <summary>
    /// Maps the SDK ShowResult to AdResult and records the matching analytics event.
    /// </summary>
    private static void HandleShowAdResult(ShowResult result)
    {
        AdResult adResult = AdResult.Failed;

        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Unity Ads :: The ad was successfully shown.");
                adResult = AdResult.Finished;
				AnalyticsManager.AdComplete(true, AdvertisingNetwork.UnityAds);
                break;
            case ShowResult.Skipped:
                Debug.Log("Unity Ads :: The ad was skipped before reaching the end.");
                adResult = AdResult.Skipped;
				AnalyticsManager.AdSkip(true, AdvertisingNetwork.UnityAds);
                break;
            case ShowResult.Failed:
                Debug.LogError("Unity Ads :: The ad failed to be shown.");
				adResult = AdResult.Failed;

				PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[] { new PopupManager.PopupButtonData("ID_POPUP_OK") };
				buttons[0].callback = ()=>{
					if(m_callback != null){
						m_callback(AdResult.Failed);
						m_callback = null;
					}
				};
				PopupManager.Show ("ID_ERROR_AD_FAILURE_HEADER", "ID_ERROR_AD_FAILURE_DESCRIPTION", buttons, PopupManager.PopupTypes.Warning);
				break;
        }

		// Re-enables the add-currency button whatever the outcome.
		TurOnCurrencyButton ();

		// Failed is excluded here because its callback runs from the popup button. Without this
		// check, the caller would learn of the failure before the popup is dismissed.
		if(AdResult.Failed != adResult){
			if(m_callback != null){
				m_callback(adResult);
				m_callback = null;
			}
		}
    }

	private static void TurOnCurrencyButton(){
		UIManager.instance.topBarScreen.currencyOverlay.addCurrencyButton.gameObject.SetActive (true); 
	}
}
