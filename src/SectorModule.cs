/*
 * Shows the player's sector level and experience progress, animates gains, and reflects experience
 * boosts. RefreshValues copies level and experience from ExpManager into static fields at start
 * and on game begin and exit. UpdateProgress compares a new total with that copy and raises
 * OnReadyToUpdate with a particle target. Unless the level is capped, it then steps the bar up
 * over several frames, calling LevelUp whenever a threshold is passed, and raises
 * OnFinishedUpdating with whether a level was gained. Boost timer, expiry, ad and store events
 * recolor the widget and toggle the multiplier label and the more-experience ad prompt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SectorModule : MonoBehaviour
{
    TweenScale _tweenScale;

    public delegate void ReadyToUpdateDelegate(Vector3 targetPosition);
    public static event ReadyToUpdateDelegate OnReadyToUpdate = delegate {};

    public delegate void FinishedUpdatingDelegate(bool newSector);
    public static event FinishedUpdatingDelegate OnFinishedUpdating = delegate {};

    [SerializeField] UILabel sectorNumber;
    [SerializeField] Transform expParticleTarget;
    [SerializeField] Transform levelCapExpParticleTarget;
    [SpaceAttribute(10)][SerializeField] UIProgressBar progressBar;
    [SerializeField] UILabel percentage;
    [SerializeField] UISprite border;

    [SpaceAttribute(10)][SerializeField] UILabel xpBoostMultiplier;
    [SpaceAttribute(10)][SerializeField] UISprite moreXp;

    /// <summary>
    /// These are static, so IsNewLevel and every instance share the last values read by
    /// RefreshValues or advanced by the update animation.
    /// </summary>
    static uint currentExp;
    static int currentLevel;

    /// <summary>
    /// hasBoosted suppresses the ad prompt once an exp-boost ad has played during this enabled
    /// period. wasBoostShown and hasUpdated let OnEnable restore a prompt that was visible when the
    /// widget was disabled after an update.
    /// </summary>
    bool hasBoosted = false;
    bool wasBoostShown = false;
    bool hasUpdated = false;

    /// <summary>
    /// Holds one pair per multiplier 1 to 4. Index 2m-2 is the background color and index 2m-1 is
    /// the border color, as Colorize reads them.
    /// </summary>
    static UnityEngine.Color[] multiplierColors = new UnityEngine.Color[8]{
        new UnityEngine.Color(0.58203125f, 0.8515625f, 0.96875f),//1x
        new UnityEngine.Color(0.140625f, 0.73828125f, 0.93359375f),//1x
        new UnityEngine.Color(0.30859375f, 0.875f, 0.41796875f),//2X
        new UnityEngine.Color(0.33203125f, 0.75f, 0.45703125f),//2x
        new UnityEngine.Color(0.984375f, 0.84375f, 0.29296875f),//3x
        new UnityEngine.Color(0.94921875f, 0.7578125f, 0.32421875f),//3x
        new UnityEngine.Color(0.984375f, 0.46875f, 0.02734375f),//4x
        new UnityEngine.Color(0.97265625f, 0.40234375f, 0.02734375f) //4x
    };

    /// <summary>
    /// True while ExpManager's level is above the level this widget last recorded, that is, before
    /// RefreshValues or the animation's LevelUp catch up.
    /// </summary>
    public static bool IsNewLevel
    {
        get { return ExpManager.Instance.Level > currentLevel; }
    }

    void Awake()
    {
        _tweenScale = GetComponent<TweenScale>();

        // These three handlers are bound in Awake. The ad, tick and store handlers are bound only
        // while the widget is enabled.
        GameManager.OnBeginGame += RefreshValues;
        GameManager.OnGameExit += RefreshValues;
        ExpManager.OnExpBoostExpired += OnExpBoostExpired;

        moreXp.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        AdManager.OnAdFinished += OnAdFinished;
        ExpManager.OnExpBoostTimerTick += OnExpBoostTimerTick;
        StoreManager.OnConsumptionSucceeded += OnItemConsumed;

        xpBoostMultiplier.gameObject.SetActive(ExpManager.Instance.IsBoosted);

        // Brings back the ad prompt that was visible at the last disable, but only if a gain was
        // animated since the last refresh.
        if(ExpManager.Instance.IsAdIncentiveEnabled && wasBoostShown && hasUpdated)
        {
            moreXp.gameObject.SetActive(true);
        }

        // The multiplier is clamped to 1..4 so Colorize stays inside the 8-entry table; for
        // example, 6 becomes 4 and uses indexes 6 and 7.
        Colorize((int)Mathf.Clamp(ExpManager.Instance.ExpMultiplier, 1, 4));
    }

    void Start()
    {
        RefreshValues();
    }

    void OnDisable()
    {
        hasBoosted = false;
        wasBoostShown = moreXp.gameObject.activeSelf;
        moreXp.gameObject.SetActive(false);

        AdManager.OnAdFinished -= OnAdFinished;
        ExpManager.OnExpBoostTimerTick -= OnExpBoostTimerTick;
        StoreManager.OnConsumptionSucceeded -= OnItemConsumed;
    }
    
    void RefreshValues()
    {
        currentExp = ExpManager.Instance.Experience;
        currentLevel = ExpManager.Instance.Level;

        sectorNumber.text = currentLevel.ToString("D2");
        progressBar.value = ExpManager.Instance.GetProgressForExp(currentExp);

        //hide the progress bar on max level
        if(currentLevel == ExpManager.LEVEL_CAP)
        {
            progressBar.gameObject.SetActive(false);
        }

        // Clearing this means a later OnEnable will not restore the ad prompt until a new gain is
        // animated.
        hasUpdated = false;
    }

    void OnAdFinished(string lastZonePlayed)
    {
        // Only the exp-boost ad zone counts; any other zone is ignored.
        if(lastZonePlayed == "exp-boost")
        {
            hasBoosted = true;
            moreXp.gameObject.SetActive(false);

            ExpManager.Instance.InstantiateExpParticles(sectorNumber.transform.position, 80);
            _tweenScale.ResetToBeginning();
            // Stops the module's own pulse, which the update animation starts alongside the
            // prompt.
            _tweenScale.enabled = false;
        }
    }

    void OnItemConsumed(StoreItem item)
    {
        if(item.Category == StoreItem.ItemCategory.Experience)
        {
            Colorize((int)Mathf.Clamp(ExpManager.Instance.ExpMultiplier, 1, 4));
        }
    }

    void OnExpBoostTimerTick(int hours, int minutes, int seconds)
    {
        if(!xpBoostMultiplier.isActiveAndEnabled)
        {
            xpBoostMultiplier.gameObject.SetActive(true);
        }
        
        // For example, multiplier 2 with 1 h 5 m 9 s gives "2X FOR 01:05:09".
        xpBoostMultiplier.text = string.Format("{0}X FOR {1:D2}:{2:D2}:{3:D2}", ExpManager.Instance.ExpMultiplier, hours, minutes, seconds);
    }

    void OnExpBoostExpired()
    {
        xpBoostMultiplier.gameObject.SetActive(false);
        Colorize((int)Mathf.Clamp(ExpManager.Instance.ExpMultiplier, 1, 4));
    }

    public void UpdateProgress(uint newExp)
    {
        // When there is no change, neither OnReadyToUpdate nor OnFinishedUpdating is raised.
        if (newExp == currentExp)
        {
            return;
        }

        // At the level cap only the particle target differs. No animation runs, so currentExp is
        // not advanced and OnFinishedUpdating is not raised from here.
        if (ExpManager.Instance.IsLevelCapped)
        {
            OnReadyToUpdate(levelCapExpParticleTarget.position);
        }
        else
        {
            OnReadyToUpdate(expParticleTarget.position);
            StartCoroutine(CR_UpdateProgress(currentExp, newExp));
        }

        hasUpdated = true;
    }

    IEnumerator CR_UpdateProgress(uint fromExp, uint toExp)
    {
        float expForCurrentLevel = ExpManager.Instance.GetExpForLevel(currentLevel);
        float expForNextLevel = ExpManager.Instance.GetExpForLevel(currentLevel + 1);
        // The step is at least 10 experience, otherwise a fiftieth of the gain, so the bar takes
        // at most about 50 frames. A gain of 2000 moves 40 per frame; a gain of 300 moves 10 per
        // frame over 30 frames.
        float step = Mathf.Max(10f, (float)(toExp - fromExp) / 50f);

        bool isNewLevel = false;

        for (float i = fromExp; i < toExp; i += step)
        {
            float progress = (i - expForCurrentLevel) / (expForNextLevel - expForCurrentLevel);
            progressBar.value = progress;

            // Crossing a threshold raises currentLevel in LevelUp and reloads both bounds, so
            // later frames measure progress within the new level.
            if (i >= expForNextLevel)
            {
                isNewLevel = true;
                LevelUp();

                expForCurrentLevel = ExpManager.Instance.GetExpForLevel(currentLevel);
                expForNextLevel = ExpManager.Instance.GetExpForLevel(currentLevel + 1);
            }

            XAudioEngine.Instance.Play("sfx/ui/ui_sector_add");

            yield return null;
        }
        
        // The loop can stop short of toExp when a step overshoots, so the exact total and one last
        // threshold check are applied here.
        currentExp = toExp;

        if(currentExp >= expForNextLevel)
        {
            isNewLevel = true;
            LevelUp();

            expForCurrentLevel = ExpManager.Instance.GetExpForLevel(currentLevel);
            expForNextLevel = ExpManager.Instance.GetExpForLevel(currentLevel + 1);
        }

        // For example, with level bounds 100 and 300 and currentExp 250, the bar shows 0.75.
        float newProgress = ((float)currentExp - expForCurrentLevel) / (expForNextLevel - expForCurrentLevel);

        progressBar.value = newProgress;

        // Offers the exp-boost ad after each animated gain unless an exp-boost ad has already
        // played while the widget was enabled.
        if(ExpManager.Instance.IsAdIncentiveEnabled && !hasBoosted)
        {
            moreXp.gameObject.SetActive(true);

            TweenScale ts = moreXp.GetComponent<TweenScale>();
            ts.ResetToBeginning();
            ts.PlayForward();
            _tweenScale.PlayForward();
            GAManager.NewEvent("ad:exp-boost:shown");
        }

        // Listeners receive OnFinishedUpdating half a second after the bar reaches its final
        // value.
        yield return new WaitForSeconds(0.5f);
        OnFinishedUpdating(isNewLevel);
    }

    void LevelUp()
    {
        currentLevel++;

        // The scale jumps to 1.15 and tweens back to 1 over 0.5 s as a pulse.
        gameObject.transform.localScale = Vector3.one * 1.15f;
        sectorNumber.text = currentLevel.ToString("D2");
        TweenScale.Begin(gameObject, 0.5f, Vector3.one);
        CameraManager.Instance.Shake(0.8f, true);
        XAudioEngine.Instance.Play("sfx/ui/ui_sector_increase");
    }

    void Colorize(int expMultiplier)
    {
        // Expects a multiplier of 1 to 4, which every caller clamps; multiplier 3 reads indexes 4
        // and 5.
        Color backgroundColor = multiplierColors[(expMultiplier * 2) - 2];
        Color foregroundColor = multiplierColors[(expMultiplier * 2) - 1];

        this.xpBoostMultiplier.color = backgroundColor;
        this.moreXp.color = backgroundColor;

        this.progressBar.foregroundWidget.color = backgroundColor;
        // The bar background uses the same color with 0.6 subtracted from its alpha.
        this.progressBar.backgroundWidget.color = backgroundColor - new Color(0, 0, 0, 0.6f);

        this.border.color = foregroundColor;
    }

    #region Debug
    /// <summary>
    /// Sets hasBoosted before the ad, so the prompt stays hidden for the rest of this enabled
    /// period.
    /// </summary>
    public void ShowExpBoostAd()
    {
        hasBoosted = true;
        UIManager.Instance.ShowAd("exp-boost");
    }

    public void ForceLevelUp()
    {
        ExpManager.Instance.ForceLevelUp();
        RefreshValues();
    }

    public void ForceLevelDown()
    {
        ExpManager.Instance.ForceLevelDown();
        RefreshValues();
    }

    public void ForceRemoveBoost()
    {
        ExpManager.Instance.SetExpMultiplier(1, System.TimeSpan.Zero);
    }

    public void ForceRefreshValues()
    {
        RefreshValues();
    }
    #endregion
}
