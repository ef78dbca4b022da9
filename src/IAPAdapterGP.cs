/*
 * Forwards purchases and restores to the Google Play billing plugin and turns its events into the
 * sku callbacks that IAPManager sets. Init runs from the base constructor, so the three handlers
 * are subscribed before billing starts with the public key.
 */
using System.Collections.Generic;
using GooglePlayBilling;

/// <summary>
/// Google Play billing. A restore reports each owned product as a purchase.
/// </summary>
public class IAPAdapterGP : IIAPAdapter
{
    public override void Init()
    {
        Billing.purchaseSucceededEvent += PurchaseSucceeded;
        Billing.purchaseFailedEvent += PurchaseFailed;
        Billing.restoreFinishedEvent += RestoreFinished;
        Billing.init(PluginManager.ANDROID_PublicKey);
    }

    public override bool IsAvailable()
    {
        return Billing.IsSupported;
    }

    public override void PurchaseProduct(string sku)
    {
        Billing.purchaseProduct(sku);
    }

    public override void RestorePurchase()
    {
        Billing.restoreTransactions();
    }

    void PurchaseSucceeded(string sku)
    {
        if (OnPurchaseSuccess != null)
            OnPurchaseSuccess(sku);
    }

    void PurchaseFailed(string sku, string error)
    {
        if (OnPurchaseFailed != null)
            OnPurchaseFailed(sku, error);
    }

    /// <summary>
    /// A finished restore sends every owned sku through PurchaseSucceeded, so each one takes
    /// IAPManager's grant and save path again.
    /// </summary>
    void RestoreFinished(List<string> skus)
    {
        foreach (string sku in skus)
            PurchaseSucceeded(sku);
    }
}
