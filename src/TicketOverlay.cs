/*
 * Shows the player's ticket count against its limit, plus a refill countdown or a "full"
 * indicator, in either regular or league mode. UpdateData reads the count, limit and timer ID for
 * the current mode and rebinds the tick handler. Changing ticketMode swaps the icon and calls
 * UpdateData, and so does any ticket message. AddTicket and AddLeagueTicket animate the shared
 * energy value, and each works only in its matching mode.
 */
using Backend.Model;
using DG.Tweening;
using GameSparks.Api.Messages;
using UnityEngine;
using UnityEngine.UI;
using System;
using Backend.Model.Message;
using Backend.Service;
using UnityEngine.Events;

public class TicketOverlay : MonoBehaviour
{
    public enum TicketMode
    {
        Regular,
        League
    };

    [SerializeField]
    public UIButtonBase addTicketsButton;

    [SerializeField]
    public AudioClip addTicketSound;

    [SerializeField]
    public LocalizedText ticketAmountLabel;

    [SerializeField]
    public Image ticketIcon;

    [SerializeField]
    public LocalizedTimer ticketTimer;

    [SerializeField]
    public GameObject ticketTimerHolder;

    [SerializeField]
    public GameObject ticketsFullHolder;

    TicketMode m_ticketMode = TicketMode.Regular;

    private UserModel m_user = null;
    private UserStatsModel m_stats = null;
    private long energyAmount = 0;
    private long energyLimit = 0;

    private Tween ticketTween;

    /// <summary>
    /// Format arguments shared with the localized label: index 0 is the count and index 1 the
    /// limit.
    /// </summary>
    private string[] parameters = { "-", "-" };

    public void Init()
    {
        addTicketsButton.disabled = Defines.playTest; //Disable in play test
        parameters[0] = "-";

        ticketAmountLabel.parameters = parameters;
        // Subscribed in Init and removed in OnDestroy, so Init should run once per
        // object.
        Backend.Services.MessageService.newTicketEvent += HandleEnergyMessage;
    }

    public void UpdateData()
    {
        if(ticketTimer.timerModel != null)
        {
            // The handler is removed before timerID changes, because the new ID may select another
            // timer model. It is added back below, so repeated calls keep one handler.
            ticketTimer.timerModel.TimerTickEvent -= OnTimerTick;
        }

        if (ticketMode == TicketMode.Regular)
        {
            // Written to the backing fields, so a refresh redraws the label without the add sound.
            energyAmount = Backend.Services.UserService.User.GetEnergy();
            energyLimit = Backend.Services.UserService.User.GetStats().energyLimit;
            ticketTimer.timerID = "energyTimer";
        }
        else if (ticketMode == TicketMode.League)
        {
            energyAmount = Backend.Services.UserService.User.GetLeagueTickets();
            energyLimit = Backend.Services.UserService.User.GetStats().leagueTicketLimit;
            ticketTimer.timerID = "leagueTicketTimer";
        }

        if (Defines.VerboseLogging)
        {
            Debug.Log("Update ticket overlay, tickets: " + energyAmount);
        }
        UpdateLabel();
        ticketTimer.timerModel.TimerTickEvent += OnTimerTick;
        // Called once directly so the holders match the current state without waiting for the next
        // tick.
        OnTimerTick();
    }

    private void OnTimerTick()
    {
        // With under one second left, the "full" indicator shows only if the user's tickets reach
        // the limit, and it stays hidden when no user is loaded.
        if (ticketTimer.secondsLeft < 1)
        {
            ticketTimerHolder.SetActive(false);
            UserModel user = Backend.Services.UserService.GetUser();
            bool enabled = false;
            if (user != null)
            {
                int currentTickets = (int)user.GetEnergy();
                int maxTickets = user.GetStats().energyLimit;
                // League counts are chosen by UIManager.isPurpleTickets, not by this overlay's
                // ticketMode.
                if (UIManager.isPurpleTickets)
                {
                    currentTickets = (int)user.GetLeagueTickets();
                    maxTickets = user.GetStats().leagueTicketLimit;
                }
                enabled = currentTickets >= maxTickets;
            }

            ticketsFullHolder.SetActive(enabled);
        }
        else
        {
            ticketTimerHolder.SetActive(true);
            ticketsFullHolder.SetActive(false);
        }
    }

    private void UpdateLabel()
    {
        // Only a count strictly above the limit uses the over-max text: 7 with limit 5 uses it,
        // while 5 with limit 5 keeps the regular key.
        if (energyAmount > energyLimit)
        {
            ticketAmountLabel.key = ("ID_TICKET_AMOUNT_OVER_MAX_V2");
        }
        else
        {
            ticketAmountLabel.key = ("ID_TICKET_AMOUNT_V2");
        }

        parameters[0] = energyAmount.ToString();
        parameters[1] = energyLimit.ToString();

        ticketAmountLabel.parameters = parameters;
    }

    public void HandleEnergyMessage(TicketMessage message)
    {
        Debug.Log("GOT A NEW TICKET MESSAGE!");
        // Any ticket message triggers a full reload for the current mode; its content is not read.
        this.UpdateData();
    }

    private void OnDestroy()
    {
        Backend.Services.MessageService.newTicketEvent -= HandleEnergyMessage;
        if (ticketTimer != null && ticketTimer.timerModel != null)
        {
            ticketTimer.timerModel.TimerTickEvent -= OnTimerTick;
        }
    }

    public void AddTicket(int amount, float delay = 0.0f, Action callback = null)
    {
        // In the wrong mode the call only logs and returns, so the callback never runs.
        if (ticketMode != TicketMode.Regular)
        {
            Debug.Log("Trying to add Live tickets but the Ticket mode is : " + ticketMode);
            return;
        }
        if (ticketTween != null)
        {
            // Both add methods share this tween, so Kill(true) first jumps whichever tally is
            // running to its target and fires its callback.
            ticketTween.Kill(true);
        }
        // The target is fixed at call time: 3 tickets plus 2 counts to 5 over one second after the
        // delay.
        ticketTween = DOTween.To(() => { return energy; }, x => { energy = x; }, (energy + amount), 1.0f).SetDelay(delay).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public void AddLeagueTicket(int amount, float delay = 0.0f, Action callback = null)
    {
        if (ticketMode != TicketMode.League)
        {
            Debug.Log("Trying to add League tickets but the Ticket mode is : " + ticketMode);
            return;
        }
        if (ticketTween != null)
        {
            ticketTween.Kill(true);
        }
        ticketTween = DOTween.To(() => { return energy; }, x => { energy = x; }, (energy + amount), 1.0f).SetDelay(delay).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public long energy
    {
        get
        {
            return energyAmount;
        }

        set
        {
            long changeAmount = energyAmount;
            energyAmount = value;

            // Only a real change redraws the label and plays the sound, so tween steps that land
            // on the same whole number stay silent.
            if (energyAmount != changeAmount)
            {
                UpdateLabel();
                AudioManager.PlayUIClip(addTicketSound, 1.0f);
            }
        }
    }

    public TicketMode ticketMode
    {
        get
        {
            return m_ticketMode;
        }
        set
        {
            m_ticketMode = value;
            //Update Icon Sprite
            string spriteName = "TICKET_SMALL";
            // Any mode not listed below keeps the regular icon.
            switch (m_ticketMode)
            {
                case TicketMode.Regular:
                    spriteName = "TICKET_SMALL";
                    break;
                case TicketMode.League:
                    spriteName = "LeagueTicket_SMALL";
                    break;
                default:
                    break;
            }

            ticketIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, spriteName);
            //Update Data
            this.UpdateData();
        }
    }

    public void OnBuyTickets()
    {
        if (Backend.Services.SettingsService.IsGameFunctionInMaintenance("shop"))
        {
            MaintenanceModel model = Backend.Services.SettingsService.GetMaintenanceModelOfType("shop");
            PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning, -1f);
        }
        else
        {
            // Opens the live-ticket store item in either mode.
            UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.LiveTickets);
        }
    }
}
