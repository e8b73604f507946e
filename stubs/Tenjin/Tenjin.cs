// Stand-in for Tenjin's attribution SDK: sessions and transactions are printed, nothing is sent.
using UnityEngine;

public static class Tenjin
{
    public static BaseTenjin getInstance(string apiKey)
    {
        return new BaseTenjin(apiKey);
    }
}

public class BaseTenjin
{
    readonly string apiKey;

    public BaseTenjin(string apiKey)
    {
        this.apiKey = apiKey;
    }

    public void Connect()
    {
        Debug.Log("Tenjin.Connect: " + apiKey);
    }

    /// <summary>
    /// Only prints here; the transaction id, receipt and signature are ignored, while Tenjin's SDK
    /// reports the purchase.
    /// </summary>
    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        Debug.Log("Tenjin.Transaction: " + productId + " x" + quantity + " at " + unitPrice + " " + currencyCode);
    }
}
