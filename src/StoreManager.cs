/*
 * Handles in-app purchases through the Android billing plugin. Awake keeps a single instance,
 * builds a fixed catalog of life packs and experience boosts, registers each SKU with the plugin
 * and starts the billing connection. OnBillingConnected then requests product details, and
 * OnQueryInventory fills in prices, currency and the purchases the inventory still holds.
 * PurchaseItem records lastSelectedItem and asks the plugin to buy, OnProductPurchased handles the
 * result, and consumables are granted only in OnProductConsumed. Results reach the game through
 * the static actions and reach analytics through GAManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StoreManager : MonoBehaviour 
{
    private const string base64Key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    private static StoreManager instance = null;

    /// <summary>
    /// Default no-op handlers let these be invoked with no subscribers.
    /// </summary>
    public static System.Action<StoreItem> OnPurchaseSucceeded = (boughtItem) => { };
    public static System.Action OnPurchaseFailed = () => { };

    public static System.Action<StoreItem> OnConsumptionSucceeded = (consumedItem) => { };
    public static System.Action OnConsumptionFailed = () => { };

    /// <summary>
    /// Set by PurchaseItem before the plugin call, so a failed purchase can still be reported by
    /// item in OnProductPurchased.
    /// </summary>
    private static StoreItem lastSelectedItem;

    /// <summary>
    /// Static, so the catalog outlives scene loads and is shared by every caller; duplicate
    /// instances return from Awake before adding to it.
    /// </summary>
    private static List<StoreItem> items = new List<StoreItem>();
    public static string CurrencySymbol { get; private set; }
    public static string CurrencyCode { get; private set; }
    public static List<StoreItem> Items { get { return items; } }
    public static bool IsIAPSupported { get; private set; }
    /// <summary>
    /// True only while the plugin is neither connecting nor retrieving products.
    /// </summary>
    public static bool IsReady
    {
        get { return !SA_Singleton<AndroidInAppPurchaseManager>.instance.IsProductRetrievingInProcess && !SA_Singleton<AndroidInAppPurchaseManager>.instance.IsConnectingToServiceInProcess; }
    }

    void Awake()
    {
        // A second StoreManager destroys its own GameObject and leaves the first in place.
        if ((instance != null) && (instance != this))
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // Lives
        items.Add(new LifeItem("lives.pack.64", "store_lives_64", "icon_store_lives-64", 64));
        items.Add(new LifeItem("lives.pack.128", "store_lives_128", "icon_store_lives-128", 128));
        items.Add(new LifeItem("lives.pack.256", "store_lives_256", "icon_store_lives-256", 256));
        items.Add(new LifeItem("lives.pack.512", "store_lives_512", "icon_store_lives-512", 512));
        items.Add(new LifeItem("lives.pack.1024", "store_lives_1024", "icon_store_lives-1024", "BEST VALUE", 1024));

        // Experience
        items.Add(new ExpItem("exp.boost.2x1d", "store_exp_2x1d", "icon_store_exp-2x1d", 2f, System.TimeSpan.FromDays(1)));
        // Boosts pair a multiplier with a duration, nine combinations of 2x, 3x or 4x for 1, 3 or
        // 7 days; the 4x seven-day boost carries the BEST VALUE label.
        items.Add(new ExpItem("exp.boost.3x1d", "store_exp_3x1d", "icon_store_exp-3x1d", 3f, System.TimeSpan.FromDays(1)));
        items.Add(new ExpItem("exp.boost.4x1d", "store_exp_4x1d", "icon_store_exp-4x1d", 4f, System.TimeSpan.FromDays(1)));
        items.Add(new ExpItem("exp.boost.2x3d", "store_exp_2x3d", "icon_store_exp-2x3d", 2f, System.TimeSpan.FromDays(3)));
        items.Add(new ExpItem("exp.boost.3x3d", "store_exp_3x3d", "icon_store_exp-3x3d", 3f, System.TimeSpan.FromDays(3)));
        items.Add(new ExpItem("exp.boost.4x3d", "store_exp_4x3d", "icon_store_exp-4x3d", 4f, System.TimeSpan.FromDays(3)));
        items.Add(new ExpItem("exp.boost.2x7d", "store_exp_2x7d", "icon_store_exp-2x7d", 2f, System.TimeSpan.FromDays(7)));
        items.Add(new ExpItem("exp.boost.3x7d", "store_exp_3x7d", "icon_store_exp-3x7d", 3f, System.TimeSpan.FromDays(7)));
        items.Add(new ExpItem("exp.boost.4x7d", "store_exp_4x7d", "icon_store_exp-4x7d", "BEST VALUE", 4f, System.TimeSpan.FromDays(7)));

        // Every catalog ID is registered with the plugin before the store connection is started.
        foreach (var item in items)
            SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(item.ID);

        // Handlers are attached before loadStore, so the setup result is caught.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;

        SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore(base64Key);

        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// On success the setup handler detaches, the inventory handler attaches and then product
    /// details are requested, an order that keeps the answer from being missed; on failure the
    /// handler stays attached and IsIAPSupported is false.
    /// </summary>
    void OnBillingConnected(BillingResult result)
    {
        if (result.isSuccess)
        {
            Debug.Log("[StoreManager]::IAP Billing is supported");
            IsIAPSupported = true;
            AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnQueryInventory;

            SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
        }
        else
        {
            Debug.LogWarning("[StoreManager]::IAP Billing is NOT supported: " + result.message);
            IsIAPSupported = false;

            GAManager.NewEvent("iap:not-supported");
        }
    }

    void OnQueryInventory(BillingResult result)
    {
        if (result.isSuccess)
        {
            Debug.Log("[StoreManager]::Query Inventory Success. Total purchases: " +
                SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases.Count + ", total SKUs: " + SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products.Count);

            // Each SKU returned must match a catalog ID, because First needs a match.
            foreach (var product in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products)
                items.Where(x => x.ID == product.SKU).First().SetPrice(product.price);
            
            // Consumable purchases still listed in the inventory are granted through Purchase;
            // other types are only marked as owned.
            foreach (var purchase in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases)
            {
                var item = items.Where(x => x.ID == purchase.SKU).First();
                if (item.Type == StoreItem.ItemType.Consumable)
                    item.Purchase();
                else
                    item.IsPurchased = true;
            }

            if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products.Count > 0)
            {
                // The symbol is the first character of the first product's price string, so
                // "$0.99" gives "$".
                CurrencySymbol = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products[0].price[0].ToString();
                CurrencyCode = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products[0].priceCurrencyCode;
            }

            // Detaches only on success, so a failed query leaves the handler in place for a later
            // retrieval.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnQueryInventory;
        }
        else
            Debug.LogWarning("[StoreManager]::Query inventory failed: " + result.message);
    }

    void OnProductPurchased(BillingResult result)
    {
        if (result.isSuccess)
        {
            Debug.Log("[StoreManager]::Purchase success! " + result.purchase.SKU);

            var item = items.Where(x => x.ID == result.purchase.SKU).First();

            // Consumables are consumed and granted later in OnProductConsumed, subscriptions go to
            // subscribe, and any other type is granted at once; OnPurchaseSucceeded fires right
            // after for every type.
            switch (item.Type)
            {
                case StoreItem.ItemType.Consumable:
                    SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(item.ID);
                    break;
                case StoreItem.ItemType.Subscription:
                    SA_Singleton<AndroidInAppPurchaseManager>.instance.subscribe(item.ID);
                    break;
                default:
                    item.Purchase();
                    break;
            }
            OnPurchaseSucceeded(item);
            // Sends the price to analytics in hundredths, so 1.5 becomes 150.
            GAManager.NewAndroidBusinessEvent(CurrencyCode, (int)(item.Price * 100), item.Category.ToString().ToLower(), item.ID, "main", (result.purchase.orderId), result.purchase.signature);
        }
        else
        {
            Debug.LogWarning("[StoreManager]::Purchase failed: " + result.response + ", response: " + result.message);
            OnPurchaseFailed();
            // Uses lastSelectedItem from the latest PurchaseItem call, since the failed result's
            // item is not looked up.
            GAManager.NewEvent("iap:failed:" + lastSelectedItem.Category.ToString().ToLower() + ":" + lastSelectedItem.ID);
        }
    }

    void OnProductConsumed(BillingResult result)
    {
        if (result.isSuccess)
        {
            var item = items.Where(x => x.ID == result.purchase.SKU).First();
            // The consumed item is granted here, then OnConsumptionSucceeded is raised and a
            // business event is sent.
            item.Purchase();
            OnConsumptionSucceeded(item);
            GAManager.NewAndroidBusinessEvent(CurrencyCode, (int)(item.Price * 100), item.Category.ToString().ToLower(), item.ID, "main", (result.purchase.orderId), result.purchase.signature);
        }
        else
        {
            OnConsumptionFailed();
            Debug.LogWarning("[StoreManager]::Consume purchase failed: " + result.response + ", response: " + result.message);
        }
    }

    public static void PurchaseItem(string skuId)
    {
        // An unknown ID yields the default value, which is logged and ignored.
        var item = items.Where(x => x.ID == skuId).FirstOrDefault();

        if (item == default(StoreItem))
        {
            Debug.LogWarning("[StoreManager]::Tried to purchase item with incorrect ID: " + skuId);
            return;
        }
        lastSelectedItem = item;

        SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(lastSelectedItem.ID);
        GAManager.NewEvent("iap:attempted:" + lastSelectedItem.Category.ToString().ToLower() + ":" + lastSelectedItem.ID);
    }

    public static void PurchaseItem(StoreItem item)
    {
        // Only items held in the catalog list are accepted; consumables are sent to consume and
        // other types to purchase, and this overload logs no attempt event.
        if (!items.Contains(item))
        {
            Debug.LogWarning("[StoreManager]::Tried to purchase item that doesn't exist: " + item.ID);
            return;
        }
        lastSelectedItem = item;

        switch (lastSelectedItem.Type)
        {
            case StoreItem.ItemType.Consumable:
                SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(lastSelectedItem.ID);
                break;
            default:
                SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(lastSelectedItem.ID);
                break;
        }
    }
}
