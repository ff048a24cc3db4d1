/*
 * Leaderboard popup with friends, local and global tabs. Init wires the tab holder and the
 * Facebook page to OnTabChanged and FacebookConnected, both of which end in UpdateData. UpdateData
 * requests the leaderboard for the current tabState, and each response handler drops results whose
 * tab is no longer selected. Show selects the friends tab and raises an input blocker under the
 * same key that Hide clears.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend.Service;
using System;

public class EndlessLeaderboardsPopup : ScreenBase 
{
	public enum TabState
	{
		None,
		Friends,
		Local,
		Global
	}

	#region PUBLIC_AND_SERIALIZED_VARIABLES

	[Header("Endless Leaderboards Popup")]

	public GameObject holder;
	public LeaderboardListView listView;
	public FacebookNotConnectedPage notConnectedPage;

	public GameObject errorMessageHolder;

	public TabHolder tabHolder;
	public Image tabFlagIcon;

	[HideInInspector]
	public Action closeCallback;
	#endregion
	
	#region PRIVATE_VARIABLES

	TabState tabState;
	#endregion //PRIVATE_VARIABLES
	
	#region PUBLIC_METHODS

	public override void Init()
	{
		base.Init();
		showing = false;

		listView.Init();
		tabHolder.Init();
		tabHolder.selectionCallback = OnTabChanged;
		notConnectedPage.Init();
		// Once Facebook is connected, the current tab is reloaded, so the friends list replaces
		// the not-connected page.
		notConnectedPage.faceBoockConnectedCallback = FacebookConnected;
	}

	
	public override void Show(bool instant = false)
	{
		holder.SetActive(true);

		base.Show(instant);

		//Set Icons based on player country
		tabFlagIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, Backend.Services.UserService.User.country);
		tabFlagIcon.SetNativeSize();

		tabHolder.SetSelected("friends", true);

		UIManager.SetInputBlocker("EndlessLeaderboards", true);
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);
		holder.SetActive(false);

		// Runs on every Hide, including the one that OnClose triggers.
		if (closeCallback != null)
		{
			closeCallback();
		}

		UIManager.SetInputBlocker("EndlessLeaderboards", false);
	}

	public override void OnClose()
	{
		Hide();

		listView.ClearList();
		// With tabState at None, any pending response is ignored, and UpdateData would show the
		// error message.
		tabState = TabState.None;
		tabHolder.CleanUp();

	}
    #endregion //PUBLIC_METHODS

    #region PRIVATE_METHODS

    void OnTabChanged(string tabId)
    {
		// An unknown id leaves tabState unchanged but still refreshes the data.
		switch(tabId)
		{
			case "friends":
				tabState = TabState.Friends;
				break;

			case "local":
				tabState = TabState.Local;
				break;

			case "global":
				tabState = TabState.Global;
				break;
		}

		UpdateData();
    }

	void FacebookConnected()
	{
		UpdateData();
	}

	void UpdateData()
	{
		// The error panel is cleared first and is set again only for None or a failed response.
		errorMessageHolder.SetActive(false);

		switch (tabState)
		{
			case TabState.None:
				errorMessageHolder.SetActive(true);
				break;

			case TabState.Friends:

			//Not connected to facebook, don't bother
			if (!Backend.Services.AuthService.HasFacebookAuthentication)
			{
				notConnectedPage.Show(false);
				// Without Facebook authentication no request is sent, and any list from another
				// tab is cleared.
				listView.ClearList();
			}
			else
			{
				notConnectedPage.Hide(false);

				LeaderboardService.GetSocialLeaderboardForId("GLOBAL_ENDLESS_LEADERBOARD", SocialLeaderBoardResponse, "SCORE");
			}

			break;

			case TabState.Local:

			notConnectedPage.Hide(false);

			// The local board key ends with the player's country, the same value used for the tab
			// flag in Show.
			LeaderboardService.GetLeaderboardForId("ENDLESS_LEADERBOARD.NATIONALITY." + Backend.Services.UserService.User.country, LocalLeaderBoardResponse, "SCORE");
			break;

			case TabState.Global:

			notConnectedPage.Hide(false);

			LeaderboardService.GetLeaderboardForId("GLOBAL_ENDLESS_LEADERBOARD", GlobalLeaderBoardResponse, "SCORE");
			break;
		}
	}

	/// <summary>
	/// The same stale-response check is repeated in the local and global handlers, each against its
	/// own tab.
	/// </summary>
	void SocialLeaderBoardResponse(bool success, LeaderboardService.LeaderboardItem[] data)
	{
		//Tab state changed while we were waiting
		if (tabState != TabState.Friends)
		{
			return;
		}

		HandleLeaderboardResponse(success, data);
	}

	void LocalLeaderBoardResponse(bool success, LeaderboardService.LeaderboardItem[] data)
	{
		//Tab state changed while we were waiting
		if (tabState != TabState.Local)
		{
			return;
		}

		HandleLeaderboardResponse(success, data);
	}

	void GlobalLeaderBoardResponse(bool success, LeaderboardService.LeaderboardItem[] data)
	{
		//Tab state changed while we were waiting
		if (tabState != TabState.Global)
		{
			return;
		}

		HandleLeaderboardResponse(success, data);
	}

	void HandleLeaderboardResponse(bool success, LeaderboardService.LeaderboardItem[] data)
	{
		if (success)
		{
			UpdateList(data);
		}
		else
		{
			ShowErrorMessage();
		}
	}

	void UpdateList(LeaderboardService.LeaderboardItem[] data)
	{
		listView.UpdateData(data);
	}

	void ShowErrorMessage()
	{
		// The list is cleared on failure, so the error message never appears over rows from an
		// earlier tab.
		errorMessageHolder.SetActive(true);
		listView.ClearList();
	}

    #endregion //PRIVATE_METHODS
}
