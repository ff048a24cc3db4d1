/*
 * Runs the offers panel. Each Show destroys the previous rows, shows the noOffers placeholder when
 * no store item carries the "offer" tag, and instantiates one ShopItemOffer row for each tagged
 * item. RefreshOffersItemData passes a bought item to every current row so each can update itself.
 */
using UnityEngine;

using System.Collections.Generic;
using Backend.Service;
using GameSparks.Api.Responses;

public class OffersPanel : ScreenBase
{
    public GameObject          storeList;
    public GameObject          storePrefabHC;
    public GameObject          noOffers;

    private List<GameObject>                offers                  = new List<GameObject>();

    public override void Init()
    {
        base.Init();

        Hide();
    }

    public void Show()
    {
        // reset existing offers
        for( int i = 0; i < offers.Count; i++ )
        {
            Destroy( offers[i] as Object );
        }

        offers.Clear();
        // The placeholder is reset to hidden first, so it stays visible only when the count below
        // is zero.
        noOffers.SetActive(false);

        if (Backend.Services.StoreService.storeInventory.FindAll(oFind => oFind.tags.Contains("offer")).Count == 0)
        {
            noOffers.SetActive(true);
        }

        // create new offers
        foreach (Backend.Model.Inventory.InventoryItem item in Backend.Services.StoreService.storeInventory)
        {
            // Any tag is checked here, matching the empty check above, so every item it counts
            // gets a row.
            if( item.tags.Contains("offer") )
            {
                GameObject newStoreItem = GameObject.Instantiate( storePrefabHC, storeList.transform, false ) as GameObject;
                offers.Add( newStoreItem );

                Debug.Log("Add offer");

                ShopItemOffer shopItem = newStoreItem.GetComponent<ShopItemOffer>();
                shopItem.SetData(item);
            }
        }
        
        base.Show(false);
	}
	
    public void RefreshOffersItemData(StoreService.BoughtItem boughtItem)
    {
        // Relies on every entry in offers having a ShopItemOffer component, since Show creates
        // each one from storePrefabHC and reads that component.
        for (int i = 0; i < offers.Count; i++)
        {
            offers[i].GetComponent<ShopItemOffer>().RefreshOffersItemData(boughtItem);
        }
    }
}
