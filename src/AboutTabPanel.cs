/*
 * Backs the About screen. On show it sets the header key, allows vertical scrolling only when the
 * fitted content is taller than the scroll view, and disables each social button whose link the
 * settings lack. The support, privacy and terms buttons open their URLs directly. The social
 * buttons start a coroutine that subscribes to game-state changes, opens the platform app link,
 * and after one second opens the web link unless a Suspended state arrived meanwhile, which is
 * read as the app having been left. Hide and CleanUp also drop that game-state subscription.
 */
using static Backend.Services;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AboutTabPanel : ScreenBase
{
	[Header("About Tab Panel")]
	public LocalizedText screenHeader;
	public ContentFitter contentFitter;
	public ScrollRect scrollRect;
	public UIButtonBase facebookButton;
	public UIButtonBase twitterButton;

	/// <summary>
	/// Set by OnGameStateChanged when the game is suspended after an app link opens. It is cleared
	/// at the start of each social-button tap and again when the one-second check consumes it.
	/// </summary>
	private bool leftApp = false;

	public override void Init()
	{
		base.Init();
		showing = false;
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);

		screenHeader.key = "ID_ABOUT";
		// Example: content 900 tall in a 600-tall view enables scrolling, while 500 tall leaves
		// the view fixed.
		scrollRect.vertical = contentFitter.height > scrollRect.GetComponent<RectTransform>().rect.height;
		facebookButton.disabled = !SettingsService.Settings.HaveFacebookLink;
		twitterButton.disabled = !SettingsService.Settings.HaveTwitterLink;
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);
		GameEvents.gameStateEvent -= OnGameStateChanged;
	}

	public override void CleanUp()
	{
		base.CleanUp();
		GameEvents.gameStateEvent -= OnGameStateChanged;
	}

	public void OnOpenSupport()
	{
		Application.OpenURL(SettingsService.Settings.contactLink);
	}

	public void OnOpenPrivacyPolicy()
	{
		Application.OpenURL(SettingsService.Settings.privacyLink);
	}

	public void OnOpenTerms()
	{
		Application.OpenURL(SettingsService.Settings.termsLink);
	}

	public void OnOpenFacebookPage()
	{
		leftApp = false;
		StartCoroutine(OpenAppPage(SettingsService.Settings.facebookLink_ios, SettingsService.Settings.facebookLink_android, SettingsService.Settings.facebookLink_web));
	}

	public void OnOpenTwitterPage()
	{
		leftApp = false;
		StartCoroutine(OpenAppPage(SettingsService.Settings.twitterLink_ios, SettingsService.Settings.twitterLink_android, SettingsService.Settings.twitterLink_web));
	}

	IEnumerator OpenAppPage(string appUrl_ios, string appUrl_android, string webUrl)
	{
		// Subscribed before the app link opens so that a suspension caused by the switch is
		// caught. The handler removes itself on its first event.
		GameEvents.gameStateEvent += OnGameStateChanged;

		// The iOS app link is opened on iOS; the Android app link is opened elsewhere.
		Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? appUrl_ios : appUrl_android);

		// One second is the window in which leaving the app must be seen; if no Suspended state
		// has arrived by then, the web link is opened instead.
		yield return new WaitForSeconds(1f);

		if (leftApp)
		{
			leftApp = false;
		}
		else
		{
			Application.OpenURL(webUrl);
		}
	}

	/// <summary>
	/// Unsubscribes after any state change, not only Suspended. If a different state arrives first,
	/// a later suspension is not recorded and the web link opens.
	/// </summary>
	private void OnGameStateChanged(GameManager.State state)
	{
		if (state == GameManager.State.Suspended)
		{
			leftApp = true;
		}

		GameEvents.gameStateEvent -= OnGameStateChanged;
	}

	/// <summary>
	/// Toggles push registration: it asks for permission when notifications are off and unregisters
	/// when they are on.
	/// </summary>
	public void OnStartPushNotifications()
	{
		if (!PushHelper.GetNotificationsEnabled())
		{
			PushHelper.AskForPush();
		}
		else
		{
			PushHelper.UnRegisterNotifications();
		}
	}
}
