// Stand-in for FMOD Studio's C# API (FMOD, FMOD.Studio): results, the studio system with its buses and VCAs, event instances, descriptions and parameters, all holding plain state.
using System.Collections.Generic;

namespace FMOD
{
	public enum RESULT { OK, ERR_EVENT_NOTFOUND }
}

namespace FMOD.Studio
{
	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
	public enum PLAYBACK_STATE { PLAYING, STOPPED, STARTING, STOPPING }

	public struct SOUND_INFO { public string name; }

	/// <summary>No bank gives ranges here, so a parameter's range is unbounded.</summary>
	public struct PARAMETER_DESCRIPTION { public string name; public float minimum, maximum; }

	public class System
	{
		readonly FMOD_StudioSystem owner;
		public readonly Dictionary<string, Bus> Buses = new Dictionary<string, Bus>();
		public readonly Dictionary<string, VCA> VCAs = new Dictionary<string, VCA>();
		/// <summary>The audio-table keys getSoundInfo knows; any other key is not found.</summary>
		public readonly HashSet<string> SoundKeys = new HashSet<string>();

		internal System(FMOD_StudioSystem owner) { this.owner = owner; }

		public RESULT getBus(string path, out Bus bus)
		{
			if (!Buses.TryGetValue(path, out bus)) Buses[path] = bus = new Bus(path, this);
			return RESULT.OK;
		}

		public RESULT getVCA(string path, out VCA vca)
		{
			if (!VCAs.TryGetValue(path, out vca)) VCAs[path] = vca = new VCA(path);
			return RESULT.OK;
		}

		public RESULT getSoundInfo(string key, out SOUND_INFO info)
		{
			info = new SOUND_INFO { name = SoundKeys.Contains(key) ? key : null };
			return info.name != null ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
		}

		/// <summary>One frame of the sound system: starting events play and fading ones stop.</summary>
		public RESULT update()
		{
			var changing = owner.changing.ToArray();
			owner.changing.Clear();
			foreach (var e in changing)
				e.Advance();
			return RESULT.OK;
		}

		public RESULT release() { return RESULT.OK; }

		internal void StopAll(STOP_MODE mode) { foreach (var e in owner.Events.ToArray()) e.stop(mode); }
	}

	public class Bus
	{
		public readonly string path;
		readonly System system;
		public bool muted;
		public float faderLevel = 1f;

		internal Bus(string path, System system) { this.path = path; this.system = system; }

		public RESULT setMute(bool mute) { muted = mute; return RESULT.OK; }
		public RESULT setFaderLevel(float level) { faderLevel = level; return RESULT.OK; }
		/// <summary>Events are not routed to buses here, so this stops every event.</summary>
		public RESULT stopAllEvents(STOP_MODE mode) { system.StopAll(mode); return RESULT.OK; }
	}

	public class VCA
	{
		public readonly string path;
		public float faderLevel = 1f;

		internal VCA(string path) { this.path = path; }

		public RESULT setFaderLevel(float level) { faderLevel = level; return RESULT.OK; }
	}

	public class EventDescription
	{
		public readonly string path;

		internal EventDescription(string path) { this.path = path; }

		/// <summary>Music (under event:/mus/) loops; every other event is a one-shot.</summary>
		public RESULT isOneshot(out bool oneshot)
		{
			oneshot = !path.StartsWith("event:/mus/");
			return RESULT.OK;
		}
	}

	public class ParameterInstance
	{
		public PARAMETER_DESCRIPTION description;
		public float value;

		internal ParameterInstance(string name)
		{
			description = new PARAMETER_DESCRIPTION { name = name, minimum = float.MinValue, maximum = float.MaxValue };
		}

		public RESULT getValue(out float v) { v = value; return RESULT.OK; }
		public RESULT setValue(float v)
		{
			value = v < description.minimum ? description.minimum : v > description.maximum ? description.maximum : v;
			return RESULT.OK;
		}
		public RESULT getDescription(out PARAMETER_DESCRIPTION d) { d = description; return RESULT.OK; }
	}

	public class EventInstance
	{
		public readonly string path;
		readonly FMOD_StudioSystem owner;
		public PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
		public bool paused, released;
		public readonly Dictionary<string, ParameterInstance> parameters = new Dictionary<string, ParameterInstance>();

		internal EventInstance(string path, FMOD_StudioSystem owner) { this.path = path; this.owner = owner; }

		/// <summary>The value of a parameter, or null when it was never touched.</summary>
		public float? ParameterValue(string name) { ParameterInstance p; return parameters.TryGetValue(name, out p) ? p.value : (float?)null; }

		public RESULT getDescription(out EventDescription description) { description = new EventDescription(path); return RESULT.OK; }

		/// <summary>Starting until the next update, then playing (sounds have no length here, so until stopped).</summary>
		public RESULT start() { return Become(PLAYBACK_STATE.STARTING); }

		/// <summary>ALLOWFADEOUT stops at the next update, IMMEDIATE at once.</summary>
		public RESULT stop(STOP_MODE mode)
		{
			return state == PLAYBACK_STATE.STOPPED ? RESULT.OK : Become(mode == STOP_MODE.IMMEDIATE ? PLAYBACK_STATE.STOPPED : PLAYBACK_STATE.STOPPING);
		}

		/// <summary>A released event goes from the system's list once it is stopped.</summary>
		public RESULT release()
		{
			released = true;
			if (state == PLAYBACK_STATE.STOPPED) owner.Events.Remove(this);
			return RESULT.OK;
		}
		public RESULT getPaused(out bool p) { p = paused; return RESULT.OK; }
		public RESULT setPaused(bool p) { paused = p; return RESULT.OK; }
		public RESULT getPlaybackState(out PLAYBACK_STATE s) { s = state; return RESULT.OK; }

		public RESULT getParameter(string name, out ParameterInstance parameter)
		{
			if (!parameters.TryGetValue(name, out parameter)) parameters[name] = parameter = new ParameterInstance(name);
			return RESULT.OK;
		}

		public RESULT setParameterValue(string name, float value) { ParameterInstance p; getParameter(name, out p); return p.setValue(value); }

		internal void Advance()
		{
			if (state == PLAYBACK_STATE.STARTING) Become(PLAYBACK_STATE.PLAYING);
			else if (state == PLAYBACK_STATE.STOPPING) Become(PLAYBACK_STATE.STOPPED);
		}

		RESULT Become(PLAYBACK_STATE next)
		{
			state = next;
			if (next == PLAYBACK_STATE.STARTING || next == PLAYBACK_STATE.STOPPING) owner.changing.Add(this);
			else if (next == PLAYBACK_STATE.STOPPED && released) owner.Events.Remove(this);
			return RESULT.OK;
		}
	}
}
