/*
 * Translates between the game's eIAP ids and store skus through PluginManager.IAP_Ids and wraps
 * the adapter in typed events. The constructor overwrites the adapter's three callbacks, so a
 * later IAPManager built on the same adapter takes them over. Successes go through
 * PurchaseSucceeded; failures and cancels are translated and passed straight on.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Purchases through the store adapter. Results come on a later frame (screens subscribe after
/// calling). A successful purchase grants what GameSettings' item for it holds, is reported to
/// analytics and saved before OnPurchaseSuccess is raised; a restore raises it for each product.
/// </summary>
public class IAPManager
{
    public event Action<eIAP> OnPurchaseSuccess;
    public event Action<eIAP, string> OnPurchaseFailed;
    public event Action<eIAP> OnPurchaseCancelled;
    public event Action OnProductsSet;

    IIAPAdapter adapter;
    Dictionary<eIAP, IAPProduct> products = new Dictionary<eIAP, IAPProduct>();

    public IAPManager(IIAPAdapter adapter)
    {
        this.adapter = adapter;
        foreach (eIAP id in PluginManager.IAP_Ids.Keys)
            products[id] = new IAPProduct();
        adapter.OnPurchaseSuccess = PurchaseSucceeded;
        adapter.OnPurchaseFailed = (sku, error) => { if (OnPurchaseFailed != null) OnPurchaseFailed(ToIAP(sku), error); };
        adapter.OnPurchaseCancelled = sku => { if (OnPurchaseCancelled != null) OnPurchaseCancelled(ToIAP(sku)); };
    }

    /// <summary>
    /// Linear search; an sku missing from IAP_Ids maps to eIAP.None, which still reaches the
    /// events.
    /// </summary>
    static eIAP ToIAP(string sku)
    {
        foreach (KeyValuePair<eIAP, string> pair in PluginManager.IAP_Ids)
        {
            if (pair.Value == sku)
                return pair.Key;
        }
        return eIAP.None;
    }

    public bool IsAvailable()
    {
        return adapter.IsAvailable();
    }

    /// <summary>
    /// Null for an id that was not in IAP_Ids when the manager was built.
    /// </summary>
    public IAPProduct GetIAPProduct(eIAP id)
    {
        IAPProduct product;
        products.TryGetValue(id, out product);
        return product;
    }

    public void PurchaseProduct(eIAP id)
    {
        string sku;
        // An unknown id is reported through CallWithDelay, so the failure arrives later, like a
        // store result.
        if (PluginManager.IAP_Ids.TryGetValue(id, out sku))
            adapter.PurchaseProduct(sku);
        else
            Util.CallWithDelay(() => { if (OnPurchaseFailed != null) OnPurchaseFailed(id, "Unknown product"); }, 0f);
    }

    public void RestorePurchase()
    {
        adapter.RestorePurchase();
    }

    void PurchaseSucceeded(string sku)
    {
        eIAP id = ToIAP(sku);
        // An id with no item grants nothing, but is still reported and saved.
        IAPItem item = GameSettings.GetIAPItem(id);
        if (item != null)
        {
            User.coins += item.ammount;
            // Unlocks are ORed in, so a repeated purchase or restore never clears one, while coins
            // add up on every call.
            User.hasIAP_noads |= item.noads;
            User.hasIAP_PremiumHelicopter |= item.hind;
            User.HasIAP_fuel |= item.fuel;
            User.HasIAP_UnlockCheckpoints |= item.checkpoint;
        }
        UserAnalytics.ItemPurchasedEvent(id);
        User.Save(true);
        if (OnPurchaseSuccess != null)
            OnPurchaseSuccess(id);
    }
}
