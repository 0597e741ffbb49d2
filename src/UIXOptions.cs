/*
 * Defines three settings toggles built on UIXToggle, each overriding Start and Toggle. The Google
 * Play toggle shows sign-in state from GPGManager events and, when pressed, asks GPGManager to
 * sign in or out. After each sign-in or sign-out event it ignores presses for one second. The
 * language toggle steps through the supported languages in order and broadcasts OnLocalize so
 * components relabel themselves. The sound toggle flips the saved sound setting, mutes or unmutes
 * audio to match, and shows enabled or disabled.
 */
using UnityEngine;
using System.Collections;

public class GooglePlayToggle : UIXToggle
{
    bool isReady = false;

    protected override void Start()
    {
        // This is set before base.Start adds the onChange handlers, so the initial state triggers
        // neither Toggle nor the press tween. isReady starts false, so presses do nothing until
        // the first sign-in or sign-out event.
        value = false;
        ChangeSubtext(Localization.Get("settings_gplay_disconnected"), UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);

        GPGManager.OnSignIn += OnSignIn;
        GPGManager.OnSignOut += OnSignOut;

        base.Start();
    }

    void OnSignIn()
    {
        isReady = false;
        // Setting value raises the toggle's onChange, which reaches Toggle; isReady is cleared
        // first, so that call is ignored.
        value = true;

        text = Localization.Get("settings_gplay_in");
        ChangeSubtext(Localization.Get("settings_gplay_as") + GPGManager.CurrentUsername.ToUpper(), UIManager.Instance.UI_COLORS[1]);

        SettingsController.ToggleGooglePlay(true);
        XAudioEngine.Instance.Play("sfx/ui/ui_toggleOn");

        // An inactive object cannot run the coroutine, so readiness is restored at once.
        if(isActiveAndEnabled)
        {
            StartCoroutine(CR_Ready());
        }
        else
        {
            isReady = true;
        }
    }

    void OnSignOut()
    {
        isReady = false;
        value = false;

        text = Localization.Get("settings_gplay_out");
        ChangeSubtext(Localization.Get("settings_gplay_disconnected"), UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);

        SettingsController.ToggleGooglePlay(false);
        XAudioEngine.Instance.Play("sfx/ui/ui_toggleOff");

        if (isActiveAndEnabled)
        {
            StartCoroutine(CR_Ready());
        }
        else
        {
            isReady = true;
        }
    }

    /// <summary>
    /// Disabling the collider blocks presses for one second after each sign-in or sign-out event.
    /// </summary>
    IEnumerator CR_Ready()
    {
        _collider.enabled = false;

        yield return new WaitForSeconds(1f);

        _collider.enabled = true;
        isReady = true;
    }

    public override void Toggle()
    {
        if(isReady)
        {
            if(GPGManager.IsAuthenticated)
            {
                text = Localization.Get("settings_gplay_sout");
                GPGManager.Instance.SignOut();
            }
            else
            {
                text = Localization.Get("settings_gplay_sin");
                GPGManager.Instance.SignIn();
            }

            // Stays false until the next sign-in or sign-out event, so repeated presses send only
            // one request.
            isReady = false;
        }
    }

    /// <summary>
    /// Reached through the OnLocalize broadcast sent by LanguageToggle.
    /// </summary>
    public void OnLocalize()
    {
        if (GPGManager.IsAuthenticated)
        {
            text = Localization.Get("settings_gplay_in");
        }
        else
        {
            text = Localization.Get("settings_gplay_out");
        }
    }
}

public class LanguageToggle : UIXToggle
{
    protected override void Start()
    {
        ChangeSubtext(Localization.language.ToUpper());
        base.Start();
    }

    public override void Toggle()
    {
        // The next language is the integer index plus one, modulo SUPPORTED_LANGUAGES; with 3
        // languages, index 2 wraps to 0.
        Core.Instance.SaveManager.CurrentLanguage = (LanguageID)(((int)Core.Instance.SaveManager.CurrentLanguage + 1) % UIManager.SUPPORTED_LANGUAGES);
        Localization.language = Helpers.LanguageIdToString(Core.Instance.SaveManager.CurrentLanguage);
        // The broadcast reaches components on this object and its children, and
        // DontRequireReceiver lets objects without OnLocalize pass silently.
        BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);

        ChangeSubtext(Localization.language.ToUpper());
        SettingsController.ToggleLanguage();
        XAudioEngine.Instance.Play("sfx/ui/ui_toggleOn");
    }
}

public class SoundToggle : UIXToggle
{
    protected override void Start()
    {
        // Set before base.Start registers the handlers, so Toggle is not called, and the mute
        // state is aligned with the saved flag.
        value = Core.Instance.SaveManager.IsSoundEnabled;
        XAudioEngine.Instance.SetMute(!value);
        ChangeSubtext(value);
        base.Start();
    }

    public override void Toggle()
    {
        // The click has already flipped the toggle's value before this runs. Flipping the saved
        // flag brings the two back in step, so the assignment below keeps the value the click set.
        Core.Instance.SaveManager.IsSoundEnabled = !Core.Instance.SaveManager.IsSoundEnabled;
        value = Core.Instance.SaveManager.IsSoundEnabled;

        XAudioEngine.Instance.SetMute(!Core.Instance.SaveManager.IsSoundEnabled);

        if (value)
        {
            XAudioEngine.Instance.Play("sfx/ui/ui_toggleOn");
        }
        else
        {
            XAudioEngine.Instance.Play("sfx/ui/ui_toggleOff");
        }

        ChangeSubtext(value);
        SettingsController.ToggleSound(value);
    }

    public void OnLocalize()
    {
        if (Core.Instance.SaveManager.IsSoundEnabled)
        {
            ChangeSubtext(Localization.Get("settings_enabled"), UIManager.Instance.UI_COLORS[1]);
        }
        else
        {
            ChangeSubtext(Localization.Get("settings_disabled"), UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);
        }
    }
}
