/*
 * Head cosmetic asset adding an array of level-of-detail skinned meshes and materials.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "HeadCustomization", menuName = "Mimosa/Head Customization", order = 1001)]
public class HeadCustomizationData : CustomizationData
{
    [Header("Head")]
    [SerializeField]
    public SkinnedMeshRenderer[] lods;
    [SerializeField]
    public Material[] materials;
}
