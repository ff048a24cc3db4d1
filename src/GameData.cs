/*
 * Holds process-wide static game state: the current session, the current chapter, level and level
 * id, and a training-mode flag. Every member is static, so all code sees one shared copy. Setting
 * trainingMode always raises trainingModeChanged afterwards, which lets listeners react to the
 * switch.
 */
using Backend;
using UnityEngine;

public class GameData {
    /// <summary>
    /// Describes one play session by id; the constructor overloads set any mix of special pickup
    /// and time limit, and fields left out keep their defaults.
    /// </summary>
    public class SessionData
    {
        public string id;
        /// <summary>
        /// -1 is the value kept when no special pickup is passed.
        /// </summary>
        public int specialPickup = -1;

        /// <summary>
        /// Zero is the value kept when no time limit is passed.
        /// </summary>
        public long timeLimit = 0;

        public SessionData(string sessionId)
        {
            this.id = sessionId;
        }

        public SessionData(string sessionId, int specialPickup)
        {
            this.id = sessionId;
            this.specialPickup = specialPickup;
        }

        public SessionData(string sessionId, long timeLimit)
        {
            this.id = sessionId;
            this.timeLimit = timeLimit;
        }
        public SessionData(string sessionId, int specialPickup, long timeLimit)
        {
            this.id = sessionId;
            this.specialPickup = specialPickup;
            this.timeLimit = timeLimit;
        }
    }

    public static SessionData session;

    /// <summary>
    /// Chapter and level both start at -1 before any level has been picked.
    /// </summary>
    public static int currChapter = -1;
    public static int currLevel = -1;
    public static string currLevelID;

    private static bool _trainingMode = false;

    public delegate void TrainingModeChanged();
    public static event TrainingModeChanged trainingModeChanged;
    /// <summary>
    /// Checks for null first, because raising an event that has no subscribers would throw.
    /// </summary>
    public static void InvokeTrainingModeChanged()
    {
        if (trainingModeChanged != null)
        {
            trainingModeChanged();
        }
    }

    public static bool trainingMode
    {
        get { return _trainingMode; }
        // Fires the event even when the value does not change, so listeners must tolerate repeated
        // calls.
        set
        {
            _trainingMode = value;
            InvokeTrainingModeChanged();
        }
    }
}
