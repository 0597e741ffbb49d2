/*
 * Serves as the base for settings toggles. It wraps a UIToggle with a main label, a subtext label
 * and a press tween on the main label. Awake caches the components. Start adds two onChange
 * handlers, the press animation and then the virtual Toggle, so subclasses set their initial value
 * before calling base.Start. ChangeSubtext writes the subtext, optionally with a color.
 */
using UnityEngine;
using System.Collections;

public class UIXToggle : MonoBehaviour
{
    [SerializeField] protected UILabel mainLabel;
    [SerializeField] protected UILabel subtext;
    [SerializeField] protected UISprite background;

    TweenPosition depressTween;

    protected Collider _collider;
    protected UIToggle _toggle;

    public bool value
    {
        get { return _toggle.value; }
        set { _toggle.value = value; }
    }

    public string text
    {
        get { return mainLabel.text; }
        set { mainLabel.text = value; }
    }

    void Awake()
    {
        _toggle = GetComponent<UIToggle>();
        _collider = GetComponent<Collider>();
        depressTween = mainLabel.GetComponent<TweenPosition>();
    }

    /// <summary>
    /// Subclasses call this after setting their initial value, so that setup does not count as a
    /// press.
    /// </summary>
    protected virtual void Start()
    {
        EventDelegate.Add(_toggle.onChange, PlayAndResetTween);
        EventDelegate.Add(_toggle.onChange, Toggle);
    }

    public virtual void Toggle() { }

	void PlayAndResetTween()
    {
        depressTween.PlayForward();

        if(isActiveAndEnabled)
        {
            StartCoroutine(CR_ResetTween(depressTween.duration));
        }
        else
        {
            // Inactive objects cannot run coroutines, so the tween resets immediately.
            depressTween.ResetToBeginning();
        }
    }

    IEnumerator CR_ResetTween(float delay)
    {
        yield return new WaitForSeconds(delay);

        depressTween.ResetToBeginning();
    }

    public void ChangeSubtext(string text)
    {
        subtext.text = text;
    }

    /// <summary>
    /// True shows the localized enabled text in UI_COLORS[1]; false shows the disabled text in red.
    /// </summary>
    public void ChangeSubtext(bool isEnabled)
    {
        if(isEnabled)
        {
            ChangeSubtext(Localization.Get("settings_enabled"), UIManager.Instance.UI_COLORS[1]);
        }
        else
        {
            ChangeSubtext(Localization.Get("settings_disabled"), UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);
        }
    }

    public void ChangeSubtext(string text, Color co)
    {
        subtext.text = text;
        subtext.color = co;
    }
}
