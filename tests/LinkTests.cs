/*
 * Clicks every link button on the about screen, goes back and clicks Rate, then compares the
 * addresses recorded by Application.OpenURL, in click order.
 */
using Xunit;
using UnityEngine;

/// <summary>Each about-screen and menu link button opens its address through Application.OpenURL.</summary>
public class LinkTests {
	[Fact]
	public void EachLinkButtonOpensItsAddress() {
		Harness.Start();
		Harness.Click("AboutButton");
		Harness.Wait(1f);
		// The expected list has seven addresses for eight clicks, because the back button only
		// returns to the menu that holds RateButton.
		foreach (string button in new[] { "FacebookButton", "TwitterButton", "GoogleButton", "WebsiteButton", "MusicButton", "FeedbackButton", "AboutBackButton" })
			Harness.Click(button);
		Harness.Wait(1f);
		Harness.Click("RateButton");
		Assert.Equal(new[] {
			"http://facebook.com/examplestudio", "http://twitter.com/examplestudio", "https://plus.google.com/PROFILE_ID/about",
			"http://examplestudio.example", "http://", "https://examplestudio.typeform.com/to/FORM_ID",
			"https://play.google.com/store/apps/details?id=com.examplestudio.gltch" }, Application.OpenedURLs);
		Assert.Empty(Engine.Exceptions);
	}
}
