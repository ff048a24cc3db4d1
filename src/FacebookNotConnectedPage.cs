/*
 * Drives the page shown to players without a Facebook link: it displays the connect reward, starts
 * the link request and handles its result. On success it sets the reward flag and runs the
 * callback set by its owner. If the server reports that the account belongs to another player, it
 * shows that player's name and offers to switch to them.
 */
using GameSparks.Api.Responses;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FacebookNotConnectedPage : ScreenBase {

	[Header("Not connecte page")]
	public TextButton facebookButton;
	public LocalizedText rewardLabel;
	public GameObject rewardHolder;

	[HideInInspector]
	public Action faceBoockConnectedCallback;

    public override void Init()
    {
        base.Init();
    }

    public override void Show(bool instant = false)
    {        
        base.Show(instant);
        rewardLabel.SetParam(Backend.Services.SettingsService.Settings.facebookConnectRewardAmount, true);
		// The reward holder is hidden once the reward flag is set.
		rewardHolder.SetActive (!Backend.Services.UserService.User.tutorialModel.facebookrewardDelivered);
    }

    public void ConnectToFacebook ()
	{
        if (!Backend.Services.AuthService.HasFacebookAuthentication)
        {
            Debug.Log("<FACEBOOK_ACCESS_TOKEN>");
            // Stays disabled until OnFacebookConnected runs, which re-enables it whatever the
            // outcome.
            facebookButton.disabled = true;

            Backend.Services.AuthService.ConnectToFacebook(OnFacebookConnected, false);
        }
	

	}

	void OnFacebookConnected(bool success, AuthenticationResponse response)
	{
		
		if (success)
		{
			Backend.Services.UserService.User.tutorialModel.SetFlag("facebookrewardDelivered", true);
			if (faceBoockConnectedCallback != null) {
				faceBoockConnectedCallback.Invoke();
			}
		} 
		else if(response != null)	
		{
			if (response.Errors.ContainsKey ("errorOnSwitch"))
			{
				PopupManager.PopupButtonData[] buttons = new PopupManager.PopupButtonData[]
				{
					new PopupManager.PopupButtonData("ID_POPUP_YES",() =>
						{
							 // Retries with true as the second argument; on success it sets the
							 // reward flag, closes the friends panel and refreshes the services.
							 Backend.Services.AuthService.ConnectToFacebook((bool switchSuccess, AuthenticationResponse switchResponse) => 
								{

									 if(switchSuccess)
									{
									     Backend.Services.UserService.User.tutorialModel.SetFlag("facebookrewardDelivered", true);

										UIManager.instance.playWithFriendsPanel.OnClose();
										Backend.Services.RefreshServices();
									}

								}, true);
						}),
					new PopupManager.PopupButtonData("ID_POPUP_NO",() =>
						{
						})
				};

				AuthenticationResponse._Player serverPlayer = response.SwitchSummary;
				
				PopupManager.Show("ID_ERROR_PLAYER_ALREADY_EXISTS_HEADER", Localization.GetLocalizedString ("ID_ERROR_PLAYER_ALREADY_EXISTS_DESCRIPTION", serverPlayer.DisplayName), buttons);
			}
		}

		// Runs right after the popup is shown, so the button is active again before the player
		// answers it.
		facebookButton.disabled = false;
	}
}
