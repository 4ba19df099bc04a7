/*
 * Draws a debug panel of buttons that call the purchase manager directly and log the results, so
 * purchases can be tried by hand. The buttons sit in two columns. The left column checks support,
 * requests the product list and restores transactions, and the right column buys two products and
 * logs whether all puzzles are unlocked.
 */
using UnityEngine;

[System.Serializable]
public class PurchaseTestGUI : MonoBehaviour
{
	public static string PRODUCT_ID_UNLOCK_ALL_PUZZLES = "com.dalribex.atp.animals.products.unlockallpuzzles";
	public static string PRODUCT_ID_CONSUMABLE_ITEM_TEST = "com.dalribex.atp.animals.products.consumableitemtest";
	
	public PuzzlePurchaseManager m_purchaseManager;
	
	public void OnGUI ()
	{
		float buttonYPosStart = 10;
		float buttonXPosStart = 20;
		
		float BUTTON_HEIGHT = 40;
		float BUTTON_WIDTH = 210;
		
		float BUTTON_YPOS_ADD = 50;
		// The column step is the width plus a margin on each side: 20 + 20 + 210 = 250, so the
		// right column starts at x = 270.
		float BUTTON_XPOS_ADD = buttonXPosStart + buttonXPosStart + BUTTON_WIDTH;
		
		//-------------------------------------
		// Test Purchases
		//-------------------------------------
		
		float buttonYPos = buttonYPosStart;
		// Rows are 40 high and 50 apart, which gives y = 10, 60, 110 and 160 in the left column.
		float buttonXPos = buttonXPosStart;
		
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "Get Can Make Payments") ) 
		{
			Debug.Log("PurchasingSupported = " + m_purchaseManager.GetPurchasingSupported());
		}
		
		buttonYPos += BUTTON_YPOS_ADD;
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "Request Product List") ) 
		{
			m_purchaseManager.RequestProductList(PuzzlePurchaseManager.PRODUCT_ID_UNLOCK_ALL_PUZZLES);
		}
		
		buttonYPos += BUTTON_YPOS_ADD;
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "Restore Completed Transactions") ) 
		{
			m_purchaseManager.RestoreCompletedTransactions();
		}
		
		buttonYPos += BUTTON_YPOS_ADD;
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "(N/A)" ) ) 
		{
		}
		
		buttonYPos += BUTTON_YPOS_ADD;
		
		//-------------------------------------
		// Misc Tests
		//-------------------------------------
		buttonXPos += BUTTON_XPOS_ADD;
		
		// The right column restarts at the top row, so its five buttons sit at y = 10 through 210.
		buttonYPos = buttonYPosStart;
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "Purchase UnlockAllPuzzles") ) 
		{
			m_purchaseManager.PurchaseProduct(PuzzlePurchaseManager.PRODUCT_ID_UNLOCK_ALL_PUZZLES);
		}
		
		buttonYPos += BUTTON_YPOS_ADD;
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "Purchase ConsumableTestItem") ) 
		{
			// Purchases go through the manager's PurchaseProduct, and the handlers shown drop any
			// id that the last product list did not return.
			m_purchaseManager.PurchaseProduct(PRODUCT_ID_CONSUMABLE_ITEM_TEST);
		}
		
		buttonYPos += BUTTON_YPOS_ADD;
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "AreAllPuzzlesUnlocked") ) 
		{
			Debug.Log("AreAllPuzzlesUnlocked: " + DataStorage.AreAllPuzzlesUnlocked());
		}
		
		buttonYPos += BUTTON_YPOS_ADD;
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "(N/A)" ) ) 
		{
		}
		
		buttonYPos += BUTTON_YPOS_ADD;
		if( GUI.Button(new Rect(buttonXPos, buttonYPos, BUTTON_WIDTH, BUTTON_HEIGHT ), "(N/A)" ) ) 
		{
		}
	}
}
