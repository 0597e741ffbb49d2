/*
 * Displays the two-digit life count and a countdown to the next wait reward, stepping the digits
 * up or down when the total changes, with a color and scale pulse on each step. LifeManager's
 * change event and OverrideLives both feed OnLivesChanged. It animates only while the widget is
 * active and otherwise writes the number directly. `lives` ends every call holding the value
 * passed in and is the start of the next animation. Recolor sets BASE_COLOR, which CR_Tween blends
 * back towards. isTweening and lerpProgress let the stepping loop restart a running pulse instead
 * of starting a second one.
 */
using UnityEngine;
using System.Collections;

public class LifeCounterWidget : MonoBehaviour
{
#pragma warning disable 0169, 0414
    [SerializeField]
	private UILabel livesText;

    [SerializeField]
    private UISprite icon;

    [SerializeField]
    private UISprite background;

    [SerializeField]
    private UILabel moreIn;

    private int lives;
    private bool isTweening;
    private Color BASE_COLOR;
#pragma warning restore 0169, 0414
    private float lerpProgress;

    private static Color lifeIncreaseColor = new Color(0.31f, 0.95f, 0.42f, 1f);
    private static Color lifeDecreaseColor = new Color(0.98f, 0.18f, 0.29f, 1f);

    private void Awake()
    {
        this.lives = LifeManager.Instance.Lives;
        this.livesText.text = this.lives.ToString("D2");
        this.BASE_COLOR = this.livesText.color;
        this.moreIn.text = string.Empty;

        // Subscribed in Awake and removed in OnDestroy, so disabled instances still track the count
        // and only set the text directly.
        LifeManager.OnLivesChanged += OnLivesChanged;
    }

    private void OnDestroy()
    {
        LifeManager.OnLivesChanged -= OnLivesChanged;
    }

    private void OnEnable()
    {
        LifeManager.OnLivesTimerTick += OnLivesTimerTick;
        // Re-syncs with the current count on enable, which reapplies Recolor and animates any
        // change made while disabled.
        OnLivesChanged(LifeManager.Instance.Lives);
    }

    private void OnDisable()
    {
        LifeManager.OnLivesTimerTick -= OnLivesTimerTick;
        StopAllCoroutines();
        // StopAllCoroutines ends a running CR_Tween before it can clear isTweening or restore the
        // scale, so both are reset here.
        isTweening = false;
        gameObject.transform.localScale = Vector3.one;
    }

    private void OnLivesChanged(int _livesRemaining)
    {
        if (isActiveAndEnabled)
        {
            StartCoroutine(CR_EditLives(lives, _livesRemaining));
        }
        else
        {
            livesText.text = _livesRemaining.ToString("D2");
        }

        lives = _livesRemaining;
    }

    private void OnLivesTimerTick(int minutes, int seconds)
    {
        moreIn.text = string.Format("{0} MORE IN {1:D2}:{2:D2}", LifeManager.Instance.LivesAwardedForWait, minutes, seconds);
    }

    private IEnumerator CR_EditLives(int oldLives, int currentLives)
    {
        Recolor(currentLives);

        // Bigger changes step faster: a change of 5 waits 0.05 s per step, and any change of 10 or
        // more hits the 0.001 s floor.
        float timeStep = Mathf.Max(0.001f, 0.1f - Mathf.Abs(currentLives - oldLives) * 0.01f);
        // The step stays at 1 until the change reaches 512, which gives a step of 2.
        int lifeStep = Mathf.Max(1, Mathf.Abs(currentLives - oldLives) / 256);

        if (currentLives - oldLives > 0)
        {
            for (int i = oldLives + 1; i <= currentLives; i += lifeStep)
            {
                livesText.text = i.ToString("D2");

                // When a pulse is already running, resetting lerpProgress restarts its blend
                // instead of starting a second tween.
                if (!isTweening)
                    StartCoroutine(CR_Tween(lifeIncreaseColor, Vector3.one * 1.15f));
                else
                    lerpProgress = 0;

                yield return new WaitForSeconds(timeStep);
            }
        }
        else
        {
            for (int i = oldLives - 1; i >= currentLives; i -= lifeStep)
            {
                livesText.text = i.ToString("D2");

                if (!isTweening)
                    StartCoroutine(CR_Tween(lifeDecreaseColor, Vector3.one * 1.15f));
                else
                    lerpProgress = 0;

                yield return new WaitForSeconds(timeStep);
            }
        }

        // With a step above 1 the loop can stop short of the target, so the exact final value is
        // written here.
        livesText.text = currentLives.ToString("D2");
    }

    private void Recolor(int currentLives)
    {
        if (currentLives == 0)
        {
            livesText.color = BASE_COLOR = background.color = icon.color = moreIn.color = UIManager.Instance.UI_COLORS[UIManager.UIColor.RED];
            moreIn.gameObject.SetActive(true);
        }
        else if (currentLives <= LifeManager.LIVES_REFILL_THRESHOLD)
        {
            livesText.color = BASE_COLOR = background.color = icon.color = moreIn.color = UIManager.Instance.UI_COLORS[5];
            moreIn.gameObject.SetActive(true);
        }
        else
        {
            livesText.color = BASE_COLOR = background.color = icon.color = UIManager.Instance.UI_COLORS[1];
            moreIn.gameObject.SetActive(false);
        }
    }

    private IEnumerator CR_Tween(Color fromColor, Vector3 fromScale)
	{
        isTweening = true;
        lerpProgress = 0;

        while (lerpProgress < 1)
		{
            livesText.color = background.color = icon.color = Color.Lerp(fromColor, BASE_COLOR, lerpProgress);
            gameObject.transform.localScale = Vector3.Lerp(fromScale, Vector3.one, lerpProgress);
            // Adding 0.05 per frame makes each pulse last 20 frames unless the stepping loop
            // resets it.
            lerpProgress += 0.05f;
            
			yield return null;
		}
		
		isTweening = false;
	}

    public void OverrideLives(int livesRemaining)
	{
        OnLivesChanged(livesRemaining);
	}

    public void ShowLivesModal()
    {
        if (lives <= LifeManager.LIVES_REFILL_THRESHOLD)
            UIManager.Instance.OutOfLivesModal.Show(Localization.Get("game_low-on-lives"), string.Empty);
    }
}
