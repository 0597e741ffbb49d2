using UnityEngine;
using Xunit;

/// <summary>J23: dragging the menu moves between its screens, centres on one and reveals its buttons; the back key recentres.</summary>
public class MenuTests {
	[Fact]
	public void DragCentresAScreenRevealsItsButtonsAndBackKeyRecentres() {
		Harness.Start();
		GameObject dragger = Engine.Find("ScrollManager");
		UICenterOnChild menu = Harness.Get<UICenterOnChild>("Menu");
		Assert.Equal(0f, Harness.Get<UIWidget>("SettingsBackButton").alpha);

		UICamera.Notify(dragger, "OnPress", true);
		for (int i = 0; i < 12; i++) {
			UICamera.Notify(dragger, "OnDrag", new Vector2(60f, 0f));
			Engine.Step();
		}
		UICamera.Notify(dragger, "OnPress", false);
		Harness.Wait(2f);
		Assert.Equal("SettingsScreen", menu.centeredObject.name);
		Assert.True(Harness.Get<UIWidget>("SettingsBackButton").alpha > 0.9f);

		Harness.Key(KeyCode.Escape);
		Harness.Wait(2f);
		Assert.Equal("HomeScreen", menu.centeredObject.name);
		Assert.True(Harness.Get<ScrollManager>("ScrollManager").IsMenuCentered);
		Assert.Empty(Engine.Exceptions);
	}
}
