// Stand-in for the billing plugin (Plugins.Billing): nothing is owned unless a test sets it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Plugins.Billing
{
    public static class BillingService
    {
        static readonly HashSet<string> owned = new HashSet<string>();

        public static bool IsOwned(string productId) => owned.Contains(productId);
        public static void Purchase(string productId, Action<bool> onResult) => EngineHost.Schedule(0.1f, () => onResult?.Invoke(IsOwned(productId)));
        public static void SetOwnedForTest(string productId, bool isOwned) { if (isOwned) owned.Add(productId); else owned.Remove(productId); }
        public static void ClearForTest() => owned.Clear();
    }
}
