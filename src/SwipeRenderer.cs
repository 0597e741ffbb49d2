using PigeonCoopToolkit.Effects.Trails;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves this object to the first touch each frame so the trail and grid force follow the finger,
/// and flashes the swipe color on each swipe.
/// </summary>
public class SwipeRenderer : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private Gradient OnSwipeColor = null;

    private Transform _transform;

    private Vector3 touchLocation = Vector3.zero;

    private VectorGridForce _vectorGridForce;

    private SmoothTrail _trail;

    private bool isAnimating = false;
    #endregion

    #region Unity Event Methods

    void Awake()
    {
        _transform = GetComponent<Transform>();
        _vectorGridForce = GetComponent<VectorGridForce>();

        _trail = GetComponent<SmoothTrail>();
    }

    void Start()
    {
        GameManager.OnBeginGame += OnBeginGame;

        PlayerInput.OnNewInput += OnNewSwipe;
    }

    void OnDestroy()
    {
        GameManager.OnBeginGame -= OnBeginGame;

        PlayerInput.OnNewInput -= OnNewSwipe;
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.touchCount > 0)
        {
            _trail.Emit = true; // Make sure this is enabled.
            _vectorGridForce.enabled = true; // Also, enable the force, too.

            // Only the first touch is tracked; ScreenToWorldPoint returns the camera plane's
            // depth, so z is reset below.
            touchLocation = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
            touchLocation.z = 0;    // set the Z position to the render plane.
            _transform.localPosition = touchLocation;
        }
        else
        {
            _trail.Emit = false;    // Stop emitting.
            _vectorGridForce.enabled = false; // Disable force
        }
    }
    #endregion

    /// <summary>
    /// Callback for a new swipe-event.
    /// </summary>
    private void OnNewSwipe(Vector2 direction)
    {
        // Flashes only while a finger is down, and never restarts while a flash is running, so the
        // color saved as "to" is never the swipe color itself.
        if (_trail.Emit && !isAnimating)
        {
            // Sets the swipe gradient now and restores the current gradient after 0.1 seconds.
            StartCoroutine(CR_LerpColor((Gradient x) => { _trail.TrailData.ColorOverLife = x; }, OnSwipeColor, _trail.TrailData.ColorOverLife, 0.1f));
        }
    }

    #region Event Callbacks
    /// <summary>
    /// Callback for when the game starts.
    /// </summary>
    private void OnBeginGame()
    {

    }
    #endregion

    #region Coroutines
    /// <summary>
    /// A coroutine that applies an initial color value, then switches
    /// to the target color after the given duration.
    /// </summary>
    private IEnumerator CR_LerpColor(System.Action<Gradient> target, Gradient from, Gradient to, float duration)
    {
        // Guards OnNewSwipe from starting a second flash until this one restores the color.
        isAnimating = true;

        target(from);
        yield return new WaitForSeconds(duration);
        target(to);

        isAnimating = false;
    }

    /// <summary>
    /// A coroutine that marks this renderer as animating for the given duration.
    /// </summary>
    private IEnumerator CR_LerpGradient(Gradient from, Gradient to, float duration)
    {
        // Holds the animating flag for the duration without changing any gradient.
        isAnimating = true;

        

        yield return new WaitForSeconds(duration);
        
        isAnimating = false;
    }
    #endregion

    /// <summary>
    /// Toggles visibility of the trail.
    /// </summary>
    public void Toggle()
    {
        _trail.enabled = !_trail.enabled;
    }
}
