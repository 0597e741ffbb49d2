// Responsible for storing progress in each level (i.e. which medal you
// earned if any, how many times you attempted, etc.)
public class LevelProgress {

	private LevelContainer parent;

	// raised when a level gets all three medals (complete) or its first
	// medal (cleared)
	public static System.Action OnLevelComplete;
	public static System.Action OnLevelCleared;

	public LevelProgress (LevelContainer _parent) {
		parent		= _parent;
		BestScore	= 0;
		Attempts	= 0;
	}
	public LevelProgress (LevelContainer _parent, string s) {
		parent = _parent;
		SetFromString(s);
	}

	public int BestScore {
		get;
		private set;
	}

	public bool IsCleared {
		get {
			return GetMedalsEarned() > 0;
		}
	}

	public bool IsComplete {
		get {
			return GetMedalsEarned() == 3;
		}
	}
	
	public int MedalsEarned {
		get {
			return GetMedalsEarned();
		}
	}
	public int Attempts {
		get;
		private set;
	}
	
	// change 'BestScore'
	public void SetScore(int score) {
		// Medal state is captured before the score changes so only a new crossing raises an event.
		bool complete	= IsComplete;
		bool cleared	= IsCleared;

		// if greater score, greater medal
		if (score > BestScore) {
			BestScore = score;
		}
		
		// if complete, complete
		if (IsComplete && !complete){
			// OnLevelComplete and OnLevelCleared have no default handler, so raising one without
			// subscribers throws.
			OnLevelComplete();

		// if NOT complete and complete, cleared
		} else if (IsCleared && !cleared) {
			OnLevelCleared();
		}
	}
	
	/// <summary>
	/// Checked from gold down, so a score of at least the gold target gives 3 whatever the lower
	/// targets are.
	/// </summary>
	private int GetMedalsEarned () {
		
		// gold
		if (BestScore >= parent.Info.ScoreTargetGold) {
			return 3;
		
		// silver
		} else if (BestScore >= parent.Info.ScoreTargetSilver) {
			return 2;

		// bronze
		} else if (BestScore >= parent.Info.ScoreTargetBronze) {
			return 1;
		}
		return 0;
	}
	
	// takes a format of 'LevelID:BestScore:Attempts'
	public void SetFromString ( string s ) {

		// The first part is the level ID and is never read back; the ID comes from the parent.
		string[] parts = s.Split(':');
		if (parts[0] == null) {
			return;
		}
		
		// take each of the bits and assign them to the variables they represent,
		// reset if any are missing
		if (parts.Length < 3) {
			UnityEngine.Debug.LogError("[LevelProgress]::Failed to parse Progression level progress from: " + s);
			BestScore	= 0;
			Attempts	= 0;
			return;
		}
		// A non-numeric part still throws from int.Parse.
		BestScore	= int.Parse( parts[1] );
		Attempts	= int.Parse( parts[2] );
	}
	
	// returns LevelID + ':' + BestScore + ':' + Attempts
	public override string ToString () {
		// The ID is padded to two digits, so level 3 is written as "03:1200:5".
		return parent.ID.ToString("D2") + ":" + BestScore + ":" + Attempts;
	}
	
	// takes another LevelProgress object and keeps the greater best score
	public bool MergeWith ( LevelProgress other ) {
		bool changed = false;
		if (other.BestScore > BestScore) {
			BestScore = other.BestScore;
			changed = true;
		}
		return changed;
	}
	
	// ++ AttemptsCounter
	public void AddAttempt () {
		Attempts += 1;
	}
	
	// Resets score and counters (used when we want to do stuff like delete our saves)
	public void Reset () {
		BestScore	= 0;
		Attempts	= 0;
	}
}
