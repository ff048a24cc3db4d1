/*
 * Shows a customization reward from its short code: the item looked up in StoreService decides the
 * icon sprite by type, the label keys, and a rarity colour applied to icon and both labels. The
 * row is then sized to the icon width, plus a gap, plus the wider of the two labels.
 */
using static Backend.Services;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationRewardItem : MonoBehaviour
{
    public Image icon;
    public LocalizedText customizationTypeLabel;
    public LocalizedText customizationObjectLabel; 

    [Header("sprites")]
    public Sprite suit;
    public Sprite ball;
    public Sprite trail;
    public Sprite emote;

    public float space = 30;

    RectTransform rt;
    Vector2 startSize;

    public void SetShortCode(string shortCode)
    {
        var item = StoreService.GetInventoryItem(shortCode);
        // Item types other than these four leave the previously assigned sprite in place.
        switch (item.type)
        {
            case Backend.Model.Inventory.InventoryItem.ItemTypes.Suit:
                icon.sprite = suit;
                break;
            case Backend.Model.Inventory.InventoryItem.ItemTypes.Emote:
                icon.sprite = emote;
                break;
            case Backend.Model.Inventory.InventoryItem.ItemTypes.Ball:
                icon.sprite = ball;
                break;
            case Backend.Model.Inventory.InventoryItem.ItemTypes.Trail:
                icon.sprite = trail;
                break;
        }

        float width = 0;

        icon.SetNativeSize();
        // Both labels are moved to x equal to the negative of the icon's native width plus space,
        // keeping their y.
        width = icon.rectTransform.sizeDelta.x + space;
        customizationTypeLabel.rectTransform.anchoredPosition = new Vector2(-width, customizationTypeLabel.rectTransform.anchoredPosition.y);
        customizationObjectLabel.rectTransform.anchoredPosition = new Vector2(-width, customizationObjectLabel.rectTransform.anchoredPosition.y);

        customizationTypeLabel.key = item.GetCategoryKey();
        customizationObjectLabel.key = item.GetNameKey();


        // The colour key is built from the lower-cased rarity name, so a rarity named Rare looks
        // up "rarity_rare_color".
        Color color = ColorSettings.GetColorForKey("rarity_" + item.rarity.ToString().ToLower() + "_color");
        customizationTypeLabel.color = color;
        customizationObjectLabel.color = color;
        icon.color = color;

        // Example: icon 64 wide with space 30 gives 94; with labels 120 and 90 wide the row
        // becomes 94 + 120 = 214 wide.
        float secondfield = Mathf.Max(customizationTypeLabel.rectTransform.sizeDelta.x, customizationObjectLabel.rectTransform.sizeDelta.x);
        width += secondfield;

        // The starting size is recorded only on the first call; only its height is reused, so the
        // height never changes.
        if (rt == null)
        {
            rt = GetComponent<RectTransform>();
            startSize = rt.sizeDelta;
        }

        rt.sizeDelta = new Vector2(width, startSize.y);
    }
}
