// Plain stand-in of the Amazon in-app purchasing plugin (a billing service): an item request lists
// each item asked for, a purchase is not paid, and a purchase-updates request finds no receipts.
// Each answer comes through AmazonIAPManager's events on a later frame, as the plugin's callbacks
// do. Only a test may change what the store answers, through the fields marked as such.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AmazonItem
{
    public string sku;
}

public class AmazonReceipt
{
    public string sku;
    public string type;
}

/// <summary>The plugin's manager component, whose events carry the store's answers.</summary>
public class AmazonIAPManager : MonoBehaviour
{
    public static event Action itemDataRequestFailedEvent;
    public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
    public static event Action purchaseFailedEvent;
    public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
    public static event Action purchaseUpdatesRequestFailedEvent;
    public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
    public static event Action<bool> onSdkAvailableEvent;
    public static event Action<string> onGetUserIdResponseEvent;

    internal static void ItemData(bool succeeded, List<AmazonItem> items)
    {
        if (succeeded) { if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(new List<string>(), items); }
        else if (itemDataRequestFailedEvent != null) itemDataRequestFailedEvent();
    }

    internal static void Purchase(bool succeeded, string sku)
    {
        if (succeeded) { if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(new AmazonReceipt { sku = sku, type = "ENTITLED" }); }
        else if (purchaseFailedEvent != null) purchaseFailedEvent();
    }

    internal static void PurchaseUpdates(bool succeeded, List<AmazonReceipt> receipts)
    {
        if (succeeded) { if (purchaseUpdatesRequestSuccessfulEvent != null) purchaseUpdatesRequestSuccessfulEvent(new List<string>(), receipts); }
        else if (purchaseUpdatesRequestFailedEvent != null) purchaseUpdatesRequestFailedEvent();
    }
}

public static class AmazonIAP
{
    // What the store answers; a test's own call alone may change these.
    public static bool testStoreAnswers = true;
    public static bool testRequestsFail;
    public static bool testPurchasesSucceed;
    public static string[] testOwnedProducts = new string[0];

    static void Answer(Action answer)
    {
        if (testStoreAnswers)
            Engine.Later(answer);
    }

    public static void initiateItemDataRequest(string[] items)
    {
        List<AmazonItem> found = items.Select(sku => new AmazonItem { sku = sku }).ToList();
        Answer(() => AmazonIAPManager.ItemData(!testRequestsFail, found));
    }

    public static void initiatePurchaseRequest(string sku)
    {
        Engine.Print("Amazon purchase dialog: " + sku + (testPurchasesSucceed ? " (paid)" : " (not paid)"));
        if (testPurchasesSucceed)
            testOwnedProducts = testOwnedProducts.Append(sku).ToArray();
        bool paid = testPurchasesSucceed;
        Answer(() => AmazonIAPManager.Purchase(paid, sku));
    }

    public static void initiatePurchaseUpdatesRequest()
    {
        List<AmazonReceipt> receipts = testOwnedProducts.Select(sku => new AmazonReceipt { sku = sku, type = "ENTITLED" }).ToList();
        Answer(() => AmazonIAPManager.PurchaseUpdates(!testRequestsFail, receipts));
    }
}
