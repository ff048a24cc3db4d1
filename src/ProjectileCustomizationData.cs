/*
 * Projectile cosmetic asset that adds a mesh and its materials.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "ProjectileCustomization", menuName = "Mimosa/Projectile Customization", order = 1002)]
public class ProjectileCustomizationData : CustomizationData
{
    [Header("Projectile")]
    public Mesh mesh;
    public Material[] materials;
}
