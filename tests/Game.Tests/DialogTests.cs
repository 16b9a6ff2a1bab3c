using System.Collections;
using UnityEngine;
using Xunit;

// Dialogs (a call, a monolog, a cutscene's), the object obtained, the bank's safe and the achievements, in
// a level loaded as the game loads it; each test adds the objects its job needs.
public class DialogTests
{
	// The level's zone of that kind, with that dialog, and the player put in it.
	static T Trigger<T>(int dialogID) where T : TriggerBase
	{
		T trigger = GameObject.Find("Board/Floor0/Triggers/" + typeof(T).Name).GetComponent<T>();
		trigger.GetType().GetField("m_DialogID").SetValue(trigger, dialogID);
		GameObject.Find("Perso").transform.position = trigger.transform.position;
		Host.Frames(2);
		return trigger;
	}

	// The level's safe, set to that code, and the player at it.
	static BankInteraction Safe(string code)
	{
		BankInteraction bank = GameObject.Find("Board/Floor0/Decor/Safe").GetComponent<BankInteraction>();
		bank.m_Code = code;
		GameObject.Find("Perso").transform.position = bank.transform.position;
		Host.Frames(2);
		return bank;
	}

	static void Press(KeyCode key, int times)
	{
		for (int i = 0; i < times; i++)
			Host.Press(key);
	}

	[Fact]
	public void ACallRingsThenPlaysLineByLineAndIsReadForTheLevel()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Recorder recorder = Recorder.Observe("OnDialogFinished", "OnUnPauseGame");
		Trigger<DialogTrigger>(1);
		string screen = Host.Screen();
		Assert.Contains("[Arrow_In]", screen);
		Assert.DoesNotContain("TXT_", screen);
		Assert.True(TestGame.Manager().IsPaused());

		// The game's own pause does not hold the phone: the panel opens after the ring.
		Host.Wait(1.5f);
		Assert.Contains("TXT_PNJ: Gary, it is Marty. World 1, level 1", Host.Screen());
		Host.Press(KeyCode.Return);
		screen = Host.Screen();
		Assert.Contains("TXT_Avatar: Got it, Marty.", screen);
		Assert.DoesNotContain("TXT_PNJ", screen);
		Assert.Empty(recorder.m_Received);

		Host.Press(KeyCode.Return);
		// The zone hears the end before the test does, and lets the game go on.
		Assert.Equal(new[] { "OnUnPauseGame", "OnDialogFinished" }, recorder.Names());
		Assert.Equal(1, recorder.m_Received[1].data["dialogID"]);
		Assert.False(TestGame.Manager().IsPaused());
		Assert.True(TestGame.Manager().IsReadDialog("1"));
		Host.Wait(1);
		Assert.DoesNotContain("DialogGUI", Host.Screen());
	}

	[Fact]
	public void AMonologOpensFromItsIconAsAPanel()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Recorder recorder = Recorder.Observe("OnDialogFinished", "OnUnPauseGame");
		MonologTrigger monolog = Trigger<MonologTrigger>(2);
		Assert.True(monolog.transform.Find("Pop_Look").gameObject.activeSelf);

		Host.Press(KeyCode.Return);
		string screen = Host.Screen();
		Assert.DoesNotContain("[Arrow_In]", screen);
		Assert.Contains("TXT_Avatar: Hmm... There must be a way through here.", screen);
		Host.Wait(0.5f);
		Host.Press(KeyCode.Return);
		Assert.Equal(new[] { "OnUnPauseGame", "OnDialogFinished" }, recorder.Names());
		Assert.False(TestGame.Manager().IsPaused());
	}

	// Read once, a dialog is known as read in its level only; shown again, it starts from its first line.
	[Fact]
	public void ADialogAlreadyReadPlaysAgainFromItsFirstLine()
	{
		TestGame.Level("ExWorld1_Lvl1");
		MonologTrigger monolog = Trigger<MonologTrigger>(1);
		for (int i = 0; i < 2; i++)
		{
			monolog.DisplayDialog();
			Host.Wait(1.5f);
			Assert.Contains("TXT_PNJ: Gary, it is Marty.", Host.Screen());
			Press(KeyCode.Return, 2);
			Host.Wait(1);
		}
		Assert.True(TestGame.Manager().IsReadDialog("1"));

		TestGame.Load("ExWorld1_Lvl2");
		Assert.False(TestGame.Manager().IsReadDialog("1"));
	}

	[Fact]
	public void AnObjectObtainedPopsUpAndValidateClosesIt()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Hashtable data = new Hashtable();
		data.Add("screenID", GUIManager.GUIType.ObjectObtentionGUI);
		data.Add("objectName", "Inv_Card");
		NotificationCenter.DefaultCenter.PostNotification(null, "OnDisplayScreen", data);
		Host.Frames(1);
		string screen = Host.Screen();
		Assert.Contains("[Inv_Card]", screen);
		Assert.DoesNotContain("[Secret]", screen);
		Assert.Contains("Desc: Access card", screen);

		Host.Press(KeyCode.Return);
		Assert.DoesNotContain("ObjectObtentionGUI", Host.Screen());

		// An object the texts do not know: no picture, and the text says so.
		data["objectName"] = "Unknown";
		NotificationCenter.DefaultCenter.PostNotification(null, "OnDisplayScreen", data);
		screen = Host.Screen();
		Assert.DoesNotContain("[Inv_", screen);
		Assert.Contains("Desc: No desc available", screen);
	}

	[Fact]
	public void TheRightCodeOpensTheSafeAndItsSecretIsSaved()
	{
		TestGame.Level("ExWorld1_Lvl1");
		GameSession.m_BankDialogTriggered = false;
		GameSession.m_BankOpenedDialogTriggered = false;
		for (int level = 2; level <= 4; level++)
			StaticSave.GetCurrentProfile().OnSecretFound(1, level);
		Recorder recorder = Recorder.Observe("OnPlayFXSound");
		BankInteraction safe = Safe("040012");

		// The first use: Marty's call, then the code.
		Host.Press(KeyCode.Return);
		Host.Wait(1.5f);
		Press(KeyCode.Return, 2);
		Assert.Contains("BankGUI", Host.Screen());
		Host.Press(KeyCode.Return);
		Assert.Contains(SoundType.FXSoundType.FX_GUI_BANK_CODE_ERROR, recorder.m_Sounds);
		Assert.Contains("BankGUI", Host.Screen());

		Host.Press(KeyCode.RightArrow);
		Press(KeyCode.UpArrow, 4);
		Press(KeyCode.RightArrow, 3);
		Host.Press(KeyCode.UpArrow);
		Host.Press(KeyCode.RightArrow);
		Press(KeyCode.UpArrow, 2);
		Host.Press(KeyCode.Return);
		string screen = Host.Screen();
		Assert.DoesNotContain("BankGUI", screen);
		Assert.Contains("[Secret]", screen);
		Assert.Contains(SoundType.FXSoundType.FX_GUI_BANK_CODE_OK, recorder.m_Sounds);
		Assert.True(safe.m_OpenedVersion.activeSelf);
		Assert.True(AchievementService.IsUnlocked("Secret_W1"));

		// The popup closed, Marty's word after the first safe; then the safe is gone and the game goes on.
		Host.Press(KeyCode.Return);
		Assert.Contains("TXT_PNJ: Well done, Gary!", Host.Screen());
		Host.Wait(0.5f);
		Host.Press(KeyCode.Return);
		Assert.False(safe.gameObject.activeSelf);
		Assert.False(TestGame.Manager().IsPaused());

		TestGame.Boot(true);
		Host.Wait(1);
		Assert.True(StaticSave.GetCurrentProfile().IsBankOpened(1, 1));
	}

	// After the first use the safe opens its code at once; Back closes it and lets the game go on.
	[Fact]
	public void TheSafeCallsOnlyOnItsFirstUse()
	{
		TestGame.Level("ExWorld1_Lvl1");
		GameSession.m_BankDialogTriggered = true;
		Recorder recorder = Recorder.Observe("OnPauseGame", "OnUnPauseGame");
		Safe("123456");
		Host.Press(KeyCode.Return);
		Assert.Contains("BankGUI", Host.Screen());
		Assert.DoesNotContain("DialogGUI", Host.Screen());
		Host.Press(KeyCode.Escape);
		Assert.DoesNotContain("BankGUI", Host.Screen());
		Assert.Equal(new[] { "OnPauseGame", "OnUnPauseGame" }, recorder.Names());
		Assert.False(TestGame.Manager().IsPaused());
	}

	// Left and Right go round the six digits, Up and Down (or a digit's arrows) round 0 to 9; the code keeps
	// its leading zeros.
	[Fact]
	public void TheCodeDigitsWrapAround()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Recorder recorder = Recorder.Observe("OnBankValidate");
		Hashtable data = new Hashtable();
		data.Add("screenID", GUIManager.GUIType.BankGUI);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnDisplayScreen", data);
		Host.Press(KeyCode.LeftArrow);
		Host.Press(KeyCode.UpArrow);
		Host.Press(KeyCode.RightArrow);
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Return);
		Host.Press(KeyCode.UpArrow);
		Host.Click("GUI/Cont_Bank/Cont_Arrow_Down3");
		Host.Press(KeyCode.Return);
		Assert.Equal("900001", recorder.m_Received[0].data["code"]);
		Assert.Equal("009001", recorder.m_Received[1].data["code"]);
	}

	// The trophy popup as the GUI holds it, hidden until a trophy comes.
	static GameObject TrophyPopup()
	{
		GameObject root = null;
		Engine.Build(delegate
		{
			GameObject holder = Kit.Obj("AchievementPopup", GameObject.Find("GUI"));
			root = Kit.Obj("Cont_Trophy", holder);
			AchievementPopup popup = holder.AddComponent<AchievementPopup>();
			popup.popupRoot = root;
			popup.image = Kit.Sprite(root, "Trophy").transform;
			popup.image.GetComponent<Renderer>().sharedMaterial = new Material();
			popup.text = Kit.Text(root, "Txt_Trophy", "").transform;
			root.SetActive(false);
		});
		return root;
	}

	[Fact]
	public void ATrophyUnlockedOnStartIsShownOnce()
	{
		TestGame.Boot();
		Host.Frames(1);
		GameObject popup = TrophyPopup();
		int shown = 0;
		System.Action<string> count = delegate { shown++; };
		MPAchievementManager.achievementUnlockedEvent += count;
		try
		{
			Engine.Build(delegate { new GameObject("Trophy").AddComponent<UnlockTrophyOnStart>(); });
			Host.Frames(1);
			Assert.True(AchievementService.IsUnlocked("Level_22"));
			Assert.True(popup.activeSelf);

			MPAchievementManager.Unlock("Level_22");
			Assert.Equal(1, shown);
			Host.Wait(3.5f);
			Assert.False(popup.activeSelf);
		}
		finally
		{
			MPAchievementManager.achievementUnlockedEvent -= count;
		}
	}

	// Two trophies at once: the second waits for the first, and the popup hides after the last.
	[Fact]
	public void TrophiesQueueAndThePopupHidesAfterTheLast()
	{
		TestGame.Boot();
		Host.Frames(1);
		GameObject popup = TrophyPopup();
		MPAchievementManager.Unlock("Toy_W1_L1");
		MPAchievementManager.Unlock("Toy_W1_L2");
		Host.Wait(3.5f);
		Assert.True(popup.activeSelf);
		Host.Wait(3.5f);
		Assert.False(popup.activeSelf);
	}
}
