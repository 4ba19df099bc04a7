// Plain stand-in of the Google Play in-app billing plugin (a billing service): billing is
// supported, a query lists each product asked for with nothing owned, and a purchase is not paid.
// Each answer comes through GoogleIABManager's events on a later frame, as the plugin's callbacks
// do. Only a test may change what the store answers, through the fields marked as such.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GooglePurchase
{
    public string productId;
}

public class GoogleSkuInfo
{
    public string productId;
}

public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void BillingSupported(bool supported)
    {
        if (supported) { if (billingSupportedEvent != null) billingSupportedEvent(); }
        else if (billingNotSupportedEvent != null) billingNotSupportedEvent("Billing not supported");
    }

    internal static void QueryInventory(bool succeeded, List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (succeeded) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); }
        else if (queryInventoryFailedEvent != null) queryInventoryFailedEvent("Inventory query failed");
    }

    internal static void Purchase(bool succeeded, string productId)
    {
        if (succeeded) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(new GooglePurchase { productId = productId }); }
        else if (purchaseFailedEvent != null) purchaseFailedEvent(productId);
    }

    internal static void Consumed(string productId)
    {
        if (consumePurchaseSucceededEvent != null)
            consumePurchaseSucceededEvent(new GooglePurchase { productId = productId });
    }
}

public static class GoogleIAB
{
    // What the store answers; a test's own call alone may change these.
    public static bool testBillingSupported = true;
    public static bool testStoreAnswers = true;
    public static bool testQueryFails;
    public static bool testPurchasesSucceed;
    public static string[] testOwnedProducts = new string[0];

    static void Answer(Action answer)
    {
        if (testStoreAnswers)
            Engine.Later(answer);
    }

    public static void init(string publicKey)
    {
        Answer(() => GoogleIABManager.BillingSupported(testBillingSupported));
    }

    public static void unbindService() { }

    public static void queryInventory(string[] skus)
    {
        List<GooglePurchase> owned = testOwnedProducts.Select(id => new GooglePurchase { productId = id }).ToList();
        List<GoogleSkuInfo> items = skus.Select(id => new GoogleSkuInfo { productId = id }).ToList();
        Answer(() => GoogleIABManager.QueryInventory(!testQueryFails, owned, items));
    }

    public static void purchaseProduct(string productId)
    {
        Engine.Print("Google Play purchase dialog: " + productId + (testPurchasesSucceed ? " (paid)" : " (not paid)"));
        if (testPurchasesSucceed)
            testOwnedProducts = testOwnedProducts.Append(productId).ToArray();
        bool paid = testPurchasesSucceed;
        Answer(() => GoogleIABManager.Purchase(paid, productId));
    }

    public static void consumeProduct(string productId)
    {
        testOwnedProducts = testOwnedProducts.Where(id => id != productId).ToArray();
        Answer(() => GoogleIABManager.Consumed(productId));
    }
}
