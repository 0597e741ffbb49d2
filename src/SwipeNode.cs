/*
 * Fades a widget in from transparent over 0.25 seconds when Enable is called and reports through
 * IsVisible once it is fully shown; Disappear hides it at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwipeNode : MonoBehaviour
{
    const float FADE_DURATION = 0.25f;

    UIWidget _widget;
    TweenPosition _tweenPosition;

    bool isVisible = false;

    void Awake()
    {
        _widget = GetComponent<UIWidget>();
    }

    public bool IsVisible
    {
        get { return isVisible; }
    }

    public void Enable()
    {
        StartCoroutine(CR_Fade());
    }

    IEnumerator CR_Fade()
    {
        float speed = 1f / FADE_DURATION;

        for (float t = 0; t < 1f; t += Time.deltaTime * speed)
        {
            // The square root makes the fade fast at first and slow at the end: at a quarter of
            // the duration, alpha is already 0.5.
            _widget.alpha = Mathf.Lerp(0, 1f, Mathf.Sqrt(t));
            yield return 0;
        }

        _widget.alpha = 1;
        isVisible = true;
    }

    void Disappear()
    {
        _widget.alpha = 0;
        isVisible = false;
    }
}
