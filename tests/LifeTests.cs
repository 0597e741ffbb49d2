using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A round uses a life; at four or fewer a refill is timed, counted down and given; with no lives Play shows the out-of-lives dialog.</summary>
public class LifeTests {
	[Fact]
	public void RoundUsesALifeLowLivesRefillAndNoLivesShowsTheDialog() {
		Harness.Start();
		Harness.Click("ForceNoLivesButton");
		Harness.Click("GameModesButton");
		Harness.Wait(1);
		Harness.Click("PlayButton");
		Assert.True(UIManager.Instance.OutOfLivesModal.IsActive);
		Assert.False(UIManager.Instance.IsInGame);

		for (int i = 0; i < 5; i++) Harness.Click("ForceLivesUpButton");
		Assert.Null(LifeManager.LivesRefillTime);	// above four: no refill
		Harness.Click("PlayButton");
		Harness.Wait(1);
		Harness.Key(KeyCode.LeftArrow);
		Harness.WaitUntil(() => GameManager.Instance.Player.IsDead, 90f);
		Assert.Equal(4, LifeManager.Instance.Lives);
		Assert.InRange((LifeManager.LivesRefillTime.Value - DateTime.Now).TotalMinutes, 9.9, 14);
		Harness.Wait(3);
		Harness.Click("MissionLogButton");
		Harness.Wait(1.5f);
		Assert.Matches("^10 MORE IN (09|1[0-4]):[0-5][0-9]$", Harness.Get<UILabel>("LivesMoreIn").text);

		LifeManager.LivesRefillTime = DateTime.Now.AddSeconds(-1);	// the wait has passed
		Harness.Wait(1.5f);
		Assert.Equal(14, LifeManager.Instance.Lives);
		Assert.Null(LifeManager.LivesRefillTime);
		Assert.Equal("14", Harness.Get<UILabel>("LivesText").text);
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(-1, 13)]	// passed while the game was closed: refilled on start
	[InlineData(5, 3)]	// still to come: kept
	public void SavedRefillTimeRefillsOnceItPasses(int minutes, int lives) {
		Harness.Start();
		LifeManager.Instance.Lives = 3;
		Core.Instance.SaveManager.TimeOfLivesRefill = DateTime.Now.AddMinutes(minutes);
		Engine.Quit();
		Harness.Start(Harness.PrefsFolder);
		Harness.Wait(1.5f);
		Assert.Equal(lives, LifeManager.Instance.Lives);
		Assert.Equal(lives == 3, LifeManager.LivesRefillTime.HasValue);
	}

	[Fact]
	public void CounterClosedMidPulsePulsesAgainAndLetsGoWhenDestroyed() {
		Harness.Start();
		ModalDialog bugList = UIManager.Instance.BugListModal;
		LifeCounterWidget counter = Harness.Get<LifeCounterWidget>("LifeCounter");
		Harness.Wait(1f);	// past the sign-in dialog
		bugList.Show();
		Harness.Wait(1f);
		Harness.Click("ForceLivesUpButton");
		Harness.Wait(0.1f);
		bugList.Hide();	// closed while the pulse still runs
		bugList.Show();
		Harness.Wait(1f);
		Harness.Click("ForceLivesUpButton");
		Harness.Wait(0.1f);
		Assert.True(counter.transform.localScale.x > 1.01f);	// pulsing again
		Harness.Wait(1.5f);
		Assert.InRange(counter.transform.localScale.x, 1f, 1.01f);	// the pulse ran its course

		Object.Destroy(counter.gameObject);
		Engine.Step();
		Assert.False(Harness.Subscribed(typeof(LifeManager), "OnLivesChanged", counter));
	}
}
