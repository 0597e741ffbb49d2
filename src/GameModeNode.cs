/*
 * Drives one selectable game-mode button in a centering scroll list. It is enabled while the
 * player has lives, and Iteration also needs level 0 unlocked. The enabled state picks the idle or
 * disabled animation and the label text. Clicks and centering are reported through static actions
 * that GameModeSelector handles.
 */
using UnityEngine;
using System.Collections;

public class GameModeNode : MonoBehaviour
{
    /// <summary>
    /// No-op defaults let the actions be invoked even with no subscribers.
    /// </summary>
    public static System.Action<GameModeNode> OnSelected = (GameModeNode a) => { };
    public static System.Action<GameModeNode> OnClicked = (GameModeNode a) => { };

    public GameMode GameMode;
    [SerializeField]
    private UILabel centerText = null;

    [SerializeField]
    private string enabledText = null;

    private Animation _animation;
    private AnimatedColor _animatedColor;
    private UICenterOnChild _centerOnChild;

    private bool isEnabled;

    public float Alpha
    {
        get { return _animatedColor.color.a; }
        set { _animatedColor.color.a = value; }
    }

    public bool IsEnabled
    {
        get { return isEnabled; }
    }

    private void Awake()
    {
        _animation = GetComponent<Animation>();
        _animatedColor = GetComponent<AnimatedColor>();
        _centerOnChild = GetComponentInParent<UICenterOnChild>();
    }

    private void OnEnable()
    {
        // Reapplies the animation and text for the stored state whenever the object is enabled
        // again.
        if (isEnabled)
            Enable();
        else
            Disable();
    }

    private void Start()
    {
        // Starts disabled, and the current life count then decides whether it becomes enabled.
        Disable();
        LifeManager.OnLivesChanged += OnLivesChanged;
        OnLivesChanged(LifeManager.Instance.Lives);

        _centerOnChild.onCenter += OnCenter;
    }

    private void OnLivesChanged(int livesRemaining)
    {
        // With lives left but Iteration's level requirement unmet, neither Enable nor Disable is
        // called, so the node keeps its current state.
        if (livesRemaining == 0)
            Disable();
        else
        {
            bool canEnable = true;
            if (GameMode == GameMode.Iteration && Core.Instance.SaveManager.Levels[0].Info.IsLocked)
                canEnable = false;

            if (canEnable)
                Enable();
        }
    }

    private void OnCenter(GameObject go)
    {
        // Raised only when this node is the one centered and is not already the selection, so
        // recentering the current mode does not select it again.
        if (GameModeSelector.SelectedGameMode != this && gameObject == go)
            OnSelected(this);
    }

    public void Enable()
    {
        _animation.CrossFade("ui_game-mode_idle");
        centerText.text = enabledText;
        isEnabled = true;
    }

    public void Disable()
    {
        _animation.CrossFade("ui_game-mode_disabled");
        centerText.text = "#ERROR#";
        isEnabled = false;
    }

    public void Click()
    {
        // A click on a disabled node plays the click animation and the bad-tap sound, then
        // CR_FadeAnimation returns it to the disabled pose once the clip ends; OnClicked fires
        // either way.
        if (!isEnabled)
        {
            _animation.Play("ui_game-mode_click");
            StartCoroutine(CR_FadeAnimation());
            XAudioEngine.Instance.Play("sfx/ui/ui_badTap");
        }

        OnClicked(this);
    }

    private IEnumerator CR_FadeAnimation()
    {
        while (_animation.isPlaying)
            yield return null;

        Disable();
    }
}
