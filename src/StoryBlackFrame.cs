/*
 * Fades a dimming image: Show tweens its alpha to zero after a 0.2 second delay, and Hide tweens
 * it back to fadeAlpha, both through the faderAlpha property.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class StoryBlackFrame : MonoBehaviour
{
    public Image fader;

    public float fadeTime = 0.5f;

    public float fadeAlpha = 0.5f;

    private void Start()
    {
        faderAlpha = fadeAlpha;
    }

    public void Show()
    {
        DOTween.To(() => faderAlpha, x => faderAlpha = x, 0, fadeTime).SetDelay(0.2f);
    }

    public void Hide()
    {
        DOTween.To(() => faderAlpha, x => faderAlpha = x, fadeAlpha, fadeTime);
    }

    public float faderAlpha
    {
        get
        {
            return fader.color.a;
        }
        set
        {
            fader.color = ColorUtil.UpdateAlphaOnColor(fader.color, value);

            // Only exactly zero switches the image object off, so a finished Show leaves it
            // inactive; any other value turns it back on.
            if (value == 0)
            {
                fader.gameObject.SetActive(false);
            }
            else
            {
                fader.gameObject.SetActive(true);
            }
        }
    }
}
