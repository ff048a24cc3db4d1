// Engine stand-in: UnityEngine.Time; the clock advances by a fixed step each frame so runs repeat.
using UnityEngine.Host;

namespace UnityEngine
{
    public static class Time
    {
        private static float scaledTime;
        private static float scaledDelta;
        private static float unscaled;
        private static float unscaledDelta;
        private static float fixedClock;
        private static float fixedStep = 0.02f;
        private static float scale = 1f;

        internal static void ResetClock()
        {
            scaledTime = scaledDelta = unscaled = unscaledDelta = fixedClock = 0f;
            fixedStep = 0.02f;
            scale = 1f;
        }

        internal static void Advance(float step)
        {
            unscaledDelta = step;
            unscaled += step;
            scaledDelta = step * scale;
            scaledTime += scaledDelta;
        }

        internal static void AdvanceFixed()
        {
            fixedClock += fixedStep;
        }

        public static float time
        {
            get { return Engine.InFixedUpdate ? fixedClock : scaledTime; }
        }

        public static float deltaTime
        {
            get { return Engine.InFixedUpdate ? fixedStep : scaledDelta; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float fixedTime
        {
            get { return fixedClock; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedStep; }
            set { fixedStep = value; }
        }

        /// <summary>Frame time since start, unscaled; the stand-in counts frames, not the wall clock.</summary>
        public static float realtimeSinceStartup
        {
            get { return unscaled; }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Mathf.Max(0f, value); }
        }
    }
}
