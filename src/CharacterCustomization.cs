/*
 * Applies suit, head, emote, trail and projectile customization assets to a character rig, and
 * keeps the current pick of each kind in customizationModel. ApplyCustomization dispatches each
 * asset by runtime type to a private per-kind method. That method skips null and the asset already
 * applied, stores the asset, and sets its rarity and stat through CustomizationHelper. It then
 * builds the meshes, materials, animation clip and attached custom objects on the rig. The kind
 * properties route their setters through the same methods, and SaveCustomization copies the model
 * into the user record and the backend call. Applying a suit also loads its paired head
 * asynchronously, guarded by headRequestCount.
 */
using UnityEngine;
using Backend.Model;
using static Backend.Services;

public class CharacterCustomization : MonoBehaviour
{
    #region member variables
    [Header("Components")]
    public CharacterRig                 rig;
    [Tooltip("The Projectile mesh used on closeups and emotes")]
    public GameObject                   projectileMesh;
    [Tooltip("The Projectile mesh used ingame")]
    public GameObject                   projectileMeshIngame;
    [Tooltip("The Projectile trail")]
    public GameObject                   projectileTrail;

    [Header("Debug")]
    public bool updateCustomization;
    public bool triggerEmote;

    /// <summary>
    /// This holds the asset currently applied for each kind. The apply methods compare against it
    /// to skip repeats, the properties read it, and SaveCustomization copies from it.
    /// </summary>
    public CustomizationModel customizationModel = new CustomizationModel();

    // Counts head requests so a late suit head does not replace a head requested after it.
    private int headRequestCount;

    [Header("Tinting")]
    public Color tint = Color.white;

    #endregion

    #region public methods
    /// <summary>
    /// The order matters. The suit goes first because applying it starts an asynchronous load of
    /// its paired head. Applying model.head next increments headRequestCount even when that head is
    /// already current, so the late suit head is dropped and the model's head stays.
    /// </summary>
    public void ApplyCustomization(CustomizationModel model)
    {
        ApplyCustomization(model.suit);
        ApplyCustomization(model.head);
        ApplyCustomization(model.trail);
        ApplyCustomization(model.emote);
        ApplyCustomization(model.projectile);
    }

    /// <summary>
    /// The checks use the is operator, so the first matching branch handles the asset. Null input
    /// logs a warning and an unknown kind logs an error; neither throws.
    /// </summary>
    public void ApplyCustomization(CustomizationData data)
    {
        if(data == null)
        {
            Debug.LogWarning("Got null CustomizationData");
            return;
        }

        if(data is SuitCustomizationData)
        {
            ApplyCustomizationData(data as SuitCustomizationData);
        }
        else if(data is HeadCustomizationData)
        {
            ApplyCustomizationData(data as HeadCustomizationData);
        }
        else if(data is EmoteCustomizationData)
        {
            ApplyCustomizationData(data as EmoteCustomizationData);
        }
        else if(data is TrailCustomizationData)
        {
            ApplyCustomizationData(data as TrailCustomizationData);
        }
        else if(data is ProjectileCustomizationData)
        {
            ApplyCustomizationData(data as ProjectileCustomizationData);
        }
        else
        {
            Debug.LogError("Got invalid CustomizationData, type was: " + data.GetType());
        }
    }

    /// <summary>
    /// All five slots are copied by reference into the user's customization, and their ids into the
    /// id fields passed to SetEquippedCustomization. Each .id read needs its slot to be non-null,
    /// so every kind must have been applied before saving.
    /// </summary>
    public void SaveCustomization()
    {
        UserModel user = UserService.GetUser();

        // Save locally
        user.customization.suit = customizationModel.suit;
        user.customization.emote = customizationModel.emote;
        user.customization.head = customizationModel.head;
        user.customization.trail = customizationModel.trail;
        user.customization.projectile = customizationModel.projectile;

        // Save to backend
        user.customization.suitId = user.customization.suit.id;
        user.customization.emoteId = user.customization.emote.id;
        user.customization.headId = user.customization.head.id;
        user.customization.trailId = user.customization.trail.id;
        user.customization.projectileId = user.customization.projectile.id;


        UserService.SetEquippedCustomization(user.customization);
    }

    #endregion

    #region customization apply methods
    /// <summary>
    /// Re-applying the same asset returns right away, so nothing on the rig is rebuilt. Otherwise
    /// the old suit meshes and suit effects are cleared from the rig before the new ones are built.
    /// </summary>
    private void ApplyCustomizationData(SuitCustomizationData data)
    {
        if(data == null || customizationModel.suit == data)
        {
            return;
        }

        customizationModel.suit = data;
        customizationModel.suit.Rarity = CustomizationHelper.GetCustomizationRarity(data.id);

        CustomizationHelper.UpdateCustomizationStat(data.id);

        rig.ClearRigObjects(CharacterRig.RigObjectType.Suit);
        rig.ClearRigObjects(CharacterRig.RigObjectType.SuitEffect);

        Transform rigTransform = null;

        // Create and add new mesh from selected LODsuit
        for(int lodLevel = 0; lodLevel < data.lods.Length; lodLevel++)
        {
            if(data.lods[lodLevel] != null)
            {
                SkinnedMeshRenderer skinnedMesh = data.lods[lodLevel];
                // The asset's materials are set on the source renderer before it is passed to
                // MeshRigger.ApplyToRig.
                skinnedMesh.materials = data.materials;

                // Create in rig
                GameObject rigged = MeshRigger.ApplyToRig(skinnedMesh, rig.root);
                // After the loop this holds the last rigged LOD. Custom objects whose bone is None
                // are parented to it.
                rigTransform = rigged.transform;

                // Change Renderer properties
                Renderer suitRenderer = rigged.GetComponent<Renderer>();
                // Light probes are sampled at this component's transform, and shadows and motion
                // vectors are turned off for the suit mesh.
                suitRenderer.probeAnchor = transform;
                suitRenderer.receiveShadows = false;
                suitRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                suitRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

                // Add Rigobject with this mesh and add it to the rig
                ApplyColor(suitRenderer.materials, tint);
                this.rig.RegisterObject(CharacterRig.RigObjectType.Suit, new CharacterRig.RigObject(rigged));
                this.rig.AddToLOD(suitRenderer, lodLevel, this.rig.suitRendererIndex);

                // Add to rig again to all LODs below this
                if((lodLevel + 1) < this.rig.lodLevels)
                {
                    for(int i = lodLevel+1; i < this.rig.lodLevels; i++)
                    {
                        this.rig.AddToLOD(suitRenderer, i, this.rig.suitRendererIndex);
                    }
                }
            }
        }

        // The head paired with this suit loads asynchronously, so it may arrive after this method
        // returns; it is skipped if another head or suit was applied in the meantime.
        string headId = CustomizationHelper.GetHeadCustomizationForId(data.id);
        // This takes a snapshot of the counter. For example, if it is 4 here and a head is applied
        // before the load finishes, the counter becomes 5 and the callback's comparison against 4
        // drops the suit's head. The callback also requires this suit to still be equipped.
        int expectedHeadRequest = headRequestCount;

        CustomizationHelper.LoadCustomizationAsset<HeadCustomizationData>(headId, null, (success, customizationData) =>
        {
            if(success && headRequestCount == expectedHeadRequest && customizationModel.suit == data)
            {
                ApplyCustomizationData(customizationData);
            }
        });

        // This runs once, after every LOD mesh is in place and before the custom objects attach.
        rig.RebindAnimator();

        // Apply the custom objects
        ApplyCustomObjects(CharacterRig.RigObjectType.Suit, data, rigTransform);
    }

    private void ApplyCustomizationData(HeadCustomizationData data)
    {
        // The increment comes before the null and repeat checks. Any head request, even a no-op
        // one, therefore cancels a pending suit head load.
        headRequestCount++;
        if(data == null || customizationModel.head == data)
        {
            return;
        }

        customizationModel.head = data;
        customizationModel.head.Rarity = CustomizationHelper.GetCustomizationRarity(data.id);

        CustomizationHelper.UpdateCustomizationStat(data.id);

        // Only Head rig objects are cleared; suit meshes and suit effects stay in place.
        rig.ClearRigObjects(CharacterRig.RigObjectType.Head);

        Transform rigTransform = null;

        SkinnedMeshRenderer headRenderer = new SkinnedMeshRenderer();
        // Create and add new mesh from selected LODhead
        for(int lod = 0; lod < data.lods.Length; lod++)
        {
            if(data.lods[lod] != null && data.lods[lod] != null)
            {
                SkinnedMeshRenderer r = data.lods[lod];
                r.materials = data.materials;

                // Create in rig
                GameObject rigged = MeshRigger.ApplyToRig(r, rig.root);
                rigTransform = rigged.transform;

                // Change Renderer properties
                headRenderer = rigged.GetComponent<SkinnedMeshRenderer>();
                headRenderer.probeAnchor = transform;
                headRenderer.receiveShadows = false;
                headRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                headRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

                // Add Rigobject with this mesh and add it to the rig
                ApplyColor(headRenderer.materials, tint);
                this.rig.RegisterObject(CharacterRig.RigObjectType.Head, new CharacterRig.RigObject(rigged));
                // This is the same LOD fill as the suit. The renderer is added at its own level
                // and every higher-numbered level, in the head renderer slot.
                this.rig.AddToLOD(headRenderer, lod, this.rig.headRendererIndex);

                // Add to rig again to all LODs below this
                if((lod + 1) < this.rig.lodLevels)
                {
                    for(int i = lod+1; i < this.rig.lodLevels; i++)
                    {
                        this.rig.AddToLOD(headRenderer, i, this.rig.headRendererIndex);
                    }
                }
            }
        }

        rig.RebindAnimator();

        // Apply the custom objects
        ApplyCustomObjects(CharacterRig.RigObjectType.Head, data, rigTransform);
    }

    /// <summary>
    /// The same mesh and materials go on the closeup projectileMesh and, when it is assigned, on
    /// projectileMeshIngame. A MeshFilter or MeshRenderer is added if one is missing. Only the
    /// in-game copy receives the tint.
    /// </summary>
    private void ApplyCustomizationData(ProjectileCustomizationData data)
    {
        if(data == null || customizationModel.projectile == data)
        {
            return;
        }

        customizationModel.projectile = data;
        customizationModel.projectile.Rarity = CustomizationHelper.GetCustomizationRarity(data.id);

        CustomizationHelper.UpdateCustomizationStat(data.id);

        MeshFilter filter = projectileMesh.GetComponent<MeshFilter>();
        if(!filter)
        {
            filter = projectileMesh.AddComponent<MeshFilter>();
        }

        MeshRenderer renderer = projectileMesh.GetComponent<MeshRenderer>();
        if(!renderer)
        {
            renderer = projectileMesh.AddComponent<MeshRenderer>();
        }

        filter.sharedMesh = data.mesh;
        renderer.materials = data.materials;

        renderer.probeAnchor = transform;
        renderer.receiveShadows = false;
        renderer.shadowCastingMode =  UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

        // The closeup mesh follows the rig's hidden state; the in-game mesh's active state is left
        // as it is.
        projectileMesh.gameObject.SetActive(!rig.Hidden);

        if(projectileMeshIngame != null)
        {
            filter = projectileMeshIngame.GetComponent<MeshFilter>();
            if(!filter)
            {
                filter = projectileMeshIngame.AddComponent<MeshFilter>();
            }

            renderer = projectileMeshIngame.GetComponent<MeshRenderer>();
            if(!renderer)
            {
                renderer = projectileMeshIngame.AddComponent<MeshRenderer>();
            }

            filter.sharedMesh = data.mesh;
            renderer.materials = data.materials;

            renderer.probeAnchor = transform;
            renderer.receiveShadows = false;
            renderer.shadowCastingMode =  UnityEngine.Rendering.ShadowCastingMode.Off;
            renderer.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

            ApplyColor(renderer.materials, tint);
        }
    }

    private void ApplyCustomizationData(TrailCustomizationData data)
    {
        // When no projectileTrail is assigned, this returns before the model is updated, so the
        // trail slot keeps its previous asset.
        if(data == null || customizationModel.trail == data || !projectileTrail)
        {
            return;
        }

        customizationModel.trail = data;
        customizationModel.trail.Rarity = CustomizationHelper.GetCustomizationRarity(data.id);

        CustomizationHelper.UpdateCustomizationStat(data.id);

        TrailRenderer trailRenderer = projectileTrail.GetComponent<TrailRenderer>();
        if(trailRenderer)
        {
            // An asset with no materials disables the trail instead of keeping the previous look.
            // Otherwise trailLength becomes TrailRenderer.time, the number of seconds each point
            // stays on the trail.
            if(data.materials == null || data.materials.Length == 0)
            {
                trailRenderer.enabled = false;
            }
            else
            {
                trailRenderer.enabled = true;
                trailRenderer.materials = data.materials;
                trailRenderer.time = data.trailLength;
            }
        }

        // Only the first SpriteSheetAnimator on the trail object is reconfigured. Reset runs
        // before the new rows, columns and fps are set, and SetupMaterial runs after them.
        SpriteSheetAnimator[] animators = projectileTrail.GetComponents<SpriteSheetAnimator>();
        if (animators != null && animators.Length > 0)
        {
            animators[0].Reset();
            animators[0].m_rows = data.animationSheetRows;
            animators[0].m_columns = data.animationSheetColumns;
            animators[0].fps = data.updatesPerSecond;
            animators[0].SetupMaterial();
        }

        // Remove all the older custom objects
        foreach(Transform t in projectileTrail.transform)
        {
            rig.RemoveRigObject(CharacterRig.RigObjectType.CustomObject, new CharacterRig.RigObject(t.gameObject));
        }

        // Apply the custom objects
        ApplyCustomObjects(CharacterRig.RigObjectType.CustomObject, data, projectileTrail.transform);
    }

    private void ApplyCustomizationData(EmoteCustomizationData data)
    {
        // An asset without an animation clip is ignored, and the previous emote and its objects
        // stay in place.
        if(data == null || customizationModel.emote == data || data.emote == null)
        {
            return;
        }

        // Remove all the older custom emote objects
        rig.ClearRigObjects(CharacterRig.RigObjectType.EmoteObject);

        customizationModel.emote = data;
        customizationModel.emote.Rarity = CustomizationHelper.GetCustomizationRarity(data.id);

        CustomizationHelper.UpdateCustomizationStat(data.id);

        // The clip is handed to the rig under the name "Emote"; triggerEmote in Update plays it
        // through rig.TriggerEmote.
        rig.SetAnimationClip("Emote", data.emote);

        // Apply the custom objects
        ApplyCustomObjects(CharacterRig.RigObjectType.EmoteObject, data, null);
    }
    #endregion

    // Helper methods

    private void ApplyCustomObjects(CharacterRig.RigObjectType type, CustomizationData data, Transform parent)
    {
        // A null or empty list does nothing. Otherwise each entry is added on its own, so a
        // skipped entry does not stop the rest.
        if(data.customObjects == null || data.customObjects.Length == 0)
        {
            return;
        }

        foreach(CustomizationData.CustomObject item in data.customObjects)
        {
            AddCustomObject(type, item, parent);
        }
    }

    private GameObject AddCustomObject(CharacterRig.RigObjectType type, CustomizationData.CustomObject item, Transform parent)
    {
        if(item.customObject == null)
        {
            return null;
        }

        // A named bone takes priority over parent. The given parent is used only when the bone is
        // None, and if both are absent there is nowhere to attach the object.
        if(parent == null && item.bone == CharacterRig.Bones.None)
        {
            Debug.LogWarning("Unable to add custom object, parent was null and bone was set to None");
            return null;
        }

        Transform spawn = parent;
        // Abuse the fact that bone is None can only happen when attaching to the projectiles
        if(item.bone != CharacterRig.Bones.None)
        {
            spawn = rig.GetBone(item.bone);
        }

        // If no spawn transform was found, nothing is instantiated and null is returned.
        if(spawn)
        {
            GameObject go = Instantiate(item.customObject) as GameObject;
            // Setting parent keeps the world position, so the local position, rotation and scale
            // written next decide the final placement relative to the bone.
            go.transform.parent = spawn;

            Quaternion quat = Quaternion.identity;
            // The Euler angles come from the asset in degrees. For example, (0, 90, 0) turns the
            // object a quarter turn about the bone's local Y axis.
            quat.eulerAngles = item.rotation;
            go.transform.localPosition = item.position;
            go.transform.localRotation = quat;
            go.transform.localScale = item.scale;

            // Set the materials for non emote effect objects
            if(item.materials != null && item.materials.Length > 0)
            {
                MeshRenderer renderer = go.GetComponent<MeshRenderer>();
                if(renderer)
                {
                    renderer.materials = item.materials;
                    ApplyColor(renderer.materials, tint);
                }
            }

            // Add the disabled objects to the rig
            CharacterRig.RigObject rigObject = new CharacterRig.RigObject(go, item.customAudio);
            // Normal objects are shown and registered under the caller's type. EmoteEffect and
            // EmoteObject objects start hidden and go to the SuitEffect and EmoteObject lists,
            // whatever type the caller passed. Any other Type value leaves the object instantiated
            // and parented but unregistered.
            switch(item.type)
            {
                case CustomizationData.CustomObject.Type.Normal:
	                rigObject.gameObject.SetActive( true );
	                rig.RegisterObject(type, rigObject);
                    break;
                case CustomizationData.CustomObject.Type.EmoteEffect:
                    rigObject.gameObject.SetActive(false);
                    rig.RegisterObject(CharacterRig.RigObjectType.SuitEffect, rigObject);
                    break;
                case CustomizationData.CustomObject.Type.EmoteObject:
                    rigObject.gameObject.SetActive(false);
                    rig.RegisterObject(CharacterRig.RigObjectType.EmoteObject, rigObject);
                    break;
                default:
                    break;
            }

            return go;
        }

        return null;
    }
    
    /// <summary>
    /// Each array and renderer overload skips null or empty input and forwards every element to the
    /// per-material overload.
    /// </summary>
    public void ApplyColor(Renderer[] renderers, Color color)
    {
        if(renderers == null || renderers.Length == 0)
        {
            return;
        }

        for(int i = 0; i < renderers.Length; i++)
        {
            ApplyColor(renderers[i], color);
        }
    }

    public void ApplyColor(Renderer renderer, Color color)
    {
        if(renderer == null)
        {
            return;
        }

        // Renderer.materials returns the renderer's own material instances, so tinting here does
        // not change shared material assets.
        Material[] mats = renderer.materials;
        if(mats == null || mats.Length == 0)
        {
            return;
        }

        for(int i = 0; i < mats.Length; i++)
        {
            ApplyColor(mats[i], color);
        }
    }

    public void ApplyColor(Material[] materials, Color color)
    {
        if(materials == null || materials.Length == 0)
        {
            return;
        }

        for(int i = 0; i < materials.Length; i++)
        {
            ApplyColor(materials[i], color);
        }
    }

    /// <summary>
    /// A null material is ignored. Otherwise the tint alpha picks the blend setup, and the color is
    /// written after either branch.
    /// </summary>
    public void ApplyColor(Material material, Color color)
    {
        if(material == null)
        {
            return;
        }

        // transparent (one cannot verify for colors set per character)
        if(color.a < 1.0f)
        {
            material.SetFloat("_Mode", 2.0f);
            material.SetInt("_SrcBlend", 5);
            material.SetInt("_DstBlend", 10);
            material.SetInt("_ZWrite", 0);
            material.EnableKeyword("_ALPHABLEND_ON");
            material.EnableKeyword("_SPECULARHIGHLIGHTS_OFF");
            material.EnableKeyword("_GLOSSYREFLECTIONS_OFF");
            material.DisableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            material.DisableKeyword("_SPECGLOSSMAP");
            material.renderQueue = 3000;
        }
        else
        {
            // Solid material settings
            material.SetFloat("_Mode", 0.0f);
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
            material.SetInt("_ZWrite", 1);
            material.DisableKeyword("_ALPHABLEND_ON");
            material.DisableKeyword("_ALPHATEST_ON");
            material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            material.DisableKeyword("_SPECGLOSSMAP");
            material.DisableKeyword("_SPECULARHIGHLIGHTS_OFF");
            material.DisableKeyword("_GLOSSYREFLECTIONS_OFF");

            // A renderQueue of -1 makes the material fall back to its shader's own queue again.
            material.renderQueue = -1;
        }

        // Because the color is set in both branches, its alpha reaches the shader even on the
        // opaque setup.
        material.SetColor("_Color", color);
    }

        /// <summary>
        /// Empty (null) slots are skipped.
        /// </summary>
        public bool IsEquipped(string id)
        {
            // The first check looks for an exact id match in any of the five slots.
            if((Suit != null && Suit.id == id) || (Head != null && Head.id == id) || (Projectile != null && Projectile.id == id) || (Trail != null && Trail.id == id) || (Emote != null && Emote.id == id))
            {
                return true;
            }

            // Check if the id is a default variant to check if the category is equipped,
            // since the customization model has the specific id. So the second check might
            // result in a false positive if the default variant is checked whereas the customization
            // has a non-standard one equipped.
            if(CustomizationHelper.GetVariantFromID(id) == "V000")
            {
                // The id of each equipped non-null slot is reduced to its category with the same
                // helper before the comparison.
                string category = CustomizationHelper.GetCategoryFromID(id);
                if((Suit != null && category == CustomizationHelper.GetCategoryFromID(Suit.id)) ||
                   (Head != null && category == CustomizationHelper.GetCategoryFromID(Head.id)) ||
                   (Projectile != null && category == CustomizationHelper.GetCategoryFromID(Projectile.id)) ||
                   (Trail != null && category == CustomizationHelper.GetCategoryFromID(Trail.id)) ||
                   (Emote != null && category == CustomizationHelper.GetCategoryFromID(Emote.id)))
                {
                    return true;
                }
            }

            return false;
        }

    #region properties
    /// <summary>
    /// The getter returns null when customizationModel is null. Assigning the current value or null
    /// does nothing, because the private apply method ignores null.
    /// </summary>
    public SuitCustomizationData Suit
    {
        get
        {
            if(customizationModel != null)
            {
                return customizationModel.suit;
            }
            else
            {
                return null;
            }
        }
        // The setter reads customizationModel without a null check, unlike the getter.
        set
        {
            if(customizationModel.suit != value)
            {
                ApplyCustomizationData(value);
            }
        }
    }


    /// <summary>
    /// Unlike the other setters, assigning a different head, even null, increments headRequestCount
    /// and so cancels a pending suit head.
    /// </summary>
    public HeadCustomizationData Head
    {
        get
        {
            if(customizationModel != null)
            {
                return customizationModel.head;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if(customizationModel.head != value)
            {
                ApplyCustomizationData(value);
            }
        }
    }


    public ProjectileCustomizationData Projectile
    {
        get
        {
            if(customizationModel != null)
            {
                return customizationModel.projectile;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if(customizationModel.projectile != value)
            {
                ApplyCustomizationData(value);
            }
        }
    }

    public TrailCustomizationData Trail
    {
        get
        {
            if(customizationModel != null)
            {
                return customizationModel.trail;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if(customizationModel.trail != value)
            {
                ApplyCustomizationData(value);
            }
        }
    }
    
    public EmoteCustomizationData Emote
    {
        get
        {
            if(customizationModel != null)
            {
                return customizationModel.emote;
            }
            else
            {
                return null;
            }
        }
        set
        {
            if(customizationModel.emote != value)
            {
                ApplyCustomizationData(value);
            }
        }
    }

    #endregion

    #region monobehaviour methods
    /// <summary>
    /// The debug flags are checked each frame. updateCustomization is only reset, while
    /// triggerEmote fires one emote and then clears itself.
    /// </summary>
    private void Update()
    {
        if(updateCustomization)
        {
            updateCustomization = false;
        }

        if(triggerEmote)
        {
            rig.TriggerEmote();
            triggerEmote = false;
        }
    }
    #endregion

}
