// DOTween replacement: the DO* shortcuts on Material, written from their callers in src.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Shortcut tweens on a Material's named colour property, the alpha of its main colour and its main texture offset.</summary>
    public static class DOTweenModuleMaterial
    {
        /// <summary>Tweens the colour property named property (e.g. "_TintColor", "_EmissionColor").</summary>
        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return ShortcutExtensions.Color(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration);
        }

        /// <summary>Tweens the alpha of the main colour.</summary>
        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return ShortcutExtensions.Alpha(target, () => target.color, c => target.color = c, endValue, duration);
        }

        /// <summary>Tweens the main texture offset.</summary>
        public static Tweener DOOffset(this Material target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.Vector(target, () => target.mainTextureOffset, v => target.mainTextureOffset = v, endValue, duration, false);
        }
    }
}
