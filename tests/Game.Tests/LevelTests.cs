using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A level as the game loads it: the player walks by keys and by clicks on its grid, uses an interaction
// from its icon, reaches checkpoints and the end door, finds a toy or a secret room, with the game camera
// following; then the rules those rest on.
public class LevelTests
{
	const string DOOR = "Board/Floor0/Decor/Door_End";

	// The program started as a player starts it, to the main menu and past its title; the saves loaded.
	static void Start(bool keepSaves)
	{
		TestGame.Boot(keepSaves);
		Host.Wait(6.0f);
		Host.Press(KeyCode.Return);
		Host.Wait(1.0f);
	}

	// The profile as the program finds it when started again.
	static Profile SavedProfile()
	{
		Start(true);
		return StaticSave.GetCurrentProfile();
	}

	// The program started, then the level loaded as the game asks for it; its objects have started.
	static MovingObject Level(string scene)
	{
		Start(false);
		TestGame.Load(scene);
		return GameObject.Find("Perso").GetComponent<MovingObject>();
	}

	static void Hold(float seconds, params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
			Input.SetKey(key, true);
		Host.Wait(seconds);
		foreach (KeyCode key in keys)
			Input.SetKey(key, false);
		Host.Frames(1);
	}

	// The player put somewhere, and the camera given the time to come over him.
	static void Put(MovingObject perso, float x, float y)
	{
		perso.transform.position = new Vector3(x, y, perso.transform.position.z);
		Host.Wait(2.0f);
	}

	// An object of the floor the player can walk to and use; its click target is a child box.
	static GameObject Interactive(string name, Vector3 position, Vector3 interactivePosition)
	{
		GameObject go = Kit.Path(GameObject.Find("Board"), "Floor0/Decor/" + name);
		go.transform.position = position;
		go.AddComponent<MeshRenderer>();
		Kit.Obj("Zone", go).AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
		go.AddComponent<InteractiveObject>().m_InteractivePosition = interactivePosition;
		return go;
	}

	// A zone of the floor the player walks into.
	static T Trigger<T>(string name, Vector3 position) where T : TriggerBase
	{
		GameObject go = Kit.Path(GameObject.Find("Board"), "Floor0/Triggers/" + name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
		return go.AddComponent<T>();
	}

	// What a guard that caught the player does, then the game over screen's retry.
	static void GameOverThenRetry()
	{
		NotificationCenter.DefaultCenter.PostNotification(null, "OnPauseGame");
		Hashtable data = new Hashtable();
		data.Add("screenID", GUIManager.GUIType.GameOverGUI);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnDisplayScreen", data);
		Host.Wait(1.5f);
		Host.Press(KeyCode.Return);
		Host.Wait(1.5f);
	}

	[Fact]
	public void ArrowKeysWalkThePlayerAtHisSpeedAndHeStandsWhenTheyAreReleased()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		Vector3 start = perso.transform.position;
		Assert.Equal("Stand-01_000", TestGame.Clip(perso));

		Input.SetKey(KeyCode.LeftArrow, true);
		Host.Wait(0.5f);
		Assert.True(perso.IsMoving());
		Assert.Equal("Run_090", TestGame.Clip(perso));
		Input.SetKey(KeyCode.LeftArrow, false);
		Host.Frames(2);

		Assert.Equal("Stand-01_000", TestGame.Clip(perso));
		Assert.False(perso.IsMoving());
		Assert.InRange(start.x - perso.transform.position.x, 95.0f, 105.0f);
		Assert.Equal(start.y, perso.transform.position.y);
		Grid grid = perso.GetGrid();
		Assert.Equal(grid.WorldToGrid(perso.transform.position), (Vector2)grid.m_PlayerPosition);
	}

	[Fact]
	public void StepsIntoAWallOrOffTheGridAreRefusedAndAWallIsSlidAlong()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		Vector3 start = perso.transform.position;
		Assert.False(perso.MoveNoPath(new Vector2(256, 160)));
		Assert.Equal(start, perso.transform.position);
		Assert.True(perso.MoveNoPath(new Vector2(400, 300)));
		Assert.NotEqual(start, perso.transform.position);

		// Down onto the top of Wall_02 (y 144 to 176): he slides along it and stays out.
		Put(perso, 256, 224);
		Hold(0.5f, KeyCode.DownArrow);
		Assert.InRange(perso.transform.position.y, 176.0f, 192.0f);
		Assert.True(perso.transform.position.x > 256);

		// Left against the edge of the grid (its first cell reaches a cell's width out): he goes no further.
		Put(perso, 40, 400);
		Assert.False(perso.MoveNoPath(new Vector2(-40, 400)));
		Hold(1.0f, KeyCode.LeftArrow);
		Assert.InRange(perso.transform.position.x, -32.0f, -16.0f);
		Assert.False(perso.GetGrid().m_ColliderGrid.PointInsideCollider(perso.transform.position));
	}

	[Fact]
	public void AClickOnAnObjectWalksThePlayerAroundTheWallToItWithTheCursorShown()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		Interactive("Crate", new Vector3(960, 384, 0), new Vector3(0, -48, 0));
		Host.Frames(1);
		GameObject cursor = GameObject.Find("Board/Floor0/PlayerLayer").transform.Find("Cursor").gameObject;

		Assert.True(Host.Click("Board/Floor0/Decor/Crate/Zone"));
		Assert.True(perso.IsMoving());
		Assert.True(cursor.activeSelf);
		Assert.Equal(new Vector2(960, 336), (Vector2)cursor.transform.position);

		bool roundTheWall = false;
		for (int i = 0; i < 600 && perso.IsMoving(); i++)
		{
			Host.Frames(1);
			Vector3 p = perso.transform.position;
			Assert.False(perso.GetGrid().m_ColliderGrid.PointInsideCollider(p));
			if (p.x > 784 && p.x < 816)
				roundTheWall |= p.y > 608 || p.y < 160;
		}
		Assert.True(roundTheWall);
		Assert.Equal(new Vector2(960, 336), (Vector2)perso.transform.position);
		Assert.False(cursor.activeSelf);
		Assert.Equal("Stand-01_000", TestGame.Clip(perso));
	}

	[Fact]
	public void TheIconOfAnInteractionShowsNearItAndValidateOrAClickOnItActivatesIt()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		GameObject machine = Interactive("Distributor", new Vector3(416, 352, 0), new Vector3(64, 0, 0));
		machine.AddComponent<DistributorInteraction>().m_PushMovement = new Vector3(-32, 0, 0);
		Host.Frames(2);
		GameObject icon = machine.transform.Find("Pop_Action").gameObject;
		Assert.True(icon.activeSelf);

		Host.Press(KeyCode.Return);
		Assert.False(icon.activeSelf);
		Assert.Equal("Push_000", TestGame.Clip(perso));
		Assert.False(perso.CanMove());
		Host.Wait(1.0f);
		Assert.Equal(384.0f, machine.transform.position.x);
		Assert.True(perso.CanMove());
		Assert.True(icon.activeSelf);

		Assert.True(Host.Click("Board/Floor0/Decor/Distributor/Pop_Action"));
		Host.Wait(1.0f);
		Assert.Equal(352.0f, machine.transform.position.x);
		// Pushed as often as it may be: its icon does not come back.
		Host.Wait(0.5f);
		Assert.False(icon.activeSelf);
	}

	[Fact]
	public void TheRetryAfterAGameOverStartsFromTheCheckpointReachedWithWhatCameBeforeIt()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		CheckPointTrigger checkpoint = Trigger<CheckPointTrigger>("CheckPoint", new Vector3(416, 352, 0));
		checkpoint.m_PlayerPosition = new Vector3(352, 352, 0);
		GameManager game = (GameManager)Object.FindObjectOfType(typeof(GameManager));
		Inventory inventory = (Inventory)Object.FindObjectOfType(typeof(Inventory));
		Recorder heard = Recorder.Observe("OnCheckPoint", "OnGamePreReset", "OnGameResetToPreviousState", "OnGameResetToInitialState");
		TestGame.Give("Inv_Card");

		Hold(0.5f, KeyCode.LeftArrow);
		Assert.True(game.CheckPointTriggered());
		TestGame.Give("Inv_Coffee");
		Hold(1.0f, KeyCode.LeftArrow, KeyCode.DownArrow);
		GameOverThenRetry();
		Assert.Equal(new List<string> { "OnCheckPoint", "OnGamePreReset", "OnGameResetToPreviousState" }, heard.m_Names);
		Assert.Equal(new Vector2(352, 352), (Vector2)perso.transform.position);
		Assert.Equal("Stand-01_000", TestGame.Clip(perso));
		Assert.False(game.IsPaused());
		// What came before the checkpoint stays, what came after goes.
		Assert.Equal("Inv_Card", inventory.GetItem(0).m_Name);
		Assert.Equal("None", inventory.GetItem(1).m_Name);
	}

	[Fact]
	public void TheEndDoorFinishesTheLevelSavesItAndTheLevelSelectionShowsTheNextLevel()
	{
		MovingObject perso = Level("ExWorld1_Lvl2");
		// The level gives a newspaper and two donuts.
		Assert.Equal(2, ((Inventory)Object.FindObjectOfType(typeof(Inventory))).GetItem(1).m_Count);
		Recorder heard = Recorder.Observe("OnLevelFinished", "OnSetLevelSelectionParameters");
		GameObject door = GameObject.Find(DOOR);
		Vector3 point = door.GetComponent<InteractiveObject>().GetInteractivePoint();

		Put(perso, point.x, point.y);
		Assert.Equal(new List<string> { "OnLevelFinished", "OnSetLevelSelectionParameters" }, heard.m_Names);
		Assert.Equal(0, heard.m_Data[1]["world"]);
		Assert.Equal(2, heard.m_Data[1]["level"]);
		Assert.False(door.GetComponent<Renderer>().enabled);
		Assert.True(door.transform.Find("Door_Opened").gameObject.activeSelf);
		Assert.True(StaticSave.GetCurrentProfile().IsLevelUnlocked(0, 2));

		// Coming out and in again changes nothing; the game stays paused.
		Put(perso, point.x, point.y + 100);
		Put(perso, point.x, point.y);
		Assert.Equal(2, heard.m_Names.Count);
		Assert.True(((GameManager)Object.FindObjectOfType(typeof(GameManager))).IsPaused());
		Assert.Contains("LevelSelectionGUI", Host.Screen());

		Assert.True(SavedProfile().IsLevelUnlocked(0, 2));
	}

	[Fact]
	public void AfterTheEndDoorComeTheNextLevelTheNextWorldTheTrialsEndOrTheEnding()
	{
		Start(false);
		Recorder heard = Recorder.Observe("OnSetLevelSelectionParameters", "OnSetMenuState", "OnLoadScene");
		Object.DontDestroyOnLoad(heard);
		foreach (string scene in new string[] { "ExWorld1_Lvl3", "ExWorld2_Lvl5", "ExWorld1_Lvl5", "ExWorld4_Lvl5" })
		{
			TestGame.Load(scene);
			heard.m_Names.Clear();
			heard.m_Data.Clear();
			GameObject.Find("Perso").transform.position = GameObject.Find(DOOR).GetComponent<InteractiveObject>().GetInteractivePoint();
			Host.Wait(3.0f);

			if (scene == "ExWorld1_Lvl5")
			{
				Assert.Equal(MenuScheduler.MenuState.UnlockScreen, heard.m_Data[0]["state"]);
				Assert.Equal("Menus", Application.loadedLevelName);
			}
			else if (scene == "ExWorld4_Lvl5")
				Assert.Equal("ExWorld5_Lvl1", Application.loadedLevelName);
			else
			{
				Assert.Equal(new List<string> { "OnSetLevelSelectionParameters" }, heard.m_Names);
				Assert.Equal(scene == "ExWorld1_Lvl3" ? 0 : 2, heard.m_Data[0]["world"]);
				Assert.Equal(scene == "ExWorld1_Lvl3" ? 3 : 0, heard.m_Data[0]["level"]);
				Assert.Equal(scene, Application.loadedLevelName);
			}
		}
	}

	[Fact]
	public void AToyFoundIsKeptInTheProfileAtOnceAndASecretRoomPlaysItsJingleOnce()
	{
		MovingObject perso = Level("ExWorld2_Lvl3");
		Trigger<SecretRoomTrigger>("SecretRoom", new Vector3(416, 352, 0));
		Recorder heard = Recorder.Observe("OnPlayJingle");

		GameObject toy = GameObject.Find("Board/Floor0/Decor/Toy");
		Put(perso, toy.transform.position.x, toy.transform.position.y);
		Assert.False(toy.activeSelf);
		Assert.True(StaticSave.GetCurrentProfile().IsToyFound(2, 3));
		Put(perso, 480, 352);

		Hold(0.5f, KeyCode.LeftArrow);
		Put(perso, 480, 352);
		Hold(0.5f, KeyCode.LeftArrow);
		Assert.Single(heard.m_Names);
		Assert.Equal(SoundType.FXSoundType.FX_IG_SECRET_ROOM, heard.m_Data[0]["soundType"]);

		Assert.True(SavedProfile().IsToyFound(2, 3));
		// Found, it is gone from the level.
		TestGame.Load("ExWorld2_Lvl3");
		Assert.Null(GameObject.Find("Board/Floor0/Decor/Toy"));
	}

	// The view centred on the player, within the few units the camera lets be (its rounding keeps it up to
	// 9 units behind on each axis after a way down or left).
	static void Centred(GameCameraPC camera, MovingObject perso)
	{
		Vector2 centre = (Vector2)camera.transform.position + camera.GetScaledResolution() / 2;
		Assert.True((centre - (Vector2)perso.transform.position).magnitude < 13, centre + " " + perso.transform.position);
	}

	[Fact]
	public void TheCameraFollowsThePlayerInsideItsZoneLocksUnlocksShakesAndGoesIntoPipes()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		GameCameraPC camera = (GameCameraPC)Object.FindObjectOfType(typeof(GameCameraPC));
		Host.Wait(1.0f);
		Centred(camera, perso);

		Hold(0.5f, KeyCode.DownArrow);
		Host.Wait(1.5f);
		Centred(camera, perso);

		// At the floor's corner the view stops at the zone's edges (32 units outside the floor).
		Put(perso, 16, 16);
		Assert.InRange(camera.transform.position.x, -33.0f, -20.0f);
		Assert.InRange(camera.transform.position.y, -33.0f, -20.0f);

		// Locked on the door, it goes there; unlocked, it comes back to the player. An unlock with no lock
		// before it changes nothing.
		Put(perso, 600, 400);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnCameraUnlock");
		Hashtable data = new Hashtable();
		data.Add("playerTransform", GameObject.Find(DOOR).transform);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnCameraLock", data);
		Host.Wait(2.0f);
		Assert.True(camera.transform.position.x > 300, "" + camera.transform.position);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnCameraUnlock");
		Host.Wait(2.0f);
		Centred(camera, perso);

		// A hit shakes the view a quarter of a second, then it is back over the player.
		Vector3 still = camera.transform.position;
		NotificationCenter.DefaultCenter.PostNotification(null, "OnBookHit");
		Host.Frames(1);
		Assert.NotEqual(still, camera.transform.position);
		Host.Wait(1.0f);
		Centred(camera, perso);

		// In a pipe it is locked on him and past the zone's edges.
		data["playerTransform"] = perso.transform;
		NotificationCenter.DefaultCenter.PostNotification(null, "OnPlayerInPipe", data);
		Put(perso, 16, 16);
		Centred(camera, perso);
	}

	[Fact]
	public void ThePlayersDepthFollowsHisHeightOnTheFloorWithHisShadowUnderHimAndPauseStopsHim()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		Transform shadow = GameObject.Find("Board/Floor0/Shadows/Shadow(Clone)").transform;
		float z = perso.transform.position.z;
		Hold(0.5f, KeyCode.DownArrow);
		Assert.True(perso.transform.position.z < z);
		Host.Frames(1);
		Assert.Equal(new Vector3(perso.transform.position.x, perso.transform.position.y, -0.5f), shadow.position);

		NotificationCenter.DefaultCenter.PostNotification(null, "OnPauseGame");
		Vector3 paused = perso.transform.position;
		Hold(0.5f, KeyCode.LeftArrow);
		Assert.Equal(paused, perso.transform.position);
		Assert.Equal(0.0f, ((TimeManager)Object.FindObjectOfType(typeof(TimeManager))).GetDeltaTime());

		NotificationCenter.DefaultCenter.PostNotification(null, "OnUnPauseGame");
		Hold(0.5f, KeyCode.LeftArrow);
		Assert.True(perso.transform.position.x < paused.x - 50);
	}

	[Fact]
	public void PathsGoRoundWallsOverFreeCrossesAndThereIsNoneOffTheGrid()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		Grid grid = perso.GetGrid();

		GridPath path = grid.ComputePathFinding(grid.WorldToGrid(perso.transform.position), new Vector2(30, 12));
		Assert.NotNull(path);
		Assert.Equal((Vector2)perso.transform.position, path.GetNextPoint(0));
		Assert.Equal(new Vector2(960, 384), path.GetNextPoint(path.Size() - 1));
		for (int i = 1; i < path.Size(); i++)
			Assert.True(grid.IsLineFree(path.GetNextPoint(i - 1), path.GetNextPoint(i)));
		int size = path.Size();
		path.Optimize(grid);
		Assert.True(path.Size() < size);
		for (int i = 1; i < path.Size(); i++)
			Assert.True(grid.IsLineFree(path.GetNextPoint(i - 1), path.GetNextPoint(i)));

		Assert.Null(grid.ComputePathFinding(grid.WorldToGrid(perso.transform.position), new Vector2(60, 12)));

		// The cross in the middle of Wall_01 is taken: the nearest free one is beside the wall.
		Vector2 cross;
		Assert.True(grid.SelectNearestFreeCross(new Vector3(800, 384, 0), out cross));
		Assert.Equal(12, cross.y);
		Assert.True(cross.x == 24 || cross.x == 26);
		Assert.False(grid.SelectNearestFreeCross(new Vector3(3000, 384, 0), out cross));
	}

	// A drone flying high over the top of the floor spots the player below: its chase starts from the free
	// cross under it, and it comes down onto him.
	[Fact]
	public void ADroneHighOverTheTopOfTheFloorChasesThePlayerFromTheCrossUnderIt()
	{
		MovingObject perso = Level("ExWorld1_Lvl1");
		Helicopter drone = null;
		HelicopterGenerator generator = null;
		Engine.Build(delegate
		{
			GameObject drones = Kit.Obj("Drones", GameObject.Find("Board/Floor0"));
			GameObject gate = Kit.Obj("Generator", drones);
			gate.SetActive(false);
			gate.transform.position = new Vector3(480, 704, 0);
			generator = gate.AddComponent<HelicopterGenerator>();
			generator.m_HelicopterSpeed = 200;
			generator.m_Path = new Transform[] { gate.transform, gate.transform };
			drone = Kit.Obj("Helicopter", drones).AddComponent<Helicopter>();
			drone.m_Height = 192;
			drone.m_RadiusDetection = 400;
			drone.m_ColorSprite = Kit.Sprite(drone.gameObject, "Colour").GetComponent<tk2dSprite>();
			drone.m_DyingAnim = Kit.Obj("Dying", drone.gameObject).AddComponent<tk2dAnimatedSprite>();
			drone.m_FXExplo = Kit.Obj("Explosion", drone.gameObject).AddComponent<tk2dAnimatedSprite>();
			drone.m_Helix = Kit.Obj("Helix", drone.gameObject);
			drone.m_Eye = Kit.Obj("Eye", drone.gameObject);
			drone.m_Cone = Kit.Obj("Cone", drone.gameObject);
			drone.m_Player = perso;
		});
		drone.Init(generator);
		Host.Wait(2.5f);

		Vector2 under = (Vector2)drone.transform.position - new Vector2(0, drone.m_Height);
		Assert.True((under - (Vector2)perso.transform.position).magnitude <= drone.m_RadiusDeath, "" + under);
	}
}
