/*
 * Base component for editable segment pieces. Flags record which edits a subclass allows. The four
 * edit methods do nothing until a subclass overrides them. GetBounds merges the world bounds of
 * the direct children.
 */
using UnityEngine;

public class SegmentPieceBase : MonoBehaviour
{
    /// <summary>
    /// Editing flags hidden from the inspector; subclasses set them, as SlantSegment does in
    /// OnEnable.
    /// </summary>
    [HideInInspector]
    public bool canMove = true;
    [HideInInspector]
    public bool canFlip = true;
    [HideInInspector]
    public bool canRotate = true;
    [HideInInspector]
    public bool canStretch = true;

    public virtual void Move(Vector2 offset) { }
    public virtual void Flip(Vector2 offset) { }
    public virtual void Rotate(float offset) { }
    public virtual void Stretch(Vector2 offset) { }

    public Bounds GetBounds()
    {
        // Starting from a zero-size box at this object's position means the result always contains
        // that point, even with no children.
        Bounds bounds = new Bounds(transform.position, Vector3.zero);
        // Iterating a Transform visits direct children only, so deeper descendants are not
        // measured.
        foreach (Transform t in transform)
        {
            bounds.Encapsulate(GetBounds(t));
        }
        return bounds;
    }

    private Bounds GetBounds(Transform selection)
    {
        Renderer rr = selection.GetComponent<Renderer>();
        // A child with no renderer and no box collider returns an empty box at this object's
        // position, which is already inside the encapsulated bounds.
        Bounds bound = new Bounds(transform.position, Vector3.zero);

        // A child's renderer takes priority over a box collider on the same child.
        if (rr != null)
        {
            bound = rr.bounds;            
        }

        else
        {
            BoxCollider bc = selection.GetComponent<BoxCollider>();
            if (bc != null)
            {
                bound = bc.bounds;                
            }
        }

        return bound;
    }
}
