/*
 * A mine that explodes when hit and sets off nearby mines in a delayed chain. At Awake,
 * FindNeighbours records other mines with colliders on chainReactionLayer inside the explosion
 * radius, sorted nearest first. Explode marks the mine activated and stops the projectile and its
 * parent's controller from colliding with it. It then starts a coroutine that shows the blast for
 * player projectiles only, then explodes each enabled, not yet activated neighbour after
 * chainReactionDelay. Reset restores the intact mesh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Backend.Services;

public class Mine : LevelTriggerBase {

	[Header("Mine settings")]
	public Renderer meshRenderer;
	public Vector3 rotationVector;
	public float chainReactionDelay = 0.01f;

	[Header("Explosion")]
	public GameObject explosionEffect;
	public SphereCollider explosionArea;
	public LayerMask chainReactionLayer;

	[SerializeField] private Neighbour[] neighbours;
	/// <summary>
	/// Set synchronously in Explode before the coroutine starts, so a mine reached twice in one
	/// chain explodes only once; it also stops the spin in Update.
	/// </summary>
	[HideInInspector] public bool activated;

	protected override void Init() {
		base.Init();
		meshRenderer.sharedMaterial = EnvironmentManager.MineMaterial;
		FindNeighbours();

		// A once-only tutorial like the laser's, but shown when a mine is initialised in Endless
		// mode rather than when it triggers.
		if (GameManager.CurrentGameMode == GameManager.GameModes.Endless &&
			!UserService.User.tutorialModel.mineTutorial) {
			UserService.User.tutorialModel.SetFlag("mineTutorial", true);

			PopupManager.PopupOptions options = new PopupManager.PopupOptions {
				imageId = "mines"
			};

			PopupManager.Show("ID_POPUP_TUTORIAL_MINES_HEADER", "ID_POPUP_TUTORIAL_MINES_DESCRIPTION", "ID_POPUP_OK", GameManager.Resume, PopupManager.PopupTypes.Information, 710, options);
			GameManager.Pause();
		}
	}

	public override void Reset() {
		base.Reset();

		activated = false;
		meshRenderer.gameObject.SetActive(true);
		explosionEffect.SetActive(false);
	}

	public void Trigger(MIMProjectileBase projectile, Vector3 point, Vector3 direction) {
		base.Trigger(point, direction);

		// A zero delay skips the wait, so this mine's blast and its neighbour calls run in the
		// same frame.
		Explode(projectile, 0f);
	}

	public void Explode(MIMProjectileBase projectile, float delay) {
		activated = true;

		if (colliders != null && colliders.Length > 0) {
			for (int i = 0; i < colliders.Length; i++) {
				projectile.IgnoreCollider(colliders[i]);
				projectile.parent.Controller.IgnoreCollider(colliders[i]);
			}
		}

		StartCoroutine(ExplodeRoutine(projectile, delay));
	}

	private IEnumerator ExplodeRoutine(MIMProjectileBase projectile, float delay) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}

		// Blast visuals, sound and tracking happen only for player projectiles; other projectiles
		// still spread the chain, but without them.
		if (projectile is MIMPlayerProjectile) {
			meshRenderer.gameObject.SetActive(false);
			explosionEffect.SetActive(true);

			// Sound effect
			AudioManager.PlaySFXClip( triggerAudio, 1 );
			TrackingManager.Track(TrackingManager.Type.MinesHit);
		}

		if (neighbours != null && neighbours.Length > 0) {
			for (int i = 0; i < neighbours.Length; i++) {
				var neighbour = neighbours[i].mine;

				if (neighbour.Enabled && !neighbour.activated) {
					// Each hop adds chainReactionDelay: with 0.01 s, a mine three hops away goes
					// off no earlier than 0.03 s after the first.
					neighbour.Explode(projectile, chainReactionDelay);
				}
			}
		}
	}

	void FindNeighbours() {
		// Runs once from Init, so only mines already present at Awake are found, and the radius is
		// used without the collider's scale or centre.
		var neighbourColliders = Physics.OverlapSphere( transform.position, explosionArea.radius, chainReactionLayer );

		var neighboursList = new List<Neighbour>();
		if (neighbourColliders != null && neighbourColliders.Length > 0) {
			for (int i = 0; i < neighbourColliders.Length; i++) {
				var mine = neighbourColliders[i].GetComponentInParent<Mine>();

				// GetComponentInParent lets a child collider stand for its mine. A mine with
				// several colliders in range is added once per collider, and the activated check
				// skips the repeats later.
				if (mine != null && mine != this) {
					neighboursList.Add(new Neighbour(mine, Vector3.Distance(transform.position, mine.transform.position)));
				}
			}
		}

		neighbours = new Neighbour[neighboursList.Count];
		neighbours = neighboursList.OrderBy(neighbour => neighbour.distance).ToArray();
	}

	void Update() {
		if (!activated) {
			meshRenderer.transform.Rotate(rotationVector * Time.deltaTime);
		}
	}

	void OnDrawGizmos() {
		// Edit mode only: draws each sphere collider in the mine's local space.
		if (!Application.isPlaying && colliders != null && colliders.Length > 0) {
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = Color.red;
			for (int i = 0; i < colliders.Length; i++) {
				if (colliders[i] is SphereCollider) {
					SphereCollider size = colliders[i] as SphereCollider;
					Gizmos.DrawSphere(Vector3.zero, size.radius);
				}
			}
		}
	}

	void OnDrawGizmosSelected() {
		if (neighbours != null && neighbours.Length > 0) {
			for (int i = 0; i < neighbours.Length; i++) {
				Gizmos.color = Color.red;
				Gizmos.DrawLine(transform.position, neighbours[i].mine.transform.position);
			}
		}
	}

	[System.Serializable]
	public struct Neighbour {
		public Mine mine;
		public float distance;

		public Neighbour(Mine mine, float distance) {
			this.mine = mine;
			this.distance = distance;
		}
	}
}
