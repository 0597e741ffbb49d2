/*
 * Drives the game-over screen. GameOver takes the round's metrics, shows the module for the
 * round's mode, and writes totals and capped experience to the save. When the module reports it
 * has finished, OnModuleFinished stops and tags the Everyplay recording. CR_ModuleFinished then
 * shows the mission, level-up and out-of-lives modals one after another, each waiting for the
 * previous to close. CR_EnableButtons then enables the buttons on a stagger and fades the replay
 * widget in once a thumbnail is ready. Reset returns the buttons, flags and modules to their
 * starting state and deactivates the object.
 */
using UnityEngine;
using System.Collections;

public class GameOverController : MonoBehaviour 
{
	/// <summary>
	/// Set in GameOver and read by OnModuleFinished and the sharing text, so GameOver must run
	/// before those.
	/// </summary>
	private MetricsContainer metrics;

	[SerializeField]
	SectorModule sector;

	[SerializeField] 
	InfiniteModule infiniteModule;

	[SerializeField]
	IterationModule progressionModule;

	[SerializeField]
	GameModeNode restartNode;

	[SerializeField]
	UILabel spawnText;

	public UIXButton	leaderboardsButton,
						storeButton,
						facebookButton,
						twitterButton;

	public UIWidget replayWidget;
	/// <summary>
	/// Set by the Everyplay thumbnail event and cleared in Reset; CR_FadeInReplay waits on it.
	/// </summary>
	bool isReplayReady;


	void Awake()
	{
		// Registered in Awake rather than OnEnable, so the handler stays registered while this
		// object is disabled.
		Everyplay.ThumbnailTextureReady		+= OnThumbnailReady;
	}

	void Start()
	{
		infiniteModule.gameObject.SetActive(false);
		progressionModule.gameObject.SetActive(false);
		restartNode.gameObject.SetActive(false);


		// When recording is supported the replay widget starts invisible for the later fade;
		// otherwise it is deactivated.
		if (Everyplay.IsRecordingSupported())
			replayWidget.alpha = 0f;
		else
			replayWidget.gameObject.SetActive(false);
	}

	void OnDisable()
	{
		ExpManager.OnLevelUp				-= OnLevelUp;
	}

	void OnLevelUp(int level)
	{
		// A level-up raised while the modal is already open does not show it a second time.
		if (!UIManager.Instance.LevelUpModal.IsActive)
		{
			UIManager.Instance.LevelUpModal.Show(string.Empty, string.Empty);
		}
	}

	void OnThumbnailReady(Texture2D tex, bool isPortrait)
	{
		isReplayReady = true;
	}

	public void GameOver() 
	{
		metrics = GameManager.Instance.Metrics;

		if (GameManager.Instance.CurrentRound.GameMode == GameMode.Infinite)
		{
			// Only Infinite and Iteration rounds show a module; any other mode shows none here.
			infiniteModule.Show(metrics.Score, 0f);

			spawnText.text = "RETRY";
		}
		else if (GameManager.Instance.CurrentRound.GameMode == GameMode.Iteration)
		{
			progressionModule.Show(metrics.Score);
		}

		UpdateSavedData();
	}

	void UpdateSavedData()
	{
		Core.Instance.SaveManager.SetHighscore(GameManager.Instance.CurrentRound.GameMode, metrics.Score);

		if (metrics.RoundTime > Core.Instance.SaveManager.LongestRound)
			Core.Instance.SaveManager.LongestRound = metrics.RoundTime;

		// Experience gained is limited to 15X the par time.
		if (GameManager.Instance.CurrentRound.GameMode == GameMode.Iteration)
		{
			// The cap is the level's round time limit times MAX_EXP_PER_SECOND. For example, a 60
			// s limit at a rate of 15 caps at 900, so 1,200 earned becomes 900. The cast to uint
			// drops any fraction.
			uint maxExp = (uint)(Core.Instance.SaveManager.Levels[GameManager.Instance.CurrentRound.LevelNumber].Info.RoundTimeLimit * ExpManager.MAX_EXP_PER_SECOND);
			metrics.Experience = (uint)Mathf.Min(metrics.Experience, maxExp);
		}

		ExpManager.Instance.GainExperience(metrics.Experience);

		Core.Instance.SaveManager.LifetimeScore += metrics.Score;
		Core.Instance.SaveManager.TotalTimePlayed += metrics.RoundTime;
		Core.Instance.SaveManager.FragmentsCollected += metrics.FragmentsCollected;
		Core.Instance.SaveManager.ProgramsDestroyed += metrics.ProgramsDestroyed;

		Core.Instance.SaveManager.TotalRoundsPlayed++;

		// Written once, after every total above has been updated.
		Core.Instance.SaveManager.Save();
	}

	public void OnModuleFinished() 
	{
		EveryplayManager.Instance.StopRecording();

		// Metadata is attached after recording stops, so it applies to the clip that was just
		// recorded.
		Everyplay.SetMetadata("game-mode", GameManager.Instance.CurrentRound.GameMode.ToString().ToLower());
		if (GameManager.Instance.CurrentRound.GameMode == GameMode.Iteration)
		{
			Everyplay.SetMetadata("level", GameManager.Instance.CurrentRound.LevelNumber);
		}
		Everyplay.SetMetadata("score", metrics.Score);

		restartNode.gameObject.SetActive(true);

		StartCoroutine(CR_ModuleFinished());
	}

	IEnumerator CR_ModuleFinished()
	{
		// Check for any missions to be completed
		if (MissionManager.Instance.HasCompletedMissions)
		{
			UIManager.Instance.BugListModal.Show(string.Empty, string.Empty);
		
			// Each modal is polled every frame until it closes, so the three modals appear one at
			// a time: missions, level-up, out-of-lives.
			while (UIManager.Instance.BugListModal.IsActive)
				yield return null;
		}

		if (SectorModule.IsNewLevel)
		{
			UIManager.Instance.LevelUpModal.Show(string.Empty, string.Empty);

			while (UIManager.Instance.LevelUpModal.IsActive)
				yield return null;
		}

		if (LifeManager.Instance.Lives == 0)
		{
			UIManager.Instance.OutOfLivesModal.Show(Localization.Get("game_out-of-lives"), string.Empty);

			while (UIManager.Instance.OutOfLivesModal.IsActive)
				yield return null;
		}
		
		// Update exp bar for next round
		sector.UpdateProgress(ExpManager.Instance.Experience);

		// Subscribed only after the modal sequence, so a level-up raised before this point is not
		// handled by OnLevelUp.
		ExpManager.OnLevelUp += OnLevelUp;
		
		UIManager.Instance.ScrollManager.AttachInGameScrollView();

		StartCoroutine(CR_EnableButtons());
	}

	IEnumerator CR_EnableButtons()
	{
		// The delays stagger the buttons: leaderboards at 0.1 s, store at 0.2 s, Facebook at 0.4
		// s, Twitter at 0.5 s, then the replay fade starts 0.5 s later.
		yield return new WaitForSeconds(0.1f);
		
		leaderboardsButton.Enable();
		
		yield return new WaitForSeconds(0.1f);
		
		storeButton.Enable();
		
		yield return new WaitForSeconds(0.2f);
		
		facebookButton.Enable();
		
		yield return new WaitForSeconds(0.1f);
		
		twitterButton.Enable();

		// Players with fewer than 10 rounds get a nudge of scroll momentum 4 s later.
		if (Core.Instance.SaveManager.TotalRoundsPlayed < 10)
		{
			StartCoroutine(CR_HintAtScrolling());
		}

		yield return new WaitForSeconds(0.5f);

		StartCoroutine(CR_FadeInReplay());
	}

	IEnumerator CR_FadeInReplay()
	{
		// Waits for the Everyplay thumbnail before sliding the share buttons and fading in the
		// replay widget.
		while (!isReplayReady)
			yield return null;

		// Animate Facebook
		facebookButton.GetComponent<TweenPosition>().PlayForward();

		// Animate Twitter
		twitterButton.GetComponent<TweenPosition>().PlayForward();

		// Fade in Replay
		for (float t = 0f; t < 1f; t += Time.deltaTime * 2.5f)
		{
			// t advances by 2.5 per second, so the fade takes about 0.4 s before alpha is pinned
			// to 1.
			replayWidget.alpha = Mathf.Lerp(0f, 1f, t);
			yield return null;
		}

		replayWidget.alpha = 1f;
	}

	IEnumerator CR_HintAtScrolling()
	{
		yield return new WaitForSeconds(4f);

		UIManager.Instance.ScrollManager.ApplyMomentum(new Vector3(0f, 0.1f, 0f), 0.2f);
	}

	public void ShowMissionLog() 
	{
		UIManager.Instance.BugListModal.Show(string.Empty, string.Empty);
	}

	public void ShowLeaderboard() 
	{
		GPGManager.ShowLeaderboard(GameManager.Instance.CurrentRound.GameMode);
	}

	public void ShowReplayModal()
	{
		EveryplayManager.Instance.Share();
	}

	public void Reset() 
	{
		// Ignored while inactive, so the flags and buttons stay as they were.
		if (!isActiveAndEnabled) 
			return;
		
		infiniteModule.Reset();
		progressionModule.Reset();

		leaderboardsButton.Disable();
		storeButton.Disable();
		facebookButton.Disable();
		twitterButton.Disable();

		facebookButton.GetComponent<TweenPosition>().ResetToBeginning();
		twitterButton.GetComponent<TweenPosition>().ResetToBeginning();

		replayWidget.alpha = 0f;

		isReplayReady = false;

		restartNode.gameObject.SetActive(false);

		// Deactivating comes last, after every other reset step has run.
		gameObject.SetActive(false);
	}
	
	public void ShareNative()
	{
		string sharingText = GetContextualSharingText();

		// The three share methods differ in the prefix, the analytics event and the last argument
		// passed to StartShareIntent; this one passes an empty string.
		AndroidSocialGate.StartShareIntent("GLTCH", sharingText, GameManager.Instance.Screenshot, string.Empty);
	}

	public void ShareToFacebook() 
	{
		GAManager.NewEvent("ui:button:facebook-share");

		string sharingText = GetContextualSharingText();

		AndroidSocialGate.StartShareIntent("GLTCH", sharingText, GameManager.Instance.Screenshot, "facebook.katana");
	}

	public void ShareToTwitter() 
	{
		GAManager.NewEvent("ui:button:twitter-share");

		string sharingText = "Hey @example_studio, " + GetContextualSharingText();

		AndroidSocialGate.StartShareIntent("GLTCH", sharingText, GameManager.Instance.Screenshot, "twi");
	}

	string GetContextualSharingText()
	{
		switch (GameManager.Instance.CurrentRound.GameMode)
		{
			case GameMode.Infinite:
				return string.Format(Localization.Get("share_infinite"), metrics.Score.ToString("n0"));
			case GameMode.Iteration:
				// Iteration text uses the level number and round time; Recursion reuses the
				// Infinite text, and any other mode gives an empty string.
				return string.Format(Localization.Get("share_iteration"), 
				                     GameManager.Instance.CurrentRound.LevelNumber, 
				                     GameManager.Instance.Metrics.RoundTime);
			case GameMode.Recursion:
				return string.Format(Localization.Get("share_infinite"), metrics.Score.ToString("n0"));
			default:
				return string.Empty;
		}
	}

	public void RestartGame() 
	{
		// A restart goes ahead only with lives left; otherwise the out-of-lives modal is shown
		// instead.
		if (LifeManager.Instance.Lives != 0)
		{
			GameManager.Instance.RestartGame();
		}
		else
		{
			UIManager.Instance.OutOfLivesModal.Show(string.Empty, string.Empty);
		}
	}
}
