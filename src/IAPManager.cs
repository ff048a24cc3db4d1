/*
 * Connects the backend store inventory to Unity IAP and turns store purchases into
 * server-validated grants. Init subscribes to two backend events. Only after the inventory has
 * loaded and services report ready does InitializePurchasing register the inventory as products
 * and start Unity IAP. Unity IAP then calls OnInitialized, which fills the static references that
 * IsInitialized checks. BuyProductID starts a purchase, and Unity IAP answers through
 * ProcessPurchase or OnPurchaseFailed. ProcessPurchase keeps each transaction pending in
 * validatedPurchases until ServiceHelper.ValidateReceipt reports back. DebugLog builds a running
 * rich-text log that GetDebugText returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Backend.Model.Inventory;
public class IAPManager : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Static, so the controller set by OnInitialized is shared with the static BuyProductID,
	/// IsInitialized and GetProductData; it stays null until Unity IAP initializes successfully.
	/// </summary>
	private static IStoreController m_StoreController;          
	private static IExtensionProvider m_StoreExtensionProvider; 

	/// <summary>
	/// The two handlers below act only once both events have fired, in either order, so this must
	/// be called before the backend raises them.
	/// </summary>
	public void Init()
	{
		Backend.Service.StoreService.inventoryLoadedEvent += InventoryLoadedEvent;
		Backend.Services.servicesReadyEvent += ServicesReadyEvent;
	}

	bool readyInventory;
	void InventoryLoadedEvent()
	{
		readyInventory = true; 
		if (readyInventory && readyServices)
		{
			ServicesReady();
		}
	}

	bool readyServices;
	/// <summary>
	/// A false argument leaves readyServices as it was rather than resetting it, so a later true
	/// still completes the pair.
	/// </summary>
	void ServicesReadyEvent(bool ready)
	{
		if (ready)
			readyServices = true;
		if (readyInventory && readyServices)
		{
			ServicesReady();
		}
	}

	void ServicesReady()
	{
		// Keeps Unity IAP from being started a second time if both events fire again after
		// initialization.
		if (m_StoreController == null)
			InitializePurchasing();
	}

	public void InitializePurchasing()
	{
		if (IsInitialized())
			return;
		
		DebugLog("Initializing IAP Manager");

        // With no inventory there are no products to register, so Unity IAP is not started and
        // IsInitialized stays false.
        if ((Backend.Services.StoreService.storeInventory == null) || (Backend.Services.StoreService.storeInventory.Count == 0))
        {
            Debug.LogWarning("No products specified");
            return;
        }

		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Each inventory item becomes one consumable product whose generic ID is its trimmed
		// shortCode. A store-specific ID is added only for a store whose ID is non-empty, so an
		// item with neither ID is registered under its shortCode alone.
		for (int a = 0; a < Backend.Services.StoreService.storeInventory.Count; a++)
		{
			InventoryItem itm = Backend.Services.StoreService.storeInventory[a];

			IDs ids = new IDs();
			if ((itm.IOSProductId != null) && (itm.IOSProductId != string.Empty) )
			{
				ids.Add(itm.IOSProductId.Trim(), AppleAppStore.Name.Trim());
			}

			if ((itm.googleProductId != null) && (itm.googleProductId != string.Empty) )
			{
				ids.Add(itm.googleProductId.Trim(), GooglePlay.Name.Trim());
			}
			builder.AddProduct(itm.shortCode.Trim(), ProductType.Consumable, ids);
		}

		UnityPurchasing.Initialize(this, builder);
	}

    public static bool IsInitialized()
    {
		return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public static void BuyProductID(string productId)
    {
		// The start event fires before any check, so listeners see it even when the purchase is
		// refused below.
		UIEvents.InvokeStartPurchaseEvent();
		DebugLog("BuyProductID :: productId : "+productId);
        try
        {
			if (IsInitialized())
			{
				// The product is bought only if the ID matches a registered product that the store
				// reports as available; the outcome arrives later through ProcessPurchase or
				// OnPurchaseFailed.
				Product product = m_StoreController.products.WithID(productId);

				if (product != null && product.availableToPurchase)
				{

					DebugLog(string.Concat("Purchasing product asychronously: ", product.definition.id, "(", product.definition.storeSpecificId, ")"));
					m_StoreController.InitiatePurchase(product);
				}
				else
				{
					Debug.LogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					DebugLog("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			else
			{
				DebugLog("BuyProductID FAIL. Not initialized.");
				// Nothing is purchased on this call; StoreService's inventory-loaded path is
				// invoked instead, and the purchase has to be started again once the store is
				// ready.
				Backend.Service.StoreService.InventoryLoadedEvent();
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("BuyProductID: FAIL. Exception during purchase. " + e);
            DebugLog("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    /// <summary>
    /// Restored Apple transactions are delivered through ProcessPurchase, so they go through the
    /// same receipt validation as new purchases.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting for ininitialization or retrying initialization.
            Debug.LogError("RestorePurchases FAIL. Not initialized.");
            DebugLog("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            DebugLog("RestorePurchases started ...");
            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                DebugLog("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.LogError("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            DebugLog("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.LogError("OnInitializeFailed InitializationFailureReason: " + error);
    }


    /// <summary>
    /// Uses validatedPurchases to bridge the asynchronous receipt check. Example: transaction T1
    /// arrives with no entry, so T1:false is stored and validation starts. If the callback has not
    /// run by the second lookup, Pending is returned and Unity IAP keeps T1 open. On success the
    /// callback sets T1:true, grants the items and calls ConfirmPendingPurchase. If T1 is delivered
    /// again while its entry is true, the first lookup returns Complete and removes the entry.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
		string transactionId = args.purchasedProduct.transactionID;
		DebugLog("ProcessPurchase :: Started : " + transactionId);

		bool value = false;
		// TryGetValue leaves value false when the ID is missing, so an unknown transaction is
		// handled the same way as one still being validated.
		validatedPurchases.TryGetValue(transactionId, out value );
		if (value)
		{
			//transaction validated
			validatedPurchases.Remove(transactionId);
			DebugLog("ProcessPurchase :: 2 :: Returning result : " + PurchaseProcessingResult.Complete.ToString() + " :: for transaction Id : " + transactionId);
			return PurchaseProcessingResult.Complete;
		}

		// A redelivered transaction whose entry is still false keeps that entry and starts another
		// validation.
		if (!validatedPurchases.ContainsKey(transactionId))
		{
			validatedPurchases.Add(transactionId, false);
		}

		// The callback may run before or after this method returns; the second lookup below covers
		// the first case, and confirming inside the callback covers the second.
		ServiceHelper.ValidateReceipt(args.purchasedProduct, (success, response) =>
		{
			if (success)
			{
				validatedPurchases[transactionId] = true;
				ProcessValidPurchase(response, args.purchasedProduct);
				m_StoreController.ConfirmPendingPurchase(args.purchasedProduct);
				DebugLog("ProcessPurchase :: ServiceHelper.ValidateReceipt :: ConfirmPendingPurchase("+(args.purchasedProduct)+") :: for transaction Id : " + transactionId + "");
			}
			else
			{
				ServiceErrorManager.HandleResponseError(response);
				DebugLog("ProcessPurchase :: ServiceHelper.ValidateReceipt :: Failed :: for transaction Id : " + transactionId + "");
				DebugLog(response.BaseData.JSON);
				// Only a verificationError of "5" also confirms the pending purchase, without
				// granting anything; any other failure leaves the transaction pending in Unity
				// IAP.
				if (response.BaseData.ContainsKey("error") && response.BaseData.GetGSData("error").ContainsKey("verificationError"))
				{
					string errorType = response.BaseData.GetGSData("error").GetString("verificationError");
					if (errorType == "5")
					{
						m_StoreController.ConfirmPendingPurchase(args.purchasedProduct);
					}
				}
			}
		});

		// Catches a callback that ran synchronously inside ValidateReceipt: the entry is already
		// true and the purchase has been confirmed, so Complete is returned at once.
		validatedPurchases.TryGetValue(transactionId, out value );
		if (value)
		{
			//transaction validated
			validatedPurchases.Remove(transactionId);
			DebugLog("ProcessPurchase :: 4 :: Returning result : " + PurchaseProcessingResult.Complete.ToString() + " :: for transaction Id : " + transactionId);
			return PurchaseProcessingResult.Complete;
		}
		DebugLog("ProcessPurchase :: 5 :: Returning result : " + PurchaseProcessingResult.Pending.ToString() + " :: for transaction Id : " + transactionId);
        return PurchaseProcessingResult.Pending;
    }

	/// <summary>
	/// Reduces the server's bought items to one BoughtItem. Once an Offer is seen it is kept;
	/// otherwise the last item with a shortCode wins. Example: codes mapping to X, Offer and Y give
	/// Offer, while X then Y give Y. Analytics, the completion event and the currency refresh
	/// happen only when the result is not None.
	/// </summary>
	private void ProcessValidPurchase(GameSparks.Api.Responses.BuyVirtualGoodResponse response, Product product)
	{
		DebugLog("ProcessValidPurchase :: starting");
		// When the list is null nothing is reported, not even the completion event.
		if (response.BoughtItems != null)
		{
			Backend.Service.StoreService.BoughtItem bought = Backend.Service.StoreService.BoughtItem.None;
			foreach (var boughtItemInfo in response.BoughtItems)
			{
				if (boughtItemInfo.ShortCode != null)
				{
					if (bought != Backend.Service.StoreService.BoughtItem.Offer)
					{
						bought = Backend.Service.StoreService.GetBoughtItem(boughtItemInfo.ShortCode);
					}
				}
				else
				{
					Debug.Log("IAPManager.ProcessValidPurchase got no shortCode in response");
				}

			}

			if (bought != Backend.Service.StoreService.BoughtItem.None)
			{
				AnalyticsManager.IAPTransaction("STORE_PURCHASE", (float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.definition.id, bought.ToString(), null, product.transactionID, null);
				UIEvents.InvokePurchaseCompleteEvent(bought);
				Backend.Service.UserService.RefreshUserCurrencies();
			}
			DebugLog("ProcessValidPurchase :: Done : " + bought.ToString());
		}
	}

	/// <summary>
	/// Applies the same reduction as ProcessValidPurchase, but reads from a raw boughtItems list of
	/// GSData entries instead of a typed response.
	/// </summary>
	private void ProcessDebugPurchase(GameSparks.Core.GSData response, Product product)
	{
		DebugLog("ProcessDebugPurchase :: starting");
		if (response.ContainsKey("boughtItems"))
		{
			Backend.Service.StoreService.BoughtItem bought = Backend.Service.StoreService.BoughtItem.None;
			List<GameSparks.Core.GSData> boughtItems = response.GetGSDataList("boughtItems");
			int count = boughtItems.Count;
			for (int a = 0; a < count; a++)
			{
				GameSparks.Core.GSData boughtItemInfo = boughtItems[a];
				if (boughtItemInfo.ContainsKey("shortCode"))
				{
					string shortCode = boughtItemInfo.GetString("shortCode");
					if (bought != Backend.Service.StoreService.BoughtItem.Offer)
					{
						bought = Backend.Service.StoreService.GetBoughtItem(shortCode);
					}
				}
				else
				{
					Debug.Log("IAPManager.ProcessDebugPurchase got no shortCode in response");
				}

			}
			if (bought != Backend.Service.StoreService.BoughtItem.None)
			{
				AnalyticsManager.IAPTransaction("STORE_PURCHASE", (float)product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.definition.id, bought.ToString(), null, product.transactionID, null);
				UIEvents.InvokePurchaseCompleteEvent(bought);
				Backend.Service.UserService.RefreshUserCurrencies();
			}
			DebugLog("ProcessDebugPurchase :: Done : " + bought.ToString());
		}
	}

    /// <summary>
    /// Raises the completion event with None, so listeners that saw InvokeStartPurchaseEvent learn
    /// the purchase ended without an item.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
		ServiceErrorManager.HandleResponseError(product, failureReason);

		DebugLog("OnPurchaseFailed :: transactionID : " + product.transactionID+ " :: failureReason : "+failureReason);
        UIEvents.InvokePurchaseCompleteEvent(Backend.Service.StoreService.BoughtItem.None);
    }
	
	static string debugString;
	/// <summary>
	/// Appends to a static log that opens with a size tag on first use. Each entry is prefixed with
	/// an asterisk, separated from the previous one by a newline, and also written to the Unity
	/// console.
	/// </summary>
	private static void DebugLog(string str)
	{
		if (!string.IsNullOrEmpty(debugString))
		{
			debugString += "\n";
		}
		else
		{
			debugString = "<size=18>";
		}
		debugString += "* " + str;
		Debug.Log(str);
	}

    public string GetDebugText()
    {
		// The closing tag is added on each read rather than stored, so the log can keep growing;
		// before any entry this returns the closing tag alone.
		return debugString+"</size>";
    }

    /// <summary>
    /// Maps transaction IDs to whether their receipt has been validated; false means validation is
    /// in progress, and ProcessPurchase removes an entry when it returns Complete.
    /// </summary>
    private Dictionary<string, bool> validatedPurchases = new Dictionary<string, bool>();
	private static System.Action<bool> ans;

    public static UnityEngine.Purchasing.ProductMetadata GetProductData(string id)
    {
        if (IAPManager.IsInitialized())
            return IAPManager.m_StoreController.products.WithID(id).metadata;
        else
        {
            Debug.Log("StoreController is not initialized");
            return null;
        }
    }

    public static UnityEngine.Purchasing.ProductMetadata GetProductData(int index)
    {

        if (IAPManager.IsInitialized())
        {
            // Rejects indexes outside the registered products. With 3 products, an index of 3 or
            // -1 logs and returns null, while index 2 returns the third product's metadata.
            if (index < 0 || IAPManager.m_StoreController.products.all.Length <= index)
            {
                Debug.Log("Trying to get product info from " + index + " but there are only " + IAPManager.m_StoreController.products.all.Length + " products");
                return null;
            }
            else
                return IAPManager.m_StoreController.products.all[index].metadata;
        }
        else
        {
            Debug.Log("StoreController is not initialized");
            return null;
        }
    }
}
