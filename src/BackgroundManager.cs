/*
 * Drives the background's Animator as a scene singleton: it scales the background and grid by the
 * UI aspect once, then turns game events and outside requests into Animator parameters. Short
 * effects set a bool and clear it shortly after. Idle states are kept in a list without
 * duplicates, and only the highest value reaches the Animator as a single float.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BackgroundManager : MonoBehaviour
{
    private static BackgroundManager instance = null;
    public static BackgroundManager Instance
    {
        get
        {
            return instance;
        }
    }

    public GameObject bgObject;
    public VectorGrid vectorGrid;

    [SerializeField]
    private Animator bgAnimator;

    private List<BackgroundState> idleStates = new List<BackgroundState>();

    private void Awake()
    {
        // A second instance destroys its own GameObject and returns before taking the static
        // reference, so the first one stays in place.
        if (instance != null
        && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    private void Start()
    {
        bgObject.transform.localScale = Vector3.Scale(bgObject.transform.localScale, UIManager.Instance.RelativeAspect);
        vectorGrid.transform.localScale = Vector3.Scale(vectorGrid.transform.localScale, UIManager.Instance.RelativeAspect);
        vectorGrid.transform.localPosition = Vector3.Scale(vectorGrid.transform.localPosition, UIManager.Instance.RelativeAspect);

        GameManager.OnBeginGame += OnBeginGame;
        // Game over and exit only empty the list and do not touch the Animator, so the float keeps
        // its last value until AnimateIdleState next runs.
        GameManager.OnGameOver += ClearIdleStates;
        GameManager.OnGameExit += ClearIdleStates;
    }

    private void OnBeginGame()
    {
        AnimateIdleState(BackgroundState.Idle, true);
    }

    private void ClearIdleStates()
    {
        idleStates.Clear();
    }

    public void AnimateBackground(BackgroundAnimation type, bool stopAutomatically = true, bool setBool = true)
    {
        bgAnimator.SetBool(type.ToString(), setBool);

        if (stopAutomatically)
        {
            StartCoroutine(CR_StopAnimation(type));
        }
    }

    private IEnumerator CR_StopAnimation(BackgroundAnimation type)
    {
        yield return new WaitForSeconds(0.1f);
        bgAnimator.SetBool(type.ToString(), false);
    }

    public void AnimateIdleState(BackgroundState state, bool isOn)
    {
        if (isOn)
        {
            if (!idleStates.Contains(state))
                idleStates.Add(state);
        }
        else
        {
            if (idleStates.Contains(state))
                idleStates.Remove(state);
        }

        // Enum values are compared by their underlying number, so with several states on the float
        // is the highest one's number; with none on it is 0.
        bgAnimator.SetFloat("ActiveEffectFloat", idleStates.Any() ? (float)idleStates.Max() : 0);
    }
}
