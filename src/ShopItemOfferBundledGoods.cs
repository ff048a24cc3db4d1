/*
 * Shows one bundled good in an offer: its name from the short code, with the amount as a
 * parameter, and its icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemOfferBundledGoods : MonoBehaviour
{
    public LocalizedText header;

    public ImagePivotAligner icon;

    public void SetData(string shortCode, int amount)
    {
        header.key = "ID_ITEM_" + shortCode + "_NAME";
        header.AddParam(amount);
        icon.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, shortCode);
    }
}
