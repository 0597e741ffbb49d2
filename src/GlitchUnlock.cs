/*
 * Holds the name and sprite name of an unlocked glitch.
 */
using UnityEngine;

public class GlitchUnlock
{
	public string GlitchName;
	public string SpriteName;
	
	public GlitchUnlock(string glitchName, string spriteName)
	{
		SpriteName = spriteName;
		GlitchName = glitchName;
	}
}
