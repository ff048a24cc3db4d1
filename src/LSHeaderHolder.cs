/*
 * Fills and animates the loading-screen header for the current game mode: the top and bottom
 * titles, an optional banner, an optional VS logo and a nested high-score holder. Init records the
 * header's resting position and the logo's resting scale, and derives the hidden ones from them.
 * Show runs UpdateData, which picks the texts and which parts are active for the mode, then
 * restarts the slide and fade tweens. The screen is shown only when the mode is handled. The four
 * tween fields are shared by the animate methods and KillTweens, so running animations are stopped
 * before new ones start, and Hide stops them as well.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using static Backend.Model.CareerModel;

public class LSHeaderHolder : ScreenBase
{
    #region public vars
    [Header("Headers")]
    public LocalizedText topHeader;
    public LocalizedText bottomHeader;

    [Header("Banner")]
    public GameObject bannerHolder;
    public Image bannerBg;
    public LocalizedText bannerLabel;
    
    [Header("VS Logo")]
    public GameObject vsHolder;
    
    [Header("High Score Holder")]
    public LSHighScoreHolder highScoreHolder;
    
    [Header("sprites")]
    public Sprite defaultBannerBg;
    /// <summary>
    /// bossBannerBg is used for career boss levels and qualificationBannerBg while a league is
    /// still qualifying.
    /// </summary>
    public Sprite bossBannerBg;
    public Sprite qualificationBannerBg;

    [Header("Animation Support")]
    public RectTransform headerHolderRT;
    public CanvasGroup headerHolderCG;
    public RectTransform vsHolderRT;
    public CanvasGroup vsHolderCG;
    #endregion

    #region private vars
    // animations vars
    private Vector2 headerShowPos;
    /// <summary>
    /// The hidden header position is the shown one raised by the header's own height, both captured
    /// in Init.
    /// </summary>
    private Vector2 headerHidePos;
    /// <summary>
    /// The VS logo scales between its scene scale and a fixed 0.75 while it fades.
    /// </summary>
    private Vector3 vsHolderShowScale;
    private Vector3 vsHolderHideScale;
    
    // tweens
    private Tween headerMoveTween = null;
    private Tween headerFadeTween = null;
    
    private Tween vsScaleTween = null;
    private Tween vsFadeTween = null;
    #endregion

    #region public functions
    /// <summary>
    /// Must run before Show, because the animations start from the positions and scales captured
    /// here.
    /// </summary>
    public override void Init()
    {
        base.Init();
        
        highScoreHolder.Init();

        showing = false;
        
        headerShowPos = headerHolderRT.anchoredPosition;
        headerHidePos = headerShowPos;
        // Example: anchored y of -60 and height 120 give a hidden y of 60, one full header height
        // above the resting spot.
        headerHidePos.y += headerHolderRT.sizeDelta.y;

        vsHolderShowScale = vsHolderRT.localScale;
        // Only x and y shrink to 0.75; z stays at 1.
        vsHolderHideScale = new Vector3(0.75f,0.75f,1f);
    }

    public override void CleanUp()
    {
        base.CleanUp();
        
        highScoreHolder.CleanUp();
    }

    public override void Show(bool instant = false)
    {
        // The screen and its high-score holder are shown only when UpdateData recognises the game
        // mode. For any other mode the header stays hidden.
        if (UpdateData())
        {
            base.Show(instant);
            
            // The high-score holder makes its own check, so it can stay hidden even when the
            // header shows.
            highScoreHolder.Show(false);
        }
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(false);
        
        highScoreHolder.Hide(false);
        
        // Stopping the tweens here keeps an unfinished entry animation from moving or fading the
        // header after it is hidden.
        KillTweens();
    }
    #endregion    

    #region private functions
    /// <summary>
    /// Returns true for Career, League, Events and Endless. Each case sets the titles and the two
    /// flags that decide whether the banner or the VS logo appears. Both flags start false, so an
    /// unhandled mode shows neither.
    /// </summary>
    private bool UpdateData()
    {
        bool valid = false;
        bool setupBanner = false;
        bool setupVS = false;
        
        switch (GameManager.CurrentGameMode)
        {
            case GameManager.GameModes.Career:
            {
                Level currentLevel = Backend.Services.CareerService.GetLevelByIndex(Backend.Services.CareerService.CurrentArenaIndex, Backend.Services.CareerService.CurrentLevelIndex);

                // Keys are built as ID_<id>_NAME from the uppercased id, so a level id "l3" reads
                // ID_L3_NAME.
                string levelName = Localization.GetLocalizedString("ID_" + currentLevel.id.ToUpper() + "_NAME");
                string leagueName = Localization.GetLocalizedString("ID_LEAGUE_" + Backend.Services.CareerService.CurrentTierId.ToUpper() + "_HEADER");

                topHeader.key = "ID_" + currentLevel.arenaId.ToUpper() + "_NAME";
                
                // The bottom line gets ready-made text that joins the league and level names, so
                // localization is turned off. League and Events turn it back on because they set a
                // key instead.
                bottomHeader.localize = false;
                bottomHeader.text = leagueName + " " + levelName;

                // Boss levels show the banner and no VS logo. Other career levels show the VS
                // logo.
                if (currentLevel.type == Level.Type.Boss)
                {
                    setupBanner = true;
                    
                    bannerBg.sprite = bossBannerBg;

                    // Parameters are cleared first so values from an earlier show don't pile up.
                    bannerLabel.ClearParams();
                    bannerLabel.silentKey = "ID_STREAK_MATCH_OF_LOADING";
                    Backend.Model.CareerProgressionModel.Level levelProg = Backend.Services.CareerService.GetLevelProgression(currentLevel.arenaId, currentLevel.tierId, currentLevel.id);
                    // The three parameters are the next match number, the streak length and the
                    // level name. Example: currentStreak 2 and streak 5 pass 3 and 5.
                    bannerLabel.AddParam(levelProg.currentStreak + 1, false);
                    bannerLabel.AddParam(currentLevel.streak, false);
                    bannerLabel.AddParam(Localization.GetLocalizedString("ID_" + levelProg.currentLevelId.ToUpper() + "_NAME"), false, false);
                    bannerLabel.Refresh();
                }
                else
                {
                    setupVS = true;
                }
                valid = true;
            }
            break;
            case GameManager.GameModes.League:
            {
                topHeader.key = "ID_SOLRALIO_LEAGUE";

                bottomHeader.localize = true;
                // The division index is appended straight onto the key, so index 2 reads
                // ID_SOLRALIO_DIVISION_2.
                bottomHeader.key = "ID_SOLRALIO_DIVISION_" + Backend.Services.TournamentService.CurrentDivisionIdx;
                
                // While qualifying, the qualification banner replaces the VS logo.
                if (Backend.Services.TournamentService.IsQualifying)
                {
                    setupBanner = true;
                    
                    bannerBg.sprite = qualificationBannerBg;

                    bannerLabel.ClearParams();
                    bannerLabel.key = "ID_SOLRALIO_QUALIFICATION";
                }
                else
                {
                    setupVS = true;
                }
                
                valid = true;
            }
            break;
            case GameManager.GameModes.Events:
            {
                var eventData = Backend.Services.EventsService.MetaData.GetEventById(Backend.Services.EventsService.CurrentEventId);
                
                topHeader.key = "ID_EVENTS_HEADER";
 
                bottomHeader.localize = true;
                bottomHeader.key = eventData.title;
                
                var settings = eventData.GetGamePlaySettingsOfType(Backend.Model.EventsMetaDataModel.GamePlaySettings.GPSettingsTypes.Opponents) as Backend.Model.EventsMetaDataModel.OpponentSettings;
                // The VS logo appears when the event has at least one opponent. With zero
                // opponents only the titles show.
                setupVS = settings.opponentCount >= 1;

                valid = true;
            }
            break;
            case GameManager.GameModes.Endless:
            {
                topHeader.key = "ID_LS_ENDLESS_HEADER";
                
                // Endless shows neither the banner nor the VS logo.
                setupBanner = false;
                setupVS = false;
                valid = true;

                bottomHeader.localize = false;
                // Empty, non-localized text blanks the bottom line for Endless.
                bottomHeader.text = string.Empty;
            }
            break;
            default:
                valid = false;
                break;
        }
        
        // Active states are set before the animations run, because AnimateVsLogo skips a logo that
        // is inactive.
        bannerHolder.SetActive(setupBanner);
        vsHolder.SetActive(setupVS);
        
        // Old tweens are killed first so a repeated show doesn't leave two tweens driving the same
        // position and alpha.
        KillTweens();
        AnimateHeader(true);
        AnimateVsLogo(true);
        
        return valid;
    }
    
    /// <summary>
    /// Showing snaps the header to its hidden position at zero alpha, then moves and fades it in
    /// over 0.4 seconds. Hiding tweens from wherever it currently is. The callback goes on the fade
    /// tween, which lasts as long as the move.
    /// </summary>
    private void AnimateHeader(bool show, TweenCallback completeCallback = null)
    {
        float duration = 0.4f;
        if (show)
        {
            headerHolderRT.anchoredPosition = headerHidePos;
            headerHolderCG.alpha = 0;
            
            headerMoveTween = headerHolderRT.DOAnchorPos(headerShowPos, duration);
            headerFadeTween = headerHolderCG.DOFade(1f, duration);
        }
        else
        {
            headerMoveTween = headerHolderRT.DOAnchorPos(headerHidePos, duration);
            headerFadeTween = headerHolderCG.DOFade(0f, duration);
        }
        
        if (completeCallback != null)
            headerFadeTween.OnComplete(completeCallback);
    }
    
    private void AnimateVsLogo(bool show, TweenCallback completeCallback = null)
    {
        // An inactive logo returns early, so its tween fields are not replaced.
        if (!vsHolder.activeSelf)
            return;
        
        float duration = 0.4f;
        if (show)
        {
            vsHolderRT.localScale = vsHolderHideScale;
            vsHolderCG.alpha = 0;
            
            vsScaleTween = vsHolderRT.DOScale(vsHolderShowScale, duration);
            vsFadeTween = vsHolderCG.DOFade(1f, duration);
        }
        else
        {
            vsScaleTween = vsHolderRT.DOScale(vsHolderHideScale, duration);
            vsFadeTween = vsHolderCG.DOFade(0f, duration);
        }
        
        if (completeCallback != null)
            vsFadeTween.OnComplete(completeCallback);
    }
    
    
    private void KillTweens()
    {
        KillTween(headerMoveTween);
        KillTween(headerFadeTween);

        KillTween(vsScaleTween);
        KillTween(vsFadeTween);
    }
    
    private void KillTween(Tween tween, bool complete = false)
    {
        if (tween != null)
        {
            // Kill(false) stops the tween where it is instead of jumping to the end value.
            tween.Kill(complete);
            tween = null;
        }
    }
    #endregion // private functions
}
