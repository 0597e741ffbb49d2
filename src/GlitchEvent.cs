/*
 * Serves as the base for glitch events. Awake registers the event with GlitchManager if the
 * player's level already reaches unlockLevel; otherwise it waits on level-ups. Either way, it then
 * hides the object. Begin and End form a pair guarded by isActive: Begin subscribes to game over,
 * exit, pause and resume, shows the object and raises OnBegin, and End undoes each step and raises
 * OnEnd with the event's type.
 */
using UnityEngine;
using Pathfinding;

public class GlitchEvent : MonoBehaviour {
    public bool isTesting;
    public int unlockLevel;
    public string eventName;
    public string spriteName;

    /// <summary>
    /// OnUnlock and OnBegin start null, so something must subscribe before an unlock or a Begin
    /// raises them.
    /// </summary>
    public static System.Action<GlitchEvent> OnUnlock;
    public static System.Action<GlitchEvent> OnBegin;
    public static System.Action<GlitchEventType> OnEnd;

    private bool isActive = false;

    public GlitchEventType Type { get; protected set; }

    protected virtual void Awake () {
        // isTesting forces unlock level 0, so the event registers at once.
        if (isTesting) {
            unlockLevel = 0;
        }
        if (unlockLevel <= ExpManager.Instance.Level) {
            GlitchManager.AddToUnlockedEvents(this);
        } else {
            ExpManager.OnLevelUp += OnLevelUp;
        }
        // Stays inactive until Begin shows it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A destroyed event leaves the unlocked list and the level-up event, so it is never begun.
    /// </summary>
    private void OnDestroy () {
        GlitchManager.RemoveFromUnlockedEvents(this);
        ExpManager.OnLevelUp -= OnLevelUp;
    }

	/// <summary>
	/// Game over and exit both end a running event, while pause only stops Update.
	/// </summary>
	protected virtual void OnGameOver () {
		End();
	}

	protected virtual void OnGameExit () {
		End();
	}

	protected virtual void OnPause () {
		enabled = false;
	}

	protected virtual void OnResume () {
		enabled = true;
	}

    private void OnLevelUp (int level) {
        // Unsubscribes right after unlocking, so a later level-up cannot register the event twice.
        if (level >= unlockLevel) {
            GlitchManager.AddToUnlockedEvents(this);
            OnUnlock.Invoke(this);
            ExpManager.OnLevelUp -= OnLevelUp;
        }
    }

    public virtual bool Begin () {
        // A Begin while already active returns false and subscribes nothing, keeping one set of
        // subscriptions per run.
        if (isActive) {
            return false;
        } else {
            GameManager.OnGameOver += OnGameOver;
			GameManager.OnGameExit += OnGameExit;
			GameManager.OnPause += OnPause;
			GameManager.OnResume += OnResume;
            enabled = true;
            gameObject.SetActive(true);
            OnBegin.Invoke(this);
            isActive = true;
            return true;
        }
    }

    public virtual bool End () {
        if (!isActive) {
            return false;
        } else {
			GameManager.OnGameOver -= OnGameOver;
			GameManager.OnGameExit -= OnGameExit;
			GameManager.OnPause -= OnPause;
			GameManager.OnResume -= OnResume;
			gameObject.SetActive(false);
            OnEnd.Invoke(Type);
            isActive = false;
            return true;
        }
    }
}
