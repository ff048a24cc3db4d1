/*
 * Shows the header, glow colour and previous/next buttons for one league (tier) of an arena, and
 * moves the card carousel to a neighbouring league. SetData refreshes the view only when the arena
 * or tier changes and remembers both. The two navigation handlers use that remembered pair to look
 * up the adjacent tier and select its first level in cardHolder.
 */
using Backend.Model;
using Backend.Service;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class LeagueDisplay : MonoBehaviour
{
	public LocalizedText headerLabel;

	public UIButtonBase prevButton;

	public UIButtonBase nextButton;

	public CardHolder cardHolder;

	public Image bgGlow;

	/// <summary>
	/// Starts as None, so the first SetData whose level maps to any other tier always refreshes.
	/// </summary>
	private Backend.Service.CareerService.Tier currTierId = Backend.Service.CareerService.Tier.None;

	private int currArenaIndex;

	public void SetData (int arenaIndex, CareerModel.Level level)
	{
		Backend.Service.CareerService.Tier tier = Backend.Service.CareerService.GetTier (level.tierId);

		// Skips relabelling when the same arena and tier are shown again, for example while
		// scrolling between levels of one league.
		if (tier == currTierId && arenaIndex == currArenaIndex)
			return;
		currArenaIndex = arenaIndex;
		currTierId = tier;
		CareerModel.Arena arena = Backend.Services.CareerService.GetArenaByIndex (currArenaIndex);
		CareerModel.Tier tTier = Backend.Services.CareerService.GetTierByIndex (currArenaIndex, Backend.Service.CareerService.GetTierIndex (currTierId));
		// The header is the localized arena name, a space, then the localized league header for
		// the level's tier id.
		headerLabel.text = Localization.GetLocalizedString ("ID_" + arena.id + "_NAME") + " " + Localization.GetLocalizedString ("ID_LEAGUE_" + level.tierId.ToUpper () + "_HEADER");

		string cs = currTierId.ToString ().ToLower ();
		bgGlow.color = ColorSettings.GetColorForKey ("league_" + cs + "_color");

		UpdateButtons(currTierId);
	}

	void UpdateButtons(Backend.Service.CareerService.Tier tier)
	{
		// Regular is treated as the lowest league and Master as the highest; any other tier can
		// move both ways.
		if (tier == Backend.Service.CareerService.Tier.Regular) {
			prevButton.disabled = true;
			nextButton.disabled = false;
		} else if (tier == Backend.Service.CareerService.Tier.Master) {
			prevButton.disabled = false;
			nextButton.disabled = true;
		} else {
			prevButton.disabled = false;
			nextButton.disabled = false;
		}
	}

	public void OnPreviousLeuage ()
	{
		// This is one below the current tier index; when GetTierByIndex returns null for it, the
		// click does nothing.
		var currTierIndex = Backend.Service.CareerService.GetTierIndex (currTierId) - 1;
		CareerModel.Tier CTier = Backend.Services.CareerService.GetTierByIndex (currArenaIndex, currTierIndex);
		if (CTier != null)
			cardHolder.SetSelectedIndex (CTier.firstLevelIdx);
	}

	public void OnNextLeuage ()
	{
		var currTierIndex = Backend.Service.CareerService.GetTierIndex (currTierId) + 1;
		CareerModel.Tier CTier = Backend.Services.CareerService.GetTierByIndex (currArenaIndex, currTierIndex);
		if (CTier != null)
			cardHolder.SetSelectedIndex (CTier.firstLevelIdx);
	}
}
