/*
 * Opens the store modal from the home screen and clicks item buttons by their SKU. Billing is the
 * in-app purchase singleton: purchases fail until SetTestPurchasesPay(true) is called. A failed
 * purchase keeps the modal open, shows StoreError and logs an analytics event. A paid one grants,
 * closes the modal and leaves no purchase in the inventory.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The store lists its items; an unpaid purchase fails in the dialog and grants nothing; a paid one grants and is consumed.</summary>
public class StoreTests {
	static AndroidInAppPurchaseManager Billing { get { return SA_Singleton<AndroidInAppPurchaseManager>.instance; } }

	static void OpenStore() {
		Harness.Click("StoreButton");
		Harness.Wait(1.5f);
	}

	[Fact]
	public void StoreListsItemsAndUnpaidPurchaseFailsInTheDialogGrantingNothing() {
		Harness.Start();
		Harness.Wait(1f);
		OpenStore();
		Assert.True(UIManager.Instance.StoreModal.IsActive);
		Assert.Equal(14, StoreManager.Items.Count(i => Engine.Find(i.ID).activeInHierarchy));
		Assert.Equal("1024 LIVES", Engine.Find("lives.pack.1024").GetComponentsInChildren<UILabel>()[0].text);
		// Harness.Get returns the first ItemPrice label it finds.
		Assert.Equal("$0.99", Harness.Get<UILabel>("ItemPrice").text);

		foreach (string sku in new[] { "lives.pack.64", "exp.boost.4x7d" }) {
			Harness.Click(sku);
			Assert.True(Engine.Find("StoreError").activeInHierarchy);
			// The event id is chosen by the SKU's first letter, for example
			// iap:failed:lives:lives.pack.64 or iap:failed:experience:exp.boost.4x7d.
			Assert.Contains(GameAnalyticsSDK.GameAnalytics.Events, e => (string)e.Values[0] == "iap:failed:" + (sku[0] == 'l' ? "lives:" : "experience:") + sku);
		}
		Assert.True(UIManager.Instance.StoreModal.IsActive);
		// Nothing was granted: lives stay at the default 24 and the XP multiplier at 1.
		Assert.Equal(24, LifeManager.Instance.Lives);
		Assert.Equal(1f, ExpManager.Instance.ExpMultiplier);
		Assert.Empty(Billing.inventory.purchases);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PaidPurchasesGrantLivesAndBoostAreConsumedAndLockWeakerBoosts() {
		Harness.Start();
		Harness.Wait(1f);
		AndroidInAppPurchaseManager.SetTestPurchasesPay(true);
		OpenStore();
		Harness.Click("lives.pack.128");
		Harness.Wait(1f);
		Assert.Equal(24 + 128, LifeManager.Instance.Lives);
		Assert.False(UIManager.Instance.StoreModal.IsActive);

		OpenStore();
		Harness.Click("exp.boost.3x3d");
		Harness.Wait(1f);
		Assert.Equal(3f, ExpManager.Instance.ExpMultiplier);
		// Expiry about 72 hours ahead; the 0.1-hour window leaves room for time spent since the
		// purchase.
		Assert.InRange((ExpManager.Instance.TimeOfExpBoostExpiry - DateTime.Now).TotalHours, 71.9, 72);
		Assert.Empty(Billing.inventory.purchases);

		// A stronger boost running locks the weaker items; an equal one stays on sale.
		OpenStore();
		// With a 3x boost running, the 2x item's collider is disabled while the 3x item stays
		// clickable.
		Assert.False(Harness.Get<BoxCollider>("exp.boost.2x7d").enabled);
		Assert.Equal("ITEM LOCKED", Engine.Find("exp.boost.2x7d").GetComponentsInChildren<UILabel>()[1].text);
		Assert.True(Harness.Get<BoxCollider>("exp.boost.3x7d").enabled);
		Assert.Empty(Engine.Exceptions);
	}
}
