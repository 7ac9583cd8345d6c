/*
 * Runs Play Store purchases. Start hooks the store events and loads the store. A successful setup
 * requests product details, and each purchase found then or reported later is sent to the game
 * server for checking before it is consumed. A successful consume raises onPurchased with the SKU.
 * Price prefers the store's listed price and falls back to Gems prices read from DataManager.Shop.
 */
using UnityEngine;
using System.Collections.Generic;

public class BillingManager : MonoBehaviour
{
    
    const bool DEBUG = false;
    /// <summary>
    /// Set in Awake; if several instances wake, the last one to run Awake is kept.
    /// </summary>
    public static BillingManager Instance { get; private set; }
    
    public delegate void OnPurchased(string item);
    public event OnPurchased onPurchased;
    public bool Purchasing { get; private set; }


    /// <summary>
    /// Cache of Gems item prices keyed by item id, filled by Price the first time it is needed
    /// while empty.
    /// </summary>
    Dictionary<string, int> price = new Dictionary<string, int>();
    Dictionary<string, string> items = new Dictionary<string, string>();
    bool init;

    UnityEngine.AndroidJavaObject AndroidPlugin;

    void Awake() {
        Instance = this;
    }

    public void ResetCallback() {
        onPurchased = null;
    }

    void Start() {
        
        if (AppData.Platform == AppData.ePlatform.Play_Store) {
            //listening for purchase and consume events
            AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

            // The subscriptions come before LoadStore so that purchase, consume and setup events
            // raised by loading are not missed.
            AndroidInAppPurchaseManager.Instance.LoadStore();
        }
        else if (AppData.Platform == AppData.ePlatform.AppStore) {
        }
    }
    
    void OnBillingConnected(BillingResult result) {
        // The handler detaches itself so setup completion is handled once; on failure nothing
        // further is requested.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess) {
            AndroidInAppPurchaseManager.Instance.RetrieveProducDetails();

            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished +=OnRetrieveProductsFinished;
        }
    }

    void OnRetrieveProductsFinished (BillingResult result) {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;

        if(result.isSuccess) {
            init = true;

            // Purchases already owned at startup go through the same server check, so any left
            // unconsumed are completed here.
            foreach (GooglePurchaseTemplate p in AndroidInAppPurchaseManager.Instance.inventory.purchases) {
                Verification(p);
            }
        }
        else  {
        }
        
        UnityEngine.Debug.Log("Connection Responce: " + result.response.ToString() + " " + result.message);
    }

    void OnProductPurchased(BillingResult result) {
        
        if(result.isSuccess) {
            Verification(result.purchase);
        }
        else  {
        }

        // Cleared on failure as well as success, so the flag only tracks an outstanding store
        // request.
        Purchasing = false;
    }

    void Verification(GooglePurchaseTemplate purchase) {
        UserController.IAP(new pIAP() { Package=purchase.packageName, SubscriptionID= purchase.SKU, PurchaseToken = purchase.token }, response => {
            pIAP responseProtocol = response as pIAP;
            // Consumes only when the server reports Result 1, ConsumptionState 0 and the same
            // purchase time in milliseconds as the store's record; any mismatch shows the
            // network-unreachable message and leaves the purchase unconsumed.
            if(responseProtocol.Result == 1 && responseProtocol.ConsumptionState == 0 && purchase.time == responseProtocol.PurchaseTimeMillis) {
                AndroidInAppPurchaseManager.Instance.consume(purchase.SKU);
            }
            else {
                MessagePopup.Show(GoogleDocsLocalization.Instance.Get("message_network_unreachable"));
            }
        });
    }

    void OnProductConsumed(BillingResult result) {
        
        if(result.isSuccess) {
            GoogleProductTemplate p = AndroidInAppPurchaseManager.Instance.inventory.GetProductDetails(result.purchase.SKU);
            if(p != null) {
            }
            
            if(onPurchased != null)
                onPurchased(result.purchase.SKU);
        }
        else  {
        }
    }

    public void Purchase(string item) {
        Purchasing = true;

        if(AppData.Platform == AppData.ePlatform.Play_Store) {
            AndroidInAppPurchaseManager.Instance.Purchase(item);
        }
    }

    public string Price(string item) {
        string price = string.Empty;

        if(AppData.Platform == AppData.ePlatform.Play_Store) {
            GoogleProductTemplate product = AndroidInAppPurchaseManager.Instance.Inventory.GetProductDetails(item);
            price = product == null ? string.Empty : product.Price.ToString();
        }
        // The price is still empty when not on the Play Store or when the product is unknown,
        // which switches to the local table.
        if(price.Length == 0) {
            // Filled once; rows of other types are skipped, so non-Gems items end with an empty
            // string.
            if(this.price.Count == 0) {
                for(int i = 0; i < DataManager.Shop.GetCount(); i++) {
                    if(DataManager.Shop[i].type == ShopData.eType.Gems) {
                        this.price[DataManager.Shop[i].id] = DataManager.Shop[i].price;
                    }
                }
            }
            if(this.price.ContainsKey(item)) {
                // Example: a cached price of 1200 becomes a backslash followed by 1,200, with
                // separators from the current culture.
                price = string.Format("\\{0:N0}", this.price[item]);
            }
            else  {
                price = string.Empty;
            }
        }

        return price;
    }
}
