/*
 * Holds the look of one level environment: background options, materials for the tube, foreground,
 * start platform and bleachers with their tint and emission colours, plus weather, music,
 * billboards and the two pickup variants. Most colours start as Color.clear, which per the
 * inheritance tooltip marks them as unset so a value can be chosen at random from the assets
 * listed in inheritance.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "EnvironmentData", menuName = "Mimosa/EnvironmentData", order = 10000)]
public class EnvironmentData : ScriptableObject
{
    [System.Serializable]
    public class BackgroundData
    {
        public Cubemap cubeMap;
        public GameObject backgroundData;
        /// <summary>
        /// Color.clear here means the background colour is left unset.
        /// </summary>
        public Color32 backgroundColor = Color.clear;
    }

    [Header("Background")]
    public BackgroundData[] backgrounds;

    [Space]
    public Material tubeMaterial;

    public Material tubeSplitterMaterial;
    /// <summary>
    /// Has no initializer, but a default Color32 is also rgba(0,0,0,0), so it counts as clear just
    /// like the fields set to Color.clear.
    /// </summary>
    public Color32 tubeSplitterTextureColor;

    [Header("Foreground")]
    public Material foregroundFieldMaterial;
    public Color32 foregroundFieldTextureColor = Color.clear;
    public Color32 foregroundFieldSpecularColor = Color.clear;
    public Color32 foregroundFieldEmissionColor = Color.clear;

    [Space]
    public Material foregroundObjectMaterial;
    public Color32 foregroundObjectTextureColor = Color.clear;
    public Color32 foregroundObjectEmissionColor = Color.clear;

    [Header("Extras")]
    public Material startPlatformMaterial;
    public Color32 startPlatformTextureColor = Color.clear;
    public Color32 startPlatformEmissionColor = Color.clear;

    [Space]
    public Material stadiumBleachersMaterial;
    public Color32 stadiumBleachersTextureColor = Color.clear;
    public Color32 stadiumBleachersEmission = Color.clear;

    [Space]
    public GameObject weather;

    [Space]
    public int musicIndex;

    [Space]
    public Texture2D[] billboards;

    [Space]
    public PickupVariant standardPickup;
    public PickupVariant specialPickup;

    [Space]
    [Header("Inheritance")]
    [Tooltip("Anything added here will be randomly chosen to fill the fields that are clear rgba(0,0,0,0)")]
    public EnvironmentData[] inheritance;
}
