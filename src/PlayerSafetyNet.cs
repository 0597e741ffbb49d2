using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSafetyNet : MonoBehaviour
{
    #region Variables
    private Transform _transform;
    private SphereCollider _sphereCollider;

    private float sqrRadius;

    /// <summary>
    /// Easing used to slow time as hazards approach.
    /// </summary>
    private Interpolate.Function EaseTime = Interpolate.Ease(Interpolate.EaseType.EaseOutQuint);

    private List<Transform> objectsInRange = new List<Transform>();
    #endregion

    #region Unity Event Methods

    void Awake()
    {
        _transform = GetComponent<Transform>();
        _sphereCollider = GetComponent<SphereCollider>();

        sqrRadius = _sphereCollider.radius * _sphereCollider.radius;

        Fragment.OnCollect += OnFragmentCollect;
    }

    void OnEnable()
    {
        objectsInRange.Clear();
    }

    void OnDisable()
    {
        // Deactivation stops CR_CheckProximity, so a slowdown it was running is undone here.
        if (objectsInRange.Count > 0)
        {
            Time.timeScale = 1.0f;
            CameraManager.Instance.FocusOn(Vector3.zero, 1);
        }
    }

    void OnDestroy()
    {
        Fragment.OnCollect -= OnFragmentCollect;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Program")
        {
            Enemy enemy = other.GetComponent<Enemy>();

            if (enemy.State == EnemyState.Active)
            {
                // Thwomp enemies are ignored while a ThwompEvent is active.
                if (!ThwompEvent.IsActive || enemy.Type != EnemyType.Block)
                {
                    objectsInRange.Add(other.transform);

                    // Only the first object in range starts the coroutine; it keeps running while
                    // the list is non-empty.
                    if (objectsInRange.Count == 1)
                    {
                        StartCoroutine(CR_CheckProximity());
                    }
                }

            }
        }
        else if (other.tag == "Glitch")
        {
            objectsInRange.Add(other.transform);

            if (objectsInRange.Count == 1)
            {
                StartCoroutine(CR_CheckProximity());
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Removing an object never tracked is a no-op.
        objectsInRange.Remove(other.transform);
    }
    #endregion

    /// <summary>
    /// Callback for when fragment data is collected.
    /// </summary>
    /// <param name="frag">The fragment collected.</param>
    private void OnFragmentCollect(Fragment frag)
    {
        if (frag.Type == FragmentType.Hide)
        {
            // A Hide fragment empties the list, which ends the slow-motion on the next frame.
            objectsInRange.Clear();
        }
    }

    #region Coroutine
    /// <summary>
    /// A passive coroutine that runs until all refered objects
    /// are out of range of the player.
    /// </summary>
    IEnumerator CR_CheckProximity()
    {
        while (objectsInRange.Count > 0)
        {
            // Only the earliest entered object sets the slowdown, not the nearest one.
            float sqrDistance = (_transform.position - objectsInRange[0].position).sqrMagnitude;

            // 0 at the collider's edge and 1 at the center; squared distance avoids a square root.
            float proximity = 1.0f - Mathf.Clamp01(sqrDistance / sqrRadius);

            // Eases timeScale from 1 toward 0.08 as proximity rises to 1.
            Time.timeScale = EaseTime(1.0f, -0.92f, proximity, 0.68f);

            // Ask the CameraManager to zoom in on the player, to enhance effect.
            CameraManager.Instance.FocusOn(_transform.position, proximity + 1.0f);

            // Runs every frame; since timeScale changes only here, the loop must end to restore
            // normal speed.
            yield return null;
        }

        // Restores normal speed and camera once nothing is in range.
        Time.timeScale = 1.0f; // Reset timer

        CameraManager.Instance.FocusOn(Vector3.zero, 1);
    }
    #endregion

    #region Function
    /// <summary>
    /// Forcefully removes a transform from the list;
    /// </summary>
    public void RemoveTransform(Transform t)
    {
        objectsInRange.Remove(t);
    }
    #endregion
}
