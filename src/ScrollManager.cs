/*
 * Routes one UIDragScrollView between the main-menu and in-game scroll views, so the same drag
 * surface scrolls whichever view is Current. Current is null during play, so drags do nothing
 * until the pause panel attaches the in-game view. Both views' centering callbacks play swipe
 * sounds, and the menu view's callbacks are relayed as static events. The in-game view's callbacks
 * exit the round once it is dragged below -1600 on y. GameManager events switch Current: beginning
 * or resuming a round sets it to null, and exiting restores the menu view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIDragScrollView))]
[RequireComponent(typeof(UIWidget))]
public class ScrollManager : MonoBehaviour {

    public delegate void ScrollCenteredDelegate();
    /// <summary>
    /// The empty default handler means OnCenter can be raised without a null check even when
    /// nothing has subscribed.
    /// </summary>
    public static event ScrollCenteredDelegate OnCenter = () => {};

    public delegate void ScrollEndedDelegate();
    public static event ScrollEndedDelegate OnScrollEnded = () => {};

    public UIScrollView mainMenuSV;
    public UIScrollView inGameSV;
	public Transform center;
    public Transform inGame;
    private UIDragScrollView dragger;

    public bool IsMenuCentered {
        get {
            // A squared distance under 100 means the menu is within 10 units of the origin.
            if (mainMenuSV.gameObject.transform.position.sqrMagnitude < 100f) {
                return true;
            }
            return false;
        }
    }
    public UIScrollView Current {
        get {
            return dragger.scrollView;
        }
        // The setter writes straight to the dragger, so assigning Current changes which view touch
        // drags move.
        private set {
            dragger.scrollView = value;
        }
    }

	private void Awake () {
		dragger = GetComponent<UIDragScrollView>();
	}
	private void Start() {
		UICenterOnChild mainMenuCOC = mainMenuSV.GetComponent<UICenterOnChild>();
            mainMenuCOC.onCenter += Swipe;
            mainMenuCOC.onCenter += OnCenterCallback;
            mainMenuCOC.onFinished += OnScrollEndedCallback;
		UICenterOnChild inGameCOC = inGameSV.GetComponent<UICenterOnChild>();
            inGameCOC.onCenter += Swipe;
            inGameCOC.onCenter += OnCenterCallback;
            // The exit check runs both when centering starts and when it finishes, so a drag past
            // the threshold is caught either way.
            inGameCOC.onCenter += CheckForReturn;
            inGameCOC.onFinished += CheckForReturn;
        
        Current = mainMenuSV;

        GameManager.OnBeginGame += OnBeginGame;
        GameManager.OnGameExit += OnGameExit;
        GameManager.OnResume += OnResume;
	}
    private void OnBeginGame() {
        // Detaching on round start means the HUD cannot be scrolled until PauseController calls
        // AttachInGameScrollView.
        Current = null;
    }
    private void OnGameExit() {
        Current = mainMenuSV;
    }
    private void OnResume() {
        Current = null;
    }

    private void Swipe(GameObject go) {
        if (Current == null) return;
        // Sounds play only for momentum above 0.7 on an axis; the component of larger magnitude
        // picks horizontal or vertical.
        if (Mathf.Abs(Current.currentMomentum.x) > 0.7f || Mathf.Abs(Current.currentMomentum.y) > 0.7f) {
            if (Mathf.Abs(Current.currentMomentum.x) > Mathf.Abs(Current.currentMomentum.y)) {
                if (Current.currentMomentum.x > 0) {
                    XAudioEngine.Instance.Play("sfx/ui/ui_swipeLeft");
                } else {
                    XAudioEngine.Instance.Play("sfx/ui/ui_swipeRight");
                }
            } else {
                if (Current.currentMomentum.y > 0) {
                    XAudioEngine.Instance.Play("sfx/ui/ui_swipeDown");
                } else {
                    XAudioEngine.Instance.Play("sfx/ui/ui_swipeUp");
                }
            }
        }
    }

    private void OnCenterCallback(GameObject go) {
        OnCenter();
    }
    private void OnScrollEndedCallback() {
        OnScrollEnded();
    }

    private void CheckForReturn(GameObject go) {
        CheckForReturn();
    }
    private void CheckForReturn() {
        // InGameController.Exit ignores repeat calls, so firing from both callbacks is harmless.
        if (inGameSV.panel.clipOffset.y < -1600f) {
            UIManager.Instance.InGame.Exit();
        }
    }

    public void RecenterMenu() {
        mainMenuSV.centerOnChild.CenterOn(center);
    }
    public void RecenterOn(GameObject go) {
        if (Current != null) {
            Current.centerOnChild.CenterOn(go.transform);
        }
    }

    public void ScrollToExit() {
        // Moves the menu one screen height in world units, and Recenter then snaps it to the
        // nearest child.
        mainMenuSV.MoveRelative(new Vector3(0f, UIManager.Instance.ScreenSize.y, 0f));
        mainMenuSV.centerOnChild.Recenter();
    }
    public void AttachInGameScrollView() {
        Current = inGameSV;
    }
    public void ApplyMomentum(Vector3 momentum, float duration) {
        if (Current != null) {
            // Momentum is added only while the view is at rest, so repeated calls do not stack.
            if (Current.currentMomentum.sqrMagnitude == 0f) {
                StartCoroutine(CR_ApplyMomentum(momentum, duration));
            }
        }
    }
    private IEnumerator CR_ApplyMomentum(Vector3 momentum, float duration) {
        float t = 0f;
        // The push ends early when a round begins or resumes and detaches the view.
        while (t < 1f && Current != null) {
            // The push decays linearly. With a duration of 0.5 s at 60 fps, t rises by about 0.033
            // per frame. That gives about 30 frames, starting at the full momentum and ending near
            // zero.
            Current.currentMomentum += momentum * (1f-t);
            yield return null;
            t += Time.deltaTime * 1f / duration;
        }
    }
}
