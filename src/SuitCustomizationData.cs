/*
 * Suit cosmetic asset adding level-of-detail skinned meshes and their materials.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "SuitCustomization", menuName = "Mimosa/Suit Customization", order = 1000)]
public class SuitCustomizationData : CustomizationData
{
    [Header("Suit")]
    public SkinnedMeshRenderer[] lods;
    public Material[] materials;
}
