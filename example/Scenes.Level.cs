// The host's level scenes. Every "ExWorld<w>_Lvl<l>" scene is built alike, with what every level holds
// and nothing of a real level's design: the level's managers, the game camera, a board with one floor (its
// grid on a walkable tile map, a camera zone, two walls, the player and the end door) and the prefabs the
// code clones. A level is 40 by 24 cells of 32 world units from the world origin; the player starts left
// of a wall, the end door stands right of it. Along the top, from the left: the level's safe, a monolog's
// zone, the zone of the call, the toy of the first four levels of a world and, in the last level, the
// ending's zone; a guard at the top right looks left along them. The second level gives the player a
// newspaper and donuts.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	// The floor in cells of the grid and the tile map, and one cell in world units.
	const int LEVEL_WIDTH = 40;
	const int LEVEL_HEIGHT = 24;
	const int CELL = 32;

	public static readonly Vector3 s_PlayerStart = new Vector3(480, 352, 0);

	// The clips Perso's MovingObject plays; its first is the idle it starts with.
	static readonly string[] s_PlayerClips = {
		"Stand-01_000", "Stand-02_000", "Stand-04_000",
		"Stand-03_000", "Stand-03_045", "Stand-03_090", "Stand-03_135", "Stand-03_180",
		"Run_000", "Run_045", "Run_090", "Run_135", "Run_180",
		"Walk-Carton_000", "Walk-Carton_045", "Walk-Carton_090", "Walk-Carton_135", "Walk-Carton_180",
		"Crawl_000", "Crawl_045", "Crawl_090", "Crawl_135", "Crawl_180",
		"Action_000", "Action_045", "Action_090", "Action_135", "Action_180",
		"Shoot_000", "Shoot_045", "Shoot_090", "Shoot_135", "Shoot_180",
		"Hit_000", "Hit_090", "Hit_180", "Attack_000", "Journal-Out_000", "Pose_000", "Push_000" };

	// The clips a member of the staff plays.
	static readonly string[] s_StaffClips = {
		"Stand_000", "Stand_045", "Stand_090", "Stand_135", "Stand_180",
		"Walk_000", "Walk_045", "Walk_090", "Walk_135", "Walk_180",
		"Hit_000", "Hit-Stand_000", "Sit-000-looking_000", "Drinking_000", "Action_180", "Explose_000", "Eat_000",
		"Load_000", "Drop_000", "Push_180", "Push-Empty_000", "Push-Empty_045", "Push-Empty_090", "Push-Empty_135",
		"Push-Empty_180", "Stand-Empty_000", "Stand-Empty_045", "Stand-Empty_090", "Stand-Empty_135", "Stand-Empty_180" };

	// The levels come right after the first scene, in the order of their build indexes.
	static void RegisterLevels()
	{
		for (int world = 1; world <= 4; world++)
			for (int level = 1; level <= 5; level++)
				AddLevel("ExWorld" + world + "_Lvl" + level);
		AddLevel("ExWorld5_Lvl1");
	}

	static void AddLevel(string scene)
	{
		Engine.AddScene(scene, delegate { BuildLevel(scene); });
	}

	public static void BuildLevel(string scene)
	{
		// Its own root: it keeps itself through the loads.
		new GameObject("GameParameters").AddComponent<GameParameters>();

		GameObject managers = new GameObject("Managers");
		Kit.Obj("DynamicSave", managers).AddComponent<DynamicSave>();
		Kit.Obj("TimeManager", managers).AddComponent<TimeManager>();
		Kit.Obj("GameManager", managers).AddComponent<GameManager>();
		Kit.Obj("InteractionManager", managers).AddComponent<InteractionManager>();
		Inventory(Kit.Obj("Inventory", managers), scene == "ExWorld1_Lvl2" ? new string[] { "Inv_Newspaper", "Inv_Donut", "Inv_Donut" } : new string[0]);
		Icons(Kit.Obj("IconLoader", managers));
		// The system menu and a lost controller pause the level.
		GameObject platform = Kit.Obj("Platform", managers);
		platform.AddComponent<PauseOnConsoleButton>();
		platform.AddComponent<PauseOnCtrlDisconnection>();

		// The depth corrections are gathered from the floors under the ZCorrectorManager.
		GameObject board = new GameObject("Board");
		board.AddComponent<Board>();
		board.AddComponent<ZCorrectorManager>();
		GameObject floor = Kit.Obj("Floor0", board);
		floor.AddComponent<Floor>();

		GameObject gridObject = Kit.Obj("Grid", floor);
		tk2dTileMap map = gridObject.AddComponent<tk2dTileMap>();
		map.partitionSizeX = CELL;
		map.height = LEVEL_HEIGHT;
		Grid grid = gridObject.AddComponent<Grid>();
		grid.m_Width = LEVEL_WIDTH;
		grid.m_Height = LEVEL_HEIGHT;

		CameraZone zone = Zone(floor, -CELL, -CELL, (LEVEL_WIDTH + 1) * CELL, (LEVEL_HEIGHT + 1) * CELL);

		GameObject playerLayer = Kit.Obj("PlayerLayer", floor);
		Player(playerLayer);
		Guard(playerLayer, "Guard", new Vector3(1184, 704, 0), 90);
		grid.m_Cursor = Kit.Sprite(playerLayer, "Cursor");
		grid.m_Cursor.SetActive(false);

		GameObject decor = Kit.Obj("Decor", floor);
		Wall(decor, "Wall_01", new Vector2(800, 384), new Vector2(32, 448));
		Wall(decor, "Wall_02", new Vector2(256, 160), new Vector2(192, 32));
		EndDoor(decor, new Vector2(1120, 400));
		// The profile keeps safes for the levels of worlds 1 to 4.
		if (scene != "ExWorld5_Lvl1")
			Safe(decor, new Vector2(160, 672), "040012");
		if (!scene.EndsWith("5") && scene != "ExWorld5_Lvl1")
			Toy(decor, new Vector2(736, 672));
		GameObject triggers = Kit.Obj("Triggers", floor);
		Trigger<MonologTrigger>(triggers, new Vector2(352, 672)).m_DialogID = 2;
		Trigger<DialogTrigger>(triggers, new Vector2(544, 672)).m_DialogID = 1;
		if (scene == "ExWorld5_Lvl1")
			Ending(Trigger<CutsceneTrigger>(triggers, new Vector2(928, 672)), managers.transform.Find("GameManager").gameObject);

		// The ground shadows are put two levels under the floor.
		GameObject shadows = Kit.Obj("Shadows", floor);
		GameObject shadow = Blank(Prefab(Shelf(shadows), "Shadow"));
		shadow.AddComponent<Shadow>();
		shadows.AddComponent<ShadowManager>().m_ShadowPrefab = shadow;

		// The view is centred on the player: the camera puts its corner half a view down and left.
		GameObject view = new GameObject("tk2dCamera");
		view.tag = "MainCamera";
		view.transform.position = new Vector3(s_PlayerStart.x, s_PlayerStart.y, -100);
		view.AddComponent<Camera>().cullingMask = ~(1 << LayerMask.NameToLayer("GUI"));
		view.AddComponent<tk2dCamera>();
		view.AddComponent<GameCameraPC>().m_CurrentZone = zone;
	}

	// Prefabs are kept on an inactive shelf: they never run, and a clone, active as a prefab's instance
	// is, runs at once.
	static GameObject Shelf(GameObject parent)
	{
		GameObject shelf = Kit.Obj("Prefabs", parent);
		shelf.SetActive(false);
		return shelf;
	}

	static GameObject Prefab(GameObject shelf, string name)
	{
		GameObject prefab = Kit.Obj(name, shelf);
		prefab.transform.position = new Vector3(-10000, -10000, 0);
		return prefab;
	}

	// The in-world icons, blank pictures; those a click or Validate uses have the collider InteractionManager
	// tests and the layer that tells an icon that activates from one that deactivates.
	static void Icons(GameObject loaderObject)
	{
		GameObject shelf = Shelf(loaderObject);
		List<GameObject> icons = new List<GameObject>();
		foreach (string name in new string[] { "Pop_Action", "Pop_Look", "Pop_Getout" })
		{
			GameObject icon = Blank(Prefab(shelf, name));
			icon.layer = LayerMask.NameToLayer(name == "Pop_Getout" ? "InteractionDeActivateIcon" : "InteractionActivateIcon");
			icon.AddComponent<BoxCollider>().size = new Vector3(48, 48, 1);
			icon.AddComponent<IconAction>();
			icons.Add(icon);
		}
		foreach (string name in new string[] { "Pop_Question", "Pop_Coffee" })
		{
			GameObject icon = Blank(Prefab(shelf, name));
			icon.AddComponent<BaseIcon>();
			icons.Add(icon);
		}
		foreach (string name in new string[] { "Pop_Callout", "Pop_GameOver" })
		{
			GameObject icon = Blank(Prefab(shelf, name));
			icon.AddComponent<IconAlarm>();
			icons.Add(icon);
		}
		loaderObject.AddComponent<IconLoader>().m_Icons = icons.ToArray();
	}

	// A blank picture on the object.
	static GameObject Blank(GameObject go)
	{
		go.AddComponent<MeshRenderer>();
		go.AddComponent<tk2dSprite>();
		return go;
	}

	// A sprite collection of one blank sprite, with the outline that blocks sights when given.
	static tk2dSpriteCollectionData Collection(Vector2[] occluderSegments)
	{
		tk2dSpriteCollectionData collection = new tk2dSpriteCollectionData();
		collection.spriteDefinitions = new tk2dSpriteDefinition[] { new tk2dSpriteDefinition() };
		collection.spriteDefinitions[0].occluderSegments = occluderSegments;
		return collection;
	}

	static void Player(GameObject playerLayer)
	{
		GameObject perso = Kit.Obj("Perso", playerLayer);
		perso.transform.position = s_PlayerStart;
		perso.AddComponent<MeshRenderer>();
		tk2dSpriteAnimation library = perso.AddComponent<tk2dSpriteAnimation>();
		library.clips = tk2dSpriteAnimation.LoadClips(s_PlayerClips);
		tk2dAnimatedSprite sprite = perso.AddComponent<tk2dAnimatedSprite>();
		sprite.anim = library;
		sprite.clipId = 0;
		sprite.playAutomatically = true;
		sprite.collection = Collection(null);
		perso.AddComponent<Item>();
		Kit.Anim(perso, false, "Character_Pop");
		perso.AddComponent<MovingObject>();
	}

	// A guard: a member of the staff with the VisionCone that watches for the player.
	public static MovingObject Guard(GameObject playerLayer, string name, Vector3 position, int angle)
	{
		MovingObject guard = Staff(playerLayer, name, position, angle);
		guard.gameObject.AddComponent<VisionCone>();
		return guard;
	}

	// A member of the staff under the floor's PlayerLayer, standing at position and facing angle (0 down,
	// 90 left, 180 up, 270 right); a NavPath, a KnockOut or an agent's component added to it makes it what
	// it is.
	public static MovingObject Staff(GameObject playerLayer, string name, Vector3 position, int angle)
	{
		GameObject go = Kit.Obj(name, playerLayer);
		go.transform.position = position;
		go.transform.localScale = new Vector3(angle > 180 ? -1 : 1, 1, 1);
		go.AddComponent<MeshRenderer>();
		tk2dSpriteAnimation library = go.AddComponent<tk2dSpriteAnimation>();
		library.clips = tk2dSpriteAnimation.LoadClips(s_StaffClips);
		tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
		sprite.anim = library;
		sprite.clipId = System.Array.IndexOf(s_StaffClips, "Stand_" + (angle > 180 ? 360 - angle : angle).ToString("000"));
		sprite.playAutomatically = true;
		sprite.collection = Collection(null);
		go.AddComponent<Item>();
		Kit.Anim(go, false, "Character_Pop", "Character_PopFlip");
		return go.AddComponent<MovingObject>();
	}

	// A wall: an item whose box the grid keeps the walkers out of and whose outline blocks sights.
	static void Wall(GameObject decor, string name, Vector2 centre, Vector2 size)
	{
		GameObject wall = Kit.Obj(name, decor);
		wall.transform.position = centre;
		wall.AddComponent<MeshRenderer>();
		Vector2 a = -size / 2, b = new Vector2(-size.x / 2, size.y / 2), c = size / 2, d = new Vector2(size.x / 2, -size.y / 2);
		wall.AddComponent<tk2dSprite>().collection = Collection(new Vector2[] { a, b, b, c, c, d, d, a });
		wall.AddComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1);
		wall.AddComponent<Item>();
	}

	// The end door: the player who comes to its foot opens it. A click on it walks the player there.
	static void EndDoor(GameObject decor, Vector2 position)
	{
		GameObject door = Kit.Obj("Door_End", decor);
		door.transform.position = position;
		Blank(door);
		BoxCollider zone = Kit.Obj("Zone", door).AddComponent<BoxCollider>();
		zone.center = new Vector3(0, 32, 0);
		zone.size = new Vector3(64, 96, 1);
		GameObject opened = Kit.Sprite(door, "Door_Opened");
		door.AddComponent<InteractiveObject>().m_InteractivePosition = new Vector3(0, -32, 0);
		door.AddComponent<EndLevelDoorInteraction>().m_OpenedDoor = opened;
	}

	// Every item of the game; the newspaper, the box and the donuts can be used anywhere.
	static void Inventory(GameObject go, string[] startItems)
	{
		List<Inventory.InventoryItem> types = new List<Inventory.InventoryItem>();
		foreach (string name in s_ItemNames)
		{
			Inventory.InventoryItem type = new Inventory.InventoryItem();
			type.m_Name = name;
			type.m_AlwaysActive = name == "Inv_Newspaper" || name == "Inv_Box" || name.EndsWith("Donut");
			type.m_ActivationIcon = name + "_On";
			type.m_DeActivationIcon = name + "_Off";
			types.Add(type);
		}
		Inventory inventory = go.AddComponent<Inventory>();
		inventory.m_ItemTypes = types.ToArray();
		inventory.m_StartItems = startItems;
	}

	// A safe and its code; its first use brings Marty's call (-2). Opened, its open look shows instead.
	static void Safe(GameObject decor, Vector2 position, string code)
	{
		GameObject opened = Kit.Sprite(decor, "Safe_Opened");
		opened.transform.position = position;
		opened.SetActive(false);
		GameObject safe = Kit.Obj("Safe", decor);
		safe.transform.position = position;
		Kit.Sprite(safe, "Safe_Closed").AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
		safe.AddComponent<InteractiveObject>();
		BankInteraction bank = safe.AddComponent<BankInteraction>();
		bank.m_Code = code;
		bank.m_DialogID = -2;
		bank.m_OpenedVersion = opened;
	}

	// The ending: a cutscene whose one step has the game manager show the credits.
	static void Ending(CutsceneTrigger trigger, GameObject gameManager)
	{
		USSequencer sequence = Kit.Obj("Ending", trigger.gameObject).AddComponent<USSequencer>();
		ShowCredits credits = Kit.Obj("ShowCredits", sequence.gameObject).AddComponent<ShowCredits>();
		credits.m_Target = gameManager.AddComponent<CutsceneEventHandler>();
		credits.FireTime = 0.5f;
		trigger.m_Sequence = sequence;
	}

	// The level's toy, found by the player who comes to it.
	static void Toy(GameObject decor, Vector2 position)
	{
		GameObject toy = Kit.Obj("Toy", decor);
		toy.transform.position = position;
		Kit.Sprite(toy, "Statue").AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
		toy.AddComponent<InteractiveObject>();
		toy.AddComponent<ToyInteraction>();
	}

	// A zone the player walks into.
	static T Trigger<T>(GameObject parent, Vector2 position) where T : TriggerBase
	{
		GameObject zone = Kit.Obj(typeof(T).Name, parent);
		zone.transform.position = position;
		zone.AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
		return zone.AddComponent<T>();
	}

	// The zone the camera's view stays in: a rectangle of four segments, each turning its inner side
	// toward the zone.
	static CameraZone Zone(GameObject floor, float minX, float minY, float maxX, float maxY)
	{
		GameObject group = Kit.Obj("CameraZoneGroup", floor);
		group.AddComponent<CameraZoneGroup>();
		CameraZone zone = Kit.Obj("Zone_01", group).AddComponent<CameraZone>();
		zone.m_Unlocked = true;
		Segment(zone, "Bottom", new Vector2(maxX, minY), new Vector2(minX, minY));
		Segment(zone, "Left", new Vector2(minX, minY), new Vector2(minX, maxY));
		Segment(zone, "Top", new Vector2(minX, maxY), new Vector2(maxX, maxY));
		Segment(zone, "Right", new Vector2(maxX, maxY), new Vector2(maxX, minY));
		return zone;
	}

	static void Segment(CameraZone zone, string name, Vector2 start, Vector2 end)
	{
		GameObject go = Kit.Obj(name, zone.gameObject);
		go.AddComponent<MeshRenderer>();
		CameraSegment segment = go.AddComponent<CameraSegment>();
		segment.m_Start = start;
		segment.m_End = end;
	}

	// An input action whose key is the one kept in the save for that use (InputWrapper.KeyType).
	static MPInputAction SavedKeyAction(GameObject parent, string name, InputWrapper.KeyType key)
	{
		MPInputAction action = Kit.Action(parent, name, KeyCode.None);
		MPKeyboardInput input = (MPKeyboardInput)action.inputs[0];
		input.useSavedKey = true;
		input.savedKey = key;
		return action;
	}
}
