/*
 * Builds a breakable wall from copies of barrierPiece. Show(true) creates the pieces only when the
 * list is empty; otherwise it re-activates the existing ones, which is how Reset restores a broken
 * barrier. While the barrier is enabled, Update bobs each piece up and down. Trigger maps the hit
 * point to a piece index and starts a coroutine that breaks pieces outward from that index, one on
 * each side per step. Broken pieces are deactivated rather than destroyed. In Endless mode, the
 * first Init shows a one-time tutorial popup and pauses the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Backend.Services;

/**
* Barrier element for the level
* Left, right and up pr axis is relative to the scale.
* Straight on is in relation to the scale.
* 
* Barriers break in slices, from the closest to the farthest based on collision at that point.
*/ 
public class Barrier : LevelTriggerBase {
	/// <summary>
	/// None leaves the leftover width uncovered, Spacing spreads it as gaps between pieces, and
	/// Scaling widens every piece to absorb it.
	/// </summary>
	public enum SizeMode {
		None,
		Spacing,
		Scaling
	}

	/// <summary>
	/// EveryOther gives pieces a phase of 0 or 1 radian by index parity; Wave shifts each piece one
	/// radian further than the previous one.
	/// </summary>
	public enum AnimationMode {
		EveryOther,
		Wave
	}

	#region Fields and properties
	// UI ---
	[Header("Breakable wall")]
	[SerializeField]
	private SizeMode sizeMode = SizeMode.None;

	[Header("Piece settings")]
	public GameObject barrierPiece;

	[Header("Effects")]
	public EffectBase pieceBreakEffect;
	public EffectBase impactBreakEffect;
	public AudioClip[] impactBounceAudio;
	public AudioClip[] impactBreakAudio;

	[Header("Animation settings")]
	public AnimationMode animationMode;

	[Header("Debug")]
	public bool hideBox = false;
	/// <summary>
	/// Setting this flag makes Update run BreakFrom(breakFrom) once and then clear the flag.
	/// </summary>
	public bool triggerBreak = false;
	public int breakFrom = 0;

	public int depth = 1;

	// PRIVATE ---

	[SerializeField]
	private List<GameObject> pieces = new List<GameObject>();

	public float barrierPieceWidth = 1f;
	public float barrierPieceDepth = 0.6f;
	public float breakingSpeed = 0.02f;

	public float oscilationSpeed = 1f;
	public float oscilationAmplitude = 0.05f;

	/// <summary>
	/// Reused by every wait in BreakFrom so the object is not re-allocated; it is rebuilt lazily if
	/// BreakFrom runs before Init.
	/// </summary>
	private WaitForSeconds breakWaiter = null;

	#endregion

	#region Public methods

	protected override void Init() {
		base.Init();

		breakWaiter = new WaitForSeconds(breakingSpeed);
		Show(true);

		if (GameManager.CurrentGameMode == GameManager.GameModes.Endless) {
			// The flag is set before the popup opens, so the tutorial is shown only once;
			// GameManager.Resume runs when the OK button is pressed.
			if (!UserService.User.tutorialModel.barrierTutorial) {
				UserService.User.tutorialModel.SetFlag("barrierTutorial", true);
				PopupManager.PopupOptions popupOptions = new PopupManager.PopupOptions {
					imageId = "breakableBarriers",
				};
				PopupManager.Show("ID_POPUP_TUTORIAL_BARRIERS_HEADER", "ID_POPUP_TUTORIAL_BARRIERS_DESCRIPTION", "ID_POPUP_OK", GameManager.Resume, PopupManager.PopupTypes.Information, 710f, popupOptions);

				GameManager.Pause();
			}
		}
	}

	public override void Trigger(Vector3 point, Vector3 direction) {
		base.Trigger(point, direction);

		// A zero point means there is no impact position, so the impact effect is skipped, though
		// GetPieceAt still maps it to the middle of the barrier.
		if (point != Vector3.zero) {
			ObjectPool.Get<GameObject>(impactBreakEffect.name, point, Quaternion.LookRotation(direction));
		}

		StartCoroutine(BreakFrom(GetPieceAt(point)));
		// Disabling stops Update from bobbing the pieces while they break.
		Enabled = false;

		AudioManager.PlaySFXClip(impactBreakAudio, 1f);
	}

	private IEnumerator BreakFrom(int index) {
		if (index >= pieces.Count || index < 0) {
			yield break;
		}

		if (breakWaiter == null) {
			breakWaiter = new WaitForSeconds(breakingSpeed);
		}

		BreakPiece(index);

		// i only counts rings: ring i breaks the pieces i+1 steps left and right of the hit,
		// waiting before each. For example, index 2 of 5 breaks 2, then 1 and 3, then 0 and 4, and
		// the next ring finds no piece on either side and stops.
		for (int i = 0; i < pieces.Count; i++) {
			if (pieces[i] == null) {
				continue;
			}

			bool hit = false;
			int offset = i + 1;

			if (index - offset >= 0) {
				yield return breakWaiter;
				BreakPiece(index - offset);
				hit = true;
			}

			if (index + offset < pieces.Count) {
				yield return breakWaiter;
				BreakPiece(index + offset);
				hit = true;
			}

			if (!hit) {
				break;
			}
		}
	}

	private void BreakPiece(int index) {
		if (pieces[index] == null) {
			return;
		}

		GameObject obj = pieces[index].gameObject;
		EffectBase e = ObjectPool.Get<EffectBase>(pieceBreakEffect.name, obj.transform.position, obj.transform.rotation);
		if (e) {
			e.Trigger();
		}

		// Deactivated rather than destroyed, so Show(true) can bring the piece back.
		obj.SetActive(false);
	}

	#endregion

	private void Show(bool show) {
		// Building happens only when showing an empty list; hiding an empty barrier does nothing.
		if ((pieces == null || pieces.Count == 0) && show) {
			BuildBarrier();
			return;
		}

		if (pieces.Count > 0) {
			foreach (GameObject obj in pieces) {
				if (obj != null) {
					obj.SetActive(show);
				}
			}
		}
	}

	public override void Reset() {
		base.Reset();

		Show(true);
	}

	private int GetPieceAt(Vector3 position) {
		if (pieces == null || pieces.Count <= 0) {
			return 0;
		}

		Vector3 local = transform.InverseTransformPoint(position);
		// Divides the unit local span by the piece count; the result is floored to an index and, for
		// example, with 4 pieces a local x of 0.1 gives floor(0.6 / 0.25) = 2.
		float pieceFullWidth = 1f / pieces.Count;

		return Mathf.FloorToInt((local.x + 0.5f) / pieceFullWidth);
	}

	#region Private methods

	private void Update() {
		if (!Enabled || pieces == null || pieces.Count == 0) {
			return;
		}

		// animate barrier bricks
		for (int i = 0; i < pieces.Count; i++) {
			if (pieces[i] == null) {
				continue;
			}
			GameObject obj = pieces[i];
			Vector3 pos = obj.transform.localPosition;

			switch (animationMode) {
				case AnimationMode.EveryOther:
					// Time is multiplied by 2π, so oscilationSpeed is in full cycles per second.
					pos.y = oscilationAmplitude * Mathf.Sin(oscilationSpeed * Mathf.PI * 2f * Time.time + (i % 2));
					break;

				case AnimationMode.Wave:
					pos.y = oscilationAmplitude * Mathf.Sin(oscilationSpeed * Mathf.PI * 2f * Time.time + i);
					break;
			}

			obj.transform.localPosition = pos;
		}

		if (triggerBreak) {
			StartCoroutine(BreakFrom(breakFrom));
			triggerBreak = false;
		}
	}

	/**
	 * Pieces are built in segment-depth groupins.
	 * Each layer has a new layer for depth object.
	 */ 
	private void BuildBarrier() {
		int minPieceCount = 1;
		// get count and fraction loss.
		int numPieces = Mathf.Max(minPieceCount, Mathf.FloorToInt(transform.localScale.x / barrierPieceWidth));
		float residualWidth = transform.localScale.x % barrierPieceWidth;

		// resize
		float spacingSize = sizeMode != SizeMode.None && numPieces > 1 ? residualWidth / (numPieces - 1) : 0;
		Vector3 grBarrierScale = transform.localScale;
		// Pieces are children, so the inverse of the barrier scale cancels it and keeps each piece
		// at its own size in world space.
		Vector3 grBarrierPieceScale = new Vector3(1f / grBarrierScale.x, 1f / grBarrierScale.y, 1f / grBarrierScale.z);

		float pieceFullWidth = (barrierPieceWidth + spacingSize) * grBarrierPieceScale.x;

		if (sizeMode == SizeMode.Scaling) {
			// scale segments and set up offset.
			// scaleX = scaleX + scaleX * (residual / numPieces)
			grBarrierPieceScale += grBarrierPieceScale * (residualWidth / numPieces);
			pieceFullWidth = barrierPieceWidth * grBarrierPieceScale.x;
		}

		// parallelRows
		Vector3 parallelOffset = Vector3.zero;
		// Half the span between the first and last piece centers, subtracted so the row is
		// centered on the barrier origin.
		parallelOffset.x = (numPieces - 1) * pieceFullWidth * 0.5f;
		parallelOffset.z = (depth - 1) * (barrierPieceDepth * 0.5f) * 0.5f;

		for (int i = 0; i < numPieces; i++) {
			for (int j = 0; j < depth; j++) {
				// Odd depth layers are shifted half a piece to the right, so the last column skips
				// them to avoid overhanging the end.
				if (i >= (numPieces - 1) && (j % 2) != 0) {
					continue;
				}

				Vector3 offset = Vector3.zero;
				offset.x = pieceFullWidth * i + pieceFullWidth * 0.5f * (j % 2) - parallelOffset.x;
				offset.y = parallelOffset.y;
				offset.z = barrierPieceDepth * (j % depth) * grBarrierPieceScale.z - parallelOffset.z;

				GameObject obj = AddPiece();
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localPosition = offset;
				obj.transform.localScale = grBarrierPieceScale;
			}
		}
	}

	/**
	 * DestroyImmediate needs to be called when
	 * changing size of nested objects like piece depth
	 */ 
	private void ClearBarrier() {
		if (pieces != null && pieces.Count > 0) {
			for (int i = 0; i < pieces.Count; i++) {
				if (pieces[i] != null) {
					DestroyImmediate(pieces[i]);
				}
			}

			pieces.Clear();
		}
	}

	private GameObject AddPiece() {
		var obj = Instantiate(barrierPiece);
		// The name uses the count before adding, so each name matches the piece's list index.
		obj.name = "Segment" + pieces.Count;
		obj.transform.SetParent(transform);
		pieces.Add(obj);
		return obj;
	}

	private void OnDrawGizmos() {
		if (Application.isPlaying) {
			return;
		}

		// Only in the editor outside play mode; the matrix lets the collider's local center and
		// size be drawn directly.
		BoxCollider b = GetComponent<BoxCollider>();
		if (!hideBox && b) {
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = Color.cyan;
			Gizmos.DrawCube(b.center, b.size);
		}
	}
	#endregion
}
