// Stand-in for the Kongregate SDK (KongregateAPI): analytics calls are recorded, and a receipt verification
// answers that the receipt is invalid unless a test has called AcceptNextReceipt.
using System;
using System.Collections.Generic;

public class KongregateAPI
{
    private static readonly KongregateAPI api = new KongregateAPI();

    public static KongregateAPI GetAPI()
    {
        return api;
    }

    public KongregateAnalytics Analytics { get; } = new KongregateAnalytics();

    public KongregateMtx Mtx { get; } = new KongregateMtx();
}

public class KongregateAnalytics
{
    public readonly List<string> Events = new List<string>();

    public void StartPurchase(string productId, int quantity, Dictionary<string, object> fields)
    {
        Events.Add("StartPurchase " + productId + " " + quantity);
    }

    public void FinishPurchase(string resultCode, string transactionId, Dictionary<string, object> fields)
    {
        Events.Add("FinishPurchase " + resultCode + " " + transactionId);
    }

    public void AddEvent(string name, Dictionary<string, object> fields)
    {
        List<string> values = new List<string>();
        foreach (KeyValuePair<string, object> field in fields)
        {
            values.Add(field.Key + "=" + field.Value);
        }
        Events.Add(name + " " + string.Join(" ", values));
    }
}

public class KongregateMtx
{
    private int acceptedReceipts;

    /// <summary>
    /// Answers each verification: whether the receipt is valid, and the purchase data it was asked for.
    /// </summary>
    public event Action<bool, string> ReceiptVerified;

    /// <summary>
    /// The next receipt verifies as valid; only tests call this.
    /// </summary>
    public void AcceptNextReceipt()
    {
        acceptedReceipts++;
    }

    public void VerifyGoogleReceipt(string purchaseData, string signature)
    {
        bool valid = acceptedReceipts > 0;
        if (valid)
        {
            acceptedReceipts--;
        }
        ReceiptVerified?.Invoke(valid, purchaseData);
    }
}
