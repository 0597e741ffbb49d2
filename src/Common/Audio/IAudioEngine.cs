/*
 * Base for a singleton FMOD Studio audio engine that lives on a persistent GameObject. Awake keeps
 * the first instance and destroys the GameObject of any later one. Start looks up the global bus
 * and the MUSIC, SFX and VOX VCAs, and Update ticks the studio system every frame. Play checks
 * each event's description: one-shots are fired and forgotten, while looping events are cached by
 * name so that Stop(name) can reach them later. Mute acts on the global bus and SetVolume on the
 * VCAs, and every FMOD result goes through ErrorCheck, which logs failures.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Common.Audio
{
public abstract class IAudioEngine : MonoBehaviour
{
	public enum SoundType
	{
		GLOBAL,
		MUSIC,
		SFX,
		VOX
	}
	#region singleton
	/// <summary>
	/// Set by the first engine's Awake; Instance reads null before any Awake has run.
	/// </summary>
	private static IAudioEngine instance = null;
	public static IAudioEngine Instance { get { return instance; } }
	#endregion

	protected FMOD_StudioSystem fmod_studio;
	protected FMOD.Studio.Bus global_mixer;
	protected FMOD.Studio.VCA vca_music;
	protected FMOD.Studio.VCA vca_sfx;
	protected FMOD.Studio.VCA vca_vox;

	protected bool isMuted;
	protected  Dictionary<string, FMOD.Studio.EventInstance> loopingSounds = new Dictionary<string, FMOD.Studio.EventInstance>();

    protected virtual void Awake()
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
		fmod_studio = FMOD_StudioSystem.instance;
		isMuted = false;
    }

    protected virtual void Start()
    {
		// These paths must exist in the loaded banks; a failed lookup is only logged, and Start
		// carries on with the remaining lookups.
		ErrorCheck(fmod_studio.System.getBus("bus:/Global", out global_mixer));
		ErrorCheck(fmod_studio.System.getVCA ("vca:/MUSIC", out vca_music));
        ErrorCheck(fmod_studio.System.getVCA("vca:/SFX", out vca_sfx));
        ErrorCheck(fmod_studio.System.getVCA("vca:/VOX", out vca_vox));

		DontDestroyOnLoad(this);
    }

	protected void Disable()
	{
		ErrorCheck(fmod_studio.System.release());
	}

	
	protected void Update()
	{
		fmod_studio.System.update();
	}

	public bool Play(string name)
	{
		return Play(name, Vector3.zero);
	}

	public bool Play(string name, Vector3 position)
	{		
		// A fresh instance is fetched on every call; it is only kept when the event is looping and
		// not cached yet, else it is released.
		FMOD.Studio.EventInstance ei = fmod_studio.GetEvent("event:/" + name);
		FMOD.Studio.EventDescription ed = null;
        ei.getDescription(out ed);
        bool isOneShot = true;
        ed.isOneshot(out isOneShot);

        // One-shot events are fired through PlayOneShot, and the instance fetched above is not
        // started but released.
        if (isOneShot)
        {
            ErrorCheck(ei.release());
            fmod_studio.PlayOneShot("event:/" + name, position);
            return true;
        }
        else
        {
            // Stop(name) can only reach instances kept in this dictionary, so only looping events
            // are stored here.
            if (!loopingSounds.ContainsKey(name))
            {
                loopingSounds.Add(name, ei);
            }
            else
            {
                ErrorCheck(ei.release());
            }
            // Returns false if starting the cached instance fails.
            return ErrorCheck(loopingSounds[name].start());
        }
	}

    public void Stop()
    {
        ErrorCheck(global_mixer.stopAllEvents(FMOD.Studio.STOP_MODE.IMMEDIATE));
    }

	public void Stop(string name, bool allowFadeout = false)
	{
		if( !loopingSounds.ContainsKey(name)) 
		{			
			Debug.Log("[IAudioEngine}::Key <"+name+"> not found. Are you sure it's a looping sound?");
			return;
		}
		
		FMOD.Studio.PLAYBACK_STATE state;
		ErrorCheck(loopingSounds[name].getPlaybackState (out state));
        // An instance that is stopped or still stopping is left alone, and it stays cached so the
        // next Play(name) starts it again.
        if (state == FMOD.Studio.PLAYBACK_STATE.STARTING || state == FMOD.Studio.PLAYBACK_STATE.PLAYING)
        {
            if (allowFadeout)
            {
                ErrorCheck(loopingSounds[name].stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT));
            }
            else
            {
                ErrorCheck(loopingSounds[name].stop(FMOD.Studio.STOP_MODE.IMMEDIATE));
            }
        }
	}

    public void Mute(bool mute)
	{
		if(mute) {
			isMuted = true;
			ErrorCheck(global_mixer.setMute(true));
		}
		else {
			isMuted = false;
			ErrorCheck(global_mixer.setMute(false));
		}
	}

	public void SetVolume(SoundType category, float volume)
	{
		switch(category)
		{
		case SoundType.GLOBAL:
			// Volume is clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0. GLOBAL writes the
			// same level to all three VCAs and leaves the global bus fader untouched.
			ErrorCheck (vca_music.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			ErrorCheck (vca_sfx.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			ErrorCheck (vca_vox.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			break;
		case SoundType.MUSIC:
			ErrorCheck (vca_music.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			break;
		case SoundType.SFX:
			ErrorCheck (vca_sfx.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			break;
		case SoundType.VOX:
			ErrorCheck (vca_vox.setFaderLevel (Mathf.Clamp(volume, 0, 1)));
			break;
		}
	}

	public bool IsPlaying(string name)
	{
		FMOD.Studio.SOUND_INFO si;
		ErrorCheck(fmod_studio.System.getSoundInfo(name, out si));
		return false;
	}

    /// <summary>
    /// Returns true only for FMOD.RESULT.OK, so callers can test the result in conditions while
    /// failures are logged as errors.
    /// </summary>
    protected bool ErrorCheck(FMOD.RESULT error)
	{
		if (error != FMOD.RESULT.OK)
		{
			Debug.LogError("[IAudioEngine]::ERROR: " + error.ToString());
			return false;
		}
		return true;
	}
}
}
