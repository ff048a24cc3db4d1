/*
 * Acts as a one-shot checkpoint: it disables itself on Trigger and activates its effect. Each
 * frame its text slides up to 0.8 units back along -forward, following AudioManager.BeatTime. The
 * start position is captured in Init, which also requires textMesh.
 */
using UnityEngine;

public class Checkpoint : LevelTriggerBase 
{
	public GameObject triggerEffect;
	public GameObject textMesh;

	private Vector3 startPosition;

	protected override void Init()
	{
		base.Init();
		startPosition = textMesh.transform.localPosition;
	}

	public override void Trigger(Vector3 point, Vector3 direction) 
	{
		Enabled = false;

		base.Trigger(point, direction);

		Debug.Log("Hit checkpoint!");

		if (triggerEffect != null)
		{
			triggerEffect.SetActive(true);
		}
	}

	public void Update ()
	{
		textMesh.transform.localPosition = Vector3.Lerp(startPosition, startPosition - Vector3.forward * 0.8f, AudioManager.BeatTime);
	}

	private void OnDrawGizmos()
	{
		if (Enabled) {
			Gizmos.color = Color.green;
		}
		else {
			Gizmos.color = Color.gray;
		}

		if (colliders[0] != null && colliders[0] is BoxCollider) {
			BoxCollider b = colliders[0] as BoxCollider;
			Gizmos.DrawCube(transform.position + b.center, b.size);
		}
	}
}
