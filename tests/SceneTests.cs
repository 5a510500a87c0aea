/*
 * Checks that the splash scene stays loaded for 140 frames, then has switched to Katalog by 160.
 */
using UnityEngine;
using Xunit;

public class SceneTests {
	[Fact]
	public void SplashLoadsKatalogAfterThreeSeconds() {
		Host.Load("SplashScene");
		Host.Frames(140);
		Assert.Equal("SplashScene", Application.loadedLevelName);
		// The 20 further frames bring the total to 160.
		Host.Frames(20);
		Assert.Equal("Katalog", Application.loadedLevelName);
		Assert.NotNull(Player.Find("ObjectController"));
	}
}
