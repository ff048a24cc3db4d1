/*
 * Runs the share screen. Show poses the player rig, shows the share background, prints the endless
 * high score and turns off character rotation, and Hide undoes the pose, background and rotation.
 * CamAtShareMenu hands a screenshot and text to a NativeShare component. The back button stays
 * hidden from Show until the share completion callback.
 */
using GameSparks.Api.Responses;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics.Experimental;

public class ShareScreen : ScreenBase
{
	public GameObject backButton;
	public Text highScoreLabel;

	private NativeShare nativeSharer;


	public override void Init()
	{
		base.Init();
	}

    public override void Show(bool instant = false)
    {
        base.Show(instant);
		backButton.SetActive(false);

		GameManager.Player.rig.SetBool("SharePose", true);
		LockerRoomManger.ShowShareBackground();

		// N0 with the installed UI culture gives digit grouping and no decimals, so 1234567 shows
		// as 1,234,567 in an English culture.
		highScoreLabel.text = Backend.Services.EndlessService.EndlessModel.highScore.ToString("N0", CultureInfo.InstalledUICulture); 

		UIEvents.EnableCharacterRotator(false, true);
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);

		GameManager.Player.rig.SetBool("SharePose", false);
		LockerRoomManger.HideShareBackground();

		UIEvents.EnableCharacterRotator(true, false);
    }

    public override void OnClose()
    {
        base.OnClose();

		if (nativeSharer != null)
		{
			nativeSharer.DeleteFile();
		}
    }

	public void CamAtShareMenu()
	{
		// The NativeShare component is added once and reused. OnClose deletes its file only if it
		// was ever created.
		if (nativeSharer == null)
		{
			nativeSharer = gameObject.AddComponent<NativeShare>();
		}
		string androidAppLink = string.Empty;


		androidAppLink = Backend.Services.SettingsService.Settings.androidAppStoreLink;
		nativeSharer.ShareScreenshotWithText(Localization.GetLocalizedString("ID_SHARE_TEXT"), androidAppLink, Localization.GetLocalizedString("ID_SHARE_SUBJECT"),OnComplete);
	}

	private void OnComplete()
	{
		backButton.SetActive(true);
	}
}
