using UnityEngine;
using Xunit;

/// <summary>The tutorial overlay's panels show one after another, and a tap hides the overlay once it has faded in.</summary>
public class TutorialTests {
	[Fact]
	public void PanelsShowInTurnAndATapHidesThem() {
		Harness.Start();
		Harness.Click("GameModesButton");
		Harness.Wait(1f);
		Harness.Click("RecursionNode");	// the tutorial panel sits in Recursion's place
		Harness.Wait(1f);
		GameObject overlay = Engine.Find("Tutorial");
		for (int i = 0; i < 3; i++) {
			Harness.Click("TutorialButton");
			Assert.True(Engine.Find("TutorialInfo" + i).activeInHierarchy);
			Harness.Click("TutorialTapToDismiss");	// still fading in: ignored
			Assert.True(overlay.activeSelf);
			Harness.Wait(2f);
			Harness.Click("TutorialTapToDismiss");
			Assert.False(overlay.activeSelf);
			Assert.False(Engine.Find("TutorialInfo" + i).activeSelf);
		}
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>Skip passes over a panel; once every panel has been shown the button shows nothing more.</summary>
	[Fact]
	public void SkipPassesAPanelAndThePanelsRunOut() {
		Harness.Start();
		Harness.Click("GameModesButton");
		Harness.Wait(1f);
		Harness.Click("RecursionNode");	// the tutorial panel sits in Recursion's place
		Harness.Wait(1f);
		Harness.Click("SkipTutorialButton");
		Harness.Click("TutorialButton");
		Assert.False(Engine.Find("TutorialInfo0").activeSelf);
		Assert.True(Engine.Find("TutorialInfo1").activeInHierarchy);
		// A tap on the button while a panel is up hides that panel, then the button shows the next.
		Harness.Wait(2f);
		Harness.Click("TutorialButton");
		Assert.False(Engine.Find("TutorialInfo1").activeSelf);
		Assert.True(Engine.Find("TutorialInfo2").activeInHierarchy);
		Harness.Wait(2f);
		Harness.Click("TutorialTapToDismiss");
		Harness.Click("TutorialButton");
		Assert.False(Engine.Find("Tutorial").activeSelf);
		Assert.Empty(Engine.Exceptions);
	}
}
