/*
 * Plays visual feedback for a character. Pooled one-shot effects are fetched from ObjectPool by
 * the name of an assigned prefab and placed relative to a given point or the character's own
 * position. The stun, residue and ball effects act on objects already held by this component.
 */
using UnityEngine;

public class CharacterEffects : MonoBehaviour
{
	public EffectBase kickEffect;
	public EffectBase chargedKickEffect;
	public EffectBase teleportOut;
	public EffectBase teleportIn;
	public EffectBase ballDisappear;
	public EffectBase ballAppear;
	public ParticleSystem stunEffect;

	[Header("Teleportation Effects")]
	public ParticleSystem teleportResidue;
	
	public int residueParticles = 200;
	/// <summary>
	/// Points the residue emitter's shape at the given skinned mesh before emitting, so the burst
	/// of residueParticles takes that mesh's surface as its shape; later emits reuse that renderer
	/// until it is set again.
	/// </summary>
	public void TeleportResidue(SkinnedMeshRenderer renderer)
	{
		ParticleSystem.ShapeModule shape = teleportResidue.shape;
		shape.skinnedMeshRenderer = renderer;
		teleportResidue.Emit(residueParticles);
	}

	public void TeleportOut(Vector3 position)
	{
		teleportResidue.Emit(residueParticles);
	}

	public void TeleportIn(Vector3 position)
	{
		// Shifts the spawn point half a unit along negative Z, e.g. (2, 3, 0) becomes (2, 3,
		// -0.5).
		position += (-Vector3.forward * 0.5f);
		ObjectPool.Get(teleportIn.name, position);
	}

	public void KickEffect(Vector3 direction)
	{
		// The effect sits one unit along direction from the character when direction has unit
		// length, and is pulled one unit toward negative Z.
		Vector3 pos = transform.position + direction;
		pos.z -= 1;
		ObjectPool.Get(kickEffect.name, pos, Quaternion.Euler(direction));
	}

	public void ChargedKickEffect(Vector3 direction)
	{
		Vector3 pos = transform.position + direction;
		pos.z -= 1;
		ObjectPool.Get(chargedKickEffect.name, pos, Quaternion.Euler(direction));
	}

	public void Stunned(bool stunned)
	{
		stunEffect.gameObject.SetActive(stunned);
	}

	public void TeleportDust(RaycastHit hit, Vector3 velocity)
	{
		SmokeEffect fx = ObjectPool.Get<SmokeEffect>("TeleportSmokeFX");
		if (fx != null)
		{
			fx.Spawn(hit, velocity);
		}
	}

	public void BallDisappear(Transform targetTransform, float delay)
    {
		ballDisappear.gameObject.SetActive(true);
		ballDisappear.Trigger(targetTransform, delay);
	}

	public void EnableSlideEffect(bool enabled)
	{

	}

	public void Land() 
	{

	}
}
