/*
 * Singleton root of the UI. Awake keeps the first instance, destroys duplicates, and caches the
 * camera frustum planes and the orthographic view size in world units. Start shows the menu, hides
 * the HUD, sends OnLocalize down the hierarchy and raises OnRefreshValues. BeginGame and
 * ReturnToMain swap the menu and background for gameplay and set isInGame, which Escape handling
 * and InGameController read. The remaining methods open platform services, the store, ads and web
 * pages, and most log an analytics event first.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {
    public const float UI_TO_WORLD_SCALE = 0.01f;
    public const int SUPPORTED_LANGUAGES = 7;

    public static Plane[] UI_CAMERA_PLANES;

    /// <summary>
    /// Palette indexed by number. UIColor gives index 3 the name RED, and index 1 is used for on or
    /// connected states.
    /// </summary>
    public Color[] UI_COLORS = new Color[6];
    /// <summary>
    /// Named indices into UI_COLORS.
    /// </summary>
    public static class UIColor {
        public const int RED = 3;
    }

    private static UIManager instance = null;
    public static UIManager Instance {
        get {
            return instance;
        }
    }

    public delegate void RefreshValuesDelegate();
    public static event RefreshValuesDelegate OnRefreshValues;

    [SerializeField]
    private ScrollManager scrollManager;
    [SerializeField]
    private UIScrollView menu;
    [SerializeField]
    private InGameController inGameController;
    [SerializeField]
    private UISprite background;
    [Header("Modal Dialogs")]
    public OutOfLivesModal OutOfLivesModal;
    public ProgressBarModal LevelUpModal;
    public StoreModal StoreModal;
    public BugListModal BugListModal;
    public ModalDialog CloudSaveModal;
    public ModalDialog NoAdsModal;
    public ModalDialog ConnectingModal;

    private bool isInGame;

    public bool IsInGame {
        get {
            return isInGame;
        }
    }
    /// <summary>
    /// World-space size of the orthographic view. For example, an orthographic size of 5 and an
    /// aspect of 0.5625 give a height of 10 and a width of 5.625.
    /// </summary>
    public Vector2 ScreenSize {
        get;
        private set;
    }
    /// <summary>
    /// Ratio of the world view size to a 1080 by 1920 reference. RelativeSize uses pixels instead,
    /// so a 540 by 960 screen gives (0.5, 0.5, 1).
    /// </summary>
    public Vector3 RelativeAspect {
        get {
            return new Vector3(ScreenSize.x / 1080f, ScreenSize.y / 1920f, 1f);
        }
    }
    public Vector3 RelativeSize {
        get {
            return new Vector3((float)Screen.width / 1080f, (float)Screen.height / 1920f, 1f);
        }
    }
    public InGameController InGame {
        get {
            return inGameController;
        }
    }
    public ScrollManager ScrollManager {
        get {
            return scrollManager;
        }
    }

    private void Awake()
    {
        // A second instance destroys itself and returns, leaving the existing instance and its
        // cached camera data unchanged.
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        isInGame = false;
        UI_CAMERA_PLANES = GeometryUtility.CalculateFrustumPlanes(UICamera.mainCamera);

        // orthographicSize is half the view height, so it is doubled. The width follows from the
        // aspect ratio.
        float ssHeight = 2f * Camera.main.orthographicSize;
        float ssWidth = ssHeight * Camera.main.aspect;
        ScreenSize = new Vector2 (ssWidth, ssHeight);
    }

    private void Start () {
        menu.gameObject.SetActive(true);
        inGameController.gameObject.SetActive(false);

        // Reaches this object and all its children. DontRequireReceiver means objects without
        // OnLocalize cause no error.
        BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
        OnRefreshValues();
        XAudioEngine.Instance.PlayMusic("music");
	}

	private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (!isInGame) {
                // In the menu, Escape recenters the menu if it has drifted. In a round it pauses
                // unless the game-over panel is up, and Pause itself ignores repeat calls.
                if (!scrollManager.IsMenuCentered) {
                    scrollManager.RecenterMenu();
                }
            } else {
                if (!inGameController.gameOverController.isActiveAndEnabled) {
                    inGameController.Pause();
                }                
            }
        }
    }
    private void OnApplicationPause() {
        // Saving on pause as well as on quit keeps progress when the app is backgrounded rather
        // than closed.
        Core.Instance.SaveManager.Save();
    }
    private void OnApplicationQuit() {
        Core.Instance.SaveManager.Save();
    }

    public void BeginGame(RoundInfo mode) {
                menu.gameObject.SetActive(false);
                background.gameObject.SetActive(false);
                isInGame = true;
                // isInGame is set before GameManager starts the round, so handlers for its begin
                // event already see IsInGame as true.
                GameManager.Instance.BeginGame(mode);
    }
    public void ReturnToMain() {
            GameManager.Instance.ExitGame();

                menu.gameObject.SetActive(true);
                background.gameObject.SetActive(true);
                OnRefreshValues();

            isInGame = false;
        XAudioEngine.Instance.FXLowPass(0f);
    }

    public void ForceRefreshValues() {
        OnRefreshValues();
        // Sent to the children only: a broadcast from this object would reach this method again.
        foreach (Transform child in transform) child.BroadcastMessage("ForceRefreshValues", SendMessageOptions.DontRequireReceiver);
    }

    public void ToAchievements() {
        GPGManager.ShowAchievements();
        GAManager.NewEvent("ui:button:achievements:home");
    }
    public void ToLeaderboards() {
        GPGManager.ShowLeaderboard(GameMode.Infinite);
        GAManager.NewEvent("ui:button:leaderboards:home");
    }
    public void ShowEveryplay() {
        EveryplayManager.Instance.Show();
        GAManager.NewEvent("ui:button:everyplay:home");
    }
    public void ShowStore(StoreModal.Intent intent = StoreModal.Intent.Default) {
        switch (intent) {
        case StoreModal.Intent.Default:
            GAManager.NewEvent("ui:button:store:main-menu");
            break;
        case StoreModal.Intent.Experience:
            GAManager.NewEvent("ui:button:store:game-over");
            break;
        case StoreModal.Intent.Lives:
            GAManager.NewEvent("ui:button:store:out-of-lives");
            break;
        }
        StoreModal.Show(intent);
    }
    public void ShowAd(string zoneId) {
        // A null zone falls back to the lives-refill zone.
        if (zoneId != null) {
            AdManager.Show(zoneId, false, false);
        } else {
            AdManager.Show("lives-refill", false, false);
        }
    }

    public void OpenURL(string url) {
        Application.OpenURL(url);
    }
    public void GoToStore() {
        GAManager.NewEvent("ui:button:rate-us");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.gltch");
    }
    public void GoToFacebook() {
        GAManager.NewEvent("ui:button:about-facebook");
        Application.OpenURL("http://facebook.com/examplestudio");
    }
    public void GoToTwitter() {
        GAManager.NewEvent("ui:button:about-twitter");
        Application.OpenURL("http://twitter.com/examplestudio");
    }
    public void GoToGoogle() {
        GAManager.NewEvent("ui:button:about-google-play");
        Application.OpenURL("https://plus.google.com/PROFILE_ID/about");
    }
    public void GoToSydeRix() {
        GAManager.NewEvent("ui:button:about-website");
        Application.OpenURL("http://examplestudio.example");
    }
    public void GoToNegativeFeedback() {
        GAManager.NewEvent("ui:button:negative-feedback");
        // The feedback events carry the player's level, total play time and round count before the
        // form opens.
        GAManager.NewEvent("ui:button:negative-feedback:level", ExpManager.Instance.Level);
        GAManager.NewEvent("ui:button:negative-feedback:time-played", Core.Instance.SaveManager.TotalTimePlayed);
        GAManager.NewEvent("ui:button:negative-feedback:rounds-played", Core.Instance.SaveManager.TotalRoundsPlayed);
        Application.OpenURL("https://examplestudio.typeform.com/to/FORM_ID");
    }
    public void GoToMusic() {
        GAManager.NewEvent("ui:button:about-music");
        Application.OpenURL("http://");
    }
}
