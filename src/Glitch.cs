/*
 * Base for glitches that stay hidden until the player's level reaches unlockLevel. Awake
 * subscribes to pause and resume, then either registers the glitch as unlocked at once or waits on
 * level-up events, and finally deactivates the object. Begin shows and enables the glitch, adds it
 * to the active list and subscribes End to game over and game exit. End reverses each of those
 * steps. Pause and resume only toggle the component's enabled flag.
 */
using UnityEngine;

public abstract class Glitch : MonoBehaviour
{
    public bool isTesting;
    public int unlockLevel;
    public string glitchName;
    public string spriteName;

    public bool IsLocked { get { return unlockLevel > ExpManager.Instance.Level; } }
    public GlitchType Type { get; protected set; }

    public static System.Action<Glitch> OnUnlock = delegate { };

    protected virtual void Awake()
    {
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;

        // Forcing unlockLevel to 0 makes the check below pass for any player level of zero or
        // more.
        if (isTesting)
            unlockLevel = 0;

        if (unlockLevel <= ExpManager.Instance.Level)
            GlitchManager.AddUnlockedGlitch(this);
        else
            ExpManager.OnLevelUp += OnLevelUp;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// A destroyed glitch leaves the unlocked list and the static events, so it is never begun.
    /// </summary>
    private void OnDestroy()
    {
        GlitchManager.RemoveUnlockedGlitch(this);
        GameManager.OnPause -= OnPause;
        GameManager.OnResume -= OnResume;
        ExpManager.OnLevelUp -= OnLevelUp;
    }

    protected virtual void OnPause()
    {
        enabled = false;
    }

    protected virtual void OnResume()
    {
        enabled = true;
    }

    /// <summary>
    /// Only subscribed while the glitch is locked, and it unsubscribes after unlocking, so the
    /// glitch is added and announced once. With unlockLevel 5 it ignores a level-up to 4 and
    /// unlocks on the one to 5.
    /// </summary>
    private void OnLevelUp(int level)
    {
        if (level >= unlockLevel)
        {
            GlitchManager.AddUnlockedGlitch(this);
            OnUnlock(this);
            ExpManager.OnLevelUp -= OnLevelUp;
        }
    }

    public virtual void Begin()
    {
        enabled = true;
        gameObject.SetActive(true);
        GlitchManager.Instance.AddToActiveGlitches(this);

        // End removes both of these subscriptions again, so a running glitch is ended by the first
        // game over or exit and not by later ones.
        GameManager.OnGameOver += End;
        GameManager.OnGameExit += End;
    }

    public virtual void End()
    {
        enabled = false;
        gameObject.SetActive(false);
        GlitchManager.Instance.RemoveFromActiveGlitches(this);

        GameManager.OnGameOver -= End;
        GameManager.OnGameExit -= End;
    }
}
