/*
 * Shows a character for preview, separate from gameplay: it loads the suit, trail, emote and
 * projectile customizations asynchronously and applies each one that succeeds to the rig. On
 * request, it also plays a spawn effect whose particles are emitted from the current suit, head
 * and projectile meshes.
 */
using UnityEngine;
using Backend.Model;
using System.Collections;

public class MIMPlayerPreview : MonoBehaviour
{
    public CharacterRig rig;
    public ParticleSystem headSpawnEffect;
    public ParticleSystem suitSpawnEffect;
    public ParticleSystem projectileSpawnEffect;

    public AudioClip[] spawnEffectClip;

    public virtual void ApplyCustomization(CustomizationModel model)
    {
        Debug.Log("Applying customization to " + name);
        // All four assets load independently; each successful result is applied through the same
        // callback, in whatever order they finish.
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.suitId, null, OnCustomizationLoaded);
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.trailId, null, OnCustomizationLoaded);
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.emoteId, null, OnCustomizationLoaded);
        CustomizationHelper.LoadCustomizationAsset<CustomizationData>(model.projectileId, null, OnCustomizationLoaded);
    }

    private void OnCustomizationLoaded (bool success, CustomizationData data)
    {
        // Failed loads are ignored without logging, leaving the rig's previous customization in
        // place.
        if(success)
        {
            Debug.Log("Successfully loaded customization: " + data.id + " for " + name);
            rig.customization.ApplyCustomization(data);
        }
    }

    public void TriggerSpawnEffect ()
    {
        StartCoroutine(SpawnEffectRoutine());
    }

    IEnumerator SpawnEffectRoutine ()
    {
        // Waits until the end of the frame before reading the rig's renderers, so customization
        // applied earlier in the frame is used.
        yield return new WaitForEndOfFrame();
        // Get shape modules
        CharacterRig.RigObject[] suitObjects = rig.GetRigObjects(CharacterRig.RigObjectType.Suit);
        if(suitObjects != null && suitObjects.Length > 0)
        {
            Debug.Log("Getting suit renderer: " + suitObjects[0].gameObject.name);
            // ShapeModule is a struct, but setting its properties writes through to the particle
            // system, so these assignments take effect.
            ParticleSystem.ShapeModule suitShapeModule = suitSpawnEffect.shape;
            suitShapeModule.skinnedMeshRenderer = suitObjects[0].gameObject.GetComponent<SkinnedMeshRenderer>();
        }

        CharacterRig.RigObject[] headObjects = rig.GetRigObjects(CharacterRig.RigObjectType.Head);
        // The head and suit effects are bound only when the rig has such objects; otherwise they
        // keep their previous renderer.
        if(headObjects != null && headObjects.Length > 0)
        {
            Debug.Log("Getting head renderer: " + headObjects[0].gameObject.name);
            ParticleSystem.ShapeModule headShapeModule = headSpawnEffect.shape;
            headShapeModule.skinnedMeshRenderer = headObjects[0].gameObject.GetComponent<SkinnedMeshRenderer>();
        }

        ParticleSystem.ShapeModule projectileShapeModule = projectileSpawnEffect.shape;
        Debug.Log("Getting projectile renderer: " + rig.customization.projectileMesh);
        projectileShapeModule.meshRenderer = rig.customization.projectileMesh.GetComponent<MeshRenderer>();


        // The suit emits ten times as many particles as the head or projectile.
        headSpawnEffect.Emit(10);
        projectileSpawnEffect.Emit(10);
        suitSpawnEffect.Emit(100);

        AudioManager.PlaySFXClip(spawnEffectClip);
    }

    public void BuildParticleMesh ()
    {

    }

    public void Reset ()
    {

    }
}
