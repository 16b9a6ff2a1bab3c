/*
 * Each test boots the game, drives it through Host with frames, waited seconds, key presses and
 * clicks on scene paths, then reads the live AudioSource objects and the saved PlayerPrefs.
 * Sources and Playing find the sources that AudioManager created, by name prefix or by the clip
 * they are playing, so the asserts check real volumes rather than stored settings. Load needs the
 * game to be running already, because it asserts that the scene has changed one frame after the
 * OnLoadScene notification. Only the restart test boots a second time with keepSaves true, so that
 * its settings are read back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Options (music, effects, volume) and the audio: the music of each scene, effects, jingles, pause.
public class AudioTests
{

	// Frames until the main menu's scene is loaded; a short music fade unless the fade is looked at.
	static void StartToMenus(bool keepSaves = false, bool shortFade = true)
	{
		TestGame.Boot(keepSaves);
		// With 0.5 s for the fade-out and 0.5 s for the fade-in, the waits of about 1.1 s used
		// later leave the new track at full volume.
		if (shortFade)
			Object.FindObjectOfType<AudioManager>().m_MusicFadeTime = 0.5f;
		while (Application.loadedLevelName != "Menus")
			Host.Frames(1);
	}

	// Boots to the main menu, presses start and picks Options.
	static void OpenOptions(bool keepSaves = false)
	{
		StartToMenus(keepSaves);
		// Return on the title prompt opens the main menu; its Options entry is then clicked by its
		// path under GUI.
		Host.Wait(2.0f);
		Host.Press(KeyCode.Return);
		Host.Wait(3.0f);
		Host.Click("GUI/Cont_TitleScreen/Cont_Menu_Principal/Cont_Options");
		Host.Wait(2.0f);
		Assert.True(Screen<OptionsGUI>().m_IsActive);
	}

	static void Load(string scene)
	{
		Hashtable data = new Hashtable();
		data.Add("scene", scene);
		// The scene name travels in the Hashtable under the key "scene"; the sender is whichever
		// AudioListener is found first.
		NotificationCenter.DefaultCenter.PostNotification(Object.FindObjectOfType<AudioListener>(), "OnLoadScene", data);
		Host.Frames(1);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	// The sources AudioManager made: "Music Source 0/1" and "FX Source 0..9".
	static List<AudioSource> Sources(string prefix)
	{
		List<AudioSource> list = new List<AudioSource>();
		// An empty prefix matches every source, which is how Playing searches both music and
		// effect sources.
		foreach (AudioSource source in (AudioSource[])Object.FindObjectsOfType(typeof(AudioSource)))
			if (source.name.StartsWith(prefix))
				list.Add(source);
		return list;
	}

	static AudioSource Playing(string clip)
	{
		// Gives null when no playing source has that clip, which the Null and NotNull asserts rely
		// on; if two sources play the same clip, the one returned follows FindObjectsOfType's
		// order.
		return Sources("").Find(s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	static T Screen<T>() where T : GUIScreen
	{
		// The true argument includes inactive children, so screens that are switched off are still
		// found and can be checked through m_IsActive or activeSelf.
		return GameObject.Find("GUI").GetComponentInChildren<T>(true);
	}

	static GameObject Options(string path)
	{
		return Screen<OptionsGUI>().transform.Find(path).gameObject;
	}

	static int LitBars()
	{
		int lit = 0;
		// Bars 1 to 5 each stand for 0.2 of volume, so a volume of 0.6 lights 3 of them.
		for (int i = 1; i <= 5; i++)
			if (Options("Cont_Sound/Cont_Volume/Cont_Volume/Cont_0" + i + "/" + i).activeSelf)
				lit++;
		return lit;
	}

	[Fact]
	public void OptionsSwitchMusicAndEffectsAtOnceAndCloseBackToTheMainMenu()
	{
		OpenOptions();
		AudioSource music = Playing("Music_Menus");
		Assert.Equal(1.0f, music.volume);

		// The music option is selected first, so Return switches it off; the saved flag and the
		// Off button change at once, with no wait.
		Host.Press(KeyCode.Return);
		Assert.Equal(0.0f, music.volume);
		Assert.Equal(0, PlayerPrefs.GetInt("MusicOn", 1));
		Assert.True(Options("Cont_Sound/Cont_Music/Bt_Off").activeSelf);
		Assert.False(Options("Cont_Sound/Cont_Music/Bt_On").activeSelf);

		// RightArrow moves the selection from music to effects.
		Host.Press(KeyCode.RightArrow);
		Host.Press(KeyCode.Return);
		Assert.Equal(0, PlayerPrefs.GetInt("FXOn", 1));
		Assert.All(Sources("FX Source"), s => Assert.Equal(0.0f, s.volume));
		Assert.True(Options("Cont_Sound/Cont_FX/Bt_Off").activeSelf);
		Host.Click("GUI/Cont_Options/Cont_Sound/Cont_FX");
		Assert.All(Sources("FX Source"), s => Assert.Equal(1.0f, s.volume));
		Host.Click("GUI/Cont_Options/Cont_Sound/Cont_Music");
		Assert.Equal(1.0f, music.volume);
		// A second click switches the music off again, so it is expected to stay at 0 after Escape
		// closes the screen.
		Host.Click("GUI/Cont_Options/Cont_Sound/Cont_Music");

		Host.Press(KeyCode.Escape);
		Host.Wait(2.0f);
		Assert.False(Screen<OptionsGUI>().gameObject.activeSelf);
		Assert.True(Screen<MainMenuGUI>().m_IsActive);
		Assert.Equal(0.0f, music.volume);
	}

	[Fact]
	public void VolumeStepsReachEverySourceAndLightTheBars()
	{
		OpenOptions();
		AudioSource music = Playing("Music_Menus");
		// Two RightArrows reach the volume row, which starts full at the default volume of 1.
		Host.Press(KeyCode.RightArrow);
		Host.Press(KeyCode.RightArrow);
		Assert.Equal(5, LitBars());

		// Six DownArrow presses: Max(step, 0) * 0.2 gives 0.8, 0.6, 0.4, 0.2, 0 and then 0 again,
		// because the last press at zero does not go below it. The precision of 4 decimals allows
		// for 0.2 steps that are not exact floats.
		for (int step = 4; step >= -1; step--)
		{
			Host.Press(KeyCode.DownArrow);
			float volume = Mathf.Max(step, 0) * 0.2f;
			Assert.Equal(volume, music.volume, 4);
			Assert.All(Sources("FX Source"), s => Assert.Equal(volume, s.volume, 4));
			Assert.Equal(Mathf.Max(step, 0), LitBars());
		}
		// Six UpArrow presses give 0.2 up to 1.0; the sixth press stays at 1.0.
		for (int step = 1; step <= 6; step++)
		{
			Host.Press(KeyCode.UpArrow);
			Assert.Equal(Mathf.Min(step, 5) * 0.2f, music.volume, 4);
			Assert.Equal(Mathf.Min(step, 5), LitBars());
		}

		// A click on a bar sets the volume to that bar directly: bar 2 gives 0.4.
		Host.Click("GUI/Cont_Options/Cont_Sound/Cont_Volume/Cont_Volume/Cont_02");
		Assert.Equal(0.4f, music.volume, 4);
		Assert.Equal(2, LitBars());

		// Validate on the volume steps up and wraps from full to silent.
		Host.Click("GUI/Cont_Options/Cont_Sound/Cont_Volume/Cont_Volume/Cont_05");
		// Bar 5 first sets the volume to 1.0, so the next Return wraps it to 0 and the one after
		// that gives 0.2.
		Host.Press(KeyCode.Return);
		Assert.Equal(0.0f, music.volume);
		Assert.Equal(0, LitBars());
		Host.Press(KeyCode.Return);
		Assert.Equal(0.2f, music.volume, 4);
	}

	[Fact]
	public void SettingsAreKeptAndThereAfterARestart()
	{
		OpenOptions();
		// Right then Return switches the effects off; Right again moves to volume, and two
		// DownArrows take it from 1.0 to 0.6 before Escape closes the screen.
		Host.Press(KeyCode.RightArrow);
		Host.Press(KeyCode.Return);
		Host.Press(KeyCode.RightArrow);
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Escape);
		Host.Wait(2.0f);

		// The second boot keeps the saves, so the music on, the effects off and the 0.6 volume all
		// come back.
		OpenOptions(true);
		Assert.True(Options("Cont_Sound/Cont_Music/Bt_On").activeSelf);
		Assert.True(Options("Cont_Sound/Cont_FX/Bt_Off").activeSelf);
		Assert.Equal(3, LitBars());
		Assert.Equal(0.6f, Playing("Music_Menus").volume, 4);
		// With the effects off, a new effect plays at volume 0.
		SoundHelper.PlayFXSound(Screen<MainMenuGUI>(), SoundType.FXSoundType.FX_GUI_GO);
		Assert.Equal(0.0f, Playing("FX_GUI_GO").volume);
	}

	[Fact]
	public void OptionsOpenedFromPauseCloseBackToPause()
	{
		StartToMenus();
		Load("ExWorld1_Lvl1");
		Host.Wait(1.0f);
		Host.Press(KeyCode.P);
		Host.Wait(1.0f);
		PauseGUI pause = Screen<PauseGUI>();
		Assert.True(pause.m_IsActive);
		Host.Click("GUI/Cont_Pause/Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Options");
		Host.Wait(2.0f);
		Assert.True(Screen<OptionsGUI>().m_IsActive);
		Assert.False(pause.m_IsActive);

		// Options opened from the pause menu still save their changes; Back then returns to the
		// pause menu, not to the main menu.
		Host.Press(KeyCode.Return);
		Assert.Equal(0.0f, Playing("Music_World1").volume);
		Host.Click("GUI/Cont_Options/Cont_Back");
		Host.Wait(2.0f);
		Assert.False(Screen<OptionsGUI>().gameObject.activeSelf);
		Assert.True(pause.m_IsActive);
		Assert.Equal(0, PlayerPrefs.GetInt("MusicOn", 1));
	}

	[Fact]
	public void TheMenusAndEachLevelPlayTheirMusicWithACrossfade()
	{
		TestGame.Boot();
		Host.Frames(1);
		// Right after the boot, before the menus load, no music source is playing yet.
		Assert.Empty(Sources("Music Source").FindAll(s => s.isPlaying));

		// In the menus: the source before fades out for 5 s, then the menu music fades in for 5 s.
		StartToMenus(false, false);
		AudioSource menus = Playing("Music_Menus");
		Assert.True(menus.loop);
		// At 4.9 s the fade-out is still running, so the menu music is still silent.
		Host.Wait(4.9f);
		Assert.Equal(0.0f, menus.volume);
		// 4.9 + 2.6 = 7.5 s, which is 2.5 s into the 5 s fade-in, so the volume is about 0.5.
		Host.Wait(2.6f);
		Assert.InRange(menus.volume, 0.45f, 0.55f);
		// At 10.1 s the fade-in is over.
		Host.Wait(2.6f);
		Assert.Equal(1.0f, menus.volume);

		// A level's track comes from its build index: (world - 1) * 5 + level.
		Load("ExWorld2_Lvl3");
		AudioSource world = Playing("Music_World2");
		Assert.Equal(0.0f, world.volume);
		// 2.5 s into the menu music's 5 s fade-out, the menu music is at about 0.5 and the new
		// track is still silent.
		Host.Wait(2.5f);
		Assert.InRange(menus.volume, 0.45f, 0.55f);
		Assert.Equal(0.0f, world.volume);
		// At 7.5 s the menu source has stopped and the world track is halfway through its fade-in.
		Host.Wait(5.0f);
		Assert.False(menus.isPlaying);
		Assert.InRange(world.volume, 0.45f, 0.55f);
		Host.Wait(2.6f);
		Assert.Equal(1.0f, world.volume);

		// The same track plays on through the next level of the world.
		Load("ExWorld2_Lvl4");
		// The same source keeps playing: the track is neither restarted nor faded.
		Assert.Same(world, Playing("Music_World2"));
		Host.Wait(1.0f);
		Assert.Equal(1.0f, world.volume);

		// A change during the fade-out: the track still silent stays so. One during the fade-in: the
		// new track waits for the fade-out, and the old one fades from where it was.
		Load("ExWorld3_Lvl1");
		Host.Wait(1.0f);
		Load("ExWorld1_Lvl1");
		Host.Wait(1.0f);
		Assert.Equal(0.0f, Playing("Music_World3").volume);
		Host.Wait(4.5f);
		AudioSource first = Playing("Music_World1");
		Assert.InRange(first.volume, 0.05f, 0.15f);
		Load("ExWorld2_Lvl3");
		Host.Wait(1.0f);
		Assert.Equal(0.0f, Playing("Music_World2").volume);
		Assert.InRange(first.volume, 0.0f, 0.15f);

		Load("ExWorld2_Lvl5");
		// Level 5 of a world gets the boss track, and world 5 is expected to play the first
		// world's track.
		Assert.NotNull(Playing("Music_Boss"));
		Load("ExWorld4_Lvl1");
		Assert.NotNull(Playing("Music_World4"));
		Load("ExWorld5_Lvl1");
		Assert.NotNull(Playing("Music_World1"));
		Load("Menus");
		Assert.NotNull(Playing("Music_Menus"));
	}

	[Fact]
	public void ACutscenePlaysItsMusicThroughOnPlayMusic()
	{
		StartToMenus();
		Load("ExWorld1_Lvl1");
		// 1.1 s covers the 0.5 s fade-out and the 0.5 s fade-in, so the level's track is at full
		// volume.
		Host.Wait(1.1f);
		AudioSource world = Playing("Music_World1");

		GameObject managers = GameObject.Find("Managers/GameManager");
		PlayMusic step = new GameObject("PlayMusic").AddComponent<PlayMusic>();
		step.m_Target = managers.AddComponent<CutsceneEventHandler>();
		// Music ID 3 is expected to play Music_World3, fading in from 0 like a scene change.
		step.m_MusicID = 3;
		step.FireEvent();
		AudioSource cutscene = Playing("Music_World3");
		Assert.Equal(0.0f, cutscene.volume);
		Host.Wait(1.1f);
		Assert.False(world.isPlaying);
		Assert.Equal(1.0f, cutscene.volume);
	}

	[Fact]
	public void EffectsPlayThroughSoundHelperAndStopBySender()
	{
		StartToMenus();
		MainMenuGUI menu = Screen<MainMenuGUI>();
		OptionsGUI options = Screen<OptionsGUI>();

		SoundHelper.PlayFXSound(menu, SoundType.FXSoundType.FX_GUI_GO);
		// The third argument makes the effect loop.
		SoundHelper.PlayFXSound(menu, SoundType.FXSoundType.FX_GUI_CHOICE, true);
		AudioSource go = Playing("FX_GUI_GO");
		Assert.False(go.loop);
		Assert.True(Playing("FX_GUI_CHOICE").loop);

		// A plain effect ends with its clip; a looping one plays on.
		Host.Wait(2.5f);
		Assert.False(go.isPlaying);
		Assert.NotNull(Playing("FX_GUI_CHOICE"));

		// StopFXSound stops only the sounds the given sender started: the menu's looping choice
		// sound stops, while the options screen's sound plays on.
		SoundHelper.PlayFXSound(options, SoundType.FXSoundType.FX_GUI_GO, true);
		SoundHelper.StopFXSound(menu);
		Assert.Null(Playing("FX_GUI_CHOICE"));
		Assert.NotNull(Playing("FX_GUI_GO"));
	}

	[Fact]
	public void AJingleDucksTheMusicAndEffectsAndGivesThemBack()
	{
		StartToMenus();
		Load("ExWorld1_Lvl1");
		Host.Wait(1.1f);
		AudioSource music = Playing("Music_World1");
		MainMenuGUI menu = Screen<MainMenuGUI>();
		SoundHelper.PlayFXSound(menu, SoundType.FXSoundType.FX_GUI_CHOICE, true);
		AudioSource effect = Playing("FX_GUI_CHOICE");

		SoundHelper.PlayJingle(Screen<OptionsGUI>(), SoundType.FXSoundType.FX_GUI_CONGRATULATIONS);
		AudioSource jingle = Playing("FX_GUI_CONGRATULATIONS");
		// The jingle plays at full volume, while the music and the effects already playing drop to
		// 0.3.
		Assert.Equal(1.0f, jingle.volume);
		Assert.Equal(0.3f, music.volume, 4);
		Assert.Equal(0.3f, effect.volume, 4);
		SoundHelper.PlayFXSound(menu, SoundType.FXSoundType.FX_GUI_GO);
		Assert.Equal(0.3f, Playing("FX_GUI_GO").volume, 4);
		// An effect played while the jingle lasts gets the ducked 0.3, unless it goes through
		// PlayFXSoundByPassJingle.
		SoundHelper.PlayFXSoundByPassJingle(menu, SoundType.FXSoundType.FX_GUI_CLOSE);
		Assert.Equal(1.0f, Playing("FX_GUI_CLOSE").volume);
		// A second jingle leaves the first at full volume.
		SoundHelper.PlayJingle(menu, SoundType.FXSoundType.FX_GUI_OBJECT_OBTENTION);
		Assert.Equal(1.0f, jingle.volume);

		// Paused with the game, the jingle keeps the music down; it ends, and the volumes come back.
		Host.Press(KeyCode.P);
		// Three seconds of pause neither end the jingle nor give the music back.
		Host.Wait(3.0f);
		Assert.Equal(0.3f, music.volume, 4);
		Host.Press(KeyCode.P);
		Assert.True(jingle.isPlaying);
		Host.Wait(2.5f);
		Assert.False(jingle.isPlaying);
		Assert.Equal(1.0f, music.volume);
		Assert.Equal(1.0f, effect.volume);

		// A jingle stopped by its sender, or cut by the next level, gives the music back too.
		SoundHelper.PlayJingle(menu, SoundType.FXSoundType.FX_GUI_OBJECT_OBTENTION);
		Assert.Equal(0.3f, music.volume, 4);
		SoundHelper.StopJingle(menu);
		// After StopJingle, the volumes come back within one frame.
		Host.Frames(1);
		Assert.Equal(1.0f, music.volume);
		SoundHelper.PlayJingle(menu, SoundType.FXSoundType.FX_GUI_CONGRATULATIONS);
		// Loading the next level of the same world keeps the same music source, and it is back to
		// full volume.
		Load("ExWorld1_Lvl2");
		Host.Wait(1.0f);
		Assert.Same(music, Playing("Music_World1"));
		Assert.Equal(1.0f, music.volume);
	}

	[Fact]
	public void EffectsPauseWithTheGameAndStopWhenALevelEndsOrASceneLoads()
	{
		StartToMenus();
		Load("ExWorld1_Lvl1");
		Host.Wait(1.0f);
		MainMenuGUI menu = Screen<MainMenuGUI>();
		SoundHelper.PlayFXSound(menu, SoundType.FXSoundType.FX_GUI_CHOICE, true);
		AudioSource effect = Playing("FX_GUI_CHOICE");

		// The pause menu's own sounds take other sources; the paused effect comes back when the pause closes.
		Host.Press(KeyCode.P);
		// Pausing stops the looping effect; the arrows in the pause menu play their own choice
		// sound on another source.
		Assert.False(effect.isPlaying);
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.DownArrow);
		Assert.NotNull(Playing("FX_GUI_CHOICE"));
		Assert.NotSame(effect, Playing("FX_GUI_CHOICE"));
		Host.Press(KeyCode.P);
		Assert.True(effect.isPlaying);
		Assert.Equal("FX_GUI_CHOICE", effect.clip.name);

		// OnLevelFinished stops every effect source, looping ones included.
		NotificationCenter.DefaultCenter.PostNotification(menu, "OnLevelFinished");
		Assert.Empty(Sources("FX Source").FindAll(s => s.isPlaying));

		SoundHelper.PlayFXSound(menu, SoundType.FXSoundType.FX_GUI_CHOICE, true);
		Load("Menus");
		Assert.Empty(Sources("FX Source").FindAll(s => s.isPlaying));
	}

	[Fact]
	public void VolumesAreTheMasterVolumeTimesTheOnFlags()
	{
		TestGame.Boot();
		Assert.Equal(1.0f, StaticSave.GetMusicVolume());
		Assert.Equal(1.0f, StaticSave.GetFXVolume());

		// Each getter is expected to return the master volume times its on flag: at 0.4 with the
		// music off, the music gives 0 and the effects give 0.4.
		StaticSave.SetVolume(0.4f);
		StaticSave.SetMusicOn(0);
		Assert.Equal(0.0f, StaticSave.GetMusicVolume());
		Assert.Equal(0.4f, StaticSave.GetFXVolume());
		StaticSave.SetMusicOn(1);
		StaticSave.SetFXOn(0);
		Assert.Equal(0.4f, StaticSave.GetMusicVolume());
		Assert.Equal(0.0f, StaticSave.GetFXVolume());
	}
}
