// Stand-in for the in-app-purchase plugin's native binding (StoreBinding): a purchase always fails unpaid, which
// the store reports through StoreManager.purchaseFailed.
using UnityEngine;

public static class StoreBinding
{
    public static void PurchaseProduct(string productId)
    {
        Debug.Log("[StoreBinding] purchase of " + productId + " failed: not paid");
        if (StoreManager.purchaseFailed != null)
            StoreManager.purchaseFailed("Purchase Failed");
    }
}
