/*
 * Drives one power-up slot in the store: its icon, glow, amount, cost and the buy and activate
 * buttons. Show reads the amount, cost, currency and activation state for powerUpType from the
 * user's PowerUpModel and lays out the slot as active or inactive, then refreshes the buttons and
 * the count. Buying calls PurchasePowerUp with PurchaseCallback, which activates types other than
 * the shield once the purchase lands. Activation triggers the matching effect, consumes one unit
 * and animates the slot into its equipped look. After a buy, UpdateButtonStatesCallback lets the
 * owning holder refresh the sibling items.
 */
using UnityEngine;
using UnityEngine.UI;
using Backend;
using Backend.Model;
using DG.Tweening;
using System;

public class LSPowerUpStoreItem : MonoBehaviour
{
    [SerializeField] public PowerUpModel.Powerups powerUpType;
    
    public Image icon;
    public LocalizedText header;
    public Text amountLabel;
    public Image glow;
    public CanvasGroup iconBgCG;
    public TextButton buyButton;
    public TextButton activateButton;
    public Image buttonIcon; 
    public GameObject equipedBg;
    public GameObject touchIndicator;
    
    [Header("Colors")]
    public Color amountAtZeroColor;
    public Color amountAboveZeroColor;

    [HideInInspector]
    public System.Action<PowerUpModel.Powerups> UpdateButtonStatesCallback;
    
    /// <summary>
    /// Cached by Show; amount is re-read from the model in UpdateAmount.
    /// </summary>
    private int amount;
    private int cost;
    private Currency currencyType = Currency.None;
    private string shortCode = string.Empty;
    private bool activated;

    public void Init()
    {
        buyButton.pointerDownCallback = ButtonDown;
        buyButton.pointerUpCallback = ButtonUp;
        // Pointer exit is treated as a release, so the touch indicator hides when a finger slides
        // off the button.
        buyButton.pointerExitCallback = ButtonUp;
    }
    
    public void CleanUp()
    {
        buyButton.disabled = true;
        activateButton.disabled = true;
    }
    
    public void Show()
    {
        PowerUpModel pum = Backend.Services.UserService.User.powerUps;
        
        amount = pum.GetAmount(powerUpType);
        cost = pum.GetCost(powerUpType);
        currencyType = pum.GetCurrencyType(powerUpType);
        activated = pum.GetIsActivated(powerUpType);
        shortCode = PowerUpModel.GetShortCode(powerUpType);
        
        header.key = "ID_" + shortCode + "_NAME";
        
        buyButton.SetText(cost.ToString("N0", System.Globalization.CultureInfo.InstalledUICulture));
        buttonIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Currencies, ServiceHelper.GetCurrencyIconId(currencyType));
        buttonIcon.SetNativeSize();
        
        glow.color = ColorSettings.GetColorForKey(shortCode);
        
        icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, shortCode);
        icon.SetNativeSize();

        touchIndicator.SetActive(false);
        
        // The equipped look centres the icon, shows the glow at full alpha and the equipped
        // background, and hides the icon background. Otherwise the icon sits at x -90 with its
        // background visible.
        if (activated)
        {
            icon.rectTransform.anchoredPosition = Vector2.zero;
            glow.color = ColorUtil.UpdateAlphaOnColor(glow.color, 1f);
            glow.gameObject.SetActive(activated);
            equipedBg.SetActive(activated);
            iconBgCG.alpha = 0;
        }
        else
        {
            icon.rectTransform.anchoredPosition = new Vector2(-90f,0f);
            glow.gameObject.SetActive(activated);
            equipedBg.SetActive(activated);
            iconBgCG.alpha = 1;
        }
        
        UpdateButtonStates();
        
        UpdateAmount();
    }

    public void UpdateButtonStates()
    {
        bool activateButtonValid = false;
        bool buyButtonValid = false;
        
        // The shield is handled apart from the other types; a purchase of it is never followed by
        // ActivatePowerUp.
        if (powerUpType == PowerUpModel.Powerups.Shield)
        {
            activateButtonValid = true;
        }
        else
        {
            activateButtonValid = !activated && amount == 0;
            buyButtonValid = !activated && amount > 0;
        }

        buyButton.gameObject.SetActive(activateButtonValid);
        buyButton.disabled = cost > Backend.Services.UserService.User.GetBalance(currencyType);
        
        activateButton.gameObject.SetActive(buyButtonValid);
        activateButton.disabled = !buyButtonValid;
    }
    
    private void UpdateAmount()
    {
        PowerUpModel pum = Backend.Services.UserService.User.powerUps;
        
        amount = pum.GetAmount(powerUpType);

        // Negative counts are clamped to zero for display and use the zero colour, so -1 shows as
        // "0".
        if (amount <= 0)
        {
            amount = 0;
            amountLabel.color = amountAtZeroColor;
        }
        else
        {
            amountLabel.color = amountAboveZeroColor;
        }
        
        amountLabel.text = amount.ToString("N0", System.Globalization.CultureInfo.InstalledUICulture);
    }

    private void ButtonDown()
    {
        touchIndicator.SetActive(true);
    }
    
    public void ButtonUp()
    {
       touchIndicator.SetActive(false);
    }
 
    public void OnBuyPowerUp()
    {
        // WaitTime is raised to at least 2 seconds: 1.5 becomes 2.0, while 3.0 stays as it is.
        if (LoadingSequence.WaitTime <= 2.0f)
            LoadingSequence.WaitTime = 2.0f;
        
        // NOTE: Lightning shield will activate automatically
        if (powerUpType != PowerUpModel.Powerups.Shield)
            buyButton.disabled = true;

        // The result arrives through PurchaseCallback. The buttons are refreshed right away from
        // the cached state.
        Services.UserService.User.powerUps.PurchasePowerUp(powerUpType, PurchaseCallback);
            
        UpdateButtonStates();

        // Passes this item's type so the holder refreshes only the other items.
        if (UpdateButtonStatesCallback != null)
            UpdateButtonStatesCallback(powerUpType);
    }

    public void OnActivatePowerUp()
    {
        if (LoadingSequence.WaitTime <= 2.0f)
            LoadingSequence.WaitTime = 2.0f;
        
        ActivatePowerUp();
    }

    /// <summary>
    /// Write-only: one assignment enables or disables both buttons.
    /// </summary>
    public bool Disabled
    {
        set
        {
            buyButton.disabled = value;
            activateButton.disabled = value;
        }
    }

    private void PurchaseCallback(PowerUpModel.Powerups purchasedItemType)
    {
        // Only a purchase of this item's own type activates it, and never for the shield.
        if (purchasedItemType == powerUpType && powerUpType != PowerUpModel.Powerups.Shield)
            ActivatePowerUp();
        
        UpdateAmount();
    }

    private void ActivatePowerUp()
    {
        PowerUpModel pum = Backend.Services.UserService.User.powerUps;
        
        switch (powerUpType)
        {
            case PowerUpModel.Powerups.Shield:
                // The shield returns before anything is triggered, consumed or refreshed.
                return;
            case PowerUpModel.Powerups.SuperKick:       pum.TriggerSuperKick(0f);     break;
            case PowerUpModel.Powerups.SuperMagnet:     pum.TriggerSuperMagnet();     break;
            case PowerUpModel.Powerups.CoinMultiplier:  pum.TriggerCoinMultiplier();  break;
            case PowerUpModel.Powerups.ScoreMultiplier: pum.TriggerScoreMultiplier(); break;
        }
        
        // The activation state is read after the trigger and before one unit is consumed.
        activated = pum.GetIsActivated(powerUpType);
        pum.ConsumePowerUp(powerUpType);
        
        // Over 0.2 seconds the icon slides to the centre, the glow fades in from alpha 0 and the
        // icon background fades out. These tweens are not stored, so KillTween never stops them.
        if (activated)
        {
            float duration = 0.2f;
            icon.rectTransform.DOAnchorPos(Vector2.zero, duration);
            
            glow.color = ColorUtil.UpdateAlphaOnColor(glow.color, 0f);
            glow.gameObject.SetActive(activated);
            glow.DOFade(1f, duration);
            equipedBg.SetActive(activated);
            
            iconBgCG.DOFade(0, duration);
        }
        
        UpdateButtonStates();
        
        UpdateAmount();
    }
}
