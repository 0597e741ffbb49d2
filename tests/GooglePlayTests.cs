/*
 * Checks the Google Play services layer through the GooglePlayManager and
 * GooglePlaySavedGamesManager singletons. ServicesRound begins an Infinite round with a key press
 * and later drags to the exit page. The tests then read sign-in, the leaderboard best and rank
 * labels, achievement steps and updates, and whether the "gltch.sav" snapshot is written or merged
 * at start.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Round steps for the services tests: an Infinite round begun from the menu with a first move, and the drag down that leaves the in-game view.</summary>
static class ServicesRound {
	public static void Begin() {
		Harness.PlayInfinite();
		// The round waits for its first key, so this press is what starts play.
		Harness.Key(KeyCode.LeftArrow);
	}

	/// <summary>Drags the in-game view down to its exit page.</summary>
	public static void DragDown() {
		Harness.Drag("ScrollManager", new Vector2(0f, 2000f), 10);
		// After the drag, 1.5 s pass before callers read the exit page.
		Harness.Wait(1.5f);
	}
}

/// <summary>Sign-in at start, scores submitted and ranked, achievements from play, the cloud save written and a newer one merged.</summary>
public class GooglePlayTests {
	const string Board = "<INFINITE_LEADERBOARD_ID>";
	static GooglePlayManager Games { get { return SA_Singleton<GooglePlayManager>.instance; } }
	static GooglePlaySavedGamesManager Saves { get { return SA_Singleton<GooglePlaySavedGamesManager>.instance; } }

	[Fact]
	public void SignsInSubmitsAndRanksScoreUnlocksAchievementsAndSavesToCloud() {
		Harness.Start();
		Harness.Wait(1f);
		Assert.True(GPGManager.IsAuthenticated);
		// No snapshot exists before play, and one named "gltch.sav" exists right after the round
		// begins.
		Assert.Empty(Saves.Snapshots);
		ServicesRound.Begin();
		Assert.True(Saves.Snapshots.ContainsKey("gltch.sav"));
		GameManager.Instance.AddScore(500, Vector3.zero);
		GameManager.Instance.GameOver();
		Harness.Wait(3f);
		long score = GameManager.Instance.Metrics.Score;
		Assert.True(score > 0);
		// The score in the round's metrics must be the leaderboard best, and the basic achievement
		// must have taken exactly one step.
		Assert.Equal(score, Games.GetLeaderBoard(Board).best);
		Assert.Equal(1, Games.GetAchievement("YOUR_ACHIEVEMENT_ID_BASIC_1").currentSteps);

		ServicesRound.DragDown();
		Assert.False(UIManager.Instance.IsInGame);
		foreach (string span in new[] { "allTime", "thisWeek", "today" }) {
			Assert.Equal(score.ToString(), Harness.Get<UILabel>("Infinite" + span + "Score").text);
			Assert.Equal("1", Harness.Get<UILabel>("Infinite" + span + "Rank").text);
		}
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AchievementIsUnlockedOnceOnly() {
		Harness.Start();
		Harness.Wait(1f);
		List<string> updates = new List<string>();
		GooglePlayManager.ActionAchievementUpdated += r => updates.Add(r.achievementId);
		// A lifetime score this high reaches the score achievement at the first game over. Over
		// two rounds it must report its unlock once, while the basic achievement reports an update
		// on each round.
		Core.Instance.SaveManager.LifetimeScore = 2e9f;
		for (int round = 0; round < 2; round++) {
			ServicesRound.Begin();
			GameManager.Instance.GameOver();
			Harness.Wait(3f);
			ServicesRound.DragDown();
		}
		Assert.Equal(GPAchievementState.STATE_UNLOCKED, Games.GetAchievement("YOUR_ACHIEVEMENT_ID_SCORE_1").state);
		Assert.Single(updates, "YOUR_ACHIEVEMENT_ID_SCORE_1");
		Assert.Equal(2, updates.FindAll(id => id == "YOUR_ACHIEVEMENT_ID_BASIC_1").Count);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(1000f, true)]
	[InlineData(0f, false)]
	public void CloudSaveWithMoreTimePlayedIsMerged(float cloudTime, bool merged) {
		Harness.Start();
		// The cloud copy is built from the local save's own bytes, so it differs only in time
		// played and fragments.
		Common.Save.SaveManager cloud = Common.Save.SaveManager.FromBytes(Core.Instance.SaveManager.ToBytes());
		cloud.TotalTimePlayed = cloudTime;
		cloud.FragmentsCollected = 42;
		GP_Snapshot snapshot = new GP_Snapshot { bytes = cloud.ToBytes() };
		snapshot.meta.Title = "gltch.sav";
		// The meta time is in milliseconds: 1000 s gives 1,000,000. That cloud copy is merged and
		// shows the modal, while 0 s is not taken.
		snapshot.meta.TotalPlayedTime = (long)(cloudTime * 1000);
		Saves.Snapshots["gltch.sav"] = snapshot;
		Harness.Wait(4f);
		Assert.Equal(merged ? 42 : 0, Core.Instance.SaveManager.FragmentsCollected);
		Assert.Equal(merged, UIManager.Instance.CloudSaveModal.IsActive);
		Assert.Equal(merged ? "42" : "0", Harness.Get<UILabel>("FragmentsCollected").text);
		Assert.Empty(Engine.Exceptions);
	}
}
