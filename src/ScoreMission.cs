/*
 * Sets a score goal sized by player level. Short term needs one game to reach the target or, in a
 * between-scores form, to end inside a band around it. Mid and long term sum scores across games.
 * OnGameOver takes each finished game's score, and the state round-trips through a colon-separated
 * save string, with the band rebuilt on load.
 */
using UnityEngine;

public class ScoreMission : Mission {

	int targetScore;
	int currentScore;
	/// <summary>
	/// bestAttempt is the best single-game score, or in the between-scores form the score closest
	/// to the target; level is set only for that form and otherwise stays 0.
	/// </summary>
	int bestAttempt;

	bool betweenScores;
	int level;
	int minScore;
	int maxScore;

	public ScoreMission() : base() {
		Type = MissionType.Score;
	}
	
	public ScoreMission(MissionEngagement engagement) : base() {
		Type = MissionType.Score;
		Engagement = engagement;
		InitValues();
	}
	
	protected override void InitValues() {
		int level = ExpManager.Instance.Level;
		targetScore = (level + 1) * 50000 + 350000;
		
		switch(Engagement) {
			case MissionEngagement.ShortTerm:
				targetScore /= 5;
				// 30% of short-term missions ask for a final score inside a band around a halved
				// target, for example 900000 / 5 / 2 = 90000 at level 10.
				if(UnityEngine.Random.Range(0f, 1f) < 0.3f){
					targetScore /= 2;
					betweenScores = true;
					this.level = level;
				}
				break;
			
			case MissionEngagement.MidTerm:
				break;
			
			case MissionEngagement.LongTerm:
				targetScore *= 3;
				break;
		}

		LivesRewarded = GetLivesForEngagement(Engagement);

		targetScore = (int)(Mathf.Round(targetScore / 1000f) * 1000);
		// The band is the target plus or minus 25%, rounded to thousands: 90000 gives about 67500
		// and 112500, and the tiny level term pulls both below .5, giving 67000 and 112000.
		minScore = (int) (Mathf.Round((targetScore * 0.75f - (this.level * 0.003f)) / 1000) * 1000);
		maxScore = (int) (Mathf.Round((targetScore * 1.25f - (this.level * 0.003f)) / 1000) * 1000);
		currentScore = 0;
	}
	
	public static ScoreMission LoadFromString(string saveData) {
		ScoreMission mission = new ScoreMission ();
		string[] attrs = saveData.Split(':');
		
		if(attrs.Length < 10 || attrs[0] != "m") {
			UnityEngine.Debug.LogWarning("[ScoreMission]::SaveData string not formatted correctly");
			return mission;
		}
	
		mission.Engagement = (MissionEngagement)int.Parse(attrs[2]);
		mission.LivesRewarded = int.Parse(attrs[3]);
		mission.RoundsActive = int.Parse(attrs[4]);
		mission.targetScore = int.Parse(attrs[5]);
		mission.currentScore = int.Parse(attrs[6]);
		mission.bestAttempt = int.Parse(attrs[7]);

		mission.betweenScores = bool.Parse(attrs[8]);
		mission.level = int.Parse(attrs[9]);
		// The band bounds are not saved; they are rebuilt here with the formula from InitValues,
		// so the two must stay identical.
		mission.minScore = (int) (Mathf.Round((mission.targetScore * 0.75f - (mission.level * 0.003f)) / 1000) * 1000);
		mission.maxScore = (int) (Mathf.Round((mission.targetScore * 1.25f - (mission.level * 0.003f)) / 1000) * 1000);
		return mission;
	}

	public override float GetProgress() {
		if(betweenScores)
			return bestAttempt < maxScore && bestAttempt > minScore ? 1f : 0f;
		else
			return (float)Mathf.Max(currentScore, bestAttempt) / (float)targetScore;
	}

	public override string GetDescription() {
		
		switch(Engagement) {
			case MissionEngagement.ShortTerm:
				if(betweenScores)
					return string.Format(Localization.Get("mission_score_short_betweenscores"), 
					                     minScore.ToString(), 
					                     maxScore.ToString(), 
					                     BestAttemptTextColor, 
					                     bestAttempt.ToString("n0"));
				else
					return string.Format(Localization.Get("mission_score_short"), 
					                     targetScore.ToString("n0"), 
					                     BestAttemptTextColor, 
					                     bestAttempt.ToString("n0"));
			case MissionEngagement.MidTerm: default:
				return string.Format(Localization.Get("mission_score_long"), 
				                     targetScore.ToString("n0"), 
				                     BestAttemptTextColor, 
				                     Mathf.Max(0, targetScore - currentScore).ToString("n0"));
		}
	}

	public override string GetSaveData() {
		return string.Format("m:{0}:{1}:{2}:{3}:{4}:{5}:{6}:{7}:{8}",
		                     (int)Type,
		                     (int)Engagement,
		                     LivesRewarded,
		                     RoundsActive,
		                     targetScore,
		                     currentScore,
		                     bestAttempt,
		                     betweenScores,
		                     level);
	}
	
	public override void OnGameOver () {
		
		if(Engagement == MissionEngagement.ShortTerm) {
			currentScore = GameManager.Instance.Metrics.Score;
			if(betweenScores) {
				// A best of 0 counts as no attempt yet, so the first game's score is always taken.
				if(bestAttempt == 0) 
					bestAttempt = currentScore;
				else if (Mathf.Abs(targetScore - currentScore) < Mathf.Abs(targetScore - bestAttempt))
					bestAttempt = currentScore;
			}
			else
				bestAttempt = Mathf.Max(bestAttempt, currentScore);
			
			currentScore = 0;
		}
		else {
			currentScore += GameManager.Instance.Metrics.Score;
		}
			
		base.OnGameOver ();
	}
}
