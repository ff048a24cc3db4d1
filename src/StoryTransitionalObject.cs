/*
 * A story element that, when shown, tweens its own transform toward a target transform with one
 * shared duration and ease. Position, size and rotation are each tweened only if enabled. UI
 * objects use anchored position and size delta, and other objects use world position and local
 * scale. On Hide, the object either runs the base hide and kills its tweens, or, with
 * keepObjectAliveAfterHide, only hides its siblings and clears showing.
 */
using DG.Tweening;
using UnityEngine;

public class StoryTransitionalObject : StoryElement
{
    public Transform target;


    public float animationTime = 1f;

    public bool isUiComponent = true;

    public Ease ease;

    public bool animatePosition = true;

    public bool animateSize = true;

    public bool animateRotation = true;

    public bool keepObjectAliveAfterHide;

    Tween posTween;

    Tween sizeTween;

    Tween rotTween;

    public override void Show(float delay = 0)
    {
        base.Show(delay);

        if (animatePosition)
        {
            if (isUiComponent)
            {
                // Both transforms are cast to RectTransform, so with isUiComponent set, this
                // object and the target must be UI elements or the cast throws.
                posTween = ((RectTransform)this.transform).DOAnchorPos(((RectTransform)target).anchoredPosition, animationTime).SetEase(ease);
            }
            else
            {
                posTween = this.transform.DOMove(target.position, animationTime).SetEase(ease);
            }
        }

        if (animateSize)
        {
            if (isUiComponent)
            {
                sizeTween = ((RectTransform)this.transform).DOSizeDelta(((RectTransform)target).sizeDelta, animationTime).SetEase(ease);
            }
            else
            {
                // Size for a non-UI object means local scale, copied from the target's local
                // scale.
                sizeTween = this.transform.DOScale(target.localScale, animationTime).SetEase(ease);
            }
        }

        if (animateRotation)
        {
            if (isUiComponent)
            {
                rotTween = ((RectTransform)this.transform).DORotate(((RectTransform)target).eulerAngles, animationTime, RotateMode.Fast).SetEase(ease);
            }
            else
            {
                rotTween = this.transform.DORotate(target.eulerAngles, animationTime, RotateMode.Fast).SetEase(ease);
            }
        }
    }


    public override void Hide()
    {
        if (!keepObjectAliveAfterHide)
        {
            base.Hide();
            // Kill(true) completes each tween before killing it, so the object jumps to the target
            // values instead of stopping partway.
            KillTweens();
        }
        else
        {
            // In this branch base Hide is skipped and the tweens are not killed. Siblings are
            // hidden directly and showing is cleared by hand.
            var siblingAmount = siblings.Length;
            for (int i = 0; i < siblingAmount; i++)
            {
                siblings[i].Hide();
            }
            showing = false;
        }

    }


    void KillTweens()
    {
        if (posTween != null)
        {
            posTween.Kill(true);
        }

        if (sizeTween != null)
        {
            sizeTween.Kill(true);
        }

        if (rotTween != null)
        {
            rotTween.Kill(true);
        }
    }
}
