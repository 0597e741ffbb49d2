/*
 * Sets a survival goal in seconds that grows with player level and is scaled by engagement.
 * Variants count time only while corruption is at or above a threshold, or fail once a fragment is
 * collected before the time is reached. UpdateProgress adds frame time, OnGameOver folds a
 * short-term run into the best attempt, and state round-trips through a colon-separated save
 * string.
 */
using UnityEngine;
using System;

public class SurviveMission : Mission {
	
	private float secondsRequired;
	private float secondsSurvived;
	private float bestAttempt;
	private float corruptionThreshold;
	private bool withoutFragments;
	/// <summary>
	/// hasFailed is not part of the save string, so a reloaded mission starts unfailed.
	/// </summary>
	private bool hasFailed;
	
	public SurviveMission() : base() {
		Type = MissionType.Survive;
		GameManager.OnBeginGame += OnBeginGame;
	}

	public SurviveMission(MissionEngagement engagement) : base() {
		Type = MissionType.Survive;
		Engagement = engagement;
		InitValues();
		GameManager.OnBeginGame += OnBeginGame;
	}

	protected override void InitValues() {
		int level = ExpManager.Instance.Level;
		
		corruptionThreshold = -1;
		bestAttempt = 0;
		withoutFragments = false;
		hasFailed = false;
		
		secondsRequired = (level + 1) * 5 + 135; 
		
		switch(Engagement) {
			
			case MissionEngagement.ShortTerm:
				secondsRequired /= 3f;
				// About 30% of short-term missions count only corrupted time: at level 10, 190 / 3
				// / 6 rounds to 11 seconds above a threshold of 0.5045, which is capped at 0.95.
				if(UnityEngine.Random.Range(0f, 1f) < 0.3f){
					secondsRequired /= 6f;
					corruptionThreshold = Mathf.Min(0.95f, (level + 1) * 0.0095f + 0.40f);
				}
				else if(UnityEngine.Random.Range(0f, 1f) < 0.3f){
					secondsRequired = (Mathf.Pow(level, 0.6f) + 1) * 30+ 60;
					secondsRequired /= 9f;
					withoutFragments = true;
				}
				break;
			
			case MissionEngagement.MidTerm:
				secondsRequired /= 3f;
				// At level 10 this needs 63 seconds above 0.557 corruption.
				corruptionThreshold = Mathf.Min(0.98f, (level + 1) * 0.007f + 0.48f);
				break;
			
			case MissionEngagement.LongTerm:
				secondsRequired *= 1.6f;
				break;
		}
		
		LivesRewarded = GetLivesForEngagement(Engagement);
		secondsRequired = Mathf.Round(secondsRequired);
		secondsSurvived = 0f;
	}
	
	public static SurviveMission LoadFromString(string saveData) {
		SurviveMission mission = new SurviveMission ();
		string[] attrs = saveData.Split(':');
		
		if(attrs.Length < 10 || attrs[0] != "m") {
			UnityEngine.Debug.LogWarning("[SurviveMission]::SaveData string not formatted correctly");
			return mission;
		}
		
		mission.Engagement = (MissionEngagement)int.Parse(attrs[2]);
		mission.LivesRewarded = int.Parse(attrs[3]);
		mission.RoundsActive = int.Parse(attrs[4]);
		mission.secondsRequired = float.Parse(attrs[5]);
		mission.secondsSurvived = float.Parse(attrs[6]);
		mission.bestAttempt = float.Parse(attrs[7]);
		mission.corruptionThreshold = float.Parse(attrs[8]);
		mission.withoutFragments = bool.Parse(attrs[9]);

		return mission;
	}
	
	public override void UpdateProgress(float deltaTime) {
		// A fragment mission that has failed stops counting for the rest of the game.
		if(IsComplete || (withoutFragments && hasFailed))
			return;
		
		if(corruptionThreshold > 0) {
			if(GameManager.Instance.Corruption >= corruptionThreshold) {
				secondsSurvived += deltaTime;
			}
			else if(Engagement == MissionEngagement.ShortTerm) {
				bestAttempt = Mathf.Max(secondsSurvived, bestAttempt);
				secondsSurvived = 0;
			}
		}
		else {
			secondsSurvived += deltaTime;
		}
	} 

	public override float GetProgress() {
		return Mathf.Max(bestAttempt, secondsSurvived) / secondsRequired;
	}

	public override string GetDescription() {
		
		switch(Engagement) {
			case MissionEngagement.ShortTerm:
				if(corruptionThreshold > 0)
					return string.Format(Localization.Get("mission_survive_short_corruption"), 
					                     secondsRequired,
					                     corruptionThreshold * 100,
					                     BestAttemptTextColor,
					                     bestAttempt.ToString("0.0"));
				else if(withoutFragments)
					return string.Format(Localization.Get("mission_survive_short_fragments"), 
					                     secondsRequired,
					                     BestAttemptTextColor,
					                     bestAttempt.ToString("0.0"));
				return string.Format(Localization.Get("mission_survive_short"), 
				                     secondsRequired,
				                     BestAttemptTextColor,
				                     bestAttempt.ToString("0.0"));
				
			case MissionEngagement.MidTerm: default:
				if(corruptionThreshold > 0)
					return string.Format(Localization.Get("mission_survive_long_corruption"),
					                     secondsRequired,
					                     corruptionThreshold * 100, 
					                     BestAttemptTextColor,
					                     (secondsRequired - secondsSurvived).ToString("0.0"));
				
				return string.Format(Localization.Get("mission_survive_long"), 
				                     secondsRequired,
				                     BestAttemptTextColor,
				                     (secondsRequired - secondsSurvived).ToString("0.0"));
		}
	}

	public override string GetSaveData() {
		// Values are written with two decimals and read back in the same order by LoadFromString;
		// an unused threshold is saved as -1.00 and stays non-positive on reload.
		return string.Format("m:{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}:{8}",
		                     (int)Type,
		                     (int)Engagement,
		                     LivesRewarded,
		                     RoundsActive,
		                     secondsRequired.ToString("0.00"),
		                     secondsSurvived.ToString("0.00"),
		                     bestAttempt.ToString("0.00"),
		                     corruptionThreshold.ToString("0.00"),
		                     withoutFragments);
	}

	private void OnBeginGame() {
		// Only an active fragment mission listens for collections; any other mission removes its
		// OnBeginGame handler at the first game start.
		if(MissionManager.Instance.ActiveMissions.Contains(this) && withoutFragments)
			Fragment.OnCollect += OnFragmentCollect;
		else
			GameManager.OnBeginGame -= OnBeginGame;
		
	}
	
	public override void OnGameOver () {
		float delta = secondsRequired - secondsSurvived;
		// Runs that end less than 0.1 seconds short count as complete, so 10.95 of 11 seconds
		// becomes 11.
		if(delta < 0.1f && delta > 0){
			secondsSurvived = secondsRequired;
		}

		
		// Only short-term missions reset between games; for other engagements, survived time
		// carries into the next game.
		if(Engagement == MissionEngagement.ShortTerm) {
			bestAttempt = Math.Max(bestAttempt, secondsSurvived);
			secondsSurvived = 0;
			if(withoutFragments)
				Fragment.OnCollect -= OnFragmentCollect;
			
			hasFailed = false;
		}
		
		base.OnGameOver ();
	}
	
	private void OnFragmentCollect(Fragment fragment) {
		if(hasFailed)
			return;
		
		if(secondsSurvived < secondsRequired)
			hasFailed = true;
		
		// This freezes the attempt at the time reached when the fragment was collected, unless an
		// earlier run lasted longer.
		bestAttempt = Mathf.Max(bestAttempt, secondsSurvived);
	}
}
