/*
 * Extends surface activation by pushing a state to every linked InteractionTarget. Activate marks
 * each target Activated and Deactivate marks each Inactive, but only when the surface is enabled
 * and has targets. The base surface handling then runs in every case.
 */
using UnityEngine;

public class InteractableSurface : SurfaceProperties
{
    [Header("Interactable properties")]
    public bool isEnabled = true;
    public bool playerActivated = true;
    public bool projectileActivated = false;

    public InteractionTarget[] targets;

    public override void Activate()
    {
        if (isEnabled && HasTargets())
        {
            foreach (InteractionTarget target in targets)
            {
                target.State = InteractionTarget.ObjectState.Activated;
            }
        }

        // Runs even when the surface is disabled or has no targets, so base activation is never
        // skipped.
        base.Activate();
    }


    public override void Deactivate()
    {
        if (isEnabled && HasTargets())
        {
            foreach (InteractionTarget target in targets)
            {
                target.State = InteractionTarget.ObjectState.Inactive;
            }
        }

        base.Deactivate();
    }

    /// <summary>
    /// A null array and an empty array both count as no targets, which keeps the loops above from
    /// failing on an unassigned array.
    /// </summary>
    public bool HasTargets()
    {
        if (targets != null && targets.Length > 0)
        {
            return true;
        }

        return false;
    }
}
