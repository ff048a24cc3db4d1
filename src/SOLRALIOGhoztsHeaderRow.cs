/*
 * Header for the ghost section, showing a timer and either a free-requalification button with the
 * remaining count or a priced button. OnRequalify invokes the stored callback directly while free
 * qualifications remain. Otherwise it disables the cost button and buys a qualification through
 * TournamentService, first sending the player to the store when the hard-currency balance is below
 * the cost. BuyQualificationResult runs the callback only on success.
 */
using System;
using Backend.Model;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIOGhoztsHeaderRow : MonoBehaviour
{
    public TimerBox timerBox;
    public TextButton qualificationsLeftButton;
    public TextButton qualifyCostButton;

    Action requlifyCallback;
    int qualifyCost;
    int qualificationsLeft;

    public void SetData(long ghoztTime, int qualificationsLeft, int qualifyCost, Action requlifyCallback)
    {
        this.requlifyCallback = requlifyCallback;
        this.qualifyCost = qualifyCost;
        this.qualificationsLeft = qualificationsLeft;

        // The long is cast to int, so a value above int.MaxValue wraps.
        timerBox.SetTime((int)ghoztTime);

        // A count of zero or less shows the cost button and re-enables it for a new purchase.
        if (qualificationsLeft > 0)
        {
            qualificationsLeftButton.m_label.SetParam(qualificationsLeft);
            qualificationsLeftButton.gameObject.SetActive(true);
            qualifyCostButton.gameObject.SetActive(false);
        }
        else
        {
            qualifyCostButton.SetText(qualifyCost.ToString());
            qualificationsLeftButton.gameObject.SetActive(false);
            qualifyCostButton.gameObject.SetActive(true);
            qualifyCostButton.disabled = false;
        }
    }

    public void OnRequalify()
    {
        if (qualificationsLeft > 0)
        {
            if (requlifyCallback != null)
            {
                requlifyCallback.Invoke();
                // Logged only on the free path and only when a callback is present.
                AnalyticsManager.ItemSpent(UnityEngine.Analytics.Experimental.AcquisitionType.Soft, "Qualify_League", 0, "Qualify_Free");
            }
        }
        else
        {
            // The cost button is disabled as soon as it is pressed, and only SetData re-enables
            // it.
            qualifyCostButton.disabled = true;
            if (Backend.Services.UserService.User.GetBalance(Backend.Currency.Hard) < qualifyCost)
            {
                // After the store closes, the purchase is attempted only if hard currency was
                // reported as bought; the balance is not checked again.
                UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.HardCurrency, (Backend.Service.StoreService.BoughtItem buyItem) =>
                {
                    if (buyItem == Backend.Service.StoreService.BoughtItem.HardCurrency)
                        Backend.Services.TournamentService.BuyQualification(qualifyCost, BuyQualificationResult);
                });
            }
            else
            {
                Backend.Services.TournamentService.BuyQualification(qualifyCost, BuyQualificationResult);
            }           
        }
    }

    void BuyQualificationResult (bool success) {

        if(!success)
        {
            qualifyCostButton.disabled = true;
            return;
        }

        if (requlifyCallback != null)
            requlifyCallback.Invoke();
    }
}
