using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// On-screen debug text and debug shapes. Text lines are kept by key: logging again with the same
/// key replaces that line, and a line logged with a duration goes away after that many seconds of
/// real time. Lines logged without a key are kept as a short running list. The overlay shows the
/// lines only while enableTextLog is on, except lines logged as always shown. Bounds and Sphere
/// draw wire shapes through Debug.DrawLine for one frame.
/// </summary>
public static class DebugDraw
{
    /// <summary>
    /// Whether the text overlay shows the log lines. Lines are recorded either way.
    /// </summary>
    public static bool enableTextLog = false;

    const int MAX_UNKEYED_LINES = 10;
    const float FPS_INTERVAL = 0.5f;
    const string FPS_KEY = "DebugDrawFPS";
    const int CIRCLE_SEGMENTS = 16;

    class Line
    {
        public string text;
        public float expiresAt;
        public bool alwaysShow;
    }

    static List<string> keyOrder = new List<string>();
    static Dictionary<string, Line> keyedLines = new Dictionary<string, Line>();
    static List<string> unkeyedLines = new List<string>();

    static bool showFps = false;
    static Overlay overlay;

    #region Text log

    public static void Log(string message)
    {
        EnsureOverlay();
        unkeyedLines.Add(message);
        // Only the newest lines are kept, so repeated one-off messages can't fill the screen.
        if (unkeyedLines.Count > MAX_UNKEYED_LINES)
        {
            unkeyedLines.RemoveAt(0);
        }
        MarkChanged();
    }

    public static void Log(string message, string key)
    {
        SetLine(key, message, float.PositiveInfinity, false);
    }

    /// <summary>
    /// alwaysShow keeps the line on the overlay even while enableTextLog is off.
    /// </summary>
    public static void Log(string message, string key, bool alwaysShow)
    {
        SetLine(key, message, float.PositiveInfinity, alwaysShow);
    }

    /// <summary>
    /// The line goes after duration seconds of real time; with a duration of 0 it goes at the
    /// overlay's next update.
    /// </summary>
    public static void Log(string message, float duration, string key)
    {
        SetLine(key, message, Time.realtimeSinceStartup + Mathf.Max(0f, duration), false);
    }

    /// <summary>
    /// Adds a frames-per-second line, measured over half-second intervals of real time.
    /// </summary>
    public static void FPS()
    {
        showFps = true;
        EnsureOverlay();
    }

    static void SetLine(string key, string message, float expiresAt, bool alwaysShow)
    {
        if (string.IsNullOrEmpty(key))
        {
            Log(message);
            return;
        }

        EnsureOverlay();

        Line line;
        if (!keyedLines.TryGetValue(key, out line))
        {
            line = new Line();
            keyedLines.Add(key, line);
            keyOrder.Add(key);
        }

        line.text = message;
        line.expiresAt = expiresAt;
        line.alwaysShow = alwaysShow;
        MarkChanged();
    }

    static void RemoveExpiredLines(float now)
    {
        for (int i = keyOrder.Count - 1; i >= 0; i--)
        {
            string key = keyOrder[i];
            if (keyedLines[key].expiresAt <= now)
            {
                keyedLines.Remove(key);
                keyOrder.RemoveAt(i);
                MarkChanged();
            }
        }
    }

    /// <summary>
    /// The overlay text: keyed lines in the order their keys first appeared, then the unkeyed
    /// lines, oldest first.
    /// </summary>
    static string ComposeText()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < keyOrder.Count; i++)
        {
            Line line = keyedLines[keyOrder[i]];
            if (enableTextLog || line.alwaysShow)
            {
                sb.AppendLine(line.text);
            }
        }

        if (enableTextLog)
        {
            for (int i = 0; i < unkeyedLines.Count; i++)
            {
                sb.AppendLine(unkeyedLines[i]);
            }
        }

        return sb.ToString();
    }

    static void MarkChanged()
    {
        if (overlay != null)
        {
            overlay.changed = true;
        }
    }

    /// <summary>
    /// The overlay object lives across scene loads; it is made again if something destroyed it.
    /// </summary>
    static void EnsureOverlay()
    {
        if (overlay == null)
        {
            GameObject go = new GameObject("DebugDraw");
            Object.DontDestroyOnLoad(go);
            overlay = go.AddComponent<Overlay>();
        }
    }

    #endregion

    #region Shapes

    public static void Bounds(Bounds bounds, Color color)
    {
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;

        Vector3[] c = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            // Bit 0 picks x, bit 1 picks y, bit 2 picks z, from min (0) or max (1).
            c[i] = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
        }

        // Corners differing in exactly one bit share an edge: 12 edges in all.
        for (int i = 0; i < 8; i++)
        {
            for (int bit = 1; bit < 8; bit <<= 1)
            {
                if ((i & bit) == 0)
                {
                    Debug.DrawLine(c[i], c[i | bit], color);
                }
            }
        }
    }

    public static void Sphere(Vector3 center, float radius)
    {
        Sphere(center, radius, Color.white);
    }

    /// <summary>
    /// Draws the sphere as three circles, one around each axis.
    /// </summary>
    public static void Sphere(Vector3 center, float radius, Color color)
    {
        DrawCircle(center, radius, Vector3.right, Vector3.up, color);
        DrawCircle(center, radius, Vector3.up, Vector3.forward, color);
        DrawCircle(center, radius, Vector3.forward, Vector3.right, color);
    }

    static void DrawCircle(Vector3 center, float radius, Vector3 axisA, Vector3 axisB, Color color)
    {
        Vector3 prev = center + axisA * radius;
        for (int i = 1; i <= CIRCLE_SEGMENTS; i++)
        {
            float angle = i * Mathf.PI * 2f / CIRCLE_SEGMENTS;
            Vector3 next = center + (axisA * Mathf.Cos(angle) + axisB * Mathf.Sin(angle)) * radius;
            Debug.DrawLine(prev, next, color);
            prev = next;
        }
    }

    #endregion

    /// <summary>
    /// Runs each frame: drops lines whose time is up, measures the frame rate, and rebuilds the
    /// overlay text when anything changed.
    /// </summary>
    class Overlay : MonoBehaviour
    {
        /// <summary>
        /// What the overlay shows.
        /// </summary>
        public string text = string.Empty;
        public bool changed = true;

        private bool lastEnabled;
        private float fpsTime;
        private int fpsFrames;

        void Update()
        {
            RemoveExpiredLines(Time.realtimeSinceStartup);

            if (showFps)
            {
                fpsFrames++;
                fpsTime += Time.unscaledDeltaTime;
                if (fpsTime >= FPS_INTERVAL)
                {
                    SetLine(FPS_KEY, "FPS: " + (fpsFrames / fpsTime).ToString("F1"), float.PositiveInfinity, false);
                    fpsFrames = 0;
                    fpsTime = 0f;
                }
            }

            if (changed || lastEnabled != enableTextLog)
            {
                text = ComposeText();
                changed = false;
                lastEnabled = enableTextLog;
            }
        }
    }
}
