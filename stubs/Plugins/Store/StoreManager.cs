// Stand-in for the in-app-purchase plugin's manager (StoreManager): loads the products named in
// Configuration.ProductIdentifiers from the platform store, hands them out, and keeps the PlayerPrefs cache of paid
// orders ('&'-joined) until the game server confirms them. The stand-in store has none of the products on sale,
// so a load completes with no product, and nothing is ever paid (see StoreBinding).
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreManager
{
    public const string CACHE_PURCHASE_ORDER = "CACHE_PURCHASE_ORDER";
    public static readonly StoreManager instance = new StoreManager();
    public static bool loadStoreState;
    public static Action<StoreProduct> receiveProductCallBack;
    public static Action<string> purchaseCallBack;
    public static Action<string> purchaseFailed;

    public void LoadStore()
    {
        int asked = Configuration.ProductIdentifiers == null ? 0 : Configuration.ProductIdentifiers.Length;
        Debug.Log("[StoreManager] none of the " + asked + " products asked for is on sale");
        loadStoreState = true;
    }

    public StoreProduct[] ListProducts()
    {
        return new StoreProduct[0];
    }

    public void deleteCachePurchaseOrder(string order)
    {
        if (string.IsNullOrEmpty(order) || !PlayerPrefs.HasKey(CACHE_PURCHASE_ORDER)) return;
        List<string> kept = new List<string>();
        foreach (string o in PlayerPrefs.GetString(CACHE_PURCHASE_ORDER).Split('&'))
            if (o != "" && !o.Contains(order)) kept.Add(o);
        PlayerPrefs.SetString(CACHE_PURCHASE_ORDER, string.Join("&", kept.ToArray()));
    }
}
