/*
 * Draws the running score as a zero-padded number, optionally scrambled with letters, with a brief
 * scale pop, plus a target score. Game-start events set the target, and score events redraw the
 * number while the widget is enabled. ChangeColor recolours the labels and background sprites.
 * Each CorruptScoreText call adds one more character to scramble on every later redraw until
 * Reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreWidget : MonoBehaviour
{
    private const int SCORE_DIGITS = 7;
    private const float SCORE_SCALE_DURATION = 0.2f;

    public UILabel targetText;
    public UILabel targetValueText;
    public UISprite[] backgroundSprites;

    private UILabel scoreText;
    private int corruptedCharacters = 0;
    /// <summary>
    /// Built from the label's RGB only, so its alpha is 1.
    /// </summary>
    private Color BASE_COLOR;

    void Awake()
    {
        scoreText = GetComponent<UILabel>();
        BASE_COLOR = new Color(scoreText.color.r, scoreText.color.g, scoreText.color.b);
        // Draws a zero score in the base colour before any event arrives.
        Reset();
        // Subscribed in Awake and removed in OnDestroy, so target scores keep updating while the
        // widget is disabled.
        GameManager.OnBeginGame += OnBeginGame;
    }

    void OnDestroy()
    {
        GameManager.OnBeginGame -= OnBeginGame;
    }

    void OnEnable()
    {
        GameManager.OnScoreChanged += OnScoreChanged;
    }

    void OnDisable()
    {
        GameManager.OnScoreChanged -= OnScoreChanged;
    }

    private void OnBeginGame()
    {
        RoundInfo roundInfo = GameManager.Instance.CurrentRound;
        switch (roundInfo.GameMode)
        {
            // Modes other than Iteration target the saved high score.
            default:
                UpdateTargetScore(Core.Instance.SaveManager.GetHighscore(roundInfo.GameMode));
                break;
            case GameMode.Iteration:
                LevelContainer level = Core.Instance.SaveManager.Levels[(int)roundInfo.LevelNumber];
                // Targets the next medal still missing; with all three earned, it targets the
                // level's best score.
                switch (level.Progress.MedalsEarned)
                {
                    case 0:
                        UpdateTargetScore(level.Info.ScoreTargetBronze);
                        break;
                    case 1:
                        UpdateTargetScore(level.Info.ScoreTargetSilver);
                        break;
                    case 2:
                        UpdateTargetScore(level.Info.ScoreTargetGold);
                        break;
                    case 3:
                        UpdateTargetScore(level.Progress.BestScore);
                        break;
                }
                break;
        }
    }

    private void OnScoreChanged(int score)
    {
        char[] scoreString = score.ToString().ToCharArray();
        int zerosToPrepend = SCORE_DIGITS - scoreString.Length;

        for(int i = 0; i < corruptedCharacters; i++)
        {
            // Picks may repeat, so n corruptions change at most n digits.
            int index = Random.Range(0, scoreString.Length);
            scoreString[index] = GetRandomCharacter();
        }

        // The padding sits in its own colour-tagged span ahead of the digits: 1234 gives three
        // tagged zeros, then "1234". Scores over seven digits get no padding.
        scoreText.text = string.Format("[9FDAF888]{0}[-]{1}", new string('0', zerosToPrepend <= 0 ? 0 : zerosToPrepend), new string(scoreString));

        // Each change starts a new pop, from 1.1 down to 1 over 0.2 s.
        StartCoroutine(CR_ScaleScore());
    }

    public void UpdateTargetScore(int score)
    {
        targetValueText.text = score.ToString();
    }

    private IEnumerator CR_ScaleScore()
    {
        float speed = (1f / SCORE_SCALE_DURATION);
        float t = 0f;

        while (t < 1f)
        {
            scoreText.transform.localScale = Vector3.one * Mathf.Lerp(1.1f, 1f, t);
            yield return null;
            t += Time.deltaTime * speed;
        }
    }

    private IEnumerator CR_ScaleTargetScore()
    {
        float speed = 2f;
        float t = 0f;

        while (t < 1f)
        {
            // Pops the target's parent from 1.2 to 1 over half a second.
            targetValueText.parent.transform.localScale = Vector3.one * Mathf.Lerp(1.2f, 1f, t);
            yield return null;
            t += Time.deltaTime * speed;
        }
    }

    public void ChangeColor(Color co)
    {
        targetValueText.color = targetText.color = scoreText.color = co;
        for(int i = 0; i < backgroundSprites.Length; i++)
        {
            backgroundSprites[i].color = co;
        }
    }
    public void CorruptScoreText()
    {
        corruptedCharacters++;
    }

    private char GetRandomCharacter()
    {
        // Random.Range with ints excludes the upper bound, so this yields A to Z.
        return (char)('A' + Random.Range(0, 26));
    }

    public void Reset()
    {
        // Cleared before OnScoreChanged(0), so the reset score shows no corrupted letters.
        corruptedCharacters = 0;
        OnScoreChanged(0);
        ChangeColor(BASE_COLOR);
    }
}
