/*
 * Game-facing FMOD Studio audio engine, kept as a persistent singleton. Awake and Start resolve
 * the studio system, the global bus, three VCAs and three effect buses. Start then subscribes to
 * game, ad and fragment events, whose handlers drive music pitch, low-pass, distortion and muting.
 * Looping sounds and music are stored in loopingSounds by name, so Stop(name) and SetParameter can
 * find the live instance. Pitch changes either write the music's Pitch parameter at once or run as
 * coroutines, and these share pitchVal, isPitchBending and pitchBendOriginalPitch with
 * FXPitchDrop.
 */
using UnityEngine;
using System.Collections.Generic;
using SoundType = Common.Audio.IAudioEngine.SoundType;

public class XAudioEngine : MonoBehaviour 
{	
	#region singleton
	private static XAudioEngine instance = null;
	public static XAudioEngine Instance { get { return instance; } }
	#endregion

	public bool IsMuted { 
		get { return isMuted; } 
	}
	/// <summary>
	/// The getter reads the music parameter fetched as "IsMenu": a value above 0.5 means not in
	/// game. The setter writes 0 for true and 1 for false, so a set followed by a get round-trips.
	/// </summary>
	public bool IsInGame {
		get{ float value; music_inGame.getValue (out value); 
			if(value > 0.5f)
				return false;
			else
				return true;
		}
		set{ music_inGame.setValue (value ? 0f : 1f); }
	}


	private FMOD_StudioSystem global_studio;
    private FMOD.Studio.Bus global_mixer;
    private FMOD.Studio.VCA music_vca;
    private FMOD.Studio.VCA sfx_vca;
    private FMOD.Studio.VCA vox_vca;
	private FMOD.Studio.Bus distortion_mixer;
	private FMOD.Studio.Bus lowpass_mixer;
	private FMOD.Studio.Bus reverb_mixer;

    private FMOD.Studio.EventInstance mult_ei;
    private FMOD.Studio.ParameterInstance mult_multiplier;
    private float multiplierValue;

	private bool isPitchBending;
	/// <summary>
	/// Pitch that FXPitchDrop restores when it interrupts a running bend; game over and game exit
	/// reset it to 0.
	/// </summary>
	private float pitchBendOriginalPitch;

    private FMOD.Studio.EventInstance music_ei;
    private int bpm;
	private FMOD.Studio.ParameterInstance music_inGame;
	private FMOD.Studio.ParameterInstance music_pitch;
	private FMOD.Studio.PARAMETER_DESCRIPTION music_pitch_pd;
	/// <summary>
	/// Cached pitch parameter value. Bends write it every frame, and FXPitchDrop and absolute
	/// ChangeMusicPitch bends start from it without reading FMOD again.
	/// </summary>
	private float pitchVal;

	private bool isMuted;
	private Dictionary<string, FMOD.Studio.EventInstance> loopingSounds;

	void Awake()
    {
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		else
		{
			instance = this;
		}		
		global_studio = FMOD_StudioSystem.instance;
		isMuted = false;
		isPitchBending = false;
		pitchBendOriginalPitch = 0f;
		loopingSounds = new Dictionary<string, FMOD.Studio.EventInstance> ();
    }

	void Start () 
	{
		ERRCHECK(global_studio.System.getBus("bus:/Global", out global_mixer));
		ERRCHECK(global_studio.System.getVCA ("vca:/MUSIC", out music_vca));
        ERRCHECK(global_studio.System.getVCA("vca:/SFX", out sfx_vca));
        ERRCHECK(global_studio.System.getVCA("vca:/VOX", out vox_vca));
		ERRCHECK(global_studio.System.getBus("bus:/Distortion", out distortion_mixer));
		ERRCHECK(global_studio.System.getBus ("bus:/LowPass", out lowpass_mixer));
        ERRCHECK(global_studio.System.getBus("bus:/Reverb", out reverb_mixer));
		// All three effect buses start at level 0, so no effect is heard until a handler or FX
		// method raises it.
		ERRCHECK (distortion_mixer.setFaderLevel (0f));
		ERRCHECK (lowpass_mixer.setFaderLevel (0f));
        ERRCHECK(reverb_mixer.setFaderLevel(0f));


		DontDestroyOnLoad(this);

		// These static events are subscribed once here, after the bus lookups, so each handler can
		// use the buses and parameters it needs.
		GameManager.OnBeginGame += OnBeginGame;
		GameManager.OnGameOver += OnGameOver;
		GameManager.OnGameExit += OnGameExit;
		GameManager.OnPause += OnPause;
		GameManager.OnResume += OnResume;
		GameManager.OnMultiplierChanged += OnMultiplierChanged;
		GameManager.OnCorruptionChanged += OnCorruptionChanged;
		AdManager.OnAdStarted += OnAdStarted;
		AdManager.OnAdFinished += OnAdFinished;
		Fragment.OnCollect += OnFragmentCollect;

	}

	// Update is called once per frame
	void Update () 
	{
		global_studio.System.update();
	}

	void Disable()
	{
		ERRCHECK(global_studio.System.release());
	}	

	#region event handles
	private void OnBeginGame()
    {
		ChangeMusicPitch(0f, 1f, false);

		IsInGame = true;
		FXLowPass (0);
	}

	private void OnGameOver()
    {
		// Starting the bend runs CR_PitchBend up to its first yield, which sets isPitchBending.
		// The next line clears it, so a later FXPitchDrop neither stops this return to pitch 0 nor
		// restores an older pitch.
		ChangeMusicPitch(0f, 2f, false);
		isPitchBending = false;
		pitchBendOriginalPitch = 0f;
		FXLowPass (0.9f);
	}

	private void OnGameExit()
    {
        FXDistortion(0);

		ChangeMusicPitch (0f, 2f, false);

		isPitchBending = false;
		pitchBendOriginalPitch = 0f;
		IsInGame = false;
	}

	private void OnCorruptionChanged(float corruption)
	{
		// Corruption is scaled by 1.3 and capped at 1. For example, 0.5 gives 0.65, and 0.8 gives
		// 1.04, which is capped to 1.
		FXDistortion (Mathf.Min(1f, corruption * 1.3f) );
	}

	private void OnPause()
    {
		FXLowPass (0.9f);
	}

	private void OnResume()
    {
		FXLowPass (0);
	}

	private void OnAdStarted()
	{
		// The ad mute is applied only when the player has not muted. As a result, the unmute after
		// the ad never overrides the player's own mute, which stays recorded in isMuted.
		if(!isMuted)
		{
			ERRCHECK(global_mixer.setMute(true));
		}
	}

	private void OnAdFinished(string lastZonePlayed)
	{		
		if(!isMuted)
		{
			ERRCHECK(global_mixer.setMute (false));
		}
	}

	private void OnFragmentCollect(Fragment frag)
    {
		ChangeMusicPitch (0.03f);
	}
	#endregion

	#region public methods
	public bool Play(string name)
	{
		FMOD.Studio.EventInstance ei = global_studio.GetEvent("event:/" + name);
		FMOD.Studio.EventDescription ed = null;
		ei.getDescription(out ed);
		bool isOneShot = true;
		ed.isOneshot(out isOneShot);

		if(isOneShot)
		{
			// The instance fetched above only told the event's kind; PlayOneShot makes its own.
			ERRCHECK(ei.release());
			global_studio.PlayOneShot ("event:/" + name, Vector3.zero);
			return true;
		}
		else
        {
			if(!loopingSounds.ContainsKey(name))
            {
				loopingSounds.Add (name, ei);
			}
			else
			{
				ERRCHECK(ei.release());
			}
			if(ERRCHECK(loopingSounds[name].start())) 
			{
				return true;
			}
        }
		return false;
	}

	public bool Play(string name, Vector3 position)
	{
		global_studio.PlayOneShot("event:/" + name, position);
		return false;
	}

	public bool Play(string name, string parameter, float paramValue)
	{
		FMOD.Studio.EventInstance ei = global_studio.GetEvent("event:/" + name);
		ERRCHECK (ei.setParameterValue (parameter, paramValue));
		// Releasing right after a successful start lets the one-off instance play to its end
		// before FMOD frees it; nothing keeps a handle to it.
		if(ERRCHECK (ei.start ()))
		{
			ERRCHECK(ei.release ());
			return true;
		}
		else
			return false;
	}

	public bool PlayMusic(string name)
	{		
		// This must run before any pitch or in-game call, because music_pitch, music_pitch_pd and
		// music_inGame are only filled in here. Music already started is stopped and released first.
		if(music_ei != null)
			StopMusic();
		// Music events live under the mus/ folder, but the instance is stored in loopingSounds
		// under the bare name. SetParameter with SoundType.MUSIC relies on this.
		music_ei = global_studio.GetEvent ("event:/mus/" + name);                
		ERRCHECK (music_ei.getParameter ("IsMenu", out music_inGame));
		ERRCHECK (music_ei.getParameter ("Pitch", out music_pitch));
		ERRCHECK ( music_pitch.getDescription (out music_pitch_pd));
		if (ERRCHECK (music_ei.start ()))
        {
			ChangeMusicPitch(0f, 0f, false);
		    // A second PlayMusic with the same name replaces the stored instance.
		    loopingSounds[name] = music_ei;
            return true;
		}
		else
			return false;
	}

	public bool PlayMusic(float state)
	{
		// Writes the raw value to the same parameter that IsInGame reads, where anything above 0.5
		// reads as not in game.
		ERRCHECK (music_inGame.setValue (state));
		return true;
	}

	public void PauseMusic(string name)
	{
		// The name argument is not read; whichever music PlayMusic last started is the one paused.
		bool isPaused;
		ERRCHECK(music_ei.getPaused(out isPaused));
		if(!isPaused) {
			ERRCHECK( music_ei.setPaused(true) );
		}
	}

	public void ResumeMusic(string name)
	{
		bool isPaused;
		ERRCHECK(music_ei.getPaused(out isPaused));
		if(isPaused) {
			ERRCHECK( music_ei.setPaused(false) );
		}
	}

    public void Stop()
    {
        ERRCHECK(global_mixer.stopAllEvents(FMOD.Studio.STOP_MODE.IMMEDIATE));
    }

	public void Stop(string name, bool allowFadeout = false)
	{
		// Keys are the exact names given to Play or PlayMusic, so a one-shot or a mistyped name
		// only logs and returns.
		if( !loopingSounds.ContainsKey(name)) {
			Debug.Log("XAudioEngine: Key not found: " + name);
			return;
		}
		FMOD.Studio.PLAYBACK_STATE state;
		ERRCHECK(loopingSounds[name].getPlaybackState (out state));
		if (state == FMOD.Studio.PLAYBACK_STATE.STARTING || state == FMOD.Studio.PLAYBACK_STATE.PLAYING) {			
			if(allowFadeout)
			{
				ERRCHECK(loopingSounds[name].stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT));
			}
			else
			{
				ERRCHECK(loopingSounds[name].stop(FMOD.Studio.STOP_MODE.IMMEDIATE));
			}
		}
	}

	public void StopMusic()
	{
		// The fade-out is allowed to finish, and release frees the instance once it has stopped.
		ERRCHECK (music_ei.stop (FMOD.Studio.STOP_MODE.ALLOWFADEOUT));
		ERRCHECK (music_ei.release ());
	}

	public void SetMute(bool mute)
	{
		if(mute) {
			isMuted = true;
			ERRCHECK(global_mixer.setMute(true));
		}
		else {
			isMuted = false;
			ERRCHECK(global_mixer.setMute(false));
		}
	}

	public void SetParameter(SoundType type, string eventName, string parameterName, float value, bool isValueRelative = true)
	{
		FMOD.Studio.EventInstance ei;

		// GLOBAL has no event folder, so it is logged and ignored. The parameter is set on the
		// playing instance: a looping sound started by Play, or the music started by PlayMusic.
		switch(type)
		{
		case SoundType.SFX:
			// Play stores looping sounds under the full name passed in, so an SFX event name here
			// must omit its sfx/ prefix for the lookup to match.
			loopingSounds.TryGetValue("sfx/" + eventName, out ei);
			break;
		case SoundType.MUSIC:
			loopingSounds.TryGetValue(eventName, out ei);
			break;
		case SoundType.VOX:
			loopingSounds.TryGetValue("vox/" + eventName, out ei);
			break;
		default:
			Debug.Log("[XAudioEngine]::Event not found");
			return;
		}
		if(ei == null)
		{
			Debug.Log("[XAudioEngine]::Event not playing: " + eventName);
			return;
		}

		FMOD.Studio.ParameterInstance pi;
		ERRCHECK( ei.getParameter(parameterName, out pi));
		// Relative mode adds to the current value with no clamp in this code. For example, a value
		// of 2 and a step of 0.5 sets 2.5.
		if(isValueRelative) {
			float paramValue = 0f;
			ERRCHECK( pi.getValue(out paramValue));
			ERRCHECK( pi.setValue(paramValue + value));
		} else {
			ERRCHECK( pi.setValue(value));
		}
	}
	#endregion

	void OnMultiplierChanged (int multiplier)
	{		
	}
	
	public void ChangeMusicPitch(float delta = 0.03f, float duration = 0f, bool isChangeRelative = true)
	{
		if(isChangeRelative)
		{
			// Relative changes read the live parameter into pitchVal first. The target is clamped
			// to the parameter's range taken from music_pitch_pd. For example, with a range of
			// -4..4, pitch 3.99 plus the 0.03 default gives a target of 4.
			music_pitch.getValue(out pitchVal);
			float targetPitch = Mathf.Clamp(pitchVal + delta, music_pitch_pd.minimum, music_pitch_pd.maximum);
			if(duration == 0f)
			{
				ERRCHECK(music_pitch.setValue(targetPitch));			
				pitchVal += delta;
			}
			else
			{
				StartCoroutine(CR_PitchBend(duration, pitchVal, targetPitch));
			}
		}
		else
		{
			// Absolute mode clamps the requested pitch itself. A bend with nonzero duration starts
			// from the cached pitchVal, not from a fresh read.
			delta = Mathf.Clamp(delta, music_pitch_pd.minimum, music_pitch_pd.maximum);
			if(duration == 0f)
			{
				ERRCHECK(music_pitch.setValue(delta));			
				pitchVal = delta;
			}
			else
			{
				StartCoroutine(CR_PitchBend(duration, pitchVal, delta));
			}
		}
	}

	public void FXHalt(bool enable)
	{
		if(enable)
		{
			// Halt drops the pitch by 4 over half a second, and release raises it by 4. If either
			// step hits the range limit, the two steps no longer cancel.
			ChangeMusicPitch(-4f, 0.5f);
		}
		else
		{
			ChangeMusicPitch(4f, 0.5f);
		}
	}

	public void FXLowPass(float faderLevel)
	{
		// The clamped level x is mapped to 2x-1, so the two faders come out as sqrt(x) and
		// sqrt(1-x), and their squares always sum to 1. For example, 0.9 gives low-pass about
		// 0.949 and global about 0.316, while 0 gives low-pass 0 and global 1.
		faderLevel = Mathf.Clamp (faderLevel, 0f, 1f);
		faderLevel = Mathf.Lerp(-1f, 1f, Mathf.InverseLerp(0f, 1f, faderLevel));
		ERRCHECK (lowpass_mixer.setFaderLevel(Mathf.Sqrt(0.5f * (1f + faderLevel))));
		ERRCHECK (global_mixer.setFaderLevel(Mathf.Sqrt(0.5f * (1f - faderLevel))));
	}

    public void FXReverb(float faderLevel)
    {
		faderLevel = Mathf.Clamp (faderLevel, 0f, 1f);
		faderLevel = Mathf.Lerp(-1f, 1f, Mathf.InverseLerp(0f, 1f, faderLevel));
		// Same mapping as FXLowPass, but only the reverb bus moves: 0.5 gives about 0.707, and 1
		// gives 1.
		ERRCHECK(reverb_mixer.setFaderLevel(Mathf.Sqrt(0.5f * (1f + faderLevel))));
    }

	public void FXPitchDrop(float delta = -2f, float duration = 1.1f, bool isChangeRelative = true)
	{
		// A running bend, from this method or from ChangeMusicPitch, is cut off. The pitch snaps
		// back to the value saved when the last drop began.
		if(isPitchBending)
		{
			// Bends are started from an IEnumerator, which a stop by name does not reach; they are
			// the only coroutines this engine runs.
			StopAllCoroutines();
			pitchVal = pitchBendOriginalPitch;
			ERRCHECK(music_pitch.setValue(pitchBendOriginalPitch));
			isPitchBending = false;
		}

		if(isChangeRelative)
		{
			// The pitch jumps down at once and then bends back to where it was. With the defaults
			// and pitchVal 0, it goes to -2 and returns to 0 over 1.1 seconds. This path does not
			// clamp to the parameter range.
			pitchBendOriginalPitch = pitchVal;
			ERRCHECK(music_pitch.setValue(pitchVal+delta));			
			StartCoroutine(CR_PitchBend(duration, pitchVal+delta, pitchVal));
		}
		else
		{
			pitchBendOriginalPitch = pitchVal;
			ERRCHECK(music_pitch.setValue(delta));			
			StartCoroutine(CR_PitchBend(duration, delta, pitchVal));
		}
	}

	private System.Collections.IEnumerator CR_PitchBend(float duration, float from, float to)
	{
		isPitchBending = true;
		
		// t advances by deltaTime/duration each frame. For example, a 2 second bend at 60 frames
		// per second adds about 0.0083 per frame and takes about 120 frames.
		float speed = 1f / duration;
		float t = 0f;

		while (t < 1f)
		{
			pitchVal = Mathf.Lerp(from, to, t);
			music_pitch.setValue(pitchVal);
			yield return null;
			// Time is added after the yield, so the last step may stop just short of reaching to;
			// to is written once the loop ends.
			t += Time.deltaTime * speed;
		}
		pitchVal = to;
		music_pitch.setValue(pitchVal);
		
		isPitchBending = false;
	}

	// 0 - means normal, no distortion at all
	// 1 - means completely distorted (max distortion level)
	public void FXDistortion(float faderLevel)
    {
		faderLevel = Mathf.Clamp (faderLevel, 0f, 1f);
		faderLevel = Mathf.Lerp(-1f, 1f, Mathf.InverseLerp(0f, 1f, faderLevel));
		// Same square-root mapping as the other FX methods: 0 gives 0, 0.5 gives about 0.707, and
		// 1 gives 1.
		ERRCHECK (distortion_mixer.setFaderLevel(Mathf.Sqrt(0.5f * (1f + faderLevel))));
	}

	public void FXSkip(float delta = 0.5f)
	{
	}

	/// <summary>
	/// This method will set volume for a given category.
	/// Setting volume for GLOBAL category will automatically change volumes for all other categories (including MUSIC, SFX and VOX)
	/// </summary>
	public void SetVolume(SoundType category, float volume)
	{
		switch(category)
		{
		case SoundType.GLOBAL:
                // The VCAs are separate from the global bus fader, which FXLowPass moves, so
                // volume settings and the low-pass crossfade do not overwrite each other.
                ERRCHECK (music_vca.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
                ERRCHECK (sfx_vca.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
                ERRCHECK (vox_vca.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			break;
		case SoundType.MUSIC:
                ERRCHECK (music_vca.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			break;
		case SoundType.SFX:
                ERRCHECK (sfx_vca.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			break;
		case SoundType.VOX:
                ERRCHECK (vox_vca.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			break;
		}
	}

	public bool IsPlaying(string name)
	{
		FMOD.Studio.SOUND_INFO si;
		ERRCHECK(global_studio.System.getSoundInfo(name, out si));
		return false;
	}

	/// <summary>
	/// Returns true only for FMOD.RESULT.OK, so callers can branch on the result while failures are
	/// logged as errors.
	/// </summary>
	public bool ERRCHECK(FMOD.RESULT error)
	{
		if (error != FMOD.RESULT.OK)
		{
			Debug.LogError("[XAudioEngine]::ERRCHECK: " + error.ToString());
			return false;
		}
		return true;
	}

	public string GetMediaPath(string fileName)
	{
		fileName = fileName.Insert(0, "file:///android_asset/Content/audio/");
		return fileName;
	}
}
