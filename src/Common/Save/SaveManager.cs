namespace Common.Save {
	using UnityEngine;
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using Common.Save.JSON;
	
	/// <summary>
	/// This class stores the progress data of the player. All stored data that needs to persist
	/// through sessions should be stored here.
	/// </summary>
	public class SaveManager : ISaveManager {
		
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SaveManager"/> class.
		/// </summary>
		public SaveManager() {
			// Saved JSON must contain this string as a key, or LoadFromString rejects it and keeps
			// the defaults, so changing it orphans every existing save.
			this.SaveKey = "ctg-gltch-v10";
			this.RelativeFilePath = "Assets/Resources/";
			this.SaveFileName = "gltch.sav";
			// Both PlayerPrefs and cloud locations are registered, so a save writes to each of
			// them.
			this.AddSaveLocation(ISaveManager.SaveType.PlayerPrefs);
			this.AddSaveLocation(ISaveManager.SaveType.Cloud);
			this.Encoding = SaveEncoding.Text;

			// Initialize all default values
			this.isSoundEnabled = true;
			this.currentLanguage = LanguageID.EN;
			this.hasRatedApp = false;

			// A new profile starts with 24 lives. LoadFromString treats 4 or fewer as a refill in
			// progress.
			this.lives = 24;
			// The refill time is stored as DateTime ticks, so this local time survives a save and
			// load round-trip unchanged.
			this.timeOfLivesRefill = DateTime.Now;

			// The array always holds GameManager.ITERATION_LEVELS slots, because every per-level loop
			// indexes 0 to 31 without checking the length. InitLevels replaces these placeholders
			// before base.Load runs.
			this.iterationLevels = new LevelContainer[GameManager.ITERATION_LEVELS];
			for (int i = 0; i < this.iterationLevels.Length; i++) {
				this.iterationLevels[i] = new LevelContainer();
			}
			
			// A multiplier of 1 means no boost. LoadFromString only hands the expiry time to
			// ExpManager when the value is above 1.
			this.expMultiplier = 1f;
			this.timeOfExpBoostExpiry = DateTime.Now;

			// The capacity is only a hint. AddToPreviousScores is what keeps the list at 32
			// entries or fewer.
			this.previousScores = new List<int>(SCORE_HISTORY_LENGTH);

			// The array sizes set the starting slot counts, but loading replaces them with
			// whatever Split returns, so the lengths can change after a load.
			this.activeMissions = new string[MissionManager.MAX_MISSIONS];
			this.previousMissions = new string[MissionManager.PREV_MISSIONS];

			// This wipes stored prefs after the defaults are set, so when Reset is on the next
			// Load finds no local save.
			if (Core.Instance.Reset) {
				PlayerPrefs.DeleteAll();
			}
		}

		#endregion


		#region Constants

		/// <summary>
		/// The name of the default level info file.
		/// </summary>
		private const string LEVEL_INFO_FILE_NAME = "level-info";

		/// <summary>
		/// How many previous scores to save and relay so we can display averages.
		/// </summary>
		private const int SCORE_HISTORY_LENGTH = 32;

		/// <summary>
		/// Default level info.
		/// </summary>
		private const string DEFAULT_LEVEL_INFO = @"{""lvl"":31,""lvl-unlock"":64,""sc-br"":15000,""sc-si"":30000,""sc-go"":45000,""time-limit"":""30.00"",""gl-time"":""1&0.00:5.20:-1.81:-1.81;1.00:2.94:-3.20:-3.20;"",""gl-blsc-sc"":""0.10"",""gl-dbz-sc"":""2.00"",""gl-echip-sc"":""0.20"",""gl-ergb-sc"":""0.20"",""gl-fr-sc"":""0.05"",""gl-grid-sc"":""0.10"",""gl-pchip-sc"":""0.20"",""gl-prgb-sc"":""0.20"",""gl-ptrl-sc"":""0.20"",""gl-scgr-sc"":""0.10"",""gl-ttd-sc"":""0.10"",""gl-twarp-sc"":""0.10"",""fr-ad-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""fr-ch-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""fr-df-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""fr-de-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""fr-ha-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""fr-hi-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""fr-ov-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""fr-ttl"":""0&0.02:3.47:0.00:0.00;"",""pr-bl-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""pr-se-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""pr-hu-sc"":""0&0.00:0.00:0.00:0.00;&0.00:0.00:0.00:0.00;"",""pr-ttl"":""0&0.00:5.20:0.60:0.60;1.00:5.90:0.60:0.60;""}";

		#endregion


		#region Properties

		#region Application Settings

		private bool isSoundEnabled;
		/// <summary>
		/// Determines whether sound is enabled/disabled.
		/// </summary>
		/// <value><c>true</c> if is sound enabled; otherwise, <c>false</c>.</value>
		public bool IsSoundEnabled {
			get {
				return this.isSoundEnabled;
			}
			set {
				this.isSoundEnabled = value;
				this.IsDirty = true;
			}
		}
		

		private LanguageID currentLanguage;
		/// <summary>
		/// Gets or sets the current language.
		/// </summary>
		/// <value>The current language.</value>
		public LanguageID CurrentLanguage {
			get {
				return this.currentLanguage;
			}
			set {
				this.currentLanguage = value;
				this.IsDirty = true;
			}
		}


		private bool hasRatedApp;
		/// <summary>
		/// Gets or sets a <c>true</c> if the player has rated the app.
		/// </summary>
		/// <value><c>true</c> if has rated; otherwise, <c>false</c>.</value>
		public bool HasRatedApp {
			get {
				return this.hasRatedApp;
			}
			set {
				this.hasRatedApp = value;
				this.IsDirty = true;
			}
		}

		#endregion

		#region Highscores & Profiles

		private float lifetimeScore;
		/// <summary>
		/// Gets or sets the lifetime score.
		/// This is the total number of points that this player has collected in their lifetime.
		/// </summary>
		/// <value>The lifetime score.</value>
		public float LifetimeScore {
			get {
				return this.lifetimeScore;
			}
		
			set {
				this.lifetimeScore = value;
				this.IsDirty = true;
			}
		}

		/// <summary>
		/// Gets the average score.
		/// This is the average score of the previous rounds.
		/// </summary>
		/// <value>The average score.</value>
		public int AverageScore {
			// Returns -1 when there is no history yet, so callers must handle the sentinel. The
			// integer cast truncates the average, for example 1200.9 becomes 1200.
			get {
				return (this.previousScores.Count > 0)
					? (int) this.previousScores.Average()
					: -1; // -1 means 'no score'
			}
		}

		/// <summary>
		/// The infinite mode highscore.
		/// This is the highscore for Infinite Mode.
		/// </summary>
		private int infiniteModeScore;
		
		/// <summary>
		/// The recursion mode highscore.
		/// This is the highscore for Recursion Mode.
		/// </summary>
		private int recursionModeScore;

		/// <summary>
		/// The most recent Infinite Mode scores, used for the average score.
		/// </summary>
		private List<int> previousScores;
		
		/// <summary>
		/// The level progress profiles.
		/// These contain per-level sets of data.
		/// </summary>
		private LevelContainer[] iterationLevels;

		#endregion

		#region LivesManager Variables

		private int lives;
		/// <summary>
		/// Gets or sets the current number of lives owned by the player.
		/// </summary>
		/// <value>The lives.</value>
		public int Lives {
			get {
				return this.lives;
			}
			set {
				this.lives = value;
				this.IsDirty = true;
			}
		}


		private DateTime timeOfLivesRefill;
		/// <summary>
		/// Gets or sets the time that the player's lives started refilling.
		/// </summary>
		/// <value>The time of lives refill.</value>
		public DateTime TimeOfLivesRefill {
			get {
				return this.timeOfLivesRefill;
			}
			set {
				this.timeOfLivesRefill = value;
				this.IsDirty = true;
			}
		}

		#endregion

		#region ExpManager Variables

		private uint experience;
		/// <summary>
		/// Gets or sets the player's current experience total.
		/// </summary>
		/// <value>The experience.</value>
		public uint Experience {
			get {
				return this.experience;
			}
			set {
				this.experience = value;
				this.IsDirty = true;
			}
		}


		private float expMultiplier;
		/// <summary>
		/// Gets or sets the multiplier applied to any experience points awarded.
		/// </summary>
		/// <value>The experience multiplier.</value>
		public float ExpMultiplier {
			get {
				return this.expMultiplier;
			}
			set {
				this.expMultiplier = value;
				this.IsDirty = true;
			}
		}


		private DateTime timeOfExpBoostExpiry;
		/// <summary>
		/// Gets or sets the time that the experience boost expires.
		/// </summary>
		/// <value>The time of experience boost expiry.</value>
		public DateTime TimeOfExpBoostExpiry {
			get {
				return this.timeOfExpBoostExpiry;
			}
			set {
				this.timeOfExpBoostExpiry = value;
				this.IsDirty = true;
			}
		}

		#endregion
		
		#region GlitchGen Variables

		private int roundsUntilGlitchEvent;
		/// <summary>
		/// Gets or sets the number of rounds until the next glitch event.
		/// </summary>
		/// <value>The rounds until glitch event.</value>
		public int RoundsUntilGlitchEvent {
			get {
				return this.roundsUntilGlitchEvent;
			}
			set {
				this.roundsUntilGlitchEvent = value;
				this.IsDirty = true;
			}
		}


		private int lastGlitchEventSpawned;
		/// <summary>
		/// Gets or sets the index of the last glitch event that was spawned.
		/// </summary>
		/// <value>The last glitch event spawned.</value>
		public int LastGlitchEventSpawned {
			get {
				return this.lastGlitchEventSpawned;
			}
			set {
				this.lastGlitchEventSpawned = value;
				this.IsDirty = true;
			}
		}

		#endregion

		#region Stats Variables

		/// <summary>
		/// Gets the number of badges earned.
		/// </summary>
		/// <value>The badges earned.</value>
		public int BadgesEarned {
			get {
				// The value is recomputed from level progress on every read and has no backing
				// field, so it is never written to the save.
				return GetMedalsEarned();
			}
		}

		private float totalTimePlayed;
		/// <summary>
		/// Gets or sets the total time played.
		/// </summary>
		/// <value>The total time played.</value>
		public float TotalTimePlayed {
			get {
				return this.totalTimePlayed;
			}
			set {
				this.totalTimePlayed = value;
				this.IsDirty = true;
			}
		}


		private float longestRound;
		/// <summary>
		/// Gets or sets the longest round.
		/// </summary>
		/// <value>The longest round.</value>
		public float LongestRound {
			get {
				return this.longestRound;
			}
			set {
				this.longestRound = value;
				this.IsDirty = true;
			}
		}


		private int totalRoundsPlayed;
		/// <summary>
		/// Gets or sets the total rounds played.
		/// </summary>
		/// <value>The total rounds played.</value>
		public int TotalRoundsPlayed {
			get {
				return this.totalRoundsPlayed;
			}
			set {
				this.totalRoundsPlayed = value;
				this.IsDirty = true;
			}
		}


		private int fragmentsCollected;
		/// <summary>
		/// Gets or sets the fragments collected.
		/// </summary>
		/// <value>The fragments collected.</value>
		public int FragmentsCollected {
			get {
				return this.fragmentsCollected;
			}
			set {
				this.fragmentsCollected = value;
				this.IsDirty = true;
			}
		}


		private int programsDestroyed;
		/// <summary>
		/// Gets or sets the number of programs destroyed.
		/// </summary>
		/// <value>The programs destroyed.</value>
		public int ProgramsDestroyed {
			get {
				return this.programsDestroyed;
			}
			set {
				this.programsDestroyed = value;
				this.IsDirty = true;
			}
		}


		private int totalLifeAdsConsumed;
		/// <summary>
		/// Gets or sets the total amount of total life ads consumed.
		/// </summary>
		/// <value>The total amount of life ads consumed.</value>
		public int TotalLifeAdsConsumed {
			get {
				return this.totalLifeAdsConsumed;
			}
			set {
				this.totalLifeAdsConsumed = value;
				this.IsDirty = true;
			}
		}


		private int totalExpAdsConsumed;
		/// <summary>
		/// Gets or sets the total amount of total experience ads consumed.
		/// </summary>
		/// <value>The total amount of exp ads consumed.</value>
		public int TotalExpAdsConsumed {
			get {
				return this.totalExpAdsConsumed;
			}
			set {
				this.totalExpAdsConsumed = value;
				this.IsDirty = true;
			}
		}

		#endregion

		#region MissionsManager Variables

		private string[] activeMissions;
		/// <summary>
		/// Gets or sets the active missions.
		/// </summary>
		/// <value>The active missions.</value>
		public string[] ActiveMissions {
			get {
				return this.activeMissions;
			}
			set {
				this.activeMissions = value;
				this.IsDirty = true;
			}
		}


		private string[] previousMissions;
		/// <summary>
		/// Gets or sets the previously played missions.
		/// </summary>
		/// <value>The previous missions.</value>
		public string[] PreviousMissions {
			get {
				return this.previousMissions;
			}
			set {
				this.previousMissions = value;
				this.IsDirty = true;
			}
		}


		private int totalMissionsCompleted;
		/// <summary>
		/// Gets or sets the total number of missions completed.
		/// </summary>
		/// <value>The total missions completed.</value>
		public int TotalMissionsCompleted {
			get {
				return this.totalMissionsCompleted;
			}
			set {
				this.totalMissionsCompleted = value;
				this.IsDirty = true;
			}
		}

		#endregion

		/// <summary>
		/// Gets the level progress profiles.
		/// </summary>
		/// <value>The level progress profiles.</value>
		public LevelContainer[] Levels {
			get {
				return this.iterationLevels;
			}
		}

		#endregion


		#region Public Methods
		
		/// <summary>
		/// Loads the user's data, and initializes it if it doesn't exist.
		/// </summary>
		public override void Load() {
			// Levels must be built before base.Load, because LoadFromString attaches a
			// LevelProgress to each of the 32 containers and needs them to exist.
			this.InitLevels();
			base.Load();
		}

		/// <summary>
		/// Loads data from cloud into the current SaveManager.
		/// </summary>
		protected override void LoadDataFromCloud() {
			GPGManager.LoadFromCloud(0);
		}

		/// <summary>
		/// Save data to cloud.
		/// </summary>
		protected override void SaveDataToCloud() {
			GPGManager.SaveToCloud(0);
		}

		/// <summary>
		/// Creates a SaveManager from string data.
		/// </summary>
		/// <param name="data">Data.</param>
		public static SaveManager FromString(string data) {
			// The constructor runs first and applies all defaults, including the PlayerPrefs wipe
			// when Reset is on. Any field missing from the data then keeps its default.
			SaveManager sm = new SaveManager();
			sm.LoadFromString(data);
			return sm;
		}
		
		/// <summary>
		/// Creates a SaveManager from byte data.
		/// </summary>
		/// <param name="bytes">Bytes.</param>
		public static SaveManager FromBytes(byte[] bytes) {
			SaveManager sm = new SaveManager();
			sm.LoadFromBytes(bytes);
			return sm;
		}

		
		/// <summary>
		/// Replaces this instance's data with the other copy's data only when the other copy has
		/// strictly more time played. Equal time keeps the current data and returns false. Returns
		/// true when a merge happened and the result was saved.
		/// </summary>
		public bool MergeWith(SaveManager other) {
			// Always prefer the data with the most time played since it should be the most recent
			if (this.totalTimePlayed < other.totalTimePlayed) {
				// Copy "global" stats
				this.lifetimeScore = other.lifetimeScore;
				this.infiniteModeScore = other.infiniteModeScore;
				this.recursionModeScore = other.recursionModeScore;
				// This shares the same list object with the other instance rather than copying it,
				// so later score appends affect both.
				this.previousScores = other.previousScores;

				// Lives are set through LifeManager rather than directly on this field, so
				// whatever that setter does runs during the merge.
				LifeManager.Instance.Lives = other.lives;
				this.timeOfLivesRefill = other.timeOfLivesRefill;

				this.experience = other.experience;
				this.expMultiplier = other.expMultiplier;
				this.timeOfExpBoostExpiry = other.timeOfExpBoostExpiry;

				this.roundsUntilGlitchEvent = other.roundsUntilGlitchEvent;
				this.lastGlitchEventSpawned = other.lastGlitchEventSpawned;

				this.totalTimePlayed = other.totalTimePlayed;
				this.longestRound = other.longestRound;
				this.totalRoundsPlayed = other.totalRoundsPlayed;

				this.fragmentsCollected = other.fragmentsCollected;
				this.programsDestroyed = other.programsDestroyed;

				this.totalLifeAdsConsumed = other.totalLifeAdsConsumed;
				this.totalExpAdsConsumed = other.totalExpAdsConsumed;

				this.activeMissions = other.activeMissions;
				this.previousMissions = other.previousMissions;
				this.totalMissionsCompleted = other.totalMissionsCompleted;

				// Copy level data
				for (int i = 0; i < GameManager.ITERATION_LEVELS; i++) {
					// Level progress is merged slot by slot instead of being overwritten, unlike
					// the global stats above. Both arrays must have 32 entries.
					this.iterationLevels[i].Progress.MergeWith(other.iterationLevels[i].Progress);
				}

				// Save the new data set
				this.IsDirty = true;
				// Save runs before the UI refresh, so the screens read the merged data only after
				// it has been persisted.
				Save();

				// Refresh the UI
				UIManager.Instance.ForceRefreshValues();

				Debug.Log("[SaveManager]::Other SaveManager merged with current");
				return true;
			
			} else {
				Debug.Log("[SaveManager]::Other SaveManager contains older data. Discarding.");
				return false;
			}
		}
		
		/// <summary>
		/// Loads the data of this instance from a JSON string
		/// </summary>
		protected override void LoadFromString(string s) {
			JSONObject data = JSONObject.Parse(s);
			
			// Data without the SaveKey marker is logged and ignored, leaving every field at its
			// current value.
			if (!data.ContainsKey(SaveKey)) {
				Debug.LogError("[SaveManager]::Error parsing data from: " + s);
				return;
			}
			
			this.isSoundEnabled = data.GetBoolean("set-sound");
			this.currentLanguage = Helpers.StringtoLanguageId(data.GetString("set-lang"));
			// The localisation system is updated during the load, so the language takes effect
			// without a separate call.
			Localization.language = Helpers.LanguageIdToString(this.currentLanguage);

			this.hasRatedApp = data.GetBoolean("set-rating");

			this.lifetimeScore = (float) data.GetNumber("score-lifetime");
			this.infiniteModeScore = (int) data.GetNumber("score-infinite");
			this.recursionModeScore = (int) data.GetNumber("score-recursion");

			// Previous scores is stored in a string separated by ;
			var prevScores = data.GetString("score-list").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			this.previousScores = prevScores.Select(x => int.Parse(x)).ToList();
			
			this.lives = (int) data.GetNumber("lives");
			// Dates are stored as raw ticks in a JSON number. Very large values are read through
			// GetNumber and then cast to long.
			this.timeOfLivesRefill = new DateTime((long) data.GetNumber("lives-refill"));
			
			// Make sure to check the time if a refill waiting period is active
			if (this.lives <= LifeManager.LIVES_REFILL_THRESHOLD) {
				LifeManager.LivesRefillTime = this.timeOfLivesRefill;
			}
			
			this.experience = (uint) data.GetNumber("exp");
			this.expMultiplier = (float) data.GetNumber("exp-mult");
			this.timeOfExpBoostExpiry = new DateTime((long) data.GetNumber("exp-expired"));
			
			// Make sure to check the time if a boost is active
			if (this.expMultiplier > 1) {
				ExpManager.ExpBoostExpiryTime = this.timeOfExpBoostExpiry;
			}

			this.roundsUntilGlitchEvent = (int) data.GetNumber("event-rounds");
			this.lastGlitchEventSpawned = (int) data.GetNumber("event-last");

			this.totalTimePlayed = (float) data.GetNumber("stats-timePlayed");
			this.longestRound = (float) data.GetNumber("stats-longestRound");
			this.totalRoundsPlayed = (int) data.GetNumber("stats-totalRounds");
			
			this.fragmentsCollected = (int) data.GetNumber("stats-fragmentsCollected");
			this.programsDestroyed = (int) data.GetNumber("stats-programsDestroyed");
			
			this.totalLifeAdsConsumed = (int) data.GetNumber("stats-lifeAdsConsumed");
			this.totalExpAdsConsumed = (int) data.GetNumber("stats-expAdsConsumed");

			// Current missions are stored in a string separated by ;
			this.activeMissions = data.GetString("ms-active").Split(new char[] { ';' });
			this.previousMissions = data.GetString("ms-previous").Split(new char[] { ';' });
			this.totalMissionsCompleted = (int) data.GetNumber("ms-total");
			
			for (int i = 0; i < GameManager.ITERATION_LEVELS; i++) {
				// Keys use two-digit indices, "lvl-00" through "lvl-31". Changing this format
				// breaks existing saves.
				this.iterationLevels[i].Progress = new LevelProgress(this.iterationLevels[i], data.GetString("lvl-" + i.ToString("D2")));
			}

		}

		/// <summary>
		/// Returns string data of this instance
		/// </summary>
		public override string ToString() {
			JSONObject data = new JSONObject();
			// The value 1 has no meaning on its own. Only the presence of the key is checked on
			// load.
			data.Add(this.SaveKey, 1);
			
			data.Add("set-sound", this.isSoundEnabled);
			data.Add("set-lang", this.currentLanguage.ToString());

			data.Add("set-rating", this.hasRatedApp);

			data.Add("score-lifetime", this.lifetimeScore);
			data.Add("score-infinite", this.infiniteModeScore);
			data.Add("score-recursion", this.recursionModeScore);
			// Written as "a;b;c". An empty history becomes "", which the load step turns back into
			// an empty list.
			data.Add("score-list", string.Join(";", this.previousScores.Select(x => x.ToString()).ToArray()));

			data.Add("lives", this.lives);
			data.Add("lives-refill", this.timeOfLivesRefill.Ticks);

			data.Add("exp", this.experience);
			data.Add("exp-mult", this.expMultiplier);
			data.Add("exp-expired", this.timeOfExpBoostExpiry.Ticks);

			data.Add("event-rounds", this.roundsUntilGlitchEvent);
			data.Add("event-last", this.lastGlitchEventSpawned);

			data.Add("stats-timePlayed", this.totalTimePlayed);
			data.Add("stats-longestRound", this.longestRound);
			data.Add("stats-totalRounds", this.totalRoundsPlayed);
			data.Add("stats-fragmentsCollected", this.fragmentsCollected);
			data.Add("stats-programsDestroyed", this.programsDestroyed);
			data.Add("stats-lifeAdsConsumed", this.totalLifeAdsConsumed);
			data.Add("stats-expAdsConsumed", this.totalExpAdsConsumed);

			// Current missions are stored in a string separated by ;
			data.Add("ms-active", string.Join(";", this.activeMissions));
			data.Add("ms-previous", string.Join(";", this.previousMissions));
			data.Add("ms-total", this.totalMissionsCompleted);
			
			for (int i = 0; i < GameManager.ITERATION_LEVELS; i++) {
				data.Add("lvl-" + i.ToString("D2"), this.iterationLevels[i].Progress.ToString());
			}
			
			return data.ToString();
		}

		#endregion


		#region Score Methods

		/// <summary>
		/// Gets the highscore for the specified mode.
		/// </summary>
		/// <param name="mode">Mode.</param>
		public int GetHighscore(GameMode mode) {
			switch (mode) {
				case GameMode.Infinite: return this.infiniteModeScore;
				case GameMode.Recursion: return this.recursionModeScore;
				// Iteration has no stored highscore. It is the sum of the best scores of all 32
				// levels.
				case GameMode.Iteration:
					int sum = 0;
					for (int i = 0; i < GameManager.ITERATION_LEVELS; i++) {
						sum += this.iterationLevels[i].Progress.BestScore;
					}
					return sum;
				default: return 0;
			}
		}

		/// <summary>
		/// Sets the highscore for the specified mode. If score is higher than recorded highscore
		/// System will save the new highscore.
		/// </summary>
		/// <param name="mode">Mode.</param>
		/// <param name="score">Score.</param>
		public void SetHighscore(GameMode mode, int score) {
			switch (mode) {
				case GameMode.Infinite:
					// Only Infinite Mode scores feed the average, and they are recorded whether or
					// not they beat the highscore.
					this.AddToPreviousScores(score);
					if (score > this.infiniteModeScore) {
						this.infiniteModeScore = score;
					}
					break;
				case GameMode.Recursion:
					if (score > this.recursionModeScore) {
						this.recursionModeScore = score;
					}
					break;
			}
			// Marked dirty even when no highscore changed, because the Infinite history may have
			// grown.
			this.IsDirty = true;
		}
		
		/// <summary>
		/// Adds the current score to previous scores list
		/// </summary>
		/// <param name="scoreToAdd">Score to add.</param>
		private void AddToPreviousScores(int scoreToAdd) {
			this.previousScores.Add(scoreToAdd);
			
			// Remove the earliest score if it goes over the max allowed count
			if (this.previousScores.Count > SCORE_HISTORY_LENGTH) {
				this.previousScores.RemoveAt(0);
			}
		}
		
		/// <summary>
		/// Loads the level progress profiles.
		/// If a replacement exists in the Inspector, we use it instead.
		/// </summary>
		private void InitLevels() {
			TextAsset levelInfoContents = Resources.Load<TextAsset>(LEVEL_INFO_FILE_NAME);
			if (levelInfoContents == null) {
				Debug.Log("[SaveManager]::No level info file found.");
			}
			
			// Each line of the file describes one level, in order. Levels beyond the file's line
			// count fall back to DEFAULT_LEVEL_INFO.
			string[] levelInfo = (levelInfoContents != null) ? levelInfoContents.text.Split('\n') : new string[0];
			for (int i = 0; i < GameManager.ITERATION_LEVELS; i++) {
				
				// If we have a replacement, use it...
				if (Core.Instance.iterationLevelPrefabs[i] != null) {
					this.iterationLevels[i] = new LevelContainer(
						(byte) i,
						Core.Instance.iterationLevelPrefabs[i]
					);
				
				// ... otherwise, use the level info from the file if we have one ...
				} else if (i < levelInfo.Length) {
					this.iterationLevels[i] = new LevelContainer(
						(byte) i,
						levelInfo[i]
					);
				
				// ... or the default one if we don't.
				} else {
					this.iterationLevels[i] = new LevelContainer(
						(byte) i,
						DEFAULT_LEVEL_INFO
					);
				}
			}
			
			levelInfoContents = null;
			// The reference is cleared first so the text asset can be freed by UnloadUnusedAssets.
			Resources.UnloadUnusedAssets();
		}
		
		/// <summary>
		/// Gets the number of levels that the player has cleared.
		/// </summary>
		/// <returns>The number of cleared levels.</returns>
		public int GetLevelsCleared() {
			int levelsCleared = 0;
			for (int i = 0; i < GameManager.ITERATION_LEVELS; i++) {
				if (iterationLevels[i].Progress.IsCleared) {
					levelsCleared++;
				}
			}
			return levelsCleared;
		}

		/// <summary>
		/// Gets the number of levels that the player has completed.
		/// </summary>
		/// <returns>The number of completed levels.</returns>
		public int GetLevelsCompleted() {
			int levelsCompleted = 0;
			for (int i = 0; i < GameManager.ITERATION_LEVELS; i++) {
				if (iterationLevels[i].Progress.IsComplete) {
					levelsCompleted++;
				}
			}
			return levelsCompleted;
		}

		/// <summary>
		/// Calculates the number of bronze, silver and gold medals that the player has obtained.
		/// </summary>
		/// <returns>The medals earned.</returns>
		private int GetMedalsEarned() {
			return this.iterationLevels.Sum(x => x.Progress.MedalsEarned);
		}

		#endregion
	}
}
