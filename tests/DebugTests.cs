using System;
using UnityEngine;
using Xunit;

/// <summary>The debug buttons force lives up, down and to none, the level up and down, remove the XP boost and reset a level's progress.</summary>
public class DebugTests {
	[Fact]
	public void DebugButtonsForceTheirValues() {
		Harness.Start();
		Core.Instance.SaveManager.Experience = 500;	// a save at level 1 (level 00 open) with level 00's best score
		Core.Instance.SaveManager.Levels[0].Progress.SetFromString("00:20000:3");
		Engine.Quit();
		Harness.Start(Harness.PrefsFolder);
		int[] lives = new int[5];
		string[] buttons = { "ForceLivesUpButton", "ForceLivesDownButton", "ForceNoLivesButton", "ForceLivesUpButton", "ForceLivesUpButton" };
		for (int i = 0; i < buttons.Length; i++) {
			Harness.Click(buttons[i]);
			lives[i] = LifeManager.Instance.Lives;
		}
		Assert.Equal(new[] { 25, 24, 0, 1, 2 }, lives);

		Harness.Click("GameModesButton");
		Harness.Wait(1f);
		Harness.Click("IterationNode");
		Harness.Wait(1f);
		Assert.Equal("20,000", Harness.Get<UILabel>("LevelModuleBest").text);
		Harness.Click("ResetLevelButton");
		Assert.Equal("----", Harness.Get<UILabel>("LevelModuleBest").text);
		Assert.Equal("00:0:0", Core.Instance.SaveManager.Levels[0].Progress.ToString());

		ExpManager.Instance.SetExpMultiplier(2f, TimeSpan.FromDays(1));	// as an XP boost purchase does
		Harness.Click("InfiniteNode");
		Harness.Wait(1f);
		ExtrasRound.Play();
		Assert.True(Engine.Find("XpBoost").activeInHierarchy);
		Harness.Click("RemoveBoostButton");
		Assert.Equal(1f, ExpManager.Instance.ExpMultiplier);
		Harness.Wait(2.5f);
		Assert.False(Engine.Find("XpBoost").activeSelf);
		int level = ExpManager.Instance.Level;
		Harness.Click("ForceLevelUpButton");
		Assert.Equal(ExpManager.Instance.GetExpForLevel(level + 1) + 1, ExpManager.Instance.Experience);
		Assert.Equal((level + 1).ToString("D2"), Harness.Get<UILabel>("SectorNumber").text);
		Harness.Click("ForceLevelDownButton");
		Assert.Equal(ExpManager.Instance.GetExpForLevel(level) + 1, ExpManager.Instance.Experience);
		Assert.Equal(level.ToString("D2"), Harness.Get<UILabel>("SectorNumber").text);
		Assert.Empty(Engine.Exceptions);
	}
}
