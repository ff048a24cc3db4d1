/*
 * Keeps a league widget in step with the tournament: it shows the season or cooldown timer, the
 * player's rank and division badge, or a locked state below the unlock level. UpdateTimer is the
 * hub; it runs on enable, when either league timer is updated or completes, and on each tournament
 * message. In season it requests the rank, whose callback fills the position label. Event handlers
 * are attached in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Backend;
using Backend.Model;
using Backend.Service;
using GameSparks.Api.Messages;

public class LeaguePod : MonoBehaviour
{
	public DivisionBadge divisionbadge;
	public UnityEngine.UI.LocalizedTimer timer;
	public UnityEngine.UI.LocalizedText positionLabel;

	public GameObject LockedHolder;
	public Text unlockLevelLabel;
	public GameObject infoBox;
	public GameObject mouseCatcher;
	public GameObject outerRing;

	private bool inSeason = false;

	void Awake()
	{
		// Hidden until one of the states below gives it a text.
		positionLabel.gameObject.SetActive(false);
	}

	private void UpdateTimer()
	{
		string timerID = string.Empty;

		// Season needs the leagueSeason timer to exist and be active and the tournament state to
		// be InSeason; cooldown makes the same three checks for leagueCooldown.
		if (Backend.Services.TimerService.GetTimer("leagueSeason", false) != null && Backend.Services.TimerService.GetTimer("leagueSeason", false).active && Backend.Services.TournamentService.tournamentState == TournamentService.TournamentState.InSeason)
		{
			inSeason = true;
			timerID = "leagueSeason";

			if (positionLabel.key == "ID_SOLRALIO_QUALIFY")
			{
				this.timer.gameObject.SetActive(false);
			}

			// The rank comes back through UpdateRank.
			Backend.Services.TournamentService.GetRank(UpdateRank);
		}
		else if (Backend.Services.TimerService.GetTimer("leagueCooldown", false) != null && Backend.Services.TimerService.GetTimer("leagueCooldown", false).active && 
			Backend.Services.TournamentService.tournamentState == TournamentService.TournamentState.InCoolDown)
		{
			inSeason = false;

			timerID = "leagueCooldown";
			positionLabel.key = "ID_SOLRALIO_COOLDOWN";
			positionLabel.gameObject.SetActive(true);
			divisionbadge.SetDivision(-1, -1);
		}

		if (timer.timerModel != null)
		{
			// Detached from the current model before the timer ID changes, so repeated calls do
			// not stack handlers on it.
			timer.timerModel.timerCompleteEvent -= OnTimerCompleteEvent;
		}

		if (!string.IsNullOrEmpty(timerID))
		{
			timer.timerID = timerID;
			timer.gameObject.SetActive(true);

			timer.timerModel.timerCompleteEvent += OnTimerCompleteEvent;
		}
		else
		{
			// Neither timer qualifies, so the pod falls back to the cooldown label with no timer
			// and a badge reset to -1.
			inSeason = false;

			timer.gameObject.SetActive(false);
			positionLabel.key = "ID_SOLRALIO_COOLDOWN";
			positionLabel.gameObject.SetActive(true);
			divisionbadge.SetDivision(-1, -1);
		}
	}

	private void OnTimerCompleteEvent()
	{
		UpdateTimer();
	}

	private void OnTournamentMessage(ScriptMessage msg)
	{
		string reason = msg.Data.GetString("reason");

		if (reason != null)
		{
			switch (reason)
			{
				case "season_end":
					inSeason = false;
					break;

				case "season_start":
					inSeason = true;
					break;
			}
		}

		UpdateTimer();
	}

	private void OnTimerUpdated(string timerId, TimerModel model)
	{
		if (timerId == "leagueSeason" || timerId == "leagueCooldown")
		{
			UpdateTimer();
		}
	}

	private void UpdateRank(bool success, int rank)
	{
		if (success && rank >= 0)
		{
			positionLabel.silentKey = "ID_POSITION";
			// Shows CurrentRanking plus one, so a ranking of 0 displays 1.
			positionLabel.SetParam(Backend.Services.TournamentService.CurrentRanking + 1, true);
			positionLabel.gameObject.SetActive(true);

			divisionbadge.SetDivision(Backend.Services.TournamentService.CurrentDivisionIdx, -1);
		}
		else
		{
			// Without a rank, an in-season player is told to qualify; outside the season the label
			// is left as it is.
			if (inSeason)
			{
				positionLabel.key = "ID_SOLRALIO_QUALIFY";
				positionLabel.gameObject.SetActive(true);

				divisionbadge.SetDivision(Backend.Services.TournamentService.CurrentDivisionIdx, -1);
			}
		}
	}

	void OnEnable()
	{
		Backend.Services.MessageService.tournamentMessage += OnTournamentMessage;
		Backend.Services.TimerService.timerUpdatedEvent += OnTimerUpdated;

		UpdateTimer();

		if (inSeason)
		{
			divisionbadge.SetDivision(Backend.Services.TournamentService.CurrentDivisionIdx, -1);
		}

		// Unlocked at or above the unlock level, or for legacy players at any level.
		if (Backend.Services.UserService.User.stats.level >= Backend.Services.UserService.User.tutorialModel.leagueUnlockLevel || Backend.Services.UserService.User.tutorialModel.isLegacyPlayer)
		{
			LockedHolder.SetActive(false);

			infoBox.SetActive(true);
			mouseCatcher.SetActive(true);
			outerRing.SetActive(true);
		}
		else
		{
			LockedHolder.SetActive(true);

			infoBox.SetActive(false);
			mouseCatcher.SetActive(false);
			outerRing.SetActive(false);

			unlockLevelLabel.text = Backend.Services.UserService.User.tutorialModel.leagueUnlockLevel.ToString();
		}
	}

	void OnDisable()
	{
		if (timer.timerModel != null)
		{
			timer.timerModel.timerCompleteEvent -= OnTimerCompleteEvent;
		}

		Backend.Services.MessageService.tournamentMessage -= OnTournamentMessage;
		Backend.Services.TimerService.timerUpdatedEvent -= OnTimerUpdated;
	}
}
