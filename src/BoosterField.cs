/*
 * Builds and maintains the visible mesh of a speed-boost strip made of segments laid side by side
 * along x. GenerateMesh repeats a source mesh once per segment, stretching each copy to the
 * segment's width and coloring its vertices by the segment's speed value. UpdateFields calls it
 * only when the MeshFilter has no mesh yet, then sums the widths into totalWidth before
 * UpdateCollider runs. Level Start and Restart events switch the field back to active through a
 * handler that is subscribed only while the component is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoosterField : EventField {
    // Source mesh
    public Mesh sourceMesh = null;

    // Settings
    [SerializeField]
    private bool m_isActive = true;
    /// <summary>
    /// Vertex colors chosen per segment in GenerateMesh: fast for values at or above fastSpeed,
    /// medium for values at or above mediumSpeed, slow for everything below.
    /// </summary>
    public Color fastColor = new Color(1f, 225f/255f, 54f/255f);
    public Color mediumColor = new Color(1f, 142f/255f, 53f/255f);
    public Color slowColor = new Color(1f, 38f/255f, 63f/255f);

    // Speed step values
    public static float minValue = 15f;
    public static float maxValue = 35f;
    /// <summary>
    /// Only mediumSpeed and fastSpeed act as color thresholds in GenerateMesh: a value of 22 gets
    /// mediumColor, 25 gets fastColor and 15 gets slowColor.
    /// </summary>
    public static float slowSpeed = 15f;
    public static float mediumSpeed = 20f;
    public static float fastSpeed = 25f;

    /// <summary>
    /// Height that GenerateMesh forces onto every segment, whatever height the segment held before.
    /// </summary>
    private float segmentHeight = 2.585246f;

    #region MonoBehaviour
    public void OnEnable() {
        // Paired with the removal in OnDisable, so a disabled or destroyed field stops receiving
        // level events.
        GameEvents.levelEvent += OnLevelEvent;
    }

    public void OnDisable() {
        GameEvents.levelEvent -= OnLevelEvent;
    }
    #endregion

    #region Event handling
    private void OnLevelEvent (GameEvents.LevelEventType type) {
        switch (type) {
            case GameEvents.LevelEventType.Start:
            case GameEvents.LevelEventType.Restart:
                IsActive = true;
                break;
        }
    }
    #endregion

    #region Properties
    public bool IsActive { get { return m_isActive; } set { m_isActive = value; } }
    #endregion

    #region EventField Interface
    protected override void UpdateFields () {
        // Builds a mesh only when none is assigned, so an existing mesh is kept even if segment
        // widths have changed; call GenerateMesh directly to rebuild.
        if (segments != null && segments.Length > 0 && GetComponent<MeshFilter>().sharedMesh == null) {
            GenerateMesh();
        }
        // totalWidth is reset and re-summed before UpdateCollider, so the collider sees the
        // current widths.
        totalWidth = 0;
        int segmentCount = segments.Length;
        for (int i = 0; i < segmentCount; i++) {
            totalWidth += segments[i].width;
        }
        UpdateCollider();
    }
    #endregion

    #region Mesh generation
    public void GenerateMesh () {
        if (segments == null || segments.Length == 0) {
            return;
        }
        totalWidth = 0;
        int segmentCount = segments.Length;
        for (int i = 0; i < segmentCount; i++) {
            totalWidth += segments[i].width;
            if (segments[i].height != segmentHeight) {
                segments[i].height = segmentHeight;
            }
        }

        List<Vector3> verts = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<Vector3> normals = new List<Vector3>();
        List<Vector4> tangents = new List<Vector4>();
        List<Color> colors = new List<Color>();

        int submeshCount = sourceMesh.subMeshCount;
        List<List<int>> tris = new List<List<int>> ();
        for (int s = 0; s < submeshCount; s++) {
            tris.Add(new List<int>());
        }


        // Each segment copy starts where the previous one ended: with widths 3 and 2, segment 0
        // sits at x 0 and segment 1 at x 3, and z is fixed at 1.
        Vector3 translate = Vector3.zero;
        translate.z = 1f;
        for (int i = 0; i < segmentCount; i++) {
            if (i > 0) {
                translate.x += segments[i - 1].width;
            }
            int vertexCount = sourceMesh.vertexCount;
            for (int j = 0; j < vertexCount; j++) {
                Vector3 scale = Vector3.one;
                Vector2 uvScale = Vector2.one;
                // Only source vertices with x above 0.5 are stretched, so a vertex at x 1 lands at
                // x equal to the segment width while vertices at x 0 stay put. U is scaled the
                // same way, so the texture repeats once per unit of width.
                if (sourceMesh.vertices[j].x > 0.5f) {
                    scale.x = segments[i].width;
                    uvScale.x = segments[i].width;
                }
                verts.Add(MimosaEditorUtils.MultiplyVectors(sourceMesh.vertices[j], scale) + translate);
                uvs.Add(MimosaEditorUtils.MultiplyVectors(sourceMesh.uv[j], uvScale));
                normals.Add(sourceMesh.normals[j]);
                tangents.Add(sourceMesh.tangents[j]);
                if (segments[i].value >= fastSpeed) {
                    colors.Add(fastColor);
                } else if (segments[i].value >= mediumSpeed) {
                    colors.Add(mediumColor);
                } else {
                    colors.Add(slowColor);
                }
            }

            for (int s = 0; s < submeshCount; s++) {
                int triCount = sourceMesh.GetIndices(s).Length;
                // Indices are offset by the vertices already emitted: with an 8-vertex source,
                // segment 2's indices start at 16. Each source submesh keeps its own triangle
                // list.
                int meshId = sourceMesh.vertexCount * i;
                for (int j = 0; j < triCount; j++) {
                    tris[s].Add(meshId + sourceMesh.GetIndices(s)[j]);
                }
            }
        }
        Mesh mesh = new Mesh();
        mesh.name = "BoosterMesh";
        mesh.SetVertices(verts);
        mesh.SetUVs(0, uvs);
        mesh.SetNormals(normals);
        mesh.SetTangents(tangents);
        mesh.SetColors(colors);

        mesh.subMeshCount = tris.Count;
        for (int s = 0; s < mesh.subMeshCount; s++) {
            mesh.SetTriangles(tris[s], s);
        }
        // Assigned as sharedMesh, so the check in UpdateFields finds it and does not rebuild.
        GetComponent<MeshFilter>().sharedMesh = mesh;
    }
    #endregion
}
