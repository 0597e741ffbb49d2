/*
 * Writes progress in one run, then restarts the harness on the same prefs folder so a new run
 * loads it through SaveManager. A string stored under SaveKey in a form the loader refuses leaves
 * default values, with 24 lives. Setting Core.Instance.Reset makes the next Load delete the key
 * from PlayerPrefs.
 */
using Common.Save;
using UnityEngine;
using Xunit;

/// <summary>Progress written through PlayerPrefs is read back by a new run.</summary>
public class SaveTests {
	const string SaveKey = "ctg-gltch-v10";

	static SaveManager Save { get { return Core.Instance.SaveManager; } }

	[Fact]
	public void ProgressIsReadBackByANewRun() {
		Harness.Start();
		LifeManager.Instance.Lives = 10;
		Save.SetHighscore(GameMode.Infinite, 1234);
		Save.Levels[3].Progress.SetScore(2000);
		Engine.Quit();

		Harness.Start(Harness.PrefsFolder);
		Assert.Empty(Engine.Exceptions);
		Assert.Equal(10, LifeManager.Instance.Lives);
		Assert.Equal(1234, Save.GetHighscore(GameMode.Infinite));
		Assert.Equal(2000, Save.Levels[3].Progress.BestScore);
	}

	[Fact]
	public void SaveWithoutItsKeyIsRefusedAndResetWipes() {
		Harness.Start();
		PlayerPrefs.SetString(SaveKey, "{\"lives\":3}");
		PlayerPrefs.Save();
		Harness.Start(Harness.PrefsFolder);
		Assert.Equal(24, LifeManager.Instance.Lives);

		LifeManager.Instance.Lives = 7;
		Save.Save();
		// Reset is read by Load, so a fresh SaveManager is enough to wipe the key.
		Core.Instance.Reset = true;
		new SaveManager().Load();
		Assert.False(PlayerPrefs.HasKey(SaveKey));
	}
}
