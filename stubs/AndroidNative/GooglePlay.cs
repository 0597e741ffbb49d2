// Stand-in for the Android Native plugin's Google Play games services (GooglePlayConnection, GooglePlayManager, GooglePlayEvents, GooglePlayQuests, GooglePlaySavedGamesManager and their result types): a sign-in that connects when asked, with scores, achievements and saved games kept in memory; every answer is raised at once but the player-centred scores, which come on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GooglePlayResult
{
	public bool isSuccess;
	public string message;
	public GooglePlayResult(bool success, string message) { isSuccess = success; this.message = message; }
}

public class GP_GamesResult : GooglePlayResult
{
	public string achievementId;
	public GP_GamesResult(bool success, string message, string achievementId) : base(success, message) { this.achievementId = achievementId; }
}

public enum GP_ConnectionResultCode { SUCCESS }

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;
	public bool isSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayerTemplate
{
	public string name;
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;
	public static Action ActionPlayerConnected = delegate { };
	public static Action ActionPlayerDisconnected = delegate { };
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };

	public static bool IsConnected { get { return state == GPConnectionState.STATE_CONNECTED; } }

	/// <summary>Signs in at once as the player "Player".</summary>
	public void connect()
	{
		if (IsConnected) return;
		// Sign-in succeeds at once with no account prompt, whereas the plugin connects through
		// Google Play services and can fail or wait on the player.
		state = GPConnectionState.STATE_CONNECTED;
		SA_Singleton<GooglePlayManager>.instance.player = new GooglePlayerTemplate { name = "Player" };
		ActionConnectionResultReceived(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SUCCESS });
		ActionPlayerConnected();
	}

	public void disconnect()
	{
		if (!IsConnected) return;
		state = GPConnectionState.STATE_DISCONNECTED;
		ActionPlayerDisconnected();
	}
}

/// <summary>A score on a board; score and rank are -1 when there is none.</summary>
public class GPScore
{
	public long score;
	public int rank;
	public GPScore(long score, int rank) { this.score = score; this.rank = rank; }
}

/// <summary>A leaderboard with the one player's best score, the same in every time span and collection.</summary>
public class GPLeaderBoard
{
	public string Id;
	public long? best;

	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan timeSpan, GPCollectionType collection)
	{
		// The rank is fixed at 1 here because the board holds only this player's score, whereas
		// Google Play gives the player's place among everyone on the board.
		return best.HasValue ? new GPScore(best.Value, 1) : new GPScore(-1, -1);
	}

	public GPScore GetScore(int rank, GPBoardTimeSpan timeSpan, GPCollectionType collection)
	{
		return rank == 1 ? GetCurrentPlayerScore(timeSpan, collection) : new GPScore(-1, -1);
	}
}

public class GPAchievement
{
	public string Id;
	public GPAchievementState state = GPAchievementState.STATE_REVEALED;
	public int currentSteps;
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };
	public static Action<GooglePlayResult> ActionScoreSubmited = delegate { };
	public static Action<GooglePlayResult> ActionScoreRequestReceived = delegate { };
	public static Action<GooglePlayResult> ActionLeaderboardsLoaded = delegate { };
	public static Action<GP_GamesResult> ActionAchievementUpdated = delegate { };

	public GooglePlayerTemplate player;
	public readonly List<GPAchievement> achievements = new List<GPAchievement>();
	public readonly List<GPLeaderBoard> leaderBoards = new List<GPLeaderBoard>();

	static GooglePlayResult Answer(string done)
	{
		return GooglePlayConnection.IsConnected ? new GooglePlayResult(true, done) : new GooglePlayResult(false, "Not connected");
	}

	public GPLeaderBoard GetLeaderBoard(string id)
	{
		var board = leaderBoards.Find(b => b.Id == id);
		if (board == null) leaderBoards.Add(board = new GPLeaderBoard { Id = id });
		return board;
	}

	public void LoadLeaderBoards() { ActionLeaderboardsLoaded(Answer("Leaderboards loaded")); }

	/// <summary>The scores come back from the service on the next frame.</summary>
	public void LoadPlayerCenteredScores(string id, GPBoardTimeSpan timeSpan, GPCollectionType collection, int maxResults)
	{
		GetLeaderBoard(id);
		new GameObject("Google Play scores").AddComponent<Reply>().answer = () => ActionScoreRequestReceived(Answer("Scores loaded: " + id));
	}

	/// <summary>A service answer that arrives on its first frame.</summary>
	class Reply : MonoBehaviour
	{
		public Action answer;

		void Update()
		{
			Destroy(gameObject);
			answer();
		}
	}

	/// <summary>Keeps the best score submitted to each board.</summary>
	public void SubmitScoreById(string id, long score)
	{
		var result = Answer(id + ": " + score);
		if (result.isSuccess)
		{
			var board = GetLeaderBoard(id);
			board.best = Math.Max(board.best ?? long.MinValue, score);
		}
		ActionScoreSubmited(result);
	}

	public void ResetLeaderBoard(string id) { GetLeaderBoard(id).best = null; }

	/// <summary>
	/// These three calls do nothing in this stub, unlike the plugin, which opens Google Play's own
	/// leaderboard and achievement screens.
	/// </summary>
	public void ShowLeaderBoardsUI() { }
	public void ShowLeaderBoardById(string id) { }
	public void ShowAchievementsUI() { }

	public void LoadAchievements() { ActionAchievementsLoaded(Answer("Achievements loaded")); }

	/// <summary>An id not seen before is a new locked (revealed) achievement with no steps.</summary>
	public GPAchievement GetAchievement(string id)
	{
		var achievement = achievements.Find(a => a.Id == id);
		if (achievement == null) achievements.Add(achievement = new GPAchievement { Id = id });
		return achievement;
	}

	void Update(string id, Action<GPAchievement> change)
	{
		bool connected = GooglePlayConnection.IsConnected;
		if (connected) change(GetAchievement(id));
		ActionAchievementUpdated(new GP_GamesResult(connected, connected ? "Updated" : "Not connected", id));
	}

	public void RevealAchievement(string id) { Update(id, a => { if (a.state == GPAchievementState.STATE_HIDDEN) a.state = GPAchievementState.STATE_REVEALED; }); }
	public void UnlockAchievementById(string id) { Update(id, a => a.state = GPAchievementState.STATE_UNLOCKED); }
	public void IncrementAchievementById(string id, int steps) { Update(id, a => a.currentSteps += steps); }
	public void ResetAchievement(string id) { Update(id, a => { a.state = GPAchievementState.STATE_REVEALED; a.currentSteps = 0; }); }
	public void ResetAllAchievements() { foreach (var a in achievements.ToList()) ResetAchievement(a.Id); }
}

public class GP_Event { public string Id; public long Value; }

public class GooglePlayEvents : SA_Singleton<GooglePlayEvents>
{
	public Action<GooglePlayResult> OnEventsLoaded = delegate { };
	public readonly List<GP_Event> Events = new List<GP_Event>();
}

public class GP_Quest { public string Id, Name; }

public class GP_QuestResult : GooglePlayResult
{
	public string questId, reward;
	public GP_QuestResult(bool success, string message) : base(success, message) { }
}

public class GooglePlayQuests : SA_Singleton<GooglePlayQuests>
{
	public Action<GooglePlayResult> OnQuestsLoaded = delegate { };
	public Action<GP_QuestResult> OnQuestsAccepted = delegate { };
	public Action<GP_QuestResult> OnQuestsCompleted = delegate { };
	readonly List<GP_Quest> quests = new List<GP_Quest>();
	public List<GP_Quest> GetQuests() { return quests; }
}

public class GP_SnapshotMeta
{
	public string Title, Description;
	public long TotalPlayedTime;
}

public class GP_Snapshot
{
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
	public byte[] bytes;
	public Texture2D image;
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_Snapshot Snapshot;
	public GP_SpanshotLoadResult(bool success, string message, GP_Snapshot snapshot = null) : base(success, message) { Snapshot = snapshot; }
}

/// <summary>Two versions of one save; Resolve keeps the chosen one.</summary>
public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot, ConflictingSnapshot;
	public void Resolve(GP_Snapshot chosen) { SA_Singleton<GooglePlaySavedGamesManager>.instance.Snapshots[chosen.meta.Title] = chosen; }
}

public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager>
{
	public static Action<GooglePlayResult> ActionAvailableGameSavesLoaded = delegate { };
	public static Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };
	public static Action ActionNewGameSaveRequest = delegate { };
	public static Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
	public static Action<GP_SnapshotConflict> ActionConflict = delegate { };

	/// <summary>The saved games in the cloud, by name (title).</summary>
	public readonly Dictionary<string, GP_Snapshot> Snapshots = new Dictionary<string, GP_Snapshot>();
	/// <summary>The saves listed by the last LoadAvailableSavedGames.</summary>
	public readonly List<GP_SnapshotMeta> AvailableGameSaves = new List<GP_SnapshotMeta>();

	/// <summary>Writes (or overwrites) the save of that name.</summary>
	public void CreateNewSnapshot(string name, string description, Texture2D image, byte[] data, long playedTimeMillis)
	{
		if (!GooglePlayConnection.IsConnected) { ActionGameSaveResult(new GP_SpanshotLoadResult(false, "Not connected")); return; }
		var snapshot = new GP_Snapshot { bytes = data, image = image };
		snapshot.meta.Title = name;
		snapshot.meta.Description = description;
		snapshot.meta.TotalPlayedTime = playedTimeMillis;
		Snapshots[name] = snapshot;
		ActionGameSaveResult(new GP_SpanshotLoadResult(true, "Saved: " + name, snapshot));
	}

	public void LoadAvailableSavedGames()
	{
		bool connected = GooglePlayConnection.IsConnected;
		AvailableGameSaves.Clear();
		if (connected) AvailableGameSaves.AddRange(Snapshots.Values.Select(s => s.meta));
		ActionAvailableGameSavesLoaded(new GooglePlayResult(connected, connected ? "Saves listed" : "Not connected"));
	}

	public void LoadSpanshotByName(string name)
	{
		GP_Snapshot snapshot;
		if (GooglePlayConnection.IsConnected && Snapshots.TryGetValue(name, out snapshot))
			ActionGameSaveLoaded(new GP_SpanshotLoadResult(true, "Loaded: " + name, snapshot));
		else
			ActionGameSaveLoaded(new GP_SpanshotLoadResult(false, "No save named " + name));
	}

	/// <summary>
	/// Shows nothing in this stub, whereas the plugin opens Google Play's saved games screen.
	/// </summary>
	public void ShowSavedGamesUI(string title, int maxNumberOfSavedGamesToShow, bool allowAddButton, bool allowDelete) { }
}
