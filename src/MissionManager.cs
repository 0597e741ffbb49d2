/*
 * A single MissionManager keeps the active missions and a capped history of past ones, loading
 * both from and saving both to SaveManager as mission save strings. While enabled, it forwards
 * fragment pickups, enemy kills, multiplier changes and per-frame time for survive missions to
 * each active mission, and it turns itself off while paused or outside Infinite mode. On game
 * over, every mission counts the round and complete ones grant experience. RemoveCompletedMissions
 * later moves them into the history and generates replacements that favour the mission types and
 * engagements seen least.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class MissionManager : MonoBehaviour
{

    [Serializable]
    public struct MissionIcon
    {
        public MissionType Type;
        public string SpriteName;
    }

    /// <summary>
    /// Number of active missions created on a fresh start and read back from save.
    /// </summary>
    public const int MAX_MISSIONS = 3;
    /// <summary>
    /// History length; the oldest entry is dropped once RemoveFromActiveMissions pushes the count
    /// past this.
    /// </summary>
    public const int PREV_MISSIONS = 20;

    public List<MissionIcon> missionIcons = new List<MissionIcon>();
    
    private static MissionManager instance = null;
    public static MissionManager Instance
    {
        get
        {
            return instance;
        }
    }


    private List<Mission> activeMissions = new List<Mission>();
    private List<Mission> previousMissions = new List<Mission>();
    private Dictionary<MissionType, float> missionRarities = new Dictionary<MissionType, float>();

    public List<Mission> ActiveMissions
    {
        get
        {
            return activeMissions;
        }
    }

    public List<Mission> PreviousMissions
    {
        get
        {
            return previousMissions;
        }
    }

    public bool HasCompletedMissions
    {
        get
        {
            // Reading IsComplete may fire Mission.OnCompleted for a mission that has just crossed
            // its target.
            return activeMissions.Where(mission => mission.IsComplete).ToList().Count > 0;
        }
    }

    #region Unity Methods

    void Awake()
    {
        // Keeps the first instance; later copies destroy their GameObject before loading anything.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // Load previous missions
        var prevMissions = Core.Instance.SaveManager.PreviousMissions;

        for (int i = 0; i < prevMissions.Length; i++)
        {
            if (!string.IsNullOrEmpty(prevMissions[i]))
            {
                previousMissions.Add(Mission.LoadFromString(prevMissions[i]));
            }
        }

        // Load active missions or create them
        var actMissions = Core.Instance.SaveManager.ActiveMissions;

        // An empty first slot means no saved missions, so the first mission is a short-term Pause
        // tutorial and the rest are generated.
        if (string.IsNullOrEmpty(actMissions[0]))
        {
            actMissions = new string[MAX_MISSIONS];

            activeMissions.Add(new PauseMission(MissionEngagement.ShortTerm));
            actMissions[0] = activeMissions[0].GetSaveData();

            for (int i = 1; i < MAX_MISSIONS; i++)
            {
                // Each mission is generated after the previous one was added to activeMissions, so
                // it is weighed against those already chosen.
                activeMissions.Add(GenerateNewMission());
                actMissions[i] = activeMissions[i].GetSaveData();
            }

            Core.Instance.SaveManager.ActiveMissions = actMissions;
        }
        else
        {
            // Saved data must hold at least MAX_MISSIONS entries here.
            for (int i = 0; i < MAX_MISSIONS; i++)
            {
                activeMissions.Add(Mission.LoadFromString(actMissions[i]));
            }
        }

        missionRarities.Add(MissionType.Collect, 0.2f);
        missionRarities.Add(MissionType.Destroy, 0.2f);
        missionRarities.Add(MissionType.Multiplier, 0.2f);
        missionRarities.Add(MissionType.Score, 0.2f);
        missionRarities.Add(MissionType.Survive, 0.2f);

        // Pause, resume and begin-game handlers stay subscribed while the object exists, so they
        // can re-enable the component; the gameplay events are tied to OnEnable and OnDisable
        // instead.
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;
        GameManager.OnBeginGame += OnBeginGame;

        // The tutorial hook is added only when a Pause mission is active, and it removes itself
        // once it fires.
        if (activeMissions.Any(x => x.Type == MissionType.Pause))
        {
            GameManager.OnPause += CompletePauseTutorial;
        }
    }

    void OnEnable()
    {
        Fragment.OnCollect += OnFragmentCollect;
        Enemy.OnDestroyed += OnEnemyDestroyed;
        GameManager.OnGameOver += OnGameOver;
        GameManager.OnMultiplierChanged += OnMultiplierChanged;
    }

    void Update()
    {
        // Survive mission
        if (GameManager.Instance.CanSpawn)
        {
            for (int i = 0; i < activeMissions.Count; i++)
            {
                if (activeMissions[i].Type == MissionType.Survive)
                    activeMissions[i].UpdateProgress(Time.deltaTime);
            }
        }

    }

    void OnDisable()
    {
        Fragment.OnCollect -= OnFragmentCollect;
        Enemy.OnDestroyed -= OnEnemyDestroyed;
        GameManager.OnGameOver -= OnGameOver;
        GameManager.OnMultiplierChanged -= OnMultiplierChanged;
    }

    void OnDestroy()
    {
        GameManager.OnPause -= OnPause;
        GameManager.OnResume -= OnResume;
        GameManager.OnBeginGame -= OnBeginGame;
        GameManager.OnPause -= CompletePauseTutorial;
    }

    #endregion

    #region Game Event Handlers

    private void OnBeginGame()
    {
        GameMode mode = GameManager.Instance.CurrentRound.GameMode;

        // Missions track only Infinite mode; other modes turn this component off.
        if (mode == GameMode.Infinite)
        {
            enabled = true;
        }
        else
        {
            enabled = false;
        }
    }

    private void OnGameOver()
    {
        // Replace all completed missions
        for (int i = 0; i < activeMissions.Count; i++)
        {
            // Each mission counts the round first, which can replace a short-term mission that has
            // been active too long.
            activeMissions[i].OnGameOver();

            if (activeMissions[i].IsComplete)
            {
                // Experience is LivesRewarded * 25 * level, so a long-term mission at level 4
                // gives 3 * 25 * 4 = 300. Complete missions stay active here;
                // RemoveCompletedMissions replaces them.
                ExpManager.Instance.GainExperience((uint)(activeMissions[i].LivesRewarded * 25 * ExpManager.Instance.Level));
            }
        }

        // Saving after the loop stores round counts, best attempts and any replacements made
        // during it.
        SaveMissionData();
    }

    private void OnPause()
    {
        enabled = false;
    }

    private void OnResume()
    {
        // Stays disabled after resume in Iteration mode.
        if (GameManager.Instance.CurrentRound.GameMode != GameMode.Iteration)
            enabled = true;
    }

    private void OnFragmentCollect(Fragment fragment)
    {
        activeMissions.ForEach(x => x.UpdateProgress(fragment));
    }

    private void OnEnemyDestroyed(Enemy enemy)
    {
        activeMissions.ForEach(x => x.UpdateProgress(enemy));
    }

    private void OnMultiplierChanged(int multiplier)
    {
        activeMissions.ForEach(x => x.UpdateProgress(multiplier));
    }

    #endregion

    #region Mission Generation Methods

    private Mission GenerateNewMission()
    {
        return GenerateDefaultMission();
    }

    private Mission GenerateDefaultMission()
    {
        // Avoid generating missions similar to previous ones
        List<MissionType> previous = previousMissions.Select(mission => mission.Type).ToList();
        List<MissionEngagement> engagementScores = activeMissions.Select(mission => mission.Engagement).ToList();

        // Need to include missions that already exist in the current dataset
        previous.AddRange(activeMissions.Select(mission => mission.Type).ToList());
        // One of each enum value is added, so a type or engagement not yet seen still has count 1
        // and can be chosen.
        engagementScores.AddRange(Enum.GetValues(typeof(MissionEngagement)).Cast<MissionEngagement>().ToList());
        previous.AddRange(Enum.GetValues(typeof(MissionType)).Cast<MissionType>().ToList());

        // Pause is dropped so the tutorial type is never generated.
        previous.RemoveAll(m => m == MissionType.Pause);

        // Engagement score
        MissionEngagement engagement = GetSortedOccurences(engagementScores)[0].Key;
        MissionType missionChoice = GetSortedOccurences(previous)[0].Key;

        return CreateMission(missionChoice, engagement);
    }

    private Mission CreateMission(MissionType type, MissionEngagement engagement)
    {
        switch (type)
        {
            case MissionType.Collect:
                return new CollectMission(engagement);
            case MissionType.Destroy:
                return new DestroyMission(engagement);
            case MissionType.Multiplier:
                return new MultiplierMission(engagement);
            case MissionType.Score:
                return new ScoreMission(engagement);
            case MissionType.Survive:
                return new SurviveMission(engagement);
        }

        // Reached for types without a case here, such as Pause; falls back to a collect mission.
        Debug.LogWarning("[MissionManager]::Illegal mission type.");

        return new CollectMission(engagement);
    }

    private void RemoveFromActiveMissions(Mission m)
    {
        // The replacement is appended at the end, so list order changes after a removal.
        activeMissions.Remove(m);
        previousMissions.Add(m);

        if (previousMissions.Count > PREV_MISSIONS)
        {
            previousMissions.RemoveAt(0);
        }

        activeMissions.Add(GenerateNewMission());

        Core.Instance.SaveManager.TotalMissionsCompleted++;

        // Analytics event named mission:type:engagement:level, with the level padded to two digits
        // and valued by the rounds the mission stayed active.
        GAManager.NewEvent("mission:" + m.Type.ToString().ToLower() + ":" + m.Engagement.ToString().ToLower() + ":" + ExpManager.Instance.Level.ToString("D2"), m.RoundsActive);
    }

    #endregion

    public void RemoveCompletedMissions()
    {
        var replaced = false;

        // Walking backwards means removals don't shift indices still to visit, and replacements
        // appended at the end are not checked in this pass.
        for (int i = activeMissions.Count - 1; i >= 0; i--)
        {
            if (activeMissions[i].IsComplete)
            {
                RemoveFromActiveMissions(activeMissions[i]);
                replaced = true;
            }
        }

        if (replaced)
            SaveMissionData();
    }

    /// <summary>
    /// Unlike RemoveFromActiveMissions, the old mission goes to neither the history nor the
    /// completed total, and nothing is saved here; when Mission.OnGameOver calls this, the save at
    /// the end of the manager's OnGameOver stores the replacement.
    /// </summary>
    public void ReplaceMission(Mission m)
    {
        activeMissions.Remove(m);
        activeMissions.Add(GenerateNewMission());

        GAManager.NewEvent("mission:" + m.Type.ToString().ToLower() + ":" + m.Engagement.ToString().ToLower() + ":" + ExpManager.Instance.Level.ToString("D2"), m.RoundsActive);
    }

    private void SaveMissionData()
    {
        Core.Instance.SaveManager.ActiveMissions = activeMissions.Select((mission) => mission.GetSaveData()).ToArray();
        Core.Instance.SaveManager.PreviousMissions = previousMissions.Select((mission) => mission.GetSaveData()).ToArray();
    }

    /// <summary>
    /// Counts each distinct value and returns the pairs sorted by ascending count, so index 0 is
    /// the least frequent.
    /// </summary>
    private List<KeyValuePair<T, int>> GetSortedOccurences<T>(List<T> list) where T : struct
    {
        List<KeyValuePair<T, int>> sorted = list.GroupBy(me => me)
                .ToDictionary(group => group.Key, group => group.Count())
                .ToList();

        sorted.Sort((x, y) => x.Value.CompareTo(y.Value));

        return sorted;
    }

    private void CompletePauseTutorial()
    {
        // Advances the Pause mission only when the pause menu is showing; otherwise the handler
        // stays subscribed for the next pause.
        if (UIManager.Instance.InGame.pauseController.isActiveAndEnabled)
        {
            var missionRef = activeMissions.Where(x => x.Type == MissionType.Pause).FirstOrDefault();
            // The pause mission may have been completed by other means or replaced already.
            if (missionRef != null)
                missionRef.UpdateProgress();
            // Unsubscribes itself so the tutorial advances at most once; the second removal in
            // OnDestroy then has nothing to remove, which C# events allow.
            GameManager.OnPause -= CompletePauseTutorial;
        }
    }

    public string GetSpriteName(MissionType type)
    {
        for (int i = 0; i < missionIcons.Count; i++)
        {
            if (missionIcons[i].Type == type)
                return missionIcons[i].SpriteName;
        }

        // The first matching entry wins; a type with no icon logs a warning and gets an empty
        // name.
        Debug.LogWarning("[MissionManager]::No icon found for mission type: " + type.ToString());

        return string.Empty;
    }

    public void ForceCompleteMission( int index )
    {
        // Out-of-range indices only log a warning.
        if (index < 0 || index >= activeMissions.Count)
        {
            Debug.LogWarning("[MissionManager]::Incorrect index given for ForceCompleteMission()");
            return;
        }
        activeMissions[index].ForceComplete();
    }

}
