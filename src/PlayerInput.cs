using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class handles all player input, parsing middleware such as swipes,
/// and forwards it all to Event-based callbacks. Avoids handling input within
/// the player class.
/// </summary>
public class PlayerInput : MonoBehaviour
{
    public static Action<Vector2> OnNewInput; // Event listener for new inputs

    #region Swipe Variables
    [Header("Swipe Variables")]
    [SerializeField]
    private int TOUCH_LIST_LENGTH;

    [SerializeField]
    private float MIN_SWIPE_DIST;

    [SerializeField]
    private float NEW_SWIPE_TIME;

    /// <summary>
    /// Sliding window of recent touch positions for the current swipe, oldest first.
    /// </summary>
    private List<Vector2> touchList;    // stores the all touch positions of a swipe
    #endregion

    #region Unity Event Methods

    private void Awake()
    {
        touchList = new List<Vector2>();

        // Screen diagonal in inches, from pixels and dots per inch.
        float diagonal = Mathf.Sqrt(Mathf.Pow(Screen.width, 2) + Mathf.Pow(Screen.height, 2)) / Screen.dpi;
        // Scales the swipe threshold against a 5.2 inch diagonal; on a 10.4 inch screen it halves,
        // for example 100 becomes 50. Screen.dpi is 0 when unknown, and the threshold is then left
        // unscaled.
        if (Screen.dpi > 0f)
        {
            MIN_SWIPE_DIST = MIN_SWIPE_DIST * (5.2f / diagonal);
        }
        GameManager.OnPause += OnPause;
        GameManager.OnResume += OnResume;
    }

    private void Update()
    {
        HandleTouchInput();
        HandleKeyboardInput();
    }
    #endregion

    #region Event Callbacks
    /// <summary>
    /// Callback for when the game is paused.
    /// </summary>
    private void OnPause()
    {

    }

    /// <summary>
    /// Callback for when the game is resumed.
    /// </summary>
    private void OnResume()
    {

    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Handles any keyboard input to simulate a swipe.
    /// </summary>
    private void HandleKeyboardInput()
    {
        // Only one direction is sent per frame, in left, right, up, down priority.
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A))
        {
            // Invoking with no subscribers throws, since the event is not null-checked.
            OnNewInput(new Vector2(-1, 0));
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetKeyDown(KeyCode.D))
        {
            OnNewInput(new Vector2(1, 0));
        }
        else if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
        {
            OnNewInput(new Vector2(0, 1));
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
        {
            OnNewInput(new Vector2(0, -1));
        }
    }

    /// <summary>
    /// Handles any touch input, storing distances in the touch list.
    /// </summary>
    private void HandleTouchInput()
    {
        if (Input.touchCount > 0)
        {
            Touch curTouch = Input.touches[0];

            switch (curTouch.phase)
            {
                case TouchPhase.Began:
                    // A new touch starts a fresh swipe.
                    touchList.Clear();
                    touchList.Add(curTouch.position);
                    break;
                case TouchPhase.Moved:

                    touchList.Add(curTouch.position);
                    // Keeps at most TOUCH_LIST_LENGTH points, so a swipe is measured over recent
                    // movement only.
                    if (touchList.Count > TOUCH_LIST_LENGTH)
                    {
                        touchList.RemoveAt(0);
                    }

                    if ((touchList[touchList.Count - 1] - touchList[0]).magnitude >= MIN_SWIPE_DIST)
                    {
                        // Clearing after a swipe means a long drag can fire several swipes, each
                        // measured from the point after the last.
                        ProcessSwipe();
                        touchList.Clear();
                    }

                    break;
                case TouchPhase.Stationary:
                    break;
                case TouchPhase.Ended:
                    break;
            }
        }
    }

    /// <summary>
    /// Processes a swipe, determining its direction and forwarding it.
    /// </summary>
    private void ProcessSwipe()
    {
        Vector2 midswipe = touchList[touchList.Count - 1] - touchList[0];
        Vector3 swipe = Vector3.zero;
        // The dominant axis wins; ties go to vertical. For example (30, -80) gives (0, -1).
        if (Mathf.Abs(midswipe.x) > Mathf.Abs(midswipe.y))
        {
            swipe = new Vector3(1, 0, 0) * Mathf.Sign(midswipe.x);
        }
        else
        {
            swipe = new Vector3(0, 1, 0) * Mathf.Sign(midswipe.y); 
        }
        
        OnNewInput(swipe);
    }
    #endregion

    public void Reset() { }
}
