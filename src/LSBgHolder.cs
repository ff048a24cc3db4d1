/*
 * Background layer of the level loading screen. It fades in a top glow and, depending on the
 * current game mode, a right-side gradient. Show decides in UpdateData which images are active and
 * starts their DOTween fades, and Hide kills any fades still running.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using static Backend.Services;

public class LSBgHolder : ScreenBase
{
    [Header("BG Holder")]
    public Image topGlow;
    public Image rightGradient;

    private Tween topGlowTweeen;
    private Tween rightGradientTweeen;

    public override void Init()
    {
        base.Init();
        showing = false;
    }

    public override void Show(bool instant = false)
    {
        base.Show(instant);
        UpdateData();
    }

    public override void Hide(bool instant = false)
    {
        // Fades are stopped after the base hide so that none keeps running on the hidden holder.
        base.Hide(instant);
        KillTweens();
    }

    /// <summary>
    /// The top glow is always shown, while the right gradient depends on the mode. Endless follows
    /// the user's endlessTutorial flag. Events needs more than one opponent, so 1 hides it and 3
    /// shows it. Career shows it for any level not of Boss type, and every other mode hides it.
    /// </summary>
    private void UpdateData()
    {
        bool showTopGlow = true;
        bool showRightGradient = false;

        switch (GameManager.CurrentGameMode)
        {
            case GameManager.GameModes.Endless:
                showRightGradient = Backend.Services.UserService.User.tutorialModel.endlessTutorial;
                break;

            case GameManager.GameModes.Events:
                Backend.Model.EventsMetaDataModel.EventData data = EventsService.MetaData.GetEventById(EventsService.CurrentEventId);
                Backend.Model.EventsMetaDataModel.OpponentSettings opponentSettings = data.GetGamePlaySettingsOfType(Backend.Model.EventsMetaDataModel.GamePlaySettings.GPSettingsTypes.Opponents) as Backend.Model.EventsMetaDataModel.OpponentSettings;
                showRightGradient = opponentSettings.opponentCount > 1;
                break;

            case GameManager.GameModes.Career:
                Backend.Model.CareerModel.Level lvl = CareerService.GetLevelByIndex(CareerService.CurrentArenaIndex, CareerService.CurrentLevelIndex);
                showRightGradient = lvl.type != Backend.Model.CareerModel.Level.Type.Boss; // do not show the boss tutorial animations.
                break;

            default:
                showRightGradient = false;
                break;
        }

        //--top glow
        if (showTopGlow)
        {
            topGlow.gameObject.SetActive(true);
            AnimateTopGlow(true);
        }
        else
        {
            topGlow.gameObject.SetActive(false);
        }

        //--Right Gradient
        if (showRightGradient)
        {
            rightGradient.gameObject.SetActive(true);
            AnimateRightGradient(true);
        }
        else
        {
            rightGradient.gameObject.SetActive(false);
        }
    }

    private void AnimateTopGlow(bool show)
    {
        // Killing the previous fade first keeps two tweens from driving the same alpha when Show
        // runs again.
        KillTween(topGlowTweeen);

        float time = 0.4f;
        if (show)
        {
            //initial
            topGlow.color = ColorUtil.ClearWhite;
            topGlowTweeen = topGlow.DOFade(1f, time);
        }
        else
        {
            topGlowTweeen = topGlow.DOFade(0f, time);
        }
    }

    private void AnimateRightGradient(bool show)
    {
        KillTween(rightGradientTweeen);

        float time = 0.4f;
        if (show)
        {
            //initial
            rightGradient.color = ColorUtil.ClearWhite;
            rightGradientTweeen = rightGradient.DOFade(1f, time);
        }
        else
        {
            rightGradientTweeen = rightGradient.DOFade(0f, time);
        }
    }

    // Kill them all
    private void KillTweens()
    {
        KillTween(topGlowTweeen);
        KillTween(rightGradientTweeen);
    }

    /// <summary>
    /// With complete false the tween stops where it is instead of jumping to its end value, so a
    /// hidden image may keep a partial alpha.
    /// </summary>
    private void KillTween(Tween tween, bool complete = false)
    {
        if (tween != null)
        {
            tween.Kill(complete);
            tween = null;
        }
    }
}
