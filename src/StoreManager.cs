/*
 * Runs in-app purchases through Google Play billing and checks each receipt with the Kongregate
 * API before granting coins, revives or the coin doubler. Start builds the currency-pack list,
 * subscribes to the static billing events and initializes billing. Once billing is supported, an
 * inventory query fills market prices, consumes owned consumables, queues owned non-consumables
 * for receipt checks and announces availability to waiting callbacks. A purchase or restore
 * coroutine marks one transaction in transactionState, waits for billing callbacks to move it on,
 * polls receipt status for the queued purchases, then grants confirmed items. transactionState is
 * shared by the coroutines and event handlers and is how they hand control to each other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreManager : SingletonMonoBehaviour<StoreManager>
{
    /// <summary>
    /// Billing availability: Initializing until the first billing or inventory answer, then
    /// Available or BillingUnsuported; OnStoreAvailable reads it to answer late callers at once.
    /// </summary>
    private enum State
    {
        Initializing,
        BillingUnsuported,
        Available
    }

    /// <summary>
    /// Progress of the single running transaction: event handlers move it from Started to
    /// WaitingConfirmation or Failed, and receipt validation ends it at Successful or Failed before
    /// the coroutine resets it to NoTransaction.
    /// </summary>
    private enum TransactionState
    {
        NoTransaction,
        Started,
        WaitingConfirmation,
        Successful,
        Cancelled,
        Failed
    }

    public static string CoinId = "currency_coin";
    public static string ReviveId = "currency_revive";
    public static string GoogleLicenseKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    public static string Revives20Pack = "com.telletro.bulletboy.google.t01_hard";
    public static string Revives80Pack = "com.telletro.bulletboy.google.t03_hard";
    public static string Revives400Pack = "com.telletro.bulletboy.google.t10_hard";
    public static string Revives1000Pack = "com.telletro.bulletboy.google.t20_hard";
    public static string Revives2500Pack = "com.telletro.bulletboy.google.t40_hard";
    public static string Revives6000Pack = "com.telletro.bulletboy.google.t56_hard";
    public static string Coins1000Pack = "com.telletro.bulletboy.google.t01_soft";
    public static string Coins5000Pack = "com.telletro.bulletboy.google.t04_soft";
    public static string Coins20000Pack = "com.telletro.bulletboy.google.t10_soft";
    public static string Coins50000Pack = "com.telletro.bulletboy.google.t20_soft";
    public static string Coins120000Pack = "com.telletro.bulletboy.google.t40_soft";
    public static string Coins250000Pack = "com.telletro.bulletboy.google.t56_soft";
    public static string CoinDoubler= "com.telletro.bulletboy.google.t05_perm";

    private State state = State.Initializing;
    private TransactionState transactionState = TransactionState.NoTransaction;
    /// <summary>
    /// Catalog of every product the store queries and sells; the coin doubler is the only entry
    /// explicitly marked non-consumable, and each pack carries the amount ApplyPurchase adds to its
    /// currency.
    /// </summary>
    public List<StoreItem> Items = new List<StoreItem>()
    {
        new StoreItem(){ Id = CoinDoubler, Consumable = false },
        new StoreItem(){ Id = Revives20Pack, CurrencyAmount = 20, CurrencyId = ReviveId },
        new StoreItem(){ Id = Revives80Pack, CurrencyAmount =  80, CurrencyId = ReviveId },
        new StoreItem(){ Id = Revives400Pack, CurrencyAmount =  400, CurrencyId = ReviveId },
        new StoreItem(){ Id = Revives1000Pack, CurrencyAmount =  1000, CurrencyId = ReviveId },
        new StoreItem(){ Id = Revives2500Pack, CurrencyAmount =  2500, CurrencyId = ReviveId },
        new StoreItem(){ Id = Revives6000Pack, CurrencyAmount =  6000, CurrencyId = ReviveId },
        new StoreItem(){ Id = Coins1000Pack, CurrencyAmount =  1000, CurrencyId = CoinId },
        new StoreItem(){ Id = Coins5000Pack, CurrencyAmount =  5000, CurrencyId = CoinId },
        new StoreItem(){ Id = Coins20000Pack, CurrencyAmount =  20000, CurrencyId = CoinId },
        new StoreItem(){ Id = Coins50000Pack, CurrencyAmount =  50000, CurrencyId = CoinId },
        new StoreItem(){ Id = Coins120000Pack, CurrencyAmount =  120000, CurrencyId = CoinId },
        new StoreItem(){ Id = Coins250000Pack, CurrencyAmount =  250000, CurrencyId = CoinId },
    };
    /// <summary>
    /// Filled once in Start with the Items entries that report IsCurrencyPack, in catalog order.
    /// </summary>
    public List<StoreItem>CurrencyPacks = new List<StoreItem>();
    
    /// <summary>
    /// Items whose receipts came back valid; emptied each time ApplyConfirmedPurchases grants them.
    /// </summary>
    private List<StoreItem> confirmedItems = new List<StoreItem>();
    /// <summary>
    /// Callbacks waiting for billing availability; CallOnAvailable invokes and then clears them.
    /// </summary>
    private List<System.Action<bool>> OnAvailable = new List<System.Action<bool>>();
    /// <summary>
    /// FIFO queue of purchases sent for receipt verification; PlatformReceiptValidation always
    /// works on index 0 and removes it only once its status is no longer PROCESSING.
    /// </summary>
    private List<GooglePurchase> transactionsToConfirm = new List<GooglePurchase>(); 

    protected override void Start()
    {
        // Runs before base.Start and Initialize, so CurrencyPacks is complete before any billing
        // event can arrive.
        foreach (var i in Items)
        {
            if (i.IsCurrencyPack) CurrencyPacks.Add(i);
        }
        
        base.Start();
        Initialize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The billing events are static, so the handlers must be removed here or they would keep
        // calling into a destroyed instance.
        Destroy();
    }

    private void OnBillingSupported()
    {
        state = State.Available;
        CallOnAvailable(true);
    }

    private void OnBillingNotSupported()
    {
        state = State.BillingUnsuported;
        CallOnAvailable(false);
    }
    
    private void OnUnexpectedErrorInStore(string error)
    {
    }

    /// <summary>
    /// Each pending callback is called once; clearing afterwards means a later availability change
    /// reaches only callbacks registered after this call.
    /// </summary>
    private void CallOnAvailable(bool available)
    {
        foreach (System.Action<bool> action in OnAvailable)
        {
            action(available);
        }
        OnAvailable.Clear();
    }

    /// <summary>
    /// When availability is already known the callback is answered immediately; in every state it
    /// is also added to OnAvailable, so it is called again on the next availability change.
    /// </summary>
    public void OnStoreAvailable(System.Action<bool> onAvailable)
    {
        if (state == State.Available)
        {
            onAvailable(true);
        }
        else if (state == State.BillingUnsuported)
        {
            onAvailable(false);
        }
        OnAvailable.Add(onAvailable);
    }

    public void RemoveOnAvailable(System.Action<bool> onAvailable)
    {
        OnAvailable.Remove(onAvailable);
    }

    /// <summary>
    /// Grants one purchased item: for a currency pack, Coins5000Pack adds 5000 coins to the save
    /// and records a soft-currency change of 5000; a revive pack adds revives and records a
    /// hard-currency change; the coin doubler is stored as an owned power-up; any other item is
    /// only logged.
    /// </summary>
    public void ApplyPurchase(StoreItem item, bool tutorial = false)
    {
        Debug.Log("ApplyPurchase " + item.Id + " consumable: " + item.Consumable);
        if (item.IsCurrencyPack)
        {
            if (item.CurrencyId == CoinId)
            {
                Gui2.Instance.CurrencyCounterView.PlayCoinAddStore();
                MainAudio.PlaySound("SFX Purchase Coins");
                RunnerSaveGame.AddCoinsStore(item.CurrencyAmount);
                Gui2.Instance.CoinStoreView.UpdateTotalAnimated();
                KongregateAPI.GetAPI().Analytics.AddEvent("iap_attempts", new Dictionary<string, object>(){ { "type", item.Description }, { "soft_currency_change", item.CurrencyAmount} });
            }
            else if (item.CurrencyId == ReviveId)
            {
                Gui2.Instance.CurrencyCounterView.PlayReviveAddStore();
                RunnerSaveGame.AddRevives(item.CurrencyAmount);
                MainAudio.PlaySound("SFX Life Purchase");
                Gui2.Instance.ReviveStoreView.UpdateTotalAnimated();
                KongregateAPI.GetAPI().Analytics.AddEvent("iap_attempts", new Dictionary<string, object>(){ { "type", item.Description }, { "hard_currency_change", item.CurrencyAmount} });
            }
        }
        else if(item.Id == CoinDoubler)
        {
            MainAudio.PlaySound("SFX Purchase Coins");
            RunnerSaveGame.SetPowerUpOwned(CoinDoubler, true);
        }
    }

    /// <summary>
    /// Linear search over Items comparing ids exactly; returns the first match or null when the id
    /// is not in the catalog.
    /// </summary>
    public StoreItem FindItem(string id)
    {
        for (int i = 0; i < Items.Count; i++)
        {
            if (id == Items[i].Id)
            {
                return Items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Coroutine for one purchase; it refuses to start while another transaction or restore is
    /// running, then hands the result to ResolveTransaction with analytics reporting enabled.
    /// </summary>
    public IEnumerator BuyMarketItem(string id)
    {
        if (transactionState != TransactionState.NoTransaction)
        {
            Debug.LogError("Tried to start two transactions at once");
            yield break;
        }

        KongregateAPI kongregate = KongregateAPI.GetAPI();

        PlatformStartPurchase(id);
        Dictionary<string, object> fields = new Dictionary<string, object>(); 
        kongregate.Analytics.StartPurchase(id, 1, fields);
        var item = FindItem(id);
        // The attempt event is skipped for ids missing from the catalog, though the purchase
        // itself has already been requested.
        if (item != null) 
            kongregate.Analytics.AddEvent("iap_attempts", new Dictionary<string, object>(){ { "type", item.Description }});
        yield return TickerWait.ForCoroutine(ResolveTransaction(true));
    }

    /// <summary>
    /// Coroutine that re-reads owned purchases from Google Play, then resolves them like a purchase
    /// but without reporting a purchase result to analytics.
    /// </summary>
    public IEnumerator RestoreTransactions()
    {
        if (transactionState != TransactionState.NoTransaction)
        {
            Debug.LogError("Tried to start two transactions at once");
            yield break;
        }

        PlatformRestoreTransactions();
        yield return TickerWait.ForCoroutine(ResolveTransaction(false));
    }

    /// <summary>
    /// Shared tail of purchases and restores: it waits for billing callbacks, validates receipts
    /// when a purchase succeeded, grants confirmed items, shows an error or hides the progress
    /// view, and always ends with transactionState back at NoTransaction so a new transaction can
    /// start.
    /// </summary>
    public IEnumerator ResolveTransaction(bool finishPurchase)
    {
        Debug.Log("Transaction started");
        Gui2.Instance.StoreProcessView.ShowAnimated();
        transactionState = TransactionState.Started;
        // Started is left only when a handler changes the state: purchaseSucceededEvent or
        // RestoredInventory set WaitingConfirmation, purchaseFailedEvent or
        // consumePurchaseFailedEvent set Failed.
        var fields = new Dictionary<string, object>(); 
        while (transactionState == TransactionState.Started) yield return TickerWait.ForRenderUpdate();
        Debug.Log("Transaction after start: " + transactionState);

        // On Failed, validation is skipped, but items already confirmed are still granted below.
        if (transactionState == TransactionState.WaitingConfirmation)
        {
            yield return TickerWait.ForCoroutine(PlatformReceiptValidation(fields, finishPurchase));
        }

        Debug.Log("Transaction after waitingConfirmation: " + transactionState + " confirmed items: " +  confirmedItems.Count);

        ApplyConfirmedPurchases();

        if (transactionState == TransactionState.Failed)
        {
            Gui2.Instance.StoreProcessView.StoreError(string.Empty);
        }
        else
        {
            Gui2.Instance.StoreProcessView.HideAnimated();
        }

        PlatformFinishPendingTransactions();
        Debug.Log("Transaction end " + transactionState);
        transactionState = TransactionState.NoTransaction;
    }
    
    private void ApplyConfirmedPurchases()
    {
        // Apply confirmed purchases 
        foreach (StoreItem item in confirmedItems)
        {
            ApplyPurchase(item);
        }
        confirmedItems.Clear();
    }
    
    /// <summary>
    /// Product ids in the same order as Items, passed to each inventory query.
    /// </summary>
    private string[] ListProductIds()
    {
        string[] ids = new string[Items.Count];
        for (int i = 0; i < Items.Count; i++)
        {
            ids[i] = Items[i].Id;
        }
        return ids;
    }
    
    void Initialize()
    {
        // Handlers are attached before GoogleIAB.init so the first billing answer is not missed.
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
            
        GoogleIAB.init(GoogleLicenseKey);
    }

    void Destroy()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    void PlatformStartPurchase(string id)
    {
        GoogleIAB.purchaseProduct(id);
    }

    /// <summary>
    /// The inventory handler from Initialize is attached earlier and so runs first, queuing owned
    /// non-consumables for verification; RestoredInventory then moves the waiting restore into
    /// receipt validation.
    /// </summary>
    void PlatformRestoreTransactions()
    {
        // Google Play restores by listing what is owned again. Its answer queues the owned purchases for
        // verification, which the restore transaction then waits for.
        GoogleIABManager.queryInventorySucceededEvent += RestoredInventory;
        GoogleIAB.queryInventory(ListProductIds());
    }

    void RestoredInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Removes itself so it reacts to one inventory answer per restore only.
        GoogleIABManager.queryInventorySucceededEvent -= RestoredInventory;
        transactionState = TransactionState.WaitingConfirmation;
    }
    
    private void PlatformFinishPendingTransactions()
    {
        
    }
    
    /// <summary>
    /// Polls receipt status for each queued purchase once per frame until the queue is empty; the
    /// head stays in place while its status is PROCESSING. Example: two queued purchases, the first
    /// VALID and the second INVALID, add the first item to confirmedItems and end in Failed, so
    /// ResolveTransaction grants that item and then shows the error.
    /// </summary>
    private IEnumerator PlatformReceiptValidation(Dictionary<string, object> fields, bool finishPurchase)
    {
        bool success = true;
        while (transactionsToConfirm.Count > 0)
        {
            var transaction = transactionsToConfirm[0];
            string transactionId = transaction.orderId;
            string status = KongregateIntegration.Instance.ReceiptStatus(transactionId);
            // Only a final status is processed; for PROCESSING the head is left in the queue and
            // retried after the frame wait.
            if (status != "PROCESSING")
            {
                Debug.Log("Verification for " + transactionId + " is " + status);
                StoreItem storeItem = Instance.FindItem(transaction.productId);
                if (storeItem == null) Debug.Log("Couldn't find StoreItem with id " + transaction.productId);  
                if (status == "VALID")
                {
                    if (finishPurchase) KongregateAPI.GetAPI().Analytics.FinishPurchase("SUCCESS", transaction.originalJson, fields);
                    if (storeItem != null) confirmedItems.Add(storeItem);
                }
                else if (status == "INVALID")
                {
                    if (finishPurchase) KongregateAPI.GetAPI().Analytics.FinishPurchase("RECEIPT_FAIL", transaction.originalJson, fields);
                    success = false;
                }
                else
                {
                    // Failed verify
                    success = false;
                }

                transactionsToConfirm.RemoveAt(0);
                
                // Consumable products are consumed for every final status, VALID or not, once
                // their entry has left the queue.
                if (storeItem != null && storeItem.Consumable)
                {
                    Debug.Log("Consuming " + transaction.productId);
                    GoogleIAB.consumeProduct(transaction.productId);
                }
            } 
            
            yield return TickerWait.ForRenderUpdate();
        }

        // A single INVALID or unknown status makes the whole batch Failed, even when other
        // receipts were valid.
        transactionState = success ? TransactionState.Successful : TransactionState.Failed; 
    }

    /// <summary>
    /// Queues a purchase and starts its receipt check; with no purchase or no Mtx interface it
    /// returns before queuing, so that purchase never reaches confirmedItems.
    /// </summary>
    void VerifyGoogleReceipt(GooglePurchase purchase)
    {
        if (purchase == null)
        {
            Debug.Log("Trying to verify null purchase");
            return;
        }
        
        if (KongregateAPI.GetAPI() == null || KongregateAPI.GetAPI().Mtx == null)
        {
            Debug.Log("Kongregate API unavailable, no verification");
            return;
        }
        
        // The queue entry and the wait registration come before the verification request, so
        // PlatformReceiptValidation can poll ReceiptStatus for this orderId.
        transactionsToConfirm.Add(purchase);
        KongregateIntegration.Instance.WaitForReceiptVerification(purchase.orderId, purchase);
        KongregateAPI.GetAPI().Mtx.VerifyGoogleReceipt(purchase.originalJson, purchase.signature);
    }

    #region Google IAB Events

    void billingSupportedEvent()
    {
        Debug.Log("billingSupportedEvent");
        // Billing is reported Available only after this inventory query answers, since
        // queryInventorySucceededEvent calls OnBillingSupported.
        GoogleIAB.queryInventory(ListProductIds());
    }

    void billingNotSupportedEvent(string error)
    {
        Debug.Log("billingNotSupportedEvent: " + error);
        OnBillingNotSupported();
    }

    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));

        // Log available items
        string info = "queryInventorySucceededEvent\n";
        foreach (GoogleSkuInfo sku in skus)
        {
            info += sku.productId + "\n";
        }

        info += "\n\nPurchases:\n";
        foreach (GooglePurchase purchase in purchases)
        {
            info += purchase.productId + "\n";
        }
        Debug.Log(info);

        // A count mismatch is only logged; prices are still matched item by item below.
        if (Items.Count != skus.Count)
        {
            Debug.Log("There are " + Items.Count + " items defined in-game but " + skus.Count + " products in the app store.");
        }

        // Update prices
        foreach (StoreItem item in Items)
        {
            var sku = skus.Find((p) => { return p.productId == item.Id; });
            if (sku != null)
            {
                // Items without a matching SKU keep their previous MarketPrice.
                item.MarketPrice = sku.price;
                if (item.Id == CoinDoubler)
                {
                    Pomelo.Analytics.LogMarketPriceString(item.MarketPrice);
                }
            }
            else
            {
                Debug.LogError("StoreItem " + item.Id + " not found in the appstore");
            }
        }

        // Consume un-consumed items for consumable purchases and unlock non-consumable purchases 
        foreach (GooglePurchase purchase in purchases)
        {
            var item = FindItem(purchase.productId);
            if (item != null && item.Consumable)
            {
                Debug.Log("Consuming " + purchase.productId);
                GoogleIAB.consumeProduct(purchase.productId);
            } 
            else
            {
                VerifyGoogleReceipt(purchase);
            }
        }
        
        OnBillingSupported();
        // The queued verifications are resolved in the background once no other transaction is
        // running.
        RunCoroutine(VerifyAndApplyPurchases());
    }
    
    IEnumerator VerifyAndApplyPurchases()
    {
        // Waits for any running purchase or restore, so the receipt queue is never validated by
        // two coroutines at once.
        while (transactionState != TransactionState.NoTransaction)
        {
            yield return TickerWait.ForRenderUpdate();
        }
        // Claims the transaction slot so purchases and restores refuse to start until the owned
        // purchases are granted.
        transactionState = TransactionState.WaitingConfirmation;
        var fields = new Dictionary<string, object>();
        yield return TickerWait.ForCoroutine(PlatformReceiptValidation(fields, false));
        ApplyConfirmedPurchases();
        transactionState = TransactionState.NoTransaction;
    }

    void queryInventoryFailedEvent(string error)
    {
        Debug.Log("queryInventoryFailedEvent: " + error);
        // An inventory failure is treated like unsupported billing, so waiting callbacks receive
        // false.
        OnBillingNotSupported();
    }

    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }

    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase);
        // Setting WaitingConfirmation releases the wait loop in ResolveTransaction; the
        // verification request is queued right after.
        transactionState = TransactionState.WaitingConfirmation;
        VerifyGoogleReceipt(purchase);
    }

    void purchaseFailedEvent(string error, int response)
    {
        Debug.Log("purchaseFailedEvent: " + error + ", response: " + response);
        // Failed makes ResolveTransaction skip receipt validation and show the store error.
        transactionState = TransactionState.Failed; 
        KongregateAPI.GetAPI().Analytics.FinishPurchase("FAIL", error, new Dictionary<string, object>());
    }

    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("consumePurchaseSucceededEvent: " + purchase);
    }

    void consumePurchaseFailedEvent(string error)
    {
        Debug.Log("consumePurchaseFailedEvent: " + error);
        // A failed consume also marks the running transaction Failed.
        transactionState = TransactionState.Failed;
    }

    #endregion
    
}
