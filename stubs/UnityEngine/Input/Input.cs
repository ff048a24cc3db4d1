// Engine stand-in: UnityEngine.Input, written from its callers in src, with a stand-in API for tests to give input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// The input of the device. Nobody touches the stand-in's screen, so there is no input unless a
    /// test gives it through the Simulate* methods (the stand-in API).
    /// <para>
    /// Timing: whatever is simulated takes effect in the NEXT frame (the next Engine.Step), for the
    /// whole of that frame (Update, coroutines, LateUpdate), as the engine reads the device at the
    /// start of a frame. The "this frame" answers (GetKeyDown/Up, GetMouseButtonDown/Up, anyKeyDown,
    /// the Began/Ended phases of touches) hold only in that one frame; held keys, buttons and fingers
    /// stay until released. A finger that began or moved is Stationary in the following frames; a
    /// finger that ended is gone the frame after. Touches of finger 0 also drive mouse button 0 and
    /// mousePosition, as the engine simulates the mouse from touches by default.
    /// Engine.Reset clears everything.
    /// </para>
    /// </summary>
    public static class Input
    {
        private struct Pending
        {
            public int frame;
            public Action<bool> apply;
        }

        private static readonly List<Pending> pending = new List<Pending>();
        private static readonly List<Touch> touches = new List<Touch>();
        private static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        private static readonly HashSet<int> buttonsHeld = new HashSet<int>();
        private static readonly HashSet<int> buttonsDown = new HashSet<int>();
        private static readonly HashSet<int> buttonsUp = new HashSet<int>();
        private static Vector3 mouse;
        private static Gyroscope gyroscope = new Gyroscope();
        private static int evaluatedFrame = -1;

        static Input()
        {
            Engine.Resetting += ClearSimulation;
        }

        // ----- the engine's API -----

        public static int touchCount
        {
            get
            {
                Advance();
                return touches.Count;
            }
        }

        public static Touch GetTouch(int index)
        {
            Advance();
            if (index < 0 || index >= touches.Count)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return touches[index];
        }

        /// <summary>The mouse position in pixels (z is 0).</summary>
        public static Vector3 mousePosition
        {
            get
            {
                Advance();
                return mouse;
            }
        }

        public static bool GetMouseButton(int button)
        {
            Advance();
            return buttonsHeld.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            Advance();
            return buttonsDown.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            Advance();
            return buttonsUp.Contains(button);
        }

        public static bool GetKey(KeyCode key)
        {
            Advance();
            return keysHeld.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            Advance();
            return keysDown.Contains(key);
        }

        /// <summary>True in the frame any key or mouse button went down.</summary>
        public static bool anyKeyDown
        {
            get
            {
                Advance();
                return keysDown.Count > 0 || buttonsDown.Count > 0;
            }
        }

        /// <summary>The value of a virtual axis: 0, as no joystick or keys are mapped to axes on the stand-in machine.</summary>
        public static float GetAxisRaw(string axisName)
        {
            return 0f;
        }

        /// <summary>Whether a virtual button is held: no, as nothing is mapped to virtual buttons on the stand-in machine.</summary>
        public static bool GetButton(string buttonName)
        {
            return false;
        }

        /// <summary>The device's acceleration in g: zero, as the stand-in machine has no accelerometer.</summary>
        public static Vector3 acceleration
        {
            get { return Vector3.zero; }
        }

        public static Gyroscope gyro
        {
            get { return gyroscope; }
        }

        // ----- the stand-in API for tests -----

        /// <summary>
        /// A finger in the next frame: Began puts it down at position, Moved / Stationary update it,
        /// Ended / Canceled lift it (it is gone the frame after).
        /// </summary>
        public static void SimulateTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            Queue(thisFrame =>
            {
                int index = touches.FindIndex(t => t.fingerId == fingerId);
                Vector2 previous = index >= 0 ? touches[index].position : position;
                if (index < 0 && phase != TouchPhase.Began)
                {
                    return;
                }
                var touch = new Touch
                {
                    fingerId = fingerId,
                    position = position,
                    deltaPosition = position - previous,
                    phase = phase
                };
                if (index < 0)
                {
                    touches.Add(touch);
                    touches.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
                }
                else
                {
                    touches[index] = touch;
                }
                if (fingerId == 0)
                {
                    mouse = new Vector3(position.x, position.y, 0f);
                    if (phase == TouchPhase.Began)
                    {
                        Press(buttonsHeld, buttonsDown, 0, thisFrame);
                    }
                    else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                    {
                        Release(buttonsHeld, buttonsUp, 0, thisFrame);
                    }
                }
                if (!thisFrame)
                {
                    DecayTouches();
                }
            });
        }

        /// <summary>Presses a key in the next frame; it stays held until SimulateKeyUp.</summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            Queue(thisFrame => Press(keysHeld, keysDown, key, thisFrame));
        }

        public static void SimulateKeyUp(KeyCode key)
        {
            Queue(thisFrame => Release(keysHeld, keysUp, key, thisFrame));
        }

        /// <summary>Forgets all input, given and pending.</summary>
        private static void ClearSimulation()
        {
            pending.Clear();
            touches.Clear();
            keysHeld.Clear();
            keysDown.Clear();
            keysUp.Clear();
            buttonsHeld.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            mouse = Vector3.zero;
            gyroscope = new Gyroscope();
            evaluatedFrame = -1;
        }

        // ----- frame bookkeeping -----

        private static void Queue(Action<bool> apply)
        {
            pending.Add(new Pending { frame = Engine.FrameCount + 1, apply = apply });
        }

        private static void Press<T>(HashSet<T> held, HashSet<T> down, T item, bool thisFrame)
        {
            if (held.Add(item) && thisFrame)
            {
                down.Add(item);
            }
        }

        private static void Release<T>(HashSet<T> held, HashSet<T> up, T item, bool thisFrame)
        {
            if (held.Remove(item) && thisFrame)
            {
                up.Add(item);
            }
        }

        /// <summary>What a frame later makes of the touches: lifted fingers go, the others rest.</summary>
        private static void DecayTouches()
        {
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                Touch t = touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                touches[i] = t;
            }
        }

        /// <summary>Brings the state to the current frame: last frame's one-frame answers end, due input applies.</summary>
        private static void Advance()
        {
            int frame = Engine.FrameCount;
            if (frame == evaluatedFrame)
            {
                return;
            }
            evaluatedFrame = frame;
            keysDown.Clear();
            keysUp.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            DecayTouches();
            List<Pending> due = pending.Where(p => p.frame <= frame).ToList();
            pending.RemoveAll(p => p.frame <= frame);
            foreach (Pending p in due)
            {
                p.apply(p.frame == frame);
            }
        }
    }
}
