/*
 * Settings tab that shows and edits local preferences and account connections. Show reads control
 * inversion and mute flags from PlayerPrefs and, unless the tab is used as the pause screen, also
 * fills the push, Facebook, player name and id, language flag, game service and debug sections,
 * then enables scrolling only when the content overflows. Button handlers either write PlayerPrefs
 * or start backend calls whose callbacks re-enable the button and refresh that section. Show
 * subscribes to the display name event and Hide unsubscribes, so the two calls must stay paired.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Backend.Service;
using Backend.Model;
using GameSparks.Api.Responses;

public class SettingsTabPanel : ScreenBase
{
	#region Inspector
	[Header("Settings Tab Panel")]
	public LocalizedText	screenHeader;

	public Text				playerNameLabel;
	public LocalizedText	playerIdLabel;

	public SelectableTextButton normalNavButton;
	public SelectableTextButton invertedNavButton;

	public SelectableTextButton pushOnButton;
	public SelectableTextButton pushOffButton;


	public ContentFitter	contentFitter;
	public ScrollRect 		scrollRect;

	public bool				isPauseScreen;	

	[Header("Holders")]
	public GameObject		facebookHolder;
	public GameObject		gameServiceHolder;
	public GameObject		RedeemCodeHolder;
	public GameObject		debugHolder;

	[Header("Facebook")]
	public TextButton		facebookConnectButton;
	public GameObject		connectRewardHolder;
	public LocalizedText	connectFbRewardLabel;

	[Header("Game Services")]
	public TextButton		gameServiceConnectBtn;
	public Image			gameServiceBtnIcon;
	public LocalizedText    gameServiceHeader;
	public LocalizedText    gameServiceDescription;

	
	[Header("Sound, Music & Language")]
	public Image 			soundMuteCheckImage;
	public Image 			musicMuteCheckImage;
	public Image			flagIcon;

	public Sprite			checkmark;
	public Sprite			cross;

	public LanguagePopup	languagePopup;
	#endregion

	// Internal use

	private bool		inverted;
	/// <summary>
	/// Held only in memory and starting as true; it is never written to PlayerPrefs.
	/// </summary>
	private bool 		pushSupported = true;

	/// <summary>
	/// Does not call base.Init; it only wires up and initializes the optional language popup.
	/// </summary>
	public override void Init()
	{
		if(languagePopup != null)
		{
			languagePopup.languageChangedAction = languageChanged;
			languagePopup.Init();
		}
	}

	public override void Show(bool instant = false)
	{
		base.Show(instant);

		// Stored as an int where 1 means inverted; any other value reads as normal.
		inverted = PlayerPrefs.GetInt("invertedControls", 0) == 1;
		
		UpdateInvertedButtons();
		UpdateSoundMutedButton();
		UpdateMusicMutedButton();
		

		// The pause screen variant shows only the control and audio toggles; every other section
		// is filled only here.
		if(!isPauseScreen)
		{
			UpdatePushButtons();
			UpdateFacebookButton();
			facebookHolder.SetActive(Defines.facebookEnabled);

			// Added on each Show and removed in Hide; a second Show without a Hide in between
			// would subscribe the handler twice.
			AuthService.displayNameChangedEvent += OnDisplayNameChanged;

			UserModel userModel = Backend.Services.UserService.User;

			playerNameLabel.text = userModel.displayName;

			if(playerIdLabel != null)
			{
				Debug.Log("<color=#DD00A8> Player id :" +  userModel.id + "</color>");
				
				playerIdLabel.ClearParams();

				// The player id and then the full version become the localized label's parameters,
				// in that order.
				playerIdLabel.AddParam(userModel.id, false, false);
				playerIdLabel.AddParam(Defines.FullVersion, false, true);
			}

			screenHeader.key = "ID_SETTINGS";

			flagIcon.sprite = GetFlagIcon();

			UpdateGameServiceState();

			Debug.Log("Defines.DebugMode " + Defines.DebugMode);
			// Changes the debug holder only when its active state differs from the debug flag.
			if(debugHolder.activeSelf != Defines.DebugMode)
			{
				debugHolder.SetActive(Defines.DebugMode);
			}

			// The content size must be recalculated before it is compared with the viewport
			// height.
			contentFitter.UpdateSize();
			Debug.Log("Defines.debugMode : " + Defines.DebugMode + " " + contentFitter.height + " " + 
				scrollRect.GetComponent<RectTransform>().rect.height);
			// Vertical scrolling is on only when the content is taller than the scroll view; for
			// example, 1200 against 900 enables it and 800 against 900 disables it.
			scrollRect.vertical = contentFitter.height > scrollRect.GetComponent<RectTransform>().rect.height;
		}

		
	}

	public override void Hide(bool instant = false)
	{
		// Removing a handler that was never added leaves a C# event unchanged, so Hide may run
		// without a prior Show.
		AuthService.displayNameChangedEvent -= OnDisplayNameChanged;

        base.Hide(instant);
	}

	private void OnDisplayNameChanged(string newName)
	{
		playerNameLabel.text = newName;

	}

	#region UI Button Events
	public void OnSetInvertedNav(bool inverted)
	{
		this.inverted = inverted;
		// Saved at once so the choice persists across sessions.
		PlayerPrefs.SetInt("invertedControls", this.inverted == false ? 0 : 1);
		PlayerPrefs.Save();
		UpdateInvertedButtons();
		// The player's invertAim is set to the opposite of the stored flag, so choosing inverted
		// navigation writes false.
		GameManager.Player.settings.invertAim = !this.inverted;
	}

	public void OnSetPushNotifications(bool pushSupported)
	{
		this.pushSupported = pushSupported;
		UpdatePushButtons();
	}

	public void OnToggleSoundMuted()
	{
		// Flips the stored flag: a stored 0 becomes 1 (muted) and the reverse; AudioManager is
		// refreshed after the save.
		bool soundMuted = !(PlayerPrefs.GetInt("soundMuted", 0) == 1);
		PlayerPrefs.SetInt("soundMuted", soundMuted == false ? 0 : 1);
		PlayerPrefs.Save();
		UpdateSoundMutedButton();
		AudioManager.UpdateMuteValues();
	}

	public void OnToggleMusicMuted()
	{
		bool musicMuted = !(PlayerPrefs.GetInt("musicMuted", 0) == 1);
		PlayerPrefs.SetInt("musicMuted", musicMuted == false ? 0 : 1);
		PlayerPrefs.Save();
		UpdateMusicMutedButton();
		AudioManager.UpdateMuteValues();
	}

    public void OnOpenNameSelectorPopup()
    {
        PopupManager.ShowEditUserPopup();
    }

	public void OnOpenLanguageSelect()
	{
		languagePopup.Show();
	}

	void languageChanged()
	{
		flagIcon.sprite = GetFlagIcon();
	}

    #endregion

    #region UI Updaters
    void UpdateInvertedButtons()
	{
		normalNavButton.SetSelected(!inverted);
		invertedNavButton.SetSelected(inverted);
	}

	void UpdatePushButtons()
	{
		pushOnButton.SetSelected(pushSupported);
		pushOffButton.SetSelected(!pushSupported);
	}

	void UpdateSoundMutedButton()
	{
		bool soundMuted = PlayerPrefs.GetInt("soundMuted", 0) == 1;
		// A checkmark means the audio is on and a cross means it is muted; SetNativeSize resizes
		// the image to fit whichever sprite is set.
		soundMuteCheckImage.sprite = soundMuted == false ? checkmark : cross;
		soundMuteCheckImage.SetNativeSize();
	}

	void UpdateMusicMutedButton()
	{
		bool musicMuted = PlayerPrefs.GetInt("musicMuted", 0) == 1;
		musicMuteCheckImage.sprite = musicMuted == false ? checkmark : cross;
		musicMuteCheckImage.SetNativeSize();
	}

	Sprite GetFlagIcon()
	{
		
		// Expects the full language names that LanguagePopup stores; codes or unknown names fall
		// back to the "default" flag sprite.
		string language = Localization.language;

		string flagIconName = "default";

		switch(language.ToLower())
		{
			case "english":
				flagIconName = "GB";
				break;
			case "french":
				flagIconName = "FR";
				break;
            case "italian":
                flagIconName = "IT";
                break;
            case "german":
                flagIconName = "DE";
                break;
			case "spanish":
				flagIconName = "ES";
				break;
			case "swedish":
				flagIconName = "SE";
				break;
		}

		return IconData.GetSprite(IconData.UiIconCollections.Flags, flagIconName);
	}

	void UpdateGameServiceState()
	{

		// All text values are localization keys; only the button label depends on whether a social
		// connection exists.
		string	connectButtonText = "ID_SIGN_IN";
		string	connectButtonIconName = "";
		string	connectButtonHeaderText = string.Empty;
		string	connectButtonDescriptionText = string.Empty;

		bool	hasSocialAuthentication = false;

		hasSocialAuthentication = Backend.Services.AuthService.HasSocialConnection;
		
		connectButtonText = !hasSocialAuthentication ? "ID_SIGN_IN" : "ID_SIGN_OUT";

		// The header, description and icon stay the same in both states.
		connectButtonHeaderText = "ID_GOOGLE_PLAY_HEADER";
		connectButtonDescriptionText = "ID_GOOGLE_PLAY_DESCRIPTION";
		connectButtonIconName = "GooglePlay_icon";
		
		gameServiceConnectBtn.SetText(connectButtonText);

		gameServiceBtnIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, connectButtonIconName);
		gameServiceBtnIcon.SetNativeSize();

		gameServiceHeader.key =	connectButtonHeaderText;
		gameServiceDescription.key = connectButtonDescriptionText;
	}
	void UpdateFacebookButton()
	{

		// When Facebook is linked, the button offers to disconnect, the friend lists are logged
		// and the reward hint is hidden.
		if(Backend.Services.AuthService.HasFacebookAuthentication)
		{
			if(facebookConnectButton)
			{
				facebookConnectButton.SetText("ID_FACEBOOK_DISCONNECT");
				PrintFriendsList();
			}
			connectRewardHolder.SetActive(false);
		} else 
		{

			if(facebookConnectButton)
			{
				facebookConnectButton.SetText("ID_FACEBOOK_CONNECT");
			}

			// The connect reward hint appears only until the reward has been delivered, and its
			// amount comes from the server settings.
			if(!Backend.Services.UserService.User.tutorialModel.facebookrewardDelivered)
			{
				connectRewardHolder.SetActive(true);

				connectFbRewardLabel.SetParam(Backend.Services.SettingsService.Settings.facebookConnectRewardAmount, true);
			}
			else
			{
				connectRewardHolder.SetActive(false);
			}
		}
	}
	#endregion

	#region Facebook Connection
	public void ToggleFacebookConnection()
	{
		if(!Backend.Services.AuthService.HasFacebookAuthentication)
		{
			ConnectFacebook();
		}
		else
		{
			// Disconnecting is offered only while a Game Center or Google Play login remains;
			// otherwise a warning popup is shown and nothing is disconnected.
			if(Backend.Services.UserService.User.HasExternalConnection(ServiceHelper.ExternalService.GameCenter) ||
				Backend.Services.UserService.User.HasExternalConnection(ServiceHelper.ExternalService.GooglePlay))
			{
				PopupManager.PopupButtonData[] buttonData = new PopupManager.PopupButtonData[]
				{
					new PopupManager.PopupButtonData("ID_POPUP_YES", DisconnectFacebook),
					new PopupManager.PopupButtonData("ID_POPUP_NO", null)
				};
				PopupManager.Show("ID_POPUP_DISCONNECT_FACEBOOK_HEADER", 
					"ID_POPUP_DISCONNECT_FACEBOOK_DESCRIPTION", 
					buttonData, 
					PopupManager.PopupTypes.Warning);
			}
            else
            {
                PopupManager.Show("ID_POPUP_SERVICE_DISCONNECT_HEADER",
				                  "ID_POPUP_SERVICE_DISCONNECT_DESCRIPTION", 
				                  PopupManager.PopupTypes.Warning);
            }
		}
	}

	void ConnectFacebook()
	{
		// The button stays disabled until the backend callback, which refreshes the section
		// whatever the outcome.
		facebookConnectButton.disabled = true;
		Backend.Services.AuthService.ConnectToFacebook((success, response) =>
		{
			facebookConnectButton.disabled = false;
			UpdateFacebookButton();
			
		});
	}

	void DisconnectFacebook()
	{
		facebookConnectButton.disabled = true;
		Backend.Services.AuthService.DisconnectFromFacebook((success, response) =>
		{
			facebookConnectButton.disabled = false;
			UpdateFacebookButton();
		});
	}

	void PrintFriendsList()
	{
		// Two independent requests whose responses only produce log output.
		ServiceHelper.GetRegisteredFriendsList
		(
			(success, response) =>
			{
				if (success)
				{
					Debug.Log("Listing registered friends...");
	                foreach (ListGameFriendsResponse._Player player in response.Friends)
	                {
						Debug.Log(player.DisplayName + ", Online: " + player.Online);
	                }
					
				}
			}
		);

		
		
		// Send an ListInvitableFriends
		ServiceHelper.GetInvitableFriendsList
		(
		
			(success, response) =>
			{
				if (success)
				{
					Debug.Log("Listing invitable friends...");
	                foreach (ListInviteFriendsResponse._InvitableFriend invitable in response.Friends) 
	                {
						Debug.Log(invitable.DisplayName);
	                }
					
				}
			}
		);
	}
	#endregion

	#region Game Services Connection
	public void ToggleSocialConnection()
	{
		Debug.Log("Toggle GameCenter connection");
		if(!Backend.Services.AuthService.HasSocialConnection)
		{
			ConnectSocial();
		}
		else
		{
			// Mirrors the Facebook case: the social login can be disconnected only while a
			// Facebook login remains linked.
			if(Backend.Services.UserService.User.HasExternalConnection(ServiceHelper.ExternalService.Facebook))
			{
				PopupManager.PopupButtonData[] buttonData = new PopupManager.PopupButtonData[]
				{
					new PopupManager.PopupButtonData("ID_POPUP_YES", DisconnectSocial),
					new PopupManager.PopupButtonData("ID_POPUP_NO", null)
				};
				PopupManager.Show("ID_POPUP_DISCONNECT_GOOGLEPLAY_HEADER", 
					"ID_POPUP_DISCONNECT_GOOGLEPLAY_DESCRIPTION", 
					buttonData, 
					PopupManager.PopupTypes.Warning);
			}
            else
            {
                PopupManager.Show("ID_POPUP_SERVICE_DISCONNECT_HEADER",
                                  "ID_POPUP_SERVICE_DISCONNECT_DESCRIPTION",
                                  PopupManager.PopupTypes.Warning);
            }


		}
	}

	void ConnectSocial()
	{
		// Same pattern as the Facebook buttons: disabled until the callback re-enables it and
		// refreshes the game service section.
		gameServiceConnectBtn.disabled = true;
		Backend.Services.AuthService.ConnectToSocial((success, response) =>
		{
			gameServiceConnectBtn.disabled = false;
			UpdateGameServiceState();
		});
	}

	void DisconnectSocial()
	{
		gameServiceConnectBtn.disabled = true;
		Backend.Services.AuthService.DisconnectSocial((success, response) =>
		{
			gameServiceConnectBtn.disabled = false;
			UpdateGameServiceState();
		});
	}
	#endregion

	#region Redeem Code
	public void OnRedeemCode()
	{
		PopupManager.ShowRedeemCodePopup(RedeemComplete);
	}

	void RedeemComplete()
	{
	}
	#endregion
}
