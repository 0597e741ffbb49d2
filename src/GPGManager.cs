/*
 * Connects the game to Google Play Games through the SA_Singleton plugin managers for sign-in,
 * leaderboards, achievements, events, quests and cloud saves. One persistent instance subscribes
 * its handlers to the plugin's static and singleton events once in Initialize, then tries to sign
 * in. The first successful sign-in starts CR_LoadData, which asks for leaderboards, then
 * achievements, then the list of saved games. That list can trigger a cloud load that is merged
 * into Core.Instance.SaveManager. Static fields hold the session flags, so the public static
 * methods work without a reference to the instance, but SaveToCloud still reads the thumbnail from
 * it.
 */
using System;
using System.Collections;
using UnityEngine;

public class GPGManager : MonoBehaviour
{
	/// <summary>
	/// Time-window choice for leaderboard queries, turned into the plugin's GPBoardTimeSpan by
	/// MapRankTimeSpan.
	/// </summary>
	public enum RankTimeSpan
	{
		TODAY = 0,
		THIS_WEEK = 1,
		ALL_TIME = 2
	}

	/// <summary>
	/// Which players a ranking covers, turned into the plugin's GPCollectionType by MapRankType:
	/// SOCIAL maps to FRIENDS.
	/// </summary>
	public enum RankType
	{
		GLOBAL = 0,
		SOCIAL = 1
	}

	/// <summary>
	/// Set by the first Awake; any later copy of this component destroys its own GameObject
	/// instead.
	/// </summary>
	private static GPGManager instance = null;

	public static GPGManager Instance
    {
		get { return instance; }
	}

    public Texture2D saveThumbnail;

	/// <summary>
	/// These start as empty delegates, so SignedIn, SignedOut and ScoreRequestReceived can invoke
	/// them with no subscribers and not throw.
	/// </summary>
	public static Action OnSignIn = delegate() {
	};

	public static Action OnSignOut = delegate() {
	};

	// load callback for leaderboards
	public static Action OnLeaderboardsLoaded = delegate() {
	};

	// own variables

	private static bool isInitialized = false;
	/// <summary>
	/// True from the moment SignIn starts a connection until SignedIn or SignedOut runs; it blocks
	/// a second SignIn while one is pending.
	/// </summary>
	private static bool isAuthenticating = false;
	/// <summary>
	/// Static, so it holds for the whole app run: the one-time data load and GameManager
	/// subscriptions in SignedIn happen once even after sign-out and sign-in again.
	/// </summary>
	private static bool hasSignedInThisSession = false;
	/// <summary>
	/// Set only by a successful LeaderboardsLoaded; OnGameExit refreshes scores only once it is
	/// true.
	/// </summary>
	private static bool isLeaderboardsLoaded = false;
	private static bool isAchievementsLoaded = false;

    public static string CurrentUsername
    {
        get 
        { 
            return SA_Singleton<GooglePlayManager>.instance.player.name;
        }
    }

	/// <summary>
	/// Every public query and action that needs a player checks this first; it reads the plugin's
	/// connection state directly, not a cached flag.
	/// </summary>
	public static bool IsAuthenticated
    {
        get 
        {
            return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
        }
    }

    /// <summary>
    /// The first instance survives scene loads; a duplicate from a reloaded scene is destroyed
    /// before it can subscribe anything.
    /// </summary>
    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        StartCoroutine(CR_Init());
	}

    /// <summary>
    /// When the app resumes with no network reachability, this only logs a message; no reconnect is
    /// attempted here.
    /// </summary>
    void OnApplicationPause (bool isPaused)
    {
        if (!isPaused && Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("[GPGManager]::No network connection detected on device.");
            return;
        }
    }

    /// <summary>
    /// Runs Initialize 0.4 seconds after Start.
    /// </summary>
    private IEnumerator CR_Init()
    {
        yield return new WaitForSeconds(0.4f);
        Initialize();
	}

	/// <summary>
	/// Guarded by the static isInitialized flag, so plugin handlers are added once even if this is
	/// called from elsewhere before or after CR_Init.
	/// </summary>
	public void Initialize()
	{
		if (isInitialized) 
        {
			return;
		}

		// Connection events drive the isAuthenticating flag and the OnSignIn and OnSignOut
		// callbacks.
		GooglePlayConnection.ActionPlayerConnected += SignedIn;
		GooglePlayConnection.ActionPlayerDisconnected += SignedOut;
		GooglePlayConnection.ActionConnectionResultReceived += AuthAttempted;

		GooglePlayManager.ActionAchievementsLoaded += AchievementsLoaded;
		GooglePlayManager.ActionAchievementUpdated += AchievementUpdated;

		GooglePlayManager.ActionScoreSubmited += ScoreSubmitted;
		GooglePlayManager.ActionScoreRequestReceived += ScoreRequestReceived;
		GooglePlayManager.ActionLeaderboardsLoaded += LeaderboardsLoaded;

		SA_Singleton<GooglePlayEvents>.instance.OnEventsLoaded += EventsLoaded;
		SA_Singleton<GooglePlayQuests>.instance.OnQuestsLoaded += QuestsLoaded;
		SA_Singleton<GooglePlayQuests>.instance.OnQuestsAccepted += QuestsAccepted;
		SA_Singleton<GooglePlayQuests>.instance.OnQuestsCompleted += QuestsCompleted;

		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += SavedGamesLoaded;
		GooglePlaySavedGamesManager.ActionGameSaveResult += SavedGameResult;
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += SavedGameRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += SavedGameLoaded;
		GooglePlaySavedGamesManager.ActionConflict += SavedGameConflict;

		// attempt sign in at startup
		if (!IsAuthenticated) {
            // When the plugin already reports a connection, SignedIn is called directly so the
            // one-time load and UI callback still happen.
            SignIn ();
		} else {
			SignedIn ();
		}

		// Set only after all subscriptions and the sign-in attempt, so an early return above
		// cannot leave the flag true with handlers missing.
		isInitialized = true;
	}

	// ----- Authentication actions -----

	private void SignedIn()
	{
		// Clearing this lets a later SignIn call through again.
		isAuthenticating = false;
		Debug.Log ("[GPGManager]::SignIn() successful. Hello " + CurrentUsername);

		// Guards against adding duplicate GameManager handlers and repeating CR_LoadData on a
		// second sign-in in the same run.
		if (!hasSignedInThisSession) {
			StartCoroutine (CR_LoadData ());

			// listen for events
			GameManager.OnGameOver += OnGameOver;
			GameManager.OnGameExit += OnGameExit;
			GameManager.OnBeginGame += OnBeginGame;
			// OnBeginGame removes itself after its first call, and this flag stays true, so the
			// cloud save on game start happens once per app run.
			hasSignedInThisSession = true;
		}

		// callback for UI
		OnSignIn ();
	}

	/// <summary>
	/// Fires OnSignOut for the UI; the GameManager handlers stay subscribed, and the public methods
	/// they call check IsAuthenticated themselves.
	/// </summary>
	private void SignedOut()
	{
		isAuthenticating = false;
		Debug.Log ("[GPGManager]::SignOut() successful.");

		OnSignOut ();
	}

	private void AuthAttempted(GooglePlayConnectionResult result)
	{
		Debug.Log ("[GPGManager]::Connection result: " + result.code);
	}

	// ----- Achievements actions -----

	private void AchievementsLoaded(GooglePlayResult result)
	{
		// A failed load only logs; achievement calls below then find no entry and skip.
		if (result.isSuccess) 
		{
			isAchievementsLoaded = true;
			Debug.Log("[GPGManager]::Achievements successfully loaded. Total: " + SA_Singleton<GooglePlayManager>.instance.achievements.Count);
		}
		else 
		{
			Debug.Log("[GPGManager]::Achievements were not loaded successfully. Error message: " + result.message);
		}
    }

    private void AchievementUpdated(GP_GamesResult result)
    {
        Debug.Log("[GPGManager]::Achievement <" + result.achievementId +"> updated");
    }

	// ----- Leaderboards actions -----

	private void ScoreSubmitted(GooglePlayResult result)
    {
        if (result.isSuccess) 
		{
			Debug.Log("[GPGManager]::Score successfully submitted: " +  result.message);
        }
        else 
		{
			Debug.Log("[GPGManager]::Score failed to submit: " + result.message);
        }
    }

    /// <summary>
    /// The UI is told through OnLeaderboardsLoaded whenever a score request answers, including the
    /// player-centered preloads started in LeaderboardsLoaded and OnGameExit.
    /// </summary>
    private void ScoreRequestReceived(GooglePlayResult result)
    {
        Debug.Log("[GPGManager]::ScoreRequestReceived");
		OnLeaderboardsLoaded ();
    }

	/// <summary>
	/// A success here sets isLeaderboardsLoaded, which is the point after which OnGameExit is
	/// allowed to refresh scores.
	/// </summary>
	private void LeaderboardsLoaded(GooglePlayResult result)
    {
		if (result.isSuccess) 
		{
			isLeaderboardsLoaded = true;
            // The infinite board's player-centered scores are then requested for all-time, week
            // and today, with the same arguments OnGameExit uses to refresh them.
            Debug.Log("[GPGManager]::" + SA_Singleton<GooglePlayManager>.instance.leaderBoards.Count + " Leaderboards successfully loaded!");

            // preload scores
			SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores("<INFINITE_LEADERBOARD_ID>", GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 3);
			SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores("<INFINITE_LEADERBOARD_ID>", GPBoardTimeSpan.WEEK, GPCollectionType.GLOBAL, 3);
			SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores("<INFINITE_LEADERBOARD_ID>", GPBoardTimeSpan.TODAY, GPCollectionType.GLOBAL, 3);
        }
        else 
		{
			Debug.Log("[GPGManager]::Leaderboards were not loaded successfully. Error message: " + result.message);
        }
    }

	// ----- Events actions -----

	private void EventsLoaded(GooglePlayResult result) 
	{
		Debug.Log ("[GPGManager]::Events loaded. Total: " + SA_Singleton<GooglePlayEvents>.instance.Events.Count);
	}

	// ----- Quests actions -----

	private void QuestsLoaded(GooglePlayResult result)
	{
		Debug.Log ("[GPGManager]::Quests loaded. Total: " + SA_Singleton<GooglePlayQuests>.instance.GetQuests ().Count);
	}

	private void QuestsAccepted(GP_QuestResult result)
	{
		Debug.Log ("[GPGManager]::Quest accepted. ID: " + result.questId);
	}

	private void QuestsCompleted(GP_QuestResult result)
	{
		Debug.Log ("[GPGManager]::Quests completed. Reward: " + result.reward);
	}

	// ----- Saved Games actions -----

	private void SavedGamesLoaded(GooglePlayResult result)
	{
		Debug.Log ("[GPGManager]::SavedGamesLoaded()");

		// there's a save in the cloud
		if (SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves.Count > 0) 
		{
			// Only the first listed save is compared with local progress.
			GP_SnapshotMeta snapshotMeta = SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves [0];
			// Local TotalTimePlayed is scaled by 1000 and truncated to long, matching how
			// SaveToCloud and SavedGameRequest write it; for example 12.5 becomes 12500. Only a
			// strictly greater cloud value loads slot 0, which leads on to SavedGameLoaded.
			if (snapshotMeta.TotalPlayedTime > (long)(Core.Instance.SaveManager.TotalTimePlayed * 1000))
			{
				Debug.Log ("[GPGManager]::Cloud save has greater played time, loading...");
				LoadFromCloud (0);
			}
			else
			{
				Debug.Log ("[GPGManager]::Local file has more played time");
			}
		}
	}

	private void SavedGameResult(GP_SpanshotLoadResult result)
	{
		if (result.isSuccess)
		{
			Debug.Log ("[GPGManager]::SavedGameResult()");
		}
		else
		{
			Debug.Log("[GPGManager]::Could not save snapshot: " + result.message);
		}
	}

    private void SavedGameRequest()
    {
		Debug.Log ("[GPGManager]::SavedGameRequest()");
		// Builds a snapshot from the current local save, with the same name, thumbnail field and
		// played-time scaling as SaveToCloud.
		SA_Singleton<GooglePlaySavedGamesManager>.instance.CreateNewSnapshot(
            "gltch.sav",
            "Last modified at: " + DateTime.Now.ToString(),
			saveThumbnail, 
			Core.Instance.SaveManager.ToBytes(),
            (long)(Core.Instance.SaveManager.TotalTimePlayed * 1000));
    }

	private void SavedGameLoaded(GP_SpanshotLoadResult result)
	{ 
		if (result.isSuccess) 
		{
			Debug.Log ("[GPGManager]::SavedGameLoaded()");
			// The cloud bytes are parsed into a separate SaveManager and merged into the live one;
			// MergeWith's result decides whether the UI is told.
			Common.Save.SaveManager saveData = Common.Save.SaveManager.FromBytes (result.Snapshot.bytes);
			bool isNewerSave = Core.Instance.SaveManager.MergeWith (saveData);

			// if we're not in a game scene, we can show the dialog
			// to reset the scene
			if (isNewerSave) 
			{
				// While a round is in progress the merged data stays in place but no modal is
				// shown.
				if (!UIManager.Instance.IsInGame)
                {
                    UIManager.Instance.CloudSaveModal.Show(string.Empty, string.Empty);
                }
            }

			saveData = null;
		}
		else
		{
			Debug.Log ("[GPGManager]::Error loading cloud save: " + result.message);
		}
	}

	private void SavedGameConflict(GP_SnapshotConflict result)
	{
		Debug.LogWarning ("[GPGManager]::Conflict detected between cloud saves");

		GP_Snapshot localSnapshot = result.Snapshot;
		GP_Snapshot serverProvidedSnapshot = result.ConflictingSnapshot;

		// The local snapshot wins only with strictly more played time; on a tie the
		// server-provided one is chosen.
		GP_Snapshot resolvedSnapshot = (localSnapshot.meta.TotalPlayedTime > serverProvidedSnapshot.meta.TotalPlayedTime) ? localSnapshot : serverProvidedSnapshot;

		result.Resolve (resolvedSnapshot);
    }

	// Play Game Services
	#region GPG Services

	private void OnGameOver()
	{
        // Iteration submits the stored best score for that mode, not this round's metric; other
        // modes submit the round's Metrics.Score.
        GameMode gameMode = GameManager.Instance.CurrentRound.GameMode;
        if (gameMode == GameMode.Iteration)
        {
            long score = Core.Instance.SaveManager.GetHighscore(GameMode.Iteration);
            SubmitScore(GameMode.Iteration, score);
        }
        else
        {
            SubmitScore(GameManager.Instance.CurrentRound.GameMode, GameManager.Instance.Metrics.Score);
        }
	}

	private void OnGameExit()
	{
		// refresh after
		if (isLeaderboardsLoaded) {
			// These are the same three preload requests made in LeaderboardsLoaded, repeated after
			// each game exit so the displayed ranks follow new scores.
			SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores ("<INFINITE_LEADERBOARD_ID>", GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 3);
			SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores ("<INFINITE_LEADERBOARD_ID>", GPBoardTimeSpan.WEEK, GPCollectionType.GLOBAL, 3);
			SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores ("<INFINITE_LEADERBOARD_ID>", GPBoardTimeSpan.TODAY, GPCollectionType.GLOBAL, 3);

		}
	}

	private void OnBeginGame()
	{
		// save to cloud
        SaveToCloud(0);

        // Unsubscribing here makes the start-of-game cloud save a one-time action.
        GameManager.OnBeginGame -= OnBeginGame;
	}

    /// <summary>
    /// Requests are one second apart; the saved-games listing comes last and its reply goes to
    /// SavedGamesLoaded.
    /// </summary>
    private IEnumerator CR_LoadData()
    {
        yield return new WaitForSeconds(1f);
        GPGManager.LoadLeaderboards();

        yield return new WaitForSeconds(1f);
        GPGManager.LoadAchievements();

        yield return new WaitForSeconds(1f);
        SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadAvailableSavedGames();
    }

	// public methods

	public void SignIn()
    {
		// attempt repeated sign in
		if (IsAuthenticated || isAuthenticating) {
			// Covers both an existing connection and one already in progress through CR_SignIn.
			Debug.LogWarning ("[GPGManager]::Repeated call to SignIn() ignored.");
			return;
		}

        // With no network the flag is not set, so a later call can try again.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("[GPGManager]::No network connection detected on device.");
            return;
        }

		isAuthenticating = true;
        StartCoroutine(CR_SignIn());
	}

    private IEnumerator CR_SignIn()
    {
        // The connecting modal stays up while the plugin state is STATE_CONNECTING, polled once
        // per frame, and is dismissed whatever the outcome.
        UIManager.Instance.ConnectingModal.Show(string.Empty, string.Empty);
        yield return new WaitForSeconds(0.2f);

        SA_Singleton<GooglePlayConnection>.instance.connect();
        while (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTING)
        {
            yield return 0;
        }

        UIManager.Instance.ConnectingModal.Dismiss();
    }

	public void SignOut()
    {
		// The disconnect result arrives through SignedOut, which clears isAuthenticating and fires
		// OnSignOut.
		if (IsAuthenticated) {
			SA_Singleton<GooglePlayConnection>.instance.disconnect ();
		}
    }

	// --------------------

	/// <summary>
	/// Loads the leaderboards into the scene.
	/// </summary>
    public static void LoadLeaderboards()
    {
        SA_Singleton<GooglePlayManager>.instance.LoadLeaderBoards();
    }

	/// <summary>
	/// Shows a specified leaderboard
	/// </summary>
    public static void ShowLeaderboards()
    {
		if (!IsAuthenticated) {
			Debug.Log ("[GPGManager]::ShowLeaderboards() called while not authenticated");
			return;
		}

        SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI();
    }

	public static void ShowLeaderboard(GameMode gm)
    {
		if (!IsAuthenticated) {
			Debug.Log ("[GPGManager]::ShowLeaderboard() called while not authenticated");
			return;
		}

        // Only a default branch exists, so every mode opens the infinite leaderboard.
        switch (gm)
        {
            default:
				SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardById("<INFINITE_LEADERBOARD_ID>");
                break;
        }
    }

	public static void ResetLeaderboard(GameMode gm)
    {
        // No authentication check here; modes other than the three listed do nothing.
        switch (gm)
        {
			case GameMode.Infinite:
				SA_Singleton<GooglePlayManager>.instance.ResetLeaderBoard("<INFINITE_LEADERBOARD_ID>");
				break;
			case GameMode.Iteration:
				SA_Singleton<GooglePlayManager>.instance.ResetLeaderBoard("<ITERATION_LEADERBOARD_ID>");
				break;
			case GameMode.Recursion:
				SA_Singleton<GooglePlayManager>.instance.ResetLeaderBoard("<RECURSION_LEADERBOARD_ID>");
				break;
        }
    }

	public static void SubmitScore(GameMode gm, long score)
    {
        // Returns silently when signed out, so the OnGameOver handler drops scores made offline; a
        // mode outside the three cases also submits nothing.
        if(!IsAuthenticated) {
            return;
        }

        switch (gm)
        {
            case GameMode.Infinite:
				SA_Singleton<GooglePlayManager>.instance.SubmitScoreById("<INFINITE_LEADERBOARD_ID>", score);
                Debug.Log("[GPGManager]::Infinite mode score: " + score + " submitted for user: " + CurrentUsername);
                break;
            case GameMode.Recursion:
				SA_Singleton<GooglePlayManager>.instance.SubmitScoreById("<RECURSION_LEADERBOARD_ID>", score);
                Debug.Log("[GPGManager]::Recursion mode score: " + score + " submitted for user: " + CurrentUsername);
                break;
            case GameMode.Iteration:
                SA_Singleton<GooglePlayManager>.instance.SubmitScoreById("<ITERATION_LEADERBOARD_ID>", score);
                Debug.Log("[GPGManager]::Iteration mode score: " + score + " submitted for user: " + CurrentUsername);
			break;
		}
    }

    public static long GetHighestScore(GameMode gm)
    {
        return GetScoreAtRank(gm, 1, RankType.GLOBAL, RankTimeSpan.ALL_TIME);
    }

    public static long GetScoreAtRank(GameMode gm, int rank)
    {
        return GetScoreAtRank(gm, rank, RankType.GLOBAL, RankTimeSpan.ALL_TIME);
    }

	/// <summary>
	/// Returns -1 when signed out; otherwise the score at the given rank on the mode's board, read
	/// from the plugin's cached leaderboard data.
	/// </summary>
	public static long GetScoreAtRank(GameMode gm, int rank, RankType rankType, RankTimeSpan rankTimeSpan)
    {
        if (!IsAuthenticated) {
            return -1;
        }

		// Iteration and Recursion have their own boards; any other mode falls back to the infinite
		// board, as in GetPlayerGPScore.
		string leaderboardId = null;
        switch (gm)
        {
            case GameMode.Iteration:
				leaderboardId = "<ITERATION_LEADERBOARD_ID>";
                break;
			case GameMode.Recursion:
				leaderboardId = "<RECURSION_LEADERBOARD_ID>";
				break;
            default:
				leaderboardId = "<INFINITE_LEADERBOARD_ID>";
                break;
        }

        return SA_Singleton<GooglePlayManager>.instance.GetLeaderBoard(leaderboardId).GetScore(
            rank,
            MapRankTimeSpan(rankTimeSpan),
            MapRankType(rankType)).score;
    }

    /// <summary>
    /// Both player queries return -1 when signed out, before GetPlayerGPScore is reached.
    /// </summary>
    public static long GetPlayerScore(GameMode gm, RankType rankType, RankTimeSpan timespan)
    {
        if(!IsAuthenticated) {
            return -1;
        }

        return GetPlayerGPScore(gm, rankType, timespan).score;
    }

    public static int GetPlayerRank(GameMode gm, RankType rankType, RankTimeSpan timespan)
    {
        if(!IsAuthenticated) {
            return -1;
        }

        return GetPlayerGPScore(gm, rankType, timespan).rank;
    }

    /// <summary>
    /// Same board selection as GetScoreAtRank, but returns the current player's entry for the
    /// mapped time span and collection.
    /// </summary>
    private static GPScore GetPlayerGPScore(GameMode gm, RankType rankType, RankTimeSpan timespan)
    {
		string leaderboardId = null;
        switch (gm)
        {
			case GameMode.Iteration:
				leaderboardId = "<ITERATION_LEADERBOARD_ID>";
				break;
			case GameMode.Recursion:
				leaderboardId = "<RECURSION_LEADERBOARD_ID>";
				break;
            default:
				leaderboardId = "<INFINITE_LEADERBOARD_ID>";
                break;
        }

        return SA_Singleton<GooglePlayManager>.instance.GetLeaderBoard(leaderboardId).GetCurrentPlayerScore(
            MapRankTimeSpan(timespan),
            MapRankType(rankType));
    }

    /// <summary>
    /// The fallback after the switch is reached only by a value outside the enum, such as a cast
    /// integer; it warns and uses GLOBAL.
    /// </summary>
    private static GPCollectionType MapRankType(RankType rankType)
    {
        switch(rankType)
        {
            case RankType.GLOBAL: 
                return GPCollectionType.GLOBAL;
            case RankType.SOCIAL: 
                return GPCollectionType.FRIENDS;
        }

		Debug.LogWarning ("[GPGManager]::Invalid RankType provided!");
        return GPCollectionType.GLOBAL;
    }

    /// <summary>
    /// Values outside the enum warn and fall back to ALL_TIME.
    /// </summary>
    private static GPBoardTimeSpan MapRankTimeSpan(RankTimeSpan timespan)
    {
        switch(timespan)
        {
            case RankTimeSpan.TODAY:
                return GPBoardTimeSpan.TODAY;
            case RankTimeSpan.THIS_WEEK:
                return GPBoardTimeSpan.WEEK;
            case RankTimeSpan.ALL_TIME:
                return GPBoardTimeSpan.ALL_TIME;
        }

		Debug.LogWarning ("[GPGManager]::Invalid RankTimeSpan provided!");
        return GPBoardTimeSpan.ALL_TIME;
    }

    // -------------------

    public static void LoadAchievements()
    {
        SA_Singleton<GooglePlayManager>.instance.LoadAchievements();
    }

    public static void ShowAchievements()
    {
        if (!IsAuthenticated) {
            return;
        }

        SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
    }

    public static void RevealAchievement(string achievementId)
    {
        if (!IsAuthenticated) {
            return;
        }

        var achievement = SA_Singleton<GooglePlayManager>.instance.GetAchievement(achievementId);
        // Revealing applies only to an achievement the plugin has loaded and that is still hidden;
        // an unknown id is skipped.
        if (achievement != null && achievement.state == GPAchievementState.STATE_HIDDEN) {
            SA_Singleton<GooglePlayManager>.instance.RevealAchievement(achievementId);
        }
    }

    public static void UnlockAchievement(string achievementId)
    {
        if (!IsAuthenticated) {
            return;
        }

        var achievement = SA_Singleton<GooglePlayManager>.instance.GetAchievement(achievementId);
        // Already unlocked or unknown ids are skipped, so repeated unlock calls send nothing.
        if (achievement != null && achievement.state != GPAchievementState.STATE_UNLOCKED) {
            SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(achievementId);
        }
    }

	public static void IncrementAchievement(string achievementId, int steps)
	{
		if (!IsAuthenticated) {
			return;
		}

        var achievement = SA_Singleton<GooglePlayManager>.instance.GetAchievement(achievementId);
        // Increments stop being sent once the plugin reports the achievement unlocked.
        if (achievement != null && achievement.state != GPAchievementState.STATE_UNLOCKED) {
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById(achievementId, steps);
        }
	}

    public static void ResetAchievement(string achievementId)
    {
        if (!IsAuthenticated) {
            return;
        }
        
        // Unlike the calls above, this does not look up the achievement first.
        SA_Singleton<GooglePlayManager>.instance.ResetAchievement(achievementId);
    }

    public static void ResetAllAchievements()
    {
        if (!IsAuthenticated) {
            return;
        }
        
        SA_Singleton<GooglePlayManager>.instance.ResetAllAchievements();
    }

    // -------------------

    public static void ShowCloudSaves()
    {
		if (!IsAuthenticated) {
			Debug.Log ("[GPGManager]::ShowCloudSaves() called while not authenticated");
			return;
		}

		SA_Singleton<GooglePlaySavedGamesManager>.instance.ShowSavedGamesUI ("Select save file", 1, true, true);
    }

    public static void LoadFromCloud(int slot)
    {
		// The slot must be below the number of listed saves; the snapshot is then loaded by that
		// save's title, and the result arrives in SavedGameLoaded.
		if (slot < SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves.Count)
        {
			SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadSpanshotByName(SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves[slot].Title);
        }
		else
        {
			Debug.LogWarning ("[GPGManager]::Cloud save key is incorrect, or the cloud save collection is empty.");
        }
    }

    public static void SaveToCloud(int key)
    {
        if (!IsAuthenticated)
        {
            Debug.Log("[GPGManager]::SaveToCloud() called while not authenticated");
            return;
        }

		// The key argument is not used; every save goes to the same snapshot name, and the
		// thumbnail comes from the live instance, so Awake must have run.
		SA_Singleton<GooglePlaySavedGamesManager>.instance.CreateNewSnapshot (
			"gltch.sav",
			"Last modified at: " + DateTime.Now.ToString(),
            instance.saveThumbnail,
			Core.Instance.SaveManager.ToBytes (),
            (long)(Core.Instance.SaveManager.TotalTimePlayed * 1000));
    }

    #endregion

}
