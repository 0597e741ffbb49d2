using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The scene loads in the order its scripts need and the home menu shows.</summary>
public class StartTests {
	[Fact]
	public void StartShowsHomeMenuWithMusicAndRefreshedValues() {
		Harness.Start();
		Assert.Empty(Engine.Exceptions);
		Assert.NotNull(Core.Instance.SaveManager);
		Assert.True(Engine.Find("HomeScreen").activeInHierarchy);
		Assert.False(Engine.Find("InGame").activeInHierarchy);
		Assert.Contains(FMOD_StudioSystem.instance.EventsAt("event:/mus/music"), e => e.state == FMOD.Studio.PLAYBACK_STATE.PLAYING);
		Assert.Equal("0", Harness.Get<UILabel>("InfiniteHighscore").text);
		Assert.Equal("0 / 32", Harness.Get<UILabel>("LevelsCompleted").text);
	}
}
