/*
 * Connects the shared purchase manager to the Amazon in-app purchasing plugin. It turns manager
 * requests into plugin calls and turns plugin events back into manager callbacks. Initialize
 * creates the plugin's manager object from a prefab, marks purchasing as supported and subscribes
 * eight handlers to the plugin's static events, and Destroy removes the same eight.
 * PurchaseProduct sends nothing until ItemDataRequestFinishedHandler has stored a product list,
 * because purchases are only allowed for SKUs held in m_productList. A restore reports each
 * entitled receipt as a purchase and then signals completion.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AmazonPurchaseHandler : PurchaseHandler 
{
	/// <summary>
	/// Holds the items from the last finished item data request; it is null before that and after
	/// ResetProductList, and PurchaseProduct refuses every request while it is null.
	/// </summary>
	public List<AmazonItem> m_productList;
	
	#region overridden functions
	
	//---------------------
	// Overridden functions
	//---------------------
	public override void Initialize(PurchaseManager purchaseManager)
	{
		base.Initialize(purchaseManager);
		
		// Create an AmazonIAPManager under the PurchaseManager
		Transform amazonIAPManagerInstanceTransform = (Transform)Object.Instantiate(purchaseManager.m_amazonManagerPrefab, Vector3.zero, Quaternion.identity);
		amazonIAPManagerInstanceTransform.parent = purchaseManager.transform;
		OnPurchasingSupported(true); // currently only purchases through Amazon AppStore are supported
		
		AmazonIAPManager.itemDataRequestFailedEvent += ItemDataRequestFailedHandler;
		AmazonIAPManager.itemDataRequestFinishedEvent += ItemDataRequestFinishedHandler;
		AmazonIAPManager.purchaseFailedEvent += PurchaseFailedHandler;
		AmazonIAPManager.purchaseSuccessfulEvent += PurchaseSuccessfulHandler;
		AmazonIAPManager.purchaseUpdatesRequestFailedEvent += PurchaseUpdatesRequestFailedHandler;
		AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += PurchaseUpdatesRequestSuccessfulHandler;
		AmazonIAPManager.onSdkAvailableEvent += SdkAvailableHandler;
		AmazonIAPManager.onGetUserIdResponseEvent += GetUserIdResponseHandler;
	}
	
	public override void Destroy()
	{
		// The events are static, so without these removals the plugin would keep calling into this
		// handler after the manager drops it.
		AmazonIAPManager.itemDataRequestFailedEvent -= ItemDataRequestFailedHandler;
		AmazonIAPManager.itemDataRequestFinishedEvent -= ItemDataRequestFinishedHandler;
		AmazonIAPManager.purchaseFailedEvent -= PurchaseFailedHandler;
		AmazonIAPManager.purchaseSuccessfulEvent -= PurchaseSuccessfulHandler;
		AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= PurchaseUpdatesRequestFailedHandler;
		AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= PurchaseUpdatesRequestSuccessfulHandler;
		AmazonIAPManager.onSdkAvailableEvent -= SdkAvailableHandler;
		AmazonIAPManager.onGetUserIdResponseEvent -= GetUserIdResponseHandler;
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
		List<AmazonItem> itemList = m_productList;
		// Matching is exact and case-sensitive, and entries with a null sku are skipped rather
		// than compared.
		for( int i=0; i<itemList.Count; i++ )
		{
			if( itemList[i].sku != null && itemList[i].sku.Equals(productId) )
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

		AmazonIAP.initiatePurchaseRequest(productId);
	}
	
	
	public override void RequestProductList(string productIdList)
	{
		// No trimming is done: "a,b" gives ["a","b"], "a, b" gives ["a"," b"], and an empty string
		// gives one empty id.
		string[] productIds = productIdList.Split(","[0]); // split string into individual strings wherever the delimiter "," is found
		AmazonIAP.initiateItemDataRequest(productIds);
	}
	
	public override void RestoreCompletedTransactions()
	{
		AmazonIAP.initiatePurchaseUpdatesRequest();
	}
	
	#endregion
	
	#region delegate event implementation functions
	
	//-----------------------
	// Event implementations
	//-----------------------
	public virtual void ItemDataRequestFailedHandler()
	{
		m_purchaseManager.OnProductListRequestFailed("Unable to retrieve product listings. Please try again later!");
	}
	
	public virtual void ItemDataRequestFinishedHandler(List<string> unavailableSKUs, List<AmazonItem> items)
	{
		// Setting the flag and the list here is what lets PurchaseProduct go through; unavailable
		// SKUs are not stored, so they can never be purchased.
		m_productListReturned = true;
		m_productList = items;
	}
	
	public virtual void PurchaseFailedHandler()
	{
	}
	
	public virtual void PurchaseSuccessfulHandler(AmazonReceipt receipt)
	{
		m_purchaseManager.OnPurchaseSucceeded(receipt.sku);
	}

	public virtual void PurchaseUpdatesRequestFailedHandler()
	{
		m_purchaseManager.OnRestoreTransactionsFailed("Unable to restore previous purchases. Please try again later!");
	}

	public virtual void PurchaseUpdatesRequestSuccessfulHandler(List<string> revokedSKUs, List<AmazonReceipt> validReceipts)
	{
		//Send out successful purchase messages as appropriate
		for(int i=0; i<validReceipts.Count; i++)
		{
			// Only ENTITLED receipts are reported: receipts for sku A (ENTITLED) and sku B
			// (another type) produce one OnPurchaseSucceeded("A") and then the completion call.
			if( validReceipts[i].type.Equals("ENTITLED") )
				m_purchaseManager.OnPurchaseSucceeded(validReceipts[i].sku);
		}
		m_purchaseManager.OnRestoreTransactionsComplete();
	}

	public virtual void SdkAvailableHandler(bool available)
	{
	}
	
	public virtual void GetUserIdResponseHandler(string userId)
	{
	}
	
	#endregion
	
	public override void ResetProductList()
	{
		base.ResetProductList();
		
		m_productList = null;
	}
}
