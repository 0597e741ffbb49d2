/*
 * Checks experience through ExpManager and the level-up screens. The first fact adds XP to a
 * boosted round, ends it, and reads the saved total, the sector label and bar, and the unlock
 * cards tapped through one by one. The second checks the level thresholds at their edges and the
 * cap. The third lets a boost run out, buys another, and checks that the new one survives the
 * expiry check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Round XP (boosted while a boost runs) fills the sector bar; levels follow the formula; a level-up shows what it unlocks.</summary>
public class ExpTests {
	[Fact]
	public void BoostedRoundXpFillsTheSectorAndTheLevelUpShowsItsUnlocks() {
		Harness.Start();
		ExpManager.Instance.SetExpMultiplier(2f, TimeSpan.FromHours(1));
		Harness.PlayInfinite();
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(1);
		GameManager.Instance.Metrics.Experience += 1450;	// the round's XP, doubled: level 4 (2900)
		GameManager.Instance.GameOver();
		Harness.WaitUntil(() => Harness.Text("UnlockType") != "", 30f);

		// Metrics holds the round's unboosted XP, and the save is expected to hold it doubled. For
		// example, 1450 gives 2900, exactly the level-4 threshold.
		uint exp = 2 * GameManager.Instance.Metrics.Experience;
		Assert.Equal(exp, ExpManager.Instance.Experience);
		Assert.Equal(4, ExpManager.Instance.Level);
		Assert.True(UIManager.Instance.LevelUpModal.IsActive);
		Assert.Equal("04", Harness.Text("SectorNumber"));
		// The bar shows progress inside level 4, from 2900 to 4000. For example, a total of 3450
		// gives 550 / 1100 = 0.5.
		Assert.Equal((exp - 2900f) / (4000f - 2900f), Harness.Get<UIProgressBar>("SectorProgress").value, 4);

		HashSet<string> cards = new HashSet<string>();
		for (int i = 0; i < 12; i++) {	// a tap between cards
			cards.Add(Harness.Text("UnlockType") + " " + Harness.Text("UnlockName"));
			Program.Touch(1, 0f);
			Harness.Wait(0.5f);
		}
		// The set drops repeated cards, so extra taps past the last card do not change the result.
		// Nine distinct unlocks are expected.
		Assert.Equal(new HashSet<string> {
			"A NEW GLITCH PlayerRGB", "A NEW GLITCH EnemyRGB", "A NEW GLITCH PlayerChips", "A NEW GLITCH EnemyChips",
			"A NEW EVENT Mushroom",
			"A NEW LEVEL ITERATION LEVEL 00", "A NEW LEVEL ITERATION LEVEL 01", "A NEW LEVEL ITERATION LEVEL 02", "A NEW LEVEL ITERATION LEVEL 03"
		}, cards);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LevelsFollowTheFormulaUpToTheCap() {
		Harness.Start();
		// Each pair sits on a threshold's edge. 499 gives level 0 and 500 gives 1, 1149 gives 1
		// and 1150 gives 2, 334399 gives 63 and 334400 gives 64. Anything above stays at 64.
		uint[] exp = { 0, 499, 500, 1149, 1150, 334399, 334400, 1000000 };
		int[] level = { 0, 0, 1, 1, 2, 63, 64, 64 };
		for (int i = 0; i < exp.Length; i++) {
			Assert.Equal(level[i], ExpManager.Instance.GetLevelForExp(exp[i]));
		}
		Assert.Equal(334400u, ExpManager.Instance.GetExpForLevel(64));
		ExpManager.Instance.GainExperience(1000000);
		Assert.True(ExpManager.Instance.IsLevelCapped);
	}

	[Fact]
	public void BoostBoughtJustAfterTheOldOneRanOutIsKept() {
		Harness.Start();
		ExpManager.Instance.SetExpMultiplier(2f, TimeSpan.FromHours(1));
		Harness.Wait(1.5f);
		ExpManager.ExpBoostExpiryTime = DateTime.Now.AddSeconds(-1);	// the boost has run out
		// Once the check has seen the expiry, the boost bought next must not be cleared by it.
		Harness.Wait(1f);	// the check has seen it
		ExpManager.Instance.SetExpMultiplier(3f, TimeSpan.FromHours(1));	// as an XP boost purchase does
		// Two more seconds let the check run again, and the new boost must survive it.
		Harness.Wait(2f);
		Assert.Equal(3f, ExpManager.Instance.ExpMultiplier);
		// The expiry is expected about one hour after the new purchase, so it is counted from now
		// and not from the expired time.
		Assert.InRange((ExpManager.ExpBoostExpiryTime.Value - DateTime.Now).TotalMinutes, 59, 60);
	}
}
