/*
 * Runs the main play menu: it fades in when entered from the locker room, keeps the energizer and
 * replay buttons in step with bonuses and Everyplay support, and moves to the career, league or
 * events screens. Each move first checks whether that function is in maintenance, then disables
 * all menu buttons and fades a black overlay in before raising the screen event. fadeTween holds
 * the menu's current fade so a screen change can finish it early. The bonus-change handler is
 * attached in Show and removed in Hide.
 */
using Backend.Model;
using Backend.Service;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayMenu : ScreenBase
{
    [Header("Play Menu")]
    public CanvasGroup cnvsGroup;
    public Image blackFader;

    [Header("Buttons")]
    public UIButtonBase careerButton;
    public UIButtonBase leagueButton;
    public UIButtonBase versusButton;
    public UIButtonBase eventsButton;

    [Header("Bottom bar")]
    public UIButtonBase infoButton;
    public UIButtonBase energizerButton;
    public UIButtonBase replaysButton;
    public UIButtonBase backButton;

    Tween fadeTween;
    public override void Show(bool instant = false)
    {
        // Always shown non-instantly, whatever instant asks for.
        base.Show(false);

        Debug.Log("previousScreen " + UIEvents.previousScreen);

        if (UIEvents.previousScreen == UIEvents.UIScreen.LockerRoomScreen)
        {
            cnvsGroup.alpha = 0;
            // Fades from 0 to 1 over 0.4 seconds after a 0.2 second delay.
            fadeTween = cnvsGroup.DOFade(1.0f, 0.4f).SetDelay(0.2f);
        }
        else
        {
            cnvsGroup.alpha = 1.0f;
        }


        if (UIManager.isTestMode)
        {

            // Test mode finishes any pending fade at once.
            CamAtPlayMenu();
        }

        // Removing first keeps a repeated Show from adding the handler twice.
        Backend.Services.BonusesService.userBonusesChanged -= OnUserBonusesChanged;
        Backend.Services.BonusesService.userBonusesChanged += OnUserBonusesChanged;

        UpdateEnergizerButton();

        // The versus button is shown and enabled only when the hidden endless flag is on.
        versusButton.gameObject.SetActive(Defines.enableHiddenEndlessButton);
        versusButton.disabled = !Defines.enableHiddenEndlessButton;

        eventsButton.gameObject.SetActive(true);
        eventsButton.disabled = false;
    }

    public override void Hide(bool instant = false)
    {
        if (UIEvents.currScreen == UIEvents.UIScreen.CareerScreen)
        {
            // When going to the career screen, the menu fades out over 0.4 seconds and only then
            // hides and drops the bonus handler; other targets hide at once.
            fadeTween = cnvsGroup.DOFade(0.0f, 0.4f).OnComplete(() =>
            {
                base.Hide(instant);
                Backend.Services.BonusesService.userBonusesChanged -= OnUserBonusesChanged;
            });
            return;

        }
        else
        {
            base.Hide(instant);
            Backend.Services.BonusesService.userBonusesChanged -= OnUserBonusesChanged;

        }
    }

    void OnUserBonusesChanged ()
	{
		UpdateEnergizerButton();
	}

	void UpdateEnergizerButton()
	{
        bool showButtons = false;
      

 
		// Replays are offered only where Everyplay is supported; the energizer button is only
		// updated where it is not, and otherwise keeps its last state.
		replaysButton.gameObject.SetActive(Everyplay.IsSupported ());

        showButtons = !Everyplay.IsSupported();

		if(showButtons)
		{
			// Find returns null if no bonus has this short code, which counts as zero here.
			BonusModel bonus = Backend.Services.BonusesService.bonuses.Find(oFind => { return (oFind.shortCode == "ID_BD_SUPER_CHARGED_HEADER"); }); 

			// True when no positive super charged bonus exists: a bonus of 0 shows the button and
			// a bonus of 2 hides it.
			bool superChargedEnergizerActive = bonus == null || bonus.bonus <= 0;
			
			energizerButton.gameObject.SetActive(superChargedEnergizerActive);
		}

	}

	public void OnWatchEnergizerAd()
	{
		Backend.Services.BonusesService.ShowEnergizerAd ();
	}
    public void OnShowReplays ()
	{
		Everyplay.Show ();

		AnalyticsManager.ScreenVisit ("EveryPlay_Replays");
	}

    public void CamAtPlayMenu()
    {
      


        if (fadeTween != null)
        {
            // Kill(true) completes the tween before killing it, so the menu ends at the fade's
            // final alpha.
            fadeTween.Kill(true);
            fadeTween = null;
        }
    }

    public void OnShowCareerScreen()
    {
        

        if (fadeTween != null)
        {
            fadeTween.Kill(true);
            fadeTween = null;
        }

		// A function under maintenance shows its warning popup and stops before any button is
		// disabled or any fade starts.
		if(Backend.Services.SettingsService.IsGameFunctionInMaintenance("career"))
		{
			MaintenanceModel model = Backend.Services.SettingsService.GetMaintenanceModelOfType ("career");
			PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
			return;
		}

        // Buttons stay disabled for the one second fade and are re-enabled only after the career
        // screen event and CamAtCareer have run.
        SetButtonsDisabled(true);
        blackFader.gameObject.SetActive(true);


        blackFader.DOFade(1.0f, 1.0f).OnComplete(() =>
        {

            
            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.CareerScreen);
            UIManager.instance.careerScreen.CamAtCareer ();

            if (fadeTween != null)
            {
                fadeTween.Kill(true);
                fadeTween = null;
            }

            SetButtonsDisabled(false);

        });
    }
    public void OnShowLeagueScreen()
    {


        if (fadeTween != null)
        {
            fadeTween.Kill(true);
            fadeTween = null;
        }

		if(Backend.Services.SettingsService.IsGameFunctionInMaintenance("league"))
		{
			MaintenanceModel model = Backend.Services.SettingsService.GetMaintenanceModelOfType ("league");
			PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
			return;
		}


        SetButtonsDisabled(true);
        blackFader.gameObject.SetActive(true);

        // Same sequence as career, with a 0.6 second fade and no CamAtCareer call.
        blackFader.DOFade(1.0f, 0.6f).OnComplete(() =>
        {
            
            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.TournamentScreen);
          
            if (fadeTween != null)
            {
                fadeTween.Kill(true);
                fadeTween = null;
            }
            SetButtonsDisabled(false);

        });
    }
        public void OnShowEventsScreen()
        {
    
    
            if (fadeTween != null)
            {
                fadeTween.Kill(true);
                fadeTween = null;
            }

			if(Backend.Services.SettingsService.IsGameFunctionInMaintenance("events"))
			{
				MaintenanceModel model = Backend.Services.SettingsService.GetMaintenanceModelOfType ("events");
				PopupManager.Show(model.GetHeader(), model.GetMessage(), PopupManager.PopupTypes.Warning);
				return;
			}
    
    
            SetButtonsDisabled(true);
            blackFader.gameObject.SetActive(true);
    
            blackFader.DOFade(1.0f, 0.6f).OnComplete(() =>
            {
                
                UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.EventsScreen);
              
                if (fadeTween != null)
                {
                    fadeTween.Kill(true);
                    fadeTween = null;
                }
                SetButtonsDisabled(false);
    
            });
        }

    public void OnLoadEndless()
	{
		// Sets the game mode and load flag before showing the locker room screen and loading the
		// Endless level.
		NotificationManager.DismissAllNotifications ();

		GameManager.CurrentGameMode = GameManager.GameModes.Endless;
		UIManager.willLoadLevel = true;

		UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.LockerRoomScreen);
		UIManager.LoadLevel("Endless", 0.4f);
	}

	void SetButtonsDisabled(bool disabled)
	{
		careerButton.disabled = disabled;
		leagueButton.disabled = disabled;
		versusButton.disabled = disabled;
		eventsButton.disabled = disabled;

		infoButton.disabled = disabled;
		energizerButton.disabled = disabled;
		replaysButton.disabled = disabled;
		backButton.disabled = disabled;
	}

		public void ShowInfo()
		{
			AnalyticsManager.ScreenVisit ("InfoPopup_PlayMenu");
			PopupManager.Show("ID_POPUP_PLAY_MENU_HEADER", "ID_POPUP_PLAY_MENU_INFO", PopupManager.PopupTypes.Information, 710f, null);	
		}
}
