using UnityEngine;

/// <summary>
/// EndlessModeSettings
/// </summary>
[CreateAssetMenu(fileName = "EndlessModeDifficulty", menuName = "Mimosa/GameMode/Endless/DifficultySettings", order = 100)]
public class EndlessModeSettings : GameModeSettings
{
    [Header("Difficulty settings")]
    [Tooltip("The distance where the difficulty curve is maxed out")]
    public float maxDifficultyDistance = 5000.0f; //Maximum distance where difficulty is based on this value alone
    [Tooltip("The curve for difficulty progression, based on distance")]
    public AnimationCurve difficultyCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);

    [Tooltip("The minimum speed of the chaser")]
    public float minChaserSpeed = 0.5f; //The lowest of speeds when chaser is not far down
    [Tooltip("The max speed of the chaser")]
    public float maxChaserSpeed = 10f; //The max chasing speed, when it's the farthest behind you
    [Tooltip("The max distance of the caser related to the player")]
    public float maxChaserDistance = 50.0f; //The distance from you the laser will start chasing
    [Tooltip("Chaser rebound speed")]
    public float chaserReboundSpeed = 10.0f; //The speed of the chaser returning to its max value or while is is empty
    [Tooltip("The curve for the chaser speed")]
    public AnimationCurve chaserSpeedCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f); //This kind of curve is used to animate the speed of the laser

    [Header("Chunk frequencies")]
    [Tooltip("Set the base checkpoint frequency (in meters)")]
    public int checkpointFrequency = 1000;
    [Tooltip("Set the base bonus frequency (in meters)")]
    public int bonusFrequency = 800;
}
