/*
 * Keeps the scene's look in step with environment data. It holds runtime copies of the level
 * materials and overwrites their properties, swaps background and weather prefabs, and sets the
 * reflection cubemap, billboard materials, pickup variants and music index. LoadEnvironment swaps
 * asset bundles and, once the EnvironmentData arrives, calls ApplyEnvironment, which takes each
 * setting from the loaded data and falls back to a second EnvironmentData wherever a value is
 * missing. Most state lives in static fields read through static properties, so the first instance
 * to wake is the one all static calls use. Entering the locker room clears weather and background,
 * and the result screen switches reflections to its own cubemap.
 */
using UnityEngine;
using System.IO;
using Backend;
using static Backend.Service.AssetBundleService;

public class EnvironmentManager : MonoBehaviour {
	/// <summary>
	/// Inspector-editable settings; the base carries only a reflection cubemap and is the type of
	/// the lockerRoom, resultRoom and loadingPipe fields.
	/// </summary>
	[System.Serializable]
	public class Environment {
        [Header("Reflections & lighting")]
        [Tooltip("The CubeMap to use for reflections")]
		public Cubemap cubeMap;
	}

	[System.Serializable]
	public class LevelEnvironment : Environment {
		[Header("Background")]
        [Tooltip("The background data to use as a background")]
        public BackgroundData backgroundData;
        [Tooltip("The texture to use for the background tube")]
        public Texture2D tubeAlbedo;
        [Tooltip("The normal to use for the background tube splitters")]
		public Texture2D tubeSplitterNormal;
        /// <summary>
        /// The clear-means-default rule in these tooltips matches SetMaterialColor, which treats a
        /// color equal to Color.clear as unset.
        /// </summary>
        [Tooltip("A Color to tint the background, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 backgroundTint = Color.clear;
        [Tooltip("A Color to tint the background tube, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 tubeTint = Color.clear;
        [Tooltip("A Color to tint the background tube splitters, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 tubeSplitterTint = Color.clear;

		[Header("Foreground")]
        [Tooltip("A texture to use for the foreground albedo/diffuse")]
        public Texture2D foregroundAlbedo;
        [Tooltip("A normal map to use for the foreground")]
		public Texture2D foregroundNormal;
        [Tooltip("A texture to use for the foreground details")]
		public Texture2D foregroundDetail;
        [Tooltip("A Color to tint the foreground details, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 albedoColor = Color.clear;
        [Tooltip("A Color to tint the specular, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 specularColor = Color.clear;
        [Tooltip("A Color to tint foreground objects emission, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 emissionColor = Color.clear;
		
		[Header("Foreground objects")]
        [Tooltip("A Color to tint the foreground objects detail, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 foregroundObjectAlbedo = Color.clear;
        [Tooltip("A Color to tint the foreground objects emission, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 foregroundObjectEmission = Color.clear;

		[Header("Start platform")]
        [Tooltip("A Color to tint the foreground objects detail, if the color is clear (0,0,0,0) the default color will be used")]
		public Color32 platformAlbedo = Color.clear;
        [Tooltip("A Color to tint the foreground objects emission, if the color is clear (0,0,0,0) the default color will be used")]
		public Color32 platformEmission = Color.clear;

		[Header("Stadium")]
        [Tooltip("A texture to use for the stadium albedo/diffuse")]
		public Texture2D stadiumAlbedo;
        [Tooltip("A Color to tint the stadium, if the color is clear (0,0,0,0) the default color will be used")]
        public Color32 stadiumAlbedoColor = Color.clear;

		[Header("Weather")]
		[Tooltip("The weather to use")]
		public WeatherManager.Weather weather;

		[Header("Music")]
		[Tooltip("The index of the music to play for this environment, songs are located in the AudioManager")]
		public int musicIndex = 0;
	}

	/// <summary>
	/// Groups four LevelEnvironment presets under tier names.
	/// </summary>
	[System.Serializable]
	public class ArenaEnvironment {
		public LevelEnvironment regular;
		public LevelEnvironment pro;
		public LevelEnvironment elite;
		public LevelEnvironment master;
	}

	/// <summary>
	/// Set by the first EnvironmentManager to run Awake; every static accessor and setter below
	/// reads through it.
	/// </summary>
	private static EnvironmentManager instance;

    /// <summary>
    /// These serialized materials are replaced by copies in Awake, and all environment changes are
    /// written into those copies.
    /// </summary>
    [Header("Level Materials")]
	[SerializeField]
	private Material tubeMaterial = null;
	[SerializeField]
	private Material tubeSplitterMaterial = null;
	[SerializeField]
	private Material foregroundFieldMaterial = null;
	[SerializeField]
	private Material foregroundObjectMaterial = null;
	[SerializeField]
	private Material startPlatformMaterial = null;
	[SerializeField]
	private Material stadiumBleachersMaterial = null;
	[SerializeField]
	private Material billboardMaterial = null;
    [SerializeField]
    private Material mineMaterial = null;

    [Header("LockerRoom Materials")]
    [SerializeField]
    private Material lockerRoomWallMaterial = null;

    /// <summary>
    /// defaultEnvironment is the fallback for ApplyEnvironment calls made without one and is
    /// applied when data is null. defaultLockerRoomEnvironment is applied in Awake and supplies the
    /// fallback cubemap for locker room data.
    /// </summary>
    [Header("Default envinronments")]
	public EnvironmentData defaultEnvironment;
    public LockerRoomEnvironmentData defaultLockerRoomEnvironment;

    [Header("Background settings")]
	public Vector3 backgroundOffset = Vector3.zero;
    /// <summary>
    /// Last level and locker room data applied; the locker room value lets ApplyEnvironment skip
    /// reapplying the same data.
    /// </summary>
    private EnvironmentData currentLevelEnvironment;
    private LockerRoomEnvironmentData currentLockerRoomEnvironment;

    /// <summary>
    /// Static, so it persists across instances; it is compared with the next requested bundle to
    /// decide whether to unload.
    /// </summary>
    private static string currentEnvironmentBundle = null;
	private static int currentMusicIndex;
    private static GameObject currentBackground;
	private static GameObject currentWeather;
	/// <summary>
	/// Rebuilt each time level environment data is applied.
	/// </summary>
	private static Material[] billboardMaterials;
	/// <summary>
	/// Null until SetPickupVariants runs; until then the StandardPickup and SpecialPickup getters
	/// fall back to defaultEnvironment.
	/// </summary>
	private static PickupVariant standardPickup = null;
	private static PickupVariant specialPickup = null;
	private static Color objectEmissionColor;

	[Space]
	public Cubemap resultRoomCubeMap;
	public Cubemap loadingPipeCubeMap;

    [Header("Preset environments")]

    [Tooltip("Default environment is the general fallback, for example if a level doesn't have an environment")]
	public LevelEnvironment defaultLevelEnvironment = new LevelEnvironment();

	public Environment lockerRoom = new Environment();
	public Environment resultRoom = new Environment();
	public Environment loadingPipe = new Environment();

    [Header("Arena environments")]
	public ArenaEnvironment[] arenaEnvironments;

	public static EnvironmentManager Instance { get { return instance; } }
    /// <summary>
    /// These static accessors return null instead of throwing when no instance exists.
    /// </summary>
    public static EnvironmentData CurrentLevelEnvironment
    { get
        {
            if (instance)
            {
                return instance.currentLevelEnvironment;
            }
            return null;
        }
    }
    public static LockerRoomEnvironmentData CurrentLockerRoomEnvironment
    {
        get
        {
            if (instance)
            {
                return instance.currentLockerRoomEnvironment;
            }
            return null;
        }
    }
	public static Material ForegroundFieldMaterial { get { if (instance) { return instance.foregroundFieldMaterial; } return null; } private set { if (instance) { instance.foregroundFieldMaterial = value; } } }
	public static Material ForegroundObjectMaterial { get { if (instance) { return instance.foregroundObjectMaterial; } return null; } }
	public static Material StartPlatformMaterial { get { if (instance) { return instance.startPlatformMaterial; } return null; } }
	public static Material TubeMaterial { get { if (instance) { return instance.tubeMaterial; } return null; } }
	public static Material TubeSplitterMaterial { get { if (instance) { return instance.tubeSplitterMaterial; } return null; } }
	public static Material StadiumBleachersMaterial { get { if (instance) { return instance.stadiumBleachersMaterial; } return null; } }
	public static Material[] BillboardMaterials { get { return billboardMaterials; } }
	/// <summary>
	/// Reads instance without a null check, so an EnvironmentManager must exist whenever no pickup
	/// has been set yet.
	/// </summary>
	public static PickupVariant StandardPickup { get { if (standardPickup == null) { return instance.defaultEnvironment.standardPickup; } return standardPickup; } }
	public static PickupVariant SpecialPickup { get { if (specialPickup == null) { return instance.defaultEnvironment.specialPickup; } return specialPickup; } }
	public static Color ForegroundObjectEmissionColor { get { return objectEmissionColor; } }
	public static int MusicIndex { get { return currentMusicIndex; } }
    public static Material MineMaterial { get { if (instance) { return instance.mineMaterial; } return null; } }

	/// <summary>
	/// Only the first manager claims the static instance, but every manager clones its materials.
	/// Cloning lets CopyPropertiesFromMaterial and SetColor change these copies rather than the
	/// material assets assigned in the inspector. The default locker room environment is applied
	/// last, after the copies exist.
	/// </summary>
	void Awake () {
		if (!instance) {
			instance = this;

        }
        foregroundFieldMaterial = new Material(foregroundFieldMaterial);
        foregroundObjectMaterial = new Material(foregroundObjectMaterial);
        startPlatformMaterial = new Material(startPlatformMaterial);
        tubeMaterial = new Material(tubeMaterial);
        tubeSplitterMaterial = new Material(tubeSplitterMaterial);
        stadiumBleachersMaterial = new Material(stadiumBleachersMaterial);
        mineMaterial = new Material(mineMaterial);
        ApplyEnvironment(defaultLockerRoomEnvironment);
	}

	void OnEnable () {
		// Subscriptions paired with the removals in OnDisable.
		GameEvents.gameStateEvent += OnGameStateChanged;
		GameEvents.showResultScreenRoomEvent += OnShowResultScreenRoom;
	}

	void OnDisable () {
		GameEvents.gameStateEvent -= OnGameStateChanged;
		GameEvents.showResultScreenRoomEvent -= OnShowResultScreenRoom;
	}

	void OnGameStateChanged (GameManager.State state) {
		switch (state) {
		case GameManager.State.LockerRoom:
			ClearWeather();
			ClearBackground();
			break;
		}
	}

	void OnShowResultScreenRoom (int playerPosition) {
		// The result room cubemap is passed as both value and fallback, so a null cubemap leaves
		// no custom reflection set.
		SetCubemap(resultRoomCubeMap, resultRoomCubeMap);
	}

	/// <summary>
	/// Splits a path into bundle and asset: "desert/Sunny.asset" loads asset "Sunny" from bundle
	/// "desert".
	/// </summary>
	public static void LoadEnvironment (string environmentPath, System.Action<float> OnProgress, System.Action<bool, EnvironmentData> OnComplete) {
		string bundle = Path.GetDirectoryName(environmentPath);
		string environment = Path.GetFileNameWithoutExtension(environmentPath);
		LoadEnvironment(bundle, environment, OnProgress, OnComplete);
	}
	
	public static void LoadEnvironment (string bundle, string environment, System.Action<float> OnProgress, System.Action<bool, EnvironmentData> OnComplete) {
		// Requesting a different bundle unloads the previous one and its dependencies first; on
		// the first call there is no previous bundle, and UnloadEnvironment ignores a null name.
		if (currentEnvironmentBundle != bundle) {
			UnloadEnvironment(currentEnvironmentBundle);
		}
		currentEnvironmentBundle = bundle;
		// The callback checks success and data before using data, so a failed load still reaches
		// OnComplete.
		Loader.LoadAssetAsync<EnvironmentData>(currentEnvironmentBundle, environment, OnProgress, (success, data) => {
			if (success && data != null) {
				// The loaded data is applied as the primary source, and its inheritance list
				// supplies the fallback; see the array overload.
				ApplyEnvironment(data.inheritance, data);
			}
			if(OnComplete != null) {
				OnComplete(success, data);
			}
		});
	}

	public static void UnloadEnvironment (string bundle) {
		if (!string.IsNullOrEmpty(bundle)) {
			Loader.UnloadBundleAndDependencies(bundle, false);
		}
	}
	
	/// <summary>
	/// With inherited environments, one is picked at random and becomes the fallback, while the
	/// argument named fallback (the loaded data) is applied as primary; with none,
	/// defaultEnvironment is the fallback. Random.Range on ints excludes the upper bound, so three
	/// entries give index 0, 1 or 2.
	/// </summary>
	public static void ApplyEnvironment (EnvironmentData[] data, EnvironmentData fallback) {
		if (data != null && data.Length > 0) {
			ApplyEnvironment(fallback, data[Random.Range(0, data.Length)]);
		} else {
			ApplyEnvironment(fallback);
		}
	}

    /// <summary>
    /// Uses defaultEnvironment as the fallback and needs an instance to exist.
    /// </summary>
    public static void ApplyEnvironment (EnvironmentData data)
    {
        ApplyEnvironment(data, instance.defaultEnvironment);
    }

	/// <summary>
	/// Every setting comes from data unless it is missing (a null object, or a color equal to
	/// Color.clear), in which case fallback's value is used, so fallback must be non-null whenever
	/// data is. Weather and music have no fallback and take data's values as they are. A null data
	/// applies defaultEnvironment instead, recursing once with the default as both data and
	/// fallback.
	/// </summary>
	public static void ApplyEnvironment (EnvironmentData data, EnvironmentData fallback) {
		if (data != null) {
			Debug.Log("Applying environment data: " + data.name);
            // Apply background
			SetBackground(data.backgrounds, fallback.backgrounds);
			SetMaterial(TubeMaterial, data.tubeMaterial, fallback.tubeMaterial);
			SetMaterial(TubeSplitterMaterial, data.tubeSplitterMaterial, fallback.tubeSplitterMaterial);
			SetMaterialColor(TubeSplitterMaterial, "_Color", data.tubeSplitterTextureColor, fallback.tubeSplitterTextureColor);

            // Apply foreground
			SetMaterial(ForegroundFieldMaterial, data.foregroundFieldMaterial, fallback.foregroundFieldMaterial);
			SetMaterialColor(ForegroundFieldMaterial, "_Color", data.foregroundFieldTextureColor, fallback.foregroundFieldTextureColor);
			SetMaterialColor(ForegroundFieldMaterial, "_EmissionColor", data.foregroundFieldEmissionColor, fallback.foregroundFieldEmissionColor);
			SetMaterialColor(ForegroundFieldMaterial, "_SpecColor", data.foregroundFieldSpecularColor, fallback.foregroundFieldSpecularColor);

            // Apply foreground objects
			SetMaterial(ForegroundObjectMaterial, data.foregroundObjectMaterial, fallback.foregroundObjectMaterial);
			SetMaterialColor(ForegroundObjectMaterial, "_Color", data.foregroundObjectTextureColor, fallback.foregroundObjectTextureColor);
			SetMaterialColor(ForegroundObjectMaterial, "_EmissionColor", data.foregroundObjectEmissionColor, fallback.foregroundObjectEmissionColor);
			// The resolved emission color is kept in a static so it can be read through
			// ForegroundObjectEmissionColor.
			if (data.foregroundObjectEmissionColor != Color.clear) {
				objectEmissionColor = data.foregroundObjectEmissionColor;
			} else {
				objectEmissionColor = fallback.foregroundObjectEmissionColor;
			}

            // Apply start platform
			SetMaterial(StartPlatformMaterial, data.startPlatformMaterial, fallback.startPlatformMaterial);
			SetMaterialColor(StartPlatformMaterial, "_Color", data.startPlatformTextureColor, fallback.startPlatformTextureColor);
			SetMaterialColor(StartPlatformMaterial, "_EmissionColor", data.startPlatformEmissionColor, fallback.startPlatformEmissionColor);

            // Apply stadium
			SetMaterial(StadiumBleachersMaterial, data.stadiumBleachersMaterial, fallback.stadiumBleachersMaterial);
			SetMaterialColor(StadiumBleachersMaterial, "_Color", data.stadiumBleachersTextureColor, fallback.stadiumBleachersTextureColor);
            SetMaterialColor(StadiumBleachersMaterial, "_EmissionColor", data.stadiumBleachersEmission, fallback.stadiumBleachersEmission);

            // Apply weather
			SetWeather(data.weather);

            // Apply music
			SetMusic(data.musicIndex);

            // Apply billboards
			SetBillboardMaterials(data.billboards, fallback.billboards);
			SetPickupVariants(data, fallback);

            // Recorded only after everything above has been applied.
            instance.currentLevelEnvironment = data;
		}
		else if(instance.defaultEnvironment != null)
		{
			ApplyEnvironment(instance.defaultEnvironment);
		}
	}
    public static void ApplyEnvironment(LockerRoomEnvironmentData data)
    {
        // Reapplying the current locker room data is skipped. Only the reflection cubemap changes,
        // falling back to the default locker room cubemap.
        if(data != null && CurrentLockerRoomEnvironment != data) {
			Debug.Log("Applying environment data: " + data.name);

            // Apply reflections
			SetCubemap(data.cubeMap, instance.defaultLockerRoomEnvironment.cubeMap);

            instance.currentLockerRoomEnvironment = data;
		}
    }

	/// <summary>
	/// Sets the scene's custom reflection cubemap, using fallback when cubeMap is null.
	/// </summary>
	public static void SetCubemap (Cubemap cubeMap, Cubemap fallback) {
		if (cubeMap != null) {
			RenderSettings.customReflection = cubeMap;
		} else {
			RenderSettings.customReflection = fallback;
		}
	}

	/// <summary>
	/// Copies property values from source, or from fallback when source is null, into target; a
	/// null target, as the static material properties return when no instance exists, is ignored.
	/// </summary>
	public static void SetMaterial (Material target, Material source, Material fallback) {
		if (target != null) {
			if (source != null) {
				target.CopyPropertiesFromMaterial(source);
			} else {
				target.CopyPropertiesFromMaterial(fallback);
			}
		}
	}

	/// <summary>
	/// Same null-means-default rule as the other setters, applied to one texture slot.
	/// </summary>
	public static void SetMaterialTexture (Material material, string name, Texture2D texture, Texture2D defaultTexture) {
		if (material != null && !string.IsNullOrEmpty(name)) {
			if (texture != null) {
				material.SetTexture(name, texture);
			} else {
				material.SetTexture(name, defaultTexture);
			}
		}
	}

	/// <summary>
	/// Color.clear (0,0,0,0) marks a color as unset: (255,0,0,255) is written as given, while
	/// (0,0,0,0) writes defaultColor instead. A fully transparent black therefore cannot be chosen
	/// through this method.
	/// </summary>
	public static void SetMaterialColor (Material material, string name, Color32 color, Color32 defaultColor) {
		if (material != null && !string.IsNullOrEmpty(name)) {
			if (color != Color.clear) {
				material.SetColor(name, color);
			} else {
				material.SetColor(name, defaultColor);
			}
		}
	}

	/// <summary>
	/// Stores the index only while an instance exists; MusicIndex returns the last stored value.
	/// </summary>
	public static void SetMusic (int musicIndex) {
		if (instance) {
			currentMusicIndex = musicIndex;
		}
	}

	/// <summary>
	/// A null prefab only clears the current weather. A new weather object is created as a child of
	/// the camera's transform so it moves with the view.
	/// </summary>
	public static void SetWeather (GameObject weather) {
		if (weather == null) {
			ClearWeather();
			return;
		}
		if (weather != currentWeather) {
			ClearWeather();
			currentWeather = GameObject.Instantiate(weather, Lorviro.IBCamera.GetCamera().transform);
		}
	}

    public static void ClearWeather () {
        if (currentWeather != null) {
            GameObject.Destroy(currentWeather);
        }
    }
	
	/// <summary>
	/// Picks one background at random from the given list, or from the fallback list when the given
	/// one is null or empty; in that case fallbackBackgrounds must hold at least one entry. The
	/// cubemap comes from the chosen entry, or from the first fallback entry when the chosen one
	/// has none.
	/// </summary>
	public static void SetBackground(EnvironmentData.BackgroundData[] backgrounds, EnvironmentData.BackgroundData[] fallbackBackgrounds)
	{
		int backgroundIndex = 0;
		if (backgrounds != null && backgrounds.Length > 0) {
			if(backgrounds.Length > 1) {
				backgroundIndex = Random.Range(0, backgrounds.Length);
			}
			SetBackground(backgrounds[backgroundIndex].backgroundData, backgrounds[backgroundIndex].backgroundColor);
			SetCubemap(backgrounds[backgroundIndex].cubeMap, fallbackBackgrounds[0].cubeMap);
		} else {
			if(fallbackBackgrounds.Length > 1) {
				backgroundIndex = Random.Range(0, fallbackBackgrounds.Length);
			}
			SetBackground(fallbackBackgrounds[backgroundIndex].backgroundData, fallbackBackgrounds[backgroundIndex].backgroundColor);
			SetCubemap(fallbackBackgrounds[backgroundIndex].cubeMap, fallbackBackgrounds[0].cubeMap);
		}
	}

	/// <summary>
	/// A null prefab clears the background. Otherwise the old background is destroyed and the new
	/// one is created under the manager at backgroundOffset, keeping the prefab's name, with its
	/// BackgroundModelScroller pointed at the scene camera, so the root must carry that component.
	/// Renderer.materials hands back per-renderer copies, so the _MainColor tint affects only this
	/// background.
	/// </summary>
	public static void SetBackground (GameObject background, Color32 color)
	{
		if (background == null) {
			ClearBackground();
			return;
		}
		if (background != currentBackground) {
			ClearBackground();
			currentBackground = GameObject.Instantiate(background, Vector3.zero, Quaternion.identity, instance.transform) as GameObject;
            currentBackground.name = background.name;
			currentBackground.transform.localPosition = instance.backgroundOffset;
            currentBackground.GetComponent<BackgroundModelScroller>().sceneCamera = Lorviro.IBCamera.GetCamera().transform;
			Renderer[] backgroundRenderers = currentBackground.GetComponentsInChildren<Renderer>();
			if (backgroundRenderers != null && backgroundRenderers.Length > 0) {
				for (int i = 0; i < backgroundRenderers.Length; i++) {
					foreach(Material m in backgroundRenderers[i].materials) {
						m.SetColor("_MainColor", color);
					}
				}
			}
		}
	}

    public static void ClearBackground () {
		if (currentBackground != null) {
			GameObject.Destroy(currentBackground);
		}
	}

	/// <summary>
	/// Builds one material per slot from the billboardMaterial template, as many as the longer
	/// array: with 2 textures and 4 fallbacks, slots 0 and 1 get the environment textures, or the
	/// fallback where a texture is null, and slots 2 and 3 get the fallback textures. A slot with
	/// neither keeps the template's texture. Both arrays must be non-null for the length
	/// calculation.
	/// </summary>
	public static void SetBillboardMaterials (Texture2D[] textures, Texture2D[] fallbackTextures) {
        billboardMaterials = new Material[Mathf.Max(textures.Length, fallbackTextures.Length)];
        for (int i = 0; i < billboardMaterials.Length; i++)
        {
            billboardMaterials[i] = new Material(instance.billboardMaterial);
            billboardMaterials[i].name = "Billboard" + i;
            if (i < textures.Length && textures[i] != null)
            {
                billboardMaterials[i].SetTexture("_MainTex", textures[i]);
            }
            else if (i < fallbackTextures.Length && fallbackTextures != null)
            {
                billboardMaterials[i].SetTexture("_MainTex", fallbackTextures[i]);
            }
        }
	}

    /// <summary>
    /// Each pickup comes from data when set, otherwise from fallbackData; the stored result is what
    /// StandardPickup and SpecialPickup return.
    /// </summary>
    public static void SetPickupVariants(EnvironmentData data, EnvironmentData fallbackData)
    {
        if(data.standardPickup != null) {
            standardPickup = data.standardPickup;
        } else {
            standardPickup = fallbackData.standardPickup;
        }
        if(data.specialPickup != null) {
            specialPickup = data.specialPickup;
        } else {
            specialPickup = fallbackData.specialPickup;
        }
    }
}
