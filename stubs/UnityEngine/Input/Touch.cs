// Engine stand-in: UnityEngine.Touch and Gyroscope, written from their callers in src.
namespace UnityEngine
{
    /// <summary>One finger on the screen in the current frame (positions in pixels, origin bottom-left).</summary>
    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        /// <summary>How far the finger moved since the previous frame.</summary>
        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    /// <summary>The device's gyroscope; off unless a test switches it on (the stand-in machine has none: SystemInfo.supportsGyroscope is false).</summary>
    public class Gyroscope
    {
        internal Gyroscope()
        {
        }

        public bool enabled { get; set; }
    }
}
