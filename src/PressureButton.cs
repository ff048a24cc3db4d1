/*
 * While the button is enabled and has targets, Activate sets every target to Activated and
 * Deactivate sets every target to Inactive, each playing its own sound.
 */
using UnityEngine;

public class PressureButton : InteractableSurface
{

    public override void Activate()
    {
        if(isEnabled && HasTargets())
        {
            foreach(InteractionTarget target in targets)
            {
                // States are set unconditionally, so targets in the Disabled state are overwritten
                // too.
                target.State = InteractionTarget.ObjectState.Activated;
            }
            AudioManager.PlaySFXClip("PressurePlateActivated", 1);
        }
    }

    public override void Deactivate()
    {
        if(isEnabled && HasTargets())
        {
            foreach(InteractionTarget target in targets)
            {
                target.State = InteractionTarget.ObjectState.Inactive;
            }
            AudioManager.PlaySFXClip("PressurePlateDeactivated", 1);
        }
    }
}
