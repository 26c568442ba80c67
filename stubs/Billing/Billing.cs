// Stand-in for the in-app billing plugin (global IAP, IAPProduct, GooglePurchase, GoogleIABManager): billing is supported, but nothing is ever paid, owned or restored.
using System;
using System.Collections.Generic;

/// <summary>Billing events.</summary>
public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    /// <summary>
    /// Never raised in this stub, because init always reports billing as supported; the real plugin
    /// raises it when the device's billing service cannot be used.
    /// </summary>
    public static event Action<string> billingNotSupportedEvent;

    internal static void raiseBillingSupported()
    {
        if (billingSupportedEvent != null)
        {
            billingSupportedEvent();
        }
    }

    internal static void clearEvents()
    {
        billingSupportedEvent = null;
        billingNotSupportedEvent = null;
    }
}

/// <summary>A product's store details.</summary>
public class IAPProduct
{
    public string productId;
    public string title;
    public string price;
    public string description;
    public string currencyCode;

    public override string ToString()
    {
        return string.Format("IAPProduct {0}: \"{1}\" {2} {3} - {4}", productId, title, price, currencyCode, description);
    }
}

/// <summary>A Google Play purchase record, read from its dictionary.</summary>
public class GooglePurchase
{
    public string packageName;
    public string orderId;
    public string productId;
    public string developerPayload;
    public string type;
    public long purchaseTime;
    public int purchaseState;
    public string purchaseToken;
    public string signature;
    public string originalJson;

    public GooglePurchase(Dictionary<string, object> dict)
    {
        if (dict == null)
        {
            return;
        }
        packageName = getString(dict, "packageName");
        orderId = getString(dict, "orderId");
        productId = getString(dict, "productId");
        developerPayload = getString(dict, "developerPayload");
        type = getString(dict, "type");
        purchaseTime = getNumber(dict, "purchaseTime");
        purchaseState = (int)getNumber(dict, "purchaseState");
        purchaseToken = getString(dict, "purchaseToken");
        signature = getString(dict, "signature");
        originalJson = getString(dict, "originalJson");
    }

    private static string getString(Dictionary<string, object> dict, string key)
    {
        object value;
        return dict.TryGetValue(key, out value) && value != null ? value.ToString() : null;
    }

    private static long getNumber(Dictionary<string, object> dict, string key)
    {
        object value;
        if (!dict.TryGetValue(key, out value) || value == null)
        {
            return 0;
        }
        try
        {
            return Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return 0;
        }
    }

    public override string ToString()
    {
        return string.Format("GooglePurchase {0} (order {1}, package {2}, type {3}, state {4}, time {5})",
            productId, orderId, packageName, type, purchaseState, purchaseTime);
    }
}

/// <summary>
/// Billing: init reports billing as supported; product details exist only when a test adds
/// them with AddTestProduct; purchases always answer unpaid; nothing is owned or restored.
/// </summary>
public static class IAP
{
    private static readonly List<IAPProduct> s_products = new List<IAPProduct>();

    /// <summary>Test hook: makes a product's details known to requestProductData.</summary>
    public static IAPProduct AddTestProduct(string productId, string title, string price, string description, string currencyCode)
    {
        IAPProduct product = new IAPProduct();
        product.productId = productId;
        product.title = title;
        product.price = price;
        product.description = description;
        product.currencyCode = currencyCode;
        s_products.Add(product);
        return product;
    }

    /// <summary>Forgets the test products and clears the GoogleIABManager event subscribers.</summary>
    public static void Reset()
    {
        s_products.Clear();
        GoogleIABManager.clearEvents();
    }

    /// <summary>Always empty: nothing is owned.</summary>
    public static List<GooglePurchase> androidPurchasedItems
    {
        get { return new List<GooglePurchase>(); }
    }

    public static void init(string androidPublicKey)
    {
        UnityEngine.Debug.Log("IAP: billing started; billing supported");
        // The supported event fires synchronously inside init here, so a handler added after init
        // misses it; the real plugin reports support later, once it has connected to the store.
        GoogleIABManager.raiseBillingSupported();
    }

    public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
    {
        List<IAPProduct> found = new List<IAPProduct>();
        foreach (IAPProduct product in s_products)
        {
            if ((androidSkus != null && Array.IndexOf(androidSkus, product.productId) >= 0)
                || (iosProductIdentifiers != null && Array.IndexOf(iosProductIdentifiers, product.productId) >= 0))
            {
                found.Add(product);
            }
        }
        UnityEngine.Debug.Log(string.Format("IAP: product details requested; {0} found", found.Count));
        if (completionHandler != null)
        {
            // The handler runs before requestProductData returns and gets only test products whose
            // id is in either array; the real plugin answers after querying the store.
            completionHandler(found);
        }
    }

    public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
    {
        purchase("non-consumable", productId, completionHandler);
    }

    public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
    {
        purchase("consumable", productId, completionHandler);
    }

    private static void purchase(string kind, string productId, Action<bool, string> completionHandler)
    {
        string error = string.Format("Purchase of {0} was not completed: no payment is taken in this build.", productId);
        UnityEngine.Debug.Log(string.Format("IAP: {0} purchase of {1} answered unpaid", kind, productId));
        if (completionHandler != null)
        {
            completionHandler(false, error);
        }
    }

    public static void restoreCompletedTransactions(Action<string> completionHandler)
    {
        UnityEngine.Debug.Log("IAP: restore requested; nothing to restore");
        if (completionHandler != null)
        {
            completionHandler("No purchases to restore.");
        }
    }
}
