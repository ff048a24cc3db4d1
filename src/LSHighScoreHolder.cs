/*
 * Shows the Endless-mode high score on the loading screen, sliding it down into place while it
 * fades in. Show asks UpdateData, which accepts only Endless mode once the endless tutorial is
 * done, writes the formatted score and starts the tween. After that the screen is shown, and the
 * two lines beside the header text are shortened once to make room for it. Hide stops the running
 * tweens.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LSHighScoreHolder : ScreenBase
{
    #region public vars
    [Header("High score Holder")]
    public Image leftTopLine;
    public Image rightTopLine;
    public LocalizedText headerLabel;
    public LocalizedText valueLabel;

    [Header("Animation Support")]
    public RectTransform rt;
    public CanvasGroup cg;
    #endregion

    #region private vars
    /// <summary>
    /// Guards SetupHeader so the lines are trimmed only once; each further trim would shorten them
    /// again on every show.
    /// </summary>
    private bool headerInitialized = false;
    
    // animations vars
    private Vector2 showPos;
    private Vector2 hidePos;

    
    // tweens
    private Tween moveTween = null;
    private Tween fadeTween = null;
    #endregion // private vars

    #region public functions
    public override void Init()
    {
        base.Init();

        showing = false;

        showPos = rt.anchoredPosition;
        hidePos = showPos;
        // The hidden position is 20 units above the shown one.
        hidePos.y += 20f;
    }
    
    private void SetupHeader()
    {
        if (headerInitialized)
            return;
        
        headerInitialized = true;
        
        // Example: a header width of 100 takes 50 + 20 = 70 from each line, so a 300-wide line
        // becomes 230.
        float headerWidth = headerLabel.preferredWidth;
        
        var leftRtSizeDelta = leftTopLine.rectTransform.sizeDelta;
        var rightRtSizeDelta = rightTopLine.rectTransform.sizeDelta;
        
        leftTopLine.rectTransform.sizeDelta = new Vector2(leftRtSizeDelta.x - (headerWidth * 0.5f + 20), leftRtSizeDelta.y);
        rightTopLine.rectTransform.sizeDelta = new Vector2(rightRtSizeDelta.x - (headerWidth * 0.5f + 20), rightRtSizeDelta.y);
    }

    public override void Show(bool instant = false)
    {
        if (UpdateData())
        {
            base.Show(instant);
            
            SetupHeader();
        }
    }

    public override void Hide(bool instant = false)
    {
        base.Hide(instant);

        KillTweens();
    }
    #endregion // public functions

    #region private functions
    private bool UpdateData()
    {
        bool valid = false;

        switch (GameManager.CurrentGameMode)
        {
            case GameManager.GameModes.Endless:
            {
                valid = Backend.Services.UserService.User.tutorialModel.endlessTutorial;
                // N0 in the installed UI culture gives group separators and no decimals, e.g.
                // 12345 shows as "12,345" under an English culture.
                valueLabel.text = Backend.Services.EndlessService.EndlessModel.highScore.ToString("N0", System.Globalization.CultureInfo.InstalledUICulture);
            }
                break;
            default:
                valid = false;
                break;
        }

        if (valid)
            Animate(true);

        return valid;
    }

    private void Animate(bool show, TweenCallback completeCallback = null)
    {
        // Tweens are killed first so a second call doesn't leave two tweens moving the same
        // holder.
        KillTweens();

        float duration = 0.4f;
        if (show)
        {
            rt.anchoredPosition = hidePos;
            cg.alpha = 0;
            
            moveTween = rt.DOAnchorPos(showPos, duration);
            fadeTween = cg.DOFade(1f, duration);
        }
        else
        {
            moveTween = rt.DOAnchorPos(hidePos, duration);
            fadeTween = cg.DOFade(0f, duration);
        }
        
        if (completeCallback != null)
            fadeTween.OnComplete(completeCallback);
    }
    
    private void KillTweens()
    {
        KillTween(moveTween);
        KillTween(fadeTween);
    }
    
    private void KillTween(Tween tween, bool complete = false)
    {
        if (tween != null)
        {
            tween.Kill(complete);
            tween = null;
        }
    }
    #endregion // private functions
}
