/*
 * Holds the profile, inbox and missions pages and switches between them with a tab bar. Init
 * initializes each page and listens for sub-page requests. ShowSubPage maps a request id to a tab,
 * and for inbox and missions to an inner page, then shows the panel. Show selects the stored tab,
 * or marks only the profile page as showing when the tab bar is hidden for another player's
 * profile. TabChanged refuses pages under maintenance with a warning popup and has the inbox,
 * achievements and friends tabs preload the user's own profile. Hide resets every page, the tab
 * and the tab bar, and releases the input blocker that Show takes.
 */
using UnityEngine;
using static Backend.Services;
using Backend.Model;
using UnityEngine.UI;

public class ProfilePanel : ScreenBase
{
	[Header("Profile Panel")]
	public LocalizedText header;
	public UIButtonBase closeButton;
	public TabHolder tabHolder;
	public GameObject tabGradient;

	[Header("Pages")]
	public ProfileHolder profileHolder;
	public InboxScreen inboxScreen;
	public MissionsHolder missionsHolder;

	/// <summary>
	/// Holds "profile", "inbox" or "achievements", and is reset to "profile" on every Hide.
	/// </summary>
	string subPageId = "profile";
	public override void Init()
	{
		base.Init();

		profileHolder.Init();
		inboxScreen.Init();
		missionsHolder.Init();

		tabHolder.Init();
		tabHolder.selectionCallback = TabChanged;

		UIEvents.showProfileSubPageEvent += ShowSubPage;

		Hide();
	}

	public override void CleanUp()
	{
		base.CleanUp();
		profileHolder.CleanUp();
		inboxScreen.CleanUp();
		missionsHolder.CleanUp();
		UIEvents.showProfileSubPageEvent -= ShowSubPage;
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);

		Debug.Log("tabHolder.gameObject " + tabHolder.gameObject.activeSelf);
		if (tabHolder.gameObject.activeSelf)
		{
			tabHolder.SetSelected(subPageId, true);
		}
		else
		{
			profileHolder.showing = true;
		}

		UpdateHighlights();

		UIManager.SetInputBlocker("Profile", true);
	}

	void ShowSubPage(string pageId)
	{
		switch (pageId)
		{
			case "profile":
				subPageId = "profile";
				break;
			case "inbox":
				subPageId = "inbox";
				inboxScreen.subPageId = "inbox";
				break;
			case "messages":
				// "messages" opens the inbox tab on its messages page and clears the messages
				// service's startup flag.
				subPageId = "inbox";
				inboxScreen.subPageId = "messages";
				MessagesService.showAtStartUp = false;
				break;
			case "achievements":
				subPageId = "achievements";
				missionsHolder.subPageId = "achievements";
				break;
			// "dailyBonuses" opens the achievements tab with MissionsHolder on its "dailybonus"
			// page.
			case "dailyBonuses":
				subPageId = "achievements";
				missionsHolder.subPageId = "dailybonus";
				break;
			// Unknown ids fall back to the profile tab.
			default:
				subPageId = "profile";
				break;
		}

		Show();
	}


	public override void Hide(bool instant = false)
	{
		base.Hide(instant);

		profileHolder.Hide();
		profileHolder.ResetScreen();
		inboxScreen.Hide();
		missionsHolder.Hide();

		tabHolder.CleanUp();
		subPageId = "profile";
		SetIsInternalProfile(true);

		UIManager.SetInputBlocker("Profile", false);
	}

	public override void OnClose()
	{
		// When the profile page is showing, closing goes through ProfileHolder.OnClose, which
		// calls profilePanel.Hide and drops its name and flag subscriptions.
		if (profileHolder.showing)
		{
			profileHolder.OnClose();
		}
		else
		{
			Hide();
		}
	}


	void TabChanged(string tabId)
	{
		Debug.Log("TabChanged " + tabId);
		bool profile = false;
		bool messages = false;
		bool achievements = false;
		bool preloadPlayer = false;

		// A page under maintenance shows the warning and its showing flag stays false. Inbox and
		// achievements still preload the player either way.
		switch (tabId)
		{
			case "profile":
				if (SettingsService.IsGameFunctionInMaintenance("profile"))
				{
					MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("profile");
					PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
				}
				else
				{
					profile = true;
				}
				break;
			case "inbox":
				if (SettingsService.IsGameFunctionInMaintenance("inbox"))
				{
					MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("inbox");
					PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
				}
				else
				{
					messages = true;
				}
				preloadPlayer = true;
				break;
			case "achievements":
				if (SettingsService.IsGameFunctionInMaintenance("missions"))
				{
					MaintenanceModel model = SettingsService.GetMaintenanceModelOfType("missions");
					PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
				}
				else
				{
					achievements = true;
				}
				preloadPlayer = true;
				break;
			case "friends":
				preloadPlayer = true;
				break;
		}

		if (preloadPlayer)
		{
			profileHolder.PreloadPlayer();
		}

		// Only the chosen page ends up with showing set to true. "friends" and unknown ids leave
		// all three false.
		profileHolder.showing = profile;
		inboxScreen.showing = messages;
		missionsHolder.showing = achievements;
	}


	public void SetIsInternalProfile(bool isInternal)
	{
		// Internal means the signed-in user's own profile, where the tabs are visible.
		tabHolder.gameObject.SetActive(isInternal);
		tabGradient.SetActive(isInternal);
	}
	public void UpdateHighlights()
	{
		// The inbox badge lights up for either kind of unread message.
		tabHolder.SetHaveNewContent("inbox", MessagesService.haveUnreadMessages || MessagesService.haveUnreadInboxMessages);
		tabHolder.SetHaveNewContent("achievements", AchievementsService.haveNewContent);
	}
}
