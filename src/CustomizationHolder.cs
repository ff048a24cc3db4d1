/*
 * Coordinates the customization panel's two-level navigation: a category list for the selected
 * item type and an item list for the chosen category, with the header and info panel kept in step.
 * Init wires the list callbacks and subscribes to model changes, and CleanUp removes those
 * subscriptions. A type change rebuilds and shows the category list. Selecting a category swaps to
 * the item list, and OnBack returns from it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CustomizationHolder : ScreenBase
{
	public CategoryList categoryList;
	public ItemList itemList;
	public ItemDescriptionPanel infoPanel;
	public CustomizationHeader header;

	/// <summary>
	/// Starts at None, so the first TypeChanged with any other type rebuilds the lists.
	/// </summary>
	private Backend.Model.Inventory.InventoryItem.ItemTypes currType = Backend.Model.Inventory.InventoryItem.ItemTypes.None;

	public override void Init()
	{
		base.Init();
		categoryList.Init(CategorySelected);
		itemList.Init(ItemSelected);
		Models.Customization.SelectedType.OnChangeData += TypeChanged;
		Models.Customization.SelectedItem.OnChangeData += ItemChanged;
	}

    public override void CleanUp()
    {
        base.CleanUp();
        Models.Customization.SelectedType.OnChangeData -= TypeChanged;
        Models.Customization.SelectedItem.OnChangeData -= ItemChanged; 
    }

    public override void Show( bool instant = false )
	{
        base.Show(instant);
        Models.Customization.ItemCategoriesData.Init();
		categoryList.RefreshList(true);
		itemList.Hide(true);
		infoPanel.ForceUpdate();
		header.SetCategoryType(Models.Customization.SelectedType.itemType);
	}

	public override void Hide( bool instant = false )
	{
		base.Hide(instant);
	}

	public void OnBack()
	{
		// Acts only from the item-list view; while the categories already show, back does nothing
		// here.
		if (!categoryList.showing)
		{
			Debug.Log("CustomizationHolder :: OnBack ");
			categoryList.Show(false);
			itemList.Hide(false);
			header.SetCategoryType(Models.Customization.SelectedType.itemType);
		}
	}

	public void TypeChanged( Backend.Model.Inventory.InventoryItem.ItemTypes type )
	{
		if(currType != type)
		{
			Debug.Log("CustomizationHolder :: Type Changed " + type.ToString());
			// The list is hidden instantly, refreshed, then shown non-instantly, so the rebuilt
			// list enters through the regular show.
			categoryList.Hide(true);
			categoryList.RefreshList(true);
			categoryList.Show(false);
			itemList.Hide(false);
			// Recording the type makes repeat notifications for the same type no-ops.
			currType = type;
			header.SetCategoryType(currType);
		}
	}

	public void ItemChanged(Backend.Model.Inventory.InventoryItem selectedItem)
    {
        if(selectedItem != null)
            Debug.Log("CustomizationHolder :: Item Changed " + selectedItem.shortCode);
        else
        {
            Debug.Log("CustomizationHolder :: Item Changed :: with null item ");
        }
    }

	void CategorySelected()
	{
		Debug.Log("CustomizationHolder :: CategorySelected");
		categoryList.Hide(false);
		itemList.RefreshList(true);
		itemList.Show(false);
		header.SetCategoryItem(Models.Customization.SelectedCategory.selectedCategory);
	}

	void ItemSelected()
	{
		Debug.Log("CustomizationHolder :: ItemSelected");
		categoryList.UpdateHighlights();
	}

	public void OnItemEquiped(Backend.Model.Inventory.InventoryItem item)
	{
		Debug.Log("CustomizationHolder :: OnItemEquiped");
        // Both lists and the info panel refresh after an equip, with RefreshList given false,
        // unlike the true used on Show.
        itemList.RefreshList(false);
        categoryList.RefreshList(false);
		infoPanel.ForceUpdate();
	}

	public void OnItemBought(Backend.Model.Inventory.InventoryItem item)
    {
        itemList.ScrollToItem(item);
    }
}
