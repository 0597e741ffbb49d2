/*
 * Holds the number of an unlocked level.
 */
using UnityEngine;

public class LevelUnlock {

	public int LevelNumber;
	
	public LevelUnlock(int levelNumber) {
		LevelNumber = levelNumber;
	}
}
