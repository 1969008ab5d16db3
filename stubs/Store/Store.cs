// Stand-in for the app store and in-app billing (InAppHandler, NativeAppStore, Unity IAP): no store here, it answers unpaid.
using System;
using UnityEngine;

namespace UnityEngine.Purchasing
{
    // Unity IAP's failure reasons (the real enum's values for the members kept here).
    public enum PurchaseFailureReason { PurchasingUnavailable = 0 }
}

public static class InAppHandler
{
    static bool paid;

    // Tests only: the one way to make the store answer paid (a purchase succeeds, ReturnCompra() is true).
    public static void SetPaidForTests(bool value) { paid = value; }

    // Has the full game been bought?
    public static bool ReturnCompra() { return paid; }

    // callback gets [0] product id, [1] success, [2] the receipt (none here), [3] the failure reason.
    public static void onPurchase(string id, Action<object[]> callback)
    {
        Debug.Log("InAppHandler: purchase of " + id + (paid ? " done" : " failed: no store"));
        callback(new object[] { id, paid, null, paid ? null : (object)UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable });
    }

    // Restore finds nothing unless a test made it paid: [0] product id (none named), [1] success.
    public static void OnRestoreTransactions(Action<object[]> callback)
    {
        Debug.Log("InAppHandler: restore " + (paid ? "found the purchase" : "found no purchase"));
        callback(new object[] { "", paid, null, paid ? null : (object)UnityEngine.Purchasing.PurchaseFailureReason.PurchasingUnavailable });
    }

    // Debug reset of the purchase: unpaid again.
    public static void SetResetIAP() { paid = false; }
}

public static class NativeAppStore
{
    public static void OpenMoreGames() { Debug.Log("NativeAppStore: the store's more-games page would open here"); }
}
