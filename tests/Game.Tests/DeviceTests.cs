using System.Collections;
using MPInputData;
using UnityEngine;
using Xunit;

// The player's devices: the controller watchers that pause a level when the pad goes, the cheat keys that
// unlock all of the current profile, the pad's light bar in the colour of the world, and the pad's buttons
// and sticks read through their name tables.
public class DeviceTests
{
	static bool Paused()
	{
		return TestGame.Manager().IsPaused() && Host.Screen().Contains("PauseGUI");
	}

	static void AssertLightBar(int r, int g, int b)
	{
		Assert.Equal(new[] { r, g, b }, new[] { LightBar.red, LightBar.green, LightBar.blue });
	}

	// A pad input put under one of the scene's actions, as the scene's input tree holds it.
	static T Pad<T>(string action) where T : MPInput
	{
		MPInputAction parent = GameObject.Find("GUI/Input/PC/" + action).GetComponent<MPInputAction>();
		T input = Kit.Obj("Pad", parent.gameObject).AddComponent<T>();
		parent.inputs.Add(input);
		return input;
	}

	[Fact]
	public void ALostControllerPausesTheLevelOnceAndItsReturnLetsItGoOn()
	{
		TestGame.Level("ExWorld1_Lvl1");
		GameObject platform = GameObject.Find("Managers/Platform");
		XBOCtrlConnectionEvent watcher = platform.AddComponent<XBOCtrlConnectionEvent>();
		// The watchers whose device checks find nothing on this machine stay silent.
		platform.AddComponent<GamePadConnectionEvent>();
		platform.AddComponent<ProCtrlConnectionEvent>();
		platform.AddComponent<WiimoteConnectionEvent>();
		int lost = 0;
		int found = 0;
		MPAppEvents.OnMainControllerDisconnected += delegate { lost++; };
		MPAppEvents.OnMainControllerReconnected += delegate { found++; };
		Host.Wait(1.2f);
		Assert.Equal(0, lost + found);
		Assert.False(Paused());

		// The pad goes and stays away for several scans: one event, one pause.
		watcher.simulDisco = true;
		Host.Wait(2.5f);
		Assert.Equal(1, lost);
		Assert.True(Paused());

		watcher.simulDisco = false;
		Host.Wait(1.2f);
		Assert.Equal(new[] { 1, 1 }, new[] { lost, found });
		Assert.False(Paused());
	}

	[Fact]
	public void TheCheatUnlocksEveryLevelToyAndSecretOfTheCurrentProfileOnly()
	{
		// Start, then a new game on the second slot: its profile is the current one.
		TestGame.Boot();
		Host.Wait(6);
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Return);
		Host.Wait(0.5f);
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Return);
		Host.Wait(1);

		// World right pressed while world left is held.
		new GameObject("Cheats").AddComponent<CheatsMgr>();
		Input.SetKey(KeyCode.PageUp, true);
		Host.Press(KeyCode.PageDown);
		Input.SetKey(KeyCode.PageUp, false);
		Assert.Equal(100, StaticSave.GetCurrentProfile().GetPercentageFinished());
		Assert.True(AchievementService.IsUnlocked("Toy_W4_L4"));
		Assert.True(AchievementService.IsUnlocked("Secret_W4"));
		Assert.False(AchievementService.IsUnlocked("Toy_W1_L5"));

		// Saved: after a restart the second slot holds it all, the others are still empty.
		TestGame.Boot(true);
		Host.Wait(6);
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		Transform slots = GameObject.Find("GUI").transform.Find("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots");
		Assert.Equal("100%", slots.Find("Slot_2/Cont_txt/Total").GetComponent<tk2dTextMesh>().text);
		foreach (string slot in new[] { "Slot_1", "Slot_3", "Slot_4" })
			Assert.Equal("New game", slots.Find(slot + "/Cont_txt/Level").GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void ThePadsLightBarTakesTheColourOfTheLevelsWorldAndWhiteOnTheMainMenu()
	{
		// The last level's world has the fifth colour.
		TestGame.Level("ExWorld5_Lvl1");
		AssertLightBar(150, 50, 200);
		TestGame.Load("ExWorld3_Lvl2");
		AssertLightBar(255, 140, 0);

		Host.Press(KeyCode.Escape);
		Host.Click("GUI/Cont_Pause/Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Menu");
		Host.Click("GUI/Cont_PopUp/Bt_Choice1");
		Host.Wait(1.0f);
		Assert.Contains("MainMenuGUI (Cont_TitleScreen)", Host.Screen());
		AssertLightBar(255, 255, 255);
	}

	[Fact]
	public void TheFirstPadsStartButtonPausesTheLevelAndItsRightStickMovesTheView()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Pad<MPPadButtonInput>("Start").button = MP_XboxOne.Button.Start;
		MPPadAxisInput stick = Pad<MPPadAxisInput>("CamRight");
		stick.axis = MP_XboxOne.Axis.RS_H;
		stick.direction = AxisDirections.Right;
		Transform camera = Object.FindObjectOfType<GameCameraPC>().transform;
		Host.Wait(1.5f);
		float still = camera.position.x;

		// Inside the dead zone the view stays; pushed right, it looks right.
		Input.SetAxis("XBO_1_RS_H", 0.2f);
		Host.Wait(0.5f);
		Assert.Equal(still, camera.position.x, 1);
		Input.SetAxis("XBO_1_RS_H", 1.0f);
		Host.Wait(1.0f);
		Input.SetAxis("XBO_1_RS_H", 0.0f);
		Assert.True(camera.position.x > still + 10, "" + camera.position);

		// The second pad is the second player's: its Start does nothing here.
		Host.Press(KeyCode.Joystick2Button7);
		Assert.False(Paused());
		Host.Press(KeyCode.Joystick1Button7);
		Assert.True(Paused());

		// A PS pad's right trigger, the last axis of its table.
		Input.SetAxis("PS_1_R2", 0.5f);
		Assert.Equal(0.5f, MP_PS.GetAxisValue(MP_PS.Axis.R2, 1));
		Input.SetAxis("PS_1_R2", 0.0f);
	}

	[Fact]
	public void AStickHeldDownMovesTheMenuOneEntryAndOneMoreOnlyAfterComingBackFromItsDeadZone()
	{
		const string MENU = "GUI/Cont_TitleScreen/Cont_Menu_Principal/";
		TestGame.Boot();
		Host.Wait(6);
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		MPPadAxisInput stick = Pad<MPPadAxisInput>("Down");
		stick.axis = MP_XboxOne.Axis.LS_V;
		stick.direction = AxisDirections.Down;
		Assert.NotNull(GameObject.Find(MENU + "Cont_Continuer/NavBar"));

		// Pushed the other way, nothing; held down, one entry.
		Input.SetAxis("XBO_1_LS_V", 1.0f);
		Host.Frames(2);
		Input.SetAxis("XBO_1_LS_V", -1.0f);
		Host.Wait(0.5f);
		Assert.NotNull(GameObject.Find(MENU + "Cont_NouvellePartie/NavBar"));

		Input.SetAxis("XBO_1_LS_V", -0.2f);
		Host.Frames(1);
		Input.SetAxis("XBO_1_LS_V", -1.0f);
		Host.Frames(1);
		Input.SetAxis("XBO_1_LS_V", 0.0f);
		Assert.NotNull(GameObject.Find(MENU + "Cont_Options/NavBar"));
	}
}
