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
                if (approved) purchaseSucceededEvent?.Invoke(sku);
                else purchaseFailedEvent?.Invoke(sku, "Payment declined");
            });
        }

        /// <summary>Nothing was ever paid for here, so a restore finds nothing.</summary>
        public static void restoreTransactions() => EngineHost.Later(() => restoreFinishedEvent?.Invoke(new List<string>()));

        /// <summary>Test side only: the store approves the next purchase.</summary>
        public static void ApproveNextPurchase() => approveNext = true;
        /// <summary>Test side only: a fresh store.</summary>
        public static void Reset()
        {
            supported = approveNext = false;
            billingSupportedEvent = null; purchaseSucceededEvent = null; purchaseFailedEvent = null; restoreFinishedEvent = null;
        }
    }
}
