/*
 * Shows one player entry on a tournament board. SetData fills the labels, flag and backgrounds
 * from a board player and keeps that player's id and ghost id. OnRace later hands both ids to
 * clickCallback, and OnShowProfile sends the player id to the profile event. Only rows that are
 * not the user's own show the race button.
 */
using Backend;
using Backend.Model;
using Backend.Service;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIORow : MonoBehaviour
{
    public GameObject standardBg;
    public GameObject userBg;
    public GameObject buttonTicketIcon;
    public Text indexLabel;
    public Text levelLabel;
    public Text nameLabel;
    public Text trophiesLabel;
    public Image flag;
    public TextButton button;
    [HideInInspector]
    public Action<string, string> clickCallback;
    private string playerId;
    private string ghostId;

    public void SetData(TournamentProgressionModel.TournamentBoardPlayer player)
    {
        this.playerId = player.playerId;
        this.ghostId = player.ghostId;
        // The board index is zero-based, so the first player is shown as 1.
        this.indexLabel.text = (player.index + 1).ToString();
        this.standardBg.SetActive(!player.isUser);
        this.userBg.SetActive(player.isUser);
        this.nameLabel.text = player.displayName;
        this.flag.sprite = IconData.GetSprite(IconData.UiIconCollections.Flags, player.countryCode);
        this.levelLabel.text = player.level.ToString();
        this.trophiesLabel.text = player.trophies.ToString();
        // On another player's row, a player who is no longer playable gets a disabled button
        // labelled as defeated, with no ticket icon. A playable one gets the race label and the
        // ticket icon.
        if (!player.isUser)
        {
            this.button.gameObject.SetActive(true);
            bool disabled = !player.playable;
            this.button.disabled = disabled;
            if (disabled)
            {
                this.button.SetText("ID_SOLRALIO_DEFEATED");
                this.buttonTicketIcon.SetActive(false);
            }
            else
            {
                this.button.SetText("ID_SOLRALIO_RACE");
                this.buttonTicketIcon.SetActive(true);
            }
        }
        else
        {
            this.button.gameObject.SetActive(false);
        }
    }

    public void OnRace()
    {
        // clickCallback is assigned from outside; if none is set, a race click does nothing.
        if (this.clickCallback != null)
        {
            this.clickCallback(this.playerId, this.ghostId);
        }
    }

    public void OnShowProfile()
    {
        UIEvents.InvokeShowProfileEvent(this.playerId);
    }
}
