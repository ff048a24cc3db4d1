/*
 * Sets the header label's localization key and color: a white per-type title in the type view, or
 * a rarity-tinted title naming the selected category.
 */
using Backend.Model.Inventory;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationHeader : MonoBehaviour
{
	public LocalizedText label;
	public void SetCategoryType( InventoryItem.ItemTypes type )
	{
		Debug.Log( "Customization Header :: SetCategoryType " + type );
		label.key = "ID_CUSTOMIZATION_" + type.ToString().ToUpper() + "_MODELS";
		// Reset to white because SetCategoryItem leaves a rarity tint behind.
		label.color = Color.white;
	}

	public void SetCategoryItem(Backend.Model.InventoryCategory selectedCategory)
	{
		Debug.Log( "Customization Header :: SetCategoryItem " + selectedCategory.shortCode);
		label.SetParam("ID_ITEM_"+ selectedCategory.shortCode +"_NAME",true);
		label.silentKey = "ID_CUSTOMIZATION_PARAM_" + selectedCategory.itemType.ToString().ToUpper() + "S";
		label.Refresh();
		label.color = ColorSettings.GetColorForKey("rarity_" + selectedCategory.rarity.ToString().ToLower() + "_color");
	}
}
