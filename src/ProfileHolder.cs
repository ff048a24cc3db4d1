/*
 * Shows a player's profile card and statistics, fetched from the server by player id.
 * ShowProfileEvent is the entry point for a requested profile: it decides whether the id belongs
 * to the signed-in user, sets the header, rename button and scroller inset, shows the parent
 * panel, and starts the fetch. PreloadPlayer fetches the user's own data without a spinner when
 * another tab opens, and skips the request when that player is already loaded. The response
 * callback fills every label, reveals either the content or the error view, and resizes the scroll
 * content. The rename button subscribes to name and flag change events, and OnClose removes them.
 */
using System.Collections.Generic;
using System.Globalization;
using Backend;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;

public class ProfileHolder : ScreenBase
{
	[Header("Profile Holder")]
	public ProfilePanel profilePanel;
	public ScrollRect scroller;
	public ContentFitter contentFitter;

	[Header("Player")]
	public Image playerImage;
	public Image playerFlag;
	public SuitCustomizationData playerDefaultCustomization;
	public Text playerNameLabel;
	public Text playerLevelLabel;
	public Text endlessHighscoreLabel;
	public LocalizedText currentDivisionLabel;
	public GameObject changeNameButton;


	[Header("Statistics")]
	public LocalizedText racesWonLabel;
	public LocalizedText dailyLettersLabel;

	[Space(10)]
	public LocalizedText careerGoldMedalsLabel;
	public LocalizedText eventStagesLabel;

	[Space(10)]
	public LocalizedText leagueTrophiesLabel;
	public LocalizedText topDivisionLabel;

	[Space(10)]
	public LocalizedText achievementsLabel;
	public LocalizedText crewMissionsLabel;

	[Header("Holders")]
	public GameObject spinnerHolder;
	public GameObject content;
	public GameObject errorContent;
	
	/// <summary>
	/// Id of the player whose data last loaded successfully. It is cleared on Hide, so the next
	/// preload fetches again.
	/// </summary>
	private string currentPlayerId = string.Empty;
	/// <summary>
	/// Stops PreloadPlayer from repeating a request. It is reset whenever a different player id is
	/// asked for.
	/// </summary>
	private bool dataPreloaded = false;
	private RectTransform scrollerRT;

	/// <summary>
	/// When true, the next Show displays only the spinner, with content and error hidden, and then
	/// clears the flag. Later shows keep the loaded content and only restore the header and inset.
	/// </summary>
	private bool loadData = true;
	/// <summary>
	/// Decides the header key, the scroller's bottom inset, and whether name and flag change events
	/// update the labels.
	/// </summary>
	bool isSelf = true;

	public override void Init()
	{
		base.Init();
		UIEvents.showProfileEvent += ShowProfileEvent;
		scrollerRT = scroller.GetComponent<RectTransform>();
		Hide();
	}

	public override void Show(bool instant = false)
	{
		base.Show();
		if (loadData)
		{
			spinnerHolder.SetActive(true);
			content.SetActive(false);
			errorContent.SetActive(false);
			loadData = false;
		}
		else
		{
			if(isSelf)
			{
				profilePanel.header.key = "ID_PROFILE_PAGE_HEADER";
				// The user's own profile uses a bottom inset of 70 and other players use 6,
				// matching ShowProfileEvent.
				scrollerRT.offsetMin = new Vector2(scrollerRT.offsetMin.x, 70f);
			}
			else
			{
				profilePanel.header.key = "ID_PROFILE_PAGE_HEADER_OTHER_PLAYER";
				scrollerRT.offsetMin = new Vector2(scrollerRT.offsetMin.x, 6f);
			}
		}
	}

	public override void Hide(bool instant = false)
	{
		base.Hide(instant);
		currentPlayerId = string.Empty;
		spinnerHolder.SetActive(false);
	}

	public override void OnClose()
	{
		Hide();
		profilePanel.Hide();
		Backend.Service.AuthService.displayNameChangedEvent -= OnDisplayNameChanged;
		UIEvents.flagChanged -= OnFlagChanged;
	}

	public void ResetScreen()
	{
		loadData = true;
	}

	public void ShowProfileEvent(string playerId)
	{
		// loadData is set first so the holder's next Show starts from the spinner rather than the
		// previous player's content.
		loadData = true;
		if (playerId == UserService.GetUser().id)
		{
			isSelf = true;
			profilePanel.header.key = "ID_PROFILE_PAGE_HEADER";
			changeNameButton.SetActive(true);
			scrollerRT.offsetMin = new Vector2(scrollerRT.offsetMin.x, 70f);
			
		}
		else
		{
			isSelf = false;
			profilePanel.header.key = "ID_PROFILE_PAGE_HEADER_OTHER_PLAYER";
			changeNameButton.SetActive(false);
			scrollerRT.offsetMin = new Vector2(scrollerRT.offsetMin.x, 6f);
		}
		// A profile of another player hides the panel's tab bar.
		profilePanel.SetIsInternalProfile(isSelf);

		profilePanel.Show();
		ShowPlayer(playerId);
	}

	public void PreloadPlayer(string playerId = "")
	{
		// An empty id means the signed-in user.
		if (string.IsNullOrEmpty(playerId))
		{
			playerId = UserService.User.id;
		}
		if (playerId != currentPlayerId)
		{
			dataPreloaded = false;
		}
		if (playerId == UserService.GetUser().id)
		{
			isSelf = true;
		}
		else
		{
			isSelf = false;
		}
		// A preload passes showSpinner false, so data loads in the background while another tab is
		// visible. Setting loadData false lets a later Show display it directly.
		if (!dataPreloaded)
		{
			content.SetActive(false);
			errorContent.SetActive(false);
			loadData = false;
			dataPreloaded = true;
			ShowPlayer(playerId, false);
		}
	}

	public void ShowPlayer(string playerId, bool showSpinner = true)
	{
		Debug.Log("Show Player");

		// Scrolls back to the top for each player.
		scroller.normalizedPosition = Vector2.one;
		spinnerHolder.SetActive(showSpinner);
		content.SetActive(false);

		// The callback runs when the server answers. Each integer field is read through .Value, so
		// a successful response must carry all of them.
		ServiceHelper.SendEventData("PLAYER_PROFILE", new Dictionary<string, object> { { "PLAYER_ID", playerId } }, delegate (bool success, LogEventResponse response)
		{
			if (success)
			{
				GSData data = response.ScriptData;

				string playerName = data.GetString("playerNameText");
				string playerSuitId = data.GetString("suitId");
				int playerLevel = data.GetInt("playerLevel").Value;
				string playerFlagID = data.GetString("nationality");

				int playerEndlessHighscore = data.GetInt("endlessHighScore").Value;
				int playerDivision = data.GetInt("tournamentDivision").Value;
				
				int playerRacesWon = data.GetInt("racesCompleted").Value;
				int playerDailyLettersCompleted = data.GetInt("dailyLettersCompleted").Value;
				
				int playerGoldMedals = data.GetInt("goldMedals").Value;
				int playerNumberOfLevels = data.GetInt("numberOfLevels").Value;
				int playerEventStages = data.GetInt("eventStagesCompleted").Value;
				
				int playerEventTrophies = data.GetInt("totalLeagueTrophies").Value;
				int playerTopDivision = data.GetInt("topDivision").Value;
				
				int playerAchievements = data.GetInt("achievementsCompleted").Value;
				int playerMissions = data.GetInt("crewMissionsCompleted").Value;

				playerNameLabel.text = playerName;
				playerLevelLabel.text = playerLevel.ToString();
				playerFlag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, playerFlagID);
				playerFlag.SetNativeSize();
				
				LoadIcon(playerSuitId);
				// "N0" adds group separators and no decimals in the installed UI culture, e.g.
				// 1234567 becomes "1,234,567" under en-US.
				endlessHighscoreLabel.text = playerEndlessHighscore.ToString("N0", CultureInfo.InstalledUICulture);
				// The division number is appended to build a localization key, e.g. 3 gives
				// "ID_SOLRALIO_DIVISION_3".
				currentDivisionLabel.key = "ID_SOLRALIO_DIVISION_" + playerDivision;

				racesWonLabel.text = playerRacesWon.ToString("N0", CultureInfo.InstalledUICulture);
				dailyLettersLabel.text = playerDailyLettersCompleted.ToString("N0", CultureInfo.InstalledUICulture);

				// silentKey is used with two params, the gold medal count and then the number of
				// levels, which fill the localized template.
				careerGoldMedalsLabel.silentKey = "ID_PROFILE_STATISTICS_GOLD_MEDALS_VALUE";
				careerGoldMedalsLabel.ClearParams();
				careerGoldMedalsLabel.AddParam(playerGoldMedals.ToString("N0", CultureInfo.InstalledUICulture));
				careerGoldMedalsLabel.AddParam(playerNumberOfLevels.ToString("N0", CultureInfo.InstalledUICulture), false, true);
				eventStagesLabel.text = playerEventStages.ToString("N0", CultureInfo.InstalledUICulture);

				leagueTrophiesLabel.text = playerEventTrophies.ToString("N0", CultureInfo.InstalledUICulture);
				topDivisionLabel.key = "ID_SOLRALIO_DIVISION_" + playerTopDivision;

				achievementsLabel.text = playerAchievements.ToString("N0", CultureInfo.InstalledUICulture);
				crewMissionsLabel.text = playerMissions.ToString("N0", CultureInfo.InstalledUICulture);

				Debug.Log("Player data loaded");
				// Recorded only on success. After a failure the id still differs, so the next
				// preload of the same player retries.
				currentPlayerId = playerId;
				spinnerHolder.SetActive(false);
				content.SetActive(true);
				dataPreloaded = true;
			}
			else
			{
				Debug.Log("Error loading profile for " + playerId);
				spinnerHolder.SetActive(false);
				// On failure the spinner goes away and the error view shows, while content stays
				// hidden.
				errorContent.SetActive(true);
			}

			// Runs on both paths so scrolling matches whichever view is now visible.
			UpdateList();
		});
	}

	void UpdateList()
	{
		contentFitter.UpdateSize();
		Debug.Log("content.height " + contentFitter.height + " " + scrollerRT.rect.height);
		// Scrolling is enabled only when the fitted content is taller than the scroller.
		scroller.vertical = contentFitter.height > scrollerRT.rect.height;
	}

	/// <summary>
	/// Only the user's own card is updated; a name change received while another player is shown is
	/// ignored.
	/// </summary>
	void OnDisplayNameChanged(string newName)
	{
		if (isSelf)
		{
			playerNameLabel.text = newName;
		}
	}
	void OnFlagChanged(string flagID)
	{
		Debug.Log("OnFlagChanged");
		if (isSelf)
		{
			playerFlag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, flagID);
		}
	}
	public void OnChangeDisplayName()
	{
		// Removing each handler before adding it keeps a single subscription however often the
		// button is tapped.
		Backend.Service.AuthService.displayNameChangedEvent -= OnDisplayNameChanged;
		Backend.Service.AuthService.displayNameChangedEvent += OnDisplayNameChanged;

		UIEvents.flagChanged -= OnFlagChanged;
		UIEvents.flagChanged += OnFlagChanged;

		PopupManager.ShowEditUserPopup();
	}

	void LoadIcon(string id)
	{
		CustomizationHelper.LoadCustomizationIcon(id, OnIconLoading, OnIconLoaded);
	}

	private void OnIconLoading(float progress)
	{

	}

	private void OnIconLoaded(bool success, Texture2D texture)
	{
		if (success)
		{
			// The sprite covers the whole texture, with its pivot at (0,0), the bottom-left
			// corner.
			playerImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
			playerImage.SetNativeSize();
			playerImage.gameObject.SetActive(true);
		}
		else
		{
			// A failed icon load hides the portrait.
			playerImage.gameObject.SetActive(false);
		}
	}

}
