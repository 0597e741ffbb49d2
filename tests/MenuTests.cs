/*
 * Drives the menu through the harness: a horizontal drag centres the settings screen and fades in
 * its back button, and Escape recentres home. A back button destroyed before ever showing must
 * leave no handlers on the scroll manager's events.
 */
using UnityEngine;
using Xunit;

/// <summary>Dragging the menu moves between its screens, centres on one and reveals its buttons; the back key recentres.</summary>
public class MenuTests {
	[Fact]
	public void DragCentresAScreenRevealsItsButtonsAndBackKeyRecentres() {
		Harness.Start();
		UICenterOnChild menu = Harness.Get<UICenterOnChild>("Menu");
		Harness.Wait(1f);
		Assert.Equal(0f, Harness.Get<UIWidget>("SettingsBackButton").alpha);

		// The drag covers 720 units in 12 steps; the wait after it lets centring finish before the
		// centred object is read.
		Harness.Drag("ScrollManager", new Vector2(720f, 0f), 12);
		Harness.Wait(2f);
		Assert.Equal("SettingsScreen", menu.centeredObject.name);
		Assert.True(Harness.Get<UIWidget>("SettingsBackButton").alpha > 0.9f);

		Harness.Key(KeyCode.Escape);
		Harness.Wait(2f);
		Assert.Equal("HomeScreen", menu.centeredObject.name);
		Assert.True(Harness.Get<ScrollManager>("ScrollManager").IsMenuCentered);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ButtonDestroyedBeforeItShowedLetsGoOfTheScrollEvents() {
		Harness.Start();
		UIXButton back = Harness.Get<UIXButton>("SettingsBackButton");	// off screen: not yet shown
		Object.Destroy(back.gameObject);
		// Object.Destroy is deferred, so one step applies it before the subscriptions are checked.
		Engine.Step();
		Assert.False(Harness.Subscribed(typeof(ScrollManager), "OnCenter", back));
		Assert.False(Harness.Subscribed(typeof(ScrollManager), "OnScrollEnded", back));
	}
}
