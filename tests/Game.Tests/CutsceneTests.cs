using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Cutscenes in a level: a trigger plays a sequence whose steps reach the objects of the level and wait for
// one another; the bosses of worlds 1 and 2, beaten as their levels have them; then the rules those rest on.
public class CutsceneTests
{
	// The objects of a level that cutscene steps drive.
	const string CAMERA = "tk2dCamera";
	const string PLAYER = "Board/Floor0/PlayerLayer/Perso";
	const string GAME = "Managers/GameManager";
	const string TIME = "Managers/TimeManager";
	const string DOOR = "Board/Floor0/Decor/Door_Security";
	const string BOSS2 = "Board/Floor0/Characters/Boss2";
	const string SLOT = TestGame.SLOT;

	static void Post(string name)
	{
		NotificationCenter.DefaultCenter.PostNotification(null, name);
		Host.Frames(1);
	}

	// What a step's target posts when the step's work is done; cues given together come in one frame.
	static void Cue(params string[] cues)
	{
		foreach (string cue in cues)
		{
			Hashtable data = new Hashtable();
			data.Add("event", cue);
			NotificationCenter.DefaultCenter.PostNotification(null, "OnCutsceneEvent", data);
		}
		Host.Frames(1);
	}

	static void Hold(float seconds, KeyCode key)
	{
		Input.SetKey(key, true);
		Host.Wait(seconds);
		Input.SetKey(key, false);
		Host.Frames(1);
	}

	// The cutscene handler of an object of the level, as the scene gives one to each object a step drives.
	static CutsceneEventHandler Handler(string path)
	{
		GameObject go = GameObject.Find(path);
		CutsceneEventHandler handler = go.GetComponent<CutsceneEventHandler>();
		return handler != null ? handler : go.AddComponent<CutsceneEventHandler>();
	}

	// A sequence on the board; its steps are added with Step.
	static USSequencer Sequence(string name)
	{
		USSequencer sequence = null;
		Engine.Build(delegate
		{
			sequence = Kit.Obj(name, GameObject.Find("Board")).AddComponent<USSequencer>();
		});
		return sequence;
	}

	// A step of the sequence, on its target, waiting for the events named (none: it goes at once).
	static T Step<T>(USSequencer sequence, string target, params string[] after) where T : USEventBase
	{
		T step = null;
		Engine.Build(delegate
		{
			step = Kit.Obj(typeof(T).Name, sequence.gameObject).AddComponent<T>();
		});
		step.GetType().GetField("m_Target").SetValue(step, Handler(target));
		((List<string>)step.GetType().GetField("m_RequiredEvents").GetValue(step)).AddRange(after);
		return step;
	}

	// The event the step's target posts once the step's work is done.
	static void Finished(USEventBase step, string finished)
	{
		step.GetType().GetField("m_FinishedEvent").SetValue(step, finished);
	}

	// A zone at the player's feet that plays the sequence.
	static CutsceneTrigger Trigger(USSequencer sequence)
	{
		CutsceneTrigger trigger = null;
		Engine.Build(delegate
		{
			GameObject zone = Kit.Obj("CutsceneTrigger", GameObject.Find("Board/Floor0"));
			zone.transform.position = Scenes.s_PlayerStart;
			zone.AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
			trigger = zone.AddComponent<CutsceneTrigger>();
			trigger.m_Sequence = sequence;
		});
		return trigger;
	}

	// Clips of a character's art, as its scene gives them: name, frames at 10 a second, played once or looped.
	static tk2dAnimatedSprite Sprite(GameObject go, params string[] clips)
	{
		go.AddComponent<MeshRenderer>();
		tk2dSpriteAnimation library = go.AddComponent<tk2dSpriteAnimation>();
		List<tk2dSpriteAnimationClip> list = new List<tk2dSpriteAnimationClip>();
		foreach (string spec in clips)
		{
			string[] parts = spec.Split(' ');
			tk2dSpriteAnimationClip clip = new tk2dSpriteAnimationClip();
			clip.name = parts[0];
			clip.frames = new tk2dSpriteAnimationFrame[int.Parse(parts[1])];
			for (int i = 0; i < clip.frames.Length; i++)
				clip.frames[i] = new tk2dSpriteAnimationFrame();
			clip.fps = 10;
			clip.wrapMode = parts[2] == "once" ? tk2dSpriteAnimationClip.WrapMode.Once : tk2dSpriteAnimationClip.WrapMode.Loop;
			list.Add(clip);
		}
		library.clips = list.ToArray();
		tk2dAnimatedSprite sprite = go.AddComponent<tk2dAnimatedSprite>();
		sprite.anim = library;
		sprite.playAutomatically = true;
		sprite.collection = Blank();
		return sprite;
	}

	// A sprite collection of one blank sprite.
	static tk2dSpriteCollectionData Blank()
	{
		tk2dSpriteCollectionData collection = new tk2dSpriteCollectionData();
		collection.spriteDefinitions = new tk2dSpriteDefinition[] { new tk2dSpriteDefinition() };
		return collection;
	}

	// A belt on the floor, from beside the player along y to the right, 240 units of travel at 480 a second.
	static ConveyorBelt Belt(int id, float y)
	{
		ConveyorBelt belt = null;
		Engine.Build(delegate
		{
			belt = Kit.Obj("ConveyorBelt" + id, GameObject.Find("Board/Floor0")).AddComponent<ConveyorBelt>();
			belt.m_ID = id;
			belt.m_Speed = 480;
			belt.m_ConveyorPoints = new List<ConveyorPoint>();
			foreach (float x in new float[] { 520, 560, 800, 840 })
			{
				ConveyorPoint point = new ConveyorPoint();
				point.m_Position = new Vector3(x, y, 0);
				belt.m_ConveyorPoints.Add(point);
			}
		});
		return belt;
	}

	// What the belt's drop interaction puts on the belt: a clone of the item's prefab, falling at the end.
	static GameObject Drop(ConveyorBelt belt, string item)
	{
		GameObject dropped = null;
		Engine.Build(delegate
		{
			dropped = Kit.Obj(item + "(Clone)", Kit.Path(GameObject.Find("Board/Floor0"), "Items"));
			dropped.AddComponent<MeshRenderer>();
			dropped.AddComponent<tk2dSprite>().collection = Blank();
			dropped.AddComponent<Item>();
			dropped.AddComponent<FallingObject>().m_ConveyorBeltID = belt.m_ID;
		});
		belt.AddObject(dropped);
		return dropped;
	}

	// A security door on the way out, closed.
	static void SecurityDoor()
	{
		Engine.Build(delegate
		{
			GameObject door = Kit.Obj("Door_Security", GameObject.Find("Board/Floor0/Decor"));
			door.transform.position = new Vector3(1000, 400, 0);
			door.AddComponent<MeshRenderer>();
			door.AddComponent<tk2dSprite>().collection = Blank();
			door.AddComponent<BoxCollider>().size = new Vector3(64, 32, 1);
			door.AddComponent<Item>();
			GameObject opened = Kit.Sprite(door, "Door_Opened");
			door.AddComponent<SecurityDoorInteraction>().m_OpenedDoor = opened;
		});
	}

	// Boss 1 where the belts end, its bars shown by the level's first cutscene; its death cutscene plays
	// its fall, then ends.
	static Boss1 BossOne(params ConveyorBelt[] belts)
	{
		Boss1 boss = null;
		Engine.Build(delegate
		{
			GameObject go = Kit.Obj("Boss1", GameObject.Find("Board/Floor0"));
			go.transform.position = new Vector3(880, 160, 0);
			Sprite(go, "Boss1_Stand 8 loop", "Boss1_Fall 10 once");
			boss = go.AddComponent<Boss1>();
			boss.m_ConveyorBelts = belts;
		});
		SecurityDoor();
		USSequencer intro = Sequence("Boss1Intro");
		Step<ShowGUI>(intro, GAME).m_GUI = GUIManager.GUIType.Boss1GUI;
		Finished(Step<EndSequence>(intro, GAME), "");
		Trigger(intro);

		boss.m_DeathCutscene = Sequence("Boss1Death");
		PlayAnimationBoss1 fall = Step<PlayAnimationBoss1>(boss.m_DeathCutscene, "Board/Floor0/Boss1");
		fall.m_AnimName = "Boss1_Fall";
		Finished(fall, "Fallen");
		Finished(Step<OpenSecurityDoor>(boss.m_DeathCutscene, DOOR, "Fallen"), "DoorOpen");
		Finished(Step<EndSequence>(boss.m_DeathCutscene, GAME, "DoorOpen"), "");
		Host.Frames(2);
		return boss;
	}

	// The bars of boss 1 shown on the screen.
	static string Bars()
	{
		string screen = Host.Screen();
		int start = screen.IndexOf("Boss1GUI");
		if (start < 0)
			return "hidden";
		string bars = "";
		foreach (string bar in new string[] { "01a", "02a", "03a", "04a" })
			if (screen.IndexOf("[" + bar + "]", start) >= 0)
				bars += bar + " ";
		return bars.Trim();
	}

	// Boss 2 at its desk right of the player, with its sight; the server the player hit is just above the
	// player. Its knock-out cutscene waits a moment, then ends.
	static Boss2 BossTwo()
	{
		Boss2 boss = null;
		Engine.Build(delegate
		{
			GameObject characters = Kit.Path(GameObject.Find("Board/Floor0"), "Characters");
			GameObject go = Kit.Obj("Boss2", characters);
			go.transform.position = new Vector3(640, 352, 0);
			List<string> clips = new List<string>();
			foreach (string angle in new string[] { "000", "045", "090", "135", "180" })
			{
				clips.Add("Stand_" + angle + " 8 loop");
				clips.Add("Walk_" + angle + " 8 loop");
			}
			clips.Add("Hit_000 8 once");
			clips.Add("Hit-Stand_000 8 loop");
			Sprite(go, clips.ToArray());
			go.AddComponent<Item>();
			go.AddComponent<VisionCone>();
			go.AddComponent<MovingObject>();
			boss = go.AddComponent<Boss2>();
			GameObject server = Kit.Obj("ServerHit", characters);
			server.transform.position = Scenes.s_PlayerStart + new Vector3(0, 24, 0);
			boss.m_ServerHit = server.transform;
		});
		boss.m_KOCutscene = Sequence("Boss2KO");
		Wait wait = Step<Wait>(boss.m_KOCutscene, TIME);
		wait.m_Duration = 0.5f;
		Finished(wait, "KOWaited");
		Finished(Step<EndSequence>(boss.m_KOCutscene, GAME, "KOWaited"), "");
		Host.Frames(2);
		return boss;
	}

	// The cutscene of the server hit: the boss walks to it, then checks its screen while the game goes on.
	static USSequencer ServerHit()
	{
		USSequencer sequence = Sequence("ServerHit");
		Finished(Step<MoveBossToServerHit>(sequence, BOSS2), "AtServer");
		Step<Boss2CheckScreen>(sequence, BOSS2, "AtServer");
		Finished(Step<EndSequence>(sequence, GAME, "AtServer"), "");
		return sequence;
	}

	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	[Fact]
	public void ACutscenePlaysItsStepsOneAfterTheOtherToItsEnd()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Recorder heard = Recorder.Observe("OnStartCutscene", "OnEndCutscene", "OnCutsceneEvent", "OnCutsceneOver", "OnPlayMusic");
		Transform camera = GameObject.Find(CAMERA).transform;
		Vector3 cameraStart = camera.position;
		USSequencer sequence = Sequence("Intro");
		MoveCamera pan = Step<MoveCamera>(sequence, CAMERA);
		pan.m_TargetPosition = new Vector3(900, 352, 0);
		Finished(pan, "Panned");
		PlayMusic music = Step<PlayMusic>(sequence, GAME, "Panned");
		music.m_MusicID = 5;
		Wait wait = Step<Wait>(sequence, TIME, "Panned");
		wait.m_Duration = 0.5f;
		Finished(wait, "Waited");
		ShowDialog dialog = Step<ShowDialog>(sequence, GAME, "Waited");
		dialog.m_DialogID = 2;
		Finished(dialog, "Read");
		Step<LockCamera>(sequence, CAMERA, "Read").m_CameraTarget = GameObject.Find(PLAYER).transform;
		MoveCharacter walk = Step<MoveCharacter>(sequence, PLAYER, "Read");
		walk.m_TargetPosition = Scenes.s_PlayerStart + new Vector3(96, 0, 0);
		Finished(walk, "Walked");
		Wait rest = Step<Wait>(sequence, TIME, "Walked");
		rest.m_Duration = 1.0f;
		Finished(rest, "Rested");
		Step<UnlockCamera>(sequence, CAMERA, "Rested");
		Finished(Step<EndSequence>(sequence, GAME, "Rested"), "OnCutsceneOver");
		Trigger(sequence);

		Host.Wait(1.0f);
		Assert.True(TestGame.Manager().IsInCutscene());
		Assert.Equal(new[] { "OnStartCutscene", "OnCutsceneEvent:Panned", "OnPlayMusic" }, heard.Cues());
		// The view is centred on the point the pan was given.
		Assert.Equal(cameraStart.x + 900 - Scenes.s_PlayerStart.x, camera.position.x, 1.0);
		Host.Wait(1.0f);
		Assert.Contains("TXT_Avatar: Hmm...", Host.Screen());
		Host.Press(KeyCode.Return);

		// Locked on the player, the view follows him through the cutscene.
		Host.Wait(1.0f);
		Assert.Equal(Scenes.s_PlayerStart.x + 96, GameObject.Find(PLAYER).transform.position.x, 1.0);
		Assert.True(TestGame.Manager().IsInCutscene());
		Assert.Equal(cameraStart.x + 96, camera.position.x, 5.0);
		Host.Wait(0.5f);
		Assert.Equal(new[] { "OnStartCutscene", "OnCutsceneEvent:Panned", "OnPlayMusic", "OnCutsceneEvent:Waited",
			"OnCutsceneEvent:Read", "OnCutsceneEvent:Walked", "OnCutsceneEvent:Rested", "OnEndCutscene", "OnCutsceneOver" }, heard.Cues());
		Assert.False(TestGame.Manager().IsInCutscene());
	}

	[Fact]
	public void FourBombsOffTheBeltBeatBossOneWhoseFallOpensTheWayOut()
	{
		TestGame.Level("ExWorld1_Lvl5");
		Recorder heard = Recorder.Observe("OnStartCutscene", "OnEndCutscene", "OnBombReached");
		ConveyorBelt belt = Belt(1, 160);
		Boss1 boss = BossOne(belt);
		Host.Frames(2);
		Assert.Equal("01a 02a 03a 04a", Bars());
		Assert.False(TestGame.Manager().IsInCutscene());

		GameObject bomb = Drop(belt, "Inv_Bombe");
		Host.Wait(1.0f);
		Assert.False(bomb);
		Assert.Equal("02a 03a 04a", Bars());
		for (int i = 0; i < 3; i++)
			Drop(belt, "Inv_Bombe");
		Host.Wait(0.6f);
		Assert.Equal("", Bars());
		Assert.True(TestGame.Manager().IsInCutscene());
		Assert.Equal("Boss1_Fall", boss.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Assert.False(Shown(DOOR + "/Door_Opened"));
		Host.Wait(1.0f);
		Assert.False(TestGame.Manager().IsInCutscene());
		Assert.True(Shown(DOOR + "/Door_Opened"));
		Assert.False(GameObject.Find(DOOR).GetComponent<Renderer>().enabled);
		Assert.Equal(new[] { "OnStartCutscene", "OnEndCutscene", "OnBombReached", "OnBombReached", "OnBombReached",
			"OnBombReached", "OnStartCutscene", "OnEndCutscene" }, heard.m_Names);
	}

	[Fact]
	public void TheBookKnocksOutBossTwoWhileItChecksTheServerHit()
	{
		TestGame.Level("ExWorld2_Lvl5");
		Recorder heard = Recorder.Observe("OnStartCutscene", "OnEndCutscene", "OnAddHit", "OnGameOver");
		Boss2 boss = BossTwo();
		TestGame.Give("Inv_Book");
		Assert.True(Shown(SLOT + "1/Inv_Book_Off"));

		Trigger(ServerHit());
		Host.Wait(1.5f);
		Assert.Equal(Boss2.Boss2State.BOSS2_CHECKSCREEN, boss.GetState());
		Assert.Equal((Vector2)Scenes.s_PlayerStart + new Vector2(0, 24), (Vector2)boss.transform.position);
		Assert.Equal("Stand_180", boss.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Assert.False(TestGame.Manager().IsInCutscene());
		Assert.True(Shown(SLOT + "1/Inv_Book_On"));

		Host.Press(KeyCode.Alpha1);
		Assert.Equal(Boss2.Boss2State.BOSS2_KO, boss.GetState());
		Host.Wait(0.9f);
		Assert.Equal("Hit-Stand_000", boss.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Assert.True(TestGame.Manager().IsInCutscene());
		Host.Wait(0.5f);
		Assert.False(TestGame.Manager().IsInCutscene());
		Assert.Equal(new[] { "OnStartCutscene", "OnEndCutscene", "OnAddHit", "OnStartCutscene", "OnEndCutscene" }, heard.m_Names);

		// Knocked out, it sees no more: the player walks up in front of it.
		Hold(0.6f, KeyCode.UpArrow);
		Host.Wait(1.0f);
		Assert.True(GameObject.Find(PLAYER).transform.position.y > boss.transform.position.y + 64);
		Assert.False(boss.GetComponent<VisionCone>().IsSuspicious());
		Assert.Equal(new[] { "OnStartCutscene", "OnEndCutscene", "OnAddHit", "OnStartCutscene", "OnEndCutscene" }, heard.m_Names);
	}

	// Rules

	[Fact]
	public void BossOneCountsOnlyBombsOffItsOwnBeltsUntilBeatenAndARetryHealsIt()
	{
		TestGame.Level("ExWorld1_Lvl5");
		ConveyorBelt belt = Belt(1, 160);
		ConveyorBelt other = Belt(2, 288);
		BossOne(belt);
		Recorder heard = Recorder.Observe("OnStartCutscene", "OnBombReached", "OnResetBoss1GUI");

		// A decoy falls off the boss's belt as a bomb does, a bomb off another belt falls elsewhere.
		GameObject decoy = Drop(belt, "Inv_Leurre");
		GameObject missed = Drop(other, "Inv_Bombe");
		Host.Wait(1.0f);
		Assert.True(decoy);
		Assert.True(missed);
		Assert.Equal("01a 02a 03a 04a", Bars());
		for (int i = 0; i < 3; i++)
			Drop(belt, "Inv_Bombe");
		Host.Wait(1.0f);
		Assert.Equal("04a", Bars());

		// A retry heals the boss: the bars come back, what was dropped goes, and four bombs are needed again.
		Post("OnRetryLevel");
		Assert.Equal("01a 02a 03a 04a", Bars());
		Assert.False(decoy);
		Drop(belt, "Inv_Bombe");
		Host.Wait(1.0f);
		Assert.Equal("02a 03a 04a", Bars());
		Assert.Equal(new[] { "OnBombReached", "OnBombReached", "OnBombReached", "OnResetBoss1GUI", "OnBombReached" }, heard.m_Names);

		// Beaten, the boss takes no more hits: a bomb more stays where it fell.
		for (int i = 0; i < 3; i++)
			Drop(belt, "Inv_Bombe");
		Host.Wait(1.0f);
		Assert.Equal("OnStartCutscene", heard.m_Names[heard.m_Names.Count - 1]);
		GameObject late = Drop(belt, "Inv_Bombe");
		Host.Wait(1.0f);
		Assert.Equal(9, heard.m_Names.Count);
		Assert.True(late);
		Assert.Equal("", Bars());
	}

	[Fact]
	public void ACutsceneStepWaitsForEveryEventItNeedsAndAStepWhoseTargetCannotDoItHoldsTheCutscene()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Recorder heard = Recorder.Observe("OnCutsceneEvent", "OnEndCutscene");
		USSequencer sequence = Sequence("Waits");
		Wait wait = Step<Wait>(sequence, TIME, "Left", "Right");
		wait.m_Duration = 0.2f;
		Finished(wait, "Done");
		Finished(Step<EndSequence>(sequence, GAME, "Done"), "");
		Trigger(sequence);
		Host.Frames(2);

		// Whatever their order, and whatever else comes between.
		Cue("Right");
		Cue("Other");
		Host.Wait(0.5f);
		Assert.True(TestGame.Manager().IsInCutscene());
		Cue("Left");
		Host.Wait(0.5f);
		Assert.Equal(new[] { "OnCutsceneEvent:Right", "OnCutsceneEvent:Other", "OnCutsceneEvent:Left", "OnCutsceneEvent:Done", "OnEndCutscene" }, heard.Cues());
		Assert.False(TestGame.Manager().IsInCutscene());

		// A dialog asked of the time manager is never shown: the step after it waits for good.
		USSequencer stuck = Sequence("Stuck");
		ShowDialog dialog = Step<ShowDialog>(stuck, TIME);
		dialog.m_DialogID = 2;
		Finished(dialog, "Read");
		Finished(Step<EndSequence>(stuck, GAME, "Read"), "");
		Hold(0.5f, KeyCode.RightArrow);
		Trigger(stuck);
		Hold(0.5f, KeyCode.LeftArrow);
		Host.Wait(1.0f);
		Assert.DoesNotContain("TXT_Avatar", Host.Screen());
		Assert.True(TestGame.Manager().IsInCutscene());
	}

	[Fact]
	public void ACutsceneStepGoesOnceWhenEachEventItNeedsHasComeNotOnARepeatNorOnALaterEvent()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Recorder heard = Recorder.Observe("OnCutsceneEvent", "OnEndCutscene", "OnCutsceneOver");
		Transform camera = GameObject.Find(CAMERA).transform;
		Transform player = GameObject.Find(PLAYER).transform;
		Vector3 cameraStart = camera.position;
		USSequencer sequence = Sequence("Twice");
		Step<LockCamera>(sequence, CAMERA, "Left", "Right").m_CameraTarget = player;
		MoveCharacter walk = Step<MoveCharacter>(sequence, PLAYER, "Left", "Right");
		walk.m_TargetPosition = Scenes.s_PlayerStart + new Vector3(96, 0, 0);
		Finished(walk, "Walked");
		Step<UnlockCamera>(sequence, CAMERA, "Walked");
		MoveCamera pan = Step<MoveCamera>(sequence, CAMERA, "Pan", "Right");
		pan.m_TargetPosition = new Vector3(900, 352, 0);
		Finished(pan, "Panned");
		Finished(Step<EndSequence>(sequence, GAME, "End", "Right"), "OnCutsceneOver");
		Trigger(sequence);
		Host.Frames(2);

		// One cue twice stands in for no other.
		Cue("Right");
		Cue("Right");
		Host.Wait(0.5f);
		Assert.True(TestGame.Manager().IsInCutscene());
		Assert.Equal(Scenes.s_PlayerStart.x, player.position.x, 1.0);
		Assert.Equal(cameraStart.x, camera.position.x, 1.0);

		// A cue in the frame the last one needed came in fires nothing again: the camera is locked once,
		// so one unlock frees it for the pan, and the cutscene ends once.
		Cue("Left", "Other");
		Host.Wait(1.5f);
		Assert.Equal(Scenes.s_PlayerStart.x + 96, player.position.x, 1.0);
		Cue("Pan");
		Host.Wait(1.5f);
		Assert.Equal(cameraStart.x + 900 - Scenes.s_PlayerStart.x, camera.position.x, 1.0);
		Cue("End", "Other");
		Assert.Equal(new[] { "OnCutsceneEvent:Right", "OnCutsceneEvent:Right", "OnCutsceneEvent:Left", "OnCutsceneEvent:Other",
			"OnCutsceneEvent:Walked", "OnCutsceneEvent:Pan", "OnCutsceneEvent:Panned", "OnCutsceneEvent:End", "OnEndCutscene",
			"OnCutsceneOver", "OnCutsceneEvent:Other" }, heard.Cues());
	}

	[Fact]
	public void ACutsceneTriggerPlaysOnceAndAgainAfterARetryOnlyWhenReArmed()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Recorder heard = Recorder.Observe("OnPlayMusic");
		for (int music = 1; music <= 2; music++)
		{
			USSequencer sequence = Sequence("Music" + music);
			Step<PlayMusic>(sequence, GAME).m_MusicID = music;
			Finished(Step<EndSequence>(sequence, GAME), "");
			Trigger(sequence).m_ActiveAfterReset = music == 1;
		}
		Host.Frames(2);
		Assert.Equal(new[] { "OnPlayMusic", "OnPlayMusic" }, heard.m_Names);

		// Out of the zone and back: played once is enough.
		Hold(0.4f, KeyCode.RightArrow);
		Hold(0.4f, KeyCode.LeftArrow);
		Assert.Equal(2, heard.m_Names.Count);

		// Out, then a retry brings the player back in: only the re-armed one plays again.
		Hold(0.4f, KeyCode.RightArrow);
		Post("OnRetryLevel");
		Host.Frames(2);
		Assert.Equal(3, heard.m_Names.Count);
		Assert.Equal(1, heard.m_Data[2]["musicID"]);
	}

	[Fact]
	public void TheBookReachesBossTwoOnlyWhileItChecksTheScreenCloseByAndACheckpointKeepsItThere()
	{
		TestGame.Level("ExWorld2_Lvl5");
		Boss2 boss = BossTwo();
		TestGame.Give("Inv_Book");
		Assert.True(Shown(SLOT + "1/Inv_Book_Off"));
		Trigger(ServerHit());
		Host.Wait(1.5f);
		Assert.True(Shown(SLOT + "1/Inv_Book_On"));
		Engine.Build(delegate
		{
			GameObject zone = Kit.Obj("CheckPoint", GameObject.Find("Board/Floor0"));
			zone.transform.position = Scenes.s_PlayerStart;
			zone.AddComponent<BoxCollider>().size = new Vector3(64, 64, 1);
			zone.AddComponent<CheckPointTrigger>().m_PlayerPosition = Scenes.s_PlayerStart;
		});
		Host.Frames(2);

		// Out of reach, the book is off; the checkpoint brings both back as they were.
		Hold(0.3f, KeyCode.DownArrow);
		Assert.True(Shown(SLOT + "1/Inv_Book_Off"));
		Post("OnLoadCheckPoint");
		Host.Frames(1);
		Assert.Equal(Boss2.Boss2State.BOSS2_CHECKSCREEN, boss.GetState());
		Assert.Equal((Vector2)Scenes.s_PlayerStart + new Vector2(0, 24), (Vector2)boss.transform.position);
		Assert.Equal("Stand_180", boss.GetComponent<tk2dAnimatedSprite>().CurrentClip.name);
		Assert.True(Shown(SLOT + "1/Inv_Book_On"));

		// A retry puts the boss back at its desk (and the book out of the inventory); there the book does
		// not reach it, even close by.
		Post("OnRetryLevel");
		Host.Frames(1);
		Assert.Equal(Boss2.Boss2State.BOSS2_IDLE, boss.GetState());
		Assert.Equal(new Vector2(640, 352), (Vector2)boss.transform.position);
		TestGame.Give("Inv_Book");
		Assert.True(Shown(SLOT + "1/Inv_Book_Off"));
		boss.transform.position = Scenes.s_PlayerStart + new Vector3(0, 24, 0);
		Host.Frames(2);
		Assert.True(Shown(SLOT + "1/Inv_Book_Off"));
	}
}
