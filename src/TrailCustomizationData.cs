/*
 * Ball trail cosmetic asset: materials, length in time, start, end and bounce widths, and
 * animation sheet layout and update rate.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "TrailCustomization", menuName = "Mimosa/Trail Customization", order = 1003)]
public class TrailCustomizationData : CustomizationData
{
    [Header("Trail")]
    public Material[] materials;
    [Header("Settings")]
    [Tooltip("The length of the ball trail, measured in time")]
    public float trailLength = 0.4f;
    [Tooltip("The width of the ball trail")]
    public float trailStartWidth = 0.6f;
    [Tooltip("The width of the ball trail")]
    public float trailEndWidth;
    [Tooltip("The width the trail expands to on collision")]
    public float trailBounceWidth = 1f;

    [Header("Sheet animation")]
    [Tooltip("Amount of rows in sheet")]
    public int animationSheetRows = 16;
    [Tooltip("Amount of columns in sheet")]
    public int animationSheetColumns = 1;
    [Tooltip("Update frequency of animation sheet")]
    public int updatesPerSecond = 60;
}
