/*
 * Draws one node of a level grid. When an unlocked node's toggle changes, it broadcasts its level
 * through the static OnSelect. Every node listens to OnSelect, so the chosen node plays its click
 * tweens forward and all the others play them back. SetLevelText binds the node to a level and
 * redraws its lock colour and medal progress. An unlock event for that level redraws it once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIProgressBar))]
public class LevelNode : MonoBehaviour
{
    /// <summary>
    /// Seconds the progress bar takes to move, after a random delay of 0.1 to 0.3 s.
    /// </summary>
    private const float UPDATE_SPEED = 0.9f;

    [SerializeField]
    private UILabel levelNumber;
    [SerializeField]
    private UILabel unlocksAt;
    [SerializeField]
    private UISprite background;
    [SerializeField]
    private UISprite check;
    [SerializeField]
    private UISprite border;

    public static System.Action<int> OnSelect = delegate { };

    private UIProgressBar _progress;
    private UIToggle _toggle;
    private int level;
    private bool isLocked;
    private List<UITweener> onClickTweens = new List<UITweener>();

    void Awake()
    {
        _progress = GetComponent<UIProgressBar>();
        _toggle = GetComponent<UIToggle>();
        onClickTweens.Add(levelNumber.GetComponent<TweenPosition>());
        onClickTweens.Add(background.GetComponent<TweenAlpha>());
        LevelContainer.OnUnlock += OnLevelUnlocked;
        OnSelect += OnLevelSelected;
        isLocked = true;
    }

    void OnDestroy()
    {
        LevelContainer.OnUnlock -= OnLevelUnlocked;
        OnSelect -= OnLevelSelected;
    }

    void Start()
    {
        EventDelegate.Add(_toggle.onChange, Click);

        // level stays 0 unless SetLevelText ran first, so the level 0 node selects itself at
        // start.
        if(level == 0)
        {
            Click();
        }
    }

    private void OnLevelUnlocked(int levelNumber)
    {
        if(levelNumber == level)
        {
            SetLevelText(level);
            // Unsubscribes after the first match, so each node handles its unlock once.
            LevelContainer.OnUnlock -= OnLevelUnlocked;
        }
    }

    private void OnLevelSelected(int levelNumber)
    {
        if(level == levelNumber)
        {
            onClickTweens.ForEach(x =>
            {
                x.PlayForward();
            });
        }
        else
        {
            onClickTweens.ForEach(x =>
            {
                x.PlayReverse();
            });
        }
    }

    public void SetLevelText(int levelNum)
    {
        // Stops a progress animation still running for an earlier level.
        StopAllCoroutines();
        onClickTweens.ForEach(x =>
        {
            x.PlayReverse();
        });

        level = levelNum;
        levelNumber.text = level.ToString("00");
        unlocksAt.text = Core.Instance.SaveManager.Levels[level].Info.UnlocksAt.ToString("D2");

        // Tweens are reversed first and then played forward only for the selected level, so only
        // that node ends up highlighted.
        if (GMIteration.SelectedLevel == level)
        {
            onClickTweens.ForEach(x =>
            {
                x.PlayForward();
            });
        }

        isLocked = !ExpManager.Instance.IsLevelUnlocked(level);
        Color color = isLocked ? UIManager.Instance.UI_COLORS[UIManager.UIColor.RED] : UIManager.Instance.UI_COLORS[0];
        unlocksAt.color = levelNumber.color = border.color = background.color = color;
        // The border's alpha sits 0.5 below the other parts.
        border.color -= new Color(0f, 0f, 0f, 0.5f);

        if (isActiveAndEnabled)
        {
            StartCoroutine(CR_UpdateProgress(Core.Instance.SaveManager.Levels[level].Progress.MedalsEarned));
        }

        _toggle.value = false;
    }

    private void Click()
    {
        if (!isLocked)
        {
            OnSelect(level);
        }
    }

    private IEnumerator CR_UpdateProgress(int medalsEarned)
    {
        check.gameObject.SetActive(false);
        float originalValue = _progress.value;
        // 0 medals gives 0, 1 gives 0.5, and 2 or 3 give a full bar.
        float targetValue = Mathf.Min(1f, medalsEarned * 0.5f);

        // Locked nodes and unchanged values skip the animation and jump to the target.
        if (!isLocked && originalValue != targetValue)
        {
            yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));

            for(float t = 0f; t < 1f; t += Time.deltaTime * (1f / UPDATE_SPEED))
            {
                _progress.value = Mathf.Lerp(originalValue, targetValue, t);
                yield return null;
            }
        }

        _progress.value = targetValue;

        if (medalsEarned == 3)
        {
            levelNumber.color = UIManager.Instance.UI_COLORS[2];
            check.gameObject.SetActive(true);
        }
    }
}
