// DOTween replacement: DG.Tweening.Sequence, a timeline that drives nested tweens, intervals and callbacks.
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline of nested tweens and callbacks. Nested tweens leave independent play and are moved by the
    /// sequence (their delays become offsets on the timeline). Eases the whole timeline (Linear by default).
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public float end;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private Item[] ordered;
        private float lastInsertTime;
        private float timelinePosition;
        private int appliedLoop;

        internal Sequence()
        {
        }

        internal bool IsLocked
        {
            get { return startupDone || !active; }
        }

        internal void Insert(float atPosition, Tween tween)
        {
            if (IsLocked || tween == null || !tween.active || tween.sequenceParent != null || tween == this)
            {
                return;
            }
            TweenManager.Remove(tween);
            tween.sequenceParent = this;
            tween.isPlaying = true;
            if (tween.loops < 0)
            {
                // Nested tweens cannot loop forever: an infinite loop plays once.
                tween.loops = 1;
            }
            float start = atPosition + tween.delay;
            tween.delay = 0f;
            tween.elapsedDelay = 0f;
            Add(new Item { start = start, end = start + tween.FullDuration, tween = tween });
            lastInsertTime = atPosition;
        }

        internal void InsertCallback(float atPosition, TweenCallback callback)
        {
            if (IsLocked || callback == null)
            {
                return;
            }
            Add(new Item { start = atPosition, end = atPosition, callback = callback });
            lastInsertTime = atPosition;
        }

        internal void AppendInterval(float interval)
        {
            if (IsLocked)
            {
                return;
            }
            duration += interval;
        }

        internal float LastInsertTime
        {
            get { return lastInsertTime; }
        }

        private void Add(Item item)
        {
            items.Add(item);
            if (item.end > duration)
            {
                duration = item.end;
            }
        }

        internal override void Startup()
        {
            // Stable order by start time: items starting together run in the order they were added.
            ordered = items.OrderBy(i => i.start).ToArray();
        }

        internal override void Apply(int loopIndex, float t)
        {
            if (loopIndex < appliedLoop)
            {
                appliedLoop = loopIndex;
            }
            while (appliedLoop < loopIndex && active)
            {
                // Finish the loop that was playing, then start the next one from the beginning.
                DriveTo(LoopEnd(appliedLoop));
                appliedLoop++;
                if (loopType != LoopType.Yoyo)
                {
                    RewindItems();
                }
            }
            if (active)
            {
                // Incremental has no meaning for a timeline: such loops restart like Restart loops.
                bool backwards = loopType == LoopType.Yoyo && (loopIndex & 1) == 1;
                Ease ease = easeType == Ease.Unset ? Ease.Linear : easeType;
                DriveTo(EaseMath.Evaluate(ease, easeCurve, backwards ? 1f - t : t) * duration);
            }
        }

        private float LoopEnd(int loopIndex)
        {
            return loopType == LoopType.Yoyo && (loopIndex & 1) == 1 ? 0f : duration;
        }

        /// <summary>Sends every nested tween back to its start for a new Restart loop.</summary>
        private void RewindItems()
        {
            for (int i = ordered.Length - 1; i >= 0; i--)
            {
                Item item = ordered[i];
                item.fired = false;
                if (item.tween != null && item.tween.startupDone)
                {
                    item.tween.Goto(0f);
                }
            }
            timelinePosition = 0f;
        }

        /// <summary>Moves the timeline from its last position to p, moving the nested tweens it passes.</summary>
        private void DriveTo(float p)
        {
            float last = timelinePosition;
            timelinePosition = p;
            if (p >= last)
            {
                for (int i = 0; i < ordered.Length && active; i++)
                {
                    Item item = ordered[i];
                    if (item.callback != null)
                    {
                        if (!item.fired && item.start <= p)
                        {
                            item.fired = true;
                            Fire(item.callback);
                        }
                    }
                    else if (item.start <= p && (item.end >= last || !item.tween.isComplete))
                    {
                        item.tween.Goto(p - item.start);
                    }
                }
            }
            else
            {
                for (int i = ordered.Length - 1; i >= 0 && active; i--)
                {
                    Item item = ordered[i];
                    if (item.callback != null)
                    {
                        if (item.fired && item.start > p)
                        {
                            item.fired = false;
                            Fire(item.callback);
                        }
                    }
                    else if (item.end >= p && item.start <= last && item.tween.startupDone)
                    {
                        item.tween.Goto(p - item.start);
                    }
                }
            }
        }

        internal override void MarkKilled()
        {
            base.MarkKilled();
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.active)
                {
                    item.tween.MarkKilled();
                }
            }
        }
    }
}
