// Primary object responsible for the containment of levelling data
public class LevelContainer {

	public LevelContainer() {
	}

	// Constructor which takes a serialised level string and intialises a
	// LevelInfo object which is assigned to 'Info.'
	public LevelContainer(byte levelNumber, string info) {
		ID = levelNumber;
		Info = new LevelInfo(info);
		// Progress needs its parent for the medal targets, so Info must be set before Progress is
		// created.
		Progress = new LevelProgress(this);
	}

	// Constructor which takes a LevelDesigner level-object as a parameter and
	// intialises a LevelInfo object which is assigned to 'Info.'
	public LevelContainer(byte levelNumber, LevelDesigner level) {
		ID = levelNumber;
		Info = new LevelInfo(level);
		Progress = new LevelProgress(this);
	}
	
	// Constructor which takes a serialised level string and a string representation of the
	// progression, separated by the ':' token
	public LevelContainer(byte levelNumber, string info, string progress) {
		ID = levelNumber;
		Info = new LevelInfo(info);
		Progress = new LevelProgress(this, progress);
	}
	
	// Constructor which takes a LevelDesigner level-object and a string
	// representation of the progression
	public LevelContainer(byte levelNumber, LevelDesigner level, string progress) {
		ID = levelNumber;
		Info = new LevelInfo(level);
		Progress = new LevelProgress(this, progress);
	}

	// public accessible delegate that is raised with the level's ID once it unlocks
	public static System.Action<int> OnUnlock = (a) => {};

	public byte ID {
		get;
		private set;
	}

	public LevelInfo Info {
		get;
		private set;
	}

	public LevelProgress Progress {
		get;
		set;
	}

	// Checks to see if this level is unlocked, if its not then
	// add an event listener to our exp manager so it notifies
	// us of level-up events.
	public void CheckForLockStatus() {

		// level is still locked for the player's current level
		if (Info.UnlocksAt > ExpManager.Instance.Level) {

			// Subscribes only while locked; calling this twice on a locked level subscribes twice.
			ExpManager.OnLevelUp += this.OnLevelUp;
		}
	}

	// self explanatory
	private void OnLevelUp( int level ) {
		// A level-up can skip past UnlocksAt, so this compares with >= and not equality.
		if (level >= Info.UnlocksAt) {

			OnUnlock(this.ID);
			// Unsubscribes once unlocked so OnUnlock is raised only once per subscription.
			ExpManager.OnLevelUp -= this.OnLevelUp;
		}
	}
}
