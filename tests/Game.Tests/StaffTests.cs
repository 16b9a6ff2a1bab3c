using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The staff of a level and the player's items against them, in a level loaded as the game loads it: a
// guard who sees the player, the staff walking their rounds, the book, the laser blade, a projectile, the
// security and maintenance agents, the box carrier and the hit sprites; then the rules they rest on.
public class StaffTests
{
	const string SLOT = TestGame.SLOT;

	// Sits on a member of the staff and keeps the messages its MovingObject sends it.
	public class Told : MonoBehaviour
	{
		public List<string> m_Messages = new List<string>();

		void OnStartSupicious() { m_Messages.Add("OnStartSupicious"); }
		void OnEndSuspicious() { m_Messages.Add("OnEndSuspicious"); }
		void ArrivedInToilet() { m_Messages.Add("ArrivedInToilet"); }
		void ArrivedAtPanel() { m_Messages.Add("ArrivedAtPanel"); }
		void OnPNJKO() { m_Messages.Add("OnPNJKO"); }
	}

	static GameObject PlayerLayer()
	{
		return GameObject.Find("Board/Floor0/PlayerLayer");
	}

	// A guard added to the running level, with the components given; its Start runs in the next frame.
	static MovingObject AddGuard(string name, Vector3 position, int angle, params System.Type[] components)
	{
		return Add(true, name, position, angle, components);
	}

	static MovingObject AddStaff(string name, Vector3 position, int angle, params System.Type[] components)
	{
		return Add(false, name, position, angle, components);
	}

	static MovingObject Add(bool guard, string name, Vector3 position, int angle, System.Type[] components)
	{
		MovingObject added = null;
		Engine.Build(delegate
		{
			added = guard ? Scenes.Guard(PlayerLayer(), name, position, angle) : Scenes.Staff(PlayerLayer(), name, position, angle);
			foreach (System.Type type in components)
				added.gameObject.AddComponent(type);
			added.gameObject.AddComponent<Told>();
		});
		return added;
	}

	static NavPath.NavPoint Point(float x, float y, float wait, NavPath.NavAction action = NavPath.NavAction.None, string animation = "")
	{
		NavPath.NavPoint point = new NavPath.NavPoint();
		point.m_Position = new Vector3(x, y, 0);
		point.m_WaitTime = wait;
		point.m_Action = action;
		point.m_Animation = animation;
		return point;
	}

	static List<string> Messages(MovingObject mo)
	{
		return mo.GetComponent<Told>().m_Messages;
	}

	// The in-world icon of that name over a character, shown or not.
	static bool Icon(MovingObject mo, string name)
	{
		Transform icon = mo.transform.Find(name);
		return icon != null && icon.gameObject.activeSelf;
	}

	static Vector2 Flat(Component c)
	{
		return c.transform.position;
	}

	static void Put(MovingObject mo, float x, float y)
	{
		mo.transform.position = new Vector3(x, y, mo.transform.position.z);
	}

	static void Post(string name, string key, object value)
	{
		Hashtable data = new Hashtable();
		data.Add(key, value);
		NotificationCenter.DefaultCenter.PostNotification(null, name, data);
	}

	// The player's own use of an item (what the inventory posts on a click of its slot).
	static void Use(string itemName)
	{
		Post("OnInventoryItemClicked", "itemName", itemName);
	}

	static bool Shown(string screen)
	{
		return Host.Screen().Contains(screen);
	}

	static bool SlotShows(string icon)
	{
		return GameObject.Find(SLOT + "1/" + icon) != null;
	}

	// An electrical panel of the floor's decor.
	static ElectricalPanelInteraction Panel(Vector3 position)
	{
		ElectricalPanelInteraction panel = null;
		Engine.Build(delegate
		{
			GameObject go = Kit.Obj("Panel", GameObject.Find("Board/Floor0/Decor"));
			go.transform.position = position;
			go.AddComponent<MeshRenderer>();
			panel = go.AddComponent<ElectricalPanelInteraction>();
		});
		return panel;
	}

	// The level's hit sprites: a star that plays once over the hit character, and the projectile's
	// second sprite whose animation tells when the hit is over.
	static void Hits()
	{
		Engine.Build(delegate
		{
			GameObject go = Kit.Obj("HitManager", GameObject.Find("Managers"));
			GameObject shelf = Kit.Obj("Prefabs", go);
			shelf.SetActive(false);
			GameObject hit = Kit.Obj("Hit", shelf);
			hit.AddComponent<MeshRenderer>();
			tk2dSpriteAnimation library = hit.AddComponent<tk2dSpriteAnimation>();
			library.clips = tk2dSpriteAnimation.LoadClips("Fx-Hit_000");
			tk2dAnimatedSprite sprite = hit.AddComponent<tk2dAnimatedSprite>();
			sprite.anim = library;
			sprite.playAutomatically = true;
			GameObject hit2 = Kit.Obj("Hit2", shelf);
			Kit.Anim(hit2, true, "Hit_Projectile");
			hit2.AddComponent<EndHitProjectile>();
			HitManager hits = go.AddComponent<HitManager>();
			hits.m_HitPrefab = hit;
			hits.m_Hit2Prefab = hit2;
		});
	}

	static Transform Child(MovingObject mo, string name)
	{
		return mo.transform.Find(name);
	}

	[Fact]
	public void AGuardWhoSeesThePlayerTurnsSuspiciousThenEndsTheGame()
	{
		MovingObject perso = TestGame.Level();
		Recorder heard = Recorder.Observe("OnGameOver", "OnDisplayScreen");
		// Above the player, looking down at him, 192 units away.
		MovingObject guard = AddGuard("Guard", Scenes.s_PlayerStart + new Vector3(0, 192, 0), 0);
		VisionCone cone = guard.GetComponent<VisionCone>();
		Host.Frames(2);

		Assert.True(cone.IsSuspicious());
		Assert.Equal(new[] { "OnStartSupicious" }, Messages(guard));
		Assert.True(Icon(guard, "Pop_Callout"));
		Assert.True(guard.IsStopped());

		Host.Wait(GameParameters.Params.m_VCSuspiciousDuration);
		Assert.True(cone.IsGameOver());
		Assert.True(Icon(guard, "Pop_GameOver"));
		Assert.False(Icon(guard, "Pop_Callout"));
		Assert.False(perso.CanMove());
		Assert.Equal(new[] { "OnGameOver" }, heard.m_Names);
		Assert.Equal(guard.gameObject, heard.m_Data[0]["PNJ"]);
		Assert.False(Shown("GameOverGUI"));

		Host.Wait(GameParameters.Params.m_VCDelayBeforeGameOver + 0.1f);
		Assert.Equal(new[] { "OnGameOver", "OnDisplayScreen" }, heard.m_Names);
		Assert.True(Shown("GameOverGUI"));
	}

	[Fact]
	public void TheStaffWalkTheirRoundsDrinkTheirCoffeeAndRunToTheToiletAfterTheLaxative()
	{
		TestGame.Level();
		GameParameters.Params.m_LSTimeInToilet = 1.0f;
		Recorder heard = Recorder.Observe("OnInfectedByLaxative");
		// The cup on the desk, spiked by the player; the scientist drinks it at his coffee point.
		GameObject cupObject = null;
		MovingObject staff = null;
		Engine.Build(delegate
		{
			cupObject = Kit.Obj("Cup", GameObject.Find("Board/Floor0/Decor"));
			cupObject.transform.position = new Vector3(672, 288, 0);
			cupObject.AddComponent<MeshRenderer>();
			cupObject.AddComponent<CoffeeCupInteraction>();
			staff = Scenes.Staff(PlayerLayer(), "Scientist", new Vector3(640, 160, 0), 0);
			staff.m_CoffeCup = cupObject;
			staff.gameObject.AddComponent<NavPath>().m_NavPoints = new NavPath.NavPoint[] {
				Point(640, 288, 2.0f, NavPath.NavAction.CoffeeMachine, "Drinking_000"),
				Point(640, 160, 0.3f),
				Point(736, 160, 0, NavPath.NavAction.Toilet) };
			staff.gameObject.AddComponent<Told>();
		});
		cupObject.GetComponent<CoffeeCupInteraction>().SetInfected(true);

		// On the way to the coffee machine, its icon over him.
		Host.Wait(0.3f);
		Assert.StartsWith("Walk_", TestGame.Clip(staff));
		Assert.True(Icon(staff, "Pop_Coffee"));
		Assert.True(Flat(staff).y > 160);

		// There, he drinks: the cup leaves the desk, and the laxative sends him to the toilet.
		Host.Wait(0.75f);
		Assert.Equal(new Vector2(640, 288), Flat(staff));
		Assert.False(Icon(staff, "Pop_Coffee"));
		Assert.False(cupObject.activeSelf);
		Assert.Empty(heard.m_Names);
		Host.Wait(0.8f);
		Assert.Single(heard.m_Names);
		Assert.StartsWith("Walk_", TestGame.Clip(staff));

		Host.Wait(1.2f);
		Assert.Equal(new Vector2(736, 160), Flat(staff));
		Assert.Equal(new[] { "ArrivedInToilet" }, Messages(staff));
		Assert.Equal("Sit-000-looking_000", TestGame.Clip(staff));

		// Done, he takes up his round again.
		Host.Wait(0.9f);
		Assert.StartsWith("Walk_", TestGame.Clip(staff));
	}

	[Fact]
	public void TheBookKnocksOutAGuardWhoStaysDizzyForHisTimeThenGetsUp()
	{
		MovingObject perso = TestGame.Level();
		GameParameters.Params.m_KODizzyTime = 1.0f;
		Recorder heard = Recorder.Observe("OnBookHit");
		// Right behind the player's back, in the book's reach.
		MovingObject guard = AddGuard("Guard", Scenes.s_PlayerStart + new Vector3(0, 28, 0), 0, typeof(KnockOut));
		KnockOut ko = guard.GetComponent<KnockOut>();
		Host.Frames(1);
		TestGame.Give("Inv_Book");
		Assert.True(SlotShows("Inv_Book_On"));

		Host.Click(SLOT + "1");
		Assert.Equal("Hit_180", TestGame.Clip(perso));
		Assert.Equal("Hit_000", TestGame.Clip(guard));
		Assert.True(ko.IsDizzy());
		Assert.Single(heard.m_Names);

		// Down, he is no target any more.
		Host.Wait(0.6f);
		Assert.Equal("Hit-Stand_000", TestGame.Clip(guard));
		Assert.Equal(new[] { "OnPNJKO" }, Messages(guard));
		Assert.True(SlotShows("Inv_Book_Off"));
		Assert.True(perso.CanMove());
		// Down, he sees nothing of the player in front of him.
		Put(perso, 480, Scenes.s_PlayerStart.y - 72);
		Host.Frames(2);
		Assert.False(guard.GetComponent<VisionCone>().IsSuspicious());

		// Up again, he stands as he stood and watches.
		Host.Wait(GameParameters.Params.m_KODizzyTime);
		Assert.False(ko.IsDizzy());
		Assert.Equal("Stand_000", TestGame.Clip(guard));
		Assert.True(guard.GetComponent<VisionCone>().IsSuspicious());
	}

	[Fact]
	public void TheLaserBladeKillsACyborgAndShortCircuitsAPanelInReach()
	{
		MovingObject perso = TestGame.Level();
		Recorder heard = Recorder.Observe("OnActivateDarkness");
		// A cyborg beside the player looking away, a panel at his feet, a scientist further off.
		MovingObject cyborg = AddGuard("Cyborg", Scenes.s_PlayerStart + new Vector3(48, 0, 0), 270, typeof(CyborgScientist));
		MovingObject staff = AddStaff("Scientist", new Vector3(640, 160, 0), 0);
		Panel(Scenes.s_PlayerStart + new Vector3(0, -48, 0));
		Host.Frames(1);
		TestGame.Give("Inv_Blade");
		Assert.True(SlotShows("Inv_Blade_On"));

		Host.Click(SLOT + "1");
		Assert.Equal("Attack_000", TestGame.Clip(perso));
		Assert.True(cyborg.GetComponent<CyborgScientist>().IsKilled());
		Assert.Equal("Explose_000", TestGame.Clip(cyborg));
		// The power is cut: the scientist is surprised in the dark.
		Assert.Single(heard.m_Names);
		Assert.True(staff.IsSurprised());
		Assert.True(Icon(staff, "Pop_Question"));

		Host.Wait(0.6f);
		Assert.False(cyborg.GetComponent<Renderer>().enabled);
		Assert.False(cyborg.CanMove());
		Assert.True(perso.CanMove());
	}

	[Fact]
	public void AProjectileStopsAWalkerInRangeWhoTurnsToThePlayerThenGoesOn()
	{
		MovingObject perso = TestGame.Level();
		GameParameters.Params.m_MOProjectileHitTime = 0.5f;
		GameParameters.Params.m_MOProjectileCheckTime = 0.5f;
		MovingObject staff = null;
		Engine.Build(delegate
		{
			staff = Scenes.Staff(PlayerLayer(), "Scientist", new Vector3(640, 160, 0), 0);
			staff.gameObject.AddComponent<NavPath>().m_NavPoints = new NavPath.NavPoint[] {
				Point(640, 416, 5.0f), Point(640, 160, 5.0f) };
		});
		Host.Frames(1);
		KeyCode key = StaticSave.GetKey(InputWrapper.KeyType.KEY_INVENTORY_1);

		// Out of range, the slot is Off and its key does nothing.
		Put(perso, 160, 600);
		TestGame.Give("Inv_Projectile");
		Assert.True(SlotShows("Inv_Projectile_Off"));
		Host.Press(key);
		Assert.False(staff.IsStopped());
		Assert.True(SlotShows("Inv_Projectile_Off"));

		Put(perso, 480, 352);
		Host.Wait(0.5f);
		Assert.True(SlotShows("Inv_Projectile_On"));
		Host.Press(key);
		Vector2 hitAt = Flat(staff);
		Assert.Equal("Shoot_045", TestGame.Clip(perso));
		Assert.True(staff.IsStopped());
		Assert.Equal("Stand_180", TestGame.Clip(staff));
		Assert.True(Icon(staff, "Pop_Question"));
		Host.Wait(0.5f);
		Assert.False(SlotShows("Inv_Projectile_On"));
		Assert.True(perso.CanMove());

		// He turns toward the player, up on his left.
		Assert.Equal(hitAt, Flat(staff));
		Assert.Equal("Stand_135", TestGame.Clip(staff));
		Assert.Equal(1, staff.transform.localScale.x);

		Host.Wait(0.6f);
		Assert.False(staff.IsStopped());
		Assert.False(Icon(staff, "Pop_Question"));
		Assert.StartsWith("Walk_", TestGame.Clip(staff));
		Host.Wait(1.5f);
		Assert.Equal(new Vector2(640, 416), Flat(staff));
	}

	[Fact]
	public void HitSpritesShowOverTheHitCharacterUntilTheirHitIsOver()
	{
		TestGame.Level();
		Hits();
		MovingObject guard = AddGuard("Guard", Scenes.s_PlayerStart + new Vector3(0, 28, 0), 0, typeof(KnockOut));
		Host.Frames(1);
		TestGame.Give("Inv_Book");

		// The book's star plays once over the guard's head.
		Host.Click(SLOT + "1");
		Host.Frames(1);
		Transform star = Child(guard, "Hit(Clone)");
		Assert.NotNull(star);
		Assert.Equal(new Vector3(0, 50, -0.1f), star.localPosition);
		Host.Wait(0.6f);
		Assert.Null(Child(guard, "Hit(Clone)"));

		// A projectile's hit: the star, then the second sprite's end takes both away.
		TestGame.Give("Inv_Projectile");
		Host.Press(StaticSave.GetKey(InputWrapper.KeyType.KEY_INVENTORY_2));
		star = Child(guard, "Hit(Clone)");
		Assert.NotNull(Child(guard, "Hit2(Clone)"));
		Host.Wait(0.55f);
		Assert.False(star.GetComponent<Renderer>().enabled);
		Assert.NotNull(Child(guard, "Hit2(Clone)"));
		Host.Wait(0.1f);
		Assert.Null(Child(guard, "Hit(Clone)"));
		Assert.Null(Child(guard, "Hit2(Clone)"));
	}

	[Fact]
	public void TheSecurityAgentEatsTheRadioactiveDonutIsStunnedThenGoesBackAndMindsNoDark()
	{
		MovingObject perso = TestGame.Level();
		GameParameters.Params.m_SARadioactiveStunTime = 1.0f;
		Vector3 post = Scenes.s_PlayerStart + new Vector3(0, 160, 0);
		MovingObject agent = AddStaff("Agent", post, 0, typeof(SecurityAgent));
		SecurityAgent security = agent.GetComponent<SecurityAgent>();
		Host.Frames(1);

		// The player puts the donut down at his feet, in the agent's sight: the agent looks at it.
		Use("Inv_RadioactiveDonut");
		Host.Wait(0.6f);
		Assert.True(agent.IsStopped());
		Assert.Equal((Vector2)post, Flat(agent));

		// He walks to it and eats it.
		Host.Wait(2.0f);
		Assert.Equal("Eat_000", TestGame.Clip(agent));
		Assert.Equal(new Vector2(480, 347), Flat(agent));

		// Soon after, stunned; the dark does not surprise him.
		Host.Wait(2.4f);
		Assert.True(security.IsDizzy());
		Assert.Equal("Hit-Stand_000", TestGame.Clip(agent));
		NotificationCenter.DefaultCenter.PostNotification(null, "OnActivateDarkness");
		Assert.False(agent.IsSurprised());

		// Recovered, he walks back to his post.
		Host.Wait(3.2f);
		Assert.False(security.IsDizzy());
		Assert.False(agent.IsStopped());
		Assert.Equal((Vector2)post, Flat(agent));
	}

	[Fact]
	public void TheMaintenanceAgentBringsThePowerBackAtThePanelThenGoesBack()
	{
		TestGame.Level();
		Recorder heard = Recorder.Observe("OnDeActivateDarkness");
		ElectricalPanelInteraction panel = Panel(new Vector3(640, 288, 0));
		MovingObject agent = null;
		MovingObject staff = null;
		Engine.Build(delegate
		{
			GameObject standPoint = Kit.Obj("PanelStandPoint", GameObject.Find("Board/Floor0/Decor"));
			standPoint.transform.position = new Vector3(640, 256, 0);
			agent = Scenes.Staff(PlayerLayer(), "Maintenance", new Vector3(640, 160, 0), 0);
			agent.gameObject.AddComponent<MaintenanceAgent>().m_PanelPosition = standPoint.transform;
			agent.gameObject.AddComponent<Told>();
			staff = Scenes.Staff(PlayerLayer(), "Scientist", new Vector3(736, 160, 0), 0);
		});
		Host.Frames(1);

		// The power cut (as a blade's hit does it): the scientist is surprised, the agent sets off.
		panel.Activate(true, true);
		Host.Frames(1);
		Assert.True(staff.IsSurprised());
		Assert.False(agent.IsSurprised());
		Assert.StartsWith("Walk_", TestGame.Clip(agent));

		Host.Wait(0.9f);
		Assert.Equal(new Vector2(640, 256), Flat(agent));
		Assert.Equal("Action_180", TestGame.Clip(agent));
		Assert.Equal(new[] { "ArrivedAtPanel" }, Messages(agent));
		Assert.Empty(heard.m_Names);

		// His time at the panel over, the light is back and he walks back.
		Host.Wait(GameParameters.Params.m_MATimeAtPanel);
		Assert.Single(heard.m_Names);
		Assert.False(staff.IsSurprised());
		Assert.False(staff.IsStopped());
		Host.Wait(0.9f);
		Assert.Equal(new Vector2(640, 160), Flat(agent));
	}

	// A box carrier right of the player, whose loading zone is around the player and whose unload zone is
	// down on the right.
	static MovingObject Carrier()
	{
		MovingObject carrier = null;
		Engine.Build(delegate
		{
			GameObject zones = Kit.Obj("Zones", GameObject.Find("Board/Floor0"));
			BoxCollider loading = Kit.Obj("LoadingZone", zones).AddComponent<BoxCollider>();
			loading.transform.position = Scenes.s_PlayerStart;
			loading.size = new Vector3(96, 96, 1);
			GameObject unload = Kit.Obj("UnloadZone", zones);
			unload.transform.position = new Vector3(640, 160, 0);
			carrier = Scenes.Staff(PlayerLayer(), "Carrier", Scenes.s_PlayerStart + new Vector3(160, 0, 0), 90);
			BoxCarrier boxCarrier = carrier.gameObject.AddComponent<BoxCarrier>();
			boxCarrier.m_LoadingZone = loading;
			boxCarrier.m_UnloadZone = unload.transform;
		});
		Host.Frames(1);
		return carrier;
	}

	[Fact]
	public void TheBoxCarrierLoadsThePlayerInHisBoxCarriesHimAndDropsHimAtTheUnloadZone()
	{
		MovingObject perso = TestGame.Level();
		Recorder heard = Recorder.Observe("OnBoxLoaded", "OnBoxUnLoaded");
		MovingObject carrier = Carrier();

		// In his box, standing still in the loading zone: the carrier notices the box, then comes.
		Use("Inv_Box");
		Host.Wait(0.5f);
		Assert.True(carrier.IsStopped());
		Host.Wait(1.0f);
		Assert.StartsWith("Push-Empty_", TestGame.Clip(carrier));

		// He loads it: the player is out of sight.
		Host.Wait(0.8f);
		Assert.Equal("Load_000", TestGame.Clip(carrier));
		Assert.False(perso.GetComponent<Renderer>().enabled);

		// Carried, hidden and unable to move, along with the trolley.
		Host.Wait(1.0f);
		Assert.Equal(new[] { "OnBoxLoaded" }, heard.m_Names);
		Assert.True(carrier.GetComponent<BoxCarrier>().IsCarryingSomething());
		Assert.StartsWith("Push_", TestGame.Clip(carrier));
		Assert.Equal(MovingObject.HiddenMode.LoadingZone, perso.GetHiddenMode());
		Assert.False(perso.CanMove());
		Assert.Equal(Flat(carrier), Flat(perso));

		// Dropped at the unload zone, in his box again, free to go.
		Host.Wait(2.2f);
		Assert.Equal(new[] { "OnBoxLoaded", "OnBoxUnLoaded" }, heard.m_Names);
		Assert.Equal(new Vector2(640, 160), Flat(perso));
		Assert.True(perso.GetComponent<Renderer>().enabled);
		Assert.Equal(MovingObject.HiddenMode.Box, perso.GetHiddenMode());
		Assert.True(perso.CanMove());
		Assert.False(carrier.GetComponent<BoxCarrier>().IsCarryingSomething());
	}

	// The cone's rules: a hidden player, one behind a wall, out of range or behind the guard's back is not
	// seen; a player seen then lost is let go after the restart time.
	[Fact]
	public void AGuardSeesNoHiddenOccludedFarOrBackPlayerAndLetsALostOneGo()
	{
		MovingObject perso = TestGame.Level();
		Use("Inv_Newspaper");
		// One guard above the player looking down, one right of the wall looking left at it.
		MovingObject guard = AddGuard("Guard", Scenes.s_PlayerStart + new Vector3(0, 192, 0), 0);
		MovingObject beyond = AddGuard("Beyond", new Vector3(900, 352, 0), 90);
		VisionCone cone = guard.GetComponent<VisionCone>();
		VisionCone beyondCone = beyond.GetComponent<VisionCone>();
		Host.Wait(0.2f);
		Assert.False(cone.IsSuspicious());

		// Out of range, the newspaper folded.
		Put(perso, 480, 300);
		Use("Inv_Newspaper");
		Host.Wait(0.6f);
		Assert.Equal(MovingObject.HiddenMode.None, perso.GetHiddenMode());
		Assert.False(cone.IsSuspicious());

		// Behind the guard's back, then behind the wall from the other guard.
		Put(perso, 480, 640);
		Host.Frames(2);
		Assert.False(cone.IsSuspicious());
		Put(perso, 720, 352);
		Host.Frames(2);
		Assert.False(beyondCone.IsSuspicious());
		Assert.False(cone.IsSuspicious());

		// Seen, then out of his wider suspicious sight: the guard lets him go after the restart time.
		Put(perso, 480, 400);
		Host.Frames(2);
		Assert.True(cone.IsSuspicious());
		Put(perso, 480, 300);
		Host.Frames(2);
		Assert.True(cone.IsSuspicious());
		Put(perso, 480, 120);
		Host.Wait(GameParameters.Params.m_VCRestartDuration - 0.1f);
		Assert.True(cone.IsSuspicious());
		Host.Wait(0.2f);
		Assert.False(cone.IsSuspicious());
		Assert.Equal(new[] { "OnStartSupicious", "OnEndSuspicious" }, Messages(guard));
		Assert.False(guard.IsStopped());
		Assert.Equal("Stand_000", TestGame.Clip(guard));
	}

	// God mode keeps a guard suspicious for ever; two guards catching the player at once end the game
	// once, and the screen comes only after the delay.
	[Fact]
	public void TheGameOverScreenComesOnceAndOnlyAfterTheDelay()
	{
		TestGame.Level();
		GameManager manager = (GameManager)Object.FindObjectOfType(typeof(GameManager));
		manager.m_GodMode = true;
		Recorder heard = Recorder.Observe("OnGameOver", "OnDisplayScreen");
		MovingObject guard = AddGuard("Guard", Scenes.s_PlayerStart + new Vector3(0, 192, 0), 0);
		MovingObject other = AddGuard("Other", Scenes.s_PlayerStart + new Vector3(-160, 0, 0), 270);
		Host.Wait(GameParameters.Params.m_VCSuspiciousDuration + 0.5f);
		Assert.True(guard.GetComponent<VisionCone>().IsSuspicious());
		Assert.True(other.GetComponent<VisionCone>().IsSuspicious());
		Assert.Empty(heard.m_Names);

		manager.m_GodMode = false;
		Host.Frames(2);
		Assert.Equal(new[] { "OnGameOver" }, heard.m_Names);
		Assert.True(manager.IsPaused());
		Host.Wait(GameParameters.Params.m_VCDelayBeforeGameOver - 0.1f);
		Assert.False(Shown("GameOverGUI"));
		Host.Wait(0.2f);
		Assert.True(Shown("GameOverGUI"));
		Host.Wait(0.5f);
		Assert.Equal(new[] { "OnGameOver", "OnDisplayScreen" }, heard.m_Names);
	}

	// A checkpoint reload puts the walking guards back where they were at the checkpoint, but a dizzy
	// one stays down where he fell, until his time is over.
	[Fact]
	public void ADizzyGuardKeepsHisPlaceOnACheckpointReload()
	{
		TestGame.Level();
		GameParameters.Params.m_KODizzyTime = 1.5f;
		MovingObject dizzy = AddGuard("Guard", new Vector3(960, 160, 0), 180, typeof(KnockOut), typeof(NavPath));
		MovingObject walker = AddGuard("Walker", new Vector3(1056, 160, 0), 180, typeof(KnockOut), typeof(NavPath));
		dizzy.GetComponent<NavPath>().m_NavPoints = new NavPath.NavPoint[] { Point(960, 416, 5), Point(960, 160, 5) };
		walker.GetComponent<NavPath>().m_NavPoints = new NavPath.NavPoint[] { Point(1056, 416, 5), Point(1056, 160, 5) };
		TestGame.Give("Inv_Book");
		Host.Wait(0.5f);
		Hashtable data = new Hashtable();
		data.Add("playerPosition", Scenes.s_PlayerStart);
		data.Add("cameraPosition", new Vector3(Scenes.s_PlayerStart.x, Scenes.s_PlayerStart.y, -100));
		NotificationCenter.DefaultCenter.PostNotification(null, "OnCheckPoint", data);
		Vector2 walkerAtCheckPoint = Flat(walker);

		// The nearer is knocked out on his way.
		Host.Wait(0.5f);
		Use("Inv_Book");
		Host.Wait(0.6f);
		Assert.True(dizzy.GetComponent<KnockOut>().IsDizzy());
		Vector2 fallen = Flat(dizzy);

		NotificationCenter.DefaultCenter.PostNotification(null, "OnLoadCheckPoint");
		Host.Frames(1);
		Assert.Equal(fallen, Flat(dizzy));
		Assert.Equal("Hit-Stand_000", TestGame.Clip(dizzy));
		Assert.True(dizzy.IsStopped());
		Assert.True(Flat(walker).y < walkerAtCheckPoint.y + 8);
		Assert.StartsWith("Walk_", TestGame.Clip(walker));

		// Up again, he takes his round up from where he fell.
		Host.Wait(1.5f);
		Assert.False(dizzy.GetComponent<KnockOut>().IsDizzy());
		Host.Wait(0.3f);
		Assert.StartsWith("Walk_", TestGame.Clip(dizzy));
		Assert.True(Flat(dizzy).y > fallen.y);
	}

	// A retry after a guard's catch puts the guard back on watch from his post and the player free.
	[Fact]
	public void AfterARetryTheGuardWatchesAgainFromHisPost()
	{
		MovingObject perso = TestGame.Level();
		MovingObject guard = AddGuard("Guard", Scenes.s_PlayerStart + new Vector3(0, 192, 0), 0);
		VisionCone cone = guard.GetComponent<VisionCone>();
		Host.Wait(GameParameters.Params.m_VCSuspiciousDuration + GameParameters.Params.m_VCDelayBeforeGameOver + 1.5f);
		Assert.Contains("Txt_Retry: Retry", Host.Screen());

		Host.Press(KeyCode.Return);
		Host.Wait(1.0f);
		Assert.False(Shown("GameOverGUI"));
		Assert.False(cone.IsGameOver());
		Assert.False(Icon(guard, "Pop_GameOver"));
		Assert.True(perso.CanMove());
		// Still in his sight where he started, the player is seen again.
		Assert.True(cone.IsSuspicious());
	}

	// The book lights only for a standing guard in its reach; the blade goes out beside a guard who is
	// no cyborg.
	[Fact]
	public void TheBookAndBladeLightOnlyWhereTheyMayBeUsed()
	{
		TestGame.Level();
		MovingObject guard = AddGuard("Guard", Scenes.s_PlayerStart + new Vector3(0, 60, 0), 180, typeof(KnockOut));
		Host.Frames(1);
		TestGame.Give("Inv_Book");
		TestGame.Give("Inv_Blade");
		Assert.True(SlotShows("Inv_Book_Off"));
		Assert.True(GameObject.Find(SLOT + "2/Inv_Blade_On") != null);

		Put(guard, 480, 380);
		Host.Frames(2);
		Assert.True(SlotShows("Inv_Book_On"));
		Assert.True(GameObject.Find(SLOT + "2/Inv_Blade_Off") != null);
		guard.SetAnimation("Sit-000-looking_000");
		Host.Frames(2);
		Assert.True(SlotShows("Inv_Book_Off"));

		Put(guard, 480, 420);
		Host.Frames(2);
		Assert.True(GameObject.Find(SLOT + "2/Inv_Blade_On") != null);
	}

	// A box standing still hides the player; on the move it is seen only within the box radius.
	[Fact]
	public void ABoxIsSeenOnlyOnTheMoveAndClose()
	{
		MovingObject perso = TestGame.Level();
		Use("Inv_Box");
		MovingObject guard = AddGuard("Guard", Scenes.s_PlayerStart + new Vector3(0, 192, 0), 0);
		VisionCone cone = guard.GetComponent<VisionCone>();
		Input.SetKey(KeyCode.RightArrow, true);
		Host.Wait(0.3f);
		Input.SetKey(KeyCode.RightArrow, false);
		Assert.True(perso.transform.position.x > Scenes.s_PlayerStart.x + 20);
		Assert.False(cone.IsSuspicious());

		Put(perso, 480, 500);
		Host.Wait(0.3f);
		Assert.Equal(MovingObject.HiddenMode.Box, perso.GetHiddenMode());
		Assert.False(cone.IsSuspicious());
		Input.SetKey(KeyCode.RightArrow, true);
		Host.Frames(5);
		Input.SetKey(KeyCode.RightArrow, false);
		Assert.True(cone.IsSuspicious());
	}

	// The player out of his box before the carrier reaches it: the carrier walks on to the empty spot,
	// loads nothing and goes back.
	[Fact]
	public void ABoxLeftBeforeTheCarrierComesIsNotLoaded()
	{
		MovingObject perso = TestGame.Level();
		Recorder heard = Recorder.Observe("OnBoxLoaded");
		MovingObject carrier = Carrier();
		Vector2 post = Flat(carrier);
		Use("Inv_Box");
		Host.Wait(1.3f);
		Assert.StartsWith("Push-Empty_", TestGame.Clip(carrier));

		Use("Inv_Box");
		Host.Wait(1.0f);
		Assert.Empty(heard.m_Names);
		Assert.NotEqual("Load_000", TestGame.Clip(carrier));
		Assert.True(perso.GetComponent<Renderer>().enabled);
		Host.Wait(1.2f);
		Assert.Equal(post, Flat(carrier));
		Assert.False(carrier.IsStopped());
	}
}
