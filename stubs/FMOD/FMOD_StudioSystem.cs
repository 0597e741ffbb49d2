// Stand-in for FMOD Studio's Unity integration (FMOD_StudioSystem): the sound system singleton, keeping the events it made and the one-shots it played.
using System.Collections.Generic;
using UnityEngine;

public class FMOD_StudioSystem
{
	static FMOD_StudioSystem current;

	/// <summary>Made on first use; no scene object is needed.</summary>
	public static FMOD_StudioSystem instance { get { return current ?? (current = new FMOD_StudioSystem()); } }

	public FMOD.Studio.System System { get; private set; }
	/// <summary>Every live event instance made by GetEvent (a released instance goes once it has stopped).</summary>
	public readonly List<FMOD.Studio.EventInstance> Events = new List<FMOD.Studio.EventInstance>();
	/// <summary>The path of every one-shot played, in order.</summary>
	public readonly List<string> OneShots = new List<string>();
	internal readonly List<FMOD.Studio.EventInstance> changing = new List<FMOD.Studio.EventInstance>();

	FMOD_StudioSystem() { System = new FMOD.Studio.System(this); }

	public FMOD.Studio.EventInstance GetEvent(string path)
	{
		var ei = new FMOD.Studio.EventInstance(path, this);
		Events.Add(ei);
		return ei;
	}

	public void PlayOneShot(string path, Vector3 position) { OneShots.Add(path); }

	/// <summary>The events whose path is this one, oldest first.</summary>
	public List<FMOD.Studio.EventInstance> EventsAt(string path) { return Events.FindAll(e => e.path == path); }
}
