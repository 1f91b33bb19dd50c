using System.Collections.Generic;

/// <summary>
/// Follows the verification of purchase receipts by the Kongregate SDK: a receipt is PROCESSING until the
/// SDK answers it VALID or INVALID.
/// </summary>
public class KongregateIntegration : SingletonMonoBehaviour<KongregateIntegration>
{
    private readonly Dictionary<string, string> statuses = new Dictionary<string, string>();
    private readonly Dictionary<string, GooglePurchase> purchases = new Dictionary<string, GooglePurchase>();

    protected override void Awake()
    {
        base.Awake();
        KongregateAPI.GetAPI().Mtx.ReceiptVerified += OnReceiptVerified;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        KongregateAPI.GetAPI().Mtx.ReceiptVerified -= OnReceiptVerified;
    }

    public void WaitForReceiptVerification(string transactionId, GooglePurchase purchase)
    {
        statuses[transactionId] = "PROCESSING";
        purchases[transactionId] = purchase;
    }

    /// <summary>
    /// UNKNOWN for a receipt never sent for verification.
    /// </summary>
    public string ReceiptStatus(string transactionId)
    {
        return statuses.TryGetValue(transactionId, out string status) ? status : "UNKNOWN";
    }

    private void OnReceiptVerified(bool valid, string purchaseData)
    {
        foreach (KeyValuePair<string, GooglePurchase> pair in purchases)
        {
            if (pair.Value.originalJson == purchaseData && statuses[pair.Key] == "PROCESSING")
            {
                statuses[pair.Key] = valid ? "VALID" : "INVALID";
            }
        }
    }
}
