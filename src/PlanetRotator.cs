/*
 * Builds one planet per career arena plus extraPlanets placeholders, fanned around rotationTarget
 * in 40-degree steps. A horizontal drag inside the arena panel's touch area changes a normalized
 * percentage, and that percentage sets the rotation. Releasing the drag tweens to the nearest
 * planet index and then reports it to the arena panel. Each planet's scale comes from a curve over
 * its distance to the current index, and it is pushed with its position to the panel's matching
 * planet display. Init must run before rotation input is handled.
 */
using UnityEngine;
using Backend.Model;
using static Backend.Services;
using DG.Tweening;

public class PlanetRotator : MonoBehaviour
{
	int selectedPlanet = -1;
	public bool rotationEnabled;
	public int extraPlanets;
    public Transform careerCamera;
    public Transform rotationTarget;
    public AnimationCurve planetScaleCurve;

    [Header("Prefabs")]
    public GameObject defaultPlanet;
    public GameObject emptyPlanet;

    [HideInInspector] public bool updatePlanetDisplays;

    public float dragMultiplier = 1f;

	Transform[] planetHolders;
	Material[] rimMaterials;

	bool isTouching;
	Vector3 orgRotation;
	Vector3 startTouchPos;

	float rotationStep = 40f;
	float m_rotation;

	Tween rotationTween;

	PlanetPos[] planetWorldPositions;

    ArenaPanel m_arenaPanel;
    RectTransform touchArea;

    bool initialized;

    int arenaCount;

    public void Init()
    {
        // Guarded so repeated calls do not build a second set of planets.
        if (initialized)
            return;
        initialized = true;
        orgRotation = rotationTarget.localEulerAngles;
        SetupPlanets();
        // Update tests the pointer against touchArea, which is only assigned here.
        touchArea = arenaPanel.touchArea;

    }

	void SetupPlanets()
	{
        Backend.Model.CareerModel.Arena[] arenas = Backend.Services.CareerService.Career.arenas;
        arenaCount = arenas.Length;
        // planetHolders and rimMaterials may hold null slots when a prefab has no planet or rim,
        // and UpdatePlanetScale skips the null planet slots.
        planetHolders = new Transform[arenaCount + extraPlanets];
        planetWorldPositions = new PlanetPos[planetHolders.Length];
        rimMaterials = new Material[planetHolders.Length];
        Debug.Log("Arena Count : " + arenaCount);
        Material commonMat = null;
        for (int i = 0; i < planetHolders.Length; i++)
		{
			GameObject planData = null;

            if (i < arenaCount)
            {
                // Arena planets are loaded from Resources by arena id, and a missing prefab falls
                // back to defaultPlanet.
                var prefab = Resources.Load("Career/ArenaPlanets/" + arenas[i].id);
                if (prefab == null)
                {
                    planData = GameObject.Instantiate<GameObject>(defaultPlanet);
                }
                else
                {
                    planData = GameObject.Instantiate(prefab) as GameObject;
                }
            }
            else
            {
                planData = GameObject.Instantiate<GameObject>(emptyPlanet);
            }
			Transform planTransform = planData.transform;
			planTransform.parent = rotationTarget;
            // Planet i sits at -40·i degrees, which matches rotationStep, so it faces front when
            // the current index equals i.
            planTransform.localEulerAngles = new Vector3(0, -40 * i, 0);
			planTransform.localPosition = Vector3.zero;
            planTransform.localScale = Vector3.one;
            var pm = planData.GetComponent<PlanetHolder>();

            // The first glow material found becomes shared by all later glows, and its render
            // queue is set after the loop.
            if (commonMat == null)
            {
                if(pm.glow != null)
                    commonMat = pm.glow.material;
            }
            else
            {
                if (pm.glow != null)
                    pm.glow.material = commonMat;
            }

            if(pm.glowLookAt != null)
            {
                pm.glowLookAt.target = careerCamera;
            }

			if(pm.planet != null)
			{
				planetHolders[i] = pm.planet;
			}

            if (pm.rim)
            {
                rimMaterials[i] = pm.rim.material;
            }
        }

        commonMat.renderQueue = 2900;
        UpdatePlanetScale();
	}

	public void Show(int index)
	{
		selectedPlanet = index;
        
        // Jumps straight to the planet with no tween. For example, index 2 of 5 planets gives 0.4.
        percentage = selectedPlanet * 1f / ((arenaCount + extraPlanets) * 1f);

    }

	void Update()
	{
		if(rotationEnabled == false || UIManager.uiBlockingInput)
			return;

		bool inArea = RectTransformUtility.RectangleContainsScreenPoint(touchArea, Input.mousePosition);

		bool touchBegin = !isTouching && ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0));
        
        if ( touchBegin && inArea)
		{
			// Kills any running snap so the drag starts from the current percentage.
			if(rotationTween != null)
			{
				rotationTween.Kill();
				rotationTween = null;
			}
			startTouchPos = Input.mousePosition;
            
            touchStartP = percentage;
            isTouching = true;
            
        }
        else
		{
			// A drag also ends when the pointer leaves the touch area, not only on release or
			// cancel.
			bool touchEnd = isTouching && (((Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)) || Input.GetMouseButtonUp(0)) || !inArea);
            if (touchEnd)
			{
				isTouching = false;

                // Snaps to the nearest index, clamped to the first and last planet. With 5
                // planets, 0.53 gives 2.65, rounds to 3, and tweens to 0.6 over 0.2 seconds.
                int val = Mathf.RoundToInt(percentage * (arenaCount + extraPlanets));
                
                val = Mathf.Min(
                    Mathf.Max(val , 0),
                    arenaCount + extraPlanets - 1);
                rotationTween = DOTween.To(
                    () => percentage,
                    x => percentage = x,
                    (val * 1f)/((arenaCount + extraPlanets)*1f),
                    0.2f). OnComplete(RotationComplete);
			}
			else
			{
				if(isTouching)
				{
                    // Dragging left raises the percentage, and a full screen width at multiplier 1
                    // spans every planet. With 5 planets, 240 pixels on a 1200-wide screen moves
                    // 0.2, which is one planet.
                    percentage = touchStartP + (startTouchPos.x - Input.mousePosition.x) *dragMultiplier / Screen.width;
				}
			}
		}

		if(updatePlanetDisplays || rotationTween != null)
		{
			UpdatePlanetScale();
		}
	}

    void RotationComplete()
    {
        // Turns the settled percentage back into an index for the panel.
        selectedPlanet = Mathf.RoundToInt(percentage * (arenaCount + extraPlanets));
        arenaPanel.UpdateSelectedArena(selectedPlanet);
    } 
    
    public float percentage
    {
        get { return m_percentage;}
        set
        {
            m_percentage = value;
            float currI = m_percentage * (arenaCount + extraPlanets);

            // With 5 planets, 0.4 gives index 2 and a rotation of -80, and the rotation setter
            // turns that into a yaw of 80, cancelling planet 2's -80.
            float rot = -(currI * rotationStep);
            rotation = rot;
        }
    }

    float m_percentage;
    float touchStartP;

	public float rotation
	{
		get { return m_rotation; }
		set
		{
			m_rotation = value;
			rotationTarget.localEulerAngles = new Vector3(0, -m_rotation, 0);
			UpdatePlanetScale();
		}
	}

	void UpdatePlanetScale()
	{
        float currI = m_percentage * (arenaCount + extraPlanets);

        int len = planetHolders.Length;

		for (int i = 0; i < len; i++)
		{
            var t = planetHolders[i];
            if (t == null)
                continue;
			// The scale curve is sampled at the signed distance from the current index. At index
			// 2.5, planet 3 samples 0.5 and planet 2 samples -0.5.
			float dif = i - currI;
			float scale = planetScaleCurve.Evaluate(dif);
			t.transform.localScale = new Vector3(scale, scale , scale);

			// Each slot's data is created once and bound to the panel display and rim material at
			// the same index.
			if(planetWorldPositions[i] == null)
			{
				planetWorldPositions[i] = new PlanetPos();
				planetWorldPositions[i].index = i;
				planetWorldPositions[i].planetDisplay = arenaPanel.GetPlanetDisplay(i);
				planetWorldPositions[i].rimMaterial = rimMaterials[i];
			}
			PlanetPos planetPosData = planetWorldPositions[i];
			planetPosData.position = t.transform.position;
			planetPosData.scale = scale;

			planetPosData.planetDisplay.SetData(planetPosData);
		}
	}

	public ArenaPanel arenaPanel
	{
		get
		{
			// Fetched lazily from the career screen and cached.
			if(m_arenaPanel == null)
			{
				m_arenaPanel = UIManager.instance.careerScreen.arenaPanel;
			}
			return m_arenaPanel;
		}
	}
    
	public class PlanetPos
	{
		public Vector3 position;
		public float scale;
		public int index;
		public PlanetDisplay planetDisplay;
		public Material rimMaterial;
	}
}
