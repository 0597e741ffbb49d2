using UnityEngine;
using System.Collections;
using PigeonCoopToolkit.Effects.Trails;

public class PlayerTrail : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private Gradient colorDuringSonic = null;

    private Transform _transform;
    private SmoothTrail _trail;

    private Gradient originalColor;
    private float originalLifetime;

    /// <summary>
    /// Viewport coordinates run 0 to 1 on screen, so this rect holds exactly the visible area.
    /// </summary>
    private Rect viewport = new Rect(0, 0, 1, 1);   // Used for checking whether this trail is on-screen.

    private bool shouldEmit = false;

    private bool isLocked = false;
    #endregion

    #region Class Methods

    void Awake()
    {
        _transform = GetComponent<Transform>();
        _trail = GetComponent<SmoothTrail>();

        originalColor = _trail.TrailData.ColorOverLife; // Remember the original color

        originalLifetime = _trail.TrailData.Lifetime; // remember the original lifetime

        GameManager.OnBeginGame += OnBeginGame;
        GameManager.OnGameOver += StopEmission;
        GameManager.OnGameExit += StopEmission;
    }

    void OnDestroy()
    {
        GameManager.OnBeginGame -= OnBeginGame;
        GameManager.OnGameOver -= StopEmission;
        GameManager.OnGameExit -= StopEmission;
    }

    void Update()
    {
        // A locked position holds for one frame only, then the trail follows the player again.
        if (isLocked)
        {
            isLocked = false;
        }
        else 
        {
            _transform.position = GameManager.Instance.Player.Position;
        }

        // Emission is also stopped while off-screen, so the trail never draws from outside the
        // view.
        _trail.Emit = shouldEmit && viewport.Contains(Camera.main.WorldToViewportPoint(_transform.position));
    }

    #endregion

    #region Event Callbacks
    /// <summary>
    /// Callback for when the game starts.
    /// </summary>
    private void OnBeginGame()
    {
        SetSonic(false);
    }
    #endregion

    #region Functions

    /// <summary>
    /// Starts emitting this trail.
    /// </summary>
    public void StartEmission()
    {
        shouldEmit = true;

        _trail.TrailData.Lifetime = originalLifetime;
    }

    /// <summary>
    /// Stops entirely emitting this trail.
    /// </summary>
    public void StopEmission()
    {
        shouldEmit = false;
        // A re-enable still pending from PlayerMoved would turn the trail back on.
        StopAllCoroutines();

        // A zero lifetime removes the trail drawn so far, not just new points.
        _trail.TrailData.Lifetime = 0;
    }

    /// <summary>
    /// Prepares this trail for when the player moves.
    /// </summary>
    public void PlayerMoved()
    {
        shouldEmit = false;
        // Hides the trail during a move so it draws no line across the jump; it returns after a
        // short delay.
        _trail.TrailData.Lifetime = 0.0f;

        // The original lifetime is passed; a StopEmission during the delay cancels it.
        StartCoroutine(CR_Reenable(originalLifetime));   
    }

    /// <summary>
    /// Switches the trail into the sonic color.
    /// </summary>
    /// <param name="isOn">True if the sonic color should be on.</param>
    public void SetSonic(bool isOn)
    {
        // Returns to the gradient saved in Awake when sonic is off.
        _trail.TrailData.ColorOverLife = isOn ? colorDuringSonic : originalColor;
    }

    /// <summary>
    /// Locks this trail at a position, overriding the normal following
    /// of the player.
    /// </summary>
    public void LockToGridNode(Vector3 position)
    {
        _transform.position = position;
        isLocked = true;
    }

    #endregion

    #region Coroutines
    /// <summary>
    /// Reenables emission of this trail after a short delay.
    /// </summary>
    IEnumerator CR_Reenable(float lifetime)
    {
        yield return new WaitForSeconds(0.05f);

        _trail.TrailData.Lifetime = lifetime;
        shouldEmit = true;
    }
    #endregion
}
