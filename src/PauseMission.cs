/*
 * Defines a mission that is met by pausing a game. Any UpdateProgress call marks it paused, and
 * GetProgress then reports 1. It carries only engagement, lives reward and rounds active, which
 * round-trip through a five-field colon string, and the paused flag is not saved.
 */
using UnityEngine;

public class PauseMission : Mission {
	
	bool hasPaused;
	
	public PauseMission() : base() {
		Type = MissionType.Pause;
	}
	
	public PauseMission(MissionEngagement engagement) : base() {
		Type = MissionType.Pause;
		Engagement = engagement;
		InitValues();
	}
	
	protected override void InitValues() {
		// No goal values are generated; only the lives reward depends on the engagement.
		LivesRewarded = GetLivesForEngagement(Engagement);
	}
	
	public static PauseMission LoadFromString(string saveData) {
		PauseMission mission = new PauseMission ();
		string[] attrs = saveData.Split(':');
		
		if(attrs.Length < 5 || attrs[0] != "m") {
			UnityEngine.Debug.LogWarning("[CollectMission]::SaveData string not formatted correctly");
			return mission;
		}
		
		// Index 1 holds the type and is not read here.
		mission.Engagement = (MissionEngagement)int.Parse(attrs[2]);
		mission.LivesRewarded = int.Parse(attrs[3]);
		mission.RoundsActive = int.Parse(attrs[4]);
		
		return mission;
	}

	public override void UpdateProgress() {
		hasPaused = true;
	
		if(IsComplete)
			return;
	}

	
	public override float GetProgress() {
		return hasPaused ? 1f : 0f;
	}

	public override string GetDescription() {
		return string.Format(Localization.Get("mission_pause_short"), 
		                     BestAttemptTextColor);
	}

	public override string GetSaveData() {
		return string.Format("m:{0}:{1}:{2}:{3}",
		                     (int)Type,
		                     (int)Engagement,
		                     LivesRewarded,
		                     RoundsActive);
	}
}
