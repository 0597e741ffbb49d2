/*
 * Turns game events into achievement progress sent to GPGManager. While enabled, the component
 * listens to static events from the game, level, experience and mission systems. At game over it
 * adds the finished run's counts to incremental achievements and unlocks the one-off achievements
 * whose conditions hold, while level, level-up and mission events each add one step to a group of
 * achievements.
 */
using UnityEngine;

public class AchievementTracker : MonoBehaviour {
	
	/// <summary>
	/// Every handler attached here is detached in OnDisable as an exact pair, so a disabled tracker
	/// gets no further calls from these static events.
	/// </summary>
	void OnEnable () {
		GameManager.OnGameOver += OnGameOver;
		LevelProgress.OnLevelComplete += OnLevelComplete;
		LevelProgress.OnLevelCleared += OnLevelCleared;
		ExpManager.OnLevelUp += OnLevelUp;
		Mission.OnCompleted += OnMissionCompleted;
	}
	
	void OnDisable () {
		GameManager.OnGameOver -= OnGameOver;
		LevelProgress.OnLevelComplete -= OnLevelComplete;
		LevelProgress.OnLevelCleared -= OnLevelCleared;
		ExpManager.OnLevelUp -= OnLevelUp;
		Mission.OnCompleted -= OnMissionCompleted;
	}

	void OnGameOver () {
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_BASIC_1", 1);
		// The run's full fragment count is added to each of three achievements, so a run with 40
		// fragments advances every one of them by 40.
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_FRAGMENTS_1", GameManager.Instance.Metrics.FragmentsCollected);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_FRAGMENTS_3", GameManager.Instance.Metrics.FragmentsCollected);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_FRAGMENTS_5", GameManager.Instance.Metrics.FragmentsCollected);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_PROGRAMS_1", GameManager.Instance.Metrics.ProgramsDestroyed);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_PROGRAMS_5", GameManager.Instance.Metrics.ProgramsDestroyed);

		// Only Infinite rounds whose RoundTime exceeds 120 qualify.
		if(GameManager.Instance.CurrentRound.GameMode == GameMode.Infinite && GameManager.Instance.Metrics.RoundTime > 120)
			GPGManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_TIME_1_2");

		// This reads the saved lifetime total, not this run's score, so it can unlock at the end
		// of any game once the cumulative score passes 1,000,000,000.
		if(Core.Instance.SaveManager.LifetimeScore > 1000000000)
			GPGManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_SCORE_1");

		if(GameManager.Instance.Metrics.MaxCorruption > 0.98f)
			GPGManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_GLITCH_5");
	}

	void OnLevelComplete() {
		GPGManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID_LEVELS_1");
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_LEVELS_3", 1);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_LEVELS_5", 1);
	}
	
	void OnLevelCleared () {
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_LEVELS_1_2", 1);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_LEVELS_2_2", 1);
	}
	
	void OnLevelUp(int level) {
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_BASIC_1_2", 1);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_BASIC_2_2", 1);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_BASIC_3_2", 1);
	}

	void OnMissionCompleted(MissionType type, int livesRewarded) {
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_MISSIONS_1_1", 1);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_MISSIONS_1_2", 1);
		GPGManager.IncrementAchievement("YOUR_ACHIEVEMENT_ID_MISSIONS_1_3", 1);
	}
}
