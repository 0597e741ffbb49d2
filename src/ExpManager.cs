/*
 * Tracks the player's experience, level and a timed experience multiplier, all stored through
 * Core.Instance.SaveManager rather than held here. Level is derived from experience by inverting a
 * quadratic curve, so each Experience write compares levels before and after and raises OnLevelUp
 * on a change. Game over keeps the round's experience so a finished exp-boost ad can grant it
 * again, medals grant a tenth of a level gap, and a coroutine polling once a second counts the
 * boost down and resets the multiplier.
 */
using UnityEngine;

public class ExpManager : MonoBehaviour
{
    public delegate void ExpBoostExpiredDelegate();
    public delegate void ExpBoostTimerTickDelegate(int hours, int minutes, int seconds);
    public delegate void LevelUpDelegate(int level);

    public const int LEVEL_CAP = 64;
    public const int MAX_EXP_PER_SECOND = 15;

    private static ExpManager instance = null;

    public static event LevelUpDelegate OnLevelUp = delegate { };
    public static event ExpBoostTimerTickDelegate OnExpBoostTimerTick = delegate { };
    public static event ExpBoostExpiredDelegate OnExpBoostExpired = delegate { };

    /// <summary>
    /// InstantiateExpParticles loops up to the truncated multiplier, so this array needs at least
    /// that many entries.
    /// </summary>
    public GameObject[] ExpParticleSystems;

    public static ExpManager Instance { get { return instance; } }

    public uint Experience
    {
        get { return Core.Instance.SaveManager.Experience; }
        // LevelUp runs once per write whenever the computed level differs, so a gain spanning
        // several levels fires one event with the final level, and a drop in level, as in
        // ForceLevelDown, fires it too.
        private set
        {
            int preLevel = Level;
            Core.Instance.SaveManager.Experience = value;
            if (preLevel != Level) LevelUp();
        }
    }
    public float ExpMultiplier
    {
        get { return Core.Instance.SaveManager.ExpMultiplier; }
        private set { Core.Instance.SaveManager.ExpMultiplier = value; }
    }
    public System.DateTime TimeOfExpBoostExpiry
    {
        get { return Core.Instance.SaveManager.TimeOfExpBoostExpiry; }
        private set { Core.Instance.SaveManager.TimeOfExpBoostExpiry = value; }
    }
    public bool IsBoosted { get { return ExpMultiplier > 1; } }

    public int Level { get { return GetLevelForExp(Experience); } }
    public bool IsLevelCapped { get { return Level == LEVEL_CAP; } }
    // Experience towards next level
    public float LevelProgress { get { return GetProgressForExp(Experience); } }

    #region Ad Fields
    private uint lastRoundExp = 0;
    /// <summary>
    /// True only when adding last round's raw experience, before any multiplier, would raise the
    /// level and the player is already above level 4.
    /// </summary>
    public bool IsAdIncentiveEnabled { get { return GetLevelForExp(Experience + lastRoundExp) > Level && Level > 4; } }
    
    #endregion Ad Fields


    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        instance = this;

        GameManager.OnGameOver += OnGameOver;
        AdManager.OnAdFinished += OnAdFinished;
        IterationModule.OnMedalEarned += OnMedalEarned;
    }

    private void Start()
    {
        DontDestroyOnLoad(this);
        if (IsBoosted)
            StartCoroutine(CR_CheckIfExpBoostHasExpired());
    }


    #region Events
    private void OnGameOver()
    {
        lastRoundExp = GameManager.Instance.Metrics.Experience;
    }

    private void OnAdFinished(string lastZonePlayed)
    {
        // Only the exp-boost zone rewards experience: last round's experience is granted again,
        // passed through the current multiplier.
        if (lastZonePlayed == "exp-boost")
        {
            GainExperience(lastRoundExp);

            Core.Instance.SaveManager.TotalExpAdsConsumed++;
            GAManager.NewEvent("ad:exp-boost:consumed");
            GAManager.NewEvent("ad:exp-boost:consumed:total", Core.Instance.SaveManager.TotalExpAdsConsumed);
            GAManager.NewEvent("ad:exp-boost:consumed:level", Level);
        }
    }

    private void OnMedalEarned(int levelNumber, int medalNumber)
    {
        // Gives 10% of the gap between the thresholds of UnlocksAt - 1 and UnlocksAt; with
        // UnlocksAt 2 that is (1150 - 500) * 0.1 = 65, which GainExperience then multiplies.
        uint expGain = (uint)((GetExpForLevel(Core.Instance.SaveManager.Levels[levelNumber].Info.UnlocksAt) - GetExpForLevel(Core.Instance.SaveManager.Levels[levelNumber].Info.UnlocksAt - 1)) * 0.1f);
        GainExperience(expGain);
    }
    #endregion Events


    public void GainExperience(uint deltaExp)
    {
        // The product is truncated: 7 experience at a 1.5 multiplier adds 10.
        Experience += (uint)(deltaExp * ExpMultiplier);
    }

    private void LevelUp()
    {
        // D2 pads the level to two digits, giving keys such as levelup:05.
        var evt = "levelup:" + Level.ToString("D2");
        GAManager.NewEvent(evt + ":rounds-played", Core.Instance.SaveManager.TotalRoundsPlayed);
        GAManager.NewEvent(evt + ":time-played", Core.Instance.SaveManager.TotalTimePlayed);
        GAManager.NewEvent(evt + ":fragments-collected", Core.Instance.SaveManager.FragmentsCollected);
        GAManager.NewEvent(evt + ":programs-destroyed", Core.Instance.SaveManager.ProgramsDestroyed);
        GAManager.NewEvent(evt + ":missions-completed", Core.Instance.SaveManager.TotalMissionsCompleted);

        OnLevelUp(Level);
    }

    public int GetLevelForExp(uint exp)
    {
        // Inverts GetExpForLevel, because 12 * (75s² + 425s) + 7225 equals (30s + 85)². For 1000
        // experience, sqrt(19225) ≈ 138.65 gives (138.65 - 85) / 30 ≈ 1.79, floored to level 1; 0
        // experience gives level 0.
        int sector = Mathf.FloorToInt((Mathf.Sqrt((12 * exp) + 7225) - 85) / 30);
        sector = Mathf.Min(LEVEL_CAP, sector);
        return sector;
    }

    public uint GetExpForLevel(int sector)
    {
        // Cumulative experience to reach a level: level 1 needs 500, level 2 needs 1150. Negative
        // results clamp to 0, so level -1 also gives 0.
        return (uint)Mathf.Max(0, (75 * sector * sector) + (425 * sector));
    }

    public bool IsLevelUnlocked(int level)
    {
        return !Core.Instance.SaveManager.Levels[level].Info.IsLocked;
    }


    #region TEST PROPERTIES
    public void ForceLevelUp()
    {
        Experience = GetExpForLevel(Level + 1) + 1;
    }
    public void ForceLevelDown()
    {
        int currLvl = GetLevelForExp(Experience);

        if (currLvl > 0)
            Experience = GetExpForLevel(currLvl - 1) + 1;
        else
            Core.Instance.SaveManager.TotalTimePlayed = 0;
    }
    #endregion

    public float GetProgressForExp(uint exp)
    {
        // Fraction of the way from the current level's threshold to the next; at level 1 with 825
        // experience, (825 - 500) / (1150 - 500) = 0.5.
        return (float)(exp - GetExpForLevel(Level)) / (float)(GetExpForLevel(Level + 1) - GetExpForLevel(Level));
    }

    public void SetExpMultiplier(float amount, System.TimeSpan duration)
    {
        // Read before the multiplier changes so no second coroutine starts while one is polling;
        // the running one reads the static expiry each tick and picks up the new time.
        var wasBoosted = IsBoosted;

        ExpMultiplier = amount;
        ExpBoostExpiryTime = System.DateTime.Now.Add(duration);
        TimeOfExpBoostExpiry = ExpBoostExpiryTime.Value;

        if (!wasBoosted)
            StartCoroutine(CR_CheckIfExpBoostHasExpired());
    }

    public static System.DateTime? ExpBoostExpiryTime = null;
    private System.Collections.IEnumerator CR_CheckIfExpBoostHasExpired()
    {
        bool expired = false;
        while (!expired)
        {
            if (ExpBoostExpiryTime.HasValue && System.DateTime.Now < ExpBoostExpiryTime.Value)
            {
                var remaining = (ExpBoostExpiryTime.Value - System.DateTime.Now);
                // Hours come from TotalHours, so a boost over a day reports e.g. 26 hours, while
                // minutes and seconds are the 0 to 59 parts.
                OnExpBoostTimerTick((int)remaining.TotalHours, remaining.Minutes, remaining.Seconds);
            }
            else
                expired = true;
            // No wait after the expiry is seen, so a boost bought from then on finds the multiplier
            // reset and starts its own coroutine.
            if (!expired)
                yield return new WaitForSeconds(1);
        }
        // Polling once a second, the reset lands up to a second after expiry.
        ExpMultiplier = 1;
        ExpBoostExpiryTime = null;

        OnExpBoostExpired();
    }

    #region Exp Particle Effects
    public void InstantiateExpParticles(Vector3 position, int burstParticleCount)
    {
        // One particle system per whole multiplier step: a 2.5 multiplier spawns
        // ExpParticleSystems[0] and [1].
        for (int i = 0; i < (int)ExpMultiplier; i++)
        {
            var particles = (GameObject)Instantiate(ExpParticleSystems[i], position, Quaternion.identity);
            particles.GetComponent<ExpParticles>().Emit(burstParticleCount);
        }
    }
    #endregion Exp Particle Effects
}
