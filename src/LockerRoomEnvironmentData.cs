/*
 * Holds the locker room's look: a background cubemap, material arrays for each crew group, and a
 * music index.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LockerRoomEnvironmentData", menuName = "Mimosa/LockerRoom EnvironmentData", order = 10000)]
public class LockerRoomEnvironmentData : ScriptableObject
{
    [Header("Background")]
    public Cubemap cubeMap;

    [Header("Crew members")]
    public Material[] trainerCrewMaterial;

    [Space]
    public Material[] lootCrewMaterial;
    
    [Space]
    public Material[] boostCrewMaterial;
    
    [Space]
    public Material[] vanityCrewMaterial;

    [Space]
    public Material[] energyCrewMaterial;

    [Space]
    [Header("Music")]
    public int musicIndex;
}
