/*
 * Connects the shared purchase manager to the Google Play billing plugin. Initialize subscribes
 * handlers to the plugin's static events and then starts the billing service with the manager's
 * public key, and Destroy unsubscribes them and unbinds the service. Product list requests and
 * restores both use the same inventory query, so the m_restoringTransactions flag decides whether
 * the next query result is handled as a restore or as a product list. Owned purchases are routed
 * through the manager's IsProductConsumable: consumables are consumed first and only reported once
 * consumption succeeds, and other products are reported straight away.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GooglePlayPurchaseHandler : PurchaseHandler
{
	public List<GoogleSkuInfo> m_productList;
	/// <summary>
	/// Set by RestoreCompletedTransactions and cleared by whichever inventory result arrives next;
	/// if a product list query is still pending when it is set, that query's result is handled as
	/// the restore.
	/// </summary>
	bool m_restoringTransactions;
	
	#region overridden functions
	
	//---------------------
	// Overridden functions
	//---------------------
	public override void Initialize(PurchaseManager purchaseManager)
	{
		base.Initialize(purchaseManager);	

		// Listen to all events for illustration purposes
		GoogleIABManager.billingSupportedEvent += BillingSupportedHandler;
		GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEventHandler;
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededHandler;
		GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedHandler;
		GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededHandler;
		GoogleIABManager.purchaseFailedEvent += PurchaseFailedHandler;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationHandler;
		GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededHandler;
		GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedHandler;

		// Started last, after every handler is attached, so the billing supported or not supported
		// result can reach this handler.
		StartAndroidBillingService();
	}
	
	public override void Destroy()
	{
		// Remove all event handlers
		GoogleIABManager.billingSupportedEvent -= BillingSupportedHandler;
		GoogleIABManager.billingNotSupportedEvent -= BillingNotSupportedEventHandler;
		GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySucceededHandler;
		GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFailedHandler;
		GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededHandler;
		GoogleIABManager.purchaseFailedEvent -= PurchaseFailedHandler;
		GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationHandler;
		GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSucceededHandler;
		GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedHandler;

		StopAndroidBillingService();
	}
	
#endregion
	
	#region private / protected functions
	
	//------------------------------------
	// Private / protected functions
	//------------------------------------
	public virtual void StartAndroidBillingService()
	{
		// Pass in the public market key given to your app from the Google Play developer portal
		GoogleIAB.init(m_purchaseManager.m_androidMarketPublicKey);
	}
	
	public virtual void StopAndroidBillingService()
	{
		// Unbind the IAB service (to completely kill it on a global scale, unbind all connections by calling `GoogleIAB.unbindAllServices`)
		GoogleIAB.unbindService();
	}
	
	/// <summary>
	/// Passes the plugin's error-carrying event on to the parameterless virtual handler, dropping
	/// the error text.
	/// </summary>
	void BillingNotSupportedEventHandler(string error)
	{
		BillingNotSupportedHandler();
	}
	
	#endregion
	
	#region public interface functions
	
	//------------------
	// Public interface
	//------------------
	public override void PurchaseProduct(string productId)
	{
		if( !m_productListReturned || m_productList == null )
		{
			Debug.Log("PurchaseProduct failed: products can't be purchased before RequestProductList completes");
			return;
		}
		
		// Only allow the purchase request to go through if the productId matches an entry of the list of products previously retrieved through RequestProductList
		bool productIdFound = false;
		List<GoogleSkuInfo> itemList = m_productList;
		for( int i=0; i<itemList.Count; i++ )
		{
			// Exact, case-sensitive match against product ids from the last inventory query;
			// entries with a null productId are skipped.
			if( itemList[i].productId != null && itemList[i].productId.Equals(productId) )
			{
				productIdFound = true;
				break;
			}
		}
		
		if( !productIdFound )
		{
			Debug.Log("PurchaseProduct failed: only products retrieved through RequestProductList may be purchased");
			return;
		}
		
		GoogleIAB.purchaseProduct(productId);
	}
	
	
	public override void RequestProductList(string productIdList)
	{
		// Ids are not trimmed, so "a, b" asks for "a" and " b".
		string[] productIds = productIdList.Split(","[0]); // split string into individual strings wherever the delimiter "," is found
		GoogleIAB.queryInventory(productIds);
	}
	
	// The inventory query answers with every purchase the user owns, whatever products it names
	public override void RestoreCompletedTransactions()
	{
		m_restoringTransactions = true;
		GoogleIAB.queryInventory(new string[0]);
	}
	
	#endregion

	#region delegate event implementation functions
	
	//-----------------------
	// Event implementations
	//-----------------------
	public virtual void BillingSupportedHandler()
	{
		OnPurchasingSupported(true);
	}
	
	public virtual void BillingNotSupportedHandler()
	{
		OnPurchasingSupported(false);
	}
	
	public virtual void QueryInventorySucceededHandler(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if( m_restoringTransactions )
		{
			m_restoringTransactions = false;
			// On the restore path purchases are replayed and completion is signalled, but the
			// stored product list is left as it was.
			RestorePreviousPurchases(purchases);
			m_purchaseManager.OnRestoreTransactionsComplete();
			return;
		}
		// A normal product query also replays every owned purchase, so each list request can
		// report non-consumables through OnPurchaseSucceeded again and start consumption of any
		// owned consumable.
		m_productListReturned = true;
		m_productList = skus;
		RestorePreviousPurchases(purchases);
	}
	
	public virtual void RestorePreviousPurchases(List<GooglePurchase> purchases)
	{
		for( int i=0; i<purchases.Count; i++ )
		{
			GooglePurchase purchase = purchases[i];
			
			// For example, an owned consumable "x" is sent to consumeProduct and reported later by
			// ConsumePurchaseSucceededHandler, while an owned non-consumable "y" is reported here
			// at once.
			if( m_purchaseManager.IsProductConsumable(purchase.productId) )
				GoogleIAB.consumeProduct(purchase.productId);
			else m_purchaseManager.OnPurchaseSucceeded(purchase.productId);
		}
	}
	
	public virtual void QueryInventoryFailedHandler(string error)
	{
		// The flag is also cleared on failure, so a later query is not mistaken for a restore.
		if( m_restoringTransactions )
		{
			m_restoringTransactions = false;
			m_purchaseManager.OnRestoreTransactionsFailed("Unable to restore previous purchases. Please try again later!");
			return;
		}
		m_purchaseManager.OnProductListRequestFailed("Unable to retrieve product listings. Please try again later!");
	}

	public virtual void PurchaseSucceededHandler(GooglePurchase purchase)
	{
		string productId = purchase.productId;

		// This uses the same split as RestorePreviousPurchases, so a new consumable purchase is
		// only reported after the consume call succeeds.
		if( m_purchaseManager.IsProductConsumable(productId) )
			GoogleIAB.consumeProduct(productId);
		else m_purchaseManager.OnPurchaseSucceeded(productId);
	}
	
	public virtual void PurchaseFailedHandler(string productId)
	{
	}
	
	public virtual void PurchaseCompleteAwaitingVerificationHandler(string signedData, string signature)
	{
	}
	
	public virtual void ConsumePurchaseSucceededHandler(GooglePurchase purchase)
	{
		m_purchaseManager.OnPurchaseSucceeded(purchase.productId);
	}
	
	public virtual void ConsumePurchaseFailedHandler(string error)
	{
	}
	
	#endregion
	
	/// <summary>
	/// Always true for Google Play; the manager passes this value to its callers unchanged.
	/// </summary>
	public override bool ShouldRequeryProductsWhenOpeningStore()
	{
		return true;
	}
	
	public override void ResetProductList()
	{
		base.ResetProductList();
		
		m_productList = null;
	}
}
