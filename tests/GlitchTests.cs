/*
 * Runs glitches in a still Infinite round set up by Round, starting them through
 * GlitchManager.TriggerGlitch, by a weighted pick or by type, and then reading their traces in the
 * scene: active flags, the dead-pixels material, the camera, the time scale and the pause state.
 * Effect maps each glitch type to one such check, and the duration test calls it twice: once while
 * the glitch should run and once after it should have ended. Each test starts from Harness.Start,
 * so the static state from an earlier test is not carried over.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Glitches brought on by GlitchManager.TriggerGlitch in an Infinite round, and the dead-pixels overlay.</summary>
public class GlitchTests {
	/// <summary>A fresh game at that player level (what it unlocks unlocked) in a still Infinite round.</summary>
	internal static void Round(int level) {
		// The player reaches the level by gaining exactly GetExpForLevel(level) experience before
		// the round begins, so that level's glitches count as unlocked; no key is pressed, so the
		// round stays waiting for its first move.
		Harness.Start();
		ExpManager.Instance.GainExperience(ExpManager.Instance.GetExpForLevel(level));
		Harness.PlayInfinite();
		Harness.Wait(2f);
	}

	static bool On(string name) => Engine.Find(name).activeSelf;
	/// <summary>
	/// A null component reads as false rather than throwing, so Effect reports no effect when no
	/// enemy exists; First throws if the child is missing.
	/// </summary>
	static bool On(Component c, string child) => c != null && c.transform.Cast<Transform>().First(t => t.name == child).gameObject.activeSelf;
	static Material Pixels => Harness.Get<SpriteRenderer>("DeadPixels").material;

	[Fact]
	public void WeightedPickBeginsAnUnlockedGlitchThatEndsAndDeadPixelsFollow() {
		Round(0);
		GameManager.Instance.EditCorruption(0.3f);
		// Corruption set through GameManager shows up at once as the shader's _Corruption value.
		Assert.Equal(0.3f, Pixels.GetFloat("_Corruption"));
		// The noise offset is read before the trigger, because starting a glitch must move it.
		Vector2 noise = Pixels.GetTextureOffset("_NoiseTexture");
		GlitchManager.Instance.TriggerGlitch();
		Assert.NotEqual(noise, Pixels.GetTextureOffset("_NoiseTexture"));
		// Every test here waits 1.1 s after a trigger before it expects the glitch object to be
		// active.
		Harness.Wait(1.1f);
		Vector3 at = Engine.Find("DivideByZero").transform.localPosition;
		// The position must be grid-aligned: converting it to a grid cell and back leaves it
		// unchanged.
		Assert.True(On("DivideByZero") && at == WorldManager.Instance.GridToPosition(WorldManager.Instance.PositionToGrid(at)));
		Harness.WaitUntil(() => !On("DivideByZero"), 120f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PickIsAmongUnlockedTypesOnly() {
		// At level 1, ten picks with StopActiveGlitches between them must show both unlocked types
		// and nothing else.
		Round(1);
		HashSet<string> seen = new HashSet<string>();
		for (int i = 0; i < 10; i++) {
			GlitchManager.Instance.TriggerGlitch();
			Harness.Wait(1.1f);
			seen.UnionWith(Engine.Find("Glitches").transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
			GlitchManager.Instance.StopActiveGlitches();
		}
		Assert.Equal(new[] { "DivideByZero", "PlayerRGB" }, seen.OrderBy(s => s));
	}

	[Theory]
	[InlineData(GlitchType.BlankScreen, 3f)]
	[InlineData(GlitchType.EnemyChips, 6f)]
	[InlineData(GlitchType.EnemyRGB, 6f)]
	[InlineData(GlitchType.GridDestruction, 5f)]
	[InlineData(GlitchType.PlayerChips, 6f)]
	[InlineData(GlitchType.PlayerRGB, 6f)]
	[InlineData(GlitchType.PlayerTrail, 6f)]
	[InlineData(GlitchType.ScreenGrab, 5f)]
	[InlineData(GlitchType.TimeWarping, 2f)]
	public void GlitchDoesItsEffectForItsDuration(GlitchType type, float duration) {
		// Level 20 unlocks every type listed above, and the Block enemy gives the enemy glitches a
		// target.
		Round(20);
		EnemyManager.Instance.Spawn(EnemyType.Block);
		Harness.Wait(1f);
		GlitchManager.Instance.TriggerGlitch(type);
		// The effect is checked 1.5 s after the trigger and again after the duration, so each
		// glitch must end within duration plus 1.5 s.
		Harness.Wait(1.5f);
		Assert.True(Effect(type));
		Harness.Wait(duration);
		Assert.False(Effect(type));
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// The default branch covers TimeWarping, the only other type in the data, which pauses the
	/// game and shows RedRing.
	/// </summary>
	static bool Effect(GlitchType type) {
		ThePlayer p = GameManager.Instance.Player;
		Enemy e = EnemyManager.Instance.ActiveEnemies.FirstOrDefault();
		switch (type) {
		// The screen is blanked by pulling the camera's far clip plane in below 1.
		case GlitchType.BlankScreen: return Camera.main.farClipPlane < 1f;
		case GlitchType.EnemyChips: return On(e, "ChippyGlitch");
		case GlitchType.EnemyRGB: return On(e, "RGBGlitch");
		case GlitchType.GridDestruction: return Engine.SceneObjects.Any(g => g.name.StartsWith("BrokenConnection") && g.activeSelf);
		case GlitchType.PlayerChips: return On(p, "ChippyGlitch");
		case GlitchType.PlayerRGB: return On(p, "RGBGlitch");
		case GlitchType.PlayerTrail: return p.GetComponent<Animator>().GetBool("isGlitchTrail");
		case GlitchType.ScreenGrab: return On("ScreenGrabTexture") && Harness.Get<UITexture>("ScreenGrabTexture").mainTexture != null;
		default: return GameManager.Instance.IsPaused && On("RedRing");
		}
	}

	[Fact]
	public void DivideByZeroFormsTakeTheirPlacesAndSlowTimeNearThePlayer() {
		Round(20);
		// Six triggers in a row must still leave the collection, the set and the black hole in one
		// consistent state.
		for (int i = 0; i < 6; i++)
			GlitchManager.Instance.TriggerGlitch(GlitchType.DivideByZero);
		Harness.Wait(1.1f);
		Transform set = Engine.Find("DivideByZeroCollection").transform;
		Assert.True(On("DivideByZero") && On("DivideByZeroCollection") && On("BlackHole"));
		Assert.Equal(WorldManager.Instance.CenterNode.Position, set.localPosition);
		Assert.Contains(set.Cast<Transform>(), t => t.gameObject.activeSelf);
		Assert.Equal(30f, Engine.Find("BlackHole").transform.localPosition.z);
		Assert.True(Time.timeScale < 0.5f);
		GlitchManager.Instance.StopActiveGlitches();
		// StopActiveGlitches turns all three objects off without waiting for a frame.
		Assert.False(On("DivideByZero") || On("DivideByZeroCollection") || On("BlackHole"));

		// A black hole that ended on its lifetime lives its whole duration when begun again.
		BlackHoleGlitch hole = Harness.Get<BlackHoleGlitch>("BlackHole");
		// The first Begin runs until its lifetime ends (up to 160 s); 2 s after the second Begin,
		// the hole must still be on, so its lifetime starts again.
		hole.Begin();
		Harness.WaitUntil(() => !On("BlackHole"), 160f);
		hole.Begin();
		Harness.Wait(2f);
		Assert.True(On("BlackHole"));

		// Begun again while its tween runs, it outlives the tween's old finish.
		TweenPosition tween = hole.GetComponent<TweenPosition>();
		Harness.WaitUntil(() => tween.enabled, 30f);
		// A Begin while the tween runs must keep the hole on past the point where that tween
		// finishes.
		hole.Begin();
		Harness.WaitUntil(() => !tween.enabled, 160f);
		Assert.True(On("BlackHole"));
	}

	[Fact]
	public void BlankScreenBegunAgainWhileBlankGivesTheFarPlaneBack() {
		Round(20);
		GlitchManager.Instance.TriggerGlitch(GlitchType.BlankScreen);
		Harness.Wait(1.5f);
		// The second trigger arrives while the screen is blank, yet the far plane must come back
		// to 2000 and not stay at the shrunk value.
		GlitchManager.Instance.TriggerGlitch(GlitchType.BlankScreen);
		Harness.Wait(5f);
		Assert.False(On("BlankScreen"));
		Assert.Equal(2000f, Camera.main.farClipPlane);
	}

	[Fact]
	public void IsLockedFollowsTheLevelAndDestroyedGlitchesAndEventsAreNotBegun() {
		Round(8);
		// At level 8, DivideByZero and FrameRate are unlocked and GridDestruction is not.
		Assert.Equal(new[] { false, false, true }, new[] { "DivideByZero", "FrameRate", "GridDestruction" }.Select(n => Engine.Find(n).GetComponent<Glitch>().IsLocked));
		// As after a scene reload: the old PlayerRGB is gone, and a new Portals event stands in for the old one.
		GameObject portals = Engine.Find("Portals");
		GameObject newPortals = (GameObject)Object.Instantiate(portals, portals.transform.parent);
		newPortals.SetActive(true);
		Object.Destroy(Engine.Find("PlayerRGB"));
		Object.Destroy(portals);
		// Destroy takes effect at the end of a frame, so one step is needed before triggering.
		Engine.Step();
		GlitchManager.Instance.TriggerGlitch(GlitchType.PlayerRGB);
		GlitchManager.Instance.TriggerEvent(GlitchEventType.Portal);
		Harness.Wait(3.1f);
		Assert.False(On(GameManager.Instance.Player, "RGBGlitch"));
		// The destroyed PlayerRGB must not start, and the Portal event must resolve to the new
		// copy.
		Assert.Equal(newPortals, GlitchManager.ActiveEvent.gameObject);
	}

	[Fact]
	public void FrameRatePulsesPutThePlayerBack() {
		Round(20);
		List<Vector3> at = new List<Vector3>();
		// Each pulse records the player's position; all seven pulses in 4.5 s must find the same
		// spot, and the player has moved on once the glitch ends.
		FrameRateGlitch.OnPulse += i => at.Add(GameManager.Instance.Player.Position);
		Harness.Key(KeyCode.LeftArrow);
		Harness.Wait(0.5f);
		GlitchManager.Instance.TriggerGlitch(GlitchType.FrameRate);
		Harness.Wait(4.5f);
		Assert.Equal(7, at.Count);
		Assert.All(at, v => Assert.Equal(at[0], v));
		Assert.False(On("FrameRate"));
		Assert.NotEqual(at[0], GameManager.Instance.Player.Position);
	}

	[Fact]
	public void TapToDismissStaysUntilAPopupButtonIsTapped() {
		Round(20);
		GlitchManager.Instance.TriggerGlitch(GlitchType.TapToDismiss);
		Harness.Wait(10f);
		Assert.True(On("TapToDismissPopup"));
		Assert.Contains(Harness.Get<UILabel>("PopupTitle").text, new[] { "Update available", "Sticky keys", "License agreement" });
		Harness.Click("PopupAcceptButton");
		Harness.Wait(1f);
		Assert.False(On("TapToDismissPopup") || On("TapToDismiss"));
	}

	[Fact]
	public void PopupShownAgainWhileHidingStaysAndADestroyedOneLetsGoOfBeginGame() {
		Harness.Start();
		TapToDismissPopup popup = Harness.Get<TapToDismissPopup>("TapToDismissPopup");
		// With 0.5 s clips, Show comes 0.2 s into the hide clip, so the end of that clip must not
		// switch the popup off.
		popup.showAnim.length = popup.hideAnim.length = 0.5f;
		popup.Show(Vector3.zero);
		Harness.Wait(1f);
		popup.Hide();
		Harness.Wait(0.2f);
		popup.Show(Vector3.zero);	// the hide clip has not ended yet
		Harness.Wait(1f);
		Assert.True(On("TapToDismissPopup"));

		Object.Destroy(popup.gameObject);
		Engine.Step();
		// Destroying the popup must also remove its handler from GameManager.OnBeginGame.
		Assert.False(Harness.Subscribed(typeof(GameManager), "OnBeginGame", popup));
	}
}
