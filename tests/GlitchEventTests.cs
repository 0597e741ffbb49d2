/*
 * Starts glitch events, mostly through Event (a round with every event unlocked, TriggerEvent,
 * then the warning waited out). Each fact steers the player by writing its transform position,
 * advances game time with Harness.Wait, and then checks score, achievements, enemies or scene
 * objects. Two facts reach an event as play does instead: an Infinite round whose countdown runs
 * out, and an Iteration level whose script gives a time. Halted keeps the player alive during
 * these by renewing Halt every five seconds, and Collect steps onto pickups as they appear.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Glitch events brought on by GlitchManager.TriggerEvent, and their two starts: every N Infinite rounds and an Iteration level's script.</summary>
public class GlitchEventTests {
	static ThePlayer Player => GameManager.Instance.Player;
	static int Score => GameManager.Instance.Metrics.Score;
	static bool Warning => GlitchManager.Instance.eventWarningDBZ.activeSelf;
	static bool Unlocked(string id) => SA_Singleton<GooglePlayManager>.instance.GetAchievement(id).state == GPAchievementState.STATE_UNLOCKED;
	/// <summary>
	/// Counts scene objects with exactly this name that are active in the hierarchy. Inactive or
	/// pooled ones are left out.
	/// </summary>
	static int Count(string name) => Engine.SceneObjects.Count(g => g.name == name && g.activeInHierarchy);

	/// <summary>Every event unlocked, a still Infinite round, the event triggered and its three-second warning waited out.</summary>
	static void Event(GlitchEventType type) {
		GlitchTests.Round(64);
		GlitchManager.Instance.TriggerEvent(type);
		Assert.True(Warning);
		// 3.1 s is just past the three-second warning, so the event is expected to be the active
		// one by then.
		Harness.Wait(3.1f);
		Assert.Equal(type, GlitchManager.ActiveEvent.Type);
	}

	/// <summary>Puts the player on each pickup of that name as it shows up.</summary>
	static void Collect(string name, int count) {
		for (int i = 0; i < count; i++) {
			GameObject g;
			// Keeps waiting in 0.2 s steps, with no limit, until an object of that name with an
			// enabled collider exists.
			while ((g = Engine.SceneObjects.FirstOrDefault(o => o.name == name && o.GetComponent<Collider>().enabled)) == null)
				Harness.Wait(0.2f);
			Player.transform.position = g.transform.position;
			// The wait after the move gives the game frames to register the pickup before the next
			// one is looked for.
			Harness.Wait(0.2f);
		}
	}

	/// <summary>Starts a round of that mode from the game-mode screen and moves.</summary>
	static void Play(string mode) {
		Harness.Click("GameModesButton");
		Harness.Wait(1f);
		Harness.Click(mode);
		Harness.Wait(1f);
		Harness.Click("PlayButton");
		Harness.Wait(3f);
		Harness.Key(KeyCode.UpArrow);
	}

	/// <summary>Plays on with Halt collected every five seconds, so no program ends the round.</summary>
	static void Halted(float seconds) {
		// Renews Halt, then waits five seconds or whatever is left. For example, 19 s gives waits
		// of 5, 5, 5 and 4 with four renewals, and 1.9 s gives one wait of 1.9.
		for (float t = 0f; t < seconds; t += 5f) {
			Player.ActivateHalt();
			Harness.Wait(Mathf.Min(5f, seconds - t));
		}
	}

	[Fact]
	public void TriggeredEventBeginsAfterItsWarningPlaysAndEndsWithItsReward() {
		Event(GlitchEventType.Portal);
		Transform blue = Engine.Find("BluePortal(Clone)").transform, orange = Engine.Find("OrangePortal(Clone)").transform;
		// The squared grid distance between the two portals must be above 13. For example, a gap
		// of (2, 3) gives exactly 13 and fails, while (0, 4) gives 16 and passes.
		Assert.True((WorldManager.Instance.PositionToGrid(blue.position) - WorldManager.Instance.PositionToGrid(orange.position)).sqrMagnitude > 13);
		Harness.Wait(0.4f);
		Player.transform.position = blue.position;
		Harness.Wait(0.1f);
		// One step of 0.1 s after landing on the blue portal, the player is expected exactly on
		// the orange one.
		Assert.Equal(orange.position, Player.Position);
		Assert.Equal(8, GameManager.Instance.Multiplier);
		// Twenty more seconds let the event time out. Only then are its end and its achievement
		// checked.
		Harness.Wait(20f);
		Assert.Null(GlitchManager.ActiveEvent);
		Assert.True(Unlocked("ACHIEVEMENT_ID_PORTALS"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PortalsTakeOnlyFreeNodesAndLeaveTheOthersReserved() {
		GlitchTests.Round(64);
		// Indexes 0 to 44 map to x = i % 5 and y = i / 5, a 5 × 9 grid. Dropping column 0 reserves
		// 36 nodes and leaves only column 0's nine nodes free.
		Point2D[] reserved = Enumerable.Range(0, 45).Select(i => new Point2D(i % 5, i / 5)).Where(p => p.x != 0).ToArray();
		WorldManager.Instance.AddOccupiedNodes(reserved);
		GlitchManager.Instance.TriggerEvent(GlitchEventType.Portal);
		Harness.Wait(3.1f);
		Assert.All(new[] { "BluePortal(Clone)", "OrangePortal(Clone)" }, n => Assert.Equal(0, WorldManager.Instance.PositionToGrid(Engine.Find(n).transform.position).x));
		GlitchManager.Instance.StopActiveEvent();
		// Stopping the event must leave every node reserved here still occupied, not free the ones
		// the portals did not take.
		Assert.All(reserved, p => Assert.Contains(p, WorldManager.Instance.OccupiedNodes));
	}

	[Fact]
	public void InfiniteRoundBringsTheEventOnceTheCountdownIsOut() {
		Harness.Start();
		// Gains the XP for level 4, which the level-up test shows is where the Mushroom event
		// unlocks.
		ExpManager.Instance.GainExperience(ExpManager.Instance.GetExpForLevel(4));
		Play("InfiniteNode");
		Halted(19f);
		// No warning after 19 s; the next five seconds must cover both the warning and the start
		// of the event.
		Assert.False(Warning);
		Halted(5f);
		Assert.Equal(GlitchEventType.Mushroom, GlitchManager.ActiveEvent.Type);
		GameManager.Instance.GameOver(true);
		Harness.Wait(3f);
		// After the event's round ends, the countdown label is expected to show three rounds to
		// go.
		Assert.Equal("3 ROUNDS UNTIL NEXT EVENT", Harness.Get<UILabel>("EventCountdown").text);
	}

	[Fact]
	public void IterationLevelFiresItsScriptedEventAtItsTime() {
		Harness.Start();
		ExpManager.Instance.GainExperience(ExpManager.Instance.GetExpForLevel(64));
		// Level 00's script is cleared so the event parsed next is its only scripted one.
		Core.Instance.SaveManager.Levels[0].Info.ScriptedEvents.Clear();
		Core.Instance.SaveManager.Levels[0].Info.ScriptedEvents.Add(ScriptableGlitchEvent.FromString("6:2.0:False"));
		Play("IterationNode");
		Halted(1.9f);
		Assert.False(Warning);
		// Nothing by 1.9 s, and a Portal by 5.1 s: the script's event warns after that time and
		// starts three seconds later.
		Halted(3.2f);
		Assert.Equal(GlitchEventType.Portal, GlitchManager.ActiveEvent.Type);
	}

	[Fact]
	public void ElectrodeBlockerBlowsUpNextToThePlayerAndTheEventTimesOut() {
		Event(GlitchEventType.Pokemon);
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(3, 4));	// one node beside the player
		Harness.Wait(4f);
		// Within four seconds the blocker beside the player is expected to have gone off for 600
		// points.
		Assert.Equal(600, Score);
		// 15.5 s after the event began, it is expected to have timed out.
		Harness.Wait(11.5f);
		Assert.Null(GlitchManager.ActiveEvent);
		Assert.True(Unlocked("ACHIEVEMENT_ID_PLACEHOLDER_1"));
	}

	[Fact]
	public void GuitarHeroNotesInThePlayersLaneAreCaughtTheRestMissed() {
		List<(GuitarHeroNoteColor lane, bool caught)> notes = new List<(GuitarHeroNoteColor, bool)>();
		Event(GlitchEventType.GuitarHero);
		// Records each note's lane and whether it was caught as it despawns. Only notes that leave
		// after this point are seen.
		GuitarHeroNote.OnDespawn += (n, c) => notes.Add((n.color, c));
		Harness.Wait(10f);
		Assert.Null(GlitchManager.ActiveEvent);
		// The player stands still, so a note is caught only in the yellow lane.
		Assert.All(notes, n => Assert.Equal(n.lane == GuitarHeroNoteColor.Yellow, n.caught));
		// Each caught note is expected to be worth at least 10 points, and at least one point must
		// have been scored.
		Assert.True(Score >= 10 * notes.Count(n => n.caught) && Score > 0);
	}

	[Fact]
	public void GuitarHeroStarPowerHeldToTheLastNoteEndsWithTheEvent() {
		List<bool> starPower = new List<bool>();
		Event(GlitchEventType.GuitarHero);
		GuitarHeroEvent.OnStarPower += starPower.Add;
		while (GlitchManager.ActiveEvent != null) {
			// Picks the lowest note whose collider is still enabled.
			GuitarHeroNote note = Engine.SceneObjects.Select(g => g.GetComponent<GuitarHeroNote>()).Where(n => n != null && n.GetComponent<Collider>().enabled).OrderBy(n => n.transform.position.y).FirstOrDefault();
			if (note != null)
				Player.transform.position = note.transform.position;	// the player is under every note
			Harness.Wait(0.05f);
		}
		// Star power is expected to turn on once and then off once, when the event ends.
		Assert.Equal(new[] { true, false }, starPower);
		Assert.False(GuitarHeroEvent.IsStarPowerEnabled);
	}

	[Fact]
	public void MissileFliesAlongThePlayersRowAndEndsTheRound() {
		Event(GlitchEventType.Missile);
		Harness.Wait(4f);
		Assert.True(Player.IsDead);
		Assert.Null(GlitchManager.ActiveEvent);
	}

	[Fact]
	public void MushroomGrowsAndProtectsThePlayerForOneHit() {
		Event(GlitchEventType.Mushroom);
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(1, 4));
		Harness.Wait(2f);
		Assert.Equal(500, Score);
		Assert.Equal(1.9f, Player.transform.localScale.x, 3);
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(1f);
		Assert.Null(GlitchManager.ActiveEvent);
		Assert.False(Player.IsDead || Player.IsInvulnerable);
		Assert.Equal(1f, Player.transform.localScale.x);
	}

	[Fact]
	public void PacManGhostKilledThreeTimesByAnOverclockedPlayer() {
		Event(GlitchEventType.PacMan);
		GameObject ghost = Engine.Find("Blinky(Clone)");
		// Three rounds of waiting up to 20 s for the ghost to be active and hittable, then
		// overclocking and moving the player onto it.
		for (int i = 0; i < 3; i++) {
			Harness.WaitUntil(() => ghost.activeInHierarchy && ghost.GetComponent<Collider>().enabled, 20f);
			Player.ActivateOverclock();
			Player.transform.position = ghost.transform.position;	// the player runs into the ghost
			Harness.Wait(0.5f);
		}
		Assert.Null(GlitchManager.ActiveEvent);
		Assert.True(Unlocked("ACHIEVEMENT_ID_PACMAN") && !Player.IsDead);
	}

	[Fact]
	public void PongEndsAfterThreeLostBalls() {
		Event(GlitchEventType.Pong);
		Harness.Wait(28f);
		Assert.Null(GlitchManager.ActiveEvent);
		// The two scores together must add up to the three lost balls.
		Assert.Equal(3, int.Parse(Harness.Get<UILabel>("PongTopScore").text) + int.Parse(Harness.Get<UILabel>("PongBottomScore").text));
		Assert.True(Unlocked("ACHIEVEMENT_ID_PONG"));
	}

	[Fact]
	public void SnakeRunIntoByAnOverclockedPlayerDiesWithItsBody() {
		Event(GlitchEventType.Snake);
		Player.ActivateOverclock();
		Harness.Wait(2.5f);
		Assert.Null(GlitchManager.ActiveEvent);
		Assert.Equal(0, Count("Snake(Clone)") + Count("SnakeBody(Clone)"));
		Assert.True(Unlocked("ACHIEVEMENT_ID_SNAKE"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SonicRingsGiveTheSpeedBoostAtTheFifth() {
		Event(GlitchEventType.Sonic);
		Collect("SonicRing(Clone)", 4);
		// Four rings are not enough. The fifth one, collected next, must give the overclock.
		Assert.False(Player.IsOverclockActive);
		Collect("SonicRing(Clone)", 1);
		Assert.True(Player.IsOverclockActive && Unlocked("ACHIEVEMENT_ID_SONIC"));
		Harness.Wait(8f);
		Assert.Null(GlitchManager.ActiveEvent);
	}

	[Fact]
	public void SpaceInvadersDropARowAtTheEdgeLeavingADestroyFragment() {
		Event(GlitchEventType.SpaceInvaders);
		Harness.Wait(6f);
		// Six invaders, sorted by grid row, must sit three in row 6 and three in row 7.
		Assert.Equal(new[] { 6, 6, 6, 7, 7, 7 }, Engine.SceneObjects.Where(g => g.name == "Invader(Clone)").Select(g => WorldManager.Instance.PositionToGrid(g.transform.position).y).OrderBy(y => y));
		Assert.Contains(FragManager.Instance.ActiveFragments, f => f.Type == FragmentType.Destroy);
	}

	[Fact]
	public void ThwompBlocksLineTheOuterColumnsUntilTheEventTimesOut() {
		Event(GlitchEventType.Thwomp);
		Harness.Wait(3.5f);
		// The ordinal sort of "x,y" keys puts them in this order: eight blockers, on the odd rows
		// of columns 0 and 4.
		Assert.Equal(new[] { "0,1", "0,3", "0,5", "0,7", "4,1", "4,3", "4,5", "4,7" },
			EnemyManager.Instance.ActiveEnemies.Select(e => e.GridPosition.x + "," + e.GridPosition.y).OrderBy(s => s));
		Harness.Wait(9f);
		Assert.False(ThwompEvent.IsActive);
		Assert.True(Unlocked("ACHIEVEMENT_ID_THWOMP"));
	}

	[Fact]
	public void TriforceOfThreePiecesScoresAndClearsThePrograms() {
		Event(GlitchEventType.Triforce);
		Collect("TriforcePiece(Clone)", 3);
		Harness.Wait(4.5f);
		Assert.Null(GlitchManager.ActiveEvent);
		Assert.True(Score > 5000 && Unlocked("ACHIEVEMENT_ID_TRIFORCE"));
		Assert.Equal(4, GameManager.Instance.Metrics.ProgramsDestroyed);
	}

	// Missile and Snake after their mends: a missile that exploded no longer harms, a boxed-in snake waits.

	[Fact]
	public void MissileExplodedOnAProgramNoLongerHarmsThePlayerWhileItDespawns() {
		Event(GlitchEventType.Missile);
		// One blocker at each end of row 4, so the missile meets a program whichever way it flies.
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(0, 4));
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(4, 4));
		Harness.WaitUntil(() => GameManager.Instance.Metrics.ProgramsDestroyed > 0, 4f);
		// The player is moved onto the missile after it has hit a program, while it is still in
		// the scene.
		Player.transform.position = Engine.Find("Missile(Clone)").transform.position;
		Harness.Wait(0.3f);
		Assert.False(Player.IsDead);
	}

	[Fact]
	public void SnakeWithNoCellToGoToWaitsUntilOneFrees() {
		Event(GlitchEventType.Snake);
		// Moves the player to (2, 0), away from the one node that will be left free.
		Player.transform.position = WorldManager.Instance.GridToPosition(2, 0);
		// Every node taken but (2, 4), where the snake's head ends its first leg.
		List<Point2D> taken = new List<Point2D>();
		// 45 nodes less (2, 4) gives 44 occupied nodes.
		for (int x = 0; x < 5; x++)
			for (int y = 0; y < 9; y++)
				if (x != 2 || y != 4) taken.Add(new Point2D(x, y));
		WorldManager.Instance.AddOccupiedNodes(taken.ToArray());
		Transform head = Engine.Find("Snake(Clone)").transform;
		Harness.Wait(4f);
		// After four seconds the head is expected to still be on (2, 4), with nowhere to move.
		Assert.Equal(new Point2D(2, 4), WorldManager.Instance.PositionToGrid(head.position));
		WorldManager.Instance.RemoveOccupiedNodes(taken.ToArray());
		Harness.Wait(2f);
		// Once the nodes are free again, the head must have left (2, 4) within two seconds.
		Assert.NotEqual(new Point2D(2, 4), WorldManager.Instance.PositionToGrid(head.position));
		Assert.Empty(Engine.Exceptions);
	}
}
