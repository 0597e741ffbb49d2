/*
 * Shows the Infinite-mode highscore and the player's global score and rank for all time, this week
 * and today. While enabled it listens for value refreshes and leaderboard loads; Start adds one
 * more subscription, to game exit, which OnDisable does not remove. Until GetRanks runs, a
 * coroutine cycles dots through the three rank labels. GetRanks then fills the score and rank
 * labels from the leaderboard queries.
 */
using UnityEngine;
using System.Collections;

public class GMInfinite : MonoBehaviour
{
	public GameModeController parent;

	[SerializeField]
	UILabel highscoreText;

	[SerializeField]
	UILabel allTimeScore;
	[SerializeField]
	UILabel allTimeRank;

	[SerializeField]
	UILabel thisWeekScore;
	[SerializeField]
	UILabel thisWeekRank;

	[SerializeField]
	UILabel todayScore;
	[SerializeField]
	UILabel todayRank;

	private bool hasRank;

	void OnEnable()
	{
		UIManager.OnRefreshValues 			+= OnRefreshValues;
		
		GPGManager.OnLeaderboardsLoaded		+= GetRanks;

		// The flag is cleared on every enable so the dot animation restarts and runs until
		// GetRanks sets it again.
		hasRank = false;
		StartCoroutine(CR_AnimateEllipsis(0.7f));

		OnRefreshValues();
	}

	void Start()
	{
		GameManager.OnGameExit				+= GetRanks;
	}

	void OnDisable()
	{
		UIManager.OnRefreshValues 			-= OnRefreshValues;

		GPGManager.OnLeaderboardsLoaded		-= GetRanks;
	}

	void OnRefreshValues()
	{
		highscoreText.text = Core.Instance.SaveManager.GetHighscore(GameMode.Infinite).ToString("n0");

		parent.title.UpdateInfo(1, "HIGHSCORE::" + highscoreText.text);
		// The rank and status lines on the title are fixed red text here; GetRanks fills only the
		// labels.
		parent.title.UpdateInfo(2, "RANK::UNKNOWN", UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);
		parent.title.UpdateInfo(3, "STATUS::WOEFUL", UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);
	}

	void GetRanks()
	{
		// The ellipsis loop checks this flag right after its wait and before writing, so it exits
		// without overwriting the labels set below.
		hasRank = true;

		long aTimeScore = GPGManager.GetPlayerScore(GameMode.Infinite, GPGManager.RankType.GLOBAL, GPGManager.RankTimeSpan.ALL_TIME);
		long wTimeScore = GPGManager.GetPlayerScore(GameMode.Infinite, GPGManager.RankType.GLOBAL, GPGManager.RankTimeSpan.THIS_WEEK);
		long tTimeScore = GPGManager.GetPlayerScore(GameMode.Infinite, GPGManager.RankType.GLOBAL, GPGManager.RankTimeSpan.TODAY);

		// A result of -1 shows "-". The all-time value is the larger of the leaderboard score and
		// the local highscore, e.g. leaderboard 900 and local 1200 shows 1200.
		allTimeScore.text = aTimeScore == -1 ? "-" : Mathf.Max(aTimeScore, Core.Instance.SaveManager.GetHighscore(GameMode.Infinite)).ToString();
		thisWeekScore.text = wTimeScore == -1 ? "-" : wTimeScore.ToString();
		todayScore.text = tTimeScore == -1 ? "-" : tTimeScore.ToString();

		int aTimeRank = GPGManager.GetPlayerRank(GameMode.Infinite, GPGManager.RankType.GLOBAL, GPGManager.RankTimeSpan.ALL_TIME);
		int wTimeRank = GPGManager.GetPlayerRank(GameMode.Infinite, GPGManager.RankType.GLOBAL, GPGManager.RankTimeSpan.THIS_WEEK);
		int tTimeRank = GPGManager.GetPlayerRank(GameMode.Infinite, GPGManager.RankType.GLOBAL, GPGManager.RankTimeSpan.TODAY);

		allTimeRank.text = aTimeRank == -1 ? "?" : aTimeRank.ToString();
		thisWeekRank.text = wTimeRank == -1 ? "?" : wTimeRank.ToString();
		todayRank.text = tTimeRank == -1 ? "?" : tTimeRank.ToString();
	}

	/// <summary>
	/// The dots go ".", "..", "..." and then reset to empty on the fourth step, so the labels cycle
	/// through four states, one step per delay (0.7 s from OnEnable).
	/// </summary>
	IEnumerator CR_AnimateEllipsis(float delay)
	{
		string	dots = string.Empty;
		while (!hasRank)
		{
			dots += ".";

			if (dots.Length > 3)
				dots = string.Empty;

			allTimeRank.text = todayRank.text = thisWeekRank.text = dots;

			yield return new WaitForSeconds(delay);
		}
	}

	public void ShowInfiniteLeaderboards()
	{
		GPGManager.ShowLeaderboard(GameMode.Infinite);
	}
}
