// DOTween replacement: the DO* shortcuts on UI types (Graphic, CanvasGroup, LayoutElement), written from their callers in src.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Shortcut tweens on UI types.</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.Color(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the alpha of the graphic's colour.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the group's alpha.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Axis(target, () => target.alpha, a => target.alpha = a, endValue, duration, false);
        }

        /// <summary>Tweens minWidth and minHeight together.</summary>
        public static Tweener DOMinSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Vector(target, () => new Vector2(target.minWidth, target.minHeight), v =>
            {
                target.minWidth = v.x;
                target.minHeight = v.y;
            }, endValue, duration, snapping);
        }
    }
}
