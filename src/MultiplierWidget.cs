/*
 * Shows the current score multiplier as "nX" text with a matching colour and a timer ring. While
 * enabled it follows GameManager's multiplier event. On each change it recolours its parts and the
 * score widget and replays its scale tween. UpdateTimer sets the ring's fill and rotation.
 */
using UnityEngine;

public class MultiplierWidget : MonoBehaviour
{
    public UILabel text;
    public UIProgressBar progressTimer;
    public UISprite progressSprite;
    public UISprite borderSprite;
    public UISprite backgroundSprite;

    private UITweener animIn;
    private TweenScale _tweenScale;

    /// <summary>
    /// Indexed by multiplier minus one; CollectText reads it as well.
    /// </summary>
    public static Color[] MULTIPLIER_COLORS = new Color[]
    {
        new Color(0.58203125f, 0.8515625f, 0.96875f, 1f),    //1
        new Color(0.140625f, 0.73828125f, 0.93359375f, 1f),  //2
        new Color(0.09375f, 0.859375f, 0.6875f, 1f),         //3
        new Color(0.13671875f, 0.828125f, 0.265625f, 1f),    //4
        new Color(0.625f, 0.84765625f, 0.08203125f, 1f),     //5
        new Color(0.92578125f, 0.8828125f, 0.15625f, 1f),    //6
        new Color(0.96875f, 0.52734375f, 0.08984375f, 1f),   //7
        new Color(0.9609375f, 0.33203125f, 0.08203125f, 1f), //8
        new Color(0.73046875f, 0.05859375f, 0.05859375f, 1f) //9
    };

    void Awake()
    {
        _tweenScale = GetComponent<TweenScale>();
    }

    void OnEnable()
    {
        GameManager.OnMultiplierChanged += OnMultiplierChanged;
    }

    void Start()
    {
        AnimateIn();
    }

    void OnDisable()
    {
        GameManager.OnMultiplierChanged -= OnMultiplierChanged;
    }

    void OnMultiplierChanged(int multiplierValue)
    {
        // Values past 9 reuse the last colour: 12 gives index min(11, 8) = 8.
        Color targetColor = MULTIPLIER_COLORS[Mathf.Min(multiplierValue - 1, MULTIPLIER_COLORS.Length - 1)];
        text.text = multiplierValue + "X";
        text.color = borderSprite.color = progressSprite.color = targetColor;
        // The background uses the same colour with its alpha lowered by 0.4.
        backgroundSprite.color = targetColor - new Color(0f, 0f, 0f, 0.4f);
        UIManager.Instance.InGame.Score.ChangeColor(targetColor);

        _tweenScale.ResetToBeginning();
        _tweenScale.PlayForward();
    }

    public void AnimateIn()
    {
    }

    public void UpdateTimer(float percentage)
    {
        progressTimer.value = percentage;
        // Makes one full turn over 0 to 1, so 0.25 rotates the border 90 degrees.
        borderSprite.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, percentage * 360f));
    }

    public void Reset()
    {
        text.text = "1X";
        // The colours OnMultiplierChanged gives for 1X.
        text.color = borderSprite.color = progressSprite.color = MULTIPLIER_COLORS[0];
        backgroundSprite.color = MULTIPLIER_COLORS[0] - new Color(0f, 0f, 0f, 0.4f);
        // Zero clears the timer fill and rotation.
        UpdateTimer(0f);
    }
}
