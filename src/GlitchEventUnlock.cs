/*
 * Holds the name and sprite name of an unlocked glitch event.
 */
using UnityEngine;

public class GlitchEventUnlock
{
	public string EventName;
	public string SpriteName;
	public GlitchEventUnlock(string eventName, string spriteName)
	{
		EventName = eventName;
		SpriteName = spriteName;
	}
}
