// Stand-in for the Android Native plugin's Google Play billing (AndroidInAppPurchaseManager, BillingResult, inventory, products, purchases): the store answers at once; purchases are unpaid unless a test switches paying on.
using System;
using System.Collections.Generic;

public class GoogleProductTemplate
{
	public string SKU, price, priceCurrencyCode;
}

public class GooglePurchaseTemplate
{
	public string SKU, orderId, signature = "";
}

public class AndroidInventory
{
	public readonly List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	public readonly List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
}

/// <summary>Google's billing response codes: 0 OK, 1 user cancelled (not paid), 3 billing unavailable, 4 item unavailable, 7 item already owned, 8 item not owned.</summary>
public class BillingResult
{
	public int response;
	public string message;
	public GooglePurchaseTemplate purchase;
	public bool isSuccess { get { return response == 0; } }

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public static Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
	public static Action<BillingResult> ActionProductPurchased = delegate { };
	public static Action<BillingResult> ActionProductConsumed = delegate { };

	static bool purchasesPay;

	/// <summary>Test switch (nothing in the game calls it): with true, purchases are paid.</summary>
	public static void SetTestPurchasesPay(bool pay) { purchasesPay = pay; }

	/// <summary>The SKUs added, in order.</summary>
	public readonly List<string> SKUs = new List<string>();
	public readonly AndroidInventory inventory = new AndroidInventory();
	public bool IsConnected { get; private set; }
	int orders;

	/// <summary>Requests are answered before they return, so none is ever in process.</summary>
	public bool IsConnectingToServiceInProcess { get { return false; } }
	public bool IsProductRetrievingInProcess { get { return false; } }

	public void addProduct(string sku) { if (!SKUs.Contains(sku)) SKUs.Add(sku); }

	public void loadStore(string base64Key)
	{
		IsConnected = true;
		ActionBillingSetupFinished(new BillingResult(0, "Setup successful."));
	}

	/// <summary>Lists every added SKU, each at the placeholder price "$0.99" in USD.</summary>
	public void retrieveProducDetails()
	{
		if (!IsConnected) { ActionRetrieveProducsFinished(new BillingResult(3, "Billing is not set up.")); return; }
		inventory.products.Clear();
		foreach (var sku in SKUs)
			inventory.products.Add(new GoogleProductTemplate { SKU = sku, price = "$0.99", priceCurrencyCode = "USD" });
		ActionRetrieveProducsFinished(new BillingResult(0, "Products retrieved."));
	}

	public void purchase(string sku)
	{
		BillingResult result;
		if (!IsConnected) result = new BillingResult(3, "Billing is not set up.");
		else if (!SKUs.Contains(sku)) result = new BillingResult(4, "Item unavailable: " + sku);
		else if (inventory.purchases.Exists(p => p.SKU == sku)) result = new BillingResult(7, "Item already owned: " + sku);
		else if (!purchasesPay) result = new BillingResult(1, "Purchase not paid: " + sku);
		else
		{
			var bought = new GooglePurchaseTemplate { SKU = sku, orderId = "GPA.test-" + (++orders) };
			inventory.purchases.Add(bought);
			result = new BillingResult(0, "Purchase successful.", bought);
		}
		ActionProductPurchased(result);
	}

	/// <summary>A subscription is bought like any other item.</summary>
	public void subscribe(string sku) { purchase(sku); }

	public void consume(string sku)
	{
		var owned = inventory.purchases.Find(p => p.SKU == sku);
		if (owned == null) { ActionProductConsumed(new BillingResult(8, "Item not owned: " + sku)); return; }
		inventory.purchases.Remove(owned);
		ActionProductConsumed(new BillingResult(0, "Consumed.", owned));
	}
}
