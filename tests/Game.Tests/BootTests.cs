using UnityEngine;
using Xunit;

// The start: the first scene's splash, then the main menu's title and its press-start prompt.
public class BootTests
{
	[Fact]
	public void BootGoesFromTheSplashScreenToTheMainMenuPrompt()
	{
		TestGame.Boot();
		Recorder loads = Recorder.Observe("OnLoadScene");
		Object.DontDestroyOnLoad(loads);
		Host.Frames(1);
		Assert.Contains("SplashScreenGUI", Host.Screen());

		Host.Wait(3.5f);
		Assert.Equal("SplashScreen", Application.loadedLevelName);

		Host.Wait(2.5f);
		Assert.Equal("Menus", Application.loadedLevelName);
		string screen = Host.Screen();
		Assert.DoesNotContain("SplashScreenGUI", screen);
		Assert.Contains("MainMenuGUI (Cont_TitleScreen)", screen);
		Assert.Contains("[Title]", screen);
		Assert.Contains("Txt_ClicToStart: Click to start", screen);

		Host.Wait(5.0f);
		Assert.Single(loads.m_Received);
	}
}
