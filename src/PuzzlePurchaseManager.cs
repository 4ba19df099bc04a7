/*
 * Controls an in-app purchase that unlocks all puzzles, and the app-review prompts, through the
 * EtceteraAndroid plugin. A flag and a deadline together act as a lock on the purchase dialog:
 * SetPurchaseDialogAllowed(false, t) blocks it until the flag is set back to true or time t has
 * passed. StartPurchasing takes the lock, waits for purchasing support and requests the product
 * list. It then starts PurchaseUnlockAllPuzzles, which waits for the list, releases the lock and
 * calls PurchaseProduct. The PurchaseManager callback overrides show alerts, or unlock the puzzles
 * and notify the ad manager.
 */
using System.Collections;
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class PuzzlePurchaseManager : PurchaseManager
{
	public AdManager m_adManager;
	public Transform m_androidEtcManager;
	public Transform m_iosEtcManager;
	/// <summary>
	/// While this flag is false the dialog is still allowed once Time.time reaches
	/// m_purchaseDialogAllowedTime.
	/// </summary>
	private bool m_purchaseDialogAllowed;
	private float m_purchaseDialogAllowedTime;
	[NonSerialized]
	public static string PRODUCT_ID_UNLOCK_ALL_PUZZLES = "com.sampleco.atp.animals.products.unlockallpuzzles";
	[NonSerialized]
	public static float NATIVE_ALERT_OPENING_TIMEOUT = 10;
	[NonSerialized]
	public static float PURCHASING_SUPPORTED_TIMEOUT = 10;
	[NonSerialized]
	public static float REQUEST_PRODUCT_LIST_TIMEOUT = 10;
	[NonSerialized]
	public static int NUM_LAUNCHES_BEFORE_REVIEW_REQUEST = 12;
	[NonSerialized]
	public static int HOURS_UNTIL_FIRST_REVIEW_PROMPT = 168;
	[NonSerialized]
	public static int HOURS_BETWEEN_REVIEW_PROMPTS = 120;
	[NonSerialized]
	public static string REVIEW_REQUEST_TITLE = "Please rate us!";
	[NonSerialized]
	public static string REVIEW_REQUEST_MESSAGE = "Thanks for using Animated Toddler Puzzles! If you're enjoying the game, please leave us an app review. We'd really appreciate it!";
	[NonSerialized]
	public static string REVIEW_REQUEST_ANDROID_PACKAGE_STR = "com.sampleco.atp.animals";
	[NonSerialized]
	public static string REVIEW_REQUEST_IOS_ITUNES_URL = "https://itunes.apple.com/us/app/animated-toddler-puzzles/id000000000?mt=8";
	
	public override void Awake()
	{
		base.Awake();
		// Setup below runs only when the base class sets m_isFirstInstance.
		if (!m_isFirstInstance) {
			return;
		}
		m_purchaseDialogAllowed = true;
		m_purchaseDialogAllowedTime = Time.time;
		InitializeEtcManager();
	}
	
	public virtual IEnumerator Start()
	{
		// On the Amazon channel, if puzzles are still locked, the product list is fetched at
		// launch. The dialog stays blocked until the list returns or the timeout passes.
		if (BuildSettings.ANDROID_DISTRIBUTION_CHANNEL == AndroidDistributionChannel.AmazonAppStore && !DataStorage.AreAllPuzzlesUnlocked()) {
			RequestProductList( PRODUCT_ID_UNLOCK_ALL_PUZZLES );
			SetPurchaseDialogAllowed( false, REQUEST_PRODUCT_LIST_TIMEOUT );
			StartCoroutine( AllowPurchaseDialogOnProductList() );
		}
		// The review prompt waits half a second after launch.
		yield return new WaitForSeconds( 0.5f );
		AskForReview();
	}
	
	// Lifts the launch block as soon as the product list returns.
	public virtual IEnumerator AllowPurchaseDialogOnProductList()
	{
		// The loop also ends early if the lock has already lifted, whether by timeout or by
		// another path.
		while (!GetProductListReturned()) {
			if (GetPurchaseDialogAllowed()) {
				yield break;
			}
			yield return null;
		}
		SetPurchaseDialogAllowed( true, 0 );
	}
	
	public virtual void InitializeEtcManager()
	{
		Transform newManager = (Transform)Instantiate( m_androidEtcManager, Vector3.zero, Quaternion.identity );
		newManager.parent = base.transform;
	}
	
	public virtual void AskForReview()
	{
		// The arguments are 12 launches, 168 hours before the first prompt and 120 hours between
		// prompts.
		EtceteraAndroid.askForReview( NUM_LAUNCHES_BEFORE_REVIEW_REQUEST, HOURS_UNTIL_FIRST_REVIEW_PROMPT, HOURS_BETWEEN_REVIEW_PROMPTS, REVIEW_REQUEST_TITLE, REVIEW_REQUEST_MESSAGE, REVIEW_REQUEST_ANDROID_PACKAGE_STR );
	}
	
	public virtual void RateAppNow()
	{
		EtceteraAndroid.askForReviewNow( REVIEW_REQUEST_TITLE, REVIEW_REQUEST_MESSAGE, REVIEW_REQUEST_ANDROID_PACKAGE_STR );
	}
	
	public virtual void SetPurchaseDialogAllowed( bool allowed, float timeout )
	{
		if (!allowed) {
			// Max means a block can only push the deadline later. Example: blocking for 10 at time
			// 5 sets 15, and a later block for 0 at time 8 keeps 15.
			m_purchaseDialogAllowedTime = Mathf.Max( (Time.time + timeout), m_purchaseDialogAllowedTime );
		}
		// Setting the flag to true leaves the deadline alone, but it is ignored while the flag is
		// true.
		m_purchaseDialogAllowed = allowed;
	}
	
	public virtual bool GetPurchaseDialogAllowed()
	{
		bool allowed = m_purchaseDialogAllowed;
		if (!allowed) {
			allowed = (Time.time >= m_purchaseDialogAllowedTime);
		}
		return allowed;
	}
	
	public virtual void ShowNativeAlert( string title, string message, string buttonText )
	{
		EtceteraAndroid.showAlert( title, message, buttonText );
	}
	
	public virtual IEnumerator WaitForPurchasingSupported( PurchasingSupported purchasingSupported )
	{
		if (PurchasingSupported.Pending == purchasingSupported) {
			// Polls every half second for up to PURCHASING_SUPPORTED_TIMEOUT seconds.
			float endTime = (Time.time + PURCHASING_SUPPORTED_TIMEOUT);
			while (Time.time < endTime && purchasingSupported == PurchasingSupported.Pending) {
				purchasingSupported = GetPurchasingSupported();
				yield return new WaitForSeconds( 0.5f );
			}
			// If the result is still pending, an alert is shown and the coroutine exits.
			// StartPurchasing then reads the state again itself.
			if (PurchasingSupported.Pending == purchasingSupported) {
				ShowNativeAlert( "Store unavailable", "Unable to determine whether in-app purchases are supported on this device. Please try again later!", "Ok" );
				yield break;
			}
		}
		if (PurchasingSupported.UnableToSave == purchasingSupported) {
			ShowNativeAlert( "Store unavailable", "Sorry, but we can't seem to write data to your device (and we wouldn't be able to save your purchased item!)", "Ok" );
		} else if (PurchasingSupported.False == purchasingSupported) {
			ShowNativeAlert( "Store unavailable", "In-app purchases are not currently enabled on your device.", "Ok" );
		}
	}
	
	public virtual IEnumerator StartPurchasing()
	{
		// Leaves at once while the lock is held, so a second request cannot start a parallel flow.
		if (!GetPurchaseDialogAllowed()) {
			yield break;
		}
		// The lock covers the support check.
		SetPurchaseDialogAllowed( false, PURCHASING_SUPPORTED_TIMEOUT );
		PurchasingSupported purchasingSupported = GetPurchasingSupported();
		yield return StartCoroutine(WaitForPurchasingSupported( purchasingSupported ));
		purchasingSupported = GetPurchasingSupported();
		// Any result other than True releases the lock and ends the flow.
		if (PurchasingSupported.True != purchasingSupported) {
			SetPurchaseDialogAllowed( true, 0 );
			yield break;
		}
		RequestProductList( PRODUCT_ID_UNLOCK_ALL_PUZZLES );
		// The lock is taken again for the product-list wait.
		SetPurchaseDialogAllowed( false, REQUEST_PRODUCT_LIST_TIMEOUT );
		StartCoroutine(PurchaseUnlockAllPuzzles());
	}
	
	public virtual IEnumerator PurchaseUnlockAllPuzzles()
	{
		bool productListReturned = GetProductListReturned();
		if (!productListReturned) {
			// The list is polled every half second until the timeout; if it never arrives, the
			// lock is released before leaving.
			float endTime = (Time.time + REQUEST_PRODUCT_LIST_TIMEOUT);
			while (Time.time < endTime && !productListReturned) {
				productListReturned = GetProductListReturned();
				yield return new WaitForSeconds( 0.5f );
			}
			if (!productListReturned) {
				ShowNativeAlert( "Store unavailable", "Unable to load items available for purchase. Please try again later!", "Ok" );
				SetPurchaseDialogAllowed( true, 0 );
				yield break;
			}
		}
		// The lock is released before the purchase is handed to the store.
		SetPurchaseDialogAllowed( true, 0 );
		PurchaseProduct( PRODUCT_ID_UNLOCK_ALL_PUZZLES );
	}
	
	public virtual void UnlockPuzzles()
	{
		DataStorage.SetAllPuzzlesUnlocked( true );
		GameObject puzzleListUpdater = GameObject.FindWithTag( "PuzzleListUpdater" );
		// The puzzle list updater may be absent from the scene, and it is refreshed only when it
		// is found.
		if (null != puzzleListUpdater) {
			((PuzzleListUpdater)puzzleListUpdater.GetComponent(typeof(PuzzleListUpdater))).SetPuzzleAvailability( true );
		}
	}
	
	public override void OnPurchaseSucceeded( string productId )
	{
		// Purchases of any other product id are ignored.
		if (productId.Equals( PRODUCT_ID_UNLOCK_ALL_PUZZLES )) {
			UnlockPuzzles();
			m_adManager.UserPurchasedUpgrade();
		}
	}
	
	public override void OnRestoreTransactionsComplete()
	{
		ShowNativeAlert( "Success", "Previous purchases have been unlocked!", "Ok" );
	}
	
	public override void OnRestoreTransactionsFailed( string error )
	{
		ShowNativeAlert( "Error", error, "Ok" );
	}
	
	public override void OnProductListRequestFailed( string error )
	{
		ShowNativeAlert( "Store unavailable", error, "Ok" );
	}
}
