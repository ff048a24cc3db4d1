/*
 * Drives the shield power-up button. It shows the remaining shield count, drains the bar while a
 * shield is active, then runs a cooldown: the button is hidden and a dimmed, white bar empties
 * from 1 to 0. The owner calls OnUpdate every frame, and it starts the cooldown when ShieldEnabled
 * turns from true to false. The button is visible when shields remain and the endless tutorial
 * flag is set, or while a shield is active. Init must run before Show, and Show must run before
 * OnUpdate, because Show assigns powerUpModel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Backend.Services;
using Backend.Model;
using System.Globalization;

public class ShieldButton : MonoBehaviour
{
    public UIButtonBase shieldButton;
    public Image ShieldIcon;

    public Text valueLabel;
    public PowerUpProgressBar shieldBar;

    public float coolDownTime = 5f;
    public Color coolDownTextColor = Color.white;

    Color textOrgColor;
    Color barOrgColor;

    int lastShieldAmmount = -1;
    bool shieldActive;

    PowerUpModel powerUpModel;

    Tween coolDownTween;

	
	public void Init()
    {
        textOrgColor = valueLabel.color;
        barOrgColor = shieldBar.Color;

        // Pressing the button activates a shield, and releasing it hides the button.
        shieldButton.pointerDownCallback = OnActivateShield;
        shieldButton.pointerUpCallback = OnButtonUp;
    }

    public void Show()
    {
        KillTweens();
        shieldActive = false;
        lastShieldAmmount = -1;
        powerUpModel = GameManager.Player.powerups;
        gameObject.SetActive(powerUpModel.shieldAmount > 0 && UserService.User.tutorialModel.endlessTutorial);
        valueLabel.color = textOrgColor;
        ShieldIcon.color = Color.white;
        shieldBar.Color = barOrgColor;
        shieldBar.canvasGroup.alpha = 1f;
        shieldBar.Percentage = 0f;
        valueLabel.text = "0";
        shieldButton.gameObject.SetActive(true);
    }

    public void OnUpdate()
    {
        if (powerUpModel.ShieldEnabled)
        {
            if (!shieldActive)
            {
                shieldActive = true;
            }
        }
        else
        {
            // The cooldown starts once per shield, because shieldActive is set false right after
            // this transition.
            if (shieldActive)
            {
                ShieldIcon.color = Color.white;
                StartCoolDown();
            }

            shieldActive = false;
        }

        if (shieldActive)
        {
            // For example, ShieldTime 3 and ShieldMaxTime 6 fill half the bar.
            shieldBar.Percentage = powerUpModel.ShieldTime / powerUpModel.ShieldMaxTime;
        }

        if ((powerUpModel.shieldAmount > 0 && UserService.User.tutorialModel.endlessTutorial) || shieldActive)
        {
            // The label is rewritten only when the count changes.
            if (powerUpModel.shieldAmount != lastShieldAmmount)
            {
                valueLabel.text = powerUpModel.shieldAmount.ToString("N0", CultureInfo.InstalledUICulture);
                lastShieldAmmount = powerUpModel.shieldAmount;
            }
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void StartCoolDown()
    {
        shieldButton.gameObject.SetActive(false);
        shieldBar.canvasGroup.alpha = 0.4f;
        shieldBar.Color = Color.white;
        shieldBar.Percentage = 1f;
        valueLabel.color = coolDownTextColor;
        // Tweens Percentage from 1 down to 0 over coolDownTime through a getter and setter pair,
        // then restores the normal look.
        coolDownTween = DOTween.To(() => { return shieldBar.Percentage; }, x => { shieldBar.Percentage = x; }, 0f, coolDownTime).OnComplete(CoolDownComplete);
    }

    void CoolDownComplete()
    {
        shieldBar.canvasGroup.alpha = 1f;
        shieldBar.Color = barOrgColor;
        shieldBar.Percentage = 0f;
        valueLabel.color = textOrgColor;
        shieldButton.gameObject.SetActive(true);
    }

    void KillTweens()
    {
        if(coolDownTween != null)
        {
            coolDownTween.Kill(false);
            coolDownTween = null;
            // When a cooldown was running, killing it restores the normal look immediately.
            CoolDownComplete();
        }
    }

    public void OnActivateShield()
    {
        Debug.Log("Activate Shield");
        if (powerUpModel.shieldAmount > 0)
        {
            powerUpModel.TriggerShield();
            powerUpModel.ConsumePowerUp(PowerUpModel.Powerups.Shield);
            valueLabel.text = powerUpModel.shieldAmount.ToString("N0", CultureInfo.InstalledUICulture);
            lastShieldAmmount = powerUpModel.shieldAmount;
            // Dims the icon while the shield is active. It returns to white when the shield ends.
            ShieldIcon.color = ColorUtil.GetWhite(0.4f);
        }
    }

    void OnButtonUp()
    {
        // The button stays hidden until CoolDownComplete, Show or Clear reactivates it.
        shieldButton.gameObject.SetActive(false);
    }

    public void Clear()
    {
        KillTweens();
        lastShieldAmmount = -1;
        shieldActive = false;
        gameObject.SetActive(false);
        valueLabel.color = textOrgColor;
        ShieldIcon.color = Color.white;
        shieldBar.Color = barOrgColor;
        shieldBar.canvasGroup.alpha = 1f;
        shieldBar.Percentage = 0f;
        valueLabel.text = "0";
        shieldButton.gameObject.SetActive(true);
    }
}
