using FMOD.Studio;
using UnityEngine;
using Xunit;

/// <summary>Music and effects play on the audio stand-in; corruption drives the distortion, pause the low-pass, collecting the pitch; mute silences the buses.</summary>
public class AudioTests {
	static Bus BusAt(string path) { return FMOD_StudioSystem.instance.System.Buses[path]; }

	[Fact]
	public void MusicEffectsAndFadersFollowTheGame() {
		Harness.Start();
		EventInstance music = FMOD_StudioSystem.instance.EventsAt("event:/mus/music")[0];
		Assert.Equal(PLAYBACK_STATE.PLAYING, music.state);
		Harness.Click("SettingsButton");
		Harness.Wait(1f);
		Harness.Click("SoundToggle");
		Assert.True(SettingsTests.Muted);
		Harness.Click("SoundToggle");
		Assert.False(SettingsTests.Muted);
		Harness.Click("SettingsBackButton");
		Harness.Wait(1f);
		Harness.PlayInfinite();
		Harness.Key(KeyCode.LeftArrow);
		// Steps frame by frame, for at most 1800 frames, until the first fragment is collected.
		// With the cap, a round that never collects one fails at the pitch check instead of
		// running forever.
		for (int i = 0; i < 1800 && GameManager.Instance.Metrics.FragmentsCollected == 0; i++) Engine.Step();
		Assert.Equal(0.03f, music.ParameterValue("Pitch").Value, 4);
		// Plays on until corruption is above zero, so that the distortion fader has a value other
		// than 0 to check.
		for (int i = 0; i < 1800 && GameManager.Instance.Corruption == 0f; i++) Engine.Step();
		Harness.Click("PauseButton");
		float c = GameManager.Instance.Corruption;
		Assert.True(c > 0f);
		// The distortion fader is expected at the square root of 1.3 times the corruption, capped
		// at 1. For example, c = 0.5 gives sqrt(0.65) ≈ 0.806, and any c from about 0.77 upward
		// gives 1.
		Assert.Equal(Mathf.Sqrt(Mathf.Min(1f, c * 1.3f)), BusAt("bus:/Distortion").faderLevel, 4);
		Assert.Equal(Mathf.Sqrt(0.9f), BusAt("bus:/LowPass").faderLevel, 4);
		Assert.Equal(Mathf.Sqrt(0.1f), BusAt("bus:/Global").faderLevel, 4);
		Harness.Click("ResumeButton");
		// After resume, the low-pass and global faders are expected at exactly 0 and 1 again, with
		// no tolerance.
		Assert.Equal(0f, BusAt("bus:/LowPass").faderLevel);
		Assert.Equal(1f, BusAt("bus:/Global").faderLevel);
		Harness.Key(KeyCode.RightArrow);
		ExtrasRound.Finish();
		Assert.Contains("event:/sfx/ui/ui_beginGame_infinite", FMOD_StudioSystem.instance.OneShots);
		Assert.Contains("event:/sfx/player/player_death", FMOD_StudioSystem.instance.OneShots);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PlaysKeepNoStrayInstancesAndParametersReachThePlayingMusic() {
		Harness.Start();
		FMOD_StudioSystem fmod = FMOD_StudioSystem.instance;
		XAudioEngine audio = XAudioEngine.Instance;
		audio.Play("sfx/ui/ui_pause");
		// A one-shot played through Play leaves no instance registered under its path.
		Assert.Empty(fmod.EventsAt("event:/sfx/ui/ui_pause"));
		// The start played "music" once already.
		audio.PlayMusic("music");
		Harness.Wait(0.2f);
		// Single shows that playing music that is already playing does not start a second
		// instance.
		EventInstance music = Assert.Single(fmod.EventsAt("event:/mus/music"));
		Assert.Equal(PLAYBACK_STATE.PLAYING, music.state);
		audio.SetParameter(Common.Audio.IAudioEngine.SoundType.MUSIC, "music", "IsMenu", 0.5f, false);
		// The parameter set through XAudioEngine is read back from the one music instance that is
		// playing.
		Assert.Equal(0.5f, music.ParameterValue("IsMenu"));
		Assert.Single(fmod.EventsAt("event:/mus/music"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PitchDropsInQuickSuccessionGlideBackToThePitchBeforeThem() {
		Harness.Start();
		EventInstance music = FMOD_StudioSystem.instance.EventsAt("event:/mus/music")[0];
		// A program killed every 0.3 s; the first drop's glide would end during the third.
		XAudioEngine.Instance.FXPitchDrop(-1.5f, 0.8f, true);
		Harness.Wait(0.3f);
		XAudioEngine.Instance.FXPitchDrop(-1.5f, 0.8f, true);
		Harness.Wait(0.6f);
		XAudioEngine.Instance.FXPitchDrop(-1.5f, 0.8f, true);
		Harness.Wait(1.5f);
		// After all three glides have run out, the pitch is back at 0. That is its value before
		// the first drop, not a level left by an earlier drop.
		Assert.Equal(0f, music.ParameterValue("Pitch").Value, 4);
	}
}
