/*
 * Clicks the settings toggles and checks their effect in three places: the FMOD global bus,
 * Localization.language and the labels. It also checks that a restart on the same prefs folder
 * keeps them. Saved totals written directly to SaveManager come back through the stats labels. The
 * Google Play toggle signs out, then ignores taps for a moment, then signs back in.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The sound, language and Google Play toggles apply and are saved; the stats block shows the saved totals.</summary>
public class SettingsTests {
	/// <summary>
	/// Reads the mute flag of the global FMOD bus, which the sound toggle controls.
	/// </summary>
	internal static bool Muted { get { return FMOD_StudioSystem.instance.System.Buses["bus:/Global"].muted; } }

	[Fact]
	public void SoundAndLanguageApplyAndAreSavedAndStatsShowSavedTotals() {
		Harness.Start();
		Harness.Click("SoundToggle");
		Assert.True(Muted);
		Assert.False(Core.Instance.SaveManager.IsSoundEnabled);
		Assert.Equal("SOUND::OFF", Harness.Text("SettingsInfo0"));
		// A change of language tells the screens: the sound toggle's OnLocalize writes its subtext again.
		Harness.Get<UILabel>("SoundToggleSubtext").text = "";
		Harness.Click("LanguageToggle");
		Assert.Equal("French", Localization.language);
		Assert.Equal("FRENCH", Harness.Text("LanguageToggleSubtext"));
		Assert.Equal("LANGUAGE::FRENCH", Harness.Text("SettingsInfo2"));
		Assert.Equal("DISABLED", Harness.Text("SoundToggleSubtext"));

		Common.Save.SaveManager save = Core.Instance.SaveManager;
		// 3725 seconds is 1 h 2 min 5 s, shown as 01:02:05; 125 seconds is 2 min 5 s, shown as
		// 02:05.
		save.TotalTimePlayed = 3725f;
		save.LongestRound = 125f;
		save.TotalRoundsPlayed = 7;
		save.FragmentsCollected = 42;
		save.ProgramsDestroyed = 9;
		Engine.Quit();
		Harness.Start(Harness.PrefsFolder);
		Assert.True(Muted);
		Assert.Equal("French", Localization.language);
		Assert.Equal("FRENCH", Harness.Text("LanguageToggleSubtext"));
		Assert.Equal(new[] { "01:02:05", "02:05", "7", "42", "9" },
			new[] { Harness.Text("TimePlayed"), Harness.Text("LongestRound"), Harness.Text("TotalRounds"), Harness.Text("FragmentsCollected"), Harness.Text("ProgramsDestroyed") });

		Harness.Click("SoundToggle");
		Assert.False(Muted);
		List<string> seen = new List<string>();
		// Seven clicks go through every other language and back to French, so the toggle cycles in
		// a fixed order.
		for (int i = 0; i < 7; i++) {
			Harness.Click("LanguageToggle");
			seen.Add(Localization.language);
		}
		Assert.Equal(new[] { "German", "Spanish", "Italian", "Portuguese", "Russian", "English", "French" }, seen);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GooglePlayToggleSignsOutAndIn() {
		Harness.Start();
		// Sign-in completes after a delay, so the test waits before reading the state.
		Harness.Wait(2f);
		Assert.True(GPGManager.IsAuthenticated);
		Assert.Equal("GOOGLE PLAY: SIGNED IN", Harness.Text("GooglePlayToggleText"));
		Harness.Click("GooglePlayToggle");
		Assert.False(GPGManager.IsAuthenticated);
		Assert.Equal("GOOGLE PLAY: SIGNED OUT", Harness.Text("GooglePlayToggleText"));
		Assert.Equal("GOOGLE_PLAY::NOT_CONNECTED", Harness.Text("SettingsInfo3"));
		// Locked for a second: a tap reaches nothing.
		Harness.Click("GooglePlayToggle");
		Assert.False(Harness.Get<UIToggle>("GooglePlayToggle").value);
		// 1.5 seconds outlasts the lock, so this tap reaches the toggle and signs in again.
		Harness.Wait(1.5f);
		Harness.Click("GooglePlayToggle");
		Harness.Wait(1f);
		Assert.True(GPGManager.IsAuthenticated);
		Assert.Equal("GOOGLE PLAY: SIGNED IN", Harness.Text("GooglePlayToggleText"));
		Assert.Equal("GOOGLE_PLAY::CONNECTED", Harness.Text("SettingsInfo3"));
		Assert.Empty(Engine.Exceptions);
	}
}
