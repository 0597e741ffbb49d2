/*
 * Shows tutorial info panels one at a time in array order. ShowNextPanel activates the panel at
 * panelIndex and fades it in. Any UI click after the fade hides that panel and advances the index,
 * and SkipPanel advances without showing anything. The click handler is subscribed only while the
 * object is active.
 */
using UnityEngine;
using System.Collections;

public class TutorialController : MonoBehaviour {
    [SerializeField]
    private UIWidget[] infoPanels;
    [SerializeField]
    private UIWidget tapToDismiss;

    private TweenAlpha tapToDismissTa;
    private UIPanel _panel;
    private int panelIndex;
    private bool isAnimatingIn;

    public bool IsVisible {
        get;
        private set;
    }

    private void Awake() {
        _panel = GetComponent<UIPanel>();

        panelIndex = 0;
        tapToDismissTa = tapToDismiss.GetComponent<TweenAlpha>();
        tapToDismiss.alpha = 0f;
        isAnimatingIn = false;
        for (int i = 0; i < infoPanels.Length; i++) {
            infoPanels[i].gameObject.SetActive(false);
        }
        // The object starts inactive, and ShowNextPanel reactivates it.
        gameObject.SetActive(false);
    }
    private void OnEnable() {
        UICamera.onClick += OnClick;
    }
    private void OnDisable() {
        UICamera.onClick -= OnClick;
    }

    public void ShowNextPanel() {
        // Once every panel has been shown or skipped, further calls only log.
        if (panelIndex < infoPanels.Length) {
            IsVisible = true;
            gameObject.SetActive(true);
            infoPanels[panelIndex].gameObject.SetActive(true);
            StartCoroutine(CR_Show());
        } else {
            Debug.Log("[TutorialController]::Not enough panels!");
        }
    }
    public void SkipPanel() {
        panelIndex++;
    }
    public void Hide() {
        infoPanels[panelIndex].gameObject.SetActive(false);
        _panel.alpha = 0f;
        tapToDismiss.alpha = 0f;
        tapToDismissTa.ResetToBeginning();
        // The index moves on after hiding, so the next ShowNextPanel shows the following panel.
        panelIndex++;
        gameObject.SetActive(false);
    }

    private IEnumerator CR_Show() {
        isAnimatingIn = true;
        float t = 0f;
        while (t < 1f) {
            _panel.alpha = Mathf.Lerp(0f, 1f, t);
            yield return null;
            // At a rate of 1.6 per second the fade takes about 0.625 s. A 1 s pause follows before
            // the dismiss hint fades in.
            t += Time.deltaTime * 1.6f;
        }
        yield return new WaitForSeconds(1f);
        tapToDismissTa.PlayForward();
        isAnimatingIn = false;
    }

    private void OnClick(GameObject go) {
        // Clicks during the fade and the following second are ignored, so a panel cannot be
        // dismissed before it is readable.
        if (!isAnimatingIn) {
            Hide();
            IsVisible = false;
        }
    }
}
