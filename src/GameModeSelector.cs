/*
 * Runs the game-mode carousel and tracks the selected node in a static property. It scales buttons
 * by their distance from the center while the list moves, and forwards selections and a repeat
 * click to GameModeController. Per-frame scaling runs only between a drag or centering start and
 * the end of centering, because those events switch the component's enabled flag. Iteration mode
 * is enabled once level 0 unlocks.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollView))]
[RequireComponent(typeof(UICenterOnChild))]
public class GameModeSelector : MonoBehaviour
{
    public static GameModeNode SelectedGameMode { get; private set; }

    [SerializeField]
    private GameModeController parent = null;

    public GameModeNode infiniteMode = null;
    public GameModeNode iterationMode = null;
    public GameModeNode recursionMode = null;

    private const float MIN_SCALE = 0.65f;
    private GameModeNode[] gameModeButtons;

    private UIScrollView _scrollView;
    private UICenterOnChild _centerOnChild;

    private void Awake()
    {
        _scrollView = GetComponent<UIScrollView>();
        _centerOnChild = GetComponent<UICenterOnChild>();

        // SelectGameMode indexes this array by GameMode value, so only values 0 and 1 have a
        // button; recursionMode is not in it.
        gameModeButtons = new GameModeNode[] { infiniteMode, iterationMode };

        SelectedGameMode = infiniteMode;
    }

    private void OnEnable()
    {
        // Reapplies the current selection to the controller and recenters on it before listening
        // for new selections.
        OnGameModeSelected(SelectedGameMode);
        GameModeNode.OnSelected += OnGameModeSelected;
        GameModeNode.OnClicked += OnGameModeClicked;
    }

    private void Start()
    {
        // Every button except the first starts shrunk.
        for (int i = 1; i < gameModeButtons.Length; i++)
            gameModeButtons[i].transform.localScale *= MIN_SCALE;

        // Listens for unlocks only while level 0 is still locked.
        if (Core.Instance.SaveManager.Levels[0].Info.IsLocked)
            LevelContainer.OnUnlock += OnLevelUnlocked;

        _scrollView.onDragStarted += OnDragStarted;
        _centerOnChild.onCenter += OnCenter;
        _centerOnChild.onFinished += OnCenterFinished;
    }

    private void Update()
    {
        for (int i = 0; i < gameModeButtons.Length; i++)
        {
            // The offset from the center is the button's local position plus this list's; at 200
            // units the factor is 0.5 and the scale 0.825, and at 400 or more Lerp clamps the
            // scale to MIN_SCALE.
            float distance = 1 - (gameModeButtons[i].transform.localPosition + transform.localPosition).magnitude / 400f;
            gameModeButtons[i].transform.localScale = Vector3.one * Mathf.Lerp(MIN_SCALE, 1, distance);
        }
    }

    private void OnDisable()
    {
        GameModeNode.OnSelected -= OnGameModeSelected;
        GameModeNode.OnClicked -= OnGameModeClicked;
    }

    private void OnLevelUnlocked(int level)
    {
        if (level == 0)
        {
            iterationMode.Enable();
            LevelContainer.OnUnlock -= OnLevelUnlocked;
        }
    }

    private void OnDragStarted()
    {
        enabled = true;
    }

    private void OnCenter(GameObject go)
    {
        if (!isActiveAndEnabled)
            enabled = true;
    }

    private void OnCenterFinished()
    {
        enabled = false;
    }

    private void OnGameModeSelected(GameModeNode selected)
    {
        // A disabled node is not selected, but the list still recenters on the current selection,
        // snapping back to it.
        if (selected.IsEnabled)
        {
            SelectedGameMode = selected;
            parent.SelectGameMode(SelectedGameMode.GameMode);
        }

        _centerOnChild.CenterOn(SelectedGameMode.transform);
    }

    private void OnGameModeClicked(GameModeNode clicked)
    {
        // Clicking the node that is already selected starts the game; clicking any other node
        // selects it.
        if (SelectedGameMode == clicked)
            parent.BeginGame();
        else
            OnGameModeSelected(clicked);
    }

    public void SelectGameMode(GameMode gm)
    {
        SelectedGameMode = gameModeButtons[(int)gm];
        _centerOnChild.CenterOn(SelectedGameMode.transform);
    }
}
