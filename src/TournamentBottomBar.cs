/*
 * Sets up the tournament screen's center button for each tournament state and handles clicks on
 * it. SetState picks the one-row button, the two-row button and the trophy rewards button, and
 * records in qualificationCosts whether qualifying must be paid for. On a paid click,
 * OnMainButtonClicked buys a qualification, sending the player to the store first if their hard
 * balance is too low. On a free click it logs analytics and forwards to
 * TournamentScreen.OnMainButtonClicked, and a successful purchase forwards the same way.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.Events;
using UnityEngine.UI;

public class TournamentBottomBar : MonoBehaviour
{
	public TournamentScreen tournamentScreen;

	public TextButton centerButtonOneRow;

	public TextButton centerButtonTwoRow;

	public GameObject trophyRewardsButton;

	public GameObject twoRowButtonIcon;

	public LocalizedText twoRowButtonHeader;

	/// <summary>
	/// Set only when no free qualifications remain; it decides whether a click must pay before
	/// continuing.
	/// </summary>
	private bool qualificationCosts;

	/// <summary>
	/// Any value other than -1 replaces the service's qualificationsLeft, so each button layout can
	/// be previewed from the inspector.
	/// </summary>
	[Header("Debug")]
	[Range(-1f, 3f)]
	public int testQulaificationsLeft = -1;

	public void SetState(TournamentScreen.TournamentState state, TournamentScreen.TournamentSubScreens subScreen)
	{
		bool showTrophyButton = false;
		bool showOneRowButton = false;
		bool showTwoRowButton = false;
		// Reset on every call, so a paid state does not outlive a switch to another state.
		this.qualificationCosts = false;
		this.centerButtonTwoRow.disabled = false;
		int qualificationsLeft = (this.testQulaificationsLeft == -1) ? Services.TournamentService.progression.qualificationsLeft : this.testQulaificationsLeft;
		switch (state)
		{
		case TournamentScreen.TournamentState.NeverStarted:
		{
			// Three or more free qualifications show a plain qualify button. One or two show the
			// count left, such as 2. Zero shows the requalify cost with a currency icon.
			if (qualificationsLeft >= 3)
			{
				this.centerButtonOneRow.SetText("ID_SOLRALIO_QUALIFY");
				showOneRowButton = true;
			}
			else if (qualificationsLeft > 0)
			{
				showTwoRowButton = true;
				this.twoRowButtonHeader.key = "ID_SOLRALIO_QUALIFY";
				this.centerButtonTwoRow.m_label.ClearParams();
				this.centerButtonTwoRow.m_label.SetParam(qualificationsLeft, true);
				this.centerButtonTwoRow.m_label.key = "ID_SOLRALIO_FREE_QUALIFICATIONS_LEFT";
				this.twoRowButtonIcon.SetActive(false);
			}
			else
			{
				showTwoRowButton = true;
				this.twoRowButtonHeader.key = "ID_SOLRALIO_QUALIFY";
				this.centerButtonTwoRow.m_label.ClearParams();
				this.centerButtonTwoRow.m_label.text = Services.TournamentService.divisions.requalifyCost.ToString();
				this.twoRowButtonIcon.SetActive(true);
				this.qualificationCosts = true;
			}
			break;
		}
		// Uses the same thresholds as NeverStarted, but always with the two-row button. With three
		// or more left, the header points to the next season.
		case TournamentScreen.TournamentState.QualifyForNextSeason:
			showTwoRowButton = true;
			if (qualificationsLeft >= 3)
			{
				this.twoRowButtonHeader.key = "ID_SOLRALIO_NEXT_SEASON_BTN";
				this.centerButtonTwoRow.m_label.ClearParams();
				this.centerButtonTwoRow.m_label.key = "ID_SOLRALIO_QUALIFY";
				this.twoRowButtonIcon.SetActive(false);
			}
			else if (qualificationsLeft > 0)
			{
				this.twoRowButtonHeader.key = "ID_SOLRALIO_QUALIFY";
				this.centerButtonTwoRow.m_label.ClearParams();
				this.centerButtonTwoRow.m_label.SetParam(qualificationsLeft, true);
				this.centerButtonTwoRow.m_label.key = "ID_SOLRALIO_FREE_QUALIFICATIONS_LEFT";
				this.twoRowButtonIcon.SetActive(false);
			}
			else
			{
				this.twoRowButtonHeader.key = "ID_SOLRALIO_QUALIFY";
				this.centerButtonTwoRow.m_label.ClearParams();
				this.centerButtonTwoRow.m_label.text = Services.TournamentService.divisions.requalifyCost.ToString();
				this.twoRowButtonIcon.SetActive(true);
				this.qualificationCosts = true;
			}
			break;
		// No center button is shown while waiting for qualification.
		case TournamentScreen.TournamentState.WaitingForQualification:
			showOneRowButton = false;
			showTwoRowButton = false;
			break;
		case TournamentScreen.TournamentState.InSeason:
			showOneRowButton = true;
			showTrophyButton = true;
			this.centerButtonOneRow.SetText("ID_SOLRALIO_MY_GHOZT_HEADER");
			break;
		}
		this.centerButtonOneRow.gameObject.SetActive(showOneRowButton);
		this.centerButtonTwoRow.gameObject.SetActive(showTwoRowButton);
		this.trophyRewardsButton.SetActive(showTrophyButton);
	}

	public void OnMainButtonClicked()
	{
		if (this.qualificationCosts)
		{
			// Disabled to block repeat clicks while the purchase runs; BuyQualificationResult
			// re-enables it only when the purchase fails.
			this.centerButtonTwoRow.disabled = true;
			int qualifyCost = Services.TournamentService.divisions.requalifyCost;
			// When the balance is too low, the purchase is only started if the store reports a
			// hard currency purchase.
			if (Services.UserService.User.GetBalance(Currency.Hard) < qualifyCost)
			{
				UIEvents.InvokeGoToStoreEvent(StoreService.BoughtItem.HardCurrency, delegate(StoreService.BoughtItem boughtItem)
				{
					if (boughtItem == StoreService.BoughtItem.HardCurrency)
					{
						Services.TournamentService.BuyQualification(qualifyCost, new Action<bool>(this.BuyQualificationResult));
					}
				}, false);
			}
			else
			{
				Services.TournamentService.BuyQualification(qualifyCost, new Action<bool>(this.BuyQualificationResult));
			}
		}
		else
		{
			// Analytics fire only outside InSeason, and QualifyToNewDivision fires only when
			// exactly three free qualifications remain. The service value is read here, not the
			// debug override.
			if (this.tournamentScreen.state != TournamentScreen.TournamentState.InSeason)
			{
				Debug.Log("qualificationsLeft : " + Services.TournamentService.progression.qualificationsLeft);
				if (Services.TournamentService.progression.qualificationsLeft == 3)
				{
					AnalyticsManager.TrackEvent("QualifyToNewDivision", new Dictionary<string, object>
					{
						{
							"newDivision",
							Services.TournamentService.progression.division
						}
					});
				}
				AnalyticsManager.ItemSpent(AcquisitionType.Soft, "Qualify_League", 0f, "Qualify_Free", null, null, null, null);
			}
			this.tournamentScreen.OnMainButtonClicked();
		}
	}

	private void BuyQualificationResult(bool success)
	{
		if (!success)
		{
			this.centerButtonTwoRow.disabled = false;
		}
		else
		{
			// A successful purchase continues the same way as a free click, but without the
			// analytics calls.
			this.tournamentScreen.OnMainButtonClicked();
		}
	}
}
