/*
 * Builds small scenes on top of the test level and plays them as a player would, then checks the
 * outcome through the objects' state and the notifications a Recorder catches. Each test starts
 * from TestGame.Level, adds its objects through the static builders, which make them inside
 * Engine.Build, and moves time on with Host.Press, Host.Wait and Host.Frames or the Hold and Nudge
 * helpers. Using an inventory item is stood in for by Item, which posts OnInventoryItemClicked,
 * and checkpoints by CheckPoint. The builders share the level's first floor, found by path, and
 * place interactive points relative to the player's start, which the builders' comments put at
 * (480, 352). Retry and checkpoint notifications posted by hand check that each interaction puts
 * back or keeps its state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The interactions of a level, each in the host's level with the objects its job needs: hiding places,
// pipes, coffee, laxative and donut, conveyor belts, the container, the chair, the window, the panel,
// the photocopier and the security door; then the rules they rest on.
public class InteractionTests
{
	/// <summary>
	/// Looked up by path on each call rather than kept, so every test reaches whichever object
	/// bears that path in its own level.
	/// </summary>
	static GameObject Floor()
	{
		return GameObject.Find("Board/Floor0");
	}

	// An object of the floor's decor with a picture and a click zone; the player within 32 units of
	// position + interactivePosition is in its range.
	static GameObject Interactive(string name, Vector3 position, Vector3 interactivePosition)
	{
		GameObject go = Kit.Path(Floor(), "Decor/" + name);
		go.transform.position = position;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<tk2dSprite>();
		// The click zone is a 64 by 64 box on a child named Zone. Range is measured from the
		// interactive point: for Cupboard, (420, 352) + (80, 0) gives (500, 352), 20 units from
		// the start and so within 32.
		Kit.Obj("Zone", go).AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
		go.AddComponent<InteractiveObject>().m_InteractivePosition = interactivePosition;
		return go;
	}

	// An animated sprite under a parent with the clips of the clip data, playing the first.
	static tk2dAnimatedSprite Animated(GameObject parent, string name, params string[] clips)
	{
		GameObject go = Kit.Sprite(parent, name);
		tk2dSpriteAnimation library = go.AddComponent<tk2dSpriteAnimation>();
		library.clips = tk2dSpriteAnimation.LoadClips(clips);
		tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
		sprite.anim = library;
		// clipId 0 selects the first clip name given, such as Wood_Idle for the cupboard, which
		// the cupboard test later expects to see replaced by Wood_In.
		sprite.clipId = 0;
		return sprite;
	}

	// The fog over the floor, its two masks hidden.
	static Fog Fog()
	{
		// The result is assigned inside the delegate, so this and the other builders rely on
		// Engine.Build having run it by the time it returns.
		Fog fog = null;
		Engine.Build(delegate
		{
			GameObject go = Kit.Obj("Fog", Floor());
			fog = go.AddComponent<Fog>();
			// Perso is the player object of the level built by TestGame.Level.
			fog.m_Player = GameObject.Find("Perso").transform;
			fog.m_NormalMask = Kit.Sprite(go, "Mask");
			fog.m_BorderMask = Kit.Sprite(go, "BorderMask");
			// Starting both masks hidden lets the tests read each mask's activeSelf as the fog's
			// mode: the normal mask for a cupboard or darkness, the border mask in the pipes.
			fog.m_NormalMask.SetActive(false);
			fog.m_BorderMask.SetActive(false);
		});
		return fog;
	}

	/// <summary>
	/// Stands in for a click on an inventory slot: it posts OnInventoryItemClicked with no sender
	/// and only the item's name in the data.
	/// </summary>
	static void Item(string itemName)
	{
		Hashtable data = new Hashtable();
		data.Add("itemName", itemName);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnInventoryItemClicked", data);
	}

	/// <summary>
	/// Two frames pass after the release before the test goes on; Hold(0.3f, KeyCode.LeftArrow)
	/// moves a free player more than 20 units left in the cupboard test.
	/// </summary>
	static void Hold(float seconds, KeyCode key)
	{
		Input.SetKey(key, true);
		Host.Wait(seconds);
		Input.SetKey(key, false);
		Host.Frames(2);
	}

	// A key pressed for one frame, then the time for a cell's crawl.
	static void Nudge(KeyCode key)
	{
		// One frame with the key down moves a crawling player one cell, as from (512, 512) to
		// (544, 512) in the pipe test.
		Input.SetKey(key, true);
		Host.Frames(1);
		Input.SetKey(key, false);
		Host.Wait(0.5f);
	}

	/// <summary>
	/// A missing child counts as hidden; activeSelf looks at the child alone, not at whether its
	/// parents are active.
	/// </summary>
	static bool Shown(GameObject go, string icon)
	{
		Transform t = go.transform.Find(icon);
		return t != null && t.gameObject.activeSelf;
	}

	// A wooden cupboard whose interactive point is 20 units right of the player's start.
	static GameObject Cupboard()
	{
		GameObject cupboard = null;
		Engine.Build(delegate
		{
			// The clips are given in the order Idle, In, Out, so the cupboard starts idle.
			cupboard = Interactive("Cupboard", new Vector3(420, 352, 0), new Vector3(80, 0, 0));
			cupboard.AddComponent<CupboardInteraction>().m_AnimatedSprite = Animated(cupboard, "Open", "Wood_Idle", "Wood_In", "Wood_Out");
		});
		// Two frames pass before returning, so a test can check the cupboard's icons straight
		// after building it.
		Host.Frames(2);
		return cupboard;
	}

	[Fact]
	public void TheCupboardHidesThePlayerUnderTheFogAndItsExitIconLetsHimOut()
	{
		MovingObject perso = TestGame.Level();
		Fog fog = Fog();
		GameObject cupboard = Cupboard();
		// Set up after building, so nothing sent while the fog and cupboard were made is in the
		// record.
		Recorder heard = Recorder.Observe("OnActivateFog", "OnDeActivateFog", "OnCameraLock", "OnCameraUnlock", "OnEnableInteractions");
		Assert.True(Shown(cupboard, "Pop_Action"));
		Vector3 start = perso.transform.position;

		// Return uses the cupboard in range: the player is moved onto its point (500, 352),
		// hidden, frozen, and the cupboard plays Wood_In.
		Host.Press(KeyCode.Return);
		Assert.Equal(MovingObject.HiddenMode.Cupboard, perso.GetHiddenMode());
		Assert.Equal(new Vector3(500, 352), (Vector3)(Vector2)perso.transform.position);
		Assert.False(perso.GetComponent<Renderer>().enabled);
		Assert.False(perso.CanMove());
		Assert.Equal("Wood_In", cupboard.transform.Find("Open").GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Assert.False(Shown(cupboard, "Pop_Getout"));
		// The exit icon waits on the way in: absent just after the press, shown 0.6 s later, with
		// the fog and the camera lock now on.
		Host.Wait(0.6f);
		Assert.True(Shown(cupboard, "Pop_Getout"));
		Assert.True(fog.m_NormalMask.activeSelf);
		Assert.Equal(new List<string> { "OnActivateFog", "OnCameraLock" }, heard.m_Names);

		// A second Return takes the icon away at once; 0.6 s later the player stands exactly where
		// he started, visible and free, and the unlock notifications follow the lock ones in
		// order.
		Host.Press(KeyCode.Return);
		Assert.False(Shown(cupboard, "Pop_Getout"));
		Host.Wait(0.6f);
		Assert.Equal(MovingObject.HiddenMode.None, perso.GetHiddenMode());
		Assert.Equal(start, perso.transform.position);
		Assert.True(perso.GetComponent<Renderer>().enabled);
		Assert.True(perso.CanMove());
		Assert.False(fog.m_NormalMask.activeSelf);
		Assert.Equal(new List<string> { "OnActivateFog", "OnCameraLock", "OnDeActivateFog", "OnCameraUnlock", "OnEnableInteractions" }, heard.m_Names);
		// Walking left afterwards shows the player has control again.
		Hold(0.3f, KeyCode.LeftArrow);
		Assert.True(perso.transform.position.x < start.x - 20);
	}

	[Fact]
	public void TheNewspaperHoldsThePlayerUntilItIsPutAwayAndTheBoxHidesHimOnlyWhileHeStandsStill()
	{
		MovingObject perso = TestGame.Level();
		Vector3 start = perso.transform.position;
		// The newspaper needs no object: it hides the player in Newspaper mode, playing Stand-02,
		// and holding left leaves him in place.
		Item("Inv_Newspaper");
		Host.Frames(1);
		Assert.Equal(MovingObject.HiddenMode.Newspaper, perso.GetHiddenMode());
		Assert.Equal("Stand-02_000", TestGame.Clip(perso));
		Hold(0.3f, KeyCode.LeftArrow);
		Assert.Equal(start, perso.transform.position);

		// Putting it away plays Journal-Out, during which he cannot move; 0.6 s later he is on
		// Stand-01 and free.
		Item("Inv_Newspaper");
		Host.Frames(1);
		Assert.Equal(MovingObject.HiddenMode.None, perso.GetHiddenMode());
		Assert.Equal("Journal-Out_000", TestGame.Clip(perso));
		Assert.False(perso.CanMove());
		Host.Wait(0.6f);
		Assert.Equal("Stand-01_000", TestGame.Clip(perso));
		Assert.True(perso.CanMove());

		// The box hides him only while he stands still: walking with it leaves hidden mode and
		// plays Walk-Carton_090 while the key is down, and two frames after the release he is in
		// Box mode again, having moved.
		Item("Inv_Box");
		Host.Frames(1);
		Assert.Equal(MovingObject.HiddenMode.Box, perso.GetHiddenMode());
		Assert.Equal("Stand-04_000", TestGame.Clip(perso));
		Input.SetKey(KeyCode.LeftArrow, true);
		Host.Wait(0.3f);
		Assert.Equal(MovingObject.HiddenMode.None, perso.GetHiddenMode());
		Assert.Equal("Walk-Carton_090", TestGame.Clip(perso));
		Input.SetKey(KeyCode.LeftArrow, false);
		Host.Frames(2);
		Assert.Equal(MovingObject.HiddenMode.Box, perso.GetHiddenMode());
		Assert.True(perso.transform.position.x < start.x - 20);

		// Using the box a second time ends the hiding.
		Item("Inv_Box");
		Host.Frames(1);
		Assert.Equal(MovingObject.HiddenMode.None, perso.GetHiddenMode());
		Assert.False(perso.IsHiddenInBox());
	}
	// The pipes: a floor of pipes above the level's floor with its own grid, a pipe to climb into at the
	// player's feet, one to go down from 64 units right of where he comes up, a broken one a cell left.
	class Pipes
	{
		/// <summary>
		/// The Floor component of the pipes' own floor, Floor1.
		/// </summary>
		public Floor m_Floor;
		/// <summary>
		/// The pipes' picture, a sprite under Board beside the floors, shown and hidden with
		/// m_Floor.
		/// </summary>
		public GameObject m_Render;
		public GameObject m_Climb;
		public GameObject m_GoDown;
		public GameObject m_Fall;
	}

	static Pipes BuildPipes()
	{
		// The fields are filled inside the delegate and read by the tests after BuildPipes
		// returns.
		Pipes pipes = new Pipes();
		Engine.Build(delegate
		{
			Floor ground = Floor().GetComponent<Floor>();
			GameObject floor = Kit.Obj("Floor1", GameObject.Find("Board"));
			pipes.m_Floor = floor.AddComponent<Floor>();
			GameObject gridObject = Kit.Obj("Grid", floor);
			// The tile map and the Grid of 40 by 24 give the pipes' floor a grid of its own, which
			// the player is moved onto when he climbs in.
			tk2dTileMap map = gridObject.AddComponent<tk2dTileMap>();
			map.partitionSizeX = 32;
			map.height = 24;
			Grid grid = gridObject.AddComponent<Grid>();
			grid.m_Width = 40;
			grid.m_Height = 24;
			// PlayerLayer gives the player a place on this floor.
			Kit.Obj("PlayerLayer", floor);
			pipes.m_Render = Kit.Sprite(GameObject.Find("Board"), "Floor1_Render");

			// Its interactive point is (480, 384) + (0, -32) = (480, 352), the player's start.
			pipes.m_Climb = Interactive("Pipe_In", new Vector3(480, 384, 0), new Vector3(0, -32, 0));
			ClimbInteraction climb = pipes.m_Climb.AddComponent<ClimbInteraction>();
			climb.m_ClimbAnimation = Animated(pipes.m_Climb, "Climbing", "Pipe_Climb");
			climb.m_FloorToDisplay = pipes.m_Floor;
			climb.m_RenderDataToDisplay = pipes.m_Render;

			pipes.m_GoDown = Kit.Path(floor, "Decor/Pipe_Out");
			pipes.m_GoDown.transform.position = new Vector3(576, 480, 0);
			pipes.m_GoDown.AddComponent<MeshRenderer>();
			// Its point is (576, 480) + (0, 32) = (576, 512); Climb brings the player up at (512,
			// 512), and one nudge right puts him at (544, 512), 32 units away and so in range.
			pipes.m_GoDown.AddComponent<InteractiveObject>().m_InteractivePosition = new Vector3(0, 32, 0);
			GoDownInteraction down = pipes.m_GoDown.AddComponent<GoDownInteraction>();
			down.m_GoDownAnimation = Animated(pipes.m_GoDown, "GoingDown", "Pipe_GoDown");
			// Going down leads to the ground floor and hides the pipes' floor and picture.
			down.m_FloorToGo = ground;
			down.m_FloorToHide = pipes.m_Floor;
			down.m_RenderDataToHide = pipes.m_Render;

			pipes.m_Fall = Kit.Path(floor, "Decor/Pipe_Broken");
			pipes.m_Fall.transform.position = new Vector3(480, 512, 0);
			pipes.m_Fall.AddComponent<MeshRenderer>();
			// The broken pipe uses a radius of 8 and no offset; its point (480, 512) is one cell
			// left of (512, 512), so one nudge left lands the player on it.
			pipes.m_Fall.AddComponent<InteractiveObject>().m_Radius = 8;
			FallInteraction fall = pipes.m_Fall.AddComponent<FallInteraction>();
			// The fall plays on the floor below, as the pipes' floor is hidden when it starts.
			fall.m_FallAnimation = Animated(Floor(), "Decor/Falling", "Pipe_Fall");
			// Broken is the picture the pipe takes once the fall has happened.
			fall.m_BrokenVersion = Kit.Sprite(pipes.m_Fall, "Broken");
			fall.m_FloorToGo = ground;
			fall.m_FloorToHide = pipes.m_Floor;
			fall.m_RenderDataToHide = pipes.m_Render;
		});
		Host.Frames(2);
		return pipes;
	}

	// From the icon of the pipe at his feet, the player climbs into the pipes and crawls there.
	static void Climb(MovingObject perso, Pipes pipes)
	{
		// Climb checks the whole way in: after Return the player is hidden and frozen during the
		// climb, and 0.6 s later he is on the shown pipes' floor at (512, 512), crawling and
		// visible.
		Assert.True(Shown(pipes.m_Climb, "Pop_Action"));
		Host.Press(KeyCode.Return);
		Assert.False(perso.GetComponent<Renderer>().enabled);
		Assert.False(perso.CanMove());
		Host.Wait(0.6f);
		Assert.True(pipes.m_Floor.gameObject.activeSelf);
		Assert.Same(pipes.m_Floor, perso.m_CurrentFloor);
		Assert.Equal(new Vector2(512, 512), (Vector2)perso.transform.position);
		Assert.True(perso.IsCrawling());
		Assert.Equal("Stand-03_180", TestGame.Clip(perso));
		Assert.True(perso.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void ThePlayerClimbsIntoAPipeCrawlsCellByCellAndGoesDownAnotherWithTheFogInPipeMode()
	{
		MovingObject perso = TestGame.Level();
		Fog fog = Fog();
		Pipes pipes = BuildPipes();
		Recorder heard = Recorder.Observe("OnPlayerInPipe", "OnPlayerOutPipe", "OnEnterBorderPipe", "OnLeaveBorderPipe", "OnEnableInteractions");
		Climb(perso, pipes);
		// Entering the pipes sends only OnPlayerInPipe, switches the fog to its border mask, and
		// moves the player from the ground grid onto the pipes' grid.
		Assert.Equal(new List<string> { "OnPlayerInPipe" }, heard.m_Names);
		Assert.True(fog.m_BorderMask.activeSelf);
		Assert.Same(pipes.m_Floor.GetComponentInChildren<Grid>().GetPlayer(), perso);
		Assert.Null(Floor().GetComponentInChildren<Grid>().GetPlayer());

		// One cell right brings the go-down pipe into range and sends OnEnterBorderPipe second.
		Nudge(KeyCode.RightArrow);
		Assert.Equal(new Vector2(544, 512), (Vector2)perso.transform.position);
		Assert.True(Shown(pipes.m_GoDown, "Pop_Action"));
		Assert.Equal("OnEnterBorderPipe", heard.m_Names[1]);

		// Going down hides the pipes' floor and picture and puts the player back on the ground
		// floor at (608, 461), walking and free, with the border mask gone.
		Host.Press(KeyCode.Return);
		Host.Wait(0.6f);
		Assert.False(pipes.m_Floor.gameObject.activeSelf);
		Assert.False(pipes.m_Render.activeSelf);
		Assert.Same(Floor().GetComponent<Floor>(), perso.m_CurrentFloor);
		Assert.Equal(new Vector2(608, 461), (Vector2)perso.transform.position);
		Assert.False(perso.IsCrawling());
		Assert.True(perso.CanMove());
		Assert.False(fog.m_BorderMask.activeSelf);
		Assert.Equal(new List<string> { "OnPlayerInPipe", "OnEnterBorderPipe", "OnPlayerOutPipe", "OnEnableInteractions" }, heard.m_Names);
		// From x = 608, walking left below 590 shows the player moves again.
		Hold(0.3f, KeyCode.LeftArrow);
		Assert.True(perso.transform.position.x < 590);
	}

	[Fact]
	public void AtABrokenPipeThePlayerStopsASecondThenFallsToTheFloorBelow()
	{
		MovingObject perso = TestGame.Level();
		Pipes pipes = BuildPipes();
		Climb(perso, pipes);
		// Observed only after the climb, so the climb's own notifications are left out.
		Recorder heard = Recorder.Observe("OnPlayerStopped", "OnPlayerOutPipe");

		// One cell left reaches the broken pipe: its question icon shows, the player stops and
		// OnPlayerStopped is heard first.
		Nudge(KeyCode.LeftArrow);
		Assert.True(Shown(pipes.m_Fall, "Pop_Question"));
		Assert.False(perso.CanMove());
		Assert.Equal(new List<string> { "OnPlayerStopped" }, heard.m_Names);
		// 0.8 s later the pipe is swapped for its broken look and the pipes' floor hidden; 0.6 s
		// after that the player has landed on the ground floor at (512, 429), free, and
		// OnPlayerOutPipe has followed.
		Host.Wait(0.8f);
		Assert.False(pipes.m_Fall.GetComponent<Renderer>().enabled);
		Assert.True(pipes.m_Fall.transform.Find("Broken").GetComponent<Renderer>().enabled);
		Assert.False(pipes.m_Floor.gameObject.activeSelf);
		Host.Wait(0.6f);
		Assert.Same(Floor().GetComponent<Floor>(), perso.m_CurrentFloor);
		Assert.Equal(new Vector2(512, 429), (Vector2)perso.transform.position);
		Assert.True(perso.CanMove());
		Assert.Equal("OnPlayerOutPipe", heard.m_Names[1]);
	}
	// A member of the staff on the floor, in the first of its clips.
	static MovingObject Npc(string name, Vector3 position, params string[] clips)
	{
		MovingObject npc = null;
		Engine.Build(delegate
		{
			// The staff member is made on the floor's PlayerLayer, where the player also stands.
			GameObject go = Kit.Path(Floor(), "PlayerLayer/" + name);
			go.transform.position = position;
			go.AddComponent<MeshRenderer>();
			// The animation is built under the same parent and name as the staff member and plays
			// on its own, starting with the first clip given.
			Animated(go.transform.parent.gameObject, name, clips).playAutomatically = true;
			go.AddComponent<Item>();
			// MovingObject is added after Item on the same object.
			npc = go.AddComponent<MovingObject>();
		});
		return npc;
	}

	// A computer on a desk at the player's feet, its screen on.
	static ComputerPNJInteraction Computer()
	{
		ComputerPNJInteraction computer = null;
		Engine.Build(delegate
		{
			// Its point is (480, 400) + (0, -48) = (480, 352), at the player's start.
			GameObject go = Interactive("Computer", new Vector3(480, 400, 0), new Vector3(0, -48, 0));
			computer = go.AddComponent<ComputerPNJInteraction>();
			// The broken look, the explosion and the two wallpapers are children the interaction
			// switches on and off.
			computer.m_BrokenAnimation = Kit.Sprite(go, "Broken");
			computer.m_ExplosionAnimation = Animated(go, "Explosion", "Explosion").gameObject;
			computer.m_WallpaperOn = Kit.Sprite(go, "On");
			computer.m_WallpaperOff = Kit.Sprite(go, "Off");
		});
		Host.Frames(2);
		return computer;
	}

	[Fact]
	public void CoffeeOnAComputerBreaksItAndSurprisesTheOneWhoSitsDownToTypeThere()
	{
		MovingObject perso = TestGame.Level();
		// Observing before the computer is built catches its first prompt, which offers
		// Inv_Coffee.
		Recorder heard = Recorder.Observe("OnActivateInventoryItem", "OnRemoveItemFromInventory", "OnBrokenComputerUsed");
		ComputerPNJInteraction computer = Computer();
		MovingObject npc = Npc("Employee", new Vector3(416, 448, 0), "Stand_000", "Typing_000", "Sit-000-looking_000");
		// Links the employee to this computer, so his typing is checked against its state.
		npc.m_Computer = computer;
		Host.Frames(2);
		Assert.Equal("Inv_Coffee", heard.m_Data[0]["itemName"]);

		// The coffee breaks the computer at once: the broken look and explosion show, the player
		// plays Action_180 and is frozen, and the coffee leaves the inventory.
		Item("Inv_Coffee");
		Assert.True(computer.m_BrokenAnimation.activeSelf);
		Assert.True(computer.m_ExplosionAnimation.activeSelf);
		Assert.Equal("Action_180", TestGame.Clip(perso));
		Assert.False(perso.CanMove());
		Assert.Equal(new List<string> { "OnActivateInventoryItem", "OnRemoveItemFromInventory" }, heard.m_Names);
		// 0.6 s later the explosion is over and the player is free.
		Host.Wait(0.6f);
		Assert.False(computer.m_ExplosionAnimation.activeSelf);
		Assert.True(perso.CanMove());

		// The employee sits down to type: the screen stays dark and he looks up, surprised.
		npc.SetAnimation("Typing_000");
		Assert.Equal("OnBrokenComputerUsed", heard.m_Names[2]);
		Assert.True(npc.IsSurprised());
		Assert.Equal("Sit-000-looking_000", TestGame.Clip(npc));
		Assert.True(npc.transform.Find("Pop_Question").gameObject.activeSelf);
		Assert.True(computer.m_WallpaperOn.activeSelf);
	}

	[Fact]
	public void ASpikedCoffeeCupInfectsTheOneWhoDrinksFromIt()
	{
		MovingObject perso = TestGame.Level();
		// Observing before the cup is built catches its first prompt, which offers Inv_Laxative.
		Recorder heard = Recorder.Observe("OnActivateInventoryItem", "OnDeactivateInventoryItem", "OnInfectedByLaxative");
		CoffeeCupInteraction cup = null;
		Engine.Build(delegate
		{
			cup = Interactive("Cup", new Vector3(480, 400, 0), new Vector3(0, -48, 0)).AddComponent<CoffeeCupInteraction>();
		});
		MovingObject npc = Npc("Employee", new Vector3(416, 448, 0), "Stand_000", "Drinking_000");
		// Links the employee to this cup, so his drinking is checked against it.
		npc.m_CoffeCup = cup.gameObject;
		Host.Frames(2);
		Assert.Equal("Inv_Laxative", heard.m_Data[0]["itemName"]);

		// The laxative spikes the cup at once while the player plays Action_180.
		Item("Inv_Laxative");
		Assert.True(cup.IsInfected());
		Assert.Equal("Action_180", TestGame.Clip(perso));
		Host.Wait(0.6f);
		// The action withdrew the prompt and gave it back once over.
		Assert.Equal(new List<string> { "OnActivateInventoryItem", "OnDeactivateInventoryItem", "OnActivateInventoryItem" }, heard.m_Names);

		// The employee takes the cup: the prompt goes, and at the sip he is infected, once.
		npc.SetAnimation("Drinking_000");
		Assert.False(cup.gameObject.activeSelf);
		Assert.False(cup.IsInfected());
		Assert.Equal("OnDeactivateInventoryItem", heard.m_Names[3]);
		// 1.2 s after the sip starts there are five names, the fifth OnInfectedByLaxative sent by
		// the employee himself.
		Host.Wait(1.2f);
		Assert.Equal(5, heard.m_Names.Count);
		Assert.Equal("OnInfectedByLaxative", heard.m_Names[4]);
		Assert.Same(npc, heard.m_Senders[4]);
	}

	[Fact]
	public void ADonutPutDownIsAddedAtThePlayersFeetAndASecurityAgentWhoSeesItLooksAtIt()
	{
		MovingObject perso = TestGame.Level();
		// The agent stands at (480, 480), 128 units above the player's start, and is made a
		// security agent.
		MovingObject agent = Npc("Agent", new Vector3(480, 480, 0), "Stand_000");
		agent.gameObject.AddComponent<SecurityAgent>();
		Recorder heard = Recorder.Observe("OnPlayerStopped", "OnRemoveItemFromInventory", "OnAddDonut", "OnEnableInteractions");
		Host.Frames(2);

		// Putting the donut down plays Pose_000 and freezes the player; the stop and the removal
		// come at once, while the agent has not yet reacted.
		Item("Inv_RadioactiveDonut");
		Assert.Equal("Pose_000", TestGame.Clip(perso));
		Assert.False(perso.CanMove());
		Assert.Equal(new List<string> { "OnPlayerStopped", "OnRemoveItemFromInventory" }, heard.m_Names);
		Assert.Equal("Inv_RadioactiveDonut", heard.m_Data[1]["itemName"]);
		Assert.False(agent.IsStopped());

		// 0.6 s later the donut is added 5 units below the start, at (480, 347), with its type,
		// the interactions come back and the agent has stopped to look.
		Host.Wait(0.6f);
		Assert.Equal(new List<string> { "OnPlayerStopped", "OnRemoveItemFromInventory", "OnAddDonut", "OnEnableInteractions" }, heard.m_Names);
		Assert.Equal((Vector2)Scenes.s_PlayerStart - new Vector2(0, 5), (Vector2)(Vector3)heard.m_Data[2]["position"]);
		Assert.Equal("Inv_RadioactiveDonut", heard.m_Data[2]["donutType"]);
		Assert.True(perso.CanMove());
		Assert.True(agent.IsStopped());
	}
	// A belt above the player's start, from its entry landing (288, 480) to its exit landing (640, 480);
	// it carries from (320, 480) to (608, 480), rising to a height of 16 on its way.
	static ConveyorBelt Belt()
	{
		ConveyorBelt belt = null;
		Engine.Build(delegate
		{
			GameObject go = Kit.Sprite(Floor(), "Decor/Belt");
			go.transform.position = new Vector3(464, 480, 0);
			belt = go.AddComponent<ConveyorBelt>();
			// The ID is carried by whatever the belt takes; the bomb test checks it as
			// m_ConveyorBeltID 1.
			belt.m_ID = 1;
			belt.m_ConveyorPoints = new List<ConveyorPoint>();
			float[] xs = { 288, 320, 464, 608, 640 };
			float[] heights = { 0, 0, 16, 0, 0 };
			// The five points run along y = 480; the middle one, at the belt's own x of 464, is
			// the only one raised, to 16, so a rider peaks there.
			for (int i = 0; i < xs.Length; i++)
			{
				ConveyorPoint point = new ConveyorPoint();
				point.m_Position = new Vector3(xs[i], 480, 0);
				point.m_Height = heights[i];
				belt.m_ConveyorPoints.Add(point);
			}
		});
		return belt;
	}

	// An entry onto the belt at the player's feet, for the way it runs normally or reversed.
	static ConveyorBeltJumpInteraction Entry(ConveyorBelt belt, bool reversed)
	{
		ConveyorBeltJumpInteraction entry = null;
		Engine.Build(delegate
		{
			// The name follows the direction, so a normal and a reversed entry can stand on one
			// floor.
			GameObject go = Interactive(reversed ? "Entry_Reversed" : "Entry", new Vector3(480, 400, 0), new Vector3(0, -48, 0));
			entry = go.AddComponent<ConveyorBeltJumpInteraction>();
			entry.m_ConveyorBelt = belt;
			entry.m_ReversedEntry = reversed;
		});
		Host.Frames(2);
		return entry;
	}

	[Fact]
	public void ThePlayerJumpsOnAConveyorBeltIsCarriedToItsEndAndWalksOffThere()
	{
		MovingObject perso = TestGame.Level();
		ConveyorBelt belt = Belt();
		ConveyorBeltJumpInteraction entry = Entry(belt, false);
		Recorder heard = Recorder.Observe("OnDisableInventory", "OnEnableInteractions", "OnObjectFallenFromConveyorBelt");
		Assert.True(Shown(entry.gameObject, "Pop_Action"));

		// Return boards the belt: the player is frozen and OnDisableInventory carries itemsToSave
		// with Inv_Box and Inv_Projectile.
		Host.Press(KeyCode.Return);
		Assert.False(perso.CanMove());
		Assert.Equal(new List<string> { "Inv_Box", "Inv_Projectile" }, heard.m_Data[0]["itemsToSave"]);
		// After 1.0 s he is near the raised middle point, x between 440 and 480 and height above
		// 12 of the 16, still on y = 480.
		Host.Wait(1.0f);
		Vector3 p = perso.transform.position;
		Assert.InRange(p.x, 440.0f, 480.0f);
		Assert.Equal(480.0f, p.y);
		Assert.True(perso.GetComponent<Item>().GetHeight() > 12);
		// Pressing down while carried leaves y at 480.
		Hold(0.2f, KeyCode.DownArrow);
		Assert.Equal(480.0f, perso.transform.position.y);

		// After 1.0 s more he has been set down on the exit landing (640, 480) at height 0, free,
		// and the fallen notification names him.
		Host.Wait(1.0f);
		Assert.Equal(new Vector2(640, 480), (Vector2)perso.transform.position);
		Assert.Equal(0.0f, perso.GetComponent<Item>().GetHeight());
		Assert.True(perso.CanMove());
		Assert.Equal(new List<string> { "OnDisableInventory", "OnEnableInteractions", "OnObjectFallenFromConveyorBelt" }, heard.m_Names);
		Assert.Same(perso.gameObject, heard.m_Data[2]["object"]);
		// Off the belt, the same key now moves him below 460.
		Hold(0.3f, KeyCode.DownArrow);
		Assert.True(perso.transform.position.y < 460);
	}

	[Fact]
	public void TheBeltSwitchGoesNormalOffReversedOffNormalAndOnlyTheEntryForTheWayTheBeltRunsIsOffered()
	{
		MovingObject perso = TestGame.Level();
		ConveyorBelt belt = Belt();
		ConveyorBeltSwitchInteraction button = null;
		Engine.Build(delegate
		{
			// Its point is (400, 352) + (64, 0) = (464, 352), 16 units left of the start, so it is
			// in range together with both entries at (480, 352).
			GameObject go = Interactive("Switch", new Vector3(400, 352, 0), new Vector3(64, 0, 0));
			button = go.AddComponent<ConveyorBeltSwitchInteraction>();
			button.m_ConveyorBelt = belt;
			button.m_LightNormal = Kit.Sprite(go, "Light_Normal");
			button.m_LightReversed = Kit.Sprite(go, "Light_Reversed");
		});
		ConveyorBeltJumpInteraction entry = Entry(belt, false);
		ConveyorBeltJumpInteraction back = Entry(belt, true);
		Renderer normal = button.m_LightNormal.GetComponent<Renderer>();
		Renderer reversed = button.m_LightReversed.GetComponent<Renderer>();
		// The belt starts Normal, with only the normal light on.
		Assert.True(normal.enabled);
		Assert.False(reversed.enabled);

		// The states expected after each press, starting from Normal.
		ConveyorBelt.ConveyorBeltState[] cycle = {
			ConveyorBelt.ConveyorBeltState.Off, ConveyorBelt.ConveyorBeltState.Reversed,
			ConveyorBelt.ConveyorBeltState.Off, ConveyorBelt.ConveyorBeltState.Normal };
		foreach (ConveyorBelt.ConveyorBeltState state in cycle)
		{
			// The switch's icon, made first, is the one a Validate finds first.
			Host.Press(KeyCode.Return);
			Assert.Equal(state, belt.m_State);
			Assert.Equal(state == ConveyorBelt.ConveyorBeltState.Normal, normal.enabled);
			Assert.Equal(state == ConveyorBelt.ConveyorBeltState.Reversed, reversed.enabled);
			// The normal entry is offered only while the belt runs and is not reversed, the
			// reversed entry while IsReversed is true; with Reversed, entry is false and back is
			// true.
			Assert.Equal(state != ConveyorBelt.ConveyorBeltState.Off && !belt.IsReversed(), entry.IsActivable());
			Assert.Equal(belt.IsReversed(), back.IsActivable());
		}
	}
	// An item of the floor: a blank sprite of one picture, on a shelf or placed.
	static GameObject FloorItem(GameObject parent, string path)
	{
		GameObject go = Kit.Sprite(parent, path);
		// A collection of one blank sprite definition gives the sprite a picture to use.
		tk2dSpriteCollectionData collection = new tk2dSpriteCollectionData();
		collection.spriteDefinitions = new tk2dSpriteDefinition[] { new tk2dSpriteDefinition() };
		go.GetComponent<tk2dSprite>().collection = collection;
		go.AddComponent<Item>();
		return go;
	}

	[Fact]
	public void ABombDroppedOnABeltIsCarriedToItsEndAndARetryTakesItAway()
	{
		MovingObject perso = TestGame.Level();
		ConveyorBelt belt = Belt();
		GameObject upper = null;
		Engine.Build(delegate
		{
			// The game's prefab of a bomb, in its Resources folder.
			GameObject resources = new GameObject("Resources");
			// Kept inactive, so the prefabs' components do not start as scene objects.
			resources.SetActive(false);
			// The bomb carries a FallingObject, which later reports the belt it rides; the decoy
			// is a plain item.
			FloorItem(resources, "Prefabs/Inv_Bombe").AddComponent<FallingObject>();
			FloorItem(resources, "Prefabs/Inv_Leurre");

			// The belt's edge is interactive at (480, 352) and is itself an item.
			GameObject edge = Interactive("BeltEdge", new Vector3(480, 400, 0), new Vector3(0, -48, 0));
			edge.AddComponent<Item>();
			// UpperItems receives what is dropped on the belt; its child count shows whether the
			// bomb is there.
			upper = Kit.Obj("UpperItems", Floor());
			ConveyorBeltObjectInteraction drop = edge.AddComponent<ConveyorBeltObjectInteraction>();
			drop.m_ConveyorBelt = belt;
			drop.m_UpperItemBatcher = upper;
		});
		Recorder heard = Recorder.Observe("OnActivateInventoryItem", "OnRemoveItemFromInventory", "OnObjectFallenFromConveyorBelt");
		Host.Frames(2);
		// The edge offers two items, the second Inv_Leurre.
		Assert.Equal(new List<string> { "OnActivateInventoryItem", "OnActivateInventoryItem" }, heard.m_Names);
		Assert.Equal("Inv_Leurre", heard.m_Data[1]["itemName"]);

		// Right after the drop the player plays Action_180 and nothing is on the belt yet.
		Item("Inv_Bombe");
		Assert.Equal("Action_180", TestGame.Clip(perso));
		Assert.Equal(0, upper.transform.childCount);
		// 0.6 s later the bomb is on the belt with its ID 1, carried past the point at x = 320 but
		// not beyond 400, on y = 480.
		Host.Wait(0.6f);
		Assert.Equal(1, upper.transform.childCount);
		GameObject bomb = upper.transform.GetChild(0).gameObject;
		// The index is looked up, so the test does not depend on where the removal falls among the
		// other notifications.
		Assert.Equal("Inv_Bombe", heard.m_Data[heard.m_Names.IndexOf("OnRemoveItemFromInventory")]["itemName"]);
		Assert.Equal(1, bomb.GetComponent<FallingObject>().m_ConveyorBeltID);
		Assert.InRange(bomb.transform.position.x, 320.0f, 400.0f);
		Assert.Equal(480.0f, bomb.transform.position.y);

		// Two more seconds bring it to the exit landing (640, 480), where the fallen notification
		// names it.
		Host.Wait(2.0f);
		Assert.Equal(new Vector2(640, 480), (Vector2)bomb.transform.position);
		Assert.Same(bomb, heard.m_Data[heard.m_Names.IndexOf("OnObjectFallenFromConveyorBelt")]["object"]);

		NotificationCenter.DefaultCenter.PostNotification(null, "OnRetryLevel");
		Host.Frames(2);
		// A destroyed Unity object compares equal to null through Unity's == operator, which
		// Assert.Null would not use.
		Assert.True(bomb == null);
		Assert.Equal(0, upper.transform.childCount);
	}
	[Fact]
	public void ABombIsPlantedInAContainerOnlyByThePlayerAtIt()
	{
		MovingObject perso = TestGame.Level();
		ContainerInteraction container = null;
		Engine.Build(delegate
		{
			// Its point is (480, 480) + (0, -64) = (480, 416), 64 units above the start and so out
			// of range.
			GameObject go = Interactive("Trash", new Vector3(480, 480, 0), new Vector3(0, -64, 0));
			container = go.AddComponent<ContainerInteraction>();
			container.m_Bomb = Kit.Sprite(go, "Bomb");
		});
		Recorder heard = Recorder.Observe("OnActivateInventoryItem", "OnRemoveItemFromInventory");
		Host.Frames(2);
		// Out of range, the bomb is refused and no prompt has been heard.
		Item("Inv_Bombe");
		Host.Frames(1);
		Assert.False(container.HasBomb());
		Assert.Empty(heard.m_Names);

		// Moving the player onto the point brings the prompt within two frames.
		perso.transform.position = new Vector3(480, 416, perso.transform.position.z);
		Host.Frames(2);
		Assert.Equal("Inv_Bombe", heard.m_Data[0]["itemName"]);
		// Now the bomb is planted, with Action_180 and its removal from the inventory.
		Item("Inv_Bombe");
		Assert.True(container.HasBomb());
		Assert.Equal("Action_180", TestGame.Clip(perso));
		Assert.Equal(new List<string> { "OnActivateInventoryItem", "OnRemoveItemFromInventory" }, heard.m_Names);

		// A retry takes the bomb out again.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnRetryLevel");
		Host.Frames(2);
		Assert.False(container.HasBomb());
	}

	[Fact]
	public void AWindowIsDamagedThenBrokenItsZonesLeavingTheGridAndARetryMendsIt()
	{
		MovingObject perso = TestGame.Level();
		BreakableWindow window = null;
		Engine.Build(delegate
		{
			GameObject go = FloorItem(Floor(), "Decor/Window");
			go.transform.position = new Vector3(640, 256, 0);
			// The 64 by 32 box around (640, 256) spans x 608 to 672 and y 240 to 272.
			go.AddComponent<BoxCollider>().size = new Vector3(64, 32, 1);
			window = go.AddComponent<BreakableWindow>();
			// The collision point is (640, 224), 32 below the centre.
			window.m_RelativeCollisionPoint = new Vector3(0, -32, 0);
			// The damaged look stands on the same spot with the same box and starts hidden.
			window.m_DamagedVersion = FloorItem(Floor(), "Decor/Window_Damaged");
			window.m_DamagedVersion.transform.position = go.transform.position;
			window.m_DamagedVersion.AddComponent<BoxCollider>().size = new Vector3(64, 32, 1);
			window.m_BrokenVersion = Kit.Sprite(Floor(), "Decor/Window_Broken");
			Kit.Sprite(window.m_BrokenVersion, "Shard");
			window.m_BrokenVersion2 = Kit.Sprite(Floor(), "Decor/Window_Broken2");
		});
		Host.Frames(2);
		Recorder heard = Recorder.Observe("OnBookHit");
		// The collider grid of the player's grid shows whether the window still blocks its cell.
		RaycastGrid colliders = perso.GetGrid().m_ColliderGrid;
		Vector3 centre = window.transform.position;
		Renderer shard = window.m_BrokenVersion.transform.Find("Shard").GetComponent<Renderer>();
		Assert.True(colliders.PointInsideCollider(centre));
		Assert.False(window.m_DamagedVersion.GetComponent<Renderer>().enabled);
		Assert.False(shard.enabled);

		// Two weights thrown from the slot's key damage it; both leave the inventory.
		KeyCode key = StaticSave.GetKey(InputWrapper.KeyType.KEY_INVENTORY_1);
		TestGame.Give("Inv_Weight");
		TestGame.Give("Inv_Weight");
		// Both weights sit in slot 1.
		Assert.NotNull(GameObject.Find(TestGame.SLOT + "1/Inv_Weight_On"));
		// One press shoots and damages the window at once: the damaged look replaces the whole
		// one, it still blocks, and no OnBookHit is sent.
		Host.Press(key);
		Assert.StartsWith("Shoot_", TestGame.Clip(perso));
		Assert.False(window.GetComponent<Renderer>().enabled);
		Assert.True(window.m_DamagedVersion.GetComponent<Renderer>().enabled);
		Assert.True(colliders.PointInsideCollider(centre));
		Assert.False(window.IsBroken());
		Assert.Empty(heard.m_Names);
		Host.Wait(0.6f);
		// After 0.6 s slot 1 is gone, so both weights were used up.
		Assert.Null(GameObject.Find(TestGame.SLOT + "1"));

		// Three break it.
		TestGame.Give("Inv_Weight");
		TestGame.Give("Inv_Weight");
		TestGame.Give("Inv_Weight");
		// Three more weights from one press break it: the broken looks and the shard show and
		// exactly one OnBookHit is sent.
		Host.Press(key);
		Assert.True(window.IsBroken());
		Assert.False(window.m_DamagedVersion.GetComponent<Renderer>().enabled);
		Assert.True(window.m_BrokenVersion2.GetComponent<Renderer>().enabled);
		Assert.True(shard.enabled);
		// The window has left the grid: the line from y 208 to 304 crosses its band of 240 to 272
		// freely.
		Assert.False(colliders.PointInsideCollider(centre));
		Assert.True(perso.GetGrid().IsLineFree(new Vector2(640, 208), new Vector2(640, 304)));
		Assert.Single(heard.m_Names);

		// A retry mends it and puts its collider back.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnRetryLevel");
		Host.Frames(2);
		Assert.False(window.IsBroken());
		Assert.True(window.GetComponent<Renderer>().enabled);
		Assert.False(shard.enabled);
		Assert.True(colliders.PointInsideCollider(centre));
		// One hit on the mended window leaves it blocking.
		window.Hit(1);
		Assert.True(colliders.PointInsideCollider(centre));
	}

	[Fact]
	public void TheElectricalPanelCutsThePowerTheFogShowsTheStaffIsSurprisedAndTheLightComesBack()
	{
		MovingObject perso = TestGame.Level();
		Fog fog = Fog();
		ElectricalPanelInteraction panel = null;
		Engine.Build(delegate
		{
			// Its point is (480, 352), at the player's start.
			GameObject go = Interactive("Panel", new Vector3(480, 400, 0), new Vector3(0, -48, 0));
			panel = go.AddComponent<ElectricalPanelInteraction>();
			panel.m_PowerOffVersion = Kit.Sprite(go, "PowerOff");
		});
		// The employee starts typing, and has the looking clip to be surprised with.
		MovingObject npc = Npc("Employee", new Vector3(416, 448, 0), "Typing_000", "Sit-000-looking_000");
		Recorder heard = Recorder.Observe("OnActivateDarkness", "OnDarknessActivated", "OnDeActivateDarkness", "OnDarknessDeActivated");
		Host.Frames(2);
		Assert.False(panel.m_PowerOffVersion.activeSelf);
		Assert.True(Shown(panel.gameObject, "Pop_Action"));

		// Return cuts the power: the player plays Action_180, the panel shows its power-off look
		// and can no longer be used, the fog's normal mask shows and the employee looks up.
		Host.Press(KeyCode.Return);
		Assert.Equal("Action_180", TestGame.Clip(perso));
		Assert.True(panel.m_PowerOffVersion.activeSelf);
		Assert.False(Shown(panel.gameObject, "Pop_Action"));
		Assert.False(panel.IsActivable());
		Assert.True(fog.m_NormalMask.activeSelf);
		Assert.True(npc.IsSurprised());
		Assert.Equal("Sit-000-looking_000", TestGame.Clip(npc));
		Assert.Equal(new List<string> { "OnActivateDarkness", "OnDarknessActivated" }, heard.m_Names);
		// OnDarknessActivated carries the player's transform.
		Assert.Same(perso.transform, heard.m_Data[1]["playerTransform"]);

		// Cut again (by the blade): nothing more.
		panel.Activate(true, true);
		Assert.Equal(2, heard.m_Names.Count);
		// 0.6 s later the icon is still gone.
		Host.Wait(0.6f);
		Assert.False(Shown(panel.gameObject, "Pop_Action"));

		// DeActivate restores the power, fog and employee at once; the icon comes back two frames
		// later.
		panel.DeActivate(false);
		Assert.False(panel.m_PowerOffVersion.activeSelf);
		Assert.False(fog.m_NormalMask.activeSelf);
		Assert.False(npc.IsSurprised());
		Assert.Equal("Typing_000", TestGame.Clip(npc));
		Assert.Equal(new List<string> { "OnActivateDarkness", "OnDarknessActivated", "OnDeActivateDarkness", "OnDarknessDeActivated" }, heard.m_Names);
		Host.Frames(2);
		Assert.True(Shown(panel.gameObject, "Pop_Action"));
	}

	[Fact]
	public void TheLaserBladeShortCircuitsAPhotocopierInReachOnce()
	{
		MovingObject perso = TestGame.Level();
		PhotocopierPNJInteraction copier = null;
		PhotocopierPNJInteraction far = null;
		Engine.Build(delegate
		{
			GameObject go = Interactive("Photocopier", new Vector3(480, 400, 0), new Vector3(0, -48, 0));
			copier = go.AddComponent<PhotocopierPNJInteraction>();
			copier.m_BrokenAnimation = Kit.Sprite(go, "Broken");
			copier.m_ExplosionAnimation = Animated(go, "Explosion", "Explosion").gameObject;
			// The far copier's point is (480, 552), 200 units above the start and out of reach.
			GameObject other = Interactive("Photocopier_Far", new Vector3(480, 600, 0), new Vector3(0, -48, 0));
			far = other.AddComponent<PhotocopierPNJInteraction>();
			far.m_BrokenAnimation = Kit.Sprite(other, "Broken");
		});
		Host.Frames(2);
		Assert.False(copier.m_BrokenAnimation.activeSelf);
		// The blade is put in the inventory before its use is posted.
		TestGame.Give("Inv_Blade");

		// The blade attacks with Attack_000 and breaks only the copier in reach, showing its
		// explosion.
		Item("Inv_Blade");
		Assert.Equal("Attack_000", TestGame.Clip(perso));
		Assert.True(copier.m_BrokenAnimation.activeSelf);
		Assert.True(copier.m_ExplosionAnimation.activeSelf);
		Assert.False(far.m_BrokenAnimation.activeSelf);
		// The explosion ends within 0.6 s.
		Host.Wait(0.6f);
		Assert.False(copier.m_ExplosionAnimation.activeSelf);

		// A second blade use leaves the broken copier as it is, with no new explosion.
		Item("Inv_Blade");
		Assert.False(copier.m_ExplosionAnimation.activeSelf);
		Assert.True(copier.m_BrokenAnimation.activeSelf);
	}
	[Fact]
	public void TheInteractionsThatWaitOnADistributorComeBackOnceItIsPushedTwice()
	{
		MovingObject perso = TestGame.Level();
		DistributorInteraction machine = null;
		ElectricalPanelInteraction panel = null;
		Engine.Build(delegate
		{
			// Its point is (416, 352) + (64, 0) = (480, 352); each push moves it 32 left.
			GameObject go = Interactive("Distributor", new Vector3(416, 352, 0), new Vector3(64, 0, 0));
			machine = go.AddComponent<DistributorInteraction>();
			machine.m_PushMovement = new Vector3(-32, 0, 0);
			panel = Interactive("Panel", new Vector3(480, 400, 0), new Vector3(0, -48, 0)).AddComponent<ElectricalPanelInteraction>();
			// The panel waits on this distributor and is neither usable nor shown until then.
			panel.m_Distributor = machine;
		});
		Host.Frames(2);
		Assert.False(panel.IsActivable());
		Assert.False(Shown(panel.gameObject, "Pop_Action"));

		// The first push moves it to x = 384, point (448, 352), still 32 from the player and in
		// range.
		Host.Press(KeyCode.Return);
		Host.Wait(1.0f);
		Assert.Equal(1, machine.GetPushCount());
		// OnEnableInteractions is posted by hand before the panel is checked again.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnEnableInteractions");
		Host.Frames(2);
		Assert.False(panel.IsActivable());
		Assert.False(Shown(panel.gameObject, "Pop_Action"));

		// The second push brings it to 416 - 2 × 32 = 352, and the panel becomes usable with its
		// icon.
		Host.Press(KeyCode.Return);
		Host.Wait(1.0f);
		Assert.Equal(352.0f, machine.transform.position.x);
		Assert.True(panel.IsActivable());
		Assert.True(Shown(panel.gameObject, "Pop_Action"));

		// A retry puts the machine back, and the panel waits again.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnRetryLevel");
		Host.Frames(2);
		Assert.Equal(416.0f, machine.transform.position.x);
		Assert.False(panel.IsActivable());
	}

	// A security door in the way on the right of the player, its opened look beside it.
	static SecurityDoorInteraction SecurityDoor()
	{
		SecurityDoorInteraction door = null;
		Engine.Build(delegate
		{
			GameObject go = FloorItem(Floor(), "Decor/SecurityDoor");
			// The door's 32 by 96 box at (576, 352) blocks the way to the right of the player.
			go.transform.position = new Vector3(576, 352, 0);
			go.AddComponent<BoxCollider>().size = new Vector3(32, 96, 1);
			// Its point is (576, 352) + (-64, 0) = (512, 352), 32 units right of the start.
			go.AddComponent<InteractiveObject>().m_InteractivePosition = new Vector3(-64, 0, 0);
			Kit.Obj("Zone", go).AddComponent<BoxCollider>().size = new Vector3(32, 96, 1);
			door = go.AddComponent<SecurityDoorInteraction>();
			door.m_OpenedDoor = Kit.Sprite(Floor(), "Decor/SecurityDoor_Opened");
			// The handler lets a cutscene step target the door.
			go.AddComponent<CutsceneEventHandler>();
		});
		Host.Frames(2);
		return door;
	}

	[Fact]
	public void ACutsceneOpensTheSecurityDoorAndGoesOnWhenItIsOpen()
	{
		MovingObject perso = TestGame.Level();
		SecurityDoorInteraction door = SecurityDoor();
		RaycastGrid colliders = perso.GetGrid().m_ColliderGrid;
		Assert.True(colliders.PointInsideCollider(door.transform.position));
		Assert.False(door.m_OpenedDoor.activeSelf);
		Recorder heard = Recorder.Observe("OnCutsceneEvent", "OnDeactivateInventoryItem");

		// The step targets the door's handler and names DoorOpened as its finishing event.
		OpenSecurityDoor step = new GameObject("OpenSecurityDoor").AddComponent<OpenSecurityDoor>();
		step.m_Target = door.GetComponent<CutsceneEventHandler>();
		step.m_FinishedEvent = "DoorOpened";
		NotificationCenter.DefaultCenter.PostNotification(null, "OnStartCutscene");
		// Posted after OnStartCutscene; the door opens during FireEvent itself, leaving the grid
		// and no longer usable, and the card's prompt is withdrawn.
		step.FireEvent();
		Assert.False(door.GetComponent<Renderer>().enabled);
		Assert.True(door.m_OpenedDoor.activeSelf);
		Assert.False(colliders.PointInsideCollider(door.transform.position));
		Assert.False(door.IsActivable());
		// The cutscene is told on the next frame.
		Assert.Equal(new List<string> { "OnDeactivateInventoryItem" }, heard.m_Names);
		Host.Frames(1);
		Assert.Equal(new List<string> { "OnDeactivateInventoryItem", "OnCutsceneEvent" }, heard.m_Names);
		Assert.Equal("Inv_Card", heard.m_Data[0]["itemName"]);
		Assert.Equal("DoorOpened", heard.m_Data[1]["event"]);

		// A retry closes the door and puts it back in the grid.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnRetryLevel");
		Host.Frames(2);
		Assert.True(door.GetComponent<Renderer>().enabled);
		Assert.True(colliders.PointInsideCollider(door.transform.position));
	}
	/// <summary>
	/// Stand and walk clips for the facing angles 000 to 180 in steps of 45, plus typing and
	/// looking; the first, Stand_000, is the one played at the start.
	/// </summary>
	static readonly string[] s_Walker = {
		"Stand_000", "Stand_045", "Stand_090", "Stand_135", "Stand_180",
		"Walk_000", "Walk_045", "Walk_090", "Walk_135", "Walk_180", "Typing_000", "Sit-000-looking_000" };

	[Fact]
	public void AChairShowsItsPulledOutLookWhileAnEmployeeSitsAtItsPointOfHisRound()
	{
		TestGame.Level();
		ChairInteraction chair = null;
		Engine.Build(delegate
		{
			GameObject go = Kit.Sprite(Floor(), "Decor/Chair");
			// The chair stands 8 units below the employee's seat at (416, 448).
			go.transform.position = new Vector3(416, 440, 0);
			chair = go.AddComponent<ChairInteraction>();
			chair.m_InteractiveForm = Kit.Sprite(Floor(), "Decor/Chair_Used");
		});
		MovingObject npc = Npc("Employee", new Vector3(416, 448, 0), s_Walker);
		NavPath round = npc.gameObject.AddComponent<NavPath>();
		NavPath.NavPoint seat = new NavPath.NavPoint();
		seat.m_Position = new Vector3(416, 448, 0);
		// The seat is the employee's own position, where he waits 0.5 s typing and uses the chair.
		seat.m_WaitTime = 0.5f;
		seat.m_Animation = "Typing_000";
		seat.m_Interaction = chair;
		NavPath.NavPoint away = new NavPath.NavPoint();
		away.m_Position = new Vector3(416, 544, 0);
		// The wait of 100 keeps him at the second point for the rest of the test.
		away.m_WaitTime = 100;
		round.m_NavPoints = new NavPath.NavPoint[] { seat, away };
		Renderer used = chair.m_InteractiveForm.GetComponent<Renderer>();
		Assert.False(used.enabled);

		// After 0.3 s he types and the pulled-out look replaces the chair.
		Host.Wait(0.3f);
		Assert.Equal("Typing_000", TestGame.Clip(npc));
		Assert.True(used.enabled);
		Assert.False(chair.GetComponent<Renderer>().enabled);

		// After 1.0 s more, past the 0.5 s wait, he has left for (416, 544), above 470, and the
		// chair is back.
		Host.Wait(1.0f);
		Assert.False(used.enabled);
		Assert.True(chair.GetComponent<Renderer>().enabled);
		Assert.True(npc.transform.position.y > 470);

		// A chair with no pulled-out look gives its own point.
		Engine.Build(delegate
		{
			GameObject go = Interactive("Stool", new Vector3(480, 440, 0), new Vector3(0, 8, 0));
			chair = go.AddComponent<ChairInteraction>();
		});
		// With no pulled-out look, the point is the stool's own: (480, 440) + (0, 8) = (480, 448).
		Assert.Equal(new Vector2(480, 448), chair.GetActualInteractivePoint());
	}
	[Fact]
	public void WhileThePlayerHidesTheComputerAndTheCupWithdrawTheirPromptsAndIgnoreTheirItems()
	{
		MovingObject perso = TestGame.Level();
		ComputerPNJInteraction computer = Computer();
		CoffeeCupInteraction cup = null;
		Engine.Build(delegate
		{
			// Its point is (500, 400) + (-20, -48) = (480, 352), the same as the computer's.
			cup = Interactive("Cup", new Vector3(500, 400, 0), new Vector3(-20, -48, 0)).AddComponent<CoffeeCupInteraction>();
		});
		Recorder heard = Recorder.Observe("OnActivateInventoryItem", "OnDeactivateInventoryItem");
		Host.Frames(2);
		// The record is cleared so the later counts start from zero.
		Assert.Equal(new List<string> { "OnActivateInventoryItem" }, heard.m_Names);
		heard.m_Names.Clear();

		// Hiding behind the newspaper withdraws a prompt for each of the two objects.
		Item("Inv_Newspaper");
		Assert.Equal(new List<string> { "OnDeactivateInventoryItem", "OnDeactivateInventoryItem" }, heard.m_Names);
		// Coffee and laxative used while hidden leave both objects untouched and the player
		// hidden.
		Item("Inv_Coffee");
		Item("Inv_Laxative");
		Host.Frames(2);
		Assert.False(computer.m_BrokenAnimation.activeSelf);
		Assert.False(cup.IsInfected());
		Assert.Equal(MovingObject.HiddenMode.Newspaper, perso.GetHiddenMode());

		// Putting the newspaper away gives back both prompts after 0.6 s, four names in all, and
		// the coffee works again.
		Item("Inv_Newspaper");
		Host.Wait(0.6f);
		Assert.Equal(4, heard.m_Names.Count);
		Item("Inv_Coffee");
		Assert.True(computer.m_BrokenAnimation.activeSelf);
	}
	static void CheckPoint(string name, Vector3? at = null)
	{
		Hashtable data = new Hashtable();
		// The player's position defaults to the level's start; the camera position is zero.
		data.Add("playerPosition", at ?? Scenes.s_PlayerStart);
		data.Add("cameraPosition", Vector3.zero);
		NotificationCenter.DefaultCenter.PostNotification(null, name, data);
		// Two frames let every listener handle the notification before the test goes on.
		Host.Frames(2);
	}

	[Fact]
	public void ABrokenPipeStaysBrokenFromACheckpointAndIsWholeAgainFromTheLevelsStart()
	{
		MovingObject perso = TestGame.Level();
		Pipes pipes = BuildPipes();
		Climb(perso, pipes);
		Nudge(KeyCode.LeftArrow);
		// 1.5 s covers the 0.8 s before the fall and the 0.6 s of the fall.
		Host.Wait(1.5f);
		Renderer whole = pipes.m_Fall.GetComponent<Renderer>();
		Renderer broken = pipes.m_Fall.transform.Find("Broken").GetComponent<Renderer>();
		Assert.True(broken.enabled);

		// A checkpoint taken after the fall keeps the pipe broken on loading.
		CheckPoint("OnCheckPoint");
		CheckPoint("OnLoadCheckPoint");
		Assert.False(whole.enabled);
		Assert.True(broken.enabled);

		// From the start the pipe is whole, and so it is kept at a checkpoint reached then.
		CheckPoint("OnRetryLevel");
		Assert.True(whole.enabled);
		Assert.False(broken.enabled);
		// A checkpoint after the retry keeps the whole pipe on loading.
		CheckPoint("OnCheckPoint");
		CheckPoint("OnLoadCheckPoint");
		Assert.True(whole.enabled);
		Assert.False(broken.enabled);
	}

	[Fact]
	public void ACheckpointBeforeThePipesMendsTheBrokenPipeAndOneInThemKeepsThemShown()
	{
		MovingObject perso = TestGame.Level();
		Pipes pipes = BuildPipes();
		// Reached before the pipes were first shown, so the broken pipe has saved nothing.
		CheckPoint("OnCheckPoint");
		Climb(perso, pipes);
		Nudge(KeyCode.LeftArrow);
		Host.Wait(1.5f);
		// Loading shows the whole pipe again and hides the pipes' floor.
		CheckPoint("OnLoadCheckPoint");
		Assert.True(pipes.m_Fall.GetComponent<Renderer>().enabled);
		Assert.False(pipes.m_Fall.transform.Find("Broken").GetComponent<Renderer>().enabled);
		Assert.False(pipes.m_Floor.gameObject.activeSelf);

		// Saved where he crawls, then gone down, he is taken back into the pipes, shown again.
		Climb(perso, pipes);
		// The checkpoint stores his crawling position.
		CheckPoint("OnCheckPoint", perso.transform.position);
		// One cell right and Return take him down, hiding the pipes.
		Nudge(KeyCode.RightArrow);
		Host.Press(KeyCode.Return);
		Host.Wait(0.6f);
		Assert.False(pipes.m_Floor.gameObject.activeSelf);
		// Loading returns him to the pipes' floor and shows it and its picture.
		CheckPoint("OnLoadCheckPoint");
		Assert.Same(pipes.m_Floor, perso.m_CurrentFloor);
		Assert.True(pipes.m_Floor.gameObject.activeSelf);
		Assert.True(pipes.m_Render.activeSelf);
	}
	[Fact]
	public void APlayerWhoHidesInHisBoxOnABeltLeavesItStillHiddenWithTheInteractionsOff()
	{
		MovingObject perso = TestGame.Level();
		ConveyorBelt belt = Belt();
		Entry(belt, false);
		Recorder heard = Recorder.Observe("OnEnableInteractions", "OnEnableInventory", "OnObjectFallenFromConveyorBelt");
		// Return boards the belt; the box is used 0.5 s into the ride.
		Host.Press(KeyCode.Return);
		Host.Wait(0.5f);
		Item("Inv_Box");
		// Two more seconds bring him to the exit landing still hidden in the box, with neither
		// interactions nor inventory given back.
		Host.Wait(2.0f);
		Assert.Equal(new Vector2(640, 480), (Vector2)perso.transform.position);
		Assert.True(perso.IsHiddenInBox());
		Assert.Equal(MovingObject.HiddenMode.Box, perso.GetHiddenMode());
		Assert.Equal(new List<string> { "OnObjectFallenFromConveyorBelt" }, heard.m_Names);

		// Leaving the box gives back the interactions and then the inventory.
		Item("Inv_Box");
		Assert.Equal(new List<string> { "OnObjectFallenFromConveyorBelt", "OnEnableInteractions", "OnEnableInventory" }, heard.m_Names);
	}
	[Fact]
	public void InTheDarknessTheFogStaysAfterACupboardAndAPipesBorderLeavesItAlone()
	{
		TestGame.Level();
		Fog fog = Fog();
		GameObject cupboard = Cupboard();
		// Darkness shows the fog's normal mask.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnActivateDarkness");
		Assert.True(fog.m_NormalMask.activeSelf);

		// Into and out of the cupboard, 0.6 s each, the icon returns but the darkness keeps the
		// mask shown.
		Host.Press(KeyCode.Return);
		Host.Wait(0.6f);
		Host.Press(KeyCode.Return);
		Host.Wait(0.6f);
		Assert.True(Shown(cupboard, "Pop_Action"));
		Assert.True(fog.m_NormalMask.activeSelf);

		// A pipe's border in the darkness leaves the normal mask and keeps the border mask hidden.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnEnterBorderPipe");
		Assert.True(fog.m_NormalMask.activeSelf);
		Assert.False(fog.m_BorderMask.activeSelf);

		// Ending the darkness hides the mask.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnDeActivateDarkness");
		Assert.False(fog.m_NormalMask.activeSelf);
	}
}
