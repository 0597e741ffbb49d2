/*
 * Base class for missions: it latches completion once progress reaches the target, announces it
 * through the static OnCompleted event, counts rounds, and routes save strings to the subclass
 * their type field names. Subclasses supply InitValues, GetProgress, GetDescription and
 * GetSaveData, and override the UpdateProgress overloads for the events they track.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class Mission
{

    public delegate void OnCompleteDelegate(MissionType type, int livesRewarded);
    /// <summary>
    /// Starts with an empty handler, so Invoke can be called with no subscribers.
    /// </summary>
    public static event OnCompleteDelegate OnCompleted = delegate (MissionType type, int livesRewarded) { };

    private bool isComplete;

    public static string BestAttemptTextColor = "[25BFF0]";

    /*
     * Public properties 
     */

    public MissionType Type { get; protected set; }
    public MissionEngagement Engagement { get; protected set; }
    public int LivesRewarded { get; protected set; }
    public int RoundsActive { get; protected set; }
    public bool IsComplete
    {
        get
        {
            // Reading this property has a side effect: the first read with progress above 0.99999
            // fires OnCompleted and latches the flag, so later reads return true without firing
            // again.
            if (!isComplete && GetProgress() > 0.99999f)
            {
                OnCompleted.Invoke(Type, LivesRewarded);
                isComplete = true;
            }

            return isComplete;
        }
    }

    /*
     * Constructors
     */

    // For subclasses
    protected Mission()
    {
    }

    /*
     * Public methods
     */

    public static Mission LoadFromString(string saveData)
    {
        string[] splitString = saveData.Split(':');
        // Field 1 holds the mission type written by each subclass's GetSaveData; the subclass then
        // re-parses the whole string.
        MissionType type = (MissionType)int.Parse(splitString[1]);

        switch (type)
        {
            case MissionType.Collect:
                return CollectMission.LoadFromString(saveData);
            case MissionType.Destroy:
                return DestroyMission.LoadFromString(saveData);
            case MissionType.Multiplier:
                return MultiplierMission.LoadFromString(saveData);
            case MissionType.Score:
                return ScoreMission.LoadFromString(saveData);
            case MissionType.Survive:
                return SurviveMission.LoadFromString(saveData);
            case MissionType.Pause:
                return PauseMission.LoadFromString(saveData);
        }

        // Unrecognised type numbers throw rather than returning null.
        throw new KeyNotFoundException("[Mission]::Incorrect mission type specified");
    }

    public virtual void OnGameOver()
    {
        RoundsActive++;

        // Short-term missions are swapped out at the 33rd game over, when RoundsActive first
        // exceeds 32.
        if (Engagement == MissionEngagement.ShortTerm && RoundsActive > 32)
        {
            MissionManager.Instance.ReplaceMission(this);
        }
    }

    // Update mission progress for specific events
    public virtual void UpdateProgress()
    {
        // Do nothing
    }

    public virtual void UpdateProgress(int multiplier)
    {
        // Do nothing
    }

    public virtual void UpdateProgress(Fragment frag)
    {
        // Do nothing
    }

    public virtual void UpdateProgress(Enemy enemy)
    {
        // Do nothing
    }

    // This is done every frame, so don't make any more allocations in it
    public virtual void UpdateProgress(float deltaTime)
    {
        // Do nothing
    }

    protected abstract void InitValues();

    public abstract float GetProgress();

    public abstract string GetDescription();

    public abstract string GetSaveData();

    public static int GetLivesForEngagement(MissionEngagement e)
    {
        switch (e)
        {
            case MissionEngagement.ShortTerm:
                return 1;
            case MissionEngagement.MidTerm:
                return 2;
            case MissionEngagement.LongTerm:
                return 3;
        }

        // Any engagement not listed gives -1.
        return -1;
    }

    public void ForceComplete()
    {
        // Unlike IsComplete, this sets the flag and fires OnCompleted without looking at progress.
        isComplete = true;
        OnCompleted.Invoke(Type, LivesRewarded);
    }

}
