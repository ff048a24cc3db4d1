// DOTween replacement: the DG.Tweening.DOTween entry point (generic tweens and sequences), written from its callers in src.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Creates tweens of any value through a getter and a setter, and sequences.</summary>
    public static class DOTween
    {
        /// <summary>Tweens a float from its value at start to endValue.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(new ValueTweener<float>(getter, setter, endValue, duration, Interpolation.Float, Interpolation.FloatDistance));
        }

        /// <summary>Tweens an int; each step writes the rounded value.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Register(new ValueTweener<int>(getter, setter, endValue, duration, Interpolation.Int, Interpolation.IntDistance));
        }

        /// <summary>Tweens a long; each step writes the rounded value.</summary>
        public static Tweener To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
        {
            return Register(new ValueTweener<long>(getter, setter, endValue, duration, Interpolation.Long, Interpolation.LongDistance));
        }

        /// <summary>Tweens a Vector3 from its value at start to endValue.</summary>
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Register(new ValueTweener<Vector3>(getter, setter, endValue, duration, Interpolation.Vector3, Interpolation.Vector3Distance));
        }

        /// <summary>A virtual tween: calls setter with values from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Register(new ValueTweener<float>(setter, startValue, endValue, duration, Interpolation.Float, Interpolation.FloatDistance));
        }

        /// <summary>An empty sequence, playing from the next frame; fill it before then.</summary>
        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            TweenManager.Add(tween);
            return tween;
        }
    }
}
