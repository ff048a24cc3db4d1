/*
 * Sets up one reward entry from a short code. Four loot crate codes show a small crate image with
 * a fixed width of 100. Any other code is looked up in the store inventory and shown as a type
 * label and a name label colored by rarity. The chosen width goes to the LayoutElement so the
 * parent layout reserves enough room.
 */
using Backend.Model.Inventory;
using static Backend.Services;
using UnityEngine;
using UnityEngine.UI;

public class ItemReward : MonoBehaviour
{
    public LocalizedText typeLabel;
    public LocalizedText nameLabel;
    public Image image;
    
    private LayoutElement layoutElement;
    
    public void SetData(string shortCode)
    {
        // Everything is reset first, so a code that matches nothing leaves an empty entry with
        // width 0.
        image.gameObject.SetActive(false);
        typeLabel.text = "";
        nameLabel.text = "";
        var width = 0f;
        
        if (shortCode == "LOOT_CRATE_COMMON") {
            image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Common_SMALL");
            image.SetNativeSize();
            image.gameObject.SetActive(true);
            width = 100f;
        }
        else if (shortCode == "LOOT_CRATE_RARE") {
            image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Rare_SMALL");
            image.SetNativeSize();
            image.gameObject.SetActive(true);
            width = 100f;
        }
        else if (shortCode == "LOOT_CRATE_EPIC") {
            image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Epic_SMALL");
            image.SetNativeSize();
            image.gameObject.SetActive(true);
            width = 100f;
        }
        else if (shortCode == "LOOT_CRATE_LEGENDARY") {
            image.sprite = IconData.GetSprite(IconData.UiIconCollections.Icons, "LootCrate_Legendary_SMALL");
            image.SetNativeSize();
            image.gameObject.SetActive(true);
            width = 100f;
        }
        else {
            // Only the first inventory item with this short code is used.
            var item = StoreService.inventory.Find(x => x.shortCode == shortCode);
            if (item != null) {
                typeLabel.text = item.GetLocalizedType().ToUpper();
                nameLabel.text = item.GetLocalizedCategory() + " " + item.GetLocalizedName();
                nameLabel.color = ColorSettings.GetColorForKey("rarity_" + item.rarity.ToString().ToLower() + "_color");
                // The entry is as wide as the wider of the two labels.
                width = Mathf.Max(typeLabel.preferredWidth, nameLabel.preferredWidth);
            }
            else {
                Debug.LogWarning("Can't find inventoryItem with shortCode: " + shortCode);
            }
        }

        // Looked up once on first use and then kept.
        if(layoutElement == null)
            layoutElement = GetComponent<LayoutElement>();

        layoutElement.minWidth = width;
    }
}
