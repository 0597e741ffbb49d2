/*
 * Describes one unlocked item: a named glitch or event with a sprite, or a level whose display
 * name is built from its number.
 */
using UnityEngine;

public class ContentUnlock
{
	public enum UnlockType
	{
		Glitch,
		Event,
		Level
	}
	
	public UnlockType Type { get; protected set; }
	public string UnlockName;
	public string SpriteName;
	public int LevelNumber;
	
	public ContentUnlock(string unlockName, string spriteName, bool isEvent)
	{
		Type = isEvent ? UnlockType.Event : UnlockType.Glitch;
		UnlockName = unlockName;
		SpriteName = spriteName;
	}
	
	public ContentUnlock(int levelNumber)
	{
		Type = UnlockType.Level;
		LevelNumber = levelNumber;
		// The D2 format pads to two digits, so level 7 becomes ITERATION LEVEL 07.
		UnlockName = "ITERATION LEVEL " + levelNumber.ToString("D2");
	}
}
