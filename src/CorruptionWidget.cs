/*
 * Shows the corruption percentage, tinted by a gradient, and reacts to game events with flashes
 * and pulses. While enabled it follows GameManager's corruption event, and enabling also counts
 * the display down from 100% to 0. currentColor holds the last colour set through UpdateColor or
 * Reset. The flash and collect effects draw over the labels and then return to it.
 */
using UnityEngine;
using System.Collections;

public class CorruptionWidget : MonoBehaviour
{
    [SerializeField]
    private UILabel percentageText;
    [SerializeField]
    private UILabel percentText;
    [SerializeField]
    private UILabel corruptionText;
    [SerializeField]
    private Gradient colorRange;

    private Transform _transform;
    private TweenScale _ts;
    private Color currentColor;
    private bool isOnBrokenConnection;
    private Coroutine brokenConnectionFlash;

    void Awake()
    {
        _transform = GetComponent<Transform>();
        _ts = GetComponent<TweenScale>();
        currentColor = colorRange.Evaluate(0f);
    }

    void OnEnable()
    {
        AnimateIn();
        GameManager.OnCorruptionChanged += OnCorruptionChanged;
    }

    void OnDisable()
    {
        GameManager.OnCorruptionChanged -= OnCorruptionChanged;
        // Deactivating stops the flash loop, so the next true call must start it again.
        isOnBrokenConnection = false;
    }

    private void OnCorruptionChanged(float corruption)
    {
        UpdateColor(colorRange.Evaluate(corruption));
        // For example 0.05 shows "05" and 1.0 shows "100".
        percentageText.text = ((int)(corruption * 100)).ToString("D2");
    }

    private void AnimateIn()
    {
        StartCoroutine(CR_AnimIn());
    }

    private IEnumerator CR_AnimIn()
    {
        // Steps by 2, so it runs 51 frames and ends at 0.
        for(int i = 100; i >= 0; i -= 2)
        {
            OnCorruptionChanged((float)i / 100f);
            yield return null;
        }
    }

    private void UpdateColor(Color co)
    {
        percentageText.color = corruptionText.color = percentText.color = currentColor = co;
    }

    public void SetOnBrokenConnection(bool isOn)
    {
        // Only a false-to-true change starts the flash loop, and it stops a loop that has not yet
        // seen the false, so coroutines never stack; setting false ends the running loop.
        if(isOn && !isOnBrokenConnection)
        {
            isOnBrokenConnection = true;
            if(brokenConnectionFlash != null)
                StopCoroutine(brokenConnectionFlash);
            brokenConnectionFlash = StartCoroutine(CR_OnBrokenConnection());
        }
        else
        {
            isOnBrokenConnection = isOn;
        }
    }

    private IEnumerator CR_OnBrokenConnection()
    {
        // Uses the gradient end colour. Each cycle alternates it with currentColor at 1.1 scale,
        // 0.03 s per half.
        Color warningColor = colorRange.Evaluate(1f);

        while (isOnBrokenConnection)
        {
            percentageText.color = corruptionText.color = percentText.color = warningColor;
            _transform.localScale = Vector3.one * 1.1f;
            yield return new WaitForSeconds(0.03f);
            percentageText.color = corruptionText.color = percentText.color = currentColor;
            _transform.localScale = Vector3.one;
            yield return new WaitForSeconds(0.03f);
        }

        // Once the flag is cleared the current cycle finishes, and then the labels return to
        // currentColor.
        percentageText.color = corruptionText.color = percentText.color = currentColor;
    }

    public void OnDefragFragCollect()
    {
        _ts.ResetToBeginning();
        _ts.PlayForward();
        // The labels fade from the gradient start back to currentColor over the scale tween.
        StartCoroutine(CR_LerpColor(colorRange.Evaluate(0f)));
    }

    public void OnChaosFragCollect()
    {
        _ts.ResetToBeginning();
        _ts.PlayForward();
        StartCoroutine(CR_LerpColor(colorRange.Evaluate(1f)));
    }

    public void SetHalt(bool isHaltActive)
    {
        if(isHaltActive)
        {
            // Because it goes through UpdateColor, the halt colour also becomes currentColor, so
            // later flashes restore to it.
            UpdateColor(UIManager.Instance.UI_COLORS[1] - new Color(0f, 0f, 0f, 0.3f));
        }
        else
        {
            UpdateColor(colorRange.Evaluate(GameManager.Instance.Corruption));
        }
    }

    private IEnumerator CR_LerpColor(Color fromColor)
    {
        // Runs as long as the TweenScale component stays enabled, weighted by its tweenFactor.
        while (_ts.enabled)
        {
            percentageText.color = corruptionText.color = percentText.color = Color.Lerp(fromColor, currentColor, _ts.tweenFactor);
            yield return null;
        }
    }

    public void Reset()
    {
        percentageText.text = "00";
        // Resets currentColor too, so later effects return to the gradient start.
        percentageText.color = corruptionText.color = percentText.color = currentColor = colorRange.Evaluate(0f);
        _transform.localScale = Vector3.one;
    }
}
