// DOTween replacement: DG.Tweening.TweenExtensions, the control and query methods of tweens.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Controls a tween. Nested tweens are controlled by their sequence: calls on them do nothing.</summary>
    public static class TweenExtensions
    {
        /// <summary>Kills the tween (it is then inactive); with complete, it is first sent to its end.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null)
            {
                return;
            }
            try
            {
                t.DoKill(complete);
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween whose target failed was killed: " + e);
                t.DoKill(false);
            }
        }

        /// <summary>Plays a paused tween.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.sequenceParent == null && !t.isComplete)
            {
                t.isPlaying = true;
            }
            return t;
        }

        /// <summary>True while the tween has not been killed.</summary>
        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        /// <summary>True while the tween is active, not paused and not complete.</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying && !t.isComplete;
        }
    }
}
