// Stand-in for the Google Play billing plugin (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo).
// It answers as a store would to a user who never paid: the "premium" product is for sale, nothing is owned, buying fails.
// Only a test's own call to GoogleIABManager.ReportPurchase reports a purchase. Every event is raised at once, inside the call.
using System;
using System.Collections.Generic;

/// <summary>
/// The calls to the store.
/// </summary>
public static class GoogleIAB {
	/// <summary>
	/// Starts the service afresh: the handlers of an earlier start are dropped (tests run several games in one process,
	/// and ShopManager.Init subscribes each time, just after this call).
	/// </summary>
	public static void init(string publicKey) {
		GoogleIABManager.ClearHandlers();
	}

	/// <summary>
	/// Succeeds with the asked skus that the store sells (only "premium", at "1,99 €") and no purchase.
	/// </summary>
	public static void queryInventory(string[] skus) {
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
			if (sku == "premium")
				infos.Add(new GoogleSkuInfo { productId = sku, price = "1,99 €" });
		GoogleIABManager.QueryAnswered(new List<GooglePurchase>(), infos);
	}

	/// <summary>
	/// Fails with response 3 (billing unavailable): nothing can be paid here. 7 (already owned) is never given.
	/// </summary>
	public static void purchaseProduct(string sku) {
		GoogleIABManager.PurchaseFailed("Billing unavailable: nothing can be paid here (" + sku + ")", 3);
	}

	/// <summary>
	/// Fails: nothing is owned, so there is nothing to consume.
	/// </summary>
	public static void consumeProduct(string sku) {
		GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
	}
}

/// <summary>
/// The store's answers, as events.
/// </summary>
public static class GoogleIABManager {
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	// Never raised: the query always succeeds and nothing owned can be consumed.
#pragma warning disable 0414
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
#pragma warning restore 0414
	public static event Action<string> consumePurchaseFailedEvent;

	/// <summary>
	/// The test's hook: reports that productId was bought (raises purchaseSucceededEvent). Nothing in the game calls it.
	/// </summary>
	public static void ReportPurchase(string productId) {
		if (purchaseSucceededEvent != null)
			purchaseSucceededEvent(new GooglePurchase { productId = productId });
	}

	internal static void ClearHandlers() {
		purchaseSucceededEvent = null;
		purchaseFailedEvent = null;
		queryInventorySucceededEvent = null;
		queryInventoryFailedEvent = null;
		consumePurchaseSucceededEvent = null;
		consumePurchaseFailedEvent = null;
	}

	internal static void QueryAnswered(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		if (queryInventorySucceededEvent != null)
			queryInventorySucceededEvent(purchases, skus);
	}

	internal static void PurchaseFailed(string error, int response) {
		if (purchaseFailedEvent != null)
			purchaseFailedEvent(error, response);
	}

	internal static void ConsumeFailed(string error) {
		if (consumePurchaseFailedEvent != null)
			consumePurchaseFailedEvent(error);
	}
}

public class GooglePurchase {
	public string productId;
}

public class GoogleSkuInfo {
	public string productId;
	/// <summary>
	/// As the store writes it, with its currency.
	/// </summary>
	public string price;
}
