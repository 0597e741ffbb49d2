/*
 * Handles a modal dialog for NGUI widgets, keeping every instance in one shared static list so
 * that only one dialog is visible at a time. Each instance registers itself and hides itself in
 * Awake. Show hides any open dialogs, fills the labels and starts a coroutine that fades the
 * dimmer in and then plays the "show" clip. Dismiss runs the reverse fade and ends by calling
 * Hide, which recomputes the global flag from the list and raises OnHide.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ModalDialog : MonoBehaviour
{
    public delegate void ModalShowDelegate();
    public delegate void ModalHideDelegate();

    /// <summary>
    /// Shared by every instance; Show hides all of them and Hide scans them to set
    /// IsAnyModalActive.
    /// </summary>
    private static List<ModalDialog> modals = new List<ModalDialog>();
    /// <summary>
    /// Starting both events with an empty delegate means they can be raised with no subscribers
    /// without a null check.
    /// </summary>
    public static event ModalShowDelegate OnShow = delegate() { };
    public static event ModalHideDelegate OnHide = delegate() { };

	[SerializeField]
    private AnimationClip showAnim;

	[SerializeField]
    private AnimationClip hideAnim;

	protected Animation _animation;
    public float fadeDuration = 0.2f;

	[SerializeField]
    protected UILabel titleLabel;

	[SerializeField]
    protected UILabel descriptionLabel;

	[SerializeField]
    protected UISprite dimmer;

	[SerializeField]
    protected UIWidget dialogBox;

	[SerializeField]
    protected UIWidget tapToDismiss;
    private TweenAlpha tapToDismissTA;
    
    public bool IsActive { get; protected set; }
    protected bool IsAnimating { get; private set; }
    public static bool IsAnyModalActive { get; private set; }
    public bool isTapToDismiss;

    private float dimmerAlpha;


    protected virtual void Awake()
    {
        if (!modals.Contains(this))
        {
            modals.Add(this);
        }

        _animation = GetComponent<Animation>();
        tapToDismissTA = tapToDismiss.GetComponent<TweenAlpha>();

        // The dimmer's alpha as set up in the scene becomes the target of the fade-in and the
        // start of the fade-out.
        dimmerAlpha = dimmer.color.a;

        _animation.AddClip(showAnim, "show");
        _animation.AddClip(hideAnim, "hide");

        if (!isTapToDismiss)
        {
            tapToDismiss.gameObject.SetActive(false);
        }

        if(tapToDismissTA != null)
        {
            tapToDismiss.alpha = 0f;
        }

        IsActive = false;
        // Deactivating here leaves each dialog hidden until Show is called.
        gameObject.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        // Runs on every activation, so the box starts at alpha 0 each time Show enables the
        // object.
        dialogBox.GetComponent<AnimatedAlpha>().alpha = 0f;
    }
	
    protected virtual void Start()
    {

    }
	
	protected virtual void OnDisable()
    {

    }


    public virtual void Show(string title = "", string description = "")
    {
        if(IsActive)
        {
            return;
        }

        if (IsAnyModalActive)
        {
            // Hide returns early on inactive dialogs, so calling it on the whole list closes only
            // the open one.
            modals.ForEach(x =>
            {
                x.Hide();
            });
        }

        gameObject.SetActive(true);

        // An empty argument keeps the label text that is already there.
        if (titleLabel != null && !string.IsNullOrEmpty(title))
        {
            titleLabel.text = title;
        }

        if (descriptionLabel != null && !string.IsNullOrEmpty(description))
        {
            descriptionLabel.text = description;
        }

        IsActive = true;
        IsAnyModalActive = true;

        OnShow();
        StartCoroutine(CR_FadeIn());
    }

    public virtual void Hide()
    {
        if(!IsActive)
        {
            return;
        }

        if (tapToDismissTA != null)
        {
            tapToDismissTA.ResetToBeginning();
            tapToDismissTA.enabled = false;
        }

        IsActive = false;
        // Read after this dialog's own flag is cleared, so it stays true only if another dialog is
        // still open.
        IsAnyModalActive = modals.Where(x => x.IsActive).Any();

        OnHide();
        // Deactivating the object also stops any coroutine still running on it.
        gameObject.SetActive(false);
    }


    private IEnumerator CR_FadeIn()
    {
        IsAnimating = true;
        // With the default 0.2 seconds, speed is 5, so at 60 fps t grows by about 0.083 per frame
        // and the fade takes about 12 frames.
        float speed = 1f / fadeDuration;
        float t = 0f;

        while( t < 1f)
        {
            dimmer.alpha = Mathf.Lerp(0f, dimmerAlpha, t);
            yield return null;
            t += Time.deltaTime * speed;
        }

        _animation.Play("show");

        while (_animation.isPlaying)
        {
            yield return null;
        }

        if (tapToDismissTA != null)
        {
            tapToDismissTA.enabled = true;
        }

        IsAnimating = false;
    }

    private IEnumerator CR_FadeOut()
    {
        IsAnimating = true;

        // The "hide" clip and the dimmer fade run together, and Hide runs only after both have
        // finished.
        _animation.Play("hide");
        float speed = 1f / fadeDuration;
        float t = 0f;

        while( t < 1f )
        {
            dimmer.alpha = Mathf.Lerp(dimmerAlpha, 0f, t);
            yield return null;
            t += Time.deltaTime * speed;
        }

        while( _animation.isPlaying)
        {
            yield return null;
        }

        IsAnimating = false;
        Hide();
    }

    public void Dismiss()
    {
        if(IsActive && isTapToDismiss)
        {
            StartCoroutine(CR_FadeOut());
        }
    }
}
