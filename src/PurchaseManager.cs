/*
 * Keeps one persistent purchase manager alive and forwards store requests to a platform handler
 * chosen by the build's Android distribution channel. Awake lets only the first instance survive,
 * marks it to persist across scene loads and creates the handler, and OnDestroy tears the handler
 * down. Each public request method logs a warning and returns a default if no handler exists.
 * Handlers report back through the empty virtual callbacks and IsProductConsumable, which a
 * subclass can override.
 */
using UnityEngine;

[System.Serializable]
public class PurchaseManager : MonoBehaviour
{
	// Android Google Play app license key
	public string m_androidMarketPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	PurchaseHandler purchaseHandler;
	
	public Transform m_amazonManagerPrefab;
	
	//----------------
	// Initialization	
	//----------------
	static bool s_firstInstanceCreated = false;
	/// <summary>
	/// Set only on the surviving instance.
	/// </summary>
	protected bool m_isFirstInstance = false;
	
	public virtual void Awake()
	{
		if( s_firstInstanceCreated )
		{
			// A duplicate destroys its own GameObject before any handler is created, so its
			// OnDestroy finds purchaseHandler null and DestroyHandler returns at once.
			Destroy(this.gameObject);
		}
		else 
		{
			s_firstInstanceCreated = true;
			m_isFirstInstance = true;
			// don't destroy PurchaseManager if we're going from one level to the next
			DontDestroyOnLoad(this);
			InitializeHandler();
		}
	}
	
	public virtual void OnDestroy()
	{
		DestroyHandler();
	}
	
	public virtual void InitializeHandler()
	{
		purchaseHandler = CreatePurchaseHandler();
		if (null == purchaseHandler) return;
		
		purchaseHandler.Initialize(this);
	}
	
	public virtual void DestroyHandler()
	{
		if (null == purchaseHandler) return;
		
		purchaseHandler.Destroy();		
		// Cleared so that later calls on this component take the null-handler path instead of
		// reaching a destroyed handler.
		purchaseHandler = null;
	}
	
#region public interface functions
	
	//------------------
	// Public interface
	//------------------
	
	public virtual PurchaseHandler CreatePurchaseHandler()
	{
		// Use Amazon AppStore or Google Play depending on the distribution channel
		if( BuildSettings.ANDROID_DISTRIBUTION_CHANNEL == AndroidDistributionChannel.AmazonAppStore )
			return new AmazonPurchaseHandler();
		else return new GooglePlayPurchaseHandler();
	}
	
	/// <summary>
	/// Before a handler exists this reports False instead of a handler value.
	/// </summary>
	public virtual PurchasingSupported GetPurchasingSupported()
	{ 
		if( null == purchaseHandler )
		{
			Debug.Log("Warning: GetPurchasingSupported() called on a null PurchaseHandler!");
			return PurchasingSupported.False;
		}
		
		return purchaseHandler.m_purchasingSupported; 
	}
	
	public virtual void RequestProductList( string productIdList )
	{
		if( null == purchaseHandler )
		{
			Debug.Log("Warning: RequestProductList() called on a null PurchaseHandler!");
			return;
		}
		
		purchaseHandler.RequestProductList(productIdList);
	}
	
	public virtual bool GetProductListReturned()
	{
		if( null == purchaseHandler )
		{
			Debug.Log("Warning: GetProductListReturned() called on a null PurchaseHandler!");
			return false;
		}
		
		return purchaseHandler.m_productListReturned; 
	}
	
	public virtual bool ResetProductList()
	{
		if( null == purchaseHandler )
		{
			Debug.Log("Warning: ResetProductList() called on a null PurchaseHandler!");
			return false;
		}
		
		// The result is false whether or not a handler was reset.
		purchaseHandler.ResetProductList();
		return false;
	}
	
	public virtual bool ShouldRequeryProductsWhenOpeningStore()
	{ 
		if( null == purchaseHandler )
		{
			Debug.Log("Warning: RequeryProductsWhenOpeningStore() called on a null PurchaseHandler!");
			return false;
		}
		
		return purchaseHandler.ShouldRequeryProductsWhenOpeningStore(); 
	}
	
	public virtual void PurchaseProduct( string productId )
	{
		if( null == purchaseHandler )
		{
			Debug.Log("Warning: PurchaseProduct() called on a null PurchaseHandler!");
			return;
		}
		
		purchaseHandler.PurchaseProduct(productId);
	}
	
	public virtual void RestoreCompletedTransactions()
	{
		if( null == purchaseHandler )
		{
			Debug.Log("Warning: RestoreCompletedTransactions() called on a null PurchaseHandler!");
			return;
		}
		
		purchaseHandler.RestoreCompletedTransactions();
	}
	
	public virtual void OnPurchaseSucceeded(string productId){}
	public virtual void OnRestoreTransactionsComplete(){}
	public virtual void OnRestoreTransactionsFailed(string error){}
	public virtual void OnProductListRequestFailed(string error){}
	
	/// <summary>
	/// With the default of false, the Google Play handler reports every purchase directly and never
	/// consumes one.
	/// </summary>
	public virtual bool IsProductConsumable(string productId)
	{
		return false;
	}
	
#endregion
}
