/*
 * Sets a multiplier goal whose form depends on engagement, player level and random rolls: hold the
 * target for a time limit, report exactly the target a number of times, or end a game on it. The
 * game feeds UpdateProgress with multiplier values while a Stopwatch times streaks. Pause and
 * resume handlers are attached at each game start and removed at game over, and the state
 * round-trips through a colon-separated save string.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public class MultiplierMission : Mission {
	
	/// <summary>
	/// Times the current streak at or above the target; Stop keeps the elapsed time across a pause
	/// and Reset clears it.
	/// </summary>
	private Stopwatch timer = new Stopwatch();
	
	private int targetMultiplier;
	private float bestAttempt;
	/// <summary>
	/// timeLimit and timesCapped are -1 when unused, and the checks for a positive value decide
	/// which form the mission takes.
	/// </summary>
	private float timeLimit;
	private int timesCapped;
	private bool hasToFinishWith;
	
	public MultiplierMission() : base() {
		Type = MissionType.Multiplier;
		GameManager.OnBeginGame += OnBeginGame;
	}

	public MultiplierMission(MissionEngagement engagement) : base() {
		Type = MissionType.Multiplier;
		Engagement = engagement;
		InitValues();
		GameManager.OnBeginGame += OnBeginGame;
	}

	protected override void InitValues() {
		int level = ExpManager.Instance.Level;
		timeLimit = -1f;
		timesCapped = -1;
		hasToFinishWith = false;
		targetMultiplier = 8;
		
		switch(Engagement) {
			case MissionEngagement.ShortTerm:
				
				// Half of short-term missions ask to end a game on a multiplier from 1 to 8, since
				// the integer Range excludes its upper bound.
				if(UnityEngine.Random.Range(0f, 1f) < 0.5f) {
					hasToFinishWith = true;
					targetMultiplier = UnityEngine.Random.Range(1, 9);
				}
				else {
					// At level 12 this gives target 6, held for 4 + 12 / 5 = 6 seconds using
					// integer division.
					targetMultiplier = 4 + (level % 5);
					timeLimit = (4 + level / 5);
				}
				break;
			
			case MissionEngagement.MidTerm:
				targetMultiplier = 5 + (level % 4);
				timeLimit = 20 + 2 * (level / 4);
				break;
			
			case MissionEngagement.LongTerm:
				// The target stays at the default 8, so level 12 needs 34 updates that report
				// exactly 8.
				timesCapped = 10 + (level * 2);
				break;
		}
		
		LivesRewarded = GetLivesForEngagement(Engagement);
	}
	
	public override void UpdateProgress(int multiplier) {
		if(IsComplete || hasToFinishWith)
			return;
		
		if(timeLimit > 0) {
			if(multiplier >= targetMultiplier && !timer.IsRunning) {
				timer.Start();
			}
			else if(multiplier < targetMultiplier && timer.IsRunning) {
				// A drop below the target ends the streak: short-term keeps the longest streak,
				// and other engagements add every streak to a running total.
				if(Engagement == MissionEngagement.ShortTerm)
					bestAttempt = UnityEngine.Mathf.Max(bestAttempt, timer.ElapsedMilliseconds / 1000f);
				else
					bestAttempt += timer.ElapsedMilliseconds / 1000f;
				
				timer.Reset();
			}
		}
		else if(timesCapped > 0 && multiplier == targetMultiplier) {
			bestAttempt += 1;
		}
	}

	public static MultiplierMission LoadFromString(string saveData) {
		MultiplierMission mission = new MultiplierMission();
		string[] attrs = saveData.Split(':');
		
		if(attrs.Length < 10 || attrs[0] != "m") {
			UnityEngine.Debug.LogWarning("[MultiplierMission]::SaveData string not formatted correctly");
			return mission;
		}
		
		mission.Engagement = (MissionEngagement)int.Parse(attrs[2]);
		mission.LivesRewarded = int.Parse(attrs[3]);
		mission.RoundsActive = int.Parse(attrs[4]);
		mission.targetMultiplier = int.Parse(attrs[5]);
		mission.bestAttempt = float.Parse(attrs[6]);
		mission.timeLimit = float.Parse(attrs[7]);
		mission.timesCapped = int.Parse(attrs[8]);
		mission.hasToFinishWith = bool.Parse(attrs[9]);
		return mission;
	}
	
	public override float GetProgress() {
		// Example: a short-term mission with a 6-second limit and a best streak of 3 seconds
		// reports 0.5.
		if(timesCapped > 0)
			return bestAttempt / (timesCapped);
		else if(hasToFinishWith)
			return bestAttempt;
		else
			return bestAttempt / timeLimit;
	}

	public override string GetDescription() {
		switch(Engagement) {
			case MissionEngagement.ShortTerm:
				if(hasToFinishWith)
					return string.Format(Localization.Get("mission_multiplier_short_finishwith"), 
					                     targetMultiplier);
				else
					return string.Format(Localization.Get("mission_multiplier_short"), 
					                     targetMultiplier, 
					                     timeLimit.ToString("0."), 
					                     BestAttemptTextColor, 
					                     bestAttempt.ToString("0.0"));
			case MissionEngagement.MidTerm:
				return string.Format(Localization.Get("mission_multiplier_mid"), 
				                     targetMultiplier, 
				                     timeLimit.ToString("0."), 
				                     BestAttemptTextColor, 
				                     Mathf.Max(0f, timeLimit - bestAttempt).ToString("0.0"));
			case MissionEngagement.LongTerm:
				return string.Format(Localization.Get("mission_multiplier_long"), 
				                     timesCapped, 
				                     BestAttemptTextColor, 
				                     (int)(timesCapped - bestAttempt));
			default:
				return "ERROR: NO DESCRIPTION FOUND";
		}
	}

	public override string GetSaveData() {
		// Fields are written in the order LoadFromString reads them, from the type at index 1 to
		// hasToFinishWith at index 9.
		return string.Format("m:{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}:{8}",
		                     (int)Type,
		                     (int)Engagement,
		                     LivesRewarded,
		                     RoundsActive,
		                     targetMultiplier,
		                     bestAttempt,
		                     timeLimit,
		                     timesCapped,
		                     hasToFinishWith);
	}

	private void OnBeginGame() {
		// An active mission attaches its pause handlers for this game; an inactive one drops its
		// OnBeginGame handler instead.
		if(MissionManager.Instance.ActiveMissions.Contains(this)) {
			GameManager.OnPause += OnPause;
			GameManager.OnResume += OnResume;
		}
		else {
			GameManager.OnBeginGame -= OnBeginGame;
		}
		
	}
	
	public override void OnGameOver () {
		if(Engagement == MissionEngagement.ShortTerm) {
			if(hasToFinishWith){
				// A finish-with mission succeeds only if the multiplier at game over equals the
				// target, which sets progress to 1.
				if(GameManager.Instance.Multiplier == targetMultiplier)
					bestAttempt = 1f;
			}
			else{
				bestAttempt = Mathf.Max(bestAttempt, timer.ElapsedMilliseconds / 1000f);
			}
		}
		else if(timeLimit > 0)
			bestAttempt += timer.ElapsedMilliseconds / 1000f;
		// The streak ends with the game, so time between games is not counted.
		timer.Reset();
		
		GameManager.OnPause -= OnPause;
		GameManager.OnResume -= OnResume;
		
		base.OnGameOver ();
	}
	
	private void OnPause() {
		if(timeLimit > 0f)
			timer.Stop();
	}
	
	private void OnResume() {
		// A zero elapsed count means no streak was running at the pause, so resuming does not
		// start one.
		if(timeLimit > 0f && timer.ElapsedTicks != 0)
			timer.Start();
	}
}
