// DOTween replacement: the value tweener behind DOTween.To and the DO* shortcuts.
using System;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Tweens one value of type T: takes the start value when it starts (after its delay), then each step writes
    /// interpolate(start, end, easedProgress). Speed-based tweens turn their duration (a speed) into a length then.
    /// </summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> interpolate;
        private readonly Func<T, T, float> distance;
        private readonly bool fixedStart;
        private T startValue;
        private readonly T endValue;

        /// <param name="interpolate">Value at eased progress (unclamped, so Back eases overshoot).</param>
        /// <param name="distance">Length of the change, for speed-based tweens; null when speed makes no sense.</param>
        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> interpolate, Func<T, T, float> distance)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.interpolate = interpolate;
            this.distance = distance;
        }

        /// <summary>A tween with a fixed start value (DOTween.To with a setter only).</summary>
        internal ValueTweener(DOSetter<T> setter, T startValue, T endValue, float duration,
            Func<T, T, float, T> interpolate, Func<T, T, float> distance)
            : this(null, setter, endValue, duration, interpolate, distance)
        {
            this.startValue = startValue;
            fixedStart = true;
        }

        internal override void Startup()
        {
            if (!fixedStart && !IsTargetDestroyed)
            {
                startValue = getter();
            }
            if (isSpeedBased && distance != null && sequenceParent == null)
            {
                float speed = duration;
                duration = speed > 0f ? distance(startValue, endValue) / speed : 0f;
            }
        }

        internal override void Apply(int loopIndex, float t)
        {
            if (IsTargetDestroyed)
            {
                return;
            }
            setter(interpolate(startValue, endValue, EasedProgress(loopIndex, t, Ease.OutQuad)));
        }
    }
}
