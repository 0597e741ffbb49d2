/*
 * Shows and hides the pause panel. It picks the bug list or the level module from the current
 * round's game mode. Control of scrolling passes to the in-game scroll view only after the panel
 * has faded in and every finger has lifted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PauseController : MonoBehaviour {
    [SerializeField]
    private UILabel twoFingerTap;
    [SerializeField]
    private GameObject bugList;
    [SerializeField]
    private GameObject levelModule;
    private UIPanel _panel;

	private void Awake() {
        _panel = GetComponent<UIPanel>();

        GameManager.OnBeginGame += OnBeginGame;
	}
	private void Start () {}

    private void OnBeginGame() {}

    public void Show() {
        GameMode mode = GameManager.Instance.CurrentRound.GameMode;
        switch (mode) {
        // Every mode except Iteration shows the bug list.
        default:
            bugList.SetActive(true);
            levelModule.SetActive(false);
            break;
        case GameMode.Iteration:
            bugList.SetActive(false);
            levelModule.SetActive(true);
            break;
        }

        gameObject.SetActive(true);
        TweenAlpha.Begin(gameObject, 0.15f, 1f);
        StartCoroutine(CR_AttachScrollView());
    }
    public void Hide() {
        // _panel can still be null if Hide runs before this object has ever been active, because
        // InGameController deactivates it in its own Awake.
        if (_panel != null) {
            _panel.alpha = 0f;
        }
        gameObject.SetActive(false);
    }

    private IEnumerator CR_AttachScrollView() {
        // The 0.3 s delay outlasts the 0.15 s fade. Waiting for all touches to end keeps fingers
        // left over from the pause gesture from dragging the in-game view.
        yield return new WaitForSeconds(.3f);
        while (Input.touchCount > 0) {
            yield return null;
        }
        UIManager.Instance.ScrollManager.AttachInGameScrollView();
    }
}
