// DOTween replacement: DG.Tweening.Tween and Tweener, the animated objects that the frame loop advances.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Base of tweeners and sequences. Time is counted from the end of the delay over all loops; each frame the
    /// manager advances a playing root tween, which sets its value(s) and raises its callbacks in DOTween's order:
    /// OnStart (once, after the delay), OnUpdate, OnComplete.
    /// </summary>
    public abstract class Tween
    {
        // Settings (fixed once the tween starts).
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.Unset;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate;
        internal bool isSpeedBased;
        internal bool autoKill = true;
        internal object target;

        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;

        // State.
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool startupDone;
        internal bool isComplete;
        internal float elapsedDelay;
        internal float position;
        internal int completedLoops;
        internal int creationFrame;
        internal Sequence sequenceParent;

        internal Tween()
        {
        }

        /// <summary>Length of all loops after the delay; infinite for infinite loops.</summary>
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        /// <summary>True when the target is a UnityEngine.Object that was destroyed (DOTween's safe mode kills such tweens).</summary>
        internal bool IsTargetDestroyed
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        /// <summary>Called once, when the tween first plays after its delay: takes start values.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at linear progress t (0..1) of loop loopIndex.</summary>
        internal abstract void Apply(int loopIndex, float t);

        /// <summary>Advances a playing root tween by one frame's time.</summary>
        internal void Tick(float deltaTime)
        {
            if (!active || !isPlaying || isComplete)
            {
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += deltaTime;
                if (elapsedDelay < delay)
                {
                    return;
                }
                deltaTime = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            Goto(position + deltaTime);
            AfterRootGoto();
        }

        /// <summary>After a root tween moved: a completed tween stops and, with autoKill, is killed.</summary>
        internal void AfterRootGoto()
        {
            if (active && isComplete)
            {
                isPlaying = false;
                if (autoKill)
                {
                    DoKill(false);
                }
            }
        }

        /// <summary>
        /// Moves the tween to a time after its delay (clamped to its length), applying values and raising callbacks.
        /// Sequences call it on their nested tweens with the nested tween's local time.
        /// </summary>
        internal void Goto(float to)
        {
            if (!active)
            {
                return;
            }
            if (!startupDone)
            {
                startupDone = true;
                Startup();
                Fire(onStart);
                if (!active)
                {
                    return;
                }
            }

            bool wasComplete = isComplete;
            int previousLoops = completedLoops;
            int loopIndex;
            float t;
            if (to < 0f)
            {
                to = 0f;
            }
            if (duration <= 0f)
            {
                // A zero-length tween (or one whose speed-based length is zero) ends as soon as it is reached.
                isComplete = true;
                completedLoops = loops < 0 ? previousLoops + 1 : loops;
                loopIndex = Math.Max(completedLoops - 1, 0);
                position = 0f;
                t = 1f;
            }
            else if (to >= FullDuration)
            {
                isComplete = true;
                completedLoops = loops;
                loopIndex = loops - 1;
                position = FullDuration;
                t = 1f;
            }
            else
            {
                isComplete = false;
                position = to;
                completedLoops = (int)(to / duration);
                loopIndex = completedLoops;
                t = Mathf.Clamp01((to - loopIndex * duration) / duration);
            }

            Apply(loopIndex, t);
            Fire(onUpdate);
            if (isComplete && !wasComplete && active)
            {
                Fire(onComplete);
            }
        }

        /// <summary>Eased progress of loop loopIndex at linear progress t, counting Yoyo and Incremental loops.</summary>
        internal float EasedProgress(int loopIndex, float t, Ease defaultEase)
        {
            bool backwards = loopType == LoopType.Yoyo && (loopIndex & 1) == 1;
            float e = EaseMath.Evaluate(easeType == Ease.Unset ? defaultEase : easeType, easeCurve, backwards ? 1f - t : t);
            if (loopType == LoopType.Incremental)
            {
                e += loopIndex;
            }
            return e;
        }

        /// <summary>Sends the tween to its end (no effect with infinite loops or on nested tweens).</summary>
        internal void DoComplete()
        {
            if (!active || sequenceParent != null || loops < 0 || isComplete)
            {
                return;
            }
            elapsedDelay = delay;
            Goto(float.PositiveInfinity);
            AfterRootGoto();
        }

        /// <summary>Kills the tween, completing it first if asked; nested tweens are controlled by their sequence.</summary>
        internal void DoKill(bool complete)
        {
            if (!active || sequenceParent != null)
            {
                return;
            }
            if (complete)
            {
                DoComplete();
                if (!active)
                {
                    return;
                }
            }
            MarkKilled();
            TweenManager.Remove(this);
        }

        /// <summary>Marks this tween (and a sequence's nested tweens) dead.</summary>
        internal virtual void MarkKilled()
        {
            active = false;
            isPlaying = false;
        }

        /// <summary>Runs a callback; an exception in it is reported as a warning, as DOTween's safe mode does.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }
    }

    /// <summary>A tween that animates one value from its value at start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }
}
