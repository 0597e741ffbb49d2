/*
 * Drives an Infinite round through the harness frame by frame, then checks the outcome through
 * manager state, UI labels and a restart on the same prefs folder. Round.Begin gives each test a
 * fresh home screen with a round waiting for its first key. The checks cover several areas: a
 * round played to game over and saved, the multiplier's time decay and cap, and corruption
 * warnings that re-arm. They also cover swipe distance when the screen reports no DPI, node
 * occupancy and corruption from closed connections, and destroyed widgets leaving static events.
 */
using UnityEngine;
using Xunit;

/// <summary>Starts an Infinite round from the home screen as the player does; the round waits for the first key.</summary>
static class Round {
	/// <summary>
	/// Start must come before PlayInfinite; the returned singleton belongs to the new run, so
	/// callers never hold a manager from an earlier test.
	/// </summary>
	public static GameManager Begin() {
		Harness.Start();
		Harness.PlayInfinite();
		return GameManager.Instance;
	}
}

/// <summary>An Infinite round plays to game over and saves; the multiplier's decay and the corruption warnings it rests on.</summary>
public class RoundTests {
	[Fact]
	public void InfiniteRoundPlaysToGameOverSavesAndExits() {
		GameManager gm = Round.Begin();
		int lives = LifeManager.Instance.Lives;
		Assert.Equal(45, WorldManager.Instance.GetComponentsInChildren<TweenScale>().Length);
		// The player starts on the grid's centre node, so the left-arrow move below is measured
		// from there as negative x.
		Assert.Equal(WorldManager.Instance.CenterNode.Position, gm.Player.Position);
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(0.2f);
		Assert.True(gm.Player.Position.x < 0f);
		// Waits up to 120 seconds of game time in one-second steps and stops early on death; the
		// next assertion fails if the round never ended.
		for (int i = 0; i < 120 && !gm.Player.IsDead; i++) Harness.Wait(1f);
		MetricsContainer m = gm.Metrics;
		// Taken before the game-over screen and the restart, so they can be compared with the
		// label and the saved totals.
		int score = m.Score, frags = m.FragmentsCollected, programs = m.ProgramsDestroyed;
		// The program the player touched counts as destroyed; a fragment gives 10 XP, a program 20.
		Assert.True(gm.Player.IsDead && frags > 0 && programs > 0 && m.KilledBy != "" && gm.Corruption > 0f);
		// For example, 5 fragments and 2 programs give 50 + 40 = 90 XP; the cast is needed because
		// Experience is unsigned.
		Assert.Equal(10 * frags + 20 * programs, (int)m.Experience);
		Harness.Wait(5f);
		// "n0" formats with the current culture's group separators and no decimals, matching the
		// label's format.
		Assert.Equal(score.ToString("n0"), Harness.Get<UILabel>("InfiniteScore").text);
		// One life is spent per finished round.
		Assert.Equal(lives - 1, LifeManager.Instance.Lives);
		// Exit: drag the in-game view up to its exit page.
		Harness.Drag("RestartButton", new Vector2(0f, 2000f), 10);
		Harness.Wait(2f);
		Assert.True(Engine.Find("HomeScreen").activeInHierarchy);
		Assert.False(Engine.Find("InGame").activeInHierarchy);
		// The home highscore equals this round's score because the run started from a fresh save.
		Assert.Equal(score.ToString("n0"), Harness.Get<UILabel>("InfiniteHighscore").text);
		Assert.Empty(Engine.Exceptions);
		uint exp = m.Experience;
		// Restarts the game on the saved prefs folder, so everything asserted after this comes
		// from the save, not from the old run's objects.
		Harness.Start(Harness.PrefsFolder);
		var save = Core.Instance.SaveManager;
		// TotalRoundsPlayed is 1 because the harness started from a fresh save with no rounds
		// played.
		Assert.Equal(new[] { score, 1, frags, programs, lives - 1 }, new[] { save.GetHighscore(GameMode.Infinite), save.TotalRoundsPlayed, save.FragmentsCollected, save.ProgramsDestroyed, save.Lives });
		Assert.Equal(exp, ExpManager.Instance.Experience);
	}

	[Fact]
	public void MultiplierDecaysFasterTheHigherItIsAndIsCapped() {
		GameManager gm = Round.Begin();
		gm.AddToMultiplier(1.5f);
		// At 2.5 it loses 2/9.2 per second, so it falls below 2 after 2.3 s; then 1/9.2 per second.
		Harness.Wait(2.2f);
		// The multiplier reads as a whole number: 2.5 − 2.2 × 2/9.2 ≈ 2.02 gives 2, and 0.2 s
		// later about 1.98 gives the 1X label.
		Assert.Equal(2, gm.Multiplier);
		Harness.Wait(0.2f);
		Assert.Equal("1X", Harness.Get<UILabel>("MultiplierText").text);
		// The bar sits near full just after the drop, while the value is still near the top of the
		// band between 1 and 2.
		Assert.InRange(Harness.Get<UIProgressBar>("MultiplierTimer").value, 0.95f, 1f);
		// Adding 20 would go far past the cap, so the value stops at 8 and the highest multiplier
		// records the capped value.
		gm.AddToMultiplier(20f);
		Assert.Equal(8, gm.Multiplier);
		Assert.Equal(8, gm.Metrics.HighestMultiplier);
	}

	[Fact]
	public void CorruptionWarningsFireOncePerThresholdAndRearmBelowIt() {
		GameManager gm = Round.Begin();
		GameObject box = Engine.Find("MessageBox");
		UILabel text = Harness.Get<UILabel>("MessageText");
		// A jump to 0.45 crosses the mid threshold; CorruptionValue shows the level as a whole
		// percentage.
		gm.EditCorruption(0.45f);
		Assert.Equal(Localization.Get("game_message_corruptionmid"), text.text);
		Assert.Equal("45", Harness.Get<UILabel>("CorruptionValue").text);
		Harness.Wait(5f);
		// Reaching 0.50 passes no new threshold, and the mid warning has already fired, so nothing
		// is shown.
		gm.EditCorruption(0.05f);
		Assert.False(box.activeSelf);
		// At 0.65 the high warning fires, and at 0.85 the critical one.
		gm.EditCorruption(0.15f);
		Assert.Equal(Localization.Get("game_message_corruptionhigh"), text.text);
		gm.EditCorruption(0.2f);
		Assert.Equal(Localization.Get("game_message_corruptioncritical"), text.text);
		Harness.Wait(5f);
		// Falling to 0.35 re-arms the warnings without showing one; climbing back to 0.45 fires
		// mid again, so its threshold lies above 0.35 and at most 0.45.
		gm.EditCorruption(-0.5f);
		Assert.False(box.activeSelf);
		gm.EditCorruption(0.1f);
		Assert.True(box.activeSelf);
		Assert.Equal(Localization.Get("game_message_corruptionmid"), text.text);
	}

	/// <summary>
	/// Began and Moved each get their own frame, so the input code sees the start and the movement
	/// separately.
	/// </summary>
	static void Swipe(Vector2 from, Vector2 to) {
		Input.SetTouches(new Touch { position = from, phase = TouchPhase.Began });
		Engine.Step();
		Input.SetTouches(new Touch { position = to, phase = TouchPhase.Moved });
		Engine.Step();
	}

	[Fact]
	public void ASwipeNeedsItsDistanceOnAScreenThatGivesNoDpi() {
		// The DPI is set before the scene loads, so the input code already reads zero when it sets
		// itself up.
		Harness.Start(beforeLoad: () => Screen.dpi = 0f);
		Harness.PlayInfinite();
		int swipes = 0;
		PlayerInput.OnNewInput += d => swipes++;
		// A 2-pixel move raises no swipe event but 60 pixels does, so the distance needed lies
		// between them.
		Swipe(new Vector2(500f, 900f), new Vector2(502f, 900f));
		Assert.Equal(0, swipes);
		Swipe(new Vector2(500f, 900f), new Vector2(560f, 900f));
		Assert.Equal(1, swipes);
	}

	[Fact]
	public void ADestroyedSwipeRendererLeavesTheSwipeAndRoundEvents() {
		Harness.Start();
		GameObject go = Engine.Find("SwipeRenderer");
		SwipeRenderer renderer = go.GetComponent<SwipeRenderer>();
		Assert.True(Harness.Subscribed(typeof(PlayerInput), "OnNewInput", renderer));
		Object.Destroy(go);
		// Object.Destroy only takes effect at the end of the frame, so a step is needed before the
		// unsubscription can be seen.
		Engine.Step();
		Assert.False(Harness.Subscribed(typeof(PlayerInput), "OnNewInput", renderer));
		Assert.False(Harness.Subscribed(typeof(GameManager), "OnBeginGame", renderer));
	}

	[Fact]
	public void NodeStaysTakenWhileALightIsOnItAndAFullGridStillGivesANode() {
		Round.Begin();
		WorldManager w = WorldManager.Instance;
		Point2D node = new Point2D(0, 0);
		// A program's warning and a fragment's warning on the same node; the first goes off.
		w.NodeLightOn(node, EnemyManager.Instance.WarnColor);
		w.NodeLightOn(node, Fragment.GetActionColour(FragmentType.Add));
		w.NodeLightOff(node, EnemyManager.Instance.WarnColor);
		Assert.DoesNotContain(node, w.GetAvailableGridNodes());
		w.NodeLightOff(node, Fragment.GetActionColour(FragmentType.Add));
		Assert.Contains(node, w.GetAvailableGridNodes());
		// Every node is marked occupied, yet GetAvailableGridIndex must still return an index
		// inside the grid.
		for (int x = 0; x < w.GridWidth; x++)
			for (int y = 0; y < w.GridHeight; y++)
				w.AddOccupiedNodes(new Point2D(x, y));
		Assert.True(w.IsValidGridIndex(w.GetAvailableGridIndex()));
	}

	[Fact]
	public void CorruptionBuildsAtOneRateAlongARowOfBrokenConnections() {
		GameManager gm = Round.Begin();
		WorldManager w = WorldManager.Instance;
		for (int x = 0; x < w.GridWidth; x++)
			w.CloseConnection(w.GetNode(x, 4), w.GetNode((x + 1) % w.GridWidth, 4), 60f);
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(0.1f);
		gm.CanSpawn = false;	// nothing spawns to touch the corruption
		// The player crawls left through two more closed nodes.
		Harness.WaitUntil(() => gm.Player.Position.x < w.GridToPosition(0, 4).x, 5f);
		float before = gm.Corruption;
		for (int i = 0; i < 10; i++) Engine.Step();
		// Ten frames add 0.008, a constant 0.0008 per frame, compared to four decimal places.
		Assert.Equal(10 * 0.0008f, gm.Corruption - before, 4);
	}

	[Fact]
	public void RoundLeftWhileProtectedAndOverclockedStartsTheNextWithNeither() {
		GameManager gm = Round.Begin();
		gm.Player.ActivateMushroom();
		Harness.Wait(2f);
		gm.Player.ActivateOverclock();
		Harness.Wait(1f);
		Assert.True(gm.Player.IsInvulnerable);
		Harness.Click("PauseButton");
		Harness.Click("ExitButton");
		Harness.Wait(1f);
		// No harness restart, so the same GameManager and Player carry into the new round; both
		// power-ups must be cleared by starting it.
		Harness.PlayInfinite();
		Assert.False(gm.Player.IsInvulnerable);
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(0.2f);
		// At base speed the player covers about 110 units here.
		Assert.True(gm.Player.Position.x > -160f);
	}

	[Fact]
	public void DestroyedScoreAndTimerLetGoOfTheGameEvents() {
		Round.Begin();
		ScoreWidget score = Harness.Get<ScoreWidget>("Score");
		TimerWidget timer = Harness.Get<TimerWidget>("Timer");
		Object.Destroy(score.gameObject);
		Object.Destroy(timer.gameObject);
		// Destruction lands at the end of the frame; each event is then checked on its own, with
		// its name as the failure message.
		Engine.Step();
		Assert.False(Harness.Subscribed(typeof(GameManager), "OnBeginGame", score));
		foreach (string e in new[] { "OnBeginGame", "OnPause", "OnResume" })
			Assert.False(Harness.Subscribed(typeof(GameManager), e, timer), e);
	}
}
