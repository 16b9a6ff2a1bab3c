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

	[Fact]
	public void AGuiManagerGivenNoTextManagerFindsOneForItsTexts()
	{
		TestGame.Boot();
		Host.Wait(6);
		// Started with no scene load before it, as the engine starts the first scene's objects.
		GameObject gui = new GameObject("GUI2");
		tk2dTextMesh text = Kit.Text(gui, "Txt_ClicToStart", "");
		gui.AddComponent<GUIManager>();
		Host.Frames(1);
		Assert.Equal("Click to start", text.text);
	}
}
