/*
 * Turns a character's gameplay moments (charged shots, boost fields, bounces, finish-line
 * crossings and combo resets) into ScoreManager.AddScore calls, and skips them all for a ghost.
 * While enabled it listens to GameEvents.levelEvent, so level activation or restart re-arms
 * first-shot detection. The first charged shot after that is checked against the level clock to
 * decide whether it scores as a start shot.
 */
using UnityEngine;

public class CharacterScoreManager : MonoBehaviour
{
    [HideInInspector]
    public bool isGhost;

    /// <summary>
    /// Becomes true once the first charge after activation or restart has been evaluated; only that
    /// first charge can count as a start shot.
    /// </summary>
    private bool firstShotFired;

    private void OnEnable()
    {
        GameEvents.levelEvent += OnlevelEvent;
    }

    private void OnDisable()
    {
        GameEvents.levelEvent -= OnlevelEvent;
    }

    private void OnlevelEvent(GameEvents.LevelEventType type)
    {
        switch (type)
        {
            case GameEvents.LevelEventType.Activated:
                firstShotFired = false;
                break;
            case GameEvents.LevelEventType.Countdown:
                break;
            case GameEvents.LevelEventType.Start:
                break;
            case GameEvents.LevelEventType.Restart:
                firstShotFired = false;
                break;
            case GameEvents.LevelEventType.Checkpoint:
                break;
            case GameEvents.LevelEventType.Complete:
                break;
        }
    }

    /// <summary>
    /// Add score to the charge shot categories.
    /// </summary>
    public void Charged(float force, bool isPerfect, float perfectStartRange = 0.2f)
    {
        if (isGhost)
        {
            return;
        }
        bool isStarterShot = false;
        if (firstShotFired == false)
        {
            // Time since the level started, in seconds; SimulationTime is in milliseconds.
            double distanceStart = SimulationManager.SimulationTime / 1000.0;
            // A shot at or before time zero returns without scoring and leaves firstShotFired
            // false, so the next shot is still treated as the first.
            if (distanceStart <= 0.0f)
            {
                return;
            }
            // For example, SimulationTime 150 gives 0.15 s, under the default 0.2 s range, so it
            // counts as a start shot; 350 gives 0.35 s and does not.
            isStarterShot = distanceStart > 0 && distanceStart < perfectStartRange;
            firstShotFired = true;
        }
        if (isPerfect == true)
        {
            if (isStarterShot == true)
            {
                ScoreManager.AddScore(ScoreManager.ScoreType.PerfectStartShot);
            }
            else
            {
                ScoreManager.AddScore(ScoreManager.ScoreType.PerfectChargeShots);
            }
        }
        else
        {
            // Force is clamped to 0 to 1 and scaled to a whole percentage, so 0.734 scores 73 and
            // 1.3 scores 100.
            int roundForce = Mathf.RoundToInt(Mathf.Clamp01(force) * 100f);
            if (isStarterShot == true)
            {
                ScoreManager.AddScore(ScoreManager.ScoreType.StartShot, roundForce);
            }
            else
            {
                // This compares the unclamped force, so only exactly 1 counts as a full charge,
                // and 1.3 scores as an ordinary charge shot worth 100.
                if (force == 1f)
                {
                    ScoreManager.AddScore(ScoreManager.ScoreType.FullChargeShot, roundForce);
                }
                else
                {
                    ScoreManager.AddScore(ScoreManager.ScoreType.ChargeShots, roundForce);
                }
            }
        }
    }

    public void TriggeredBoostField()
    {
        if (isGhost)
        {
            return;
        }
        ScoreManager.AddScore(ScoreManager.ScoreType.BoostLanes);
    }

    public void Bounced()
    {
        if (isGhost)
        {
            return;
        }
        ScoreManager.AddScore(ScoreManager.ScoreType.Bounces);
    }

    public void TriggeredFinishLine(float value)
    {
        if (isGhost)
        {
            return;
        }
        ScoreManager.ScoreType type;
        // Lower values earn the higher-numbered zone: 250 gives Zone3, 500 gives Zone2, and 1000
        // or more gives Zone1.
        if (value < 300f)
        {
            type = ScoreManager.ScoreType.FinishLineZone3;
        }
        else if (value < 1000f)
        {
            type = ScoreManager.ScoreType.FinishLineZone2;
        }
        else
        {
            type = ScoreManager.ScoreType.FinishLineZone1;
        }
        ScoreManager.AddScore(type);
    }

    public void ClearCombo()
    {
        if (isGhost)
        {
            return;
        }
        // Reports score type None with 0 points as the combo reset.
        ScoreManager.AddScore(ScoreManager.ScoreType.None, 0);
    }
}
