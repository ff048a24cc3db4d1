// DOTween replacement: DG.Tweening.ShortcutExtensions, the DO* shortcuts on Transform, written from their callers in src.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Shortcut tweens on Transform. The target is the transform, so the tween dies safely with it. Single-axis
    /// moves change only that axis each step, so moves on different axes can run together.
    /// </summary>
    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens whose target is this component, completing them first if asked; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition.x, x =>
            {
                Vector3 p = target.localPosition;
                p.x = x;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition.z, z =>
            {
                Vector3 p = target.localPosition;
                p.z = z;
                target.localPosition = p;
            }, endValue, duration, snapping);
        }

        /// <summary>Rotates to the euler angles endValue (world), by the shortest route.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration);
        }

        /// <summary>Rotates to the local euler angles endValue, by the shortest route.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        /// <summary>Scales uniformly to endValue on all three axes.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// Punches the local scale by punch and springs back to the starting scale: vibrato is how many times it
        /// swings, elasticity (0..1) how far it swings past the start to the other side.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = vibrato < 1 ? 1 : vibrato;
            float elastic = Mathf.Clamp01(elasticity);
            ValueTweener<Vector3> tween = new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, punch, duration,
                (start, strength, e) =>
                {
                    float swing = Mathf.Sin(e * swings * Mathf.PI);
                    if (swing < 0f)
                    {
                        swing *= elastic;
                    }
                    return start + strength * (swing * (1f - Mathf.Clamp01(e)));
                },
                null);
            tween.target = target;
            return DOTween.Register(tween);
        }

        /// <summary>A Vector3 tween on a UnityEngine.Object target.</summary>
        internal static Tweener Vector(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            ValueTweener<Vector3> tween = new ValueTweener<Vector3>(getter, setter, endValue, duration,
                snapping ? (a, b, e) => Interpolation.Snap(Interpolation.Vector3(a, b, e)) : new System.Func<Vector3, Vector3, float, Vector3>(Interpolation.Vector3),
                Interpolation.Vector3Distance);
            tween.target = target;
            return DOTween.Register(tween);
        }

        /// <summary>A Vector2 tween on a UnityEngine.Object target.</summary>
        internal static Tweener Vector(Object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration, bool snapping)
        {
            ValueTweener<Vector2> tween = new ValueTweener<Vector2>(getter, setter, endValue, duration,
                snapping ? (a, b, e) => (Vector2)Interpolation.Snap(Interpolation.Vector2(a, b, e)) : new System.Func<Vector2, Vector2, float, Vector2>(Interpolation.Vector2),
                Interpolation.Vector2Distance);
            tween.target = target;
            return DOTween.Register(tween);
        }

        /// <summary>A float tween on a UnityEngine.Object target.</summary>
        internal static Tweener Axis(Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, bool snapping)
        {
            ValueTweener<float> tween = new ValueTweener<float>(getter, setter, endValue, duration,
                snapping ? (a, b, e) => Mathf.Round(Interpolation.Float(a, b, e)) : new System.Func<float, float, float, float>(Interpolation.Float),
                Interpolation.FloatDistance);
            tween.target = target;
            return DOTween.Register(tween);
        }

        /// <summary>A Color tween on a UnityEngine.Object target.</summary>
        internal static Tweener Color(Object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            ValueTweener<Color> tween = new ValueTweener<Color>(getter, setter, endValue, duration, Interpolation.Color, null);
            tween.target = target;
            return DOTween.Register(tween);
        }

        /// <summary>An alpha tween: only the alpha of the colour changes, the other channels are read each step.</summary>
        internal static Tweener Alpha(Object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Axis(target, () => getter().a, a =>
            {
                Color c = getter();
                c.a = a;
                setter(c);
            }, endValue, duration, false);
        }

        private static Tweener Rotation(Transform target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
        {
            ValueTweener<Quaternion> tween = new ValueTweener<Quaternion>(getter, setter, Quaternion.Euler(endValue), duration,
                Interpolation.Rotation, Interpolation.RotationDistance);
            tween.target = target;
            return DOTween.Register(tween);
        }
    }
}
