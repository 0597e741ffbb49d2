/*
 * Holds the state of one round and the static events that the rest of the game listens to. Awake
 * keeps a single instance; Start hooks fragment, enemy and mission events and hides the object
 * until BeginGame. BeginGame resets score, multiplier, corruption, speed and metrics, loads the
 * level's difficulty and fires the change events; collected fragments and destroyed programs then
 * feed AddScore and EditCorruption. GameOver stops spawning, sends round analytics and fires
 * OnGameOver only after the end-of-frame screenshot, while ExitGame fires OnGameExit and hides the
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{
	public const int ITERATION_LEVELS = 32;

	#region Event Declarations

	/// <summary>
	/// Each event starts as an empty delegate, so it can be invoked without a null check even when
	/// nothing has subscribed.
	/// </summary>
	public static Action OnBeginGame = () => {};
	public static Action OnGameOver = () => {};
	public static Action OnGameExit = () => {};
	public static Action OnPause = () => {};
	public static Action OnResume = () => {};

	public static Action<int> OnScoreChanged = a => {};
	public static Action<int> OnMultiplierChanged = a => {};
	public static Action<float> OnCorruptionChanged = a => {};

	#endregion

	private static GameManager instance = null;

	private RoundInfo roundInfo;

	private DifficultyManager difficultyManager;

	private LevelDesigner infiniteLevelInfo;

	private IterationLevelTracker levelTracker;

	public ThePlayer Player;

	[SerializeField]
	public RenderTexture renderTex;
	
	public Texture2D Screenshot;

	private MetricsContainer metrics;
	/// <summary>
	/// Fractional multiplier: the whole part is the score factor and the fraction is the time left
	/// at that level.
	/// </summary>
	private float multiplier;
	private int lastMultiplierValue;
	/// <summary>
	/// Each flag records that its warning has been shown, so it is shown only once until corruption
	/// drops below the threshold again.
	/// </summary>
	private bool isCorruptionMid, isCorruptionHigh, isCorruptionCritical;
	private float corruption;
	private float globalSpeedMod;
	
	private int numMissions, numRounds;

	#region private

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			// Returning keeps a duplicate from replacing the existing instance.
			return;
		}

		instance = this;

		metrics = new MetricsContainer();
		
		levelTracker = GetComponent<IterationLevelTracker>();
		levelTracker.enabled = false;
		
		difficultyManager = GetComponent<DifficultyManager>();
		infiniteLevelInfo = GetComponent<LevelDesigner>();
		difficultyManager.LoadLevel(infiniteLevelInfo);
	}

	private void Start()
	{
		DontDestroyOnLoad(this);
		
		Fragment.OnCollect += OnFragmentCollect;
		Enemy.OnDestroyed += OnEnemyDestroyed;
		Mission.OnCompleted += OnMissionCompleted;
		OnCorruptionChanged += CorruptionChanged;

		// Hiding the object stops Update until BeginGame shows it again.
		gameObject.SetActive(false);
	}

	private void Update ()
	{
		if (multiplier > 1f)
		{
			// The whole part N decays at N divided by the time limit per second, so higher levels
			// run out faster: with a limit of 5 and multiplier 3.5, it loses 0.6 per second.
			multiplier -= Time.deltaTime / (difficultyManager.MULTIPLIER_TIME_LIMIT / Multiplier);
			// The UI timer gets only the fractional part, for example 0.5 for 3.5.
			UIManager.Instance.InGame.Multiplier.UpdateTimer(multiplier - Multiplier);

			// Listeners hear only changes to the whole part, not every frame of decay.
			if (lastMultiplierValue != Multiplier)
			{
				lastMultiplierValue = Multiplier;
				OnMultiplierChanged(Multiplier);
			}
		}

		if (CanSpawn)
			metrics.RoundTime += Time.deltaTime;
	}

	private void OnApplicationQuit()
	{
		GAManager.NewEvent("global:highscore:infinite", Core.Instance.SaveManager.GetHighscore(GameMode.Infinite));
		GAManager.NewEvent("global:highscore:iteration-levels", Core.Instance.SaveManager.GetLevelsCleared());
		GAManager.NewEvent("global:highscore:iteration-badges", Core.Instance.SaveManager.BadgesEarned);
		GAManager.NewEvent("global:total-time", Core.Instance.SaveManager.TotalTimePlayed);
		GAManager.NewEvent("global:longest-round", Core.Instance.SaveManager.LongestRound);
		GAManager.NewEvent("global:rounds-played", Core.Instance.SaveManager.TotalRoundsPlayed);
		GAManager.NewEvent("global:fragments-collected", Core.Instance.SaveManager.FragmentsCollected);
		GAManager.NewEvent("global:programs-destroyed", Core.Instance.SaveManager.ProgramsDestroyed);
		GAManager.NewEvent("global:missions-completed", Core.Instance.SaveManager.TotalMissionsCompleted);

		GAManager.NewEvent("session:lives-difference", LifeManager.Instance.GetLivesDifference());
		GAManager.NewEvent("session:rounds", numRounds);
		GAManager.NewEvent("session:missions", numMissions);

		GAManager.NewEvent("session:settings:sound", Core.Instance.SaveManager.IsSoundEnabled ? 1f : 0f);
		GAManager.NewEvent("session:settings:language", (float)Helpers.StringtoLanguageId(Localization.language));
		GAManager.NewEvent("session:settings:google-play", GPGManager.IsAuthenticated ? 1f : 0f);
	}

	private void OnFragmentCollect (Fragment fragment)
	{
		AddScore(fragment.ScoreValue, fragment.GridPosition);
		metrics.FragmentsCollected++;
		metrics.Experience += 10;
	}

	private void OnEnemyDestroyed (Enemy enemy)
	{
		AddScore(enemy.ScoreValue, enemy.transform.position);
		// Together with the 0.004 added in AddScore, each destroyed program raises corruption by
		// 0.02.
		EditCorruption(0.016f);
		metrics.ProgramsDestroyed++;
		metrics.Experience += 20;
	}

	private void OnMissionCompleted (MissionType type, int livesRewarded)
	{
		if (CanSpawn)
			UIManager.Instance.InGame.MessageBox.Show(Localization.Get("game_message_mission-complete"), MessageBoxType.Message);
		numMissions++;
	}

	private void CorruptionChanged(float newCorruption)
	{
		// Thresholds are checked from highest to lowest, and each lower one is checked only while
		// below the higher ones. A jump straight past critical shows only the critical message;
		// falling back between high and critical then shows the high message, because its flag is
		// still clear. A value exactly equal to a threshold changes no flag.
		if (!isCorruptionCritical && newCorruption > DifficultyManager.CORRUPTION_THRESHOLD_CRITICAL)
		{
			UIManager.Instance.InGame.MessageBox.Show(Localization.Get("game_message_corruptioncritical"), MessageBoxType.Error);
			isCorruptionCritical = true;
		}
		else if (newCorruption < DifficultyManager.CORRUPTION_THRESHOLD_CRITICAL)
		{
			isCorruptionCritical = false;
			if (!isCorruptionHigh && newCorruption > DifficultyManager.CORRUPTION_THRESHOLD_HIGH)
			{
				UIManager.Instance.InGame.MessageBox.Show(Localization.Get("game_message_corruptionhigh"), MessageBoxType.Warning);
				isCorruptionHigh = true;
			}
			else if (newCorruption < DifficultyManager.CORRUPTION_THRESHOLD_HIGH)
			{
				isCorruptionHigh = false;
				if (!isCorruptionMid && newCorruption > DifficultyManager.CORRUPTION_THRESHOLD_MID)
				{
					UIManager.Instance.InGame.MessageBox.Show(Localization.Get("game_message_corruptionmid"), MessageBoxType.Alert);
					isCorruptionMid = true;
				}
				else if (newCorruption < DifficultyManager.CORRUPTION_THRESHOLD_MID)
				{
					isCorruptionMid = false;
				}
			}
		}
	}
	#endregion

	#region publics
	public void Pause()
	{
		// The guards make each pause and resume event fire only on a real change; disabling the
		// component freezes multiplier decay and round time.
		if (!IsPaused)
		{
			IsPaused = true;
			enabled = false;
			OnPause();
		}
	}

	public void Resume()
	{
		if (IsPaused)
		{
			IsPaused = false;
			enabled = true;
			OnResume();
		}
	}

	public void BeginGame (RoundInfo mode)
	{
		gameObject.SetActive(true);
		enabled = true;
		
		// Spawning stays off after BeginGame; it must be turned on through CanSpawn elsewhere.
		CanSpawn = false;
		Resume ();
		multiplier = 1f;
		corruption = 0f;
		isCorruptionMid = isCorruptionHigh = isCorruptionCritical = false;
		GlobalSpeedModifier = 1f;
		metrics.ResetValues();
		
		roundInfo = mode;

		switch (roundInfo.GameMode)
		{
		case GameMode.Infinite:
			difficultyManager.LoadLevel(infiniteLevelInfo);
			break;

		case GameMode.Iteration:
			LevelContainer level = Core.Instance.SaveManager.Levels[CurrentRound.LevelNumber];
			// Counts an attempt on every start of an Iteration level, restarts included.
			level.Progress.AddAttempt();
			difficultyManager.LoadLevel(level.Info);
			break;
		}

		// Fired after all resets, so listeners read the fresh zero values.
		OnBeginGame();
		OnScoreChanged(metrics.Score);
		OnMultiplierChanged(Multiplier);
		OnCorruptionChanged(corruption);
	}

	public void GameOver(bool isPlayerAlive = false)
	{
		Player.GameOver(isPlayerAlive);
		Time.timeScale = 1f;
		CameraManager.Instance.FocusOn(Vector3.zero, 1f);
		CanSpawn = false;

		// Sent before the screenshot, so the analytics use the state at the moment of game over.
		SubmitRoundAnalytics();

		StartCoroutine(CR_TakeScreenshot());
		// Disabling the component stops Update, but a coroutine started on an active object keeps
		// running, so the screenshot still completes.
		enabled = false;
	}

	private void SubmitRoundAnalytics ()
	{
		numRounds++;

		string baseString = string.Empty;
		switch (CurrentRound.GameMode)
		{
		case GameMode.Infinite:
			baseString = "round:infinite:";
			break;

		case GameMode.Iteration:
			// D2 pads the level number to two digits, so level 7 becomes 07.
			baseString = "round:iteration:" + roundInfo.LevelNumber.ToString("D2") + ":";

			GAManager.NewEvent(baseString + "attempts", Core.Instance.SaveManager.Levels[roundInfo.LevelNumber].Progress.Attempts);
			GAManager.NewEvent(baseString + "medals", Core.Instance.SaveManager.Levels[roundInfo.LevelNumber].Progress.MedalsEarned);
			break;
		}

		GAManager.NewEvent(baseString + "score", metrics.Score);
		GAManager.NewEvent(baseString + "time", metrics.RoundTime);
		GAManager.NewEvent(baseString + "exp", metrics.Experience);
		GAManager.NewEvent(baseString + "corruption", corruption);
		GAManager.NewEvent(baseString + "fragments-collected", metrics.FragmentsCollected);
		GAManager.NewEvent(baseString + "programs-destroyed", metrics.ProgramsDestroyed);

		// The killed-by event is sent only when a killer was recorded.
		if (!string.IsNullOrEmpty(metrics.KilledBy))
			GAManager.NewEvent(baseString + "killed-by:" + metrics.KilledBy);
	}
	
	private IEnumerator CR_TakeScreenshot()
	{
		// Waiting for the end of the frame lets the frame finish rendering before the cameras are
		// redirected.
		yield return new WaitForEndOfFrame();
		
		CameraManager.Instance.Reset();
		Camera.main.targetTexture = renderTex;
		// The world camera renders first and the UI camera renders on top of it into the same
		// texture, so the screenshot includes the UI.
		Camera.main.Render();
		
		UICamera.mainCamera.targetTexture = renderTex;
		UICamera.mainCamera.Render();
		
		RenderTexture.active = renderTex;
		// ReadPixels copies from RenderTexture.active, set on the line above.
		Screenshot.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
		Screenshot.Apply();
		
		// Clearing the targets makes both cameras draw to the screen again.
		Camera.main.targetTexture = null;
		UICamera.mainCamera.targetTexture = null;
		RenderTexture.active = null;
		
		renderTex.Release();
		
		// OnGameOver fires only once the screenshot is taken.
		OnGameOver();
	}

	public void RestartGame()
	{
		BeginGame(roundInfo);
	}

	public void ExitGame()
	{
		Time.timeScale = 1f;
		CameraManager.Instance.FocusOn(Vector3.zero, 1f);
		
		OnGameExit();
		gameObject.SetActive(false);
	}

	public void EditCorruption (float deltaAmount)
	{
		// While the player's halt is active, corruption can't change in either direction.
		if (Player.IsHaltActive)
			return;
		
		else
		{
			// The upper cap is 1.01 and there is no lower bound here.
			corruption = Mathf.Min(1.01f, corruption + deltaAmount);
			
			if (corruption > metrics.MaxCorruption)
				metrics.MaxCorruption = corruption;
			
			OnCorruptionChanged(corruption);
		}
	}

	public void Defrag()
	{
		// The cut grows with corruption, from 0.04 at zero to 0.1 at one: at 0.5 it removes 0.07,
		// leaving 0.43. The result never goes below zero.
		corruption = Mathf.Max(0.0f, corruption - Mathf.Lerp (0.04f, 0.1f, corruption));
		GlitchManager.Instance.StopActiveGlitches();
		OnCorruptionChanged(corruption);
	}

	public void AddScore (int scoreToAdd, Point2D gridPosition)
	{
		AddScore (scoreToAdd, WorldManager.Instance.GridToPosition(gridPosition));
	}

	public void AddScore (int scoreToAdd, Vector3 position)
	{
		// The gain and corruption are applied before scaling, so this score already uses the
		// raised multiplier: 10 points at 2.9 with a gain of 0.2 gives 3.1, a factor of 3 and 30
		// points.
		AddToMultiplier (difficultyManager.MULTIPLIER_GAIN_VALUE);
		EditCorruption (0.004f);

		scoreToAdd *= Multiplier;

		metrics.Score += scoreToAdd;
		OnScoreChanged(metrics.Score);
		
		if (Multiplier > 2)
			CameraManager.Instance.Shake(0.12f * (Mathf.Min((float)Multiplier, 8f) / 1.5f - 2f), true);
		
		// Each score speeds the game up, within the limits set in GlobalSpeedModifier.
		GlobalSpeedModifier += difficultyManager.SPEED_INCREASE_ON_COLLECT;
		UIManager.Instance.InGame.ShowCollectText(scoreToAdd, position, Multiplier);
	}

	public void AddToMultiplier (float gain)
	{
		multiplier = Mathf.Min (difficultyManager.MULTIPLIER_CAP, multiplier + gain);
		// Stored truncated, so 3.9 counts as 3.
		metrics.HighestMultiplier = Mathf.Max(metrics.HighestMultiplier, (int)multiplier);
	}

	public Texture2D CaptureScreenshot()
	{
		Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		// Reads from the active render texture, or from the screen when none is active, and
		// returns a new texture owned by the caller.
		texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		texture.Apply();
		
		return texture;
	}
	#endregion

	#region properties
	public static GameManager Instance { get { return instance; } }
	public bool CanSpawn { get; set; }
	public bool IsPaused { get; private set; }
	public RoundInfo CurrentRound { get { return roundInfo; } }
	public float Corruption { get { return corruption; } }

	/// <summary>
	/// Truncated and never below 1, so 0.5 gives 1 and 3.9 gives 3.
	/// </summary>
	public int Multiplier { get { return (int)Math.Max(1f, multiplier); } }
	public float GlobalSpeedModifier
	{
		get { return globalSpeedMod; }
		// Clamped to the range 0.01 to 2.5.
		set { globalSpeedMod = Mathf.Clamp(value, 0.01f, 2.5f); }
	}
	
	public MetricsContainer Metrics { get { return metrics; } }
	public DifficultyManager Difficulty { get { return difficultyManager; } }
	#endregion
}
