// Stand-in for Google Play billing of the Android Native plugin: unpaid unless a test sets it to pay.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingResult
{
    public bool isSuccess;
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;
}

public class GooglePurchaseTemplate
{
    public string packageName;
    public string SKU;
    public string token;
    public long time;
}

public class GoogleProductTemplate
{
    public float Price;
}

public class AndroidInventory
{
    public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();

    public GoogleProductTemplate GetProductDetails(string sku)
    {
        return null;
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionProductPurchased, ActionProductConsumed, ActionBillingSetupFinished, ActionRetrieveProducsFinished;

    static bool paying;
    static readonly Dictionary<string, GooglePurchaseTemplate> records = new Dictionary<string, GooglePurchaseTemplate>();

    public AndroidInventory inventory = new AndroidInventory();
    public AndroidInventory Inventory { get { return inventory; } }

    public static void SetPaying(bool on)
    {
        paying = on;
    }

    public static GooglePurchaseTemplate FindPurchase(string token)
    {
        lock (records)
        {
            GooglePurchaseTemplate p;
            return token != null && records.TryGetValue(token, out p) ? p : null;
        }
    }

    public void LoadStore()
    {
        // Setup always reports success on the next frame; real Google Play billing setup can fail,
        // for example when the store is unavailable.
        Later(() => ActionBillingSetupFinished, true, null);
    }

    public void RetrieveProducDetails()
    {
        Later(() => ActionRetrieveProducsFinished, true, null);
    }

    public void Purchase(string sku)
    {
        GooglePurchaseTemplate p = null;
        // No store dialog is shown and nothing is charged; a purchase succeeds only after
        // SetPaying(true).
        if (paying)
        {
            p = new GooglePurchaseTemplate { packageName = "com.example.game", SKU = sku, token = Guid.NewGuid().ToString("N"), time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
            lock (records)
                records[p.token] = p;
            inventory.purchases.Add(p);
        }
        Console.WriteLine("[billing] purchase " + sku + (p != null ? " paid" : " refused: unpaid"));
        Later(() => ActionProductPurchased, p != null, p);
    }

    public void consume(string sku)
    {
        var p = inventory.purchases.Find(x => x.SKU == sku);
        if (p != null)
            inventory.purchases.Remove(p);
        Later(() => ActionProductConsumed, p != null, p);
    }

    static void Later(Func<Action<BillingResult>> action, bool ok, GooglePurchaseTemplate p)
    {
        var r = new BillingResult { isSuccess = ok, response = ok ? 0 : 6, message = ok ? "OK" : "Error", purchase = p };
        Host.NextFrame(() =>
        {
            var a = action();
            if (a != null)
                a(r);
        });
    }
}
