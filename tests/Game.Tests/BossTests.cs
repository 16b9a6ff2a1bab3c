using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Bosses 3 and 4 in their levels, as the game loads them: each test adds the boss's room to the level's floor
// (boss 3: the ovens, the trash and its container; boss 4: the belt and its robots, the repair place, the
// drones and their shields), then plays the fight; then the rules the fights rest on.
public class BossTests
{
	const string SLOT = TestGame.SLOT;

	static void Post(string name, string key, object value)
	{
		Hashtable data = new Hashtable();
		if (key != null)
			data.Add(key, value);
		NotificationCenter.DefaultCenter.PostNotification(null, name, data);
		Host.Frames(1);
	}

	// A sprite animation on the object, with the one clip it plays.
	static tk2dAnimatedSprite Anim(GameObject go, string clip)
	{
		go.AddComponent<MeshRenderer>();
		tk2dSpriteAnimation library = go.AddComponent<tk2dSpriteAnimation>();
		library.clips = tk2dSpriteAnimation.LoadClips(clip);
		tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
		sprite.anim = library;
		return sprite;
	}

	static GameObject Zone(GameObject parent, string name, Vector3 centre, Vector3 size)
	{
		GameObject zone = Kit.Obj(name, parent);
		zone.transform.position = centre;
		zone.AddComponent<BoxCollider>().size = size;
		return zone;
	}

	// Boss 3's room: the boss up the floor, three ovens along its top from x firstOven, 320 apart, whose
	// light falls straight down, the trash the boss shovels into and its container where the player
	// stands. The safe zone is where the player stands; the times are short.
	static Boss3Manager Boss3Room(float firstOven, float displayTime)
	{
		Boss3Manager manager = null;
		Engine.Build(delegate
		{
			GameObject floor = GameObject.Find("Board/Floor0");
			GameObject room = Kit.Obj("Boss3Room", floor);

			GameObject container = Kit.Obj("Container", room);
			container.transform.position = Scenes.s_PlayerStart;
			container.AddComponent<MeshRenderer>();
			container.AddComponent<InteractiveObject>();
			ContainerInteraction containerInteraction = container.AddComponent<ContainerInteraction>();
			containerInteraction.m_Bomb = Kit.Sprite(container, "Bomb");

			Trash trash = Kit.Obj("Trash", room).AddComponent<Trash>();
			trash.m_Container = containerInteraction;
			for (int i = 0; i < 3; i++)
				trash.m_PaperAnims[i] = Anim(Kit.Obj("Paper_0" + i, trash.gameObject), "Trash_Paper");
			trash.m_BombExplosion = Kit.Obj("Explosion", trash.gameObject);
			Anim(Kit.Obj("01", trash.m_BombExplosion), "Trash_Explosion");
			GameObject bomb = Kit.Obj("Bomb", trash.gameObject);
			trash.m_BombAnim = Kit.Anim(bomb, false, "Trash_Bomb");
			bomb.AddComponent<TrashBomb>().m_Trash = trash;

			GameObject bossObject = Kit.Obj("Boss3", room);
			bossObject.transform.position = new Vector3(480, 650, 0);
			Anim(bossObject, "Boss3_Stand").playAutomatically = true;
			Boss3 boss = bossObject.AddComponent<Boss3>();
			boss.m_ActionAnim = Kit.Obj("Action", bossObject);
			boss.m_DeadAnim = Kit.Obj("Dead", bossObject);
			for (int i = 1; i < 5; i++)
			{
				Anim(Kit.Obj("0" + i, boss.m_ActionAnim), "Boss3_Action");
				Kit.Obj("0" + i, boss.m_DeadAnim);
			}
			boss.m_HitAnim = Kit.Obj("Hit", bossObject);
			Anim(boss.m_HitAnim, "Boss3_Hit");
			boss.m_GameOverAnim = Kit.Obj("GameOver", bossObject);
			foreach (GameObject part in new GameObject[] { boss.m_ActionAnim, boss.m_DeadAnim, boss.m_HitAnim, boss.m_GameOverAnim })
				part.SetActive(false);
			boss.m_Trash = trash;
			boss.m_DeathCutscene = Kit.Obj("DeathCutscene", room).AddComponent<USSequencer>();

			manager = Kit.Obj("Boss3Manager", room).AddComponent<Boss3Manager>();
			manager.m_Boss = boss;
			manager.m_Floor = floor.GetComponent<Floor>();
			manager.m_Player = GameObject.Find("Perso").GetComponent<MovingObject>();
			manager.m_SafeZone = Zone(room, "SafeZone", Scenes.s_PlayerStart, new Vector3(128, 128, 1));
			manager.m_BossVisionZone = Zone(room, "BossVisionZone", bossObject.transform.position, new Vector3(128, 128, 1));
			manager.m_WaitingTime = new float[] { 0.3f, 0.3f, 0.3f, 0.3f };
			manager.m_DisplayTime = new float[] { displayTime, displayTime, displayTime, displayTime };
			for (int i = 0; i < 3; i++)
			{
				Oven oven = Kit.Obj("Oven_0" + i, room).AddComponent<Oven>();
				oven.transform.position = new Vector3(firstOven + 320 * i, 700, 0);
				oven.m_Cone = Kit.Obj("Cone", oven.gameObject).AddComponent<OvenVisionCone>();
				oven.m_Cone.m_Radius = 400;
				oven.m_Cone.m_Angle = 60;
				oven.m_Light = Kit.Sprite(oven.gameObject, "Light");
				oven.m_OpenAnim = Anim(Kit.Obj("Open", oven.gameObject), "Oven_Open");
				oven.m_CloseAnim = Anim(Kit.Obj("Close", oven.gameObject), "Oven_Close");
				manager.m_Ovens[i] = oven;
			}
		});
		Host.Frames(1);
		return manager;
	}

	// The bomb used from the inventory at the container.
	static void PlantBomb()
	{
		Post("OnInventoryItemClicked", "itemName", "Inv_Bombe");
	}

	[Fact]
	public void BossThreeFallsToTwoBombsPlantedInTheTrashHeShovelsInto()
	{
		TestGame.Level("ExWorld3_Lvl5");
		// The ovens' light falls far left of the player.
		Boss3Manager manager = Boss3Room(-1000, 0.3f);
		Boss3 boss = manager.m_Boss;
		Recorder heard = Recorder.Observe("OnBombExploded", "OnStartCutscene", "OnGameOver");
		Post("OnDisplayScreen", "screenID", GUIManager.GUIType.Boss3GUI);

		// Ovens 0 then 1: at the middle one he shovels, and an empty trash hurts nobody.
		Host.Wait(1.0f);
		Assert.True(boss.m_ActionAnim.activeSelf);
		Assert.Equal(0, heard.Count("OnBombExploded"));

		PlantBomb();
		Assert.True(GameObject.Find("Board/Floor0/Boss3Room/Container/Bomb") != null);
		// Ovens 2, 1: the bomb goes into the trash with the shovel, and off.
		Host.Wait(1.9f);
		Assert.Equal(1, heard.Count("OnBombExploded"));
		Assert.Null(GameObject.Find("Board/Floor0/Boss3Room/Container/Bomb"));
		Assert.Equal(1, boss.GetHitCount());
		Assert.False(boss.IsDead());
		string screen = Host.Screen();
		Assert.DoesNotContain("[01a]", screen);
		Assert.Contains("[02a]", screen);
		Assert.Equal(0, heard.Count("OnStartCutscene"));

		PlantBomb();
		Host.Wait(1.7f);
		Assert.Equal(2, heard.Count("OnBombExploded"));
		Assert.True(boss.IsDead());
		Assert.DoesNotContain("[02a]", Host.Screen());
		Assert.Equal(1, heard.Count("OnStartCutscene"));
		Assert.True(TestGame.Manager().IsInCutscene());
		Assert.True(boss.m_DeadAnim.activeSelf);
		Assert.Equal(0, heard.Count("OnGameOver"));
	}

	[Fact]
	public void BossThreeCatchesThePlayerInAnOpenOvensLightOutOfTheSafeZoneUnlessTheSmokeIsOut()
	{
		TestGame.Level("ExWorld3_Lvl5");
		// The first oven is over the player, and stays open.
		Boss3Manager manager = Boss3Room(Scenes.s_PlayerStart.x, 10);
		Recorder heard = Recorder.Observe("OnGameOver", "OnCameraLock");
		Host.Wait(0.8f);
		Assert.True(manager.m_Ovens[0].m_Light.activeSelf);
		Assert.Empty(heard.m_Names);

		Post("OnActivateSmoke", null, null);
		manager.m_SafeZone.transform.position = new Vector3(-1000, 0, 0);
		Host.Wait(0.2f);
		Assert.Empty(heard.m_Names);

		Post("OnDeActivateSmoke", null, null);
		Assert.Equal(new[] { "OnCameraLock", "OnGameOver" }, heard.m_Names);
		Assert.Equal(manager.m_Boss.transform, heard.m_Data[0]["playerTransform"]);
		Assert.Null(heard.m_Data[1]["PNJ"]);
		Assert.True(manager.m_Boss.m_GameOverAnim.activeSelf);
		Host.Wait(GameParameters.Params.m_VCDelayBeforeGameOver + 0.1f);
		Assert.Contains("GameOverGUI", Host.Screen());
		Assert.Equal(1, heard.Count("OnGameOver"));

		// The retry starts the fight over; the boss's own sight catches the player even in the safe zone.
		Host.Wait(1.2f);
		Host.Press(KeyCode.Return);
		Host.Wait(0.6f);
		Assert.False(manager.m_Boss.m_GameOverAnim.activeSelf);
		Assert.False(manager.m_Ovens[0].m_Light.activeSelf);
		Assert.Equal(1, heard.Count("OnGameOver"));
		manager.m_SafeZone.transform.position = Scenes.s_PlayerStart;
		manager.m_BossVisionZone.transform.position = Scenes.s_PlayerStart;
		Host.Frames(2);
		Assert.Equal(2, heard.Count("OnGameOver"));
		Assert.False(manager.m_Ovens[0].m_Light.activeSelf);
	}

	static ConveyorPoint Point(float x, float y)
	{
		ConveyorPoint point = new ConveyorPoint();
		point.m_Position = new Vector3(x, y, 0);
		return point;
	}

	static BrokenRobot Robot(GameObject parent, int index)
	{
		GameObject go = Kit.Obj("Robot_0" + index, parent);
		go.transform.position = new Vector3(600, 600, 0);
		go.AddComponent<MeshRenderer>();
		tk2dSpriteCollectionData collection = new tk2dSpriteCollectionData();
		collection.spriteDefinitions = new tk2dSpriteDefinition[] { new tk2dSpriteDefinition() };
		go.AddComponent<tk2dSprite>().collection = collection;
		go.AddComponent<Item>();
		BrokenRobot robot = go.AddComponent<BrokenRobot>();
		robot.m_Color = (HelicopterGenerator.HelicopterColor)index;
		robot.m_RepairedVersion = Kit.Sprite(go, "Repaired");
		return robot;
	}

	// Boss 4's room: the belt from x 600 to 800 that carries the robots (green, red, yellow) past the
	// boss's scanner at x 700, the boss, the place where the player stands to repair a stopped robot, the
	// counters of the pieces missing (piecesBeforeWin at first) and the end cutscene, which shows the
	// credits.
	static Boss4 Boss4Room(int piecesBeforeWin)
	{
		Boss4 boss = null;
		Engine.Build(delegate
		{
			GameObject floor = GameObject.Find("Board/Floor0");
			GameObject room = Kit.Obj("Boss4Room", floor);

			ConveyorBelt belt = Kit.Obj("ConveyorBelt", room).AddComponent<ConveyorBelt>();
			belt.m_ConveyorPoints = new List<ConveyorPoint> { Point(600, 600), Point(600, 600), Point(800, 600), Point(820, 560) };
			GameObject robots = Kit.Obj("Robots", belt.gameObject);

			GameObject bossObject = Kit.Obj("Boss4", room);
			bossObject.transform.position = new Vector3(700, 700, 0);
			Animation body = Kit.Anim(bossObject, false, "BossR&D_Stand", "BossR&D_Repair");
			boss = bossObject.AddComponent<Boss4>();
			bossObject.AddComponent<Boss4AnimationEvent>().m_Boss = boss;
			boss.m_BodyAnimation = body;
			GameObject scan = Kit.Obj("Scan", bossObject);
			scan.SetActive(false);
			boss.m_ScanAnimation = Kit.Anim(scan, true, "BossR&D_Scan");
			scan.AddComponent<Boss4AnimationEvent>().m_Boss = boss;
			boss.m_RepairFX = Kit.Obj("RepairFX", bossObject);
			Anim(Kit.Obj("01", boss.m_RepairFX), "Boss4_RepairFX");
			boss.m_RepairFX.SetActive(false);
			for (int i = 0; i < 3; i++)
				boss.m_BrokenRobots[i] = Robot(robots, i);
			boss.m_ConveyorBelt = belt;
			boss.m_StopPosition = 700;
			boss.m_StopTime = 1;
			boss.m_PiecesBeforeWin = piecesBeforeWin;
			for (int i = 0; i < 2; i++)
				boss.m_CounterText[i] = Kit.Text(room, "Counter_0" + i, "");

			boss.m_EndCutsene = Kit.Obj("EndCutscene", room).AddComponent<USSequencer>();
			ShowCredits credits = Kit.Obj("ShowCredits", boss.m_EndCutsene.gameObject).AddComponent<ShowCredits>();
			credits.m_Target = GameObject.Find("Managers/GameManager").AddComponent<CutsceneEventHandler>();

			GameObject place = Kit.Obj("RepairPlace", room);
			place.transform.position = Scenes.s_PlayerStart;
			place.AddComponent<InteractiveObject>();
			place.AddComponent<RepairRobotInteraction>();
		});
		Host.Frames(1);
		return boss;
	}

	[Fact]
	public void BossFourIsBeatenByTwoRobotsRepairedWithTheDropsOfTheirColoursThenTheCreditsRoll()
	{
		TestGame.Level("ExWorld4_Lvl5");
		Recorder heard = Recorder.Observe("OnRobotStopped", "OnRepairRobot", "OnRobotRestarted", "OnNewRobotRepaired", "OnBossWin", "OnStartCutscene", "OnHelicoDrop");
		Boss4 boss = Boss4Room(2);
		HelicopterGenerator generator = Drones(1, 500);
		BrokenRobot green = boss.m_BrokenRobots[0];
		Assert.Equal("2", boss.m_CounterText[0].committedText);
		Post("OnAddItemToInventory", "itemName", "Inv_Drop_G");

		// The green robot stops at the scanner, and the green drop can be used on it.
		Host.Wait(1.0f);
		Assert.Equal(new[] { "OnRobotStopped" }, heard.m_Names);
		Assert.True(boss.m_ConveyorBelt.IsStopped());
		Assert.True(boss.m_ScanAnimation.gameObject.activeSelf);
		Assert.True(GameObject.Find(SLOT + "1/Inv_Drop_G_On") != null);
		Assert.False(generator.m_Helicopters[0].gameObject.activeSelf);
		Host.Press(StaticSave.GetKey(InputWrapper.KeyType.KEY_INVENTORY_1));
		Assert.Equal(green, heard.m_Data[1]["robot"]);
		Assert.True(boss.m_RepairFX.activeSelf);
		// The boss repairs it, and the belt waits for him past its stop time.
		Host.Wait(1.1f);
		Assert.True(green.IsRepaired());
		Assert.True(green.m_RepairedVersion.activeSelf);
		Assert.False(boss.m_RepairFX.activeSelf);
		Assert.False(boss.m_ScanAnimation.gameObject.activeSelf);

		// It falls from the belt: a piece, and the drones' gate opens; the red robot comes.
		Host.Wait(1.0f);
		Assert.Equal(new[] { "OnRobotStopped", "OnRepairRobot", "OnRobotRestarted", "OnNewRobotRepaired" }, heard.m_Names);
		Assert.Equal("1", boss.m_CounterText[1].committedText);
		Helicopter drone = generator.m_Helicopters[0];
		Assert.True(drone.gameObject.activeSelf);
		Post("OnAddItemToInventory", "itemName", "Inv_Drop_R");

		// The red robot, repaired with the red drop, falls: the last piece, the win, the drone in flight
		// falls, then the end cutscene and its credits.
		Host.Wait(0.4f);
		Host.Press(StaticSave.GetKey(InputWrapper.KeyType.KEY_INVENTORY_1));
		Host.Wait(1.8f);
		Assert.Equal(new[] { "OnBossWin", "OnStartCutscene" }, heard.m_Names.GetRange(7, 2));
		Assert.Equal("0", boss.m_CounterText[0].committedText);
		Assert.True(drone.IsKilled());
		Host.Wait(1.0f);
		Assert.False(drone.gameObject.activeSelf);
		Assert.False(generator.m_Helicopters[1].gameObject.activeSelf);
		Assert.Equal(0, heard.Count("OnHelicoDrop"));
		Assert.Contains("CreditsGUI (Cont_Credits)", Host.Screen());
	}

	// The drones: a start gate at x 100 sends them one at a time, green, red then yellow, along y to the
	// end gate at x 700, across a green shield at x 650 whose drop gives the green drop. The start gate
	// opens when piecesBeforeStart robots are repaired.
	static HelicopterGenerator Drones(int piecesBeforeStart, float y)
	{
		HelicopterGenerator start = null;
		Engine.Build(delegate
		{
			GameObject floor = GameObject.Find("Board/Floor0");
			GameObject drones = Kit.Obj("Drones", floor);
			start = Gate(drones, "Generator_Start", new Vector3(100, y, 0));
			HelicopterGenerator end = Gate(drones, "Generator_End", new Vector3(700, y, 0));
			start.m_EndGenerator = end;
			start.m_HelicopterSpeed = 200;
			start.m_PiecesBeforeStart = piecesBeforeStart;
			start.m_Path = new Transform[] { start.transform, end.transform };
			for (int i = 0; i < 3; i++)
				start.m_Helicopters[i] = Drone(drones, i);

			ForceShield shield = Kit.Obj("ForceShield_G", floor).AddComponent<ForceShield>();
			shield.m_Start = new Vector2(650, y - 50);
			shield.m_End = new Vector2(650, y + 50);
			GameObject drop = Kit.Obj("Drop_G", floor);
			Kit.Sprite(drop, "Sprite").AddComponent<BoxCollider>().size = new Vector3(32, 32, 1);
			shield.m_Drop = drop.AddComponent<InteractiveObject>();
			drop.AddComponent<DropInteraction>().m_ItemName = "Inv_Drop_G";
		});
		Host.Frames(1);
		return start;
	}

	static HelicopterGenerator Gate(GameObject parent, string name, Vector3 position)
	{
		HelicopterGenerator gate = Kit.Obj(name, parent).AddComponent<HelicopterGenerator>();
		gate.transform.position = position;
		gate.m_OpenAnim = Anim(Kit.Obj("Open", gate.gameObject), "Generator_Open");
		gate.m_CloseAnim = Anim(Kit.Obj("Close", gate.gameObject), "Generator_Close");
		return gate;
	}

	static Helicopter Drone(GameObject parent, int colour)
	{
		Helicopter drone = Kit.Obj("Helicopter_0" + colour, parent).AddComponent<Helicopter>();
		drone.m_Color = (HelicopterGenerator.HelicopterColor)colour;
		drone.m_ColorSprite = Kit.Sprite(drone.gameObject, "Colour").GetComponent<tk2dSprite>();
		drone.m_DyingAnim = Anim(Kit.Obj("Dying", drone.gameObject), "Helicopter_Dying");
		drone.m_FXExplo = Anim(Kit.Obj("Explosion", drone.gameObject), "Helicopter_Explosion");
		drone.m_Helix = Kit.Obj("Helix", drone.gameObject);
		drone.m_Eye = Kit.Obj("Eye", drone.gameObject);
		drone.m_Cone = Kit.Obj("Cone", drone.gameObject);
		drone.m_Player = GameObject.Find("Perso").GetComponent<MovingObject>();
		return drone;
	}

	static bool Held(string itemName)
	{
		Inventory inventory = (Inventory)Object.FindObjectOfType(typeof(Inventory));
		for (int i = 0; i < 3; i++)
			if (inventory.GetItem(i).m_Name == itemName)
				return true;
		return false;
	}

	[Fact]
	public void ADroneCrossingTheShieldOfItsColourFallsAndLeavesADropThatReplacesTheDropHeld()
	{
		TestGame.Level("ExWorld4_Lvl5");
		Boss4Room(1);
		Post("OnAddItemToInventory", "itemName", "Inv_Drop_R");
		Recorder heard = Recorder.Observe("OnHelicoDrop", "OnRemoveItemFromInventory");
		HelicopterGenerator generator = Drones(0, 500);
		Helicopter green = generator.m_Helicopters[0];

		// The green drone comes out of the start gate and flies to the shield.
		Host.Wait(1.0f);
		Assert.True(green.gameObject.activeSelf);
		Assert.False(generator.m_Helicopters[1].gameObject.activeSelf);
		Host.Wait(2.5f);
		Assert.False(green.gameObject.activeSelf);
		Assert.True(generator.m_Helicopters[1].gameObject.activeSelf);
		Assert.Equal(new[] { "OnHelicoDrop" }, heard.m_Names);
		GameObject drop = GameObject.Find("Board/Floor0/Drop_G");
		Assert.InRange(drop.transform.position.x, 650.0f, 660.0f);

		// The player walks to the drop and takes it; the red drop goes.
		Assert.True(Host.Click("Board/Floor0/Drop_G/Sprite"));
		Host.Wait(1.6f);
		Assert.False(drop.activeSelf);
		Assert.Equal("Inv_Drop_R", heard.m_Data[1]["itemName"]);
		Host.Wait(0.5f);
		Assert.True(Held("Inv_Drop_G"));
		Assert.False(Held("Inv_Drop_R"));
	}

	[Fact]
	public void ARobotLeftUnrepairedGoesOnAfterItsStopAndFallsForNothing()
	{
		TestGame.Level("ExWorld4_Lvl5");
		Recorder heard = Recorder.Observe("OnRobotStopped", "OnRepairRobot", "OnRobotRestarted", "OnNewRobotRepaired", "OnBossWin");
		Boss4 boss = Boss4Room(1);
		Post("OnAddItemToInventory", "itemName", "Inv_Drop_R");

		// The red drop cannot repair the green robot: its slot stays off, and a click of it does nothing.
		Host.Wait(1.0f);
		Assert.True(GameObject.Find(SLOT + "1/Inv_Drop_R_Off") != null);
		Post("OnInventoryItemClicked", "itemName", "Inv_Drop_R");
		Assert.Equal(new[] { "OnRobotStopped" }, heard.m_Names);

		Host.Wait(1.5f);
		Assert.Equal(new[] { "OnRobotStopped", "OnRobotRestarted" }, heard.m_Names);
		Assert.Equal("1", boss.m_CounterText[0].committedText);
		Assert.False(boss.m_BrokenRobots[0].IsRepaired());
		// The red robot comes on the belt in its place.
		Assert.InRange(boss.m_BrokenRobots[1].transform.position.x, 600.0f, 700.0f);
		Assert.True(Held("Inv_Drop_R"));
	}

	[Fact]
	public void ADroneThatSeesThePlayerHoldsStillThenChasesAndCatchesHim()
	{
		TestGame.Level("ExWorld4_Lvl5");
		Recorder heard = Recorder.Observe("OnGameOver", "OnPauseGame");
		// The drones fly 68 below the player: the green one sees him from x 407.
		Helicopter drone = Drones(0, Scenes.s_PlayerStart.y + 68).m_Helicopters[0];
		Host.Wait(1.9f);
		Assert.True(drone.m_Eye.activeSelf);
		Vector3 seenAt = drone.transform.position;
		Assert.InRange(seenAt.x, 400.0f, 420.0f);
		Host.Wait(0.3f);
		Assert.Equal(seenAt, drone.transform.position);
		Assert.Empty(heard.m_Names);

		Host.Wait(0.8f);
		Assert.Equal(new[] { "OnGameOver", "OnPauseGame" }, heard.m_Names);
		Assert.Equal(GameObject.Find("Perso"), heard.m_Data[0]["PNJ"]);
		Assert.True(((Vector2)(drone.transform.position - Scenes.s_PlayerStart)).magnitude <= drone.m_RadiusDeath);
		Host.Wait(GameParameters.Params.m_VCDelayBeforeGameOver);
		Assert.Contains("GameOverGUI", Host.Screen());

		// The retry sends the green drone out of its gate again.
		Host.Wait(1.2f);
		Host.Press(KeyCode.Return);
		Host.Wait(1.0f);
		Assert.True(drone.gameObject.activeSelf);
		Assert.False(drone.m_Eye.activeSelf);
		Assert.InRange(drone.transform.position.x, 110.0f, 200.0f);
		Assert.Equal(1, heard.Count("OnGameOver"));
	}

	[Fact]
	public void TheRetrySendsTheRobotsFromTheBeltsStartAndNoneIsRepairedBeforeItStops()
	{
		TestGame.Level("ExWorld4_Lvl5");
		Recorder heard = Recorder.Observe("OnRobotStopped", "OnRepairRobot");
		Boss4 boss = Boss4Room(1);
		Host.Wait(1.0f);
		Assert.True(boss.m_ConveyorBelt.IsStopped());

		// Caught while the green robot stands at the scanner, then the retry.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnPauseGame");
		Post("OnDisplayScreen", "screenID", GUIManager.GUIType.GameOverGUI);
		Host.Wait(1.2f);
		Host.Press(KeyCode.Return);
		Host.Wait(0.7f);
		Assert.False(boss.m_ConveyorBelt.IsStopped());
		Assert.InRange(boss.m_BrokenRobots[0].transform.position.x, 600.0f, 650.0f);
		Post("OnInventoryItemClicked", "itemName", "Inv_Drop_G");
		Assert.Equal(new[] { "OnRobotStopped" }, heard.m_Names);

		Host.Wait(0.5f);
		Assert.Equal(new[] { "OnRobotStopped", "OnRobotStopped" }, heard.m_Names);
	}
}
