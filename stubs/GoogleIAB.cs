// Stand-in for the prime31 GoogleIAB plugin, that is Google Play billing: only the members that
// GoogleCashFlow calls. It is not Google Play. The product list is filled by the caller, as a store
// listing would be; a purchase is refused as unpaid unless a test's own call sets PaidByTest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public class GooglePurchase
{
    public string productId { get; set; }
    public string originalJson { get; set; }
    public string signature { get; set; }

    public override string ToString() => Prime31.JsonExtensions.toJson(this);
}

public class GoogleSkuInfo
{
    public string productId { get; set; }
    public string price { get; set; }
}

public static class GoogleIABManager
{
    public static Action billingSupportedEvent;
    public static Action<string> billingNotSupportedEvent;
    public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static Action<string> queryInventoryFailedEvent;
    public static Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static Action<GooglePurchase> purchaseSucceededEvent;
    public static Action<string, int> purchaseFailedEvent;
    public static Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static Action<string> consumePurchaseFailedEvent;
}

public static class GoogleIAB
{
    /// <summary>The store listing: product id to price text.</summary>
    public static readonly Dictionary<string, string> Listing = new Dictionary<string, string>();

    /// <summary>Purchases made and not yet consumed.</summary>
    public static readonly List<GooglePurchase> Purchases = new List<GooglePurchase>();

    /// <summary>Only a test sets this; otherwise every purchase is refused as unpaid.</summary>
    public static bool PaidByTest;

    static bool billingSupported;

    public static void init(string publicKey)
    {
        // Billing counts as supported whenever the public key is non-empty in this stub, while
        // Google Play billing decides support from the device and its store service, not from the
        // key.
        billingSupported = !string.IsNullOrEmpty(publicKey);
        if (billingSupported)
        {
            GoogleIABManager.billingSupportedEvent?.Invoke();
        }
        else
        {
            GoogleIABManager.billingNotSupportedEvent?.Invoke("no public key");
        }
    }

    public static bool areSubscriptionsSupported()
    {
        return billingSupported;
    }

    public static void queryInventory(string[] skus)
    {
        if (!billingSupported)
        {
            GoogleIABManager.queryInventoryFailedEvent?.Invoke("billing is not set up");
            return;
        }
        List<GoogleSkuInfo> listed = skus.Where(Listing.ContainsKey)
            .Select(sku => new GoogleSkuInfo { productId = sku, price = Listing[sku] }).ToList();
        GoogleIABManager.queryInventorySucceededEvent?.Invoke(Purchases.ToList(), listed);
    }

    public static void purchaseProduct(string sku)
    {
        if (!PaidByTest)
        {
            GoogleIABManager.purchaseFailedEvent?.Invoke("unpaid", 1);
            return;
        }
        string json = Prime31.JsonExtensions.toJson(new { orderId = Guid.NewGuid().ToString(), productId = sku, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
        // The signature here is a Base64 SHA-256 hash of the json, not the RSA signature Google
        // Play makes, so it cannot be verified with the app's public key.
        GooglePurchase purchase = new GooglePurchase { productId = sku, originalJson = json, signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json))) };
        Purchases.Add(purchase);
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent?.Invoke(purchase.originalJson, purchase.signature);
        GoogleIABManager.purchaseSucceededEvent?.Invoke(purchase);
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = Purchases.FirstOrDefault(p => p.productId == sku);
        if (purchase == null)
        {
            GoogleIABManager.consumePurchaseFailedEvent?.Invoke("no purchase of " + sku + " to consume");
            return;
        }
        Purchases.Remove(purchase);
        GoogleIABManager.consumePurchaseSucceededEvent?.Invoke(purchase);
    }
}

namespace Prime31
{
    public static class JsonExtensions
    {
        public static string toJson(this object obj) => System.Text.Json.JsonSerializer.Serialize(obj);
    }
}
