/*
 * Drives a UI preview of the trail customization: a line renderer, a sprite sheet animation and
 * spawned custom objects under trailPreview. It takes the player's trail in Awake. While enabled,
 * it follows customization events for trail assets and the show/hide preview events. currentData
 * keeps the last applied trail so Show can respawn its custom objects after Hide destroys them.
 * Awake and OnEnable both hide it, so the preview starts hidden.
 */
using System.Collections.Generic;
using UnityEngine;

using Backend.Model;
using static Backend.Services;

public class TrailCustomizationPreview : MonoBehaviour
{
    #region Member variables
    public GameObject               previewHolder;
    public GameObject               trailPreview;
    public GameObject               backgroundFade;

    /// <summary>
    /// These are the instances spawned for the current trail; ClearCustomObjects destroys them and
    /// empties the list.
    /// </summary>
    private List<GameObject>        customObjects = new List<GameObject>();
    /// <summary>
    /// This is the last trail applied, and Show respawns its objects when the list is empty.
    /// </summary>
    private TrailCustomizationData  currentData;
    
    #endregion
    
    #region Monobehaviour methods
    public void Awake()
    {
        // Awake runs before OnEnable, so the player's trail is applied before the event
        // subscriptions exist.
        ApplyCustomizationFromCharacter(GameManager.Player);
        
        Hide();
    }

    public void OnEnable()
    {
        Hide();
        
        UIEvents.customizationUpdateEvent += OnCustomizationEvent;
        UIEvents.showTrailCustomizationPreview += OnShowTrailCustomizationPreviewEvent;
    }
    
    public void OnDisable()
    {
        UIEvents.customizationUpdateEvent -= OnCustomizationEvent;
        UIEvents.showTrailCustomizationPreview -= OnShowTrailCustomizationPreviewEvent;
    }
    #endregion

    #region Event listener
    private void OnShowTrailCustomizationPreviewEvent(bool show)
    {
        if(show)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    private void OnCustomizationEvent(CustomizationData data)
    {
        if(data is TrailCustomizationData)
        {
            ApplyCustomization(data as TrailCustomizationData);
        }
    }
    #endregion

    #region Public methods
    public void Show()
    {
        previewHolder.SetActive(true);
        trailPreview.SetActive(true);
        backgroundFade.SetActive(true);

        // Objects are respawned only when none exist, so repeated Show calls do not duplicate
        // them.
        if(customObjects.Count == 0 && currentData != null)
        {
            ApplyCustomObjects(currentData);
        }
    }

    public void Hide()
    {
        previewHolder.SetActive(false);
        trailPreview.SetActive(false);
        backgroundFade.SetActive(false);

        // Hiding destroys the spawned objects; Show spawns them again from the last applied
        // trail.
        ClearCustomObjects();
    }

    public void ApplyCustomizationFromCharacter(MIMCharacterBase character)
    {
        if(!character)
        {
            Debug.LogWarning(name + " trying to apply customization from missing character");
            return;
        }

        ApplyCustomization(character.rig.customization.Trail);
    }

    public void ApplyCustomization(TrailCustomizationData data)
    {
        // A null asset or missing trailPreview returns before currentData changes, so Show keeps
        // using the previous trail.
        if(!data || !trailPreview)
        {
            return;
        }

        Debug.Log("Apply trail preview customization: " + data.id);

        currentData = data;

        // Change line renderer materials
        LineRenderer lineRenderer = trailPreview.GetComponent<LineRenderer>();
        if(lineRenderer)
        {
            // An empty material list hides the line. Unlike the in-game trail, no length is set
            // here.
            if(data.materials == null || data.materials.Length == 0)
            {
                lineRenderer.enabled = false;
            }
            else
            {
                lineRenderer.enabled = true;
                lineRenderer.materials = data.materials;
            }
        }

        // Change sprite sheet animation
        SpriteSheetAnimator spriteSheetAnimator = trailPreview.GetComponent<SpriteSheetAnimator>();
        if(spriteSheetAnimator)
        {
            spriteSheetAnimator.Reset();
            spriteSheetAnimator.m_rows = data.animationSheetRows;
            spriteSheetAnimator.m_columns = data.animationSheetColumns;
            spriteSheetAnimator.fps = data.updatesPerSecond;
            spriteSheetAnimator.SetupMaterial();
        }

        // Clearing before spawning makes a trail switch replace the objects instead of adding to
        // them. This also runs while the preview is hidden, so objects can sit under the inactive
        // trailPreview until the next Hide.
        ClearCustomObjects();
        ApplyCustomObjects(data);
    }

    private void ClearCustomObjects()
    {
        foreach(GameObject go in customObjects)
        {
            GameObject.Destroy(go);
        }

        customObjects.Clear();
    }

    private void ApplyCustomObjects(CustomizationData data)
    {
        if(data.customObjects == null || data.customObjects.Length == 0)
        {
            return;
        }

        foreach(CustomizationData.CustomObject item in data.customObjects)
        {
            AddCustomObject(item);
        }
    }

    /// <summary>
    /// item.bone, item.type and item.materials are not used here. Every object goes under
    /// trailPreview and is made active.
    /// </summary>
    private GameObject AddCustomObject(CustomizationData.CustomObject item)
    {
        if(item.customObject == null)
        {
            return null;
        }

        GameObject go = Instantiate(item.customObject) as GameObject;
        go.transform.parent = trailPreview.transform;
        
        Quaternion quat = Quaternion.identity;
        quat.eulerAngles = item.rotation;
        go.transform.localPosition = item.position;
        go.transform.localRotation = quat;
        go.transform.localScale = item.scale;

        go.SetActive(true);

        List<ParticleSystem> particleSystems = new List<ParticleSystem>();
        particleSystems.AddRange(go.GetComponents<ParticleSystem>());
        // GetComponentsInChildren also returns the root's own components, so root systems are in
        // the list twice and simply get the same values twice.
        particleSystems.AddRange(go.GetComponentsInChildren<ParticleSystem>());

        foreach(ParticleSystem ps in particleSystems)
        {
            // A fixed start speed of 4 and a lifetime of 0.8 seconds override the asset's values
            // for every particle system in the preview.
            ps.startSpeed = 4.0f;
            ps.startLifetime = 0.8f;
        }

        customObjects.Add(go);
        
        return go;
    }
    #endregion
}
