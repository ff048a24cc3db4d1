/*
 * Shows the player's hard and soft currency balances in two labels and animates additions to them.
 * UpdateData loads both balances from the user model straight into the backing fields.
 * AddHardCurrency and AddSoftCurrency instead tween the hardCurrency and softCurrency properties,
 * whose setters redraw the label and play a sound on each change. The tweened totals stay in this
 * overlay, and the next UpdateData call replaces them with the stored balances.
 */
using Backend.Model;
using DG.Tweening;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CurrencyOverlay : MonoBehaviour
{
    [SerializeField]
    public Text hcLabel;

    [SerializeField]
    public Text scLabel;

    [SerializeField]
    public UIButtonBase addCurrencyButton;

    [SerializeField]
    public AudioClip addHardCurrencySound;

    [SerializeField]
    public AudioClip addSoftCurrencySound;

    /// <summary>
    /// Fetched from the user service on the first UpdateData call and reused after that.
    /// </summary>
    private UserModel m_user = null;
    private long hcAmount = 0;
    private long scAmount = 0;

    private Tween hcTallyTween;
    private Tween scTallyTween;

    public void Init()
    {
        hcLabel.text = "-";
        scLabel.text = "-";
        addCurrencyButton.disabled = Defines.playTest; //Disable in play test
    }

    public void UpdateData()
    {
        if (m_user == null)
        {
            m_user = Backend.Services.UserService.GetUser();
        }

        // Written to the fields rather than the properties, so a refresh redraws the labels
        // without playing the add sounds.
        hcAmount = m_user.GetBalance(Backend.Currency.Hard);
        scAmount = m_user.GetBalance(Backend.Currency.Soft);

        if (Defines.VerboseLogging)
        {
            Debug.Log("Update Currency overlay :: hc : " + hcAmount + " :: sc : " + scAmount);
        }

        UpdateHCLabel();
        UpdateSCLabel();
    }

    private void UpdateHCLabel()
    {
        // N0 adds group separators and no decimals in the installed UI culture, so 1234567 shows
        // as "1,234,567" under an English culture.
        hcLabel.text = hcAmount.ToString("N0", CultureInfo.InstalledUICulture);
    }

    private void UpdateSCLabel()
    {
        scLabel.text = scAmount.ToString("N0", CultureInfo.InstalledUICulture); ;
    }

    public void AddHardCurrency(int amount, float delay = 0.0f, Action callback = null)
    {
        // Completing the running tally jumps the counter to its target and fires its callback, and
        // the new target is computed from there.
        if (hcTallyTween != null)
        {
            hcTallyTween.Kill(true);
        }

        // The target is fixed when the call is made: a counter at 100 with amount 50 counts to 150
        // over one second after the delay, and each step goes through the hardCurrency setter.
        hcTallyTween = DOTween.To(() => { return hardCurrency; }, x => { hardCurrency = x; }, (hardCurrency + amount), 1.0f).SetDelay(delay).OnComplete(() =>
        {
            if(callback != null)
            {
                callback();
            }
        });
    }

    public void AddSoftCurrency(int amount, float delay = 0.0f, Action callback = null)
    {
        if (scTallyTween != null)
        {
            // The running soft tally is completed the same way as the hard one before the new
            // target is taken.
            scTallyTween.Kill(true);
        }

        scTallyTween = DOTween.To(() => { return softCurrency; }, x => { softCurrency = x; }, (softCurrency + amount), 1.0f).SetDelay(delay).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    public long softCurrency
    {
        get
        {
            return scAmount;
        }

        set
        {
            long changeAmount = scAmount;
            scAmount = value;

            // The label is redrawn and the sound played only when the value really changes, so a
            // tween step that lands on the same whole number stays silent.
            if (scAmount != changeAmount)
            {
                UpdateSCLabel();
                AudioManager.PlayUIClip(addSoftCurrencySound, 1.0f);
            }
        }
    }

    public long hardCurrency
    {
        get
        {
            return hcAmount;
        }

        set
        {
            long changeAmount = hcAmount;
            hcAmount = value;

            if (hcAmount != changeAmount)
            {
                UpdateHCLabel();
                AudioManager.PlayUIClip(addHardCurrencySound, 1.0f);
            }
        }
    }

    public void OnBuyCurrency()
    {
        // While the shop is in maintenance, the player gets the maintenance warning popup instead
        // of the store.
        if(Backend.Services.SettingsService.IsGameFunctionInMaintenance("shop"))
        {
            MaintenanceModel model = Backend.Services.SettingsService.GetMaintenanceModelOfType("shop");
            PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning, -1f);
        }
        else
        {
            UIEvents.InvokeGoToStoreEvent(Backend.Service.StoreService.BoughtItem.HardCurrency);
        }
    }
}
