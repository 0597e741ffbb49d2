using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pause button, back key and two-finger tap pause the round; resume goes on; exit and dragging down return to the menu.</summary>
public class PauseTests {
	static int Live(string tag) { return Engine.SceneObjects.Count(go => go.tag == tag && go.activeInHierarchy); }

	static void AssertInMenu() {
		Assert.False(UIManager.Instance.IsInGame);
		Assert.True(Engine.Find("HomeScreen").activeInHierarchy && !Engine.Find("InGame").activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PauseButtonStopsTheRoundResumeGoesOnExitReturnsToMenu() {
		Harness.Start();
		ServicesRound.Begin();
		Harness.Wait(4f);
		Harness.Click("PauseButton");
		float time = GameManager.Instance.Metrics.RoundTime;
		int[] live = { Live("Fragment"), Live("Program") };
		Harness.Wait(5f);
		Assert.Equal(time, GameManager.Instance.Metrics.RoundTime);
		Assert.Equal(live, new[] { Live("Fragment"), Live("Program") });
		Assert.False(Harness.Get<FragManager>("FragManager").enabled || Harness.Get<EnemyManager>("EnemyManager").enabled || GlitchManager.Instance.enabled);
		Assert.True(Engine.Find("PauseBugList").activeInHierarchy && !Engine.Find("PauseLevelModule").activeInHierarchy);
		Assert.NotEqual("", Harness.Get<UILabel>("PauseBugListMission0Description").text);

		Harness.Click("ResumeButton");
		Harness.Wait(1f);
		Assert.False(GameManager.Instance.IsPaused || Engine.Find("Pause").activeInHierarchy);
		Assert.True(GameManager.Instance.Metrics.RoundTime > time + 0.9f);
		Assert.True(Harness.Get<FragManager>("FragManager").enabled && GlitchManager.Instance.enabled);

		Harness.Click("PauseButton");
		Harness.Click("ExitButton");
		Harness.Wait(1f);
		AssertInMenu();
		// Leaving the round ends its recording, so the next round records from its first swipe.
		Assert.False(Everyplay.IsRecording());
		Assert.Equal(1, Everyplay.RecordingsMade);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void BackKeyOrTwoFingerTapPausesAndDraggingDownExits(bool twoFingers) {
		Harness.Start();
		ServicesRound.Begin();
		Harness.Wait(1f);
		if (!twoFingers) Harness.Key(KeyCode.Escape);
		// Both fingers held for 0.1 s, as the start program's touch command holds them.
		if (twoFingers) Program.Touch(2, 0.1f);
		Harness.Wait(0.5f);
		Assert.True(GameManager.Instance.IsPaused && Engine.Find("Pause").activeInHierarchy);
		ServicesRound.DragDown();
		AssertInMenu();
		// The next round starts unscrolled and plays on.
		ServicesRound.Begin();
		Harness.Wait(2f);
		Assert.True(UIManager.Instance.IsInGame && !GameManager.Instance.Player.IsDead);
	}

	[Fact]
	public void PauseInIterationShowsTheLevel() {
		Harness.Start();
		ExpManager.Instance.GainExperience(ExpManager.Instance.GetExpForLevel(1));	// Iteration opens at level 1
		Harness.Click("GameModesButton");
		Harness.Wait(1f);
		Harness.Click("IterationNode");
		Harness.Wait(1f);
		Harness.Click("PlayButton");
		Harness.Wait(1f);
		Assert.Equal(GameMode.Iteration, GameManager.Instance.CurrentRound.GameMode);
		Harness.Click("PauseButton");
		Assert.True(Engine.Find("PauseLevelModule").activeInHierarchy && !Engine.Find("PauseBugList").activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}
}
