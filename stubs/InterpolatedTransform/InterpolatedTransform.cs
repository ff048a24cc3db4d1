// Stand-in for InterpolatedTransform of the public Unity "timestep interpolation" snippet, written from its
// callers in src (InterpolatedTransformUpdater, MIMCharacterBase, MIMProjectileBase, Lorviro/IBCamera).
using UnityEngine;

/// <summary>
/// Smooths an object moved in fixed steps, for the frames drawn between them. Nothing is drawn here, so the
/// transform always holds the state of the latest fixed step: what physics and the scripts that move the
/// object must see on every step, whatever order the engine calls them in. The snippet's calls have nothing
/// to smooth or forget.
/// </summary>
public class InterpolatedTransform : MonoBehaviour
{
    /// <summary>Records the state a fixed step left behind; called after the step's movement.</summary>
    public void LateFixedUpdate()
    {
    }

    /// <summary>Forgets the history, so the object shows where it is now (after a teleport).</summary>
    public void ResetTransforms()
    {
    }
}
