// DOTween replacement: the tween manager, ticked by the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Host;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Keeps the independently playing (root) tweens and advances them once a frame from Engine.FrameUpdate.
    /// A tween is first advanced in the frame after the one it was created in (DOTween's autoplay). A tween whose
    /// target was destroyed, or whose setter throws, is killed instead of failing (DOTween's safe mode).
    /// Engine.Resetting drops every tween without callbacks.
    /// </summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        internal static void Add(Tween tween)
        {
            Hook();
            tween.creationFrame = Engine.FrameCount;
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        /// <summary>Kills the root tweens of a target, completing each first if asked; returns how many.</summary>
        internal static int Kill(object target, bool complete)
        {
            int killed = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && tween.sequenceParent == null && Equals(tween.target, target))
                {
                    tween.Kill(complete);
                    killed++;
                }
            }
            return killed;
        }

        private static void Hook()
        {
            if (hooked)
            {
                return;
            }
            hooked = true;
            Engine.FrameUpdate += Update;
            Engine.Resetting += Reset;
        }

        private static void Update()
        {
            if (tweens.Count == 0)
            {
                return;
            }
            int frame = Engine.FrameCount;
            Tween[] playing = tweens.ToArray();
            for (int i = 0; i < playing.Length; i++)
            {
                Tween tween = playing[i];
                if (!tween.active || tween.sequenceParent != null || tween.creationFrame >= frame)
                {
                    continue;
                }
                if (tween.IsTargetDestroyed)
                {
                    tween.DoKill(false);
                    continue;
                }
                try
                {
                    tween.Tick(tween.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween whose target failed was killed: " + e);
                    tween.DoKill(false);
                }
            }
        }

        private static void Reset()
        {
            foreach (Tween tween in tweens)
            {
                tween.active = false;
                tween.isPlaying = false;
            }
            tweens.Clear();
        }
    }
}
