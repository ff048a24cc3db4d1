// DOTween replacement: the ease functions (standard Penner-style curves) that DG.Tweening.Ease names.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>Maps the linear progress of a loop (0..1) to eased progress (may overshoot for Back eases).</summary>
    internal static class EaseMath
    {
        /// <summary>The overshoot of the Back eases (DOTween's default).</summary>
        private const float Overshoot = 1.70158f;

        private const float HalfPi = (float)(Math.PI / 2.0);

        public static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (curve != null)
            {
                return EvaluateCurve(curve, t);
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine:
                    return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad:
                    return In(t, 2);
                case Ease.Unset:
                case Ease.OutQuad:
                    return Out(t, 2);
                case Ease.InOutQuad:
                    return InOut(t, 2);
                case Ease.InCubic:
                    return In(t, 3);
                case Ease.OutCubic:
                    return Out(t, 3);
                case Ease.InOutCubic:
                    return InOut(t, 3);
                case Ease.InQuart:
                    return In(t, 4);
                case Ease.OutQuart:
                    return Out(t, 4);
                case Ease.InOutQuart:
                    return InOut(t, 4);
                case Ease.InQuint:
                    return In(t, 5);
                case Ease.OutQuint:
                    return Out(t, 5);
                case Ease.InOutQuint:
                    return InOut(t, 5);
                case Ease.InExpo:
                    return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1f));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * t);
                case Ease.InOutExpo:
                    if (t <= 0f)
                    {
                        return 0f;
                    }
                    if (t >= 1f)
                    {
                        return 1f;
                    }
                    return t < 0.5f
                        ? 0.5f * (float)Math.Pow(2.0, 20.0 * t - 10.0)
                        : 1f - 0.5f * (float)Math.Pow(2.0, -20.0 * t + 10.0);
                case Ease.InBack:
                    return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                {
                    float u = t - 1f;
                    return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
                }
                case Ease.InOutBack:
                {
                    float s = Overshoot * 1.525f;
                    float u = t * 2f;
                    if (u < 1f)
                    {
                        return 0.5f * (u * u * ((s + 1f) * u - s));
                    }
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
                // Any ease without a case above runs linear in this stub, whereas DOTween gives
                // its Elastic, Bounce and Flash eases curves of their own.
                default:
                    return t;
            }
        }

        private static float In(float t, int power)
        {
            return (float)Math.Pow(t, power);
        }

        private static float Out(float t, int power)
        {
            return 1f - (float)Math.Pow(1f - t, power);
        }

        private static float InOut(float t, int power)
        {
            return t < 0.5f
                ? (float)Math.Pow(2.0 * t, power) * 0.5f
                : 1f - (float)Math.Pow(2.0 - 2.0 * t, power) * 0.5f;
        }

        /// <summary>An AnimationCurve ease: the curve's time span is stretched over the loop.</summary>
        private static float EvaluateCurve(AnimationCurve curve, float t)
        {
            Keyframe[] keys = curve.keys;
            if (keys == null || keys.Length == 0)
            {
                return t;
            }
            float first = keys[0].time;
            float last = keys[keys.Length - 1].time;
            // This stub maps progress from the first key's time to the last key's. DOTween instead
            // multiplies progress by the last key's time, starting from 0. The two differ when the
            // first key is not at time 0: with keys at 0.5 and 1.5, a progress of 0 reads the
            // curve at 0.5 here but at 0 in DOTween.
            return curve.Evaluate(first + (last - first) * t);
        }
    }
}
