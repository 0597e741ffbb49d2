using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

/// <summary>Every fourth level the level-up dialog offers the rating widget; yes/yes opens the store page and saves the rating, no/yes opens the feedback form.</summary>
public class RatingTests {
	const string StorePage = "https://play.google.com/store/apps/details?id=com.examplestudio.gltch";
	const string FeedbackForm = "https://examplestudio.typeform.com/to/FORM_ID";

	/// <summary>Plays a round from a save at that experience and rating flag, touching the screen through the level-up dialog's unlock cards.</summary>
	static void LevelUpFrom(uint exp, bool rated) {
		Harness.Start();
		Core.Instance.SaveManager.Experience = exp;
		Core.Instance.SaveManager.HasRatedApp = rated;
		ExtrasRound.Play();
		for (int i = 0; i < 20; i++) {
			Program.Touch(1, 0f);
			Harness.Wait(0.5f);
		}
	}

	[Fact]
	public void YesYesOpensStorePageAndSavesRating() {
		LevelUpFrom(2895, false);	// 5 XP short of level 4
		Assert.Equal(4, ExpManager.Instance.Level);
		Assert.True(Engine.Find("RatingWidget").activeInHierarchy);
		Harness.Click("RateYesButton");
		Harness.Click("RateYesButton");
		Assert.Equal(StorePage, Application.OpenedURLs[^1]);
		Assert.Empty(Engine.Exceptions);
		Engine.Quit();
		Harness.Start(Harness.PrefsFolder);
		Assert.True(Core.Instance.SaveManager.HasRatedApp);
	}

	/// <summary>Each pair of answers, the widget shown afresh each time as the dialog shows it: no/yes opens the feedback form, yes/no and no/no only report; an answered widget takes no more answers.</summary>
	[Fact]
	public void EachPairOfAnswersEndsItsOwnWay() {
		LevelUpFrom(2895, false);
		GameObject widget = Engine.Find("RatingWidget");
		foreach ((string first, string second, string url, string evt) in new[] {
			("RateNoButton", "RateYesButton", FeedbackForm, "ui:button:negative-feedback"),
			("RateYesButton", "RateNoButton", null, "ui:button:no-rating"),
			("RateNoButton", "RateNoButton", null, "ui:button:no-feedback") }) {
			widget.SetActive(false);
			widget.SetActive(true);
			Harness.Wait(0.5f);
			Application.OpenedURLs.Clear();
			Harness.Click(first);
			Harness.Click(second);
			Harness.Click("RateYesButton");
			Assert.Equal(url == null ? new string[0] : new[] { url }, Application.OpenedURLs);
			Assert.Equal(evt, (string)GameAnalytics.Events.FindLast(e => e.Kind == "design" && e.Values.Length == 1).Values[0]);
		}
		Assert.False(Core.Instance.SaveManager.HasRatedApp);
	}

	/// <summary>The rating is not offered at a level that is not a multiple of four, nor once rated: the XP store button is offered instead.</summary>
	[Theory]
	[InlineData(5240u, false)]	// to level 6
	[InlineData(2895u, true)]	// to level 4, already rated
	public void NotOfferedOffTheFourthLevelOrOnceRated(uint exp, bool rated) {
		LevelUpFrom(exp, rated);
		Assert.True(UIManager.Instance.LevelUpModal.IsActive);
		Assert.False(Engine.Find("RatingWidget").activeInHierarchy);
		Assert.True(Harness.Get<UIWidget>("WantMoreXpButton").alpha > 0f);
	}
}
