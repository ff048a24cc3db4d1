/*
 * While the button is enabled and has targets, Activate flips each target between Inactive and
 * Activated and plays the activation sound once.
 */
using UnityEngine;

public class ToggleButton : InteractableSurface
{

    public override void Activate()
    {
        if(isEnabled && HasTargets())
        {
            foreach(InteractionTarget target in targets)
            {
                switch(target.State)
                {
                    case InteractionTarget.ObjectState.Inactive:
                    {
                        target.State = InteractionTarget.ObjectState.Activated;
                        break;
                    }
                    case InteractionTarget.ObjectState.Activated:
                    {
                        target.State = InteractionTarget.ObjectState.Inactive;
                        break;
                    }
                    case InteractionTarget.ObjectState.Disabled:
                    {
                        // Disabled targets keep their state.
                        break;
                    }
                }
            }
            // The sound plays after the loop even when every target was Disabled and nothing
            // changed.
            AudioManager.PlaySFXClip("PressurePlateActivated", 1);
        }
    }
}
