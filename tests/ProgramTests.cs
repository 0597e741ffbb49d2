using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Block, Search and Hunt programs spawn after a warning, move by their rules, despawn, and count when killed.</summary>
public class ProgramTests {
	/// <summary>Spawns a program and waits out its node warning.</summary>
	static Enemy Spawn(EnemyType type, int x, int y) {
		EnemyManager.Instance.Spawn(type, new Vector2(x, y));
		Harness.Wait(0.6f);
		return EnemyManager.Instance.ActiveEnemies.Last(e => e.Type == type);
	}

	[Fact]
	public void KilledProgramsOfEachTypeCountForScoreXpAndCorruption() {
		GameManager gm = Round.Begin();
		Spawn(EnemyType.Block, 0, 0);
		Spawn(EnemyType.Search, 4, 8);
		Spawn(EnemyType.Hunt, 0, 8);
		foreach (Enemy e in EnemyManager.Instance.ActiveEnemies.ToList()) e.Kill();
		// 200 x1, then 300 x2 and 400 x3 as each kill raises the multiplier first.
		Assert.Equal(2000, gm.Metrics.Score);
		Assert.Equal(3, gm.Metrics.ProgramsDestroyed);
		Assert.Equal(60u, gm.Metrics.Experience);
		Assert.Equal(0.06f, gm.Corruption, 4);
		Assert.Empty(EnemyManager.Instance.ActiveEnemies);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BlockWarnsOnItsNodeStaysAndTimesOut() {
		GameManager gm = Round.Begin();
		SpriteRenderer node = WorldManager.Instance.GetNode(4, 8).Node.GetComponent<SpriteRenderer>();
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(4, 8));
		Engine.Step();
		Assert.Equal(Enemy.GetActionColour(EnemyType.Block), node.color);
		Harness.Wait(0.6f);
		Assert.Equal(WorldManager.Instance.NodeBaseColor, node.color);
		Enemy block = Assert.Single(EnemyManager.Instance.ActiveEnemies);
		// Its life is 5.2 s x 0.8..1.2 x 1.8 at the round's start: 7.5 to 11.2 s.
		Harness.Wait(7f);
		Assert.Equal(EnemyState.Active, block.State);
		Assert.Equal(new Point2D(4, 8), block.GridPosition);
		Harness.Wait(6f);
		Assert.False(block.IsSpawned);
		Assert.Equal(0, gm.Metrics.ProgramsDestroyed);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void SearcherWalksThreeRandomStraightLegsThenDespawns() {
		GameManager gm = Round.Begin();
		Vector2[] all = { new Vector2(1, 0), new Vector2(0, 1), new Vector2(-1, 0), new Vector2(0, -1) };
		int lastOptionTaken = 0;
		foreach (Point2D start in new[] { new Point2D(0, 0), new Point2D(4, 0), new Point2D(0, 8), new Point2D(4, 8) }) {
			Enemy searcher = Spawn(EnemyType.Search, start.x, start.y);
			TweenPosition tween = searcher.GetComponent<TweenPosition>();
			List<Point2D> path = new List<Point2D> { start };
			for (int f = 0; f < 600 && searcher.IsSpawned; f++) {
				// The waiting player keeps collecting Hide, so a leg through its node does not end the round.
				if (f % 120 == 0) FragManager.Instance.Spawn(FragmentType.Hide, gm.Player.GridPosition);
				Engine.Step();
				Point2D to = WorldManager.Instance.PositionToGrid(tween.to);
				if (searcher.IsSpawned && to != path.Last()) path.Add(to);
			}
			Assert.False(searcher.IsSpawned);
			Assert.Equal(4, path.Count);
			Vector2 last = Vector2.zero;
			for (int i = 1; i < path.Count; i++) {
				Vector2 leg = (Vector2)(path[i] - path[i - 1]);
				Assert.True(leg.x == 0f || leg.y == 0f);
				Assert.InRange(leg.magnitude, 1f, 3f);
				Vector2 dir = leg / leg.magnitude;
				if (i > 1) {
					// Then any direction off the last leg's line that stays on the grid may be drawn.
					List<Vector2> options = all.Where(d => d != last && d != -last && WorldManager.Instance.IsValidGridIndex((Vector2)path[i - 1] + d)).ToList();
					Assert.Contains(dir, options);
					if (options.Count > 1 && dir == options.Last()) lastOptionTaken++;
				}
				last = dir;
			}
		}
		Assert.True(lastOptionTaken > 0);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HunterPathsAroundBlocksToFragmentsAndEatsFourThenLeaves() {
		GameManager gm = Round.Begin();
		Spawn(EnemyType.Block, 4, 1);
		for (int y = 2; y <= 8; y += 2) FragManager.Instance.Spawn(FragmentType.Add, new Point2D(4, y), 30f);
		Enemy hunter = Spawn(EnemyType.Hunt, 4, 0);
		List<Point2D> path = new List<Point2D> { hunter.GridPosition };
		for (int f = 0; f < 750 && hunter.IsSpawned; f++) {
			Engine.Step();
			if (hunter.IsSpawned && hunter.GridPosition != path.Last()) path.Add(hunter.GridPosition);
		}
		// The shortest way round the block, then up the column eating each fragment.
		Assert.Equal(new[] { new Point2D(4, 0), new Point2D(3, 0), new Point2D(3, 1), new Point2D(3, 2), new Point2D(4, 2) }, path.Take(5));
		Assert.False(hunter.IsSpawned);
		Assert.Empty(FragManager.Instance.ActiveFragments);
		Assert.Equal(0, gm.Metrics.Score);
		Assert.Empty(Engine.Exceptions);
	}
}
