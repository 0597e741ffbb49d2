using Common.Save;
using Common.Save.JSON;
using UnityEngine;
using Xunit;

/// <summary>J2: progress written through PlayerPrefs is read back by a new run.</summary>
public class SaveTests {
	const string SaveKey = "ctg-gltch-v10";

	static SaveManager Save { get { return Core.Instance.SaveManager; } }

	[Fact]
	public void ProgressIsReadBackByANewRun() {
		Harness.Start();
		Harness.Click("SoundToggle");
		Harness.Click("LanguageToggle");
		LifeManager.Instance.Lives = 10;
		Save.SetHighscore(GameMode.Infinite, 1234);
		Save.Levels[3].Progress.SetScore(2000);
		Engine.Quit();

		Harness.Start(Harness.PrefsFolder);
		Assert.Empty(Engine.Exceptions);
		Assert.False(Save.IsSoundEnabled);
		Assert.Equal(LanguageID.FR, Save.CurrentLanguage);
		Assert.Equal("French", Localization.language);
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
		Core.Instance.Reset = true;
		new SaveManager().Load();
		Assert.False(PlayerPrefs.HasKey(SaveKey));
	}

	[Fact]
	public void ProgressAndCurveStringsSurviveTheirRoundTrip() {
		Harness.Start();
		Assert.Equal("03:1200:5", new LevelProgress(Save.Levels[3], "03:1200:5").ToString());
		string curve = "1&0.00:5.20:-1.81:-1.81;1.00:2.94:-3.20:-3.20;";
		Assert.Equal(curve, VariableAnimationCurve.FromString(curve).ToString());
	}

	[Fact]
	public void MergeKeepsTheCopyWithMoreTimePlayed() {
		Harness.Start();
		JSONObject data = JSONObject.Parse(Save.ToString());
		data.Add("lives", 3);
		data.Add("stats-timePlayed", 500f);
		SaveManager newer = SaveManager.FromString(data.ToString());
		data.Add("stats-timePlayed", 0f);
		Assert.False(Save.MergeWith(SaveManager.FromString(data.ToString())));
		Assert.Equal(24, LifeManager.Instance.Lives);
		Assert.True(Save.MergeWith(newer));
		Assert.Equal(3, LifeManager.Instance.Lives);
	}
}
