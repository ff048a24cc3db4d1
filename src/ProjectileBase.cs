/*
 * Moves a pooled projectile each LateUpdate along its direction and sweeps a sphere over the step
 * to find what it would hit. Launch sets the direction, speed and boost. Destroy zeroes the
 * direction, which stops all movement, and hands the object back to ObjectPool. A solid hit snaps
 * the projectile to the contact point and calls OnHitObject. A trigger hit on a FinishField
 * completes the level.
 */
using UnityEngine;

[RequireComponent (typeof (Collider))]

public class ProjectileBase : MonoBehaviour {

	/// The LayerMask determines which layer this projectile should collide with.
	public LayerMask mask;

	[Header ("Settings")]
	public float radius = 0.2f;
	public float maxSpeed = 100;
	public float speedDrag = 2;

	public Vector3 velocity { get; protected set; }
	public Vector3 direction { get; protected set; }
	public float speed { get; protected set; }
	public float boost { get; protected set; }

	public bool allowOutsideInfluence = true;
	/// <summary>
	/// Other code adds to this value. It is applied once per frame and then cleared, and left
	/// untouched while allowOutsideInfluence is false.
	/// </summary>
	[HideInInspector] public Vector3 outsideInfluence = Vector3.zero;

	[Header ("Effects")]
	public GameObject destructionEffect;

	public virtual void Launch (Vector3 direction, float speed, float boost) {
        Debug.Log("Launch projectile :: Direction : " + direction.normalized.x +" "+ direction.normalized.y);
		// Reset things
		outsideInfluence = Vector3.zero;
		velocity = Vector3.zero;

		// Save parameters
		this.direction   = direction;
		this.speed       = speed;
		this.boost       = boost;
	}

	void LateUpdate () {
		// Move the projectile
		if (direction != Vector3.zero) {
			if (allowOutsideInfluence && outsideInfluence != Vector3.zero) {
				direction += outsideInfluence * Time.deltaTime;
				outsideInfluence = Vector3.zero;
			}
				// Boost decays toward zero by speedDrag times deltaTime each frame. At 60 fps with
				// speedDrag 2, that is about 3.3% per frame.
				boost = Mathf.Lerp(boost, 0f, speedDrag * Time.deltaTime);
				Vector3 normalizedDirection = direction;
				normalizedDirection = normalizedDirection.normalized;
				// The direction is normalized, so its length only affects heading. For example,
				// speed 80 plus boost 40 is clamped to a maxSpeed of 100.
				velocity = normalizedDirection * Mathf.Clamp(speed + boost, 0, maxSpeed);

				predictedPosition = transform.position + velocity * Time.deltaTime;

			// Equals the length of this frame's step, which limits the sweep to the distance
			// actually travelled.
			float distance = Vector3.Distance(transform.position, predictedPosition);
			Debug.DrawLine(transform.position, predictedPosition, Color.green);

			RaycastHit hit;
			Ray ray = new Ray(transform.position, direction);
            if (Physics.SphereCast(ray, radius, out hit, distance, mask)) {
                if (!hit.collider.isTrigger)
                {
                    // A Ray stores a normalized direction, so this is the sphere centre at the
                    // moment of contact.
                    Vector3 roundedPos = transform.position + (ray.direction * hit.distance);

                    predictedPosition = roundedPos;
                    transform.position = predictedPosition;

                    OnHitObject(hit);
                }
				else
				{
                    EventField eventField = hit.collider.GetComponent<EventField>();

                    if (eventField) {
                        // The check uses the exact type, so subclasses of FinishField do not
                        // match.
                        if (eventField.GetType() == typeof(FinishField)) {
                            FinishField finish = eventField as FinishField;
                            Debug.Log("Got score: " + finish.GetScore(hit.point));

                            GameEvents.LevelEvent(GameEvents.LevelEventType.Complete);
                            UIEvents.InvokeShowUIScreenEvent(UIEvents.UIScreen.ResultScreen, true);
                            AudioManager.PlaySFXClip("Goal");
              
                            Destroy(true);
                        }
                        else if (eventField.GetType() == typeof(BoosterField)) {
                        }
                    }
                }
			}
            transform.position = predictedPosition;
		}
	}

	protected virtual void OnHitObject (RaycastHit hit) {
		Destroy();
	}

	public virtual Vector3 Position{
        get { return transform.position; }
    }

	/// <summary>
	/// The destruction effect is fetched from the pool by the prefab's name.
	/// </summary>
	public virtual void Destroy (bool addFX = true) {
		// Stop moving
		direction = Vector3.zero;

		// Spawn a destruction effect if applicable
		if(addFX && destructionEffect != null) {

			ObjectPool.instance.GetObject(destructionEffect.name, transform.position, Quaternion.identity);
		}

		// Add to object pool
		ObjectPool.instance.PoolObject (gameObject);
	}

	Vector3 predictedPosition;

	/// <summary>
	/// Keeps drawing at the last predicted position after the projectile stops.
	/// </summary>
	void OnDrawGizmos () {
		if (predictedPosition != Vector3.zero) {
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere (predictedPosition, radius);
		}
	}
}
