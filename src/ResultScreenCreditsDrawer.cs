/*
 * Shows the credits earned on the result screen. Career, Events and League show a position row and
 * a coin pickup row. Tutorial, Endless and Versus hide the position row and show only pickups.
 * Show staggers the rows and starts a one-second coroutine that calls ShowComplete, which passes
 * control to the next drawer through the base class. Skip stops that coroutine, snaps both rows to
 * their final values and completes without chaining.
 */
using System.Collections;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ResultScreenCreditsDrawer : ResultScreenDrawerBase
{
	public CreditsRow positionCreditsRow;
	public CreditsRow pickupCreditsRow;
	private Coroutine delayer;
	public void SetData(int positionCoinsRecieved)
	{
		// Modes not listed here leave both rows untouched, so they keep any earlier data.
		switch (GameManager.CurrentGameMode)
		{
			case GameManager.GameModes.Tutorial:
			case GameManager.GameModes.Endless:
			case GameManager.GameModes.Versus:
				positionCreditsRow.Hide();
				pickupCreditsRow.SetData(Localization.GetLocalizedString("ID_RS_2_COLLECTED"), TrackingManager.CurrentTrackingData.CoinPickups);
				break;
			case GameManager.GameModes.Career:
			case GameManager.GameModes.Events:
			case GameManager.GameModes.League:
				string pos = GameMode.Current.PlayerPosition.ToString();
				// A position of 0 is shown as "-" rather than as a place number.
				if(GameMode.Current.PlayerPosition == 0)
				{
					pos = "-";
				}
				positionCreditsRow.SetData(Localization.GetLocalizedString("ID_RS_2_POSITION", pos), positionCoinsRecieved);

				pickupCreditsRow.SetData(Localization.GetLocalizedString("ID_RS_2_COLLECTED"), TrackingManager.CurrentTrackingData.CoinPickups);
				break;
		}
	}

	public override void Show()
	{
		base.Show();
		
		if (skipped)
		{
			return;
		}

		if (!showComplete)
		{
			// Completion is timed by this coroutine rather than by the row tweens. After 1 s the
			// next drawer starts even if the pickup row, which starts at 1 s and counts for 0.8 s,
			// is still counting.
			delayer = StartCoroutine(DelayCompletion());
			switch (GameManager.CurrentGameMode)
			{
				case GameManager.GameModes.Career:
				case GameManager.GameModes.Events:
				case GameManager.GameModes.League:
					string pos = GameMode.Current.PlayerPosition.ToString();
					if(GameMode.Current.PlayerPosition == 0)
					{
						pos = "-";
					}
					// Position row at 0.2 s, pickups at 1 s, so the two counts play one after the
					// other.
					positionCreditsRow.Show(0.2f);
					pickupCreditsRow.Show(1f);
					break;
				default:
					positionCreditsRow.Hide();
					pickupCreditsRow.Show(0.2f);
					break;
			}
		}
	}

	private IEnumerator DelayCompletion(float delay = 1f)
	{
		yield return new WaitForSeconds(delay);
		ShowComplete();
	}

	public override void ShowComplete(bool skipping = false)
	{
		base.ShowComplete(skipping);
        delayer = null;
    }

	public override void Skip()
	{
		if(skipped)
		{
			return;
		}
		base.Skip();

		gameObject.SetActive(true);
		// Stopped here so the pending coroutine cannot call ShowComplete() later and start the
		// next drawer after a skip.
		if (delayer != null)
		{
			StopCoroutine(delayer);
			delayer = null;
		}
		positionCreditsRow.Skip();
		pickupCreditsRow.Skip();
		ShowComplete(true);
	}
}
