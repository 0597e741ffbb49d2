/*
 * Implements an animated button. Awake makes it invisible with its fade and scale tweens paused.
 * Enable activates the button and plays those tweens, and Disable deactivates it. A button that is
 * deactivated without Disable replays the fade when it is reactivated. Buttons marked
 * startsEnabled reveal themselves after a random delay of up to 0.3 s, the first time their bounds
 * fall inside the UI camera's view; this is checked at start and on scroll events. Each click
 * plays a press tween and resets it after the tween's duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIXButton : MonoBehaviour
{
    public bool startsEnabled = false;

    public UISprite background;
    public UIButton button;
    public TweenPosition depressTween;

    UIWidget _widget;
    TweenAlpha _tweenAlpha;
    TweenScale _tweenScale;

    Bounds restrictedBounds;
    bool isEnabled = false;

    void Awake()
    {
        _widget = GetComponent<UIWidget>();
        _tweenAlpha = GetComponent<TweenAlpha>();
        _tweenScale = GetComponent<TweenScale>();

        restrictedBounds = NGUIMath.CalculateAbsoluteWidgetBounds(_widget.transform);

        _widget.alpha = background.alpha = 0f;
        _tweenAlpha.enabled = _tweenScale.enabled = false;

        EventDelegate.Add(button.onClick, PlayAndResetTween);

        if(startsEnabled)
        {
            ScrollManager.OnCenter += OnScrollCenter;
            ScrollManager.OnScrollEnded += OnScrollCenter;
        }
    }

    void OnEnable()
    {
        if(isEnabled)
        {
            Enable();
        }
    }

    void Start()
    {
        if(startsEnabled)
        {
            OnScrollCenter();
        }
    }

    void OnDisable()
    {
        _tweenAlpha.ResetToBeginning();
        _tweenScale.ResetToBeginning();
        background.GetComponent<TweenPosition>().ResetToBeginning();
        background.GetComponent<TweenAlpha>().ResetToBeginning();
        // Resetting the tweens and alpha on deactivation makes the next Enable fade in from
        // invisible.
        _widget.alpha = background.alpha = 0f;
    }

    void OnDestroy()
    {
        ScrollManager.OnCenter -= OnScrollCenter;
        ScrollManager.OnScrollEnded -= OnScrollCenter;
    }

    public void Enable()
    {
        gameObject.SetActive(true);
        _tweenAlpha.PlayForward();
        _tweenScale.PlayForward();
        isEnabled = true;
    }

    /// <summary>
    /// isEnabled is cleared before deactivation so a later OnEnable does not replay the reveal.
    /// </summary>
    public void Disable()
    {
        isEnabled = false;
        gameObject.SetActive(false);
    }

    void OnScrollCenter()
    {
        restrictedBounds = NGUIMath.CalculateAbsoluteWidgetBounds(_widget.transform);

        // The handlers unsubscribe once the button is in view, so this reveal happens only once.
        if (GeometryUtility.TestPlanesAABB(UIManager.UI_CAMERA_PLANES, restrictedBounds))
        {
            Invoke("Enable", Random.Range(0, 0.3f));
            ScrollManager.OnCenter -= OnScrollCenter;
            ScrollManager.OnScrollEnded -= OnScrollCenter;
        }
    }

	void PlayAndResetTween()
    {
        depressTween.PlayForward();

        // A coroutine cannot start on an inactive object, so in that case the press tween stays at
        // its end.
        if(isActiveAndEnabled)
        {
            StartCoroutine(CR_ResetTween(depressTween.duration));
        }
    }

    IEnumerator CR_ResetTween(float delay)
    {
        yield return new WaitForSeconds(delay);

        depressTween.ResetToBeginning();
    }
}
