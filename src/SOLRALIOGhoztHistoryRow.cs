/*
 * Fills one race-history row from a TournamentRaceHistoryItem: the opponent's level, name,
 * trophies and flag, a trophy icon chosen by whether the race was active, and won or lost labels
 * with the trophy change. It keeps the opponent id so OnShowProfile can raise the show-profile
 * event for that player.
 */
using System;
using Backend.Model;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIOGhoztHistoryRow : MonoBehaviour
{
    public Text levelLabel;
    public Text nameLabel;
    public Text trophiesLabel;
    public LocalizedText pointsLabel;
    public LocalizedText wonOrLostLabel;
    public Image flag;
    public Image TrophyIcon;

    [Header("Icons")]
    public Sprite trophyIcon;
    public Sprite ghoztTrophy;

    string playerId;

    public void SetData(TournamentProgressionModel.TournamentRaceHistoryItem historyItem)
    {        
        playerId = historyItem.opponentId;

        levelLabel.text = historyItem.level.ToString();
        nameLabel.text = historyItem.displayName;
        trophiesLabel.text = historyItem.trophies.ToString();
        flag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, historyItem.countryCode);
        // Active races use trophyIcon and all others use ghoztTrophy. SetNativeSize resizes the
        // image to whichever sprite is chosen.
        TrophyIcon.sprite = historyItem.activeRace ? trophyIcon : ghoztTrophy;
        TrophyIcon.SetNativeSize();
        if(historyItem.won)
        {
            wonOrLostLabel.key = "ID_SOLRALIO_WON";
            pointsLabel.silentKey = "ID_SOLRALIO_WON_NUMBER"; 
            
        }
        else
        {
            wonOrLostLabel.key = "ID_SOLRALIO_LOST";
            pointsLabel.silentKey = "ID_SOLRALIO_LOST_NUMBER";            
        }
        // The outcome's key carries the direction, so the number is shown unsigned: trophiesWon of
        // -12 shows 12 under the lost key.
        pointsLabel.SetParam(Mathf.Abs(historyItem.trophiesWon));
    }

    public void OnShowProfile()
    {
        UIEvents.InvokeShowProfileEvent(playerId);
    }
}
