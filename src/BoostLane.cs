/*
 * Runs a lane effect on a box collider sized from size. While enabled, the tinted top material's
 * texture scrolls by a fixed step each frame. After VisuallyDisable, the colours fade toward the
 * inactive ones and the scrolling slows to a stop at stoppingSpeed per second. Reset restores the
 * active state. Trigger does nothing.
 */
using DG.Tweening;
using UnityEngine;
using static Backend.Services;

[RequireComponent(typeof(BoxCollider))]
public class BoostLane : LevelTriggerBase {
	#region Properties and variables
	public Vector3 size = new Vector3(1, 1, 1);
	// Colors
	public Color32 activeColor = new Color32(255, 38, 63, 255);
	public Color32 inactiveColor = new Color32(64, 64, 64, 255);
	public Color32 activeBgColor = Color.white;
	public Color32 inactiveBgColor = Color.white;
	[Header("BoostLane Settings")]
	public MeshRenderer leftSide;
	public MeshRenderer[] centerSides;
	public MeshRenderer rightSide;
	[Space]
	public Vector2 scrollDirection = Vector2.zero;

	public float stoppingSpeed = 1f;

	public bool useHalfSize = false;

	private	bool isActive = true;

	private float currentScrollSpeed = 1f;
	private Color32 currentColor;
	private Material material;
	private Color32 currentBgColor;
	private Material bgMaterial;

	private float currentTime = 0f;
	#endregion

	#region MonoBehaviour Callbacks
	protected override void Init() {
		base.Init();

		UpdateCollider();
		UpdateMaterials();
		SetColor(activeColor);
		SetBgColor(activeBgColor);
	}

	void Update() {
		if (Enabled) {
			// set offset of scrolling texture.
			if (currentScrollSpeed <= 0 || scrollDirection == Vector2.zero) {
				return;
			}
			MainMaterial.mainTextureOffset += scrollDirection * currentScrollSpeed;
		}
		else {
			if (currentTime > 0) {
				// currentTime counts down from 1, the value set by VisuallyDisable. SetColor
				// stores each blended result back into currentColor, so every frame blends from
				// the previous frame's colour and the fade is not linear.
				currentTime -= stoppingSpeed * Time.deltaTime;
				SetColor(Color32.Lerp(inactiveColor, currentColor, currentTime));
				SetBgColor(Color.Lerp(inactiveBgColor, currentBgColor, currentTime));
			}

			if (currentScrollSpeed <= 0 || scrollDirection == Vector2.zero) {
				return;
			}
			currentScrollSpeed -= stoppingSpeed * Time.deltaTime;
			MainMaterial.mainTextureOffset += scrollDirection * currentScrollSpeed;
		}
	}
	#endregion
	#region LevelTriggerBase methods

	public override void Trigger(Vector3 point, Vector3 direction) {
		
	}

	public override void Reset() {
		base.Reset();
		Enabled = true;
		currentTime = 0f;
		currentScrollSpeed = 1f;
		SetColor(activeColor);
		SetBgColor(activeBgColor);
	}

	public override void VisuallyDisable() {
		// Sets the field directly and arms the fade by starting currentTime at 1.
		isEnabled = false;
		currentTime = 1f;
		currentScrollSpeed = 1f;
	}

	#endregion

	#region Material properties
	private Material MainMaterial {
		get {
			return material;
		}

		set {
			material = value;
		}
	}

	private Material BgMaterial {
		get {
			return bgMaterial;
		}

		set {
			bgMaterial = value;
		}
	}
	#endregion

	#region Private methods
	private void SetColor(Color color) {
		currentColor = color;
		MainMaterial.SetColor("_TintColor", currentColor);
	}

	private void SetBgColor(Color color) {
		currentBgColor = color;
		BgMaterial.SetColor("_Color", currentBgColor);
	}

	private void UpdateCollider() {
		// Falls back to this object's own BoxCollider, which RequireComponent guarantees.
		if (colliders == null || colliders.Length == 0) {
			colliders = new Collider[1];
			colliders[0] = GetComponent<BoxCollider>();
		}

		BoxCollider b = colliders[0] as BoxCollider;
		if (!b) {
			Debug.LogError("BoostLane requires 1 BoxCollider, current collider is " + colliders[0].GetType());
			return;
		}

		b.size = size;
		// The box extends from the origin toward +x and +y and is centered in z; size (2,1,1)
		// gives center (1,0.5,0).
		b.center = new Vector3(b.size.x * 0.5f, b.size.y * 0.5f, 0);
	}

	private void UpdateMaterials() {
		// Index 1 of the left side's materials is the scrolling tinted layer and index 0 is the
		// background; this array is then assigned to the right and center renderers.
		MainMaterial = leftSide.materials[1];
		BgMaterial = leftSide.materials[0];

		rightSide.materials = leftSide.materials;
		int n = centerSides.Length;
		for (int i = 0; i < n; i++) {
			centerSides[i].materials = leftSide.materials;
		}
	}
	#endregion
}
