// Stand-in for Google Play billing. Billing is not rebuilt: the store answers unpaid, so a purchase
// comes back failed and a restore finds nothing. Only a test's own call (ApproveNextPurchase) makes
// the next purchase go through. Answers arrive on a later frame, never inside the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayBilling
{
    public static class Billing
    {
        static bool supported, approveNext;
        static readonly List<string> owned = new List<string>();

        public static event Action billingSupportedEvent;
        public static event Action<string> purchaseSucceededEvent;
        public static event Action<string, string> purchaseFailedEvent;
        public static event Action<List<string>> restoreFinishedEvent;

        public static bool IsSupported => supported;

        public static void init(string publicKey) => EngineHost.Later(() => { supported = true; billingSupportedEvent?.Invoke(); });

        public static void purchaseProduct(string sku)
        {
            bool approved = approveNext;
            approveNext = false;
            EngineHost.Later(() =>
            {
                if (!approved) { purchaseFailedEvent?.Invoke(sku, "Payment declined"); return; }
                owned.Add(sku);
                purchaseSucceededEvent?.Invoke(sku);
            });
        }

        public static void restoreTransactions()
        {
            var list = new List<string>(owned);
            EngineHost.Later(() => restoreFinishedEvent?.Invoke(list));
        }

        /// <summary>Test side only: the store approves the next purchase.</summary>
        public static void ApproveNextPurchase() => approveNext = true;
        /// <summary>Test side only: a fresh store.</summary>
        public static void Reset()
        {
            supported = approveNext = false; owned.Clear();
            billingSupportedEvent = null; purchaseSucceededEvent = null; purchaseFailedEvent = null; restoreFinishedEvent = null;
        }
    }
}
