/*
 * Level trigger that builds its own mesh, in edit mode only, from a floor quad and a sign quad
 * mapped to regions of a 512-pixel texture. It then sizes its BoxCollider to the same footprint.
 * Init records the line's world Y in a static field. Trigger does nothing, and GetScoreTypeAt
 * returns FinishLineZone1 for every position.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(BoxCollider))]
public class FinishLine : LevelTriggerBase {

	/// <summary>
	/// Static and shared, so the most recently initialized finish line sets the value.
	/// </summary>
	public static float currentYPos;

	[HeaderAttribute("FinishLine Settings")]
	[SerializeField]
	private MeshFilter meshFilter;

	private MeshBuilder.MeshData meshData;

	[HeaderAttribute("Confetti")]
	public Transform confettiHolder;
	public Vector3 size = new Vector3(1f, 1f, 1f);

	[HeaderAttribute("Finish Sign")]
	public float SignSizeOffset = 0.01f;
	public float signYPos = 0.5f;


	[Serializable]
	private class FinishLineSegment {
		public ScoreManager.ScoreType type;
		public Color32 color;
		public float width = 1f;

		public FinishLineSegment(ScoreManager.ScoreType type, Color32 color) {
			this.type = type;
			this.color = color;
		}
	}

	private MeshFilter Filter {
		get {
			if (!meshFilter) {
				meshFilter = GetComponent<MeshFilter>();
			}
			return meshFilter;
		}
	}

	protected override void Init() {
		base.Init();

		UpdateMesh();
		UpdateCollider();
		currentYPos = transform.position.y;
	}

	public override void Trigger (Vector3 point, Vector3 direction) {

	}

	public ScoreManager.ScoreType GetScoreTypeAt(Vector3 position) {
		return ScoreManager.ScoreType.FinishLineZone1;
	}

	private void UpdateMesh() {
		// In play mode it returns before touching the mesh or the confetti holder.
		if (Application.isPlaying) {
			return;
		}


		meshData = new MeshBuilder.MeshData();
		float totalDepth = size.x;

		// The floor quad starts at x 0, hangs size.y below the origin, sits at half the z depth
		// and is size.x wide.
		MeshBuilder.AddQuad(0,-size.y, size.z * 0.5f, totalDepth, size.y, Color.white, meshData);

		//Remap floor UV
		MeshBuilder.MapUV(new Vector2(totalDepth * 0.125f, 0.5f), new Vector2(-(totalDepth * 0.125f * 0.5f - 0.0625f), 0), meshData);

		var SignSize = new Vector2(407, 137);
		var SignScale = 0.02f;


		var signSize = new Vector2(375, 62);
		// The sign is 375 × 62 pixels scaled by 0.02, or 7.5 × 1.24 units, and is centred on x;
		// its top sits 0.05 below the origin and it is 0.01 nearer in z than the floor.
		MeshBuilder.AddQuad(totalDepth * 0.5f - (signSize.x * SignScale * 0.5f), -(signSize.y * SignScale * 0.5f + (0.05f)) , size.z * 0.5f - 0.01f, signSize.x * SignScale, signSize.y * SignScale, Color.white, meshData);
		// The UV scale is the pixel size over 512; the v offset is 1 − 137/512 − 62/512, so the
		// sign region sits directly below a 137-pixel band at the top.
		MeshBuilder.MapUV(signSize / 512f, new Vector2(0f, 1 - SignSize.y / 512f - signSize.y / 512f) , meshData);

		MeshBuilder.RenderMesh(Filter, meshData);

		confettiHolder.localPosition = new Vector3(totalDepth * 0.5f, 0, 0);
	}

	private void UpdateCollider() {
		// If the base provides no colliders, the object's own BoxCollider is used.
		if (colliders == null || colliders.Length == 0) {
			colliders = new Collider[1];
			colliders[0] = GetComponent<BoxCollider>();
		}

		BoxCollider collider = colliders[0] as BoxCollider;

		if (!collider) {
			Debug.LogError("FinishLine requires 1 BoxCollider, current collider is " + colliders[0].GetType());
			return;
		}

		// The thickness of 0.25 is divided by the local y scale, with a floor of 0.01, to keep it
		// 0.25 world units; for example, a y scale of 2 gives 0.125.
		collider.size = new Vector3(size.x, 0.25f / Mathf.Max(transform.localScale.y, 0.01f) , size.z);
		// The centre puts the box from x 0 to size.x and hangs it downward from the origin,
		// matching the floor quad.
		collider.center = new Vector3(collider.size.x * 0.5f, -collider.size.y * 0.5f, 0f);
	}
}
