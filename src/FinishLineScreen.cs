/*
 * Race results screen. Show fades the background in after a 0.5 s delay and passes the race
 * results to SetPlayerData. SetPlayerData finds the MIMPlayer entry to get its position and finish
 * time, chooses the callout and description string ids for the game mode, shows the callout with a
 * 1.25 s hide delay and picks a medal sprite by position. Hide fades both canvas groups out and
 * calls the base Hide once the background fade finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FinishLineScreen : ScreenBase
{
	#region PUBLIC_AND_SERIALIZED_VARIABLES
	public CalloutHolder callout;
	public Color calloutColor;

	public CanvasGroup bg;
	public CanvasGroup additionalAssets;
	public LocalizedText timeHeader;
	public Text timeLabel;
	
	public GameObject medalHolder;
	
	public ImagePivotAligner medalImage;
	public Text positionLabel;
	public GameObject endlessLogo;

	#endregion //PUBLIC_AND_SERIALIZED_VARIABLES

	#region PRIVATE_AND_PROTECTED_VARIABLES

	Color timerStartColor;
	#endregion //PRIVATE_AND_PROTECTED_VARIABLES

	#region PUBLIC_VARIABLES
	public Color countDownTimerColor = Color.white;
	public Color endlessTimerColor = Color.white;
	#endregion

	#region PUBLIC_METHODS

	public override void Init()
	{
		base.Init();

		callout.Init();
		showing = false;
		timerStartColor = timeLabel.color;
	}

	public override void Show(bool instant = false)
	{ 
		base.Show(instant);

		bg.alpha = 0f;
		additionalAssets.alpha = 0f;

		bg.DOFade(1f, 0.6f).SetDelay(0.5f);
		
		SetPlayerData(Backend.Services.RaceService.RaceResults);
	}

	/// <summary>
	/// Passes the player's data to the UI elements for display
	/// </summary>
	void SetPlayerData(Backend.Service.RaceService.RaceResult[] raceResult)
	{
		// If no entry is an MIMPlayer, position stays 0, so the label reads "-" and the failed
		// medal is shown.
		int position = 0;
		long time = 0;
		bool failedResult = false;

		//Find what position the player got
		for (int i = 0; i < raceResult.Length; i++)
		{
			Backend.Service.RaceService.RaceResult player = raceResult[i];

			//Is this the player?
			if (player.contestant is MIMPlayer) 
			{
				position = i + 1; //+1 due to all data being zero based
				failedResult = player.failed;

				if (failedResult)
				{
					// A failed result is forced to position 0, which maps to the failed medal.
					position = 0;
				}

				time = player.finishTime;
				break;
			}
		}

		//Setup the screen depending on what gamemode we are in
		string calloutHeaderSID		= "ID_FINISH_LINE_TEXT";
		bool showTime				= true;
		bool showMedal				= true;
		// A time limit of zero or less selects the default description instead of the time
		// description.
		string timeLabelSID			= GameMode.Current.TimeLimit <= 0 ? "ID_FINISH_LINE_DEFAULT_DESCRIPTION" : "ID_FINISH_LINE_TIME_DESCRIPTION";

		positionLabel.gameObject.SetActive(true);
		endlessLogo.SetActive(false);

		if (GameManager.CurrentGameMode == GameManager.GameModes.Events)
		{
			if (failedResult)
			{
				EventsMode mode = GameMode.Current as EventsMode;
				
				// The string ids are built from the mode's FailId, for example "ID_FINISH_LINE_" +
				// FailId + "_HEADER".
				calloutHeaderSID		= "ID_FINISH_LINE_" + mode.FailId + "_HEADER";
				timeLabelSID			= "ID_FINISH_LINE_" + mode.FailId + "_DESCRIPTION";
			}
		}

		if (showTime)
		{
			bool hasTimeLimit = GameMode.Current.TimeLimit > 0;
			// The countdown color is used only when a time limit exists; otherwise the color
			// recorded in Init is restored.
			timeLabel.color = hasTimeLimit ? countDownTimerColor : timerStartColor;
			timeLabel.text = TrackingManager.GetFormatedTime(time, Localization.GetLocalizedString("ID_TIME_M_S_MS"));
		}

		if (GameManager.CurrentGameMode == GameManager.GameModes.Endless)
		{
			// Endless mode runs after the time setup and overwrites the header, the description
			// and the label text with the score.
			calloutHeaderSID	= "ID_FINISH_LINE_CRASH_HEADER";
			timeLabelSID		= "ID_RS_ENDLESS_SCORE";
			timeLabel.text		= TrackingManager.CurrentTrackingData.Score.ToString("N0", System.Globalization.CultureInfo.InstalledUICulture);
			timeLabel.color		= endlessTimerColor;
			showMedal			= true;

			//Remove position
			position			= -1;

			positionLabel.gameObject.SetActive(false);
			endlessLogo.SetActive(true);
		}

		callout.ShowMessage(calloutHeaderSID, calloutColor, true, 1.25f);
		medalHolder.SetActive(showMedal);

		timeHeader.key = timeLabelSID;

		// Position -1 from Endless mode and 0 both show "-"; -1 falls to the default case of
		// GetMedalForPosition.
		positionLabel.text = position <= 0 ? "-" : position.ToString();	
		medalImage.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, GetMedalForPosition(position));

		additionalAssets.DOFade(1f, 0.6f);

	}

	public override void Hide(bool instant = false)
	{ 
		float delay = 0.25f;

		additionalAssets.DOFade(0f, 0.6f).SetDelay(delay);
		// base.Hide waits for the background fade, so the screen is hidden 0.85 s after the call
		// (0.25 s delay plus 0.6 s).
		bg.DOFade(0f, 0.6f).SetDelay(delay).OnComplete(() => { base.Hide(instant); });

	}

	Color GetMedalLabelColorForPos(int pos)
	{
		// if fail return red
		if (pos == 0)
		{
			return ColorSettings.GetMedalColorForPosition(pos);
		}
		else
		{
			return Color.white;
		}
	}

	/// <summary>
	/// Positions 4 and above, and any negative position, fall through to the no-medal sprite.
	/// </summary>
	string GetMedalForPosition(int position)
	{
		switch (position)
		{
			case 0:
				return "medal_failed_large";
			case 1:
				return "medal_gold_large";
			case 2:
				return "medal_silver_large";
			case 3:
				return "medal_bronze_large";
			case 4:
			default:
				return "medal_none_large";
		}
	}
	#endregion //PUBLIC_METHODS
}
