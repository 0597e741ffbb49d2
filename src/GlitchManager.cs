/*
 * Schedules random glitches and staged glitch events during a round. The object deactivates itself
 * in Awake and is switched back on by GameManager's begin-game event, which resets both countdowns
 * and builds a weighted spawn-rate table from the glitch types that have registered themselves.
 * Update then counts down while GameManager allows spawning. A due glitch is picked by weight; its
 * background animation starts at once and the glitch begins one second later in a coroutine. A
 * planned event starts SECONDS_BEFORE_EVENT into the round behind a three-second warning, and a
 * saved round countdown, lowered at each game over, decides when the next Infinite round plans
 * one.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton driven by GameManager events: it stays inactive until a round begins, then counts down
/// to random glitches and, in Infinite mode, to one staged glitch event per round.
/// </summary>
public class GlitchManager : MonoBehaviour {

    /// <summary>
    /// Seconds after a TapToDismiss glitch is triggered during which GetGlitchType swaps any
    /// further TapToDismiss pick for DivideByZero.
    /// </summary>
    private const float TTD_SPAWN_DELAY = 14f;

    private static GlitchManager instance = null;
    public static GlitchManager Instance {
        get {
            return instance;
        }
    }

    /// <summary>
    /// Base delay between glitches, read from the current difficulty; GetSpawnDelay spreads it by
    /// plus or minus 25 percent.
    /// </summary>
    public static float GlitchSpawnTime {
        get {
            return GameManager.Instance.Difficulty.GetFloatValue(GameManager.Instance.Difficulty.GlitchSpawnTime);
        }
    }

    public DeadPixelsGlitch deadPixels;

    [SerializeField]
    private bool isTesting;
    /// <summary>
    /// Weights per glitch type, rebuilt in OnBeginGame with 0 for types not unlocked; index i holds
    /// the weight for (GlitchType)i.
    /// </summary>
    private float[] spawnRates;

    /// <summary>
    /// Cleared for TTD_SPAWN_DELAY seconds after each TapToDismiss trigger and set back to true at
    /// each round start.
    /// </summary>
    private bool canSpawnTapToDismiss;

    /// <summary>
    /// Seconds left until Update triggers the next glitch; every TriggerGlitch call refills it.
    /// </summary>
    private float timeUntilNextGlitch;

    /// <summary>
    /// Filled through AddToActiveGlitches, which skips duplicates, and emptied through
    /// RemoveFromActiveGlitches.
    /// </summary>
    private System.Collections.Generic.List<Glitch> activeGlitches = new System.Collections.Generic.List<Glitch>();
    /// <summary>
    /// Static so glitches and events can add themselves from their own Awake; one type can hold
    /// several Glitch variants, and only types present here get a nonzero spawn rate. A destroyed
    /// glitch or event removes itself, so after a scene reload only the new ones are here.
    /// </summary>
    private static System.Collections.Generic.Dictionary<GlitchType, System.Collections.Generic.List<Glitch>> unlockedGlitches = new System.Collections.Generic.Dictionary<GlitchType, System.Collections.Generic.List<Glitch>>();
    /// <summary>
    /// Unlocked events without duplicates; OnBeginGame plans an event only when this is non-empty,
    /// and the countdown reset in OnGameOver shrinks as it grows.
    /// </summary>
    private static System.Collections.Generic.List<GlitchEvent> unlockedEvents = new System.Collections.Generic.List<GlitchEvent>();

    /// <summary>
    /// Upper bound for the saved round countdown; after an event round the countdown restarts at
    /// this minus half the unlocked event count.
    /// </summary>
    public int MAX_ROUNDS_UNTIL_EVENT;
    /// <summary>
    /// Seconds into a round before a planned event triggers.
    /// </summary>
    public float SECONDS_BEFORE_EVENT;
    /// <summary>
    /// Divisor for the glitch delay while an event is active: a value of 2 halves the time between
    /// glitches.
    /// </summary>
    public float GLITCH_SPAWN_MODIFIER;

    /// <summary>
    /// Rounds left before an Infinite round plans an event, stored in SaveManager rather than on
    /// this object.
    /// </summary>
    public static int RoundsUntilGlitchEvent {
        get {
            return Core.Instance.SaveManager.RoundsUntilGlitchEvent;
        }
        set {
            Core.Instance.SaveManager.RoundsUntilGlitchEvent = value;
        }
    }
    /// <summary>
    /// Stored as an int in SaveManager; GetGlitchEventType steps away from this type when picking
    /// at random.
    /// </summary>
    public static GlitchEventType LastGlitchEventSpawned {
        get {
            return (GlitchEventType)Core.Instance.SaveManager.LastGlitchEventSpawned;
        }
        set {
            Core.Instance.SaveManager.LastGlitchEventSpawned = (int)value;
        }
    }
    /// <summary>
    /// Set and cleared by GlitchEvent's begin and end notifications; while non-null, glitches spawn
    /// faster.
    /// </summary>
    public static GlitchEvent ActiveEvent = null;
    private float timeUntilNextEvent;
    /// <summary>
    /// Whether this round's event has been triggered; reset in OnBeginGame.
    /// </summary>
    private static bool hasEventSpawned;
    /// <summary>
    /// Decided once per round in OnBeginGame; Update runs the event countdown only while this is
    /// true and no event has spawned.
    /// </summary>
    private static bool willEventSpawn;
    /// <summary>
    /// Forced event type, set when an event unlocks and cleared when any event begins; TriggerEvent
    /// uses it before any random pick.
    /// </summary>
    public static GlitchEventType? NextEvent = null;

    public GameObject eventWarningDBZ;

    /// <summary>
    /// Keeps the first instance and subscribes to game and event notifications, then deactivates
    /// the object so Update does nothing until OnBeginGame reactivates it.
    /// </summary>
    private void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        // Testing lets the next Infinite round plan an event that triggers five seconds in.
        if (isTesting) {
            MAX_ROUNDS_UNTIL_EVENT = 0;
            SECONDS_BEFORE_EVENT = 5f;
            RoundsUntilGlitchEvent = 0;
        }

        GameManager.OnBeginGame += OnBeginGame;
        GameManager.OnGameOver += OnGameOver;
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;

        GlitchEvent.OnUnlock += OnGlitchEventUnlocked;
        GlitchEvent.OnBegin += OnGlitchEventBegan;
        GlitchEvent.OnEnd += OnGlitchEventEnded;

        gameObject.SetActive(false);
    }

    private void Update() {
        // Countdowns stop whenever GameManager disallows spawning; pause and game over also clear
        // enabled, which stops Update altogether.
        if (GameManager.Instance.CanSpawn) {
            timeUntilNextGlitch -= Time.deltaTime;
            if (timeUntilNextGlitch < 0f) {
                TriggerGlitch();
            }

            // Both flags gate the event timer, so this countdown fires at most one event per
            // round.
            if (!hasEventSpawned && willEventSpawn) {
                timeUntilNextEvent -= Time.deltaTime;

                if (timeUntilNextEvent < 0f) {
                    TriggerEvent();
                }
            }
        }
    }

    /// <summary>
    /// Runs at the start of each round: it reactivates the object and Update, refills both
    /// countdowns and rebuilds the spawn-rate table from what is unlocked now.
    /// </summary>
    private void OnBeginGame() {
        gameObject.SetActive(true);

        enabled = true;

        timeUntilNextGlitch = GetSpawnDelay();
        timeUntilNextEvent = SECONDS_BEFORE_EVENT;
        hasEventSpawned = false;
        canSpawnTapToDismiss = true;

        // An event is planned only in Infinite mode, once the saved round countdown reaches zero and
        // something is unlocked.
        if (unlockedEvents.Count > 0 && RoundsUntilGlitchEvent == 0 && GameManager.Instance.CurrentRound.GameMode == GameMode.Infinite) {
            willEventSpawn = true;
        } else {
            willEventSpawn = false;
        }

        // Store every single glitch's spawn rates
        spawnRates = new float[] {
            unlockedGlitches.ContainsKey(GlitchType.BlankScreen) ? GameManager.Instance.Difficulty.BlankScreenSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.DivideByZero) ? GameManager.Instance.Difficulty.DivideByZeroSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.EnemyChips) ? GameManager.Instance.Difficulty.EnemyChipsSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.EnemyRGB) ? GameManager.Instance.Difficulty.EnemyRGBSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.FrameRate) ? GameManager.Instance.Difficulty.FrameRateSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.GridDestruction) ? GameManager.Instance.Difficulty.GridDestructionSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.PlayerChips) ? GameManager.Instance.Difficulty.PlayerChipsSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.PlayerRGB) ? GameManager.Instance.Difficulty.PlayerRGBSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.PlayerTrail) ? GameManager.Instance.Difficulty.PlayerTrailSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.ScreenGrab) ? GameManager.Instance.Difficulty.ScreenGrabSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.TapToDismiss) ? GameManager.Instance.Difficulty.TapToDismissSpawnChance : 0f,
            unlockedGlitches.ContainsKey(GlitchType.TimeWarping) ? GameManager.Instance.Difficulty.TimeWarpingSpawnChance : 0f,
        };
    }

    /// <summary>
    /// Stops Update and lowers the saved countdown, never below 0. If it reaches 0 in a round whose
    /// event fired, it restarts at MAX_ROUNDS_UNTIL_EVENT minus half the unlocked events with
    /// integer division: 6 and 3 events give 6 - 1 = 5. If it reaches 0 without an event firing, it
    /// stays 0, so the next Infinite round plans one.
    /// </summary>
    private void OnGameOver() {
        enabled = false;
        RoundsUntilGlitchEvent = Mathf.Max(0, RoundsUntilGlitchEvent - 1);
        if (RoundsUntilGlitchEvent == 0 && hasEventSpawned) {
            RoundsUntilGlitchEvent = Mathf.Max(0, MAX_ROUNDS_UNTIL_EVENT - unlockedEvents.Count / 2);
        }
    }

    /// <summary>
    /// Disabling the component halts Update while running coroutines continue, which is why the
    /// coroutines below check isActiveAndEnabled.
    /// </summary>
    private void OnPause() {
        enabled = false;
    }

    private void OnResume() {
        enabled = true;
    }

    /// <summary>
    /// A newly unlocked event is forced to be the next one and to appear in the next Infinite round.
    /// </summary>
    private void OnGlitchEventUnlocked(GlitchEvent glitchEvent) {
        NextEvent = glitchEvent.Type;
        RoundsUntilGlitchEvent = 0;
    }

    /// <summary>
    /// Clearing NextEvent makes a forced event apply once; saving the type lets the next random
    /// pick avoid repeating it.
    /// </summary>
    private void OnGlitchEventBegan(GlitchEvent glitchEvent) {
        ActiveEvent = glitchEvent;
        NextEvent = null;
        LastGlitchEventSpawned = glitchEvent.Type;
    }

    void OnGlitchEventEnded(GlitchEventType type) {
        ActiveEvent = null;
    }

    /// <summary>
    /// Groups glitches by Type and creates the list on the first one; a type's presence as a key is
    /// what gives it a nonzero weight in the next OnBeginGame.
    /// </summary>
    public static void AddUnlockedGlitch(Glitch newGlitch) {
        if (!unlockedGlitches.ContainsKey(newGlitch.Type)) {
            unlockedGlitches.Add(newGlitch.Type, new System.Collections.Generic.List<Glitch>(1) { newGlitch });
        } else {
            unlockedGlitches[newGlitch.Type].Add(newGlitch);
        }
    }

    /// <summary>
    /// Drops the key once its last glitch is gone, so the type counts as locked again; a glitch
    /// that was never added changes nothing.
    /// </summary>
    public static void RemoveUnlockedGlitch(Glitch glitch) {
        if (unlockedGlitches.ContainsKey(glitch.Type) && unlockedGlitches[glitch.Type].Remove(glitch) && unlockedGlitches[glitch.Type].Count == 0) {
            unlockedGlitches.Remove(glitch.Type);
        }
    }

    public void TriggerGlitch() {
        TriggerGlitch(GetGlitchType());
    }

    /// <summary>
    /// Refills the glitch countdown before checking the type, so the timer restarts even when
    /// nothing spawns. With an event active, the delay is divided by GLITCH_SPAWN_MODIFIER: a 9 s
    /// delay and a modifier of 3 give 3 s.
    /// </summary>
    public void TriggerGlitch(GlitchType type) {
        // Glitches spawn more frequently when an event is triggered
        timeUntilNextGlitch = GetSpawnDelay() * (ActiveEvent == null ? 1f : (1f / GLITCH_SPAWN_MODIFIER));

        // A type that is not unlocked, such as GetGlitchType's DivideByZero fallback, spawns nothing.
        System.Collections.Generic.List<Glitch> glitches;
        if (!unlockedGlitches.TryGetValue(type, out glitches)) {
            return;
        }

        if (glitches.Count > 1) {
            // Pick a random glitch of the unlocked glitches of that type
            StartCoroutine(CR_TriggerGlitch(glitches[UnityEngine.Random.Range(0, glitches.Count)]));
        } else {
            // Only one glitch of that type unlocked
            StartCoroutine(CR_TriggerGlitch(glitches[0]));
        }

        // Dead pixels jitter at the moment of the trigger, a second before the chosen glitch
        // begins.
        deadPixels.Jitter();
    }

    /// <summary>
    /// Roulette pick: walks cumulative ranges [min, max) over spawnRates and casts the matching
    /// index to GlitchType, so the array order must follow the enum numbering. With weights 2, 0, 3
    /// and the rest 0, the total is 5; a rand of 3.5 skips [0,2) and the empty [2,2), then lands in
    /// [2,5), index 2. A rand outside every range keeps the DivideByZero default.
    /// </summary>
    private GlitchType GetGlitchType() {
        // Pick a random glitch based on probability
        GlitchType type = GlitchType.DivideByZero;
        float totalSpawnRate = spawnRates.Sum();
        float rand = UnityEngine.Random.Range(0f, totalSpawnRate);
        float min = 0f;
        float max = spawnRates[0];
        for (int i = 0; i < spawnRates.Length; i++) {
            if (rand >= min && rand < max) {
                type = (GlitchType)i;
                break;
            }
            if (i < spawnRates.Length - 1) {
                min = max;
                max += spawnRates[i + 1];
            }
        }

        if (!canSpawnTapToDismiss && type == GlitchType.TapToDismiss) {
            // Prevent too many TTD glitches in a row
            return GlitchType.DivideByZero;
        }
        return type;
    }

    /// <summary>
    /// Background animations for DivideByZero and GridDestruction start immediately and the glitch
    /// a second later. The glitch begins only if the manager is still active and enabled then, so a
    /// pause or game over during the wait drops it.
    /// </summary>
    private IEnumerator CR_TriggerGlitch(Glitch glitch) {
        if (glitch.Type == GlitchType.DivideByZero) {
            BackgroundManager.Instance.AnimateBackground(BackgroundAnimation.DivideByZero, true, true);
        }
        if (glitch.Type == GlitchType.GridDestruction) {
            BackgroundManager.Instance.AnimateBackground(BackgroundAnimation.GridDestruction, true, true);
        }

        // TapToDismiss blocks further TapToDismiss picks from the moment it is triggered, before
        // it begins.
        if (glitch.Type == GlitchType.TapToDismiss) {
            StartCoroutine(CR_TapToDismissSpawned());
        }

        yield return new WaitForSeconds(1f);

        if (isActiveAndEnabled) {
            glitch.Begin();
        }
    }

    private IEnumerator CR_TapToDismissSpawned() {
        canSpawnTapToDismiss = false;
        yield return new WaitForSeconds(TTD_SPAWN_DELAY);
        canSpawnTapToDismiss = true;
    }

    /// <summary>
    /// Walks backwards so glitches that leave the list during End do not shift entries not yet
    /// visited.
    /// </summary>
    public void StopActiveGlitches() {
        for (int i = activeGlitches.Count - 1; i >= 0; i--) {
            activeGlitches[i].End();
        }
    }

    /// <summary>
    /// Random factor of 0.75 to 1.25: a base of 8 s gives a delay of 6 to 10 s.
    /// </summary>
    private float GetSpawnDelay() {
        return GlitchSpawnTime * UnityEngine.Random.Range(0.75f, 1.25f);
    }

    public void AddToActiveGlitches(Glitch glitch) {
        if (!activeGlitches.Contains(glitch)) {
            activeGlitches.Add(glitch);
        }
    }
    public void RemoveFromActiveGlitches(Glitch glitch) {
        activeGlitches.Remove(glitch);
    }

    public static void AddToUnlockedEvents(GlitchEvent newEvent) {
        if (!unlockedEvents.Contains(newEvent)) {
            unlockedEvents.Add(newEvent);
        }
    }
    public static void RemoveFromUnlockedEvents(GlitchEvent glitchEvent) {
        unlockedEvents.Remove(glitchEvent);
    }

    /// <summary>
    /// A forced NextEvent wins; otherwise the pick is a random unlocked type, moved off the last
    /// one spawned when it matches.
    /// </summary>
    public void TriggerEvent() {
        if (NextEvent != null) {
            TriggerEvent(NextEvent.Value);
        } else {
            TriggerEvent(GetGlitchEventType());
        }
    }

    /// <summary>
    /// Uses the first unlocked event of that type. hasEventSpawned is set after StartCoroutine,
    /// whose body has already run up to its first yield, so the coroutine still sees the earlier
    /// value.
    /// </summary>
    public void TriggerEvent(GlitchEventType type) {
        var tempGlitchEvent = unlockedEvents.Where(x => x.Type == type).FirstOrDefault();

        if (tempGlitchEvent != null) {
            StartCoroutine(CR_TriggerEvent(tempGlitchEvent));
            hasEventSpawned = true;
        } else {
            Debug.LogWarning("[GlitchManager]::Tried to despawn <" + type + "> before it was unlocked");
        }
    }

    /// <summary>
    /// The warning shows only when no event had been triggered yet this round. The event then waits
    /// out any pause and begins only if the manager is still active and enabled.
    /// </summary>
    private IEnumerator CR_TriggerEvent(GlitchEvent glitchEvent) {
        if (!hasEventSpawned) {
            eventWarningDBZ.SetActive(true);
            yield return new WaitForSeconds(3f);
            eventWarningDBZ.SetActive(false);
        }

        while (GameManager.Instance.IsPaused) {
            yield return null;
        }

        if (isActiveAndEnabled) {
            glitchEvent.Begin();
        }
    }

    /// <summary>
    /// Takes a random index and, if it matches the last type spawned, steps once to the next entry
    /// with wraparound: with three events, drawing index 2 gives index 0. With a single event it
    /// returns that event's type anyway. Needs at least one unlocked event.
    /// </summary>
    GlitchEventType GetGlitchEventType() {
        var randomIndex = UnityEngine.Random.Range(0, unlockedEvents.Count);
        if (unlockedEvents[randomIndex].Type == LastGlitchEventSpawned) {
            randomIndex = (randomIndex + 1) % unlockedEvents.Count;
        }
        return unlockedEvents[randomIndex].Type;
    }

    public void StopActiveEvent() {
        if (ActiveEvent != null) {
            ActiveEvent.End();
        }
    }
}
