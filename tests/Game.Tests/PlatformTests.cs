using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using WiiUPlugins;
using Xunit;

// The platform layer: its system-menu and suspend events pause a level and let it go on, the
// events the game sends to the platform, the splash hand-overs, the debug tools and the platform helpers;
// then the Wii U library as it runs on this machine (Miiverse searches and posts, Mii faces and post
// images) and the rules of its cache, its pools and its texture scaling.
public class PlatformTests
{
	// Takes the message a splash video sends to its target.
	public class Receiver : MonoBehaviour
	{
		public int m_Calls;

		void OnVideoPlayed()
		{
			m_Calls++;
		}
	}

	static TimeManager Time()
	{
		return (TimeManager)UnityEngine.Object.FindObjectOfType(typeof(TimeManager));
	}

	static void AssertPaused(bool paused)
	{
		Host.Frames(1);
		Assert.Equal(paused, Time().IsPaused());
		Assert.Equal(paused, Host.Screen().Contains("PauseGUI"));
	}

	static Hashtable Sent(string eventName)
	{
		IList<GameEventsService.GameEvent> sent = GameEventsService.Sent;
		Assert.Equal(eventName, sent[sent.Count - 1].name);
		return sent[sent.Count - 1].fields;
	}

	[Fact]
	public void TheSystemMenuPausesTheLevelAndItGoesOnWhenItEnds()
	{
		TestGame.Level();
		AssertPaused(false);

		MPAppEvents.FireHardwareMenu(true);
		AssertPaused(true);
		MPAppEvents.FireHardwareMenu(false);
		AssertPaused(false);
	}

	[Fact]
	public void SuspendPausesTheLevelAndResumeLooksTheUserUpAgain()
	{
		TestGame.Level();
		XBOLiveCycleEvent cycle = GameObject.Find("Managers/Platform").AddComponent<XBOLiveCycleEvent>();
		MPGameSession session = MPGameSession.Instance;
		int resumed = 0;
		MPAppEvents.OnResuming += delegate { resumed++; };
		Assert.Equal(1, session.UserId);

		// The platform's life-cycle calls, as it makes them.
		cycle.SendMessage("SuspendingHandler");
		AssertPaused(true);
		Assert.False(session.IsPolling());

		cycle.SendMessage("ResumingHandler", 0.0);
		Host.Frames(1);
		Assert.Equal(1, resumed);
		Assert.True(session.IsPolling());
		// The player goes on from the pause menu.
		AssertPaused(true);
	}

	[Fact]
	public void TheProgramSuspendedPausesTheLevel()
	{
		TestGame.Level();
		Program.Run("suspend");
		AssertPaused(true);
		Program.Run("resume");
		AssertPaused(true);
	}

	[Fact]
	public void EventsSentToThePlatformCarryTheGamesValues()
	{
		TestGame.Boot();
		Host.Wait(6);
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		string pressStart = (string)Sent("PressStart")["PlayerSessionId"];
		Assert.NotEqual(Guid.Empty.ToString(), pressStart);
		Assert.True(MPUserStatusSender.SendPlayerStatus("In menus"));
		Hashtable status = Sent("UserStatus");
		Assert.Equal(1, status["UserId"]);
		Assert.Equal("In menus", status["Status"]);

		// A new game on the first slot: the intro starts a player session, then the first level.
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Return);
		Host.Wait(0.5f);
		Host.Press(KeyCode.Return);
		Host.Wait(1.5f);
		string session = (string)Sent("PlayerSessionStart")["PlayerSessionId"];
		Assert.NotEqual(pressStart, session);
		Host.Press(KeyCode.Backspace);
		Host.Wait(1.5f);
		Assert.Equal("ExWorld1_Lvl1", Application.loadedLevelName);

		NotificationCenter.DefaultCenter.PostNotification(null, "OnSecretFound");
		Hashtable puzzle = Sent("PuzzleFound");
		Assert.Equal(1, puzzle["World"]);
		Assert.Equal(1, puzzle["WorldPiecesFound"]);
		Assert.Equal(1, puzzle["TotalPiecesFound"]);
		Assert.Equal(session, puzzle["PlayerSessionId"]);

		// A level and a secret of the 52 things to do.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnLevelFinished");
		Assert.Equal(3.0f, Sent("GameProgress")["CompletionPercent"]);
	}

	[Fact]
	public void SplashVideosActivateTheirTargetAndTheSplashImageLoadsItsSceneAfterItsTime()
	{
		TestGame.Boot();
		Host.Frames(1);
		LightBar.SetColor(0, 0, 0);
		GameObject plane = new GameObject("PlanePC");
		Material movie = new Material();
		movie.mainTexture = new MovieTexture();
		plane.AddComponent<MeshRenderer>().sharedMaterial = movie;
		plane.AddComponent<AudioSource>();
		plane.SetActive(false);
		GameObject target = new GameObject("Target");
		Receiver receiver = target.AddComponent<Receiver>();
		target.SetActive(false);
		SplashVideo video = new GameObject("Video").AddComponent<SplashVideo>();
		video.planePC = plane;
		video.target = target;
		video.functionEvent = "OnVideoPlayed";
		Host.Frames(2);
		Assert.True(plane.activeSelf);
		Assert.False(target.activeSelf);

		for (int i = 0; i < 600 && !target.activeSelf; i++)
			Host.Frames(1);
		Assert.True(target.activeSelf);
		Host.Wait(1);
		Assert.Equal(1, receiver.m_Calls);
		Assert.Equal(255, LightBar.green);

		// A video the platform plays by itself: the wrapper hands over at once, to a logo here.
		GameObject logo = new GameObject("Logo");
		logo.SetActive(false);
		SplashImage image = logo.AddComponent<SplashImage>();
		image.sceneToLoad = "Menus";
		image.splashDuration = 1;
		new GameObject("Wrapper").AddComponent<XBOVideoPlaybackWrapper>().target = logo;
		Host.Frames(1);
		Assert.True(logo.activeSelf);
		Host.Wait(0.9f);
		Assert.Equal("SplashScreen", Application.loadedLevelName);
		Host.Wait(0.2f);
		Assert.Equal("Menus", Application.loadedLevelName);
	}

	[Fact]
	public void DebugToolsLogTheInputsInUseAndShowTheFrameRate()
	{
		TestGame.Boot();
		GameObject popup = new GameObject("FPS");
		TextMesh text = popup.AddComponent<TextMesh>();
		TextMesh shadow = Kit.Obj("Shadow", popup).AddComponent<TextMesh>();
		GameObject tools = new GameObject("DebugTools");
		tools.AddComponent<InputTester>();
		tools.AddComponent<TestInput>();
		tools.AddComponent<FPSDisplay>().popup = popup;

		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		Input.SetKey(KeyCode.Joystick2Button3, true);
		Input.SetAxis("DUMMY_P3_A11", -0.5f);
		try
		{
			Host.Frames(1);
		}
		finally
		{
			Console.SetOut(console);
			Input.SetKey(KeyCode.Joystick2Button3, false);
			Input.SetAxis("DUMMY_P3_A11", 0);
		}
		Assert.Contains("Key Pressed ! joystick 2 button 3", log.ToString());
		Assert.Contains("Axis used : DUMMY_P3_A11", log.ToString());
		Assert.Contains("keycode : Joystick2Button3", log.ToString());

		// The frame rate, in the text and its shadow.
		Host.Frames(30);
		Assert.InRange(float.Parse(text.text, System.Globalization.CultureInfo.InvariantCulture), 55.0f, 65.0f);
		Assert.Equal(text.text, shadow.text);

		Assert.Equal("Broken", Assert.Throws<Exception>(() => DebugUtils.Assert(1 > 2, "Broken")).Message);
	}

	[Fact]
	public void PlatformHelpersKeepTheDrmFreeObjectsAndDisableTouchTurnsThePointerOff()
	{
		TestGame.Boot();
		Host.Wait(6);
		GameObject kept = null;
		GameObject dropped = null;
		Engine.Build(delegate
		{
			kept = new GameObject("Kept");
			kept.AddComponent<ActivateForPlatform>().activeForWiiU = false;
			dropped = new GameObject("Dropped");
			dropped.AddComponent<ActivateForPlatform>().activeForDrmFree = false;
		});
		Assert.True(kept.activeSelf);
		Assert.False(dropped.activeSelf);

		// The slots are loaded on a key only.
		tk2dTextMesh slot = GameObject.Find("GUI").transform.Find("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_1/Cont_txt/Level").GetComponent<tk2dTextMesh>();
		string before = slot.text;
		new GameObject("NoTouch").AddComponent<DisableTouch>();
		Host.Frames(1);
		Assert.True(Host.Click("Cont_TitleScreen/Cont_txt/Cont_PressStart"));
		Host.Wait(1);
		Assert.Equal(before, slot.text);
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		Assert.Equal("New game", slot.text);
	}

	// The program at its title, where no scene load comes to destroy Miiverse's object, and Miiverse
	// started as a scene's life-cycle component starts it.
	static Miiverse StartMiiverse()
	{
		TestGame.Boot();
		Host.Wait(6);
		new GameObject("Lifecycle").AddComponent<LifecycleComponent>();
		return Miiverse.Instance();
	}

	// Frames run until the search is delivered, the polling thread working meanwhile.
	static List<MiiversePost> Fetch(Miiverse miiverse, string key, int count)
	{
		List<MiiversePost> delivered = null;
		bool done = false;
		Action<Miiverse, SearchParameters, List<MiiversePost>> completed = delegate(Miiverse m, SearchParameters p, List<MiiversePost> posts)
		{
			Assert.Equal(key, p.searchKey);
			delivered = posts;
			done = true;
		};
		miiverse.OnSearchCompleted += completed;
		SearchParameters search = miiverse.GetSearchParameters();
		search.searchKey = key;
		search.postsToDownload = count;
		miiverse.AsynchFetch(search);
		for (int i = 0; i < 2000 && !done; i++)
		{
			Thread.Sleep(2);
			Host.Frames(1);
		}
		miiverse.OnSearchCompleted -= completed;
		Assert.True(done);
		return delivered;
	}

	[Fact]
	public void MiiverseFetchesPostsOnItsThreadAndCachesThem()
	{
		Miiverse miiverse = StartMiiverse();

		List<MiiversePost> posts = Fetch(miiverse, "Level22", 3);
		Assert.Equal(3, posts.Count);
		Assert.Equal(3, miiverse.GetPostCache().GetCount("Level22"));
		Assert.Same(posts[2], miiverse.GetPostCache().GetPost(posts[2].postID));

		// On the console the download goes through the bridge, which has no posts for this machine.
		Platform.SetPlatform(Platform.PlatformTypes.WIIU);
		try
		{
			Assert.Null(Fetch(miiverse, "Level22_W1", 3));
		}
		finally
		{
			Platform.SetPlatform(Platform.PlatformTypes.PC);
		}
		Assert.Equal(0, miiverse.GetPostCache().GetCount("Level22_W1"));
	}

	[Fact]
	public void AScreenshotIsScaledForAPostThatCarriesTheGamesData()
	{
		Miiverse miiverse = StartMiiverse();
		Texture2D shot = null;
		miiverse.CaptureScreenshot(delegate(Texture2D t) { shot = t; }, true);
		for (int i = 0; i < 2000 && shot == null; i++)
		{
			Thread.Sleep(2);
			Host.Frames(1);
		}
		Assert.Equal(800, shot.width);
		Assert.Equal(450, shot.height);

		PostParameters post = PostParameters.Instance();
		post.AttachScreenshot(shot);
		Assert.Same(shot, post.GetAttachedScreenshot());
		post.SetAppDataAsString("ExWorld1_Lvl1");
		MiiversePost read = new MiiversePost();
		read.appDataBytes = post.appData;
		Assert.Equal("ExWorld1_Lvl1", read.GetAppDataAsString());

		// The console's post application does not open here: the bridge is let go at once, and a search
		// still gets it.
		Platform.SetPlatform(Platform.PlatformTypes.WIIU);
		try
		{
			miiverse.MakePost(post);
			Assert.Null(Fetch(miiverse, "Level22", 1));
		}
		finally
		{
			Platform.SetPlatform(Platform.PlatformTypes.PC);
		}
	}

	[Fact]
	public void MiiFacesAndPostImagesFillPooledTextures()
	{
		TestGame.Boot();
		MiiversePost post = new MiiversePost();
		RenderedMiiFace face = null;
		post.OnMiiFaceReady += delegate(MiiversePost p, RenderedMiiFace f) { face = f; };
		post.RenderMiiFace();
		Texture2D faceTexture = MiiFaceTexturePool.Instance().CheckOut();
		face.FillInTexture(faceTexture);
		// The face's first byte row is the texture's top row.
		Assert.Equal(face.bytes[4] / 255.0f, faceTexture.GetPixels()[255 * 256 + 1].r);

		post.postImageBytes = new byte[18 + 320 * 120 * 4];
		post.postImageBytes[18] = 51;
		post.postImageBytes[20] = 255;
		post.postImageBytes[21] = 102;
		Texture2D image = PostImageTexturePool.Instance().CheckOut();
		post.PopulateTexureFromBytes(image);
		Assert.Equal(new Color(1.0f, 0.0f, 0.2f, 0.4f), image.GetPixels()[0]);

		// Face data for a post's Mii is pooled; on this machine it holds no native data.
		MiiFaceData data = ThreadSafeObjectPool<MiiFaceData>.Instance().CheckOut();
		Assert.Equal(IntPtr.Zero, data.fflStoreDataPtr);
		post.faceData = data;
		data.isValid = true;
		post.FreeMiiFaceData();
		Assert.Same(data, ThreadSafeObjectPool<MiiFaceData>.Instance().CheckOut());

		// On the console the Mii library renders the face (its event raised as the native plug-in does):
		// once it has come, the post no longer listens.
		MiiversePost console = new MiiversePost();
		console.faceData = data;
		data.isValid = true;
		Mii.Create();
		FieldInfo ready = typeof(Mii).GetField("OnMiiFaceReady", BindingFlags.Instance | BindingFlags.NonPublic);
		Platform.SetPlatform(Platform.PlatformTypes.WIIU);
		try
		{
			console.RenderMiiFace();
			((Action<RenderedMiiFace>)ready.GetValue(Mii.Get()))(new RenderedMiiFace { id = -1 });
		}
		finally
		{
			Platform.SetPlatform(Platform.PlatformTypes.PC);
		}
		Assert.Null(ready.GetValue(Mii.Get()));
	}

	[Fact]
	public void ThePostCacheTrimsToItsSizeAndASearchKeepsOnlyItsCachedPosts()
	{
		MiiversePostCache cache = new MiiversePostCache();
		List<MiiversePost> posts = new List<MiiversePost>();
		for (int i = 0; i < 5; i++)
		{
			MiiversePost post = new MiiversePost();
			post.postID = "p" + i;
			posts.Add(post);
		}
		cache.SetMaxSize(3);
		// A trim of its own that removes more than asked: three posts where two must go.
		cache.SetTrimFunction(delegate(int numToTrim, MiiversePostCache c)
		{
			c.RemovePost(c.GetPost("p0"));
			c.RemovePost(c.GetPost("p1"));
			c.RemovePost(c.GetPost("p2"));
		});
		cache.AddToCache("Level22", posts);
		Assert.Equal(2, cache.GetCount());
		Assert.Equal(new[] { "p3", "p4" }, posts.ConvertAll(p => p.postID));

		cache.SetTrimFunction(null);
		Assert.Equal(1, cache.TrimToCount(1));
		Assert.Equal(1, cache.GetCount());

		// The cached post again, as a new object of another search: that search holds the cached one.
		MiiversePost again = new MiiversePost();
		again.postID = "p4";
		cache.AddToCache("Level22_W1", new List<MiiversePost> { again });
		Assert.Same(cache.GetPost("p4"), cache.GetPosts("Level22_W1").Get("p4"));
	}

	[Fact]
	public void PoolsHandBackTheLastObjectCheckedInAndTheirHooksRun()
	{
		ObjectPool<SearchParameters> pool = ObjectPool<SearchParameters>.Instance();
		SearchParameters first = pool.CheckOut();
		first.searchKey = "Level22";
		SearchParameters second = pool.CheckOut();
		Assert.NotSame(first, second);
		pool.CheckIn(first);
		pool.CheckIn(second);
		SearchParameters again = pool.CheckOut();
		Assert.Same(second, again);
		Assert.True(again.ID > first.ID);
		Assert.Same(first, pool.CheckOut());
		Assert.Null(first.searchKey);
		// Each named pool keeps its own objects.
		pool.CheckIn(first, "Important");
		Assert.NotSame(first, pool.CheckOut());
		Assert.Same(first, pool.CheckOut("Important"));
	}

	static Texture2D Texture(int width, int height, params float[] reds)
	{
		Texture2D t = new Texture2D(width, height, TextureFormat.ARGB32, false);
		Color[] pixels = new Color[width * height];
		for (int i = 0; i < pixels.Length; i++)
			pixels[i] = new Color(reds[i], 0, 0, 1);
		t.SetPixels(pixels);
		return t;
	}

	[Fact]
	public void PointScalingTakesEveryOtherPixelAndBilinearStaysWithinItsSource()
	{
		Texture2D point = Texture(4, 2, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f);
		TextureScale.Point(point, 2, 1);
		Assert.Equal(new float[] { 0.1f, 0.3f }, Array.ConvertAll(point.GetPixels(), c => c.r));

		Texture2D bilinear = Texture(2, 2, 0.0f, 1.0f, 0.0f, 1.0f);
		TextureScale.Bilinear(bilinear, 5, 3);
		Color[] scaled = bilinear.GetPixels();
		Assert.Equal(15, scaled.Length);
		Assert.Equal(0.0f, scaled[0].r);
		Assert.Equal(0.2f, scaled[1].r, 4);
		Assert.All(scaled, c => Assert.InRange(c.r, 0.0f, 1.0f));
	}
}
