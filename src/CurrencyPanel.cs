/*
 * Builds the currency store. On each Show it destroys the rows it made before and looks up three
 * reference items tagged "base_offer" in the store inventory. It then instantiates one
 * hard-currency row for each item tagged "hc" and one soft-currency row for each item tagged "sc".
 * Each row gets its item plus the matching reference items so it can compare its value against
 * them. Init hides the panel, so rows exist only after Show has run.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class CurrencyPanel : ScreenBase
{
    public GameObject          storeListHC;
    public GameObject          storeListSC;
    public GameObject          storePrefabHC;
    public GameObject          storePrefabSC;
    
    /// <summary>
    /// Rows created by the last Show, kept so the next Show can destroy them before rebuilding.
    /// </summary>
    private List<GameObject>                        offers                  = new List<GameObject>();

    private Backend.Model.Inventory.InventoryItem   baseOfferHCReward;
    private Backend.Model.Inventory.InventoryItem   baseOfferSCReward;
    private Backend.Model.Inventory.InventoryItem   baseOfferSCCost;

    public override void Init()
    {
        base.Init();

        Hide();
    }

    public void Show()
	{
	    for( int i = 0; i < offers.Count; i++ )
	    {
	        Destroy( offers[i] as Object );
	    }

	    offers.Clear();

        // get base offers
	    baseOfferHCReward = Backend.Services.StoreService.storeInventory.Find( oFind => oFind.tags.Contains("base_offer") && oFind.tags.Contains("hc") );
	    // Each Find returns the first matching item, or null when none matches, and the rows
	    // receive whatever was found, including null.
	    baseOfferSCReward = Backend.Services.StoreService.storeInventory.Find( oFind => oFind.tags.Contains("base_offer") && oFind.tags.Contains("sc_reward") );
	    baseOfferSCCost = Backend.Services.StoreService.storeInventory.Find( oFind => oFind.tags.Contains("base_offer") && oFind.tags.Contains("sc") );

    	// create offers
	    foreach( Backend.Model.Inventory.InventoryItem item in Backend.Services.StoreService.storeInventory )
	    {
			// "hc" is tested first, so an item tagged both "hc" and "sc" lands only in the
			// hard-currency list, and items with neither tag get no row. The HC base offer also
			// carries "hc", so it gets a row of its own.
			if( item.tags.Contains("hc") )
			{
				GameObject newStoreItem = GameObject.Instantiate( storePrefabHC, storeListHC.transform, false ) as GameObject;
                offers.Add( newStoreItem );

                ShopItemHardCurrency shopItem = newStoreItem.GetComponent<ShopItemHardCurrency>();
                shopItem.SetData( item, baseOfferHCReward );
			}
			else if( item.tags.Contains("sc") )
			{
                GameObject newStoreItem = GameObject.Instantiate( storePrefabSC, storeListSC.transform, false ) as GameObject;
                offers.Add( newStoreItem );

                ShopItemSoftCurrency shopItem = newStoreItem.GetComponent<ShopItemSoftCurrency>();
                shopItem.SetData( item, baseOfferSCReward, baseOfferSCCost );
			}
	    }
		base.Show(false);
	}
}
