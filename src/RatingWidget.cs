/*
 * Runs a two-step rating prompt. Each time the widget is enabled, it resets to undecided, fades in
 * the first question, and reveals the yes and no buttons 0.2 seconds apart. The first answer is
 * stored and swaps the question. The second answer is read against that stored choice: it opens
 * the store or the feedback page, or logs a decline to analytics, and then disables both buttons.
 * Every answer replays the title fade from the start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RatingWidget : MonoBehaviour
{
    [SerializeField] UILabel title;
    [SerializeField] UIXButton yesButton;
    [SerializeField] UIXButton noButton;

    TweenAlpha ta;
    /// <summary>
    /// Holds the first answer, which OnYes and OnNo branch on, so OnEnable must reset it before
    /// each showing.
    /// </summary>
    Enjoyment enjoyment = Enjoyment.Undecided;

    enum Enjoyment
    {
        Undecided,
        Yes,
        No
    };

    void Awake()
    {
        ta = title.GetComponent<TweenAlpha>();
    }

    void OnEnable()
    {
        enjoyment = Enjoyment.Undecided;
        title.text = Localization.Get("rating_areYouEnjoying");
        ta.ResetToBeginning();
        ta.PlayForward();
        StartCoroutine(CR_EnableButtons());
    }

    /// <summary>
    /// Both buttons are hidden here, so the staggered reveal in the next OnEnable starts from
    /// hidden buttons.
    /// </summary>
    void OnDisable()
    {
        yesButton.Disable();
        noButton.Disable();
    }

    public void OnYes()
    {
        switch (enjoyment)
        {
            case Enjoyment.Undecided:
                title.text = Localization.Get("rating_wouldYouRateUs");
                enjoyment = Enjoyment.Yes;
                break;
            // A second yes after a first yes opens the store and sets the saved rated flag. The
            // state stays Yes, but no further answer can arrive once both buttons are disabled.
            case Enjoyment.Yes:
                UIManager.Instance.GoToStore();
                Core.Instance.SaveManager.HasRatedApp = true;
                title.text = Localization.Get("rating_gaveRating");
                yesButton.Disable();
                noButton.Disable();
                break;
            case Enjoyment.No:
                UIManager.Instance.GoToNegativeFeedback();
                title.text = Localization.Get("rating_gaveFeedback");
                yesButton.Disable();
                noButton.Disable();
                break;
        }
        // Runs after every branch, so each new title fades in from the start.
        ta.ResetToBeginning();
        ta.PlayForward();
    }

    public void OnNo()
    {
        switch (enjoyment)
        {
            case Enjoyment.Undecided:
                title.text = Localization.Get("rating_tellUsWhy");
                enjoyment = Enjoyment.No;
                break;
            // In the Yes and No states, a second no only declines and logs an analytics event;
            // nothing is opened.
            case Enjoyment.Yes:
                title.text = Localization.Get("rating_noRatingGiven");
                yesButton.Disable();
                noButton.Disable();
                GAManager.NewEvent("ui:button:no-rating");
                break;
            case Enjoyment.No:
                title.text = Localization.Get("rating_noFeedbackGiven");
                yesButton.Disable();
                noButton.Disable();
                GAManager.NewEvent("ui:button:no-feedback");
                break;
        }

        ta.ResetToBeginning();
        ta.PlayForward();
    }

    /// <summary>
    /// The yes button appears at 0.2 s and the no button at 0.4 s. Unity stops this coroutine if
    /// the object is disabled first.
    /// </summary>
    private IEnumerator CR_EnableButtons()
    {
        yield return new WaitForSeconds(0.2f);
        yesButton.Enable();
        yield return new WaitForSeconds(0.2f);
        noButton.Enable();
    }
}
