using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(BoxCollider))]

public class EventField : MonoBehaviour {

	protected BoxCollider collider;
	protected MeshFilter filter;

	public EventFieldSegment[] segments;
	public bool invert = false;
	protected float totalWidth;
	public bool drawGizmos = true;

	void Awake () {

		if (!filter) filter = GetComponent<MeshFilter>();
		if (!collider) collider = GetComponent<BoxCollider>();

		collider.isTrigger = true;

		UpdateFields();

	}

	/// <summary>
	/// Returns the index of the segment whose local x range [start, start + width) holds the point,
	/// walking left to right from x = 0. A point left of 0, past the total width, or with no
	/// segments at all falls back to 0, so callers always get a valid index when segments exist.
	/// Example: widths 1, 2, 1 and local x 1.5 gives 1.
	/// </summary>
	public virtual int GetSegmentAtPosition (Vector3 position) {

		if (segments != null && segments.Length > 0) {
			Vector3 localPos = transform.InverseTransformPoint(position);

			float x = 0;

			for (int i = 0; i < segments.Length; i++) {
				float xOffset = x;
				x += segments[i].width;
				if (localPos.x < x && localPos.x >= xOffset) {
					return i;
				}
			}
		}

		return 0;
	}

	protected virtual EventFieldSegment[] GetSegments () {
		return segments;
	}



	protected virtual void UpdateFields () {

		// Bail early if the segments don't exist;
		if (segments == null || segments.Length == 0) return;


		// Calculate the total width
		totalWidth = 0f;
		foreach (EventFieldSegment segment in segments) {
			totalWidth += segment.width;
		}


		MeshData meshData = new MeshData();

		float xOffset = 0f;

		// Loop through our segments and update the vertices
		for (int i = 0; i < segments.Length; i++) {

			// Width is used as given, since the mesh is in local space, but height is divided by
			// the local y scale, so the same segment values produce different proportions once
			// the transform is scaled.
			float width = segments[i].width;
			float height = segments[i].height / transform.localScale.y;
			
			float x = xOffset;
			float y = 0f;

			// When inverted the quad hangs below the origin, from -height up to 0, instead of
			// rising from 0.
			if (invert) y = -height;

			float z = 1f;
				
			// link to the mesh
			AddQuad(x, y, z, width, height, meshData);

			// update the uv
			MapUV(segments[i].UVOffset.x, segments[i].UVOffset.y, meshData);

			// Move the xOffset for the next loop
			xOffset += width;
		}

		// Render the resulting mesh
		RenderMesh(meshData);

		// The collider is sized from totalWidth, which is the sum of widths, matching the mesh.
		UpdateCollider();
	}

	protected virtual void UpdateCollider () {
		// Update and re-center the collider
		float height = 0.25f;
		// The collider is a thin trigger strip 0.25 high and 2 deep. It is centred at half the
		// total width, so it starts at local x 0 like the segments do.
		collider.size = new Vector3(totalWidth, height, 2f);

		if (invert) {
			collider.center = new Vector3 (collider.size.x/2, -(height/2f), 0);
		} else {
			collider.center = new Vector3 (collider.size.x/2, height/2f, 0);
		}
	}

	private void RenderMesh (MeshData meshData) {

		filter.mesh.Clear();
		filter.mesh.vertices = meshData.vertices.ToArray();
		filter.mesh.triangles = meshData.triangles.ToArray();
		filter.mesh.uv = meshData.uv.ToArray();
		filter.mesh.name = "EventField Mesh";

		filter.mesh.RecalculateNormals();
	}

	/// <summary>
	/// Vertices go bottom-left, top-left, top-right, bottom-right. AddQuadTriangles relies on this
	/// order to build the triangles 0-1-2 and 0-2-3.
	/// </summary>
	private MeshData AddQuad (float x, float y, float z, float width, float height, MeshData meshData) {

		// Create the quad's vertices
		meshData.AddVertex(new Vector3(x, y, z));
		meshData.AddVertex(new Vector3(x, y + height, z));
		meshData.AddVertex(new Vector3(x + width, y + height, z));
		meshData.AddVertex(new Vector3(x + width, y, z));

		// Add triangles to the quad.
		meshData.AddQuadTriangles();

		// return the mesh with the changes
		return meshData;
	}

	private MeshData MapUV (float xOffset, float yOffset, MeshData meshData) {
		meshData.uv.AddRange(GetQuadUVs(xOffset, yOffset));
		return meshData;
	}

	/// <summary>
	/// Each segment maps one whole UV tile, shifted by its UVOffset. Example: offset (2, 0) gives u
	/// from 2 to 3 and v from 0 to 1.
	/// </summary>
	protected virtual Vector2[] GetQuadUVs (float xOffset = 0f, float yOffset = 0f) {

		float unitX = 1f;
		float unitY = 1f;

		float unitOffsetX = xOffset;
		float unitOffsetY = yOffset;

		return new Vector2[]{
			new Vector2(unitX * unitOffsetX, unitY * unitOffsetY),
			new Vector2(unitX * unitOffsetX, (unitY * unitOffsetY) + unitY),
			new Vector2((unitX * unitOffsetX) + unitX, (unitY * unitOffsetY) + unitY),
			new Vector2((unitX * unitOffsetX) + unitX, unitY * unitOffsetY)
		};
	}

	public class MeshData {
		public bool generateMeshCollider;
		public List<Vector3> vertices = new List<Vector3>();
		public List<int> triangles = new List<int>();
		public List<Vector2> uv = new List<Vector2>();
		public List<Vector2> uv2 = new List<Vector2>();

		public List<Vector3> colVertices = new List<Vector3>();
		public List<int> colTriangles = new List<int>();

		public void AddVertex(Vector3 vertex) {
			vertices.Add(vertex);
			if (generateMeshCollider) {
				colVertices.Add(vertex);
			}
		}

		public void AddTriangle(int tri) {
			triangles.Add(tri);
			if (generateMeshCollider) {
				// Subtracting the vertex-count gap turns the render index into a collider index,
				// for the case where some vertices were added while the collider flag was off.
				colTriangles.Add(tri - (vertices.Count - colVertices.Count));
			}
		}

		/// <summary>
		/// This must be called right after four AddVertex calls, because it indexes the last four
		/// vertices added.
		/// </summary>
		public void AddQuadTriangles() {
			// add a new quad's worth of vertices
			triangles.Add(vertices.Count - 4);
			triangles.Add(vertices.Count - 3);
			triangles.Add(vertices.Count - 2);

			triangles.Add(vertices.Count - 4);
			triangles.Add(vertices.Count - 2);
			triangles.Add(vertices.Count - 1);
			if (generateMeshCollider) {
				// add a new quad for the collider
				colTriangles.Add(colVertices.Count - 4);
				colTriangles.Add(colVertices.Count - 3);
				colTriangles.Add(colVertices.Count - 2);

				colTriangles.Add(colVertices.Count - 4);
				colTriangles.Add(colVertices.Count - 2);
				colTriangles.Add(colVertices.Count - 1);
			}
		}
	}




	void OnDrawGizmos () {

		// Bail early if we're playing
		if (Application.isPlaying || !drawGizmos) return;

		if (segments != null && segments.Length > 0) {

			Gizmos.matrix = transform.localToWorldMatrix;

			float offsetX = 0f;
			for (int i = 0; i < segments.Length; i++) {

				if (segments[i] == null) continue;

				Vector3 size = Vector3.one;
				size.x = segments[i].width;
				size.y = segments[i].height;

				Vector3 position = Vector3.zero;
				// The gizmo cubes use the raw segment sizes without the scale adjustments applied
				// to the mesh, so they can differ from the built mesh on a scaled transform.
				position.x += offsetX + size.x/2;

				if (invert) {
					// This works out to -size.y/2, so the cube sits just below the origin, as the
					// inverted mesh does.
					position.y += size.y/2f - size.y;
				} else {
					position.y += size.y/2f;
				}

				offsetX += size.x;

				Color color = Color.white;
				color.a = 0.4f;
				Gizmos.color = color;

				Gizmos.DrawCube(position, size);
			}
		}
	}
}
