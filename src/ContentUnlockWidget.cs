/*
 * Presents one unlocked item: Show switches between the image view, used for glitches and events,
 * and the level view, then sets the labels and plays the matching animation. IsReady turns true
 * only once that animation ends, so callers can poll it before moving on.
 */
using UnityEngine;
using System.Collections;

public class ContentUnlockWidget : MonoBehaviour
{
    [SerializeField]
    private UILabel unlockType = null;
    [SerializeField]
    private UILabel unlockName = null;

    [SerializeField]
    private UIWidget imageUnlock = null;
    [SerializeField]
    private UISprite unlockSprite = null;

    [SerializeField]
    private LevelNode levelUnlock = null;

    private Animation _animation;

    public bool IsReady { get; private set; }

    private void Awake()
    {
        _animation = GetComponent<Animation>();
    }

    public void Show(ContentUnlock unlockedContent)
    {
        gameObject.SetActive(true);

        // Both views are hidden first, so only the one chosen below ends up visible.
        IsReady = false;
        imageUnlock.gameObject.SetActive(false);
        levelUnlock.gameObject.SetActive(false);

        // A type matched by none of the cases starts no animation, so IsReady stays false.
        switch (unlockedContent.Type)
        {
            case ContentUnlock.UnlockType.Glitch:
                imageUnlock.gameObject.SetActive(true);
                unlockType.text = "A NEW GLITCH";
                unlockSprite.spriteName = unlockedContent.SpriteName;
                StartCoroutine(CR_WaitForAnimation("ui_content-unlock_glitch"));
                break;
            case ContentUnlock.UnlockType.Event:
                imageUnlock.gameObject.SetActive(true);
                unlockType.text = "A NEW EVENT";
                unlockSprite.spriteName = unlockedContent.SpriteName;
                StartCoroutine(CR_WaitForAnimation("ui_content-unlock_event"));
                break;
            case ContentUnlock.UnlockType.Level:
                levelUnlock.gameObject.SetActive(true);
                unlockType.text = "A NEW LEVEL";
                levelUnlock.SetLevelText(unlockedContent.LevelNumber);
                StartCoroutine(CR_WaitForAnimation("ui_content-unlock_level"));
                break;
        }
        unlockName.text = unlockedContent.UnlockName;
    }

    private IEnumerator CR_WaitForAnimation(string animationName)
    {
        _animation.Play(animationName);

        // Polls isPlaying once per frame and sets IsReady only after the clip stops.
        while (_animation.isPlaying)
            yield return null;

        IsReady = true;
    }
}
