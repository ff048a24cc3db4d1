/*
 * Slanted level segment built from two edge children and one stretchable center child. On enable
 * it allows only stretching and looks up which data entry each child uses by matching child names.
 * Stretch widens the center along local x and moves the second edge by the same amount. It also
 * grows the box collider from its left side and shifts UVs on the right-hand vertices of a private
 * copy of the center mesh.
 */
using UnityEngine;

[SelectionBase]
[ExecuteInEditMode]
public class SlantSegment : SegmentPieceBase
{
    public SegmentData[] centerSegmentsData;
    public SegmentData[] edgeSegmentsData;

    public Transform edge1;
    public Transform center;
    public Transform edge2;

    public int selectedCenter;
    public int selectedEdge1, selectedEdge2;

    private BoxCollider m_bCollider;
    public BoxCollider bCollider
    {
        get
        {
            if(m_bCollider == null)
            {
                m_bCollider = GetComponent<BoxCollider>();
            }          
            return m_bCollider; 
        }
    }

    public bool showDirections;

    void OnEnable()
    {
        canMove = false;
        canFlip = false;
        canRotate = false;
        canStretch = true;

        // Child names such as "Name (1)" are matched against dataName to recover the selected
        // indices.
        selectedCenter = GetIndexForEdge(center.name, centerSegmentsData);
        selectedEdge1 = GetIndexForEdge(edge1.name, edgeSegmentsData);
        selectedEdge2 = GetIndexForEdge(edge2.name, edgeSegmentsData);       
    }

    private int GetIndexForEdge(string edgeName, SegmentData[] data)
    {
        // Removal starts one character before "(", so "Corner (2)" becomes "Corner" without its
        // trailing space. A name with no entry in data gives index 0.
        string n = edgeName;
        int index = n.IndexOf('(');
        if (index != -1)
            n = n.Remove(index - 1);        

        for (int i = 0, n2 = data.Length; i < n2; i++)
        {
            if (data[i].dataName == n)
            {                
                return i;
            }
        }

        return 0;
    }

    public override void Stretch(Vector2 offset)
    {
        MeshFilter centerMesh = center.GetComponent<MeshFilter>();

        // Example with offset.x 1 and the default multiplier 0.70710677: center scale x grows by
        // 2, edge2 moves 1.414, collider size grows 1.414 and its center moves 0.707, so the
        // collider's left side stays fixed.
        float multi = 2f;

        center.localScale += new Vector3(offset.x * multi, 0, 0);

        float stretchMultiplier = 0.70710677f;
        // A null entry or one named "Blank" keeps the default multiplier.
        if (centerSegmentsData[selectedCenter] != null && centerSegmentsData[selectedCenter].dataName != "Blank")
        {
            stretchMultiplier = centerSegmentsData[selectedCenter].stretchMultiplier;
        }


        edge2.localPosition += new Vector3(offset.x * multi * stretchMultiplier, 0, 0);

        bCollider.size += new Vector3(offset.x * multi * stretchMultiplier, 0, 0);
        bCollider.center += new Vector3(offset.x * multi * 0.5f * stretchMultiplier, 0, 0);

        if (centerMesh != null)
        {
            Mesh m = centerMesh.sharedMesh;
            string mn = m.name;

            // The shared mesh is copied once and tagged "_altered", so later stretches edit that
            // copy and not the asset other objects use.
            if(!mn.Contains("_altered"))
            {
                m = Instantiate(m);
                m.name = mn + "_altered";
                centerMesh.sharedMesh = m;
            }

            int vLength = m.uv.Length;

            System.Collections.Generic.List<Vector2> newUVs = new System.Collections.Generic.List<Vector2>();

            for (int i = 0; i < vLength; i++)
            {
                // Only vertices with local x above 0.5 have their UVs shifted. With offset.x 1 and
                // the default multiplier, their u grows by 0.125 × 0.70710677 ≈ 0.0884.
                if (m.vertices[i].x > 0.5f)
                {
                    Vector2 uv = m.uv[i];
                    uv.x += 0.125f * stretchMultiplier * offset.x;
                    newUVs.Add(uv);
                }
                else
                {
                    newUVs.Add(m.uv[i]);
                }
            }

            m.SetUVs(0, newUVs);
        }
    }
}
