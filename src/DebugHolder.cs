/*
 * Debug panel whose buttons trigger the rate popup, native sharing, a rewarded video ad and a
 * video holder, while labels show the install mode and the ad manager's latest debug message.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugHolder : MonoBehaviour 
{

	public TextButton	adsButton;
	public Text			installTypeLabel;
	public Text			adsPlacementStateMessage;
	public GameObject	videoHolder;
	// Use this for initialization
	void Start () 
	{
		installTypeLabel.text = "Install mode: " + Application.installMode;
	}

	private void OnEnable()
	{
		adsPlacementStateMessage.text = AdManager.adDebugMessage;
	}

	public void OnOpenRatePopup()
	{
		Backend.Services.LorviroIOSPluginManager.RequestRatePopup();
	}

	public void OnOpenShareSheet()
	{
		// Each press adds another NativeShare component to this object.
		NativeShare share = gameObject.AddComponent<NativeShare>();

		share.ShareScreenshotWithText("Test share from an lorviro game", "http://www.studio.example", "Testing sharing stuff!", null);
	}

	public void OnTestAds()
	{
		AdManager.ShowVideo("rewardedVideo", HandleShowAdResult);
		// The label refreshes right after the request; the ad result arrives later in
		// HandleShowAdResult, which only logs it.
		adsPlacementStateMessage.text = AdManager.adDebugMessage;
	}

	private void HandleShowAdResult(AdManager.AdResult result)
	{
		switch (result)
		{
			case AdManager.AdResult.Finished:
				Debug.Log ("The ad was successfully shown.");
				break;
			case AdManager.AdResult.Skipped:
				Debug.Log ("The ad was skipped before reaching the end.");
				break;
			case AdManager.AdResult.Failed:
				Debug.LogError ("The ad failed to be shown.");
				break;
		}
	}

	public void OnShowVideo()
	{
		videoHolder.SetActive(true);
	}
}
