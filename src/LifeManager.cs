/*
 * Keeps the player's life count, stored in SaveManager, as a persistent singleton and adds lives
 * from finished ads, completed missions, earned medals, purchases and a timed refill. Every write
 * through Lives calls LivesChanged, which schedules a refill when the count is at most
 * LIVES_REFILL_THRESHOLD and cancels it otherwise, then raises OnLivesChanged. InvokeRepeating
 * polls a scheduled refill once a second, reports the time left through OnLivesTimerTick and adds
 * LivesAwardedForWait once that time has passed.
 */
using UnityEngine;
using System;

public class LifeManager : MonoBehaviour {
    /// <summary>
    /// At or below this count a refill is scheduled: 4 lives start one, 5 cancel it.
    /// </summary>
    public const int LIVES_REFILL_THRESHOLD = 4;

    private static LifeManager instance = null;

    public static event LivesChangedDelegate OnLivesChanged = delegate { };
    public static event LivesTimerTickDelegate OnLivesTimerTick = delegate { };
    /// <summary>
    /// Pending refill moment, where null means none is pending; only SetLivesRefillTime gives it a
    /// value.
    /// </summary>
    public static DateTime? LivesRefillTime = null;

    public int Lives {
        get {
            return Core.Instance.SaveManager.Lives;
        }
        set {
            Core.Instance.SaveManager.Lives = value;
            LivesChanged(value);
        }
    }

    public DateTime TimeOfLivesRefill {
        get {
            return Core.Instance.SaveManager.TimeOfLivesRefill;
        }
        set {
            Core.Instance.SaveManager.TimeOfLivesRefill = value;
        }
    }

    public int LivesAwardedForAd {
        get {
            return livesAwardedForAd;
        }
    }

    public int LivesAwardedForWait {
        get {
            return livesAwardedForWait;
        }
    }
    public static LifeManager Instance {
        get {
            return instance;
        }
    }

    [SerializeField]
    private int livesAwardedForAd = 10;
    [SerializeField]
    private int livesAwardedForWait = 10;

    /// <summary>
    /// The amount of lives at the start of the session
    /// </summary>
    private int livesOnStart;

    void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Keeps the object across scene loads, records the starting count for GetLivesDifference and
    /// subscribes to reward sources; a low count starts the once-a-second check right away.
    /// </summary>
    void Start() {
        DontDestroyOnLoad(this);
        livesOnStart = Lives;
        if (Lives <= LIVES_REFILL_THRESHOLD) {
            StartLivesTimer();
        }
        AdManager.OnAdFinished += OnAdFinished;
        Mission.OnCompleted += OnMissionComplete;
        IterationModule.OnMedalEarned += OnMedalEarned;
    }

    /// <summary>
    /// Returning to the app runs one check at once, so a refill whose time passed in the meantime
    /// is granted immediately.
    /// </summary>
    void OnApplicationPause(bool loseFocus) {
        if (loseFocus) {
            SetAllNotifications();
        } else {
            CheckIfLivesNeedRefilling();
        }
    }

    /// <summary>
    /// Only the "lives-refill" ad zone pays out, and it also drops any pending refill and stops its
    /// polling.
    /// </summary>
    void OnAdFinished(string lastZonePlayed) {
        if (lastZonePlayed == "lives-refill") {
            Lives += livesAwardedForAd;
            LivesRefillTime = null;
            CancelInvoke("CheckIfLivesNeedRefilling");
            GAManager.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Lives", livesAwardedForAd, "ad", lastZonePlayed);
        }
    }

    void OnMissionComplete(MissionType type, int livesRewarded) {
        Lives += livesRewarded;
        GAManager.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Lives", livesRewarded, "mission", type.ToString().ToLower());
    }

    void OnMedalEarned(int levelNumber, int medalNumber) {
        Lives += 1;
        GAManager.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Lives", 1, "medal", "medal");
    }

    public void PurchaseLives(int lives, string itemID) {
        Lives += lives;
        GAManager.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Lives", lives, "iap", itemID);
    }

    private void LivesChanged(int livesRemaining) {
        if (livesRemaining <= LIVES_REFILL_THRESHOLD) {
            SetLivesRefillTime();
        } else {
            RemoveNotification();
        }
        OnLivesChanged(livesRemaining);
    }

    /// <summary>
    /// Keeps an existing refill time; otherwise it picks 10 to 14 minutes ahead, because integer
    /// Random.Range excludes 15, then saves it and starts polling.
    /// </summary>
    private void SetLivesRefillTime() {
        if (LivesRefillTime != null) {
            return;
        }

        LivesRefillTime = DateTime.Now.AddMinutes(UnityEngine.Random.Range(10, 15));
        TimeOfLivesRefill = LivesRefillTime.Value;
        StartLivesTimer();
    }

    private void StartLivesTimer() {
        InvokeRepeating("CheckIfLivesNeedRefilling", 0f, 1f);
    }

    /// <summary>
    /// Returns false while a refill is still counting down, and true when none is pending or one
    /// has just been granted. Ticks pass the TimeSpan's minute and second parts: 3 min 20 s left
    /// gives (3, 20).
    /// </summary>
    private bool CheckIfLivesNeedRefilling() {
        if (LivesRefillTime == null || DateTime.Now < LivesRefillTime) {
            // Lives still need to refill
            if (LivesRefillTime != null) {
                TimeSpan timeRemaining = LivesRefillTime.Value - DateTime.Now;
                OnLivesTimerTick(timeRemaining.Minutes, timeRemaining.Seconds);
                return false;
            }
            return true;
        } else {
            Lives += LivesAwardedForWait;
            RemoveNotification();
            GAManager.NewResourceEvent(GameAnalyticsSDK.GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Lives", LivesAwardedForWait, "wait", "wait");
            return true;
        }
    }

    /// <summary>
    /// Clears the pending refill and its polling, and does nothing when none is pending.
    /// </summary>
    private void RemoveNotification() {
        if (LivesRefillTime != null) {
            LivesRefillTime = null;
            CancelInvoke("CheckIfLivesNeedRefilling");
        }
    }

    private void SetAllNotifications() {
    }

    /// <summary>
    /// Lives gained or lost since Start: 5 at start and 12 now give 7.
    /// </summary>
    public int GetLivesDifference() {
        return Lives - livesOnStart;
    }

    public delegate void LivesChangedDelegate(int lives);
    public delegate void LivesTimerTickDelegate(int minutes, int seconds);
}
