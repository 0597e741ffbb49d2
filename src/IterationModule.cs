/*
 * Shows one level's score card: number, best score, medal targets, time limit and progress between
 * medal targets. The level is held in a static field, so RefreshValues can store it while the card
 * is hidden and OnEnable draws it later. Show swaps the time limit for a counting round score. The
 * count-up awards medals as their thresholds pass and raises OnMedalEarned with the level ID and
 * medal index. It then saves the score and plays the position tween.
 */
using UnityEngine;
using System.Collections;

public class IterationModule : MonoBehaviour
{
    public static System.Action<int, int> OnMedalEarned = delegate { };

    [SerializeField]
    private UILabel levelNumber;
    [SerializeField]
    private UILabel bestScore;
    [SerializeField]
    private UILabel roundScore;
    [SerializeField]
    private UILabel targetTime;
    [SerializeField]
    private MedalNode[] medals = new MedalNode[3];
    [SerializeField]
    private UIProgressBar bronzeToSilverProgress;
    [SerializeField]
    private UIProgressBar silverToGoldProgress;

    private Animation _animation;
    private TweenPosition _tweenPosition;
    /// <summary>
    /// Static, so every instance shares the last level passed in.
    /// </summary>
    private static LevelContainer Level;

    void Awake()
    {
        _animation = GetComponent<Animation>();
        _tweenPosition = GetComponent<TweenPosition>();

        roundScore.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        OnRefreshValues();
    }

    void OnRefreshValues()
    {
        RefreshValues(Level);
    }

    public void RefreshValues(LevelContainer _level)
    {
        Level = _level;

        if(!isActiveAndEnabled || Level == null)
        {
            return;
        }

        levelNumber.text = Level.ID.ToString("D2");
        bestScore.text = Level.Progress.BestScore == 0 ? "----" : Level.Progress.BestScore.ToString("n0");
        medals[0].text = Level.Info.ScoreTargetBronze.ToString("n0");
        medals[1].text = Level.Info.ScoreTargetSilver.ToString("n0");
        medals[2].text = Level.Info.ScoreTargetGold.ToString("n0");
        // For example a limit of 95 seconds shows "01:35".
        targetTime.text = string.Format("{0:D2}:{1:D2}", (int)(Level.Info.RoundTimeLimit / 60), (int)(Level.Info.RoundTimeLimit % 60));
        // Fraction of the way from bronze to silver: bronze 1000, silver 3000 and best 2000 give
        // 0.5.
        bronzeToSilverProgress.value = (float)(Level.Progress.BestScore - Level.Info.ScoreTargetBronze) / (float)(Level.Info.ScoreTargetSilver - Level.Info.ScoreTargetBronze);
        silverToGoldProgress.value = (float)(Level.Progress.BestScore - Level.Info.ScoreTargetSilver) / (float)(Level.Info.ScoreTargetGold - Level.Info.ScoreTargetSilver);

        for(int m = 0; m < 3; m++)
        {
            // With 2 medals earned, the first two show as set and the third as unset.
            medals[m].Set(m < Level.Progress.MedalsEarned);
        }

        // Stopping first makes the animation start over from its beginning.
        if(_animation.isPlaying)
        { 
            _animation.Stop();
        }

        _animation.Play();
    }

    public void Show(int score)
    {
        gameObject.SetActive(true);
        targetTime.gameObject.SetActive(false);
        roundScore.gameObject.SetActive(true);
        roundScore.text = "0";
        _tweenPosition.ResetToBeginning();
        StartCoroutine(CR_UpdateValues(score));
    }

    private IEnumerator CR_UpdateValues(int score)
    {
        yield return new WaitForSeconds(0.2f);

        int tempScore = 0;
        // The count lasts score / (gold * 0.4) seconds, so a score equal to the gold target takes
        // 2.5 s.
        float animSpeed = (Level.Info.ScoreTargetGold / Mathf.Max(1f, score)) * 0.4f;
        // Medals the saved best already reached count as held and are not awarded again.
        bool hasBronze = Level.Progress.BestScore >= Level.Info.ScoreTargetBronze;
        bool hasSilver = Level.Progress.BestScore >= Level.Info.ScoreTargetSilver;
        bool hasGold = Level.Progress.BestScore >= Level.Info.ScoreTargetGold;

        for (float t = 0; t < 1f; t += Time.deltaTime * animSpeed)
        {
            tempScore = (int)Mathf.Lerp(0, score, t);
            roundScore.text = tempScore.ToString("n0");

            // The else-if chain awards at most one medal per frame, in bronze, silver, gold order.
            if(!hasBronze && tempScore >= Level.Info.ScoreTargetBronze)
            {
                medals[0].Set(true);
                OnMedalEarned((int)Level.ID, 0);
                ExpManager.Instance.InstantiateExpParticles(medals[0].transform.position, 50 + Level.ID);
                hasBronze = true;
            }
            else if(!hasSilver && tempScore >= Level.Info.ScoreTargetSilver)
            {
                medals[1].Set(true);
                OnMedalEarned((int)Level.ID, 1);
                ExpManager.Instance.InstantiateExpParticles(medals[1].transform.position, 50 + Level.ID);
                hasSilver = true;
            }
            else if(!hasGold && tempScore >= Level.Info.ScoreTargetGold)
            {
                medals[2].Set(true);
                OnMedalEarned((int)Level.ID, 2); 
                ExpManager.Instance.InstantiateExpParticles(medals[2].transform.position, 50 + Level.ID);
                hasGold = true;
            }

            // The bars and the best label move only once the count passes the saved best.
            if(tempScore > Level.Progress.BestScore)
            {
                bronzeToSilverProgress.value = (float)(tempScore - Level.Info.ScoreTargetBronze) / (float)(Level.Info.ScoreTargetSilver - Level.Info.ScoreTargetBronze);
                silverToGoldProgress.value = (float)(tempScore - Level.Info.ScoreTargetSilver) / (float)(Level.Info.ScoreTargetGold - Level.Info.ScoreTargetSilver);
                bestScore.text = tempScore.ToString("n0");
            }

            yield return null;
        }

        int oldMedalsEarned = Level.Progress.MedalsEarned;
        // Saved progress changes only after the count, so the medal totals before and after can be
        // compared.
        Level.Progress.SetScore(score);
        int newMedalsEarned = Level.Progress.MedalsEarned;

        // Fires only when all three medals came in this one round.
        if (newMedalsEarned - oldMedalsEarned == 3)
        {
            GPGManager.UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
        }

        yield return new WaitForSeconds(1f);

        _tweenPosition.PlayForward();
    }

    public void Reset()
    {
        gameObject.SetActive(false);
    }

    public void ForceResetLevel()
    {
        Level.Progress.Reset();
        OnRefreshValues();

        // Lets a parent GMIteration, if there is one, redraw the reset progress too.
        GMIteration gm = GetComponentInParent<GMIteration>();
        if (gm != null)
        {
            gm.OnRefreshValues();
        }
    }
}
