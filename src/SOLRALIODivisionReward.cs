/*
 * Shows a small division icon paired with an increase or decrease arrow. SetDivision sets both
 * sprites and activates the object, while SetActive only toggles it.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

public class SOLRALIODivisionReward : MonoBehaviour
{
    public ImagePivotAligner icon;
    public Image increaseIcon;

    public void SetDivision(int div, bool increase = true)
    {
        icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LeagueDivision_" + div + "_small");
        // The increase flag selects the arrow sprite; the division icon name is built from div.
        increaseIcon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, increase ? "IncreaseIcon" : "DecreaseIcon");

        SetActive(true);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }
}
