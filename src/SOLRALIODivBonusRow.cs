/*
 * Fills one division row of the bonuses list: the badge, localization keys built from the division
 * number, a background shown only for the player's current tournament division, and the speed
 * level read from settings.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIODivBonusRow : MonoBehaviour
{
    public DivisionBadge divisionBadge;
    public UnityEngine.UI.LocalizedText divisionHeader;
    public UnityEngine.UI.LocalizedText divisionDescription;
    public SpeedHolder speedHolder;
    public GameObject playerBg;

    public void SetData(int division)
    {
        divisionBadge.SetDivision(division);
        divisionHeader.key = "ID_SOLRALIO_DIVISION_" + division;
        divisionDescription.key = "ID_SOLRALIO_DIVISION_" + division + "_DESCRIPTION";
        playerBg.SetActive(division == Backend.Services.TournamentService.progression.division);
        // The division is used directly as an index into leagueSpeedLevels, so it must be in range
        // for that collection.
        speedHolder.SetSpeedLevel(Backend.Services.SettingsService.Settings.leagueSpeedLevels[division]);
    }
}
