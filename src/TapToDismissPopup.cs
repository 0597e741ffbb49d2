/*
 * Manages a popup driven by the legacy Animation component. Awake registers the show and hide
 * clips and deactivates the object. Show moves it to a position scaled from UI to world space,
 * activates it, and plays the show clip. Hide plays the hide clip, and a coroutine deactivates the
 * popup once the clip stops. Starting a game also deactivates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TapToDismissPopup : MonoBehaviour
{
    Animation _animation;

    public AnimationClip showAnim, hideAnim;

    [SerializeField] UILabel title;
    [SerializeField] UILabel subtitle;
    [SerializeField] UILabel acceptButton;
    [SerializeField] UILabel declineButton;

    void Awake()
    {
        _animation = GetComponent<Animation>();
        _animation.AddClip(showAnim, "show");
        _animation.AddClip(hideAnim, "hide");

        gameObject.SetActive(false);
    }

    void Start()
    {
        // Start runs only when Show first activates the popup, so the game-start handler is bound
        // from then on, even while the popup is inactive.
        GameManager.OnBeginGame += OnBeginGame;
    }

    void OnDestroy()
    {
        GameManager.OnBeginGame -= OnBeginGame;
    }

    void OnBeginGame()
    {
        gameObject.SetActive(false);
    }

    public void Show(Vector3 position)
    {
        // A hide still waiting for its clip is cancelled, so it cannot deactivate the popup shown now.
        StopAllCoroutines();
        transform.position = position * UIManager.UI_TO_WORLD_SCALE;
        gameObject.SetActive(true);
        _animation.Play("show");
    }

    public void Show(Vector3 position, string titleText, string subtext, string acceptButtonText, string declineButtonText)
    {
        title.text = titleText;
        subtitle.text = subtext;
        acceptButton.text = acceptButtonText;
        declineButton.text = declineButtonText;
        Show(position);
    }

    public void Hide()
    {
        // Coroutines cannot start on an inactive object, so an already hidden popup returns here.
        if(!isActiveAndEnabled)
        {
            return;
        }

        _animation.Play("hide");
        StartCoroutine(CR_Hide());
    }

    IEnumerator CR_Hide()
    {
        // Waits frame by frame until the hide clip ends before deactivating the popup.
        while(_animation.isPlaying)
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
