/*
 * Adds a glow effect to the score box. Init caches the transforms and colours, then hides the
 * glow. DoGlowAnimation fades and scales the glow in and starts an endless label bounce.
 * DoGlowResetAnimation reverses this: it stops the bounce when the colour fade starts and
 * deactivates the glow when the scale tween finishes. DoGlowAnimation does nothing until Init has
 * run.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MultiplierScoreBox : ScoreBox
{
    public Image glow;
    bool initialized = false;

    RectTransform labelRt;
    RectTransform glowRt;

    Color glowStartColor;
    Color glowHideColor;

    Tween glowScaleTween;
    Tween labelScaleTween;
    Tween labelRotationTween;

    Tween labelBounceTween;

    public override void Init()
    {
        base.Init();
        labelRt = label.rectTransform;
        glowRt = glow.rectTransform;
        glowStartColor = glow.color;
        // The hidden colour is the start colour with alpha 0, so tweening between the two changes
        // only transparency.
        glowHideColor = glowStartColor.UpdateAlphaOnColor(0f);
        glow.color = glowHideColor;
        glow.gameObject.SetActive(false);

        initialized = true;
    }

    public void OnTestGlow()
    {
        DoGlowAnimation();
    }

    public void DoGlowAnimation()
    {
        Debug.Log("Do Glow animation");
        if(!initialized)
        {
            return;
        }
        Debug.Log("Do Glow animation 2");

        float dur = 0.3f;

        glow.gameObject.SetActive(true);
        glowRt.localScale = Vector3.zero;
        glow.color = glowHideColor;
        glow.DOColor(glowStartColor, dur);
        glowScaleTween = glowRt.DOScale(1f, dur).SetEase(Ease.OutBack);

        // With loops set to -1 and Yoyo, the label swings between its current scale and 1.5 every
        // 0.2 seconds until ResetStarted kills the tween.
        labelBounceTween = labelRt.DOScale(1.5f, 0.2f).SetLoops(-1, LoopType.Yoyo);
        labelRotationTween = labelRt.DORotate(new Vector3(0f, 0f, 5f), dur).SetEase(Ease.OutBack);
    }

    public void DoGlowResetAnimation()
    {
        float dur = 0.2f;
        // The bounce is killed in the colour tween's OnStart so that it stops before
        // labelScaleTween brings the scale back to 1.
        glow.DOColor(glowHideColor, dur).OnStart(ResetStarted);
        glowScaleTween = glowRt.DOScale(0f, dur).OnComplete(ResetAnimComplete);
        labelScaleTween = labelRt.DOScale(1f, dur);
        labelRotationTween = labelRt.DORotate(new Vector3(0f, 0f, 0f), dur);

    }

    void ResetStarted()
    {
        if(labelBounceTween != null)
        {
            // Kill(false) stops the tween where it is without jumping to its end value. The reset
            // scale tween then settles the label at 1.
            labelBounceTween.Kill(false);
            Debug.Log("Bounce killed");
        }
    }

    void ResetAnimComplete()
    {
        glow.color = glowHideColor;
        glow.gameObject.SetActive(false);
    }
}
