using System;
using UnityEngine;

/// <summary>
/// The title widget is static so the static toggle handlers below reach the latest instance's
/// title.
/// </summary>
public class SettingsController : MonoBehaviour {
	private static TitleWidget title;
	public UIXToggle soundToggle;
	public UIXToggle languageToggle;
	public UIXToggle googleToggle;
	public UILabel levelsCompleted;
	public UILabel timePlayed;
	public UILabel totalRounds;
	public UILabel fragmentsCollected;
	public UILabel programsDestroyed;
	public UILabel longestRound;

    private void Awake() {
        title = GetComponentInChildren<TitleWidget>();
    }

    private void OnEnable() {
        UIManager.OnRefreshValues += OnRefreshValues;
    }
	private void Start() {
		if (soundToggle.value) {
			// Colour index 1 marks on/connected states and UIColor.RED marks off states.
			title.UpdateInfo(0, Localization.Get("settings_sound") + "::ON", UIManager.Instance.UI_COLORS[1]);
		} else {
			title.UpdateInfo(0, Localization.Get("settings_sound") + "::OFF", UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);
		}
		title.UpdateInfo(1, "GRAPHICS::ON", UIManager.Instance.UI_COLORS[1]);
		title.UpdateInfo(2, Localization.Get("settings_language") + "::" + Localization.language.ToUpper(), UIManager.Instance.UI_COLORS[1]);
		title.UpdateInfo(3, "GOOGLE_PLAY::NOT_CONNECTED", UIManager.Instance.UI_COLORS[1]);
	}
	private void OnDisable() {
        UIManager.OnRefreshValues -= OnRefreshValues;
    }

    private void OnRefreshValues() {
		// The total is the fixed count of 32 levels, not read from the save data.
		levelsCompleted.text = Core.Instance.SaveManager.GetLevelsCompleted() + " / " + GameManager.ITERATION_LEVELS;
		timePlayed.text = Helpers.SecondsToTimeString(Core.Instance.SaveManager.TotalTimePlayed, "hh:mm:ss");
        fragmentsCollected.text = Core.Instance.SaveManager.FragmentsCollected.ToString();
        programsDestroyed.text = Core.Instance.SaveManager.ProgramsDestroyed.ToString();
        longestRound.text = Helpers.SecondsToTimeString(Core.Instance.SaveManager.LongestRound, "mm:ss");
        totalRounds.text = Core.Instance.SaveManager.TotalRoundsPlayed.ToString();
    }

	// Have to manually call these from the UI Toggle onChange method
	// Allows us to not have dependancies on this script being enabled or available when the value is toggled. (ie the user toggles the value from
	// another scrollable menu then comes back - the toggle value of the new instance of this script will be on by default, but the saved key
	//  would be off (as we saved the value on change to the instance of the script which is NOT the current)
	public static void ToggleSound(bool value) {
		if (value) {
			title.UpdateInfo(0, Localization.Get("settings_sound") + "::ON", UIManager.Instance.UI_COLORS[1]);
		} else {
			title.UpdateInfo(0, Localization.Get("settings_sound") + "::OFF", UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);
		}
	}
    public static void ToggleLanguage() {
        title.UpdateInfo(2, Localization.Get("settings_language") + "::" + Localization.language.ToUpper(), UIManager.Instance.UI_COLORS[1]);
    }
	public static void ToggleGooglePlay(bool value) {
		if (value) {
			title.UpdateInfo(3, "GOOGLE_PLAY::CONNECTED", UIManager.Instance.UI_COLORS[1]);
		} else {
			title.UpdateInfo(3, "GOOGLE_PLAY::NOT_CONNECTED", UIManager.Instance.UI_COLORS[UIManager.UIColor.RED]);
		}
	}
}
