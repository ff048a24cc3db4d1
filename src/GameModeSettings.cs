using UnityEngine;

/// <summary>
/// Asset with per-mode tuning values. A value of 0 means that pickup never spawns.
/// </summary>
[System.Serializable()]
public class GameModeSettings: ScriptableObject
{
    [Header("Pickup settings")]
    public int letterPickupFrequency = 0;   // How many pickups per letter

    public int powerPickupFrequency = 0;    // How many pickups per power

    [Space()]
    public int shieldFrequency = 0;         // How many pickups per power shield
    public int superKickFrequency = 0;      // How many pickups per power super kick
    public int superMagnetFrequency = 0;    // How many pickups per power super magnet
    public int coinMultiplierFrequency = 0; // How many pickups per power coin multiplier
    public int scoreMultiplierFrequency = 0; // How many pickups per power score multiplier

    [Header("Gameplay settings")]
    public int maxDifficultyLevel = 3;      // Max confidence/difficulty level

    [Tooltip("The curve to use for speed levels")]
    public AnimationCurve speedCurve = AnimationCurve.Linear(0, 0, 1, 1);  // The curve to use for speed levels
}
