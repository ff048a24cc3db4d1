/*
 * Sends test score events. Each public method takes no arguments, so it can be wired to a UI
 * button or UnityEvent, and calls the static ScoreManager.AddScore with one fixed ScoreType. Some
 * calls also pass a random second argument. The methods share no state.
 */
using System;
using UnityEngine;

public class ScoreTestPanel : MonoBehaviour
{
    public void OnWallBounce()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.Bounces, 0);
    }

    public void OnChargeShot()
    {
        // Random.Range with int arguments excludes its maximum, so this passes a value from 0 to
        // 99.
        ScoreManager.AddScore(ScoreManager.ScoreType.ChargeShots, UnityEngine.Random.Range(0, 100));
    }

    public void OnFullChargeShot()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.FullChargeShot, UnityEngine.Random.Range(0,100));
    }

    public void OnPerfectCharge()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.PerfectChargeShots, 0);
    }

    public void OnStartShot()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.StartShot, UnityEngine.Random.Range(0, 100));
    }

    public void OnPerfectStartShot()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.PerfectStartShot, 0);
    }

    public void OnBoostFielde()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.BoostLanes, 0);
    }

    public void OnPickup()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.Pickups, 0);
    }

    public void OnPickupDelux()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.DeluxePickups, 0);
    }

    public void OnFinishLineZone1()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.FinishLineZone1, 0);
    }

    public void OnFinishLineZone2()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.FinishLineZone2, 0);
    }

    public void OnFinishLineZone3()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.FinishLineZone3, 0);
    }

    public void OnDebugScore()
    {
        ScoreManager.AddScore(ScoreManager.ScoreType.Debug, 0);
    }

    public void OnRandomEvent()
    {
        // Picks an integer from 1 to 23 and casts it straight to ScoreType, so 5 becomes whichever
        // member has underlying value 5.
        ScoreManager.AddScore(
            (ScoreManager.ScoreType)UnityEngine.Random.Range(1, 24),
            0);
    }

    public void OnKillCombo()
    {
        // Passes ScoreType.None rather than a named scoring event.
        ScoreManager.AddScore(ScoreManager.ScoreType.None, 0);
    }
}
