using UnityEngine;
using Xunit;

/// <summary>Each of the seven fragments does its own effect when the player collects it.</summary>
public class FragmentTests {
	/// <summary>Spawns a fragment (after its node warning) on the node the player waits on, which collects it.</summary>
	static void Collect(FragmentType type) {
		FragManager.Instance.Spawn(type, GameManager.Instance.Player.GridPosition);
		Harness.Wait(0.7f);
	}

	[Fact]
	public void AddGivesScoreMultiplierAndXp() {
		GameManager gm = Round.Begin();
		Collect(FragmentType.Add);
		Assert.Equal(100, gm.Metrics.Score);
		Collect(FragmentType.Add);
		// The second collect is scored after the multiplier rose to 2.
		Assert.Equal(300, gm.Metrics.Score);
		Assert.Equal("2X", Harness.Get<UILabel>("MultiplierText").text);
		Assert.Equal(2, gm.Metrics.FragmentsCollected);
		Assert.Equal(20u, gm.Metrics.Experience);
		Assert.Equal(0.008f, gm.Corruption, 4);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ChaosInvertsControlsTriggersAGlitchAndCorruptsThenDefragUndoesIt() {
		GameManager gm = Round.Begin();
		Collect(FragmentType.Chaos);
		Assert.Equal(0.104f, gm.Corruption, 4);
		Harness.Wait(1f);
		Assert.True(Engine.Find("DivideByZero").activeSelf);
		Harness.Key(KeyCode.RightArrow);
		Harness.Wait(0.2f);
		Assert.True(gm.Player.Position.x < WorldManager.Instance.CenterNode.Position.x);
		// The player runs left along its row, wrapping, and passes the defrag.
		FragManager.Instance.Spawn(FragmentType.Defrag, new Point2D(0, 4), 10f);
		for (int i = 0; i < 60 && gm.Metrics.FragmentsCollected < 2; i++) Harness.Wait(0.1f);
		// Defrag takes Lerp(0.04, 0.1, corruption) off, then the collect adds 0.004.
		Assert.Equal(0.104f - Mathf.Lerp(0.04f, 0.1f, 0.104f) + 0.004f, gm.Corruption, 4);
		Assert.False(Engine.Find("DivideByZero").activeSelf);
		// Controls are no longer inverted: right turns the player back.
		Harness.Wait(0.1f);
		Vector3 before = gm.Player.Position;
		Harness.Key(KeyCode.RightArrow);
		Harness.Wait(0.1f);
		Assert.True(gm.Player.Position.x > before.x);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void DestroyKillsProgramsWithinTwoNodes() {
		GameManager gm = Round.Begin();
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(0, 2));
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(4, 7));
		Harness.Wait(1.2f);
		Collect(FragmentType.Destroy);
		Assert.Equal(1, gm.Metrics.ProgramsDestroyed);
		Enemy left = Assert.Single(EnemyManager.Instance.ActiveEnemies);
		Assert.Equal(new Point2D(4, 7), left.GridPosition);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HaltStopsProgramSpawnsAndCorruption() {
		GameManager gm = Round.Begin();
		Collect(FragmentType.Halt);
		Assert.True(gm.Player.IsHaltActive);
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(6f);
		Assert.Empty(EnemyManager.Instance.ActiveEnemies);
		gm.EditCorruption(0.3f);
		Assert.Equal(0f, gm.Corruption);
		Harness.Wait(1.5f);
		Assert.False(gm.Player.IsHaltActive);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(FragmentType.Hide, false)]
	[InlineData(FragmentType.Overclock, true)]
	public void HideAndOverclockLetThePlayerThroughAProgramOverclockFastAndKilling(FragmentType type, bool overclock) {
		GameManager gm = Round.Begin();
		Mission mission = MissionManager.Instance.ActiveMissions[0] = Mission.LoadFromString("m:0:1:2:0:10:0:0:" + (int)type + ":-1.00:False");
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(1, 4));
		Harness.Wait(1f);
		Collect(type);
		Assert.Equal(0.1f, mission.GetProgress());
		Harness.Wait(0.5f);
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(0.2f);
		// At base speed the player covers about 110 units here.
		Assert.Equal(overclock, gm.Player.Position.x < -160f);
		Harness.Wait(1f);
		Assert.False(gm.Player.IsDead);
		Assert.Equal(overclock, gm.Metrics.ProgramsDestroyed > 0);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void HideCollectedWhileAProgramSlowsTimeBringsTimeBack() {
		GameManager gm = Round.Begin();
		EnemyManager.Instance.Spawn(EnemyType.Block, new Vector2(0, 4));
		Harness.Wait(1f);
		gm.Player.transform.position = WorldManager.Instance.GridToPosition(1, 4);	// beside the program
		Harness.Wait(0.1f);
		Assert.True(Time.timeScale < 1f);
		FragManager.Instance.Spawn(FragmentType.Hide, gm.Player.GridPosition);
		Harness.WaitUntil(() => gm.Player.IsHideActive, 5f);
		Assert.Equal(1f, Time.timeScale);
	}
}
