/*
 * Collect missions count fragment pickups toward a target sized from the player's level and the
 * mission's engagement. InitValues picks a variant and sets the target: plain, one fragment type,
 * a timed window, or fresh fragments only. UpdateProgress counts each collected fragment that fits
 * the variant. GetProgress reports the larger of the current count and the best earlier attempt,
 * measured against that target. For short-term missions, OnGameOver moves the round's count into
 * bestAttempt and starts over, and GetSaveData and LoadFromString share one colon-separated
 * layout, so a field added to one must go into the other at the same position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CollectMission : Mission
{

    private int fragmentsRequired;
    private int fragmentsCollected;
    private int bestAttempt;
    /// <summary>
    /// Null means a fragment of any type counts; it is set only for type-specific variants.
    /// </summary>
    private FragmentType? fragmentType;
    /// <summary>
    /// Length in seconds of the sliding window for timed variants; -1, like any value not above 0,
    /// turns the window off.
    /// </summary>
    private float timeLimit;
    /// <summary>
    /// Time.time of each pickup still inside the timed window; each append pairs with an increment
    /// of fragmentsCollected and each removal with a decrement. It is not saved, so a reloaded
    /// mission starts with an empty window.
    /// </summary>
    private List<float> collectionTimes;

    /// <summary>
    /// When set, only fragments whose Age is below 0.5 count.
    /// </summary>
    private bool beforeSpawn;

    // Default constructor
    public CollectMission()
    {
        // Used by LoadFromString, which fills the fields from save data instead of calling
        // InitValues.
        Type = MissionType.Collect;
        collectionTimes = new List<float>();
    }

    // Constructor when creating a new mission
    public CollectMission(MissionEngagement engagement) : base()
    {
        Type = MissionType.Collect;
        Engagement = engagement;
        collectionTimes = new List<float>();

        InitValues();
    }

    protected override void InitValues()
    {
        int level = ExpManager.Instance.Level;

        // Assign null values
        timeLimit = -1;
        bestAttempt = 0;
        fragmentType = null;
        beforeSpawn = false;

        // Calculate the basic amount and structure tasks
        fragmentsRequired = (level + 1) * 16 + 64;

        switch (Engagement)
        {
            case MissionEngagement.ShortTerm:

                // Reduce theresult 
                fragmentsRequired /= 6;

                // Each branch rolls its own random number, so the timed variant comes up 30% of
                // the time, the type-specific one 70% * 40% = 28%, leaving 42% plain.
                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.3f)
                {
                    // Structure the task to require the same amount of fragments
                    // with a time limit
                    timeLimit = UnityEngine.Random.Range(4, 11);
                    fragmentsRequired = (int)(fragmentsRequired * timeLimit / 20);
                }
                else if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.4f)
                {
                    fragmentType = GetFragmentType();
                    // The rarity factor is capped at 1, so a type-specific target is at most four
                    // times the reduced amount.
                    fragmentsRequired = (int)(fragmentsRequired * Mathf.Min(1.0f, Fragment.GetRarity(fragmentType.Value)) * 4);
                }

                break;
            case MissionEngagement.MidTerm:
                // Mid-term missions are always type-specific, with the capped rarity scaled by 16.
                fragmentType = GetFragmentType();
                fragmentsRequired = (int)(fragmentsRequired * Mathf.Min(1.0f, Fragment.GetRarity(fragmentType.Value)) * 16);

                break;
            case MissionEngagement.LongTerm:
                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.4f)
                {
                    // Fresh-only fragments halve the target, so 112 becomes 56; otherwise it
                    // doubles to 224.
                    beforeSpawn = true;
                    fragmentsRequired /= 2;
                }
                else
                {
                    fragmentsRequired *= 2;
                }

                break;
        }

        LivesRewarded = GetLivesForEngagement(Engagement);
        // Rounds to the nearest even number with halves going up, so 9 becomes 10 and 4 stays 4; a
        // result of 0 becomes 1, so GetProgress never divides by zero.
        fragmentsRequired = Mathf.Max(1, (int)Math.Round(fragmentsRequired / 2.0, MidpointRounding.AwayFromZero) * 2);
        fragmentsCollected = 0;
    }

    public static CollectMission LoadFromString(string saveData)
    {
        CollectMission mission = new CollectMission();
        // Field 1 holds the mission type, already read by Mission.LoadFromString to choose this
        // class, so parsing starts at field 2; the 11-field check matches the layout GetSaveData
        // writes.
        string[] splitString = saveData.Split(':');

        if (splitString.Length < 11 || splitString[0] != "m")
        {
            Debug.LogWarning("[CollectMission]::SaveData string not formatted correctly");
            // A malformed string yields an instance with default field values rather than an
            // exception.
            return mission;
        }

        mission.Engagement = (MissionEngagement)int.Parse(splitString[2]);
        mission.LivesRewarded = int.Parse(splitString[3]);
        mission.RoundsActive = int.Parse(splitString[4]);
        mission.fragmentsRequired = int.Parse(splitString[5]);
        mission.fragmentsCollected = int.Parse(splitString[6]);
        mission.bestAttempt = int.Parse(splitString[7]);

        int fragType = int.Parse(splitString[8]);
        // -1 in the save data stands for no fragment type.
        mission.fragmentType = fragType < 0 ? null : (FragmentType?)fragType;

        mission.timeLimit = float.Parse(splitString[9]);
        mission.beforeSpawn = bool.Parse(splitString[10]);

        return mission;
    }

    public override void UpdateProgress(Fragment frag)
    {
        // Reading IsComplete may latch completion and fire Mission.OnCompleted, after which
        // pickups are ignored.
        if (IsComplete)
        {
            return;
        }

        // Timed variant: only pickups within the last timeLimit seconds count.
        if (timeLimit > 0)
        {
            if (fragmentType != null)
            {
                if (frag.Type == fragmentType)
                {
                    fragmentsCollected++;
                    collectionTimes.Add(Time.time);

                    // Starts below the just-added entry and walks backwards so RemoveAt doesn't
                    // shift entries still to visit. From zero with a 5-second limit and pickups at
                    // 1, 3 and 7, the pickup at 1 drops out at 7 (1 + 5 < 7), leaving a count of
                    // 2.
                    for (int i = collectionTimes.Count - 2; i >= 0; i--)
                    {
                        if (collectionTimes[i] + timeLimit < Time.time)
                        {
                            collectionTimes.RemoveAt(i);
                            fragmentsCollected--;
                        }
                    }

                    // bestAttempt keeps the largest window count seen, so progress does not fall
                    // as pickups expire.
                    bestAttempt = Mathf.Max(fragmentsCollected, bestAttempt);
                }
            }
            else
            {
                // Same window logic as above, without a type filter.
                fragmentsCollected++;
                collectionTimes.Add(Time.time);

                for (int i = collectionTimes.Count - 2; i >= 0; i--)
                {
                    if (collectionTimes[i] + timeLimit < Time.time)
                    {
                        collectionTimes.RemoveAt(i);
                        fragmentsCollected--;
                    }
                }

                bestAttempt = Mathf.Max(fragmentsCollected, bestAttempt);
            }
        }
        else
        {
            if (fragmentType != null)
            {
                if (frag.Type == fragmentType)
                {
                    fragmentsCollected++;
                }
            }
            else if (beforeSpawn)
            {
                if (frag.Age < 0.5f)
                {
                    fragmentsCollected++;
                }
            } 
            else
            {
                fragmentsCollected++;
            }
        }
    }

    public override float GetProgress()
    {
        // Taking the max lets a short-term mission's best round count after OnGameOver resets the
        // current count; Mission.IsComplete treats a ratio above 0.99999 as done.
        return Mathf.Max(fragmentsCollected, bestAttempt) / (float)fragmentsRequired;
    }

    public override string GetDescription()
    {
        switch (Engagement)
        {
            case MissionEngagement.ShortTerm:
                // Short-term texts show bestAttempt; the mid and long-term texts below show how
                // many fragments remain.
                if (timeLimit > 0)
                {
                    return string.Format(Localization.Get("mission_collect_short_timespecific"), fragmentsRequired, timeLimit.ToString("0.00"), BestAttemptTextColor, bestAttempt);
                }
                else if (fragmentType != null)
                {
                    return string.Format(Localization.Get("mission_collect_short_typespecific"), fragmentsRequired, fragmentType.ToString().ToUpper(), BestAttemptTextColor, bestAttempt);
                }
                else
                {
                    return string.Format(Localization.Get("mission_collect_short"), fragmentsRequired, BestAttemptTextColor, bestAttempt);
                }
            case MissionEngagement.MidTerm:
                // InitValues sets fragmentType for every mid-term mission.
                return string.Format(Localization.Get("mission_collect_mid_typespecific"), fragmentsRequired, fragmentType.ToString().ToUpper(), BestAttemptTextColor, fragmentsRequired - fragmentsCollected);
            case MissionEngagement.LongTerm:
                if (beforeSpawn)
                {
                    return string.Format(Localization.Get("mission_collect_long_beforespawn"), fragmentsRequired, BestAttemptTextColor, fragmentsRequired - fragmentsCollected);
                }
                else
                {
                    return string.Format(Localization.Get("mission_collect_long"), fragmentsRequired, BestAttemptTextColor, fragmentsRequired - fragmentsCollected);
                }
        }

        return "ERROR: NO DESCRIPTION FOUND";
    }

    public override string GetSaveData()
    {
        // Layout: m, type, engagement, lives, rounds, required, collected, best, fragment type or
        // -1, time limit to two decimals, beforeSpawn as True or False, the same order
        // LoadFromString reads.
        return string.Format(
            "m:{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}:{8}:{9}",
            (int)Type,
            (int)Engagement,
            LivesRewarded,
            RoundsActive,
            fragmentsRequired,
            fragmentsCollected,
            bestAttempt,
            fragmentType == null ? -1 : (int)fragmentType,
            timeLimit.ToString("0.00"),
            beforeSpawn
        );
    }

    public override void OnGameOver()
    {
        if (Engagement == MissionEngagement.ShortTerm)
        {
            // Keeps the round's count as the best attempt, then clears the count and the timed
            // window so the next round starts from zero.
            bestAttempt = Math.Max(bestAttempt, fragmentsCollected);
            fragmentsCollected = 0;
            collectionTimes.Clear();
        }

        // The base call counts the round and may replace the mission.
        base.OnGameOver();
    }

    private FragmentType GetFragmentType()
    {
        // Four types are excluded from collect goals; Random.Range's int overload excludes Count,
        // so each remaining type is equally likely.
        var values = Enum.GetValues(typeof(FragmentType)).Cast<FragmentType>().ToList();
        values.Remove(FragmentType.Hide);
        values.Remove(FragmentType.Chaos);
        values.Remove(FragmentType.Defrag);
        values.Remove(FragmentType.Halt);

        return values[UnityEngine.Random.Range(0, values.Count)];
    }

}
