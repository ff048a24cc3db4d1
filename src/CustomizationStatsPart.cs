/*
 * Toggles the two overlays of one stat slot: Active shows only the active overlay, New shows only
 * the new overlay, and None hides both.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizationStatsPart : MonoBehaviour
{
    public GameObject activeOverlay;
    public GameObject newOverlay;

    public enum StatStates
    {
        None,
        Active,
        New
    }

    public void SetState(StatStates state)
    {
        bool activeShow = false;
        bool newShow = false;

        // Any state not matched leaves both flags false, so both overlays are hidden.
        switch (state)
        {
            case StatStates.Active:
                activeShow = true;
                break;
            case StatStates.New:
                newShow = true;
                break;
        }
            
        activeOverlay.SetActive(activeShow);
        newOverlay.SetActive(newShow);
    }
}
