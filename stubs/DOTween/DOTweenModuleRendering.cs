// DOTween replacement: the DO* shortcuts on Light and Camera, written from their callers in src.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Shortcut tweens on a Light's colour and a Camera's field of view.</summary>
    public static class DOTweenModuleRendering
    {
        public static Tweener DOColor(this Light target, Color endValue, float duration)
        {
            return ShortcutExtensions.Color(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return ShortcutExtensions.Axis(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration, false);
        }
    }
}
