/*
 * Runs the in-game HUD panel and moves between it, the pause panel and the game-over panel. Awake
 * builds a ring of 20 floating collect-text objects and subscribes to GameManager's begin and
 * game-over events. Starting a round reactivates and resets every widget. A game over waits 0.8 s,
 * fades the game-over panel in over the HUD and then hands control to it. Pause and resume come
 * from a held two-finger touch, from the application being paused, or from other callers, and both
 * check GameManager's paused flag so repeat calls do nothing. Exit fades the panel out once,
 * clears its scroll state and returns to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameController : MonoBehaviour {
    /// <summary>
    /// Size of the collect-text ring. When 20 texts are already showing, the 21st call reuses the
    /// oldest object.
    /// </summary>
    private const int COLLECT_TEXT_OBJECTS = 20;

    public GameObject inGameObject;
    [SerializeField]
    private GameObject collectTextObject;
    [SerializeField]
    private GameObject collectTextContainer;
    [SerializeField]
    private ScoreWidget scoreWidget;
    [SerializeField]
    private MultiplierWidget multiplierWidget;
    [SerializeField]
    private CorruptionWidget corruptionWidget;
    [SerializeField]
    private TimerWidget timerWidget;
    [SerializeField]
    private MessageBox messageBox;
    public GameOverController gameOverController;
    public PauseController pauseController;

    private UIPanel _panel;
    private CollectText[] collectText;
    /// <summary>
    /// Slot that the next ShowCollectText call uses. It wraps from 19 back to 0.
    /// </summary>
    private int collectIndex;
    private bool isExiting;

    public ScoreWidget Score {
        get {
            return scoreWidget;
        }
    }
    public MultiplierWidget Multiplier {
        get {
            return multiplierWidget;
        }
    }
    public CorruptionWidget Corruption {
        get {
            return corruptionWidget;
        }
    }
    public MessageBox MessageBox {
        get {
            return messageBox;
        }
    }
    public TimerWidget Timer {
        get {
            return timerWidget;
        }
    }

    private void Awake() {
        _panel = GetComponent<UIPanel>();

        collectText = new CollectText[COLLECT_TEXT_OBJECTS];
        collectIndex = 0;
        for (int i = 0; i < COLLECT_TEXT_OBJECTS; i++) {
            // Every copy of the prefab is parented under the container and reused for the whole
            // session, never destroyed.
            collectText[i] = NGUITools.AddChild(collectTextContainer, collectTextObject).GetComponent<CollectText>();
        }

        GameManager.OnBeginGame += OnBeginGame;
        GameManager.OnGameOver += OnGameOver;

        inGameObject.SetActive(true);
        gameOverController.gameObject.SetActive(false);
        // The pause and game-over panels start hidden, so only the HUD is active until something
        // switches them.
        pauseController.gameObject.SetActive(false);
    }

    private void Update() {
        //--- TWO FINGER TAP -------/
        if (Input.touchCount == 2) {
            // Index 1 is the second finger. The check fires only on the frame that finger lands,
            // and the coroutine then requires both fingers to stay down before acting.
            if (Input.GetTouch(1).phase == TouchPhase.Began) {
                StartCoroutine(CR_PauseHandling());
            }
        }
    }
    private void OnApplicationPause(bool isPaused) {
        if (isPaused) {
            // Pauses only during a round, so backgrounding the app from the menu has no effect
            // here.
            if (UIManager.Instance.IsInGame) {
                Pause();
            }
        }
    }

    private void OnBeginGame() {
        gameObject.SetActive(true);
        // Turns Update back on so the two-finger gesture works again. OnGameOver turns it off.
        enabled = true;
        Reset();
    }
    private void OnGameOver() {
        StartCoroutine(CR_GameOver());
        // With Update disabled, no two-finger pause can start during the game-over sequence. The
        // coroutine already started keeps running because only the component is disabled, not the
        // GameObject.
        enabled = false;
    }

    public void Pause() {
        // No pause when the game is already paused or the player is dead, so repeated triggers
        // from Escape, touch or backgrounding are harmless.
        if (GameManager.Instance.IsPaused || GameManager.Instance.Player.IsDead) {
            return;
        }

        pauseController.Show();

        GameManager.Instance.Pause();

        EveryplayManager.Instance.OnPause();

        XAudioEngine.Instance.Play("sfx/ui/ui_pause");
    }
    public void Resume() {
        if (!GameManager.Instance.IsPaused) {
            return;
        }

        GameManager.Instance.Resume();
        EveryplayManager.Instance.OnResume();

        pauseController.Hide();
        // Snaps the in-game scroll view back to the HUD after play resumes. RecenterOn does
        // nothing while ScrollManager has no current view.
        UIManager.Instance.ScrollManager.RecenterOn(inGameObject);
        XAudioEngine.Instance.Play("sfx/ui/ui_unpause");
    }
    private IEnumerator CR_PauseHandling() {
        float pauseTimer = 0f;
        // Both fingers must stay down for 0.08 s of frame time. At 60 fps that is about 5 frames.
        // Lifting a finger sooner leaves pauseTimer below the threshold, so nothing happens.
        while (Input.touchCount == 2 && pauseTimer < 0.08f) {
            pauseTimer += Time.deltaTime;
            yield return null;
        }
        if (pauseTimer >= 0.08f) {
            if (GameManager.Instance.IsPaused) {
                Resume();
            } else if (!gameOverController.isActiveAndEnabled){
                Pause();
            }
        }
    }

    private IEnumerator CR_GameOver() {
        yield return new WaitForSeconds(0.8f);
        inGameObject.SetActive(false);
        gameOverController.gameObject.SetActive(true);
        // Alpha is set to 0 first so the 0.25 s tween fades from fully transparent.
        gameOverController.GetComponent<UIPanel>().alpha = 0f;
        TweenAlpha.Begin(gameOverController.gameObject, 0.25f, 1f);

        // This wait matches the fade length, so GameOver runs once the panel is fully visible.
        yield return new WaitForSeconds(0.25f);
        gameOverController.GameOver();
    }
    public void Exit() {
        // Both ScrollManager.CheckForReturn and CR_ManualCheckForExit can call Exit. The flag lets
        // only the first call start the fade, and the fade callback clears it.
        if(isExiting) {
            return;
        }
        isExiting = true;

        MissionManager.Instance.RemoveCompletedMissions();

        TweenAlpha ta = TweenAlpha.Begin(gameObject, 0.2f, 0f);
        EventDelegate.Add(ta.onFinished, () => {
            // After the fade, the scroll spring, clip offset and position are reset so the next
            // round starts from the origin.
            gameObject.GetComponent<UIScrollView>().DisableSpring();
            gameObject.GetComponent<UIScrollView>().panel.clipOffset = Vector2.zero;
            gameObject.transform.position = Vector3.zero;
            gameObject.SetActive(false);
            UIManager.Instance.ReturnToMain();

            isExiting = false;
        });
    }

    public void ShowCollectText(int value, Vector3 position, int multiplier) {
        // Text scale grows with the value. A value of 0 gives 0.9, 3600 gives 1.0 and 36000 gives
        // 1.9.
        float scale = 0.9f + value / 36000f;
        if (value == 0) {
            // A zero value shows a hex string of the truncated frame time, which is "0x0" for any
            // frame under one second. It uses colour index 8 and also corrupts the score display.
            ShowCollectText("0x" + ((int)Time.deltaTime).ToString("X"), position, scale, 8);
            scoreWidget.CorruptScoreText();
        } else {
            // The colour follows the multiplier, so a multiplier of 1 selects colour index 0.
            ShowCollectText(value.ToString(), position, scale, multiplier-1);
        }
    }
    public void ShowCollectText(string value, Vector3 position, float scale, int colorIndex) {
        collectText[collectIndex].Show(value, position, scale, colorIndex);
        collectIndex = (collectIndex+1) % COLLECT_TEXT_OBJECTS;
    }

    private void Reset() {
        // Restores the alpha that Exit faded to 0.
        _panel.alpha = 1f;

        pauseController.Hide();
        gameOverController.Reset();
        inGameObject.SetActive(true);

        scoreWidget.Reset();
        multiplierWidget.Reset();
        corruptionWidget.Reset();
        timerWidget.Reset();

        // Hides any collect texts left over from the previous round.
        for (int i = 0; i < collectText.Length; i++) {
            collectText[i].gameObject.SetActive(false);
        }
    }

    public void ManualCheckForExit() {
        StartCoroutine(CR_ManualCheckForExit());
    }
    private IEnumerator CR_ManualCheckForExit() {
        while (true) {
            // Polls every frame until the in-game view is dragged below -1600 on y, which is the
            // same threshold ScrollManager uses. The loop keeps running for as long as the
            // threshold is not reached.
            if (_panel.clipOffset.y < -1600f) {
                Exit();
                break;
            }
            yield return null;
        }
    }
}
