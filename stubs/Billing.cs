// Stand-in for the in-app billing plug-ins: the Android billing manager (AndroidInAppPurchaseManager
// with its results and inventory), the iOS store manager (IOSInAppPurchaseManager and its results)
// and their singleton base, SA_Singleton. Nothing is sold: the store lists the game's products and
// answers every purchase unpaid; only a test's own call makes it answer paid, or unavailable.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> where T : new()
{
    static T single;
    public static T instance { get { if (single == null) single = new T(); return single; } }
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string originalJson;
}

public class GoogleProductTemplate
{
    public string title;
    public string price;
}

public class BillingResult
{
    public bool isSuccess;
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;
}

public class AndroidInventory
{
    internal readonly Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();

    public GoogleProductTemplate GetProductDetails(string SKU)
    {
        return products.TryGetValue(SKU, out var product) ? product : null;
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    /// <summary>The store's listing: product id, title in the store's form, price.</summary>
    internal static readonly string[,] listing =
    {
        { "bomb_1", "1 Bomb (Merge Tiles)", "$0.99" }, { "bomb_5", "5 Bombs (Merge Tiles)", "$2.99" },
        { "bomb_10", "10 Bombs (Merge Tiles)", "$4.99" }, { "bomb_50", "50 Bombs (Merge Tiles)", "$19.99" },
        { "bomb_250", "250 Bombs (Merge Tiles)", "$79.99" }, { "undo_1", "1 Undo (Merge Tiles)", "$0.99" },
        { "undo_5", "5 Undos (Merge Tiles)", "$2.99" }, { "undo_10", "10 Undos (Merge Tiles)", "$4.99" },
        { "undo_50", "50 Undos (Merge Tiles)", "$19.99" }, { "undo_250", "250 Undos (Merge Tiles)", "$79.99" },
        { "no_ad", "No Ads (Merge Tiles)", "$1.99" },
    };
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;

    bool paid;
    bool unavailable;
    public AndroidInventory inventory = new AndroidInventory();
    public bool IsConnectd { get; private set; }
    public bool IsInventoryLoaded { get; private set; }

    /// <summary>For tests only: the store answers purchases paid.</summary>
    public void TestAnswerPaid(bool value) { paid = value; }

    /// <summary>For tests only: there is no connection to the store.</summary>
    public void TestAnswerUnavailable(bool value)
    {
        unavailable = value;
        IsConnectd = IsInventoryLoaded = false;
        inventory.products.Clear();
    }

    static BillingResult Result(bool success, GooglePurchaseTemplate purchase)
    {
        return new BillingResult { isSuccess = success, response = success ? 0 : 1, message = success ? "OK" : "not paid", purchase = purchase };
    }

    public void loadStore()
    {
        IsConnectd = !unavailable;
        if (ActionBillingSetupFinished != null) ActionBillingSetupFinished(Result(IsConnectd, null));
    }

    public void retrieveProducDetails()
    {
        if (!IsConnectd) return;
        for (int i = 0; i < listing.GetLength(0); i++)
        {
            inventory.products[listing[i, 0]] = new GoogleProductTemplate { title = listing[i, 1], price = listing[i, 2] };
        }
        IsInventoryLoaded = true;
        if (ActionRetrieveProducsFinished != null) ActionRetrieveProducsFinished(Result(true, null));
    }

    /// <summary>
    /// Answers at once and without payment, where the real billing manager goes through Google
    /// Play. Success needs TestAnswerPaid(true), a connected store with loaded products and a
    /// listed SKU; any other call reports failure.
    /// </summary>
    public void purchase(string SKU)
    {
        var bought = new GooglePurchaseTemplate { SKU = SKU, originalJson = "{\"productId\":\"" + SKU + "\"}" };
        bool success = paid && IsConnectd && inventory.GetProductDetails(SKU) != null;
        if (success) inventory.purchases.Add(bought);
        if (ActionProductPurchased != null) ActionProductPurchased(Result(success, bought));
    }

    public void consume(string SKU)
    {
        var owned = inventory.purchases.Find(p => p.SKU == SKU);
        inventory.purchases.Remove(owned);
        if (ActionProductConsumed != null) ActionProductConsumed(Result(owned != null, owned ?? new GooglePurchaseTemplate { SKU = SKU }));
    }
}

public enum InAppPurchaseState { Purchased, Restored, Failed }

public class IOSStoreKitResponse
{
    public string productIdentifier;
    public InAppPurchaseState state;
}

public class ISN_Result
{
    public bool IsSucceeded;
}

public class IOSProductTemplate
{
    public string title;
}

public class IOSInAppPurchaseManager : SA_Singleton<IOSInAppPurchaseManager>
{
    public static event Action<IOSStoreKitResponse> OnTransactionComplete;
    public static event Action<ISN_Result> OnRestoreComplete;

    /// <summary>One Restored transaction for each product the player owns, then the completed result.</summary>
    public void restorePurchases()
    {
        foreach (var owned in AndroidInAppPurchaseManager.instance.inventory.purchases.ToArray())
        {
            if (OnTransactionComplete != null) OnTransactionComplete(new IOSStoreKitResponse { productIdentifier = owned.SKU, state = InAppPurchaseState.Restored });
        }
        if (OnRestoreComplete != null) OnRestoreComplete(new ISN_Result { IsSucceeded = true });
    }

    public IOSProductTemplate GetProductById(string id)
    {
        var listing = AndroidInAppPurchaseManager.listing;
        for (int i = 0; i < listing.GetLength(0); i++)
        {
            if (listing[i, 0] == id) return new IOSProductTemplate { title = listing[i, 1] };
        }
        return null;
    }
}
