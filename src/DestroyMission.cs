/*
 * Destroy missions count destroyed enemies toward a target derived from the player's level and the
 * mission's engagement, optionally counting only one enemy type. InitValues sets the target and
 * the type, UpdateProgress counts matching kills, and OnGameOver moves a short-term round's count
 * into bestAttempt. GetSaveData and LoadFromString share a nine-field colon-separated layout, so
 * the two must change together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DestroyMission : Mission
{

    private int enemiesRequired;
    private int enemiesDestroyed;
    private int bestAttempt;
    /// <summary>
    /// Null means every destroyed enemy counts.
    /// </summary>
    private EnemyType? enemyType;

    public DestroyMission()
    {
        Type = MissionType.Destroy;
    }

    public DestroyMission(MissionEngagement engagement) : base()
    {
        Type = MissionType.Destroy;
        Engagement = engagement;

        InitValues();
    }

    protected override void InitValues()
    {
        int level = ExpManager.Instance.Level;

        // Assign null values
        enemyType = null;
        bestAttempt = 0;

        // Calculate the basic amount and structure tasks
        enemiesRequired = (level + 1) * 4 + 24;

        switch (Engagement)
        {
            case MissionEngagement.ShortTerm:
                // Reduce theresult 
                enemiesRequired /= 6;

                if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.3f)
                {
                    enemyType = GetEnemyType();
                    // Unlike collect missions, the rarity factor here isn't capped before scaling.
                    enemiesRequired = (int)(enemiesRequired * Enemy.GetRarity(enemyType.Value) * 0.5f);
                }

                break;
            case MissionEngagement.MidTerm:
                break;
            case MissionEngagement.LongTerm:
                // Long-term missions always target one enemy type, at twice the rarity-scaled
                // amount.
                enemyType = GetEnemyType();
                enemiesRequired = (int)(enemiesRequired * Enemy.GetRarity(enemyType.Value) * 2f);

                break;
        }

        LivesRewarded = GetLivesForEngagement(Engagement);
        // Rounds to the nearest even count with halves away from zero, so 7 gives 8 and 6 stays 6.
        enemiesRequired = (int)Math.Round(enemiesRequired / 2.0, MidpointRounding.AwayFromZero) * 2;
        enemiesDestroyed = 0;
    }

    public static DestroyMission LoadFromString(string saveData)
    {
        DestroyMission mission = new DestroyMission();
        string[] splitString = saveData.Split(':');

        // Requires the nine fields GetSaveData writes; field 1, the type, was already used by
        // Mission.LoadFromString to pick this class.
        if (splitString.Length < 9 || splitString[0] != "m")
        {
            Debug.LogWarning("[DestroyMission]::SaveData string not formatted correctly");
            return mission;
        }

        mission.Engagement = (MissionEngagement)int.Parse(splitString[2]);
        mission.LivesRewarded = int.Parse(splitString[3]);
        mission.RoundsActive = int.Parse(splitString[4]);
        mission.enemiesRequired = int.Parse(splitString[5]);
        mission.enemiesDestroyed = int.Parse(splitString[6]);
        mission.bestAttempt = int.Parse(splitString[7]);

        int type = int.Parse(splitString[8]);
        // -1 stands for no enemy type.
        mission.enemyType = type < 0 ? null : (EnemyType?)type;

        return mission;
    }

    public override void UpdateProgress(Enemy enemy)
    {
        // Reading IsComplete may latch completion and fire Mission.OnCompleted; kills after that
        // are ignored.
        if (IsComplete)
        {
            return;
        }

        if (enemyType != null)
        {
            if (enemy.Type == enemyType)
            {
                enemiesDestroyed++;
            }
        }
        else
        {
            enemiesDestroyed++;
        }
    }

    public override float GetProgress()
    {
        // Short-term progress uses the best earlier round whenever it beats the current one.
        return Mathf.Max(bestAttempt, enemiesDestroyed) / (float)enemiesRequired;
    }

    public override string GetDescription()
    {
        switch (Engagement)
        {
            // Short-term texts show the best attempt; mid and long-term texts show the kills still
            // needed.
            case MissionEngagement.ShortTerm:
                if (enemyType != null)
                {
                    return string.Format(Localization.Get("mission_destroy_short_typespecific"), enemiesRequired, enemyType.ToString().ToUpper(), BestAttemptTextColor, bestAttempt);
                }
                else
                {
                    return string.Format(Localization.Get("mission_destroy_short"), enemiesRequired, BestAttemptTextColor, bestAttempt);
                }
            case MissionEngagement.MidTerm:
                return string.Format(Localization.Get("mission_destroy_mid"), enemiesRequired, BestAttemptTextColor, enemiesRequired - enemiesDestroyed);
            case MissionEngagement.LongTerm:
                // InitValues always sets enemyType for long-term missions.
                return string.Format(Localization.Get("mission_destroy_long_typespecific"), enemiesRequired, enemyType.ToString().ToUpper(), BestAttemptTextColor, enemiesRequired - enemiesDestroyed);
        }

        return "ERROR: NO DESCRIPTION FOUND";
    }

    public override string GetSaveData()
    {
        // Order: m, type, engagement, lives, rounds, required, destroyed, best, enemy type or -1.
        return string.Format(
            "m:{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}",
            (int)Type,
            (int)Engagement,
            LivesRewarded,
            RoundsActive,
            enemiesRequired,
            enemiesDestroyed,
            bestAttempt,
            enemyType == null ? -1 : (int)enemyType
        );
    }

    public override void OnGameOver()
    {

        if (Engagement == MissionEngagement.ShortTerm)
        {
            // Saves the round's kills as the best attempt and restarts the count for the next
            // round.
            bestAttempt = Mathf.Max(bestAttempt, enemiesDestroyed);
            enemiesDestroyed = 0;
        }

        base.OnGameOver();
    }

    private EnemyType GetEnemyType()
    {
        // Picks an index from 0 to the member count minus one; the cast names a declared member
        // only while EnemyType's values run consecutively from 0.
        return (EnemyType)UnityEngine.Random.Range(0, Enum.GetNames(typeof(EnemyType)).Length);
    }

}
