using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

/// <summary>GAManager's design, business, resource and error events reach the analytics stand-in with their names and values.</summary>
public class AnalyticsTests {
	[Fact]
	public void EachKindOfEventArrivesWithItsValues() {
		Harness.Start();
		// Experience is written straight into the save, so the level in the feedback event follows
		// from it.
		Core.Instance.SaveManager.Experience = 1200;	// level 2
		Harness.Click("AboutButton");
		Harness.Wait(1f);
		Harness.Click("FeedbackButton");
		Harness.Click("AboutBackButton");
		Harness.Wait(1f);
		AndroidInAppPurchaseManager.SetTestPurchasesPay(true);
		Harness.Click("StoreButton");
		Harness.Wait(1f);
		// The store button's name is the product id, and it reappears in the attempted, business
		// and resource events below.
		Harness.Click("lives.pack.64");
		Harness.Wait(1f);
		GAManager.NewErrorEvent(GA_Error.GAErrorSeverity.GAErrorSeverityError, "broken");
		string[] events = GameAnalytics.Events.Select(e => e.ToString()).ToArray();
		Assert.Contains("design: ui:button:negative-feedback:level, 2", events);
		Assert.Contains("design: iap:attempted:lives:lives.pack.64", events);
		Assert.Contains("business-googleplay: USD, 99, lives, lives.pack.64, main, GPA.test-1, ", events);
		Assert.Contains("resource: GAResourceFlowTypeSource, Lives, 64, iap, lives.pack.64", events);
		Assert.Equal("error: GAErrorSeverityError, broken", events[^1]);
		Assert.Empty(Engine.Exceptions);
	}
}
