/*
 * Drives Iteration levels from the menu and through their save data. One test unlocks level 00 by
 * experience, plays it to its 30 s limit, checks medals, lives and experience, then restarts on
 * the same PlayerPrefs folder to read the progress back. The others check medal targets and the
 * "level:best:attempts" progress string, level strings under a comma-decimal culture, and that a
 * destroyed locked node unsubscribes.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>Iteration levels unlock with the player's level, play to their time limit, give medals at their targets and keep the progress.</summary>
public class LevelTests {
	[Fact]
	public void LevelPlaysToItsTimeLimitAndSavesItsMedals() {
		Harness.Start();
		// Before any level is unlocked, the Iteration node shows #ERROR#; 500 experience turns it
		// to ITERATION.
		Assert.Equal("#ERROR#", Harness.Text("IterationNodeText"));
		ExpManager.Instance.GainExperience(500);	// level 1 unlocks level 00 (Core hooked LevelContainer.OnUnlock)
		Assert.Equal("ITERATION", Harness.Text("IterationNodeText"));
		Harness.Click("GameModesButton");
		Harness.Wait(1);
		Harness.Click("IterationNode");
		Harness.Wait(1);
		// Clicking a locked node leaves the selection at level 0.
		Harness.Click("LevelNode1");	// unlocks at level 2
		Assert.Equal(0, GMIteration.SelectedLevel);
		Harness.Click("LevelsDownButton");
		// Paging down shows a node numbered 08 in the first slot; paging up returns to level 00
		// before Play.
		Assert.Equal("08", Harness.Text("LevelNode0Number"));
		Harness.Click("LevelsUpButton");
		Harness.Click("PlayButton");
		Harness.Wait(1);
		Assert.Equal(GameMode.Iteration, GameManager.Instance.CurrentRound.GameMode);
		Assert.Equal(30f, GameManager.Instance.Difficulty.RoundTimeToCritical);
		Harness.Key(KeyCode.LeftArrow);
		GameManager.Instance.AddScore(1000, Vector3.zero);
		GameManager.Instance.AddScore(1000, Vector3.zero);	// 1000 + 2000 at multiplier 2: past gold (1500)
		// The best score is saved only when the round ends, so this waits up to 120 s for the time
		// limit.
		Harness.WaitUntil(() => Core.Instance.SaveManager.Levels[0].Progress.BestScore > 0, 120f);

		MetricsContainer round = GameManager.Instance.Metrics;
		Assert.InRange(round.RoundTime, 30f, 30.1f);
		// An empty KilledBy means the round ended on time, not by death.
		Assert.Equal("", round.KilledBy);
		Assert.Equal(round.Score, Core.Instance.SaveManager.Levels[0].Progress.BestScore);
		Assert.Equal(3, Core.Instance.SaveManager.Levels[0].Progress.MedalsEarned);
		Assert.Equal(24 - 1 + 3, LifeManager.Instance.Lives);	// a life for the round, one per medal
		Assert.Equal(500 + round.Experience + 3 * 50, ExpManager.Instance.Experience);	// a medal: 10% of level 1's span
		Assert.Empty(Engine.Exceptions);

		Engine.Quit();
		// Quitting and starting on the same prefs folder reads the saved progress back.
		Harness.Start(Harness.PrefsFolder);
		Harness.Click("GameModesButton");
		Harness.Wait(1);
		Harness.Click("IterationNode");
		Harness.Wait(2);
		// "n0" adds group separators in the current culture, which is also what the label must
		// use.
		Assert.Equal(round.Score.ToString("n0"), Harness.Text("LevelModuleBest"));
		Assert.Equal(1f, Harness.Get<UIProgressBar>("LevelNode0").value);
		Assert.True(Engine.Find("LevelNode0Check").activeSelf);
		Assert.Equal("01/32", Harness.Text("IterationCompletion"));
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(499, 0)]
	[InlineData(500, 1)]
	[InlineData(1500, 3)]
	public void MedalsComeAtTheTargetsAndTheProgressStringReadsBack(int score, int medals) {
		Harness.Start();
		LevelContainer level = Core.Instance.SaveManager.Levels[0];
		// One attempt and a best of score gives "00:score:1"; the lower second score changes
		// neither. Scores of 499, 500 and 1500 give 0, 1 and 3 medals.
		level.Progress.AddAttempt();
		level.Progress.SetScore(score);
		level.Progress.SetScore(score - 500);	// a lower score keeps the best
		Assert.Equal(medals, level.Progress.MedalsEarned);
		Assert.Equal("00:" + score + ":1", level.Progress.ToString());
		LevelProgress back = new LevelProgress(level, level.Progress.ToString());
		Assert.Equal(score, back.BestScore);
		Assert.Equal(1, back.Attempts);
		Assert.Equal(0, new LevelProgress(level, "00:" + score).BestScore);	// too few parts: reset
	}

	[Fact]
	public void LevelStringsReadTheSameOnAnyLocaleAndTheDesignerWritesThemBack() {
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Level strings must parse and print the same under a culture that writes 0,1 for 0.1.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");	// a comma decimal point
		try {
			Harness.Start();
			LevelInfo info = Core.Instance.SaveManager.Levels[5].Info;
			Assert.Equal(40f, info.RoundTimeLimit);
			Assert.Equal(0.1f, info.BlankScreenSpawnChance);
			Assert.Equal(15f, info.ScriptedEvents[0].SpawnAfter);

			LevelDesigner designer = new GameObject("Designer").AddComponent<LevelDesigner>();
			designer.FromString(Resources.Load<TextAsset>("level-info").text.Split('\n')[5]);
			// One curve from 2 to 4 evaluates to 3 at its midpoint, which must survive ToString
			// and parsing.
			designer.AddFragSpawnTime = new SpawnCurve(new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(1f, 4f)), new AnimationCurve()) { IsBetweenTwoCurves = false };	// one curve
			LevelInfo back = new LevelInfo(designer.ToString());
			Assert.Equal(6, back.UnlocksAt);
			Assert.Equal(40f, back.RoundTimeLimit);
			Assert.Equal(15f, back.ScriptedEvents[0].SpawnAfter);
			Assert.Equal(3f, back.AddFragSpawnTime.EvaluateMidpoint(), 4);
		} finally {
			// The culture is restored even on failure, so later tests run under the usual culture.
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void DestroyedLevelNodeLetsGoOfUnlockAndSelect() {
		Harness.Start();
		ExpManager.Instance.GainExperience(500);
		Harness.Click("GameModesButton");
		Harness.Wait(1);
		Harness.Click("IterationNode");
		Harness.Wait(1);
		LevelNode node = Harness.Get<LevelNode>("LevelNode1");	// still locked
		UnityEngine.Object.Destroy(node.gameObject);
		Engine.Step();
		// The destroyed node must leave both static events, LevelContainer.OnUnlock and
		// LevelNode.OnSelect.
		Assert.False(Harness.Subscribed(typeof(LevelContainer), "OnUnlock", node));
		Assert.False(Harness.Subscribed(typeof(LevelNode), "OnSelect", node));
	}
}
