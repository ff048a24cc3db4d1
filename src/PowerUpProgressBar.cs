/*
 * Drives a power-up fill bar with pop-in and shrink-out tweens. Show and Hide kill running tweens
 * first, so a pending hide completion cannot deactivate the object after a show. Percentage sets
 * fillAmount and turns the bar image's object on or off, so a value of zero hides the bar
 * entirely.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PowerUpProgressBar : MonoBehaviour
{
    public RectTransform holder;
    public Image bar;
    public CanvasGroup canvasGroup;

    RectTransform rectTransform;
    Tween scaleTween;
    Tween fadeTween;

    void Start()
    {
        Percentage = 0f;
    }

    public void Show(bool instant = false)
    {
        KillTweens();
        gameObject.SetActive(true);

        // An instant show only activates the object and leaves alpha and scale as they were.
        if(!instant)
        {
            canvasGroup.alpha = 1f;
            // The bar pops in from 2.5 times its size down to 1 over 0.2 seconds.
            holder.localScale = new Vector3(2.5f, 2.5f, 1f);
            scaleTween = holder.DOScale(1f, 0.2f);
        }
    }

    public void Hide(bool instant = false)
    {
        KillTweens();
        if(instant)
        {
            gameObject.SetActive(false);
        }
        else
        {

            float dur = 0.1f;
            fadeTween = canvasGroup.DOFade(0f, dur);
            // Deactivation is tied to the scale tween's completion, and the fade runs for the same
            // 0.1 seconds.
            scaleTween = holder.DOScale(0.7f, dur).OnComplete(()=> { gameObject.SetActive(false) ; });
        }

    }

    public float Percentage
    {
        get { return bar.fillAmount; }
        set
        {
            bar.fillAmount = value;
            // For example, 0 deactivates the bar and 0.3 reactivates it. Each change happens only
            // when the active state actually differs.
            if(value <= 0f && bar.gameObject.activeSelf)
            {
                bar.gameObject.SetActive(false);
            }
            else if(value > 0f && !bar.gameObject.activeSelf)
            {
                bar.gameObject.SetActive(true);
            }
        }
    }

    public Color Color
    {
        get
        {
            return bar.color;
        }
        set
        {
            bar.color = value;
        }
    }

    public void KillTweens()
    {
        if(scaleTween != null)
        {
            scaleTween.Kill(false);
            // Clearing the reference makes repeated calls skip the already-killed tween.
            scaleTween = null;
        }
        if(fadeTween != null)
        {
            fadeTween.Kill(false);
            fadeTween = null;
        }
    }
}
