// Stand-in for the Google Play in-app billing plug-in (GoogleIAB, GoogleIABManager). Billing is supported,
// every queried product has a price, nothing is owned, and a purchase is answered unpaid unless a test has
// called PayNextPurchase. Answers come in the manager's next Update;
// one queued by a handler during that Update arrives in the same frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
    public string orderId;
    public string productId;
    public string originalJson;
    public string signature;

    public override string ToString()
    {
        return originalJson;
    }
}

public class GoogleSkuInfo
{
    public string productId;
    public string price;
}

public static class GoogleIAB
{
    internal static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();
    private static int paidPurchases;
    private static int orders;

    public static void init(string publicKey)
    {
        // The key is ignored and support is always reported, while the real plug-in can raise
        // billingNotSupportedEvent on a device that cannot bill.
        GoogleIABManager.Answer(GoogleIABManager.BillingSupported);
    }

    public static void queryInventory(string[] skus)
    {
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            // Every sku gets the same fixed price, while the real plug-in reports each product's
            // own store price.
            infos.Add(new GoogleSkuInfo { productId = sku, price = "$0.99" });
        }
        List<GooglePurchase> purchases = new List<GooglePurchase>(owned.Values);
        GoogleIABManager.Answer(() => GoogleIABManager.QueryInventorySucceeded(purchases, infos));
    }

    /// <summary>
    /// The next purchase is paid; only tests call this.
    /// </summary>
    public static void PayNextPurchase()
    {
        paidPurchases++;
    }

    public static void purchaseProduct(string sku)
    {
        if (paidPurchases == 0)
        {
            GoogleIABManager.Answer(() => GoogleIABManager.PurchaseFailed("Purchase not paid", 1));
            return;
        }
        paidPurchases--;
        orders++;
        GooglePurchase purchase = new GooglePurchase
        {
            orderId = "GPA." + orders,
            productId = sku,
            originalJson = "{\"orderId\":\"GPA." + orders + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}",
            signature = ""
        };
        owned[sku] = purchase;
        GoogleIABManager.Answer(() => GoogleIABManager.PurchaseSucceeded(purchase));
    }

    public static void consumeProduct(string sku)
    {
        if (owned.Remove(sku, out GooglePurchase purchase))
        {
            GoogleIABManager.Answer(() => GoogleIABManager.ConsumeSucceeded(purchase));
        }
        else
        {
            GoogleIABManager.Answer(() => GoogleIABManager.ConsumeFailed("Item not owned: " + sku));
        }
    }
}

public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    private static readonly Queue<Action> answers = new Queue<Action>();
    private static GoogleIABManager instance;

    internal static void Answer(Action answer)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("GoogleIABManager");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<GoogleIABManager>();
        }
        answers.Enqueue(answer);
    }

    void Update()
    {
        while (answers.Count > 0)
        {
            answers.Dequeue()();
        }
    }

    internal static void BillingSupported()
    {
        billingSupportedEvent?.Invoke();
    }

    internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        queryInventorySucceededEvent?.Invoke(purchases, skus);
    }

    internal static void PurchaseSucceeded(GooglePurchase purchase)
    {
        purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.originalJson, purchase.signature);
        purchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void PurchaseFailed(string error, int response)
    {
        purchaseFailedEvent?.Invoke(error, response);
    }

    internal static void ConsumeSucceeded(GooglePurchase purchase)
    {
        consumePurchaseSucceededEvent?.Invoke(purchase);
    }

    internal static void ConsumeFailed(string error)
    {
        consumePurchaseFailedEvent?.Invoke(error);
    }
}
