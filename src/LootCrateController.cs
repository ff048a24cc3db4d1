using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using Backend.Model;
using static Backend.Services;

public class LootCrateController : MonoBehaviour {
    #region Public Vars
    public Animator animator;
    public LootCrateButton button;
    public Renderer lootCrateRenderer;
    public Renderer[] aditionalRenderers;
    public Renderer[] lightRenderers;
    public UVAnimator lightStreak1;
    public UVAnimator lightStreak2;
    public OrbController orbController;
    public Transform cameraHolder;
    public Renderer bottomGlow;
    public Animator lootCrateDoors;

    [Header("Animation Curves")]
    public AnimationCurve idleLoopCurve;
    public AnimationCurve chargeLoopCurve;
    public AnimationCurve PopCompleteCurve;

    [Header("Audio")]
    public AudioSource audioSource;
    public AudioClip fall;
    public AudioClip startIdle;
    public AudioClip interact;
    public AudioClip charge;
    public AudioClip chargeLoop;
    public AudioClip pop;

    [Header("Particles")]
    public LootCrateParticleController idleParticles;
    public LootCrateParticleController chargeParticles;
    public LootCrateParticleController popParticles;

    [Header("Textures")]
    public RarityTextureCollection commonTextureCollection;
    public RarityTextureCollection rareTextureCollection;
    public RarityTextureCollection epicTextureCollection;
    public RarityTextureCollection legendaryTextureCollection;
    public RarityTextureCollection tokensTextureCollection;
    public RarityTextureCollection superTokensTextureCollection;
    
    [System.Serializable]
    public class RarityTextureCollection
    {
        public Texture albedo;
        public Color emissiveColor;
        public Color glowColor;
        public Texture specular;
    }

    [Header("Debug")]
    public LootCrateModel.Rarity testRarity = LootCrateModel.Rarity.Common;

    public GameObject TestLevelObject;
    #endregion

    #region Private Vars
    private bool deactivateAtAwake = true;
    private bool _canShowNewLootCrate = true;
    private bool showing = false;
    private bool initialized;
    private bool charging = false;
    private bool chargeAnimationComplete = false;
    private Transform camOrgParent;
    private Material lootCrateMaterial;
    private Material lightMaterial;
    private Tween emissionTween;
    private Tween cameraZoomTween;
    private LootCrateModel data;
    private bool camAtStartPos = false;
    private bool camReseted = true;
    private bool runStartAnimation = true;
    #endregion
    
    #region Events
    public delegate void LootCratePopEvent();
    public static event LootCratePopEvent lootCratePopEvent;
    public void OnLootCratePopEvent()
    {
        if (LootCrateController.lootCratePopEvent != null)
        {
            LootCrateController.lootCratePopEvent();
        }
    }

    public delegate void LootCrateOpenCompleteEvent();
    public static event LootCrateOpenCompleteEvent OnLootCrateOpenComplete;
    public static void LootCrateOpenComplete()
    {
        if (LootCrateController.OnLootCrateOpenComplete != null)
        {
            LootCrateController.OnLootCrateOpenComplete();
        }
    }
    #endregion

    #region Unity Callbacks
    private void Awake()
    {
        if (deactivateAtAwake)
        {
            deactivateAtAwake = false;
            Init();
        }
    }
    #endregion

    #region Public Methods
    private void Init()
    {
        if (initialized) return;
        initialized = true;
        lootCrateMaterial = lootCrateRenderer.material;
        int aLen = aditionalRenderers.Length;
        for (int i = 0; i < aLen; ++i)
        {
            aditionalRenderers[i].material = lootCrateMaterial;
        }
        int len = lightRenderers.Length;
        lightMaterial = lightRenderers[0].material;
        for (int i = 1; i < len; ++i)
        {
            lightRenderers[i].material = lightMaterial;
        }
        if(TestLevelObject != null)
        {
            CreateTempData();
        }
    }

    public void Reset()
    {
        camAtStartPos = true;
        idleParticles.SetActive(false);
        chargeParticles.SetActive(false);
        popParticles.SetActive(false);
        orbController.Hide();
    }

    public void SetData(LootCrateModel data)
    {
        this.data = data;
    }

    public void Show(bool force = false)
    {
        Debug.Log("Show loot Crate");

        if (!force && showing)
        {
            Debug.Log("showing");
            return;
        }

        if (data == null)
        {
            Debug.Log("data is null");
            return;
        }

        Init();

        RarityTextureCollection textures = GetLootTexture(data.rarity);

        lootCrateMaterial.mainTexture = textures.albedo;
        lootCrateMaterial.SetColor("_EmissionColor", textures.emissiveColor);
        lootCrateMaterial.SetTexture("_SpecGlossMap", textures.specular);

        lightMaterial.SetColor("_TintColor", textures.glowColor);
        lightStreak1.material.SetColor("_TintColor", textures.glowColor);
        lightStreak2.material.SetColor("_TintColor", textures.glowColor);
        bottomGlow.material.SetColor("_TintColor", textures.glowColor);

        idleParticles.SetRarity(data.rarity);
        chargeParticles.SetRarity(data.rarity);
        popParticles.SetRarity(data.rarity);

        charging = false;
        chargeAnimationComplete = false;

        button.Reset();
        deactivateAtAwake = false;
        gameObject.SetActive(true);
        button.Show();

        showing = true;
        _canShowNewLootCrate = false;

        PulsateEmissive();

        if (runStartAnimation)
        {
            animator.SetTrigger("Fall");
            lootCrateDoors.SetTrigger("open");

            audioSource.clip = startIdle;
            audioSource.loop = true;
            audioSource.Play();

            audioSource.PlayOneShot(fall);

            runStartAnimation = false;
        }

        idleParticles.SetActive(true);
    }

    public void AttachCam()
    {
        if (camReseted)
        { 
            camReseted = false;
            
            Transform camT = Camera.main.transform;

            camOrgParent = camT.parent;
            camT.SetParent(cameraHolder, false);
            camT.localPosition = Vector3.zero;
            camT.localEulerAngles = Vector3.zero;
            camT.localScale = Vector3.one;

            camAtStartPos = true;
        }
    }
    
    public void FadeVolume(float target)
    {
        audioSource.DOFade(target, 0.6f);
    }

    private void PulsateEmissive()
    {
        Color startColor = lootCrateMaterial.GetColor("_EmissionColor");
        lootCrateMaterial.SetColor("_EmissionColor", Color.black);
        emissionTween = lootCrateMaterial.DOColor(startColor, "_EmissionColor", 1).SetEase(idleLoopCurve).SetLoops(-1, LoopType.Restart);
    }

    public void Hide()
    {
        if (!showing) return;

        KillTweens(true);

        orbController.Hide();
        showing = false;
        data = null;

        _canShowNewLootCrate = true;
    }

    public void StartCharging()
    {
        camAtStartPos = false;

        charging = true;
        animator.SetBool("ChargeIdle", charging);
        audioSource.PlayOneShot(interact);

        UIEvents.BottomBarVisiblity(false);
    }

    public void PlayChargeAnimation()
    {
        chargeParticles.SetActive(true);
        idleParticles.SetActive(false);
        animator.SetTrigger("Charge");
        audioSource.PlayOneShot(charge);
        KillTweens(false);
    }

    public void EndCharging()
    {
        charging = false;
        animator.SetBool("ChargeIdle", charging);

        KillTweens(false);

        if (chargeAnimationComplete)
        {
            Pop();
        }
    }

    public void ChargeCancelled()
    {
        UIEvents.BottomBarVisiblity(true);

        KillTweens(true);
        this.emissionTween = lootCrateMaterial.DOColor(Color.white, "_EmissionColor", 0.4f).OnComplete(() => { PulsateEmissive(); });
    }

    public void ChargeAnimationComplete()
    {
        chargeAnimationComplete = true;
        if (charging) //We're still charging, so we aren't release the button
        {
            KillTweens(false);
            this.emissionTween = lootCrateMaterial.DOColor(Color.black, "_EmissionColor", 1).SetEase(chargeLoopCurve).SetLoops(-1, LoopType.Restart);
            this.cameraZoomTween = Camera.main.transform.DOLocalMoveZ(0.5f, 5, false);
            audioSource.clip = chargeLoop;
            audioSource.Play();
        }
        else
        {
            Pop();
        }
    }

    private void Pop()
    {
        Debug.Log("POP!");
        popParticles.SetActive(true);
        chargeParticles.SetActive(false);

        audioSource.Stop();
        audioSource.loop = false;

        KillTweens(false);
        this.cameraZoomTween = Camera.main.transform.DOLocalMoveZ(0f, 0.1f);
        UIEvents.BottomBarVisiblity(false);
        
        this.OnLootCratePopEvent();

        if (data != null && this.TestLevelObject == null)
        {
            LootService.ConsumeLootCrate(data.id, data.rarity);
        }

        if (data != null) orbController.Show(data);
        
        if (data != null && LootService.trailIDs.ContainsKey(data.id))
        {
            string trailId = LootService.trailIDs[data.id];
            if (!string.IsNullOrEmpty(trailId))
            {
                HighlightTrailService.SetHaveSeenNotification(trailId);
                LootService.trailIDs.Remove(data.id);
            }
        }
 
        data = null;
        showing = false;
        
        UIEvents.InvokeMenuTutorialEvent(UIEvents.MenuTutorialEventIdentifiers.LootCrateOpened);

        AudioManager.PlayVoiceClip(AudioLibrary.Category.OpenLootCrate);
    }

    public void PopAnimationComplete()
    {
        emissionTween = lootCrateMaterial.DOColor(Color.black, "_EmissionColor", 1).SetEase(PopCompleteCurve);
        KillTweens(true);
    }

    private void KillTweens(bool resetColor = true)
    {
        if (this.emissionTween != null)
        {
            emissionTween.Kill(false);
        }
        if (resetColor)
        {
            lootCrateMaterial.SetColor("_EmissionColor", Color.white);
            bottomGlow.material.SetColor("_TintColor", Color.black);
            Debug.Log("bottomGlow Changed to black");
        }
        if(this.cameraZoomTween != null)
        {
            cameraZoomTween.Kill(false);
        }
    }

    private void OnDestroy()
    {
        KillTweens(true);
        lootCrateMaterial.SetColor("_EmissionColor", Color.white);
        bottomGlow.material.SetColor("_TintColor", Color.black);
        Debug.Log("bottomGlow Changed to black 2");
    }

    public void ResetCamera()
    {
        Debug.Log("Reset loot crate camera");
        runStartAnimation = true;
        if (!camAtStartPos)
        {
            animator.SetTrigger("ResetCam");
        }
        else
        {
            this.Show(true);
        }
    }
    
    public void ReleaseCamera()
    {
        if (camReseted) return;
        Reset();
        if (chargeAnimationComplete)
        {
            animator.SetTrigger("Reset");
        }
        FadeVolume(0f);
        button.Hide();
        Transform camT = Camera.main.transform;
        camT.SetParent(camOrgParent);
        camReseted = true;
    }
    #endregion

    #region Event Handlers
    public void OnOrbsCollected(bool vissible)
    {
        if (vissible)
        {
            _canShowNewLootCrate = true;
        }
    }
    #endregion

    #region Helpers
    private RarityTextureCollection GetLootTexture(LootCrateModel.Rarity rarity)
    {
        switch (rarity)
        {
            case LootCrateModel.Rarity.Common:
                return commonTextureCollection;
            case LootCrateModel.Rarity.Rare:
                return rareTextureCollection;
            case LootCrateModel.Rarity.Epic:
                return epicTextureCollection;
            case LootCrateModel.Rarity.Legendary:
                return legendaryTextureCollection;
            case LootCrateModel.Rarity.Tokens:
                return tokensTextureCollection;
            case LootCrateModel.Rarity.SuperTokens:
                return superTokensTextureCollection;
            default:
                return commonTextureCollection;
        }
    }
    #endregion
    #region Properties
    public LootCrateModel.Rarity currRarity
    {
        get { return data.rarity; }
    }

    public void CreateTempData()
    {
        data = new LootCrateModel("temp", testRarity);
        data.AddLootCrateItem(LootCrateItemModel.ItemType.EnergyTicket, this.testRarity, UnityEngine.Random.Range(0,1001), string.Empty);
        data.AddLootCrateItem(LootCrateItemModel.ItemType.HardCurrency, this.testRarity, UnityEngine.Random.Range(0,1001), string.Empty);
        data.AddLootCrateItem(LootCrateItemModel.ItemType.SoftCurrency, this.testRarity, UnityEngine.Random.Range(0,1001), string.Empty);
    }
    public bool canShowNewLootCrate
    {
        get { return _canShowNewLootCrate; }
    }
    #endregion
}
