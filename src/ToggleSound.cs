/*
 * Plays the toggle-on or toggle-off sound whenever the UIToggle on the same object changes,
 * choosing the sound by its new value.
 */
using UnityEngine;

[RequireComponent(typeof(UIToggle))]
public class ToggleSound : MonoBehaviour
{
    UIToggle _uiToggle;

    void Awake()
    {
        _uiToggle = GetComponent<UIToggle>();
        EventDelegate.Add(_uiToggle.onChange, OnChange);
    }

    void OnChange()
    {
        if (_uiToggle.value)
        {
            XAudioEngine.Instance.Play("sfx/ui/ui_toggleOn");
        }
        else
        {
            XAudioEngine.Instance.Play("sfx/ui/ui_toggleOff");
        }
    }
}
