/*
 * Marks the first N stat parts as Active and resets every other part to None. A count above the
 * number of parts logs an error and changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizationStatsHolder : MonoBehaviour
{
    public CustomizationStatsPart[] parts;

    public void SetActiveParts(int activePartsCount)
    {
        if (activePartsCount > parts.Length)
        {
            Debug.LogError("Active parts is greater than the amount of parts");
            return;
        }

        // A count of zero or below falls through to None for every part.
        for (int i = 0, len = parts.Length; i < len; i++) 
        {
            if (i < activePartsCount)
            {
                parts[i].SetState(CustomizationStatsPart.StatStates.Active);
            }
            else
            {
                parts[i].SetState(CustomizationStatsPart.StatStates.None);
            }
        }
    }
}
