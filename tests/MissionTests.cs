using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Three active missions gain progress from play; a completed one gives its lives, shows in the bug list and is replaced; all are saved.</summary>
public class MissionTests {
	[Fact]
	public void CompletedMissionGivesLivesIsReplacedAndMissionsAreSaved() {
		Harness.Start();
		List<Mission> missions = MissionManager.Instance.ActiveMissions;
		Assert.Equal(3, missions.Count);
		Mission pause = missions[0];
		Assert.Equal(MissionType.Pause, pause.Type);
		Harness.PlayInfinite();
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(1);
		Harness.Click("PauseButton");
		Assert.True(pause.IsComplete);
		Assert.Equal(24 + 1, LifeManager.Instance.Lives);
		Harness.Click("ResumeButton");
		Harness.WaitUntil(() => UIManager.Instance.BugListModal.IsActive, 90f);	// the round ends with the player's death
		Assert.Equal(pause.GetDescription(), Harness.Get<UILabel>("BugListModuleMission0Description").text);
		Assert.Equal(1f, Harness.Get<UIProgressBar>("BugListModuleMission0Progress").value);
		Harness.Wait(2);

		Assert.DoesNotContain(pause, missions);
		Assert.Equal(3, missions.Count);
		Assert.Equal(1, Core.Instance.SaveManager.TotalMissionsCompleted);
		Assert.Equal(24, LifeManager.Instance.Lives);
		Assert.Equal("24", Harness.Get<UILabel>("LivesText").text);
		Assert.All(missions.Take(2), m => Assert.Equal(1, m.RoundsActive));
		Assert.Empty(Engine.Exceptions);

		string[] saved = missions.Select(m => m.GetSaveData()).ToArray();
		Engine.Quit();
		Harness.Start(Harness.PrefsFolder);
		Assert.Equal(saved, MissionManager.Instance.ActiveMissions.Select(m => m.GetSaveData()));
	}

	[Theory]
	[InlineData("m:0:1:2:0:10:4:0:-1:-1.00:False", 0.4f, 0.5f)]	// collect 10 fragments: one more
	[InlineData("m:1:1:2:0:10:4:0:-1", 0.4f, 0.5f)]	// destroy 10 programs: one more
	[InlineData("m:2:2:3:0:8:3:-1:10:False", 0.3f, 0.4f)]	// reach x8 ten times: once more
	[InlineData("m:3:1:2:0:100000:40000:0:False:0", 0.4f, 0.5f)]	// 100,000 over rounds: a round of 10,000
	[InlineData("m:4:2:3:0:100.00:40.00:0.00:-1.00:False", 0.4f, 0.5f)]	// survive 100 s: 10 s more
	[InlineData("m:5:0:1:0", 0f, 1f)]	// pause once
	public void EachTypeGainsProgressAndReadsBackFromItsSaveString(string save, float before, float after) {
		Harness.Start();
		Mission m = Mission.LoadFromString(save);
		Assert.Equal(save, m.GetSaveData());
		Assert.Equal(before, m.GetProgress(), 4);
		switch (m.Type) {
		case MissionType.Collect: m.UpdateProgress((Fragment)null); break;	// any fragment counts: it is not read
		case MissionType.Destroy: m.UpdateProgress((Enemy)null); break;
		case MissionType.Multiplier: m.UpdateProgress(8); break;
		case MissionType.Score: GameManager.Instance.Metrics.Score = 10000; m.OnGameOver(); break;
		case MissionType.Survive: m.UpdateProgress(10f); break;
		case MissionType.Pause: m.UpdateProgress(); break;
		}
		Assert.Equal(after, m.GetProgress(), 4);
		// the pause mission keeps no progress in its string
		Assert.Equal(m.Type == MissionType.Pause ? 0f : after, Mission.LoadFromString(m.GetSaveData()).GetProgress(), 4);
	}

	[Fact]
	public void PauseAfterThePauseMissionIsGoneAndAFragmentKeepsTheBestRun() {
		Harness.Start();
		MissionManager.Instance.ForceCompleteMission(0);	// the pause mission, bought done
		MissionManager.Instance.RemoveCompletedMissions();
		Mission survive = Mission.LoadFromString("m:4:0:1:0:20.00:0.00:15.00:-1.00:True");	// 20 s without fragments, best 15 s
		MissionManager.Instance.ActiveMissions[0] = survive;
		Harness.PlayInfinite();
		FragManager.Instance.Spawn(FragmentType.Add, GameManager.Instance.Player.GridPosition);
		Harness.Wait(0.7f);
		Assert.Equal(1, GameManager.Instance.Metrics.FragmentsCollected);
		Assert.Equal(0.75f, survive.GetProgress(), 4);
		Harness.Click("PauseButton");
		Assert.True(GameManager.Instance.IsPaused);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MultiplierStreakEndsWithTheGame() {
		Harness.Start();
		Mission m = Mission.LoadFromString("m:2:1:2:0:2:0:20:-1:False");	// hold x2 for 20 s in all
		m.UpdateProgress(2);
		m.OnGameOver();	// the streak runs to the end of the game
		System.Threading.Thread.Sleep(500);	// time in the menu
		m.UpdateProgress(1);	// the next game starts at x1
		Assert.InRange(m.GetProgress(), 0f, 0.01f);
	}
}
