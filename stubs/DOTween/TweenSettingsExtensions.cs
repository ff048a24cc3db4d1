// DOTween replacement: DG.Tweening.TweenSettingsExtensions, the chained settings of tweens and sequences.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Settings chained on a tween; each returns the tween itself. Settings that shape the tween (ease, delay,
    /// loops, update, speed) have no effect once it has started, as in DOTween.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (CanSet(t))
            {
                t.easeType = ease;
                t.easeCurve = null;
            }
            return t;
        }

        /// <summary>Eases by an AnimationCurve, its time span stretched over each loop.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (CanSet(t))
            {
                t.easeCurve = animCurve;
            }
            return t;
        }

        /// <summary>Waits this many seconds before the tween starts (OnStart fires after the delay).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (CanSet(t))
            {
                t.delay = delay;
            }
            return t;
        }

        /// <summary>Number of loops (-1: infinite) and how they play.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (CanSet(t))
            {
                t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
                t.loopType = loopType;
            }
            return t;
        }

        /// <summary>true: the tween ignores Time.timeScale (uses unscaled time).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (CanSet(t))
            {
                t.isIndependentUpdate = isIndependentUpdate;
            }
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween
        {
            return t.SetUpdate(isIndependentUpdate);
        }

        /// <summary>The duration given at creation becomes a speed (units per second); tweeners only.</summary>
        public static T SetSpeedBased<T>(this T t) where T : Tween
        {
            return t.SetSpeedBased(true);
        }

        public static T SetSpeedBased<T>(this T t, bool isSpeedBased) where T : Tween
        {
            if (CanSet(t) && !(t is Sequence))
            {
                t.isSpeedBased = isSpeedBased;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onStart = action;
            }
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onUpdate = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active)
            {
                t.onComplete = action;
            }
            return t;
        }

        /// <summary>Adds a tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.Insert(s.duration, t);
            }
            return s;
        }

        /// <summary>Adds a tween at the start time of the last tween or callback added.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.Insert(s.LastInsertTime, t);
            }
            return s;
        }

        /// <summary>Lengthens the sequence by an empty interval.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null)
            {
                s.AppendInterval(interval);
            }
            return s;
        }

        /// <summary>Adds a callback at the end of the sequence.</summary>
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null)
            {
                s.InsertCallback(s.duration, callback);
            }
            return s;
        }

        private static bool CanSet(Tween t)
        {
            return t != null && t.active && !t.startupDone;
        }
    }
}
