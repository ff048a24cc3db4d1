/*
 * Shows the details of one inventory item: its name, a description chosen by how the item is
 * obtained, optional stats, a rarity-coloured name and background, and a single status icon. While
 * enabled, it listens to two static model events. A type change looks up the equipped owned item
 * of that type and passes it down the same path as a direct item change. A null item hides the
 * whole holder rather than clearing the fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemDescriptionPanel : MonoBehaviour {
    public GameObject holder;
    public Image bg;
    [Header("Stats")]
	public LocalizedText statsLabel;
	public CustomizationStatsHolder statsHolder;
    [Header("Labels")]
    public LocalizedText nameLabel;
    public LocalizedText descriptionLabel;
    [Header("Icons")]
    public Image equipedIcon;
    public Image newContentIcon;
    public Image foundInLootcratesIcon;
    public Image purchasableIcon;
    public Image storeOfferIcon;
    public Image rewardItemIcon;
	[Header("Backgrounds")]
	public Sprite backgroundCommon;
	public Sprite backgroundRare;
    public Sprite backgroundEpic;
    public Sprite backgroundLegendary;
    void OnEnable() {
        // Adding handlers here and removing them in OnDisable stops the static events from calling
        // into an inactive panel, so the two pairs must stay matched.
        Models.Customization.SelectedDescriptionItem.OnChangeData += SelectedItemChanged;
        Models.Customization.SelectedType.OnChangeData += SelectedTypeChanged;
    }

    void OnDisable() {
        Models.Customization.SelectedDescriptionItem.OnChangeData -= SelectedItemChanged;
        Models.Customization.SelectedType.OnChangeData -= SelectedTypeChanged;
    }

    /// <summary>
    /// Re-runs the type lookup with the current SelectedType value, which refreshes the panel
    /// without waiting for an event.
    /// </summary>
    public void ForceUpdate(){
        SelectedTypeChanged(Models.Customization.SelectedType.itemType);
    }

    void SelectedTypeChanged(Backend.Model.Inventory.InventoryItem.ItemTypes type){
        // Find returns the first inventory entry that has this type and is both owned and
        // equipped, or null if there is none, and a null then hides the panel.
        var selectedItem = Backend.Services.StoreService.inventory.Find(oFind => oFind.type == type && oFind.ownedByUser == true && oFind.equiped == true);
        Debug.Log($"ItemDescriptionPanel :: SelectedTypeChanged :: type : {type} :: Valid equiped item : {selectedItem!=null}");
        SelectedItemChanged(selectedItem);
    }
	
	void SelectedItemChanged(Backend.Model.Inventory.InventoryItem selectedItem){
        // The holder is shown before the fields are filled and is hidden again only in the null
        // branch, so any non-null item leaves it visible.
        holder.SetActive(true);
        if (selectedItem != null)
        {
            nameLabel.key = $"ID_ITEM_{selectedItem.shortCode}_NAME";
            // Reward and store items get an item-specific description key and take precedence over
            // purchasable, while all other items fall back to a shared purchasable or loot crate
            // text; e.g. a store item with shortCode HAT1 gets ID_ITEM_HAT1_REWARD_DESCRIPTION.
            if (selectedItem.rewardItem || selectedItem.storeItem) {
                descriptionLabel.key = $"ID_ITEM_{selectedItem.shortCode}_REWARD_DESCRIPTION";
            }
			else if (selectedItem.purchasable) {
                descriptionLabel.key = $"ID_CUSTOMIZATION_DESCRIPTION_PURCHASABLE";
			}
			else {
                descriptionLabel.key = $"ID_CUSTOMIZATION_DESCRIPTION_LOOT_CRATE";
			}
            // With no stats type, both the stats label and the stats holder are hidden, so stats
            // from a previous item do not stay on screen.
            if (selectedItem.statsType != Backend.Model.Inventory.InventoryItem.StatsType.None) {
                // The key comes from the enum name in upper case, so the key suffix follows any
                // rename of a StatsType member.
                statsLabel.key = $"ID_CUSTOMIZATION_STATS_{selectedItem.statsType.ToString().ToUpper()}";
                statsLabel.gameObject.SetActive(true);
                statsHolder.gameObject.SetActive(true);
                statsHolder.SetActiveParts(selectedItem.statsValue);
            }
            else {
                statsLabel.gameObject.SetActive(false);
                statsHolder.gameObject.SetActive(false);
            }
            // The colour key is built from the lower-cased rarity name, so rarity Epic gives
            // rarity_epic_color.
            var labelColor = ColorSettings.GetColorForKey($"rarity_{selectedItem.rarity.ToString().ToLower()}_color");

            // A rarity outside these four cases leaves bg.sprite as it was for the previous item.
            switch (selectedItem.rarity)
            {
                case Backend.Model.Inventory.InventoryItem.ItemRarities.Common:
                    bg.sprite = backgroundCommon;
                    break;
                case Backend.Model.Inventory.InventoryItem.ItemRarities.Rare:
                    bg.sprite = backgroundRare;
                    break;
                case Backend.Model.Inventory.InventoryItem.ItemRarities.Epic:
                    bg.sprite = backgroundEpic;
                    break;
                case Backend.Model.Inventory.InventoryItem.ItemRarities.Legendary:
                    bg.sprite = backgroundLegendary;
                    break;
            }
            nameLabel.color = labelColor;
            SetupIcon(selectedItem);
        }
        else
        {
            holder.SetActive(false);
        }
    }

    /// <summary>
    /// Turns on exactly one icon, chosen by priority: equipped, then new, purchasable, store offer,
    /// reward, and loot crate as the fallback. An item that is both equipped and purchasable shows
    /// only the equipped icon. This order puts purchasable ahead of store and reward, whereas the
    /// description key checks reward and store first.
    /// </summary>
    void SetupIcon(Backend.Model.Inventory.InventoryItem selectedItem){
        bool equipIcon = false, newItemIcon = false, purchIcon = false, storeIcon = false, rewardIcon = false, lootIcon = false;

        if(selectedItem.equiped) {
            equipIcon = true;
        } else if(selectedItem.newContent) {
            newItemIcon = true;
        } else if(selectedItem.purchasable) {
            purchIcon = true;
        } else if(selectedItem.storeItem) {
            storeIcon = true;
        } else if(selectedItem.rewardItem) {
            rewardIcon = true;
        } else {
            lootIcon = true;
        }

        // Every icon is switched on or off on each call, so icons left over from an earlier item
        // are cleared.
        equipedIcon.gameObject.SetActive(equipIcon);
        newContentIcon.gameObject.SetActive(newItemIcon);
        purchasableIcon.gameObject.SetActive(purchIcon);
        storeOfferIcon.gameObject.SetActive(storeIcon);
        rewardItemIcon.gameObject.SetActive(rewardIcon);
        foundInLootcratesIcon.gameObject.SetActive(lootIcon);
    }
}
