using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Plays an Infinite round from the menu, as a player would, until the player dies and the game-over screen has settled.</summary>
static class ExtrasRound {
	public static void Play() {
		Harness.PlayInfinite();
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(2f);
		Harness.Key(KeyCode.RightArrow);
		Finish();
	}

	/// <summary>Runs the round to the player's death, then lets the game-over screen settle, dismissing the bug list if a mission was completed.</summary>
	public static void Finish() {
		for (int i = 0; i < 1800 && !GameManager.Instance.Player.IsDead; i++) Engine.Step();
		Assert.True(GameManager.Instance.Player.IsDead, "the round did not end");
		Harness.Wait(4f);
		Harness.Click("BugListDismiss");
		Harness.Wait(4f);
	}
}

/// <summary>A replay is recorded from the first swipe to game over with its metadata, its thumbnail reaches the game-over screen, and the share buttons hand on the score text.</summary>
public class RecordingTests {
	[Fact]
	public void RoundIsRecordedThumbnailShownAndScoreShared() {
		Harness.Start();
		Harness.PlayInfinite();
		Assert.False(Everyplay.IsRecording());
		Harness.Key(KeyCode.LeftArrow);
		Assert.True(Everyplay.IsRecording());
		Harness.Click("PauseButton");
		Assert.True(Everyplay.IsPaused());
		Harness.Click("ResumeButton");
		Assert.False(Everyplay.IsPaused());
		ExtrasRound.Finish();

		int score = GameManager.Instance.Metrics.Score;
		Assert.True(score > 0);
		Assert.False(Everyplay.IsRecording());
		Assert.Equal(1, Everyplay.RecordingsMade);
		Assert.Equal("infinite", Everyplay.Metadata["game-mode"]);
		Assert.Equal(score, Everyplay.Metadata["score"]);
		Assert.NotNull(EveryplayManager.Instance.Thumbnail);
		Assert.Same(EveryplayManager.Instance.Thumbnail, Harness.Get<UITexture>("ReplayThumbnail").mainTexture);
		Assert.Equal(1f, Harness.Get<UIWidget>("ReplayButton").alpha);

		Harness.Click("ShareButton");
		Harness.Click("FacebookShareButton");
		Harness.Click("TwitterShareButton");
		Harness.Click("ReplayButton");
		string text = "I scored " + score.ToString("n0") + " points in Infinite mode!";
		Assert.Equal(new[] { text, text, "Hey @example_studio, " + text }, AndroidSocialGate.Shares.Select(s => s.message));
		Assert.Equal(new[] { "", "facebook.katana", "twi" }, AndroidSocialGate.Shares.Select(s => s.packageFilter));
		Assert.All(AndroidSocialGate.Shares, s => Assert.Same(GameManager.Instance.Screenshot, s.image));
		Assert.Equal(new[] { "sharing-modal" }, Everyplay.Opened);
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>An Iteration round adds its level to the replay's metadata and shares the level and round time.</summary>
	[Fact]
	public void IterationRoundRecordsItsLevelAndSharesItsTime() {
		Harness.Start();
		ExpManager.Instance.GainExperience(500);	// level 1 opens level 00
		Harness.Click("GameModesButton");
		Harness.Wait(1f);
		Harness.Click("IterationNode");
		Harness.Wait(1f);
		ExtrasRound.Play();
		Assert.Equal(GameMode.Iteration, GameManager.Instance.CurrentRound.GameMode);
		Assert.Equal("iteration", Everyplay.Metadata["game-mode"]);
		Assert.Equal((byte)0, Everyplay.Metadata["level"]);
		Harness.Click("ShareButton");
		Assert.Equal(string.Format("I cleared level 0 in {0} seconds!", GameManager.Instance.Metrics.RoundTime), AndroidSocialGate.Shares[0].message);
		Assert.Empty(Engine.Exceptions);
	}
}
