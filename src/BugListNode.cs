/*
 * Displays one mission row: UpdateValues fills and activates it, and AnimateOut plays a completion
 * animation and reports the reward through the static OnAnimateOut event. It then optionally
 * shakes the camera and spawns experience particles, and finally hides the row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BugListNode : MonoBehaviour
{
    public delegate void AnimateOutDelegate(BugListNode node, int livesRewarded);
    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers is harmless.
    /// </summary>
    public static event AnimateOutDelegate OnAnimateOut = (a, b) => { };

    /// <summary>
    /// Setting this to false suppresses shake and particles for the next completed node only,
    /// because that node sets it back to true.
    /// </summary>
    public static bool WithParticles = true;

    [SerializeField]
    private UILabel description;
    [SerializeField]
    private UILabel livesRewarded;
    [SerializeField]
    private UIProgressBar progress;
    [SerializeField]
    private UISprite icon;
    private string spriteName;

    private Animation _animation;

    public bool IsActive
    {
        get { return gameObject.activeInHierarchy; }
    }

    private void Awake()
    {
        _animation = GetComponent<Animation>();
    }

    public void UpdateValues(string _description,
                            int _livesRewarded,
                            float _progress,
                            string _spriteName)
    {
        gameObject.SetActive(true);

        description.text = _description;
        // Pads to two digits, so 5 shows as "05"; CR_CompleteMission parses this text back into
        // the reward number.
        livesRewarded.text = _livesRewarded.ToString("D2");
        // Progress is kept at 0.001 or more, so a value of 0 is shown as 0.001.
        progress.value = Mathf.Max(0.001f, _progress);

        if (spriteName != _spriteName)
        {
            spriteName = _spriteName;
            icon.spriteName = spriteName;
        }
    }

    public void AnimateOut()
    {
        StartCoroutine(CR_CompleteMission());
    }

    private IEnumerator CR_CompleteMission()
    {
        _animation.Play("ui_bug-list-node_complete");

        while (_animation.isPlaying)
            yield return null;

        // The event fires before the row is deactivated, while it is still active.
        OnAnimateOut(this, int.Parse(livesRewarded.text));

        if (WithParticles)
        {
            CameraManager.Instance.Shake(0.5f, true);
            // Spawns ten particles per life, so "05" gives 50.
            ExpManager.Instance.InstantiateExpParticles(transform.position, int.Parse(livesRewarded.text) * 10);
        }
        else
            WithParticles = true;

        gameObject.SetActive(false);
    }
}
