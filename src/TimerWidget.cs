/*
 * Shows the remaining round time for Iteration rounds and hides itself in other modes. It
 * subscribes to game events for its whole life. OnBeginGame loads the level's time limit, and
 * pause and resume toggle the component so Update stops counting during a pause.
 */
using UnityEngine;

public class TimerWidget : MonoBehaviour
{
    public UILabel timerText;
    public UISprite timerBg;

    private Color baseColor;
    private float roundTimeLimit;
    private Color warningColor;
    private Color criticalColor;

    void Awake()
    {
        baseColor = timerText.color;
        warningColor = UIManager.Instance.UI_COLORS[4];
        criticalColor = UIManager.Instance.UI_COLORS[UIManager.UIColor.RED];

        GameManager.OnBeginGame += OnBeginGame;
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;

        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        GameManager.OnBeginGame -= OnBeginGame;
        GameManager.OnPause -= OnPause;
        GameManager.OnResume -= OnResume;
    }

    void Update()
    {
        float timePassed = GameManager.Instance.Metrics.RoundTime;
        float remainingTime = roundTimeLimit - timePassed;

        // Clamped so an overrun never shows a negative time.
        timerText.text = (Mathf.Max(0f, remainingTime)).ToString("0:00.00");

        // Below 10 s the warning colour is used, below 5 s the critical one. Nothing here sets the
        // colour back.
        if(remainingTime < 10)
        {
            timerText.color = timerBg.color = remainingTime < 5 ? criticalColor : warningColor;
        }
    }

    private void OnBeginGame()
    {
        RoundInfo roundInfo = GameManager.Instance.CurrentRound;
        if(roundInfo.GameMode == GameMode.Iteration)
        {
            LevelContainer level = Core.Instance.SaveManager.Levels[(int)roundInfo.LevelNumber];
            roundTimeLimit = level.Info.RoundTimeLimit;
            timerText.text = roundTimeLimit.ToString("0:00.00");
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void OnPause()
    {
        enabled = false;
    }
    private void OnResume()
    {
        enabled = true;
    }

    public void Reset()
    {
        timerText.text = roundTimeLimit.ToString("0:00.00");
        // Restores the base colour, which Update never does once the warning colours are on.
        timerText.color = timerBg.color = baseColor;
    }
}
