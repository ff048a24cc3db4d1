/*
 * Drives an animated character by keeping a per-category registry of spawned objects (heads,
 * suits, effects, custom and emote objects) and toggling their renderers together. It also
 * forwards parameter and playback calls to the Animator, most of them only when the Animator is
 * assigned and initialized. Objects enter through RegisterObject, which applies the current hidden
 * state at once, and leave through RemoveRigObject or ClearRigObjects, which destroy their
 * GameObjects. TriggerEmote hides emote objects and fires the Emote trigger, and ShowEmoteObject
 * and HideEmoteObject toggle those objects by 1-based index. Bones are found by name in a
 * dictionary built from the root hierarchy on the first GetBone call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterRig : MonoBehaviour
{
    /// <summary>
    /// GetBone(Bones) looks bones up by the member's ToString name, so each member name has to
    /// equal a transform name under root for the lookup to succeed.
    /// </summary>
    public enum Bones
    {
        Hips,
        LeftUpLeg,
        LeftLeg,
        LeftFoot,
        LeftToeBase,
        RightUpLeg,
        RightLeg,
        RightFoot,
        RightToeBase,
        Spine,
        Spine1,
        Spine2,
        Neck,
        LeftShoulder,
        LeftArm,
        LeftForeArm,
        LeftHand,
        RightShoulder,
        RightArm,
        RightForeArm,
        RightHand,
        Head,
        Jaw,
        LeftEye,
        RightEye,
        None
    }

    public enum RigObjectType
    {
        Head,
        Suit,
        SuitEffect,
        CustomObject,
        EmoteObject
    }
    /// <summary>
    /// Caches the Renderer found on the root GameObject at construction. Show and Hide flip only
    /// that renderer's enabled flag, leave the GameObject's active state alone, and do nothing when
    /// no Renderer was found. Copies of the struct share the same references, so hiding a copy
    /// hides the object.
    /// </summary>
    public struct RigObject
    {
        public GameObject gameObject;
        public AudioClip audioClip;
        private Renderer renderer;

        public RigObject(GameObject gameObject)
        {
            this.gameObject = gameObject;
            audioClip = null;
            renderer = gameObject.GetComponent<Renderer>();
        }
        public RigObject(GameObject gameObject, AudioClip audioClip)
        {
            this.gameObject = gameObject;
            this.audioClip = audioClip;
            renderer = gameObject.GetComponent<Renderer>();
        }
        public void Show()
        {
            if (renderer != null)
            {
                renderer.enabled = true;
            }
        }
        public void Hide()
        {
            if (renderer != null)
            {
                renderer.enabled = false;
            }
        }
    }
    #region Public Variables

    [Tooltip("The root of the character rig")]
    public Transform root;

    [Tooltip("The character animator")]
    [SerializeField]
    private Animator animator;

    [Tooltip("The LODGroup to customize")]
    public LODGroup lodGroup;

    public ManualRotator projectileRotator;

    public CharacterCustomization customization;

    [HideInInspector]
    public int headRendererIndex = 1;

    [HideInInspector]
    public int suitRendererIndex = 0;

    public int lodLevels = 2;

    public bool disableEmoteVoice = false;

    #endregion

    #region Private Variables

    private AnimatorOverrideController currentOverride;

    private Vector3 currentAimDirection = Vector3.zero;

    private bool objectsHidden = false;

    /// <summary>
    /// Holds one list per category; a key exists only after the first registration of that type and
    /// is dropped by ClearRigObjects(type).
    /// </summary>
    private Dictionary<RigObjectType, List<RigObject>> rigObjects = new Dictionary<RigObjectType, List<RigObject>>();
    #endregion
    public void Show()
    {
        Hidden = false;
    }

    public void Hide()
    {
        Hidden = true;
    }

    /// <summary>
    /// Setting the property walks every registered list except SuitEffect. Assigning the value it
    /// already holds does nothing, so renderers changed elsewhere are not re-synced until the value
    /// actually flips.
    /// </summary>
    public bool Hidden
    {
        get
        {
            return objectsHidden;
        }
        set
        {
            if (value != objectsHidden)
            {
                if (rigObjects != null && rigObjects.Count > 0)
                {
                    foreach (KeyValuePair<RigObjectType, List<RigObject>> pair in rigObjects)
                    {
                        // Suit effects are skipped here and in RegisterObject, so their visibility
                        // is left to whatever else controls them.
                        if (pair.Key != RigObjectType.SuitEffect)
                        {
                            if (pair.Value != null && pair.Value.Count > 0)
                            {
                                foreach (RigObject o in pair.Value)
                                {
                                    if (value)
                                    {
                                        o.Hide();
                                    }
                                    else
                                    {
                                        o.Show();
                                    }
                                }
                            }
                        }
                    }
                }
                objectsHidden = value;
            }
        }
    }

    /// <summary>
    /// Duplicates are allowed: the same RigObject registered twice appears twice in its list.
    /// </summary>
    public void RegisterObject(RigObjectType type, RigObject source)
    {
        if (rigObjects.ContainsKey(type))
        {
            rigObjects[type].Add(source);
        }
        else
        {
            rigObjects.Add(type, new List<RigObject>() { source });
        }

        // A newly registered object takes on the rig's current hidden state, so a rig hidden
        // before its parts spawn stays hidden.
        if (type != RigObjectType.SuitEffect)
        {
            if (Hidden)
            {
                source.Hide();
            }
            else
            {
                source.Show();
            }
        }
    }

    public void RemoveRigObject(RigObjectType type, RigObject target)
    {
        List<RigObject> objs = null;
        // Contains and Remove compare RigObject structs by value, so a match needs the same
        // GameObject, AudioClip and cached Renderer. Only the first match is removed and
        // destroyed, and an absent target is ignored.
        if (rigObjects.TryGetValue(type, out objs) && objs != null && objs.Count > 0)
        {
            if (objs.Contains(target))
            {
                objs.Remove(target);
                GameObject.Destroy(target.gameObject);
            }
        }
    }

    public void ClearRigObjects(RigObjectType type)
    {
        List<RigObject> objs = null;
        if (rigObjects.TryGetValue(type, out objs) && objs != null && objs.Count > 0)
        {
            foreach (RigObject o in objs)
            {
                GameObject.Destroy(o.gameObject);
            }
            // The whole key is removed, so GetRigObjects(type) returns null afterwards until that
            // type is registered again.
            rigObjects.Remove(type);
        }
    }

    public void ClearRigObjects()
    {
        foreach (KeyValuePair<RigObjectType, List<RigObject>> pair in rigObjects)
        {
            if (pair.Value != null && pair.Value.Count > 0)
            {
                foreach (RigObject o in pair.Value)
                {
                    GameObject.Destroy(o.gameObject);
                }
            }
        }
        rigObjects.Clear();
    }

    /// <summary>
    /// Returns a new array copied from the list, or null rather than an empty array when the type
    /// has no entries.
    /// </summary>
    public RigObject[] GetRigObjects(RigObjectType type)
    {
        List<RigObject> objects = new List<RigObject>();
        foreach (KeyValuePair<RigObjectType, List<RigObject>> pair in rigObjects)
        {
            if (pair.Key == type)
            {
                if (pair.Value != null && pair.Value.Count > 0)
                {
                    return pair.Value.ToArray();
                }
            }
        }
        return null;
    }

    public void SetDirection(Vector3 direction)
    {
        if (animator && animator.isInitialized)
        {
            // Only the x and y components reach the animator; direction.z is not used.
            animator.SetFloat("AimX", direction.x);
            animator.SetFloat("AimY", direction.y);
        }
    }

    public void SetBool(string name, bool value)
    {
        if (animator && animator.isInitialized)
        {
            animator.SetBool(name, value);
        }
    }

    public void SetTrigger(string name)
    {
        if (animator && animator.isInitialized)
        {
            animator.SetTrigger(name);
        }
    }

    public void SetFloat(string name, float value)
    {
        if (animator && animator.isInitialized)
        {
            animator.SetFloat(name, value);
        }
    }

    /// <summary>
    /// Speed 0 freezes every layer in place; ResumeAnimation sets the speed back, to 1 by default.
    /// </summary>
    public void PauseAnimation()
    {
        animator.speed = 0;
    }

    public void ResumeAnimation()
    {
        ResumeAnimation(1f);
    }

    public void ResumeAnimation(float speed)
    {
        animator.speed = speed;
    }

    public void PlayAnimation(string name)
    {
        PlayAnimation(name, 0, 0f);
    }

    public void PlayAnimation(string name, float normalizedTime)
    {
        PlayAnimation(name, 0, normalizedTime);
    }

    /// <summary>
    /// Hashes the state name so every overload ends in the same Play call with a hash, layer and
    /// normalized time.
    /// </summary>
    public void PlayAnimation(string name, int layer, float normalizedTime)
    {
        PlayAnimation(Animator.StringToHash(name), layer, normalizedTime);
    }

    public void PlayAnimation(int stateNameHash, int layer, float normalizedTime = 0f)
    {
        if (animator && animator.isInitialized)
        {
            animator.Play(stateNameHash, layer, normalizedTime);
        }
    }

    public void RandomizePlaybackPosition()
    {
        if (animator && animator.isInitialized)
        {
            float randomTime = UnityEngine.Random.Range(0f, 1f);

            // Update(0) evaluates the animator without advancing time, so the state info read
            // below reflects the states the controller is in now.
            animator.Update(0);
            AnimatorStateInfo[] layerInfo = new AnimatorStateInfo[animator.layerCount];
            // The same random time is used on every layer, keeping the layers in phase; for
            // example, randomTime 0.4 starts each layer's current state 40% through. The array
            // serves only for its length.
            for (int i = 0; i < layerInfo.Length; i++)
            {
                PlayAnimation(animator.GetCurrentAnimatorStateInfo(i).shortNameHash, i, randomTime);
            }

        }
    }

    public void TriggerEmote(float delay)
    {
        // Cancelling first drops any emote still pending, so repeated calls restart the delay
        // instead of queuing several triggers.
        CancelInvoke("TriggerEmote");
        Invoke("TriggerEmote", delay);
    }

    /// <summary>
    /// Returns the emote clip length in seconds, or -1 when the animator is not ready or no emote
    /// is assigned. If layer 0 is already in the Emote state, it returns the length without firing
    /// the trigger again, so a running emote is not restarted.
    /// </summary>
    public float TriggerEmote()
    {
        if (animator && animator.isInitialized && customization.customizationModel.emote != null)
        {
            if (animator.GetCurrentAnimatorStateInfo(0).IsName("Emote"))
            {
                return customization.customizationModel.emote.emote.length;
            }
            else
            {
                // Index 0 hides every emote object before the trigger fires, so the emote starts
                // with none of them visible.
                HideEmoteObject(0);
                HideSuitEffect();
                SetTrigger("Emote");
                return customization.customizationModel.emote.emote.length;
            }
        }
        return -1f;
    }

    public void TriggerEmoteAudio()
    {
        // The flag mutes only this voice clip; the emote animation and the emote objects' sound
        // effects are unaffected.
        if (!disableEmoteVoice)
        {
            AudioManager.PlayVoiceClip(customization.customizationModel.emote.emoteAudioClip);
        }
    }

    public float GetAnimationTime()
    {
        return 0f;
    }

    public void ShowSuitEffect()
    {
    }

    public void HideSuitEffect()
    {
    }

    /// <summary>
    /// Index 0 means all objects, and indexes 1 to Count address one object each: index 2 shows
    /// EmoteObjects[1]. Any other index does nothing. Showing all activates every object and plays
    /// each one's clip even if it was already active, while a single index plays its clip only when
    /// the object was inactive.
    /// </summary>
    public void ShowEmoteObject(int index = 0)
    {
        List<RigObject> EmoteObjects = null;
        if (rigObjects.TryGetValue(RigObjectType.EmoteObject, out EmoteObjects) && EmoteObjects != null && EmoteObjects.Count > 0)
        {
            //Show mesh
            if (index == 0)
            {
                Debug.Log("ShowEmoteObject show all objects");
                foreach (RigObject o in EmoteObjects)
                {
                    o.gameObject.SetActive(true);
                    AudioManager.PlaySFXClip(o.audioClip);
                }
            }
            else if (index >= 1 && index <= EmoteObjects.Count)
            {
                RigObject o = EmoteObjects[index - 1];
                if (o.gameObject.activeSelf == false)
                {
                    Debug.Log("ShowEmoteObject with index: " + (index - 1) + "(" + o.gameObject.name + ")");
                    o.gameObject.SetActive(true);
                    AudioManager.PlaySFXClip(o.audioClip);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same 1-based indexing as ShowEmoteObject. It changes SetActive rather than the
    /// renderer flags used by Hidden, so it works apart from the rig's hidden state.
    /// </summary>
    public void HideEmoteObject(int index = 0)
    {
        List<RigObject> EmoteObjects = null;
        if (rigObjects.TryGetValue(RigObjectType.EmoteObject, out EmoteObjects) && EmoteObjects != null && EmoteObjects.Count > 0)
        {
            //Hide mesh
            if (index == 0)
            {
                Debug.Log("HideEmoteObject hide all objects");
                foreach (RigObject o in EmoteObjects)
                {
                    o.gameObject.SetActive(false);
                }
            }
            else if (index >= 1 && index <= EmoteObjects.Count)
            {
                RigObject o = EmoteObjects[index - 1];
                if (o.gameObject.activeSelf == true)
                {
                    Debug.Log("HideEmoteObject with index: " + (index - 1) + "(" + o.gameObject.name + ")");
                    o.gameObject.SetActive(false);
                }
            }
        }
    }

    public void ShowProjectile()
    {
        // Both the customization and its projectile mesh are checked, so the call is ignored until
        // the customization provides a mesh.
        if (customization && customization.projectileMesh)
        {
            customization.projectileMesh.SetActive(true);
        }
    }

    public void HideProjectile()
    {
        if (customization && customization.projectileMesh)
        {
            customization.projectileMesh.SetActive(false);
        }
    }

    /// <summary>
    /// Wraps whatever controller is current in a new override on each call, so successive calls
    /// stack overrides and earlier replacements stay in effect; the indexer key is the name of the
    /// clip being replaced. Rebind then resets the animator, so playback restarts from the default
    /// state.
    /// </summary>
    public void SetAnimationClip(string name, AnimationClip clip)
    {
        AnimatorOverrideController controller = new AnimatorOverrideController(animator.runtimeAnimatorController);
        controller.name = "Customized controller";
        controller[name] = clip;
        animator.runtimeAnimatorController = controller;
        animator.Rebind();
    }

    /// <summary>
    /// Reuses one cached override controller pointed at the innermost base controller from
    /// GetActiveController, rather than nesting a new override the way SetAnimationClip does.
    /// </summary>
    public void SetAnimationClipOld(string name, AnimationClip clip)
    {
        if (!currentOverride)
            currentOverride = new AnimatorOverrideController();
        AnimatorOverrideController overrideController = currentOverride;
        overrideController.name = "Customized controller";
        overrideController.runtimeAnimatorController = GetActiveController();
        animator.Update(0);
        overrideController[name] = clip;
        animator.Update(0);
        animator.runtimeAnimatorController = overrideController;

        currentOverride = overrideController;
    }

    /// <summary>
    /// Follows nested overrides down to the first controller that is not an override; with override
    /// A over override B over base C, it returns C.
    /// </summary>
    private RuntimeAnimatorController GetActiveController()
    {
        RuntimeAnimatorController activeController = animator.runtimeAnimatorController;
        AnimatorOverrideController overrideController = activeController as AnimatorOverrideController;
        while (overrideController != null)
        {
            activeController = overrideController.runtimeAnimatorController;
            overrideController = activeController as AnimatorOverrideController;
        }
        return activeController;
    }

    /// <summary>
    /// Saves each layer's current state and normalized time, lets Rebind reset the animator, then
    /// replays each state at its saved time so the animation carries on instead of restarting.
    /// </summary>
    public void RebindAnimator()
    {
        AnimatorStateInfo[] layerInfo = new AnimatorStateInfo[animator.layerCount];
        for (int i = 0; i < layerInfo.Length; i++)
        {
            layerInfo[i] = animator.GetCurrentAnimatorStateInfo(i);
        }
        animator.Rebind();
        for (int i = 0; i < layerInfo.Length; i++)
        {
            PlayAnimation(layerInfo[i].shortNameHash, i, layerInfo[i].normalizedTime);
        }
    }

    /// <summary>
    /// Puts renderer in slot lodIndex of the LOD at index level, then writes the array back with
    /// SetLODs, because the array from GetLODs is not live. The new renderer array has two slots,
    /// so a LOD holding more than two renderers or a lodIndex outside 0 to 1 throws
    /// IndexOutOfRangeException, which is thrown again to the caller.
    /// </summary>
    public void AddToLOD(Renderer renderer, int level, int lodIndex)
    {
        try
        {
            UnityEngine.LOD[] lods = lodGroup.GetLODs();

            // Copy existing renderers and add the new one
            Renderer[] newRenderers = new Renderer[2];
            for (int i = 0; i < lods[level].renderers.Length; i++)
            {
                newRenderers[i] = lods[level].renderers[i];
            }
            newRenderers[lodIndex] = renderer;

            // Assign new renderers
            lods[level].renderers = newRenderers;

            // Update LODs
            lodGroup.SetLODs(lods);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Maps transform names to transforms and is filled on first use; it includes root itself,
    /// because GetComponentsInChildren also returns the caller's own transform.
    /// </summary>
    Dictionary<string, Transform> bones;

    public Transform GetBone(string bone)
    {
        // Builds the map on the first lookup; a name not in the map returns null rather than
        // throwing.
        if (bones == null || bones.Count == 0)
        {
            BuildBoneDictionary();
        }

        Transform result;
        if (bones.TryGetValue(bone, out result))
        {
            return result;
        }

        return null;
    }

    public Transform GetBone(Bones bone)
    {
        return GetBone(bone.ToString());
    }

    void BuildBoneDictionary()
    {
        if (root == null)
        {
            Debug.LogWarning("No rigRoot set for " + this.name + " bone assignment will not work");
        }

        if (bones == null)
        {
            bones = new Dictionary<string, Transform>();
        }

        //Get a list of every bone
        Transform[] childTransforms = root.GetComponentsInChildren<Transform>();

        //Add all of the bone
        foreach (Transform t in childTransforms)
        {
            try
            {
                // A repeated name makes Add throw, and the exception is logged, so the first
                // transform with that name in hierarchy order is the one kept.
                bones.Add(t.name, t);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public void ApplyColor(Color color)
    {
        // Passes the renderers of every registered category, suit effects included; when none
        // exist, GetRenderers returns null and that null is passed on.
        customization.ApplyColor(GetRenderers(), color);
    }

    public Renderer[] GetRenderers()
    {
        List<Renderer> rendererList = new List<Renderer>();
        if (rigObjects != null && rigObjects.Count > 0)
        {
            foreach (KeyValuePair<RigObjectType, List<RigObject>> pair in rigObjects)
            {
                if (pair.Value != null && pair.Value.Count > 0)
                {
                    foreach (RigObject o in pair.Value)
                    {
                        // Reads the Renderer again instead of using the one cached in RigObject,
                        // so a Renderer added after registration is included.
                        Renderer r = o.gameObject.GetComponent<Renderer>();
                        if (r != null)
                        {
                            rendererList.Add(r);
                        }
                    }
                }
            }
        }
        if (rendererList.Count > 0)
        {
            return rendererList.ToArray();
        }
        return null;
    }
}
