using System;

/// <summary>
/// A store behind IAPManager. Every hook does nothing here; Init runs from this constructor.
/// Results are reported by sku through the callbacks that IAPManager sets.
/// </summary>
public class IIAPAdapter
{
    public Action<string> OnPurchaseSuccess;
    public Action<string, string> OnPurchaseFailed;
    public Action<string> OnPurchaseCancelled;

    public IIAPAdapter()
    {
        Init();
    }

    public virtual void Init()
    {
    }

    public virtual bool IsAvailable()
    {
        return false;
    }

    public virtual void PurchaseProduct(string sku)
    {
    }

    public virtual void RestorePurchase()
    {
    }
}
