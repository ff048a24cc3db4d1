/*
 * In edit mode it rescales the tube's end caps whenever its scale changes; at runtime it destroys
 * bouncy projectiles that enter its trigger.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GlassTube : MonoBehaviour {

	public Transform topCap;
	public Transform glasscylinder;
	public Transform bottomCap;

	Vector3 lastScale;

	private void Start () {
	}

	private void OnEnable() {
		lastScale = transform.localScale;
	}

	private void Update () {
		if (!Application.isPlaying) {
			if (lastScale != transform.localScale) {
				lastScale = transform.localScale;

				Transform c = bottomCap;
				// A cap y of x/y cancels the parent's vertical stretch: a scale of (1, 4, 1) gives
				// caps 0.25 tall locally, so their world height equals the x scale.
				Vector3 max = new Vector3(1f, transform.localScale.x / transform.localScale.y, 1f);
				topCap.localScale = max;
				c.localScale = max;
			}
		}
	}

	private void OnTriggerEnter(Collider other) {
		if (other.tag == "Projectile") {
			BouncyProjectile test = other.GetComponent<BouncyProjectile>();

			if (test) {
				test.Destroy(true);
			}
		}
	}
}
