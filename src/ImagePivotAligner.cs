using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image that moves its RectTransform pivot onto the pivot of the sprite it shows, so sprites
/// with an off-centre pivot (medals, crew faces) sit on the anchored position by that point, as
/// they would in a SpriteRenderer. Mirroring with SetFlipH turns the image around the same point.
/// </summary>
public class ImagePivotAligner : Image
{
    /// <summary>
    /// Hides Image.sprite so that every assignment through this type also aligns the pivot.
    /// </summary>
    public new Sprite sprite
    {
        get { return base.sprite; }
        set
        {
            base.sprite = value;
            AlignPivot();
        }
    }

    public void SetFlipH(bool flip)
    {
        Vector3 scale = rectTransform.localScale;
        scale.x = Mathf.Abs(scale.x) * (flip ? -1f : 1f);
        rectTransform.localScale = scale;
    }

    /// <summary>
    /// Sprite.pivot is in pixels from the bottom-left of the sprite rect; the RectTransform pivot
    /// is the same point as a fraction of the size. A missing or empty sprite leaves the pivot.
    /// </summary>
    void AlignPivot()
    {
        Sprite spr = base.sprite;
        if (spr == null)
        {
            return;
        }

        Rect spriteRect = spr.rect;
        if (spriteRect.width <= 0f || spriteRect.height <= 0f)
        {
            return;
        }

        rectTransform.pivot = new Vector2(spr.pivot.x / spriteRect.width, spr.pivot.y / spriteRect.height);
    }
}
