/*
 * Drives the game through Harness taps, keys and frame waits, then checks which zones each ad
 * network recorded as shown, plus lives and XP. A video finishes on a later frame, so each ad is
 * followed by a short wait before its reward is asserted. Helper reads AdManager's private static
 * helper fields by reflection so the helpers can be called directly.
 */
using System.Reflection;
using Common.Advertising;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Each ad zone grants its own reward (lives from the out-of-lives dialog, the last round's XP from the sector bar), through AdColony, else Unity Ads; with no video the no-ads dialog shows.</summary>
public class AdTests {
	[Fact]
	public void LivesRefillAdFromOutOfLivesDialogAddsLivesAndNoVideoShowsNoAdsDialog() {
		Harness.Start();
		Harness.Wait(1f);
		Harness.Click("ForceNoLivesButton");
		Harness.PlayInfinite();
		Assert.True(UIManager.Instance.OutOfLivesModal.IsActive);
		UICamera.Tap(Engine.Find("WatchVideoButton"));
		// Muted right after the tap and unmuted after the wait: sound stays off only while the
		// video plays.
		Assert.True(SettingsTests.Muted);
		Harness.Wait(0.5f);
		Assert.False(SettingsTests.Muted);
		Assert.Equal(new string[] { "YOUR_ADCOLONY_ZONE_ID_1" }, AdColony.Shown);
		Assert.Empty(Advertisement.Shown);
		Assert.Equal(10, LifeManager.Instance.Lives);
		Assert.Equal(0u, ExpManager.Instance.Experience);
		Assert.False(UIManager.Instance.OutOfLivesModal.IsActive);

		Harness.Click("ForceNoLivesButton");
		Harness.Click("PlayButton");
		Harness.Wait(1f);
		// With both networks off, no zone has a ready video, so the tap ends in the no-ads dialog
		// and lives stay at zero.
		Advertisement.SetTestVideosAvailable(false);
		AdColony.SetTestVideosAvailable(false);
		Harness.Click("WatchVideoButton");
		Harness.Wait(0.5f);
		Assert.True(UIManager.Instance.NoAdsModal.IsActive);
		Assert.Equal(0, LifeManager.Instance.Lives);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ExpBoostAdFromSectorBarRegrantsLastRoundXp() {
		Harness.Start();
		Harness.Wait(1f);
		// Level 5, 150 XP short of level 6: a 100 XP round leaves the level, and its replay would cross it, so the bar offers the ad.
		Core.Instance.SaveManager.Experience = ExpManager.Instance.GetExpForLevel(6) - 150;
		Harness.PlayInfinite();
		Harness.Key(KeyCode.LeftArrow);
		GameManager.Instance.Metrics.Experience = 100;
		GameManager.Instance.GameOver();
		Harness.Wait(4f);
		uint before = ExpManager.Instance.Experience;
		int lives = LifeManager.Instance.Lives;
		// Only AdColony is off, so the expBoost zone falls through to Unity Ads.
		AdColony.SetTestVideosAvailable(false);
		Harness.Click("MoreXpButton");
		Harness.Wait(0.5f);
		Assert.Equal(new string[] { "expBoost" }, Advertisement.Shown);
		// The round left level 6 50 XP away; the regranted 100 crosses it.
		Assert.Equal(before + 100, ExpManager.Instance.Experience);
		Assert.Equal(6, ExpManager.Instance.Level);
		Assert.Equal(lives, LifeManager.Instance.Lives);
		Assert.Empty(Engine.Exceptions);
	}

	static T Helper<T>(string field) {
		// A wrong field name makes GetField return null and this line throw.
		return (T)typeof(AdManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
	}

	[Fact]
	public void HelpersShowTheDefaultZoneRefuseAnUnknownKeyAndRunAFinishCallbackOnce() {
		Harness.Start();
		UnityAdsHelper unityAds = Helper<UnityAdsHelper>("unityAds");
		// An unknown key is refused, while no key shows the default zone, recorded as null.
		Assert.False(unityAds.ShowAd("coins"));
		Assert.True(unityAds.ShowAd());
		Harness.Wait(0.5f);
		Assert.Equal(new string[] { null }, Advertisement.Shown);

		AdColonyHelper adColony = Helper<AdColonyHelper>("adColony");
		int rewards = 0;
		Assert.True(adColony.ShowAd("lives-refill", () => rewards++));
		Harness.Wait(0.5f);
		Assert.True(adColony.ShowAd("exp-boost"));
		Harness.Wait(0.5f);
		// Only the first ad had a finish callback, and it ran once.
		Assert.Equal(1, rewards);
		Assert.Empty(Engine.Exceptions);
	}
}
