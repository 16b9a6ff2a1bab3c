// The host's scenes: the engine's scene files are not part of the project, so each scene the program loads
// is built here in code, with only the objects, components, names and fields that the scripts look up.
// "SplashScreen" is loaded once and holds everything that lives through every load (the GUI with its
// screens, the input, the save, the scheduler, the loader, the audio); "Menus" needs nothing of its own.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Registers every scene the program can load; SplashScreen gets a builder that creates its
	/// objects, and Menus gets an empty delegate.
	/// </summary>
	public static void Register()
	{
		// The build indexes are the ones AudioManager picks a level's music from: the levels of world w
		// at (w - 1) * 5 + level, the extra level after them, the menus last.
		Engine.AddScene("SplashScreen", BuildSplashScreen);
		RegisterLevels();
		Engine.AddScene("Menus", delegate { });
	}

	/// <summary>
	/// The GUI has to be built first. The Find for Cont_TitleScreen further down only succeeds
	/// because MainMenu, called inside BuildGUI, has already created that child; without it Find
	/// returns null and reading gameObject throws.
	/// </summary>
	public static void BuildSplashScreen()
	{
		GameObject gui = BuildGUI();
		new GameObject("MenuScheduler").AddComponent<MenuScheduler>();
		new GameObject("LevelLoader").AddComponent<LevelLoader>();
		// One "Save" object carries four save and session components, so they share the same
		// GameObject rather than each getting their own.
		GameObject save = new GameObject("Save");
		save.AddComponent<StaticSave>();
		save.AddComponent<InitSaveOnStart>();
		save.AddComponent<SaveOnLevelLoaded>();
		save.AddComponent<GameSession>();
		new GameObject("TrialInfo").AddComponent<TrialInfo>();
		new GameObject("Localizer").AddComponent<Localizer>();
		// The title screen is handed to the user manager, and the user picker becomes its child,
		// so the picker shows and hides with the title screen.
		GameObject title = gui.transform.Find("Cont_TitleScreen").gameObject;
		new GameObject("Level22UserManager").AddComponent<Level22UserManager>().MainMenu = title;
		// The signed-in user's name on the title screen, under its "change profile" title.
		GameObject picker = Kit.Obj("Cont_UserPicker", title);
		Level22UserPicker userPicker = picker.AddComponent<Level22UserPicker>();
		userPicker.userPicker = Kit.Text(picker, "Txt_ChangeProfile", "").gameObject;
		userPicker.userName = Kit.Text(picker, "Txt_UserName", "").gameObject;
		BuildAudio();
	}

	/// <summary>
	/// The clip arrays are filled in place, so AudioManager must allocate them itself. The music
	/// loop reads m_MusicClips.Length, and the effects loop assumes m_FXClips holds at least
	/// FX_COUNT entries.
	/// </summary>
	static void BuildAudio()
	{
		GameObject go = new GameObject("AudioManager");
		AudioManager audio = go.AddComponent<AudioManager>();
		go.AddComponent<AudioListener>();
		// Sounds are art: blank clips named after what they stand for (track 5 is the one of each world's
		// last level, its boss), a minute of music and two seconds for each effect or jingle.
		for (int i = 0; i < audio.m_MusicClips.Length; i++)
			audio.m_MusicClips[i] = Clip(i == 0 ? "Music_Menus" : i == 5 ? "Music_Boss" : "Music_World" + i, 60.0f);
		// Casting the index back to FXSoundType and calling ToString names each clip after its
		// enum member, so the slot order follows the enum's declaration order.
		for (int i = 0; i < (int)SoundType.FXSoundType.FX_COUNT; i++)
			audio.m_FXClips[i] = Clip(((SoundType.FXSoundType)i).ToString(), 2.0f);
	}

	static AudioClip Clip(string name, float seconds)
	{
		// Sample count is seconds times the 44100 Hz rate, on one channel. A 60 s track gives
		// 2,646,000 samples and a 2 s effect gives 88,200. No data is written, so the clip stays
		// silent.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false, false);
	}

	static GameObject BuildGUI()
	{
		GameObject gui = new GameObject("GUI");
		// The GUI camera below culls to this layer alone, so only objects on the "GUI" layer are
		// drawn by it.
		gui.layer = LayerMask.NameToLayer("GUI");
		GUIManager manager = gui.AddComponent<GUIManager>();
		TextManager texts = gui.AddComponent<TextManager>();
		// Each text file is loaded from Resources by name, and the result is cast to TextAsset.
		texts.m_MenusTextsFile = (TextAsset)Resources.Load("MenusTexts");
		texts.m_DialogFile = (TextAsset)Resources.Load("Dialogs");
		texts.m_GlobalDialogFile = (TextAsset)Resources.Load("GlobalDialogs");
		texts.m_ObjectsObtentionFile = (TextAsset)Resources.Load("ObjectsObtention");
		// The GUI manager is given the TextManager sitting on the same object.
		manager.m_TextManager = texts;
		gui.AddComponent<InputScheduler>();

		GameObject cameraObject = Kit.Obj("GUICamera", gui);
		// The camera stands 10 units back on z, facing the GUI that is built at the origin.
		cameraObject.transform.position = new Vector3(0, 0, -10);
		cameraObject.AddComponent<Camera>().cullingMask = 1 << gui.layer;
		Kit.Obj("MiddleCenter", cameraObject);

		// Input is built before any screen, so the screens created next can find the
		// MPInputManager under the GUI.
		BuildInput(gui);

		// Each call below adds one child to the GUI. Trophy is the only one that is not registered
		// through Kit.Screen with a GUIType, and Unlock is defined in the other part of this
		// partial class.
		SplashScreen(gui);
		Fade(gui);
		MainMenu(gui);
		PopUp(gui);
		Intro(gui);
		LevelSelection(gui);
		Options(gui);
		InGameScreens(gui);
		Trophy(gui);
		Unlock(gui);
		Galleries(gui);
		return gui;
	}

	// The actions the screens and the game ask MPInputManager for, each bound to keyboard keys.
	static void BuildInput(GameObject gui)
	{
		// A single action group, "PC", is the only entry in the manager's list. Every named action
		// below is added to that group's own inputs list.
		MPInputManager manager = Kit.Obj("Input", gui).AddComponent<MPInputManager>();
		MPInputAction pc = Kit.Action(manager.gameObject, "PC");
		manager.inputs = new List<MPInputAction> { pc };
		pc.inputs.Add(Kit.Action(pc.gameObject, "Validate", KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space));
		pc.inputs.Add(Kit.Action(pc.gameObject, "Cancel", KeyCode.Escape, KeyCode.Backspace));
		// Keys may be shared: Escape triggers both Cancel and Start, and each arrow also drives
		// the matching Char action added further down.
		pc.inputs.Add(Kit.Action(pc.gameObject, "Start", KeyCode.Escape, KeyCode.P));
		pc.inputs.Add(Kit.Action(pc.gameObject, "Up", KeyCode.UpArrow));
		pc.inputs.Add(Kit.Action(pc.gameObject, "Down", KeyCode.DownArrow));
		pc.inputs.Add(Kit.Action(pc.gameObject, "Left", KeyCode.LeftArrow));
		pc.inputs.Add(Kit.Action(pc.gameObject, "Right", KeyCode.RightArrow));
		pc.inputs.Add(Kit.Action(pc.gameObject, "WorldLeft", KeyCode.PageUp));
		pc.inputs.Add(Kit.Action(pc.gameObject, "WorldRight", KeyCode.PageDown));
		// In a level: the player walks with the arrows, the view looks around with the camera keys and
		// the items are used with theirs (both kept in the save, by language), the zoom key is held.
		pc.inputs.Add(Kit.Action(pc.gameObject, "CharUp", KeyCode.UpArrow));
		pc.inputs.Add(Kit.Action(pc.gameObject, "CharDown", KeyCode.DownArrow));
		pc.inputs.Add(Kit.Action(pc.gameObject, "CharLeft", KeyCode.LeftArrow));
		pc.inputs.Add(Kit.Action(pc.gameObject, "CharRight", KeyCode.RightArrow));
		// Unlike the fixed KeyCode actions, these take their key from an InputWrapper key type.
		pc.inputs.Add(SavedKeyAction(pc.gameObject, "CamUp", InputWrapper.KeyType.KEY_CAMERA_UP));
		pc.inputs.Add(SavedKeyAction(pc.gameObject, "CamDown", InputWrapper.KeyType.KEY_CAMERA_DOWN));
		pc.inputs.Add(SavedKeyAction(pc.gameObject, "CamLeft", InputWrapper.KeyType.KEY_CAMERA_LEFT));
		pc.inputs.Add(SavedKeyAction(pc.gameObject, "CamRight", InputWrapper.KeyType.KEY_CAMERA_RIGHT));
		// Only the camera-unlock key is fixed here; the four camera directions use saved keys.
		pc.inputs.Add(Kit.Action(pc.gameObject, "CamUnlock", KeyCode.LeftControl));
		pc.inputs.Add(SavedKeyAction(pc.gameObject, "Item1", InputWrapper.KeyType.KEY_INVENTORY_1));
		pc.inputs.Add(SavedKeyAction(pc.gameObject, "Item2", InputWrapper.KeyType.KEY_INVENTORY_2));
		pc.inputs.Add(SavedKeyAction(pc.gameObject, "Item3", InputWrapper.KeyType.KEY_INVENTORY_3));
	}

	static void SplashScreen(GameObject gui)
	{
		SplashScreenGUI screen = Kit.Screen<SplashScreenGUI>(gui, "Cont_SplashScreen", GUIManager.GUIType.SplashScreenGUI);
		Kit.Sprite(screen.gameObject, "Logo");
	}

	static void Fade(GameObject gui)
	{
		FadeGUI screen = Kit.Screen<FadeGUI>(gui, "Cont_Fade", GUIManager.GUIType.FadeGUI);
		Kit.Anim(screen.gameObject, true, "Trans_BG");
		Kit.Events(screen.gameObject, screen);
		Kit.Sprite(screen.gameObject, "BG_Black");
	}

	static void MainMenu(GameObject gui)
	{
		// The root name "Cont_TitleScreen" is the one BuildSplashScreen looks up by name, so
		// renaming it breaks that lookup.
		MainMenuGUI screen = Kit.Screen<MainMenuGUI>(gui, "Cont_TitleScreen", GUIManager.GUIType.MainMenuGUI);
		GameObject root = screen.gameObject;
		Kit.Anim(root, false, "Title_part1", "Title_part2");
		Kit.Events(root, screen);
		Kit.Sprite(root, "Title");

		GameObject menu = Kit.Obj("Cont_Menu_Principal", root);
		GameObject resume = Kit.Item(menu, "Cont_Continuer");
		Kit.Text(resume, "Txt_LoadGame_On/Continue", "");
		Kit.Text(resume, "Txt_LoadGame_Off/Continue", "");
		Kit.Text(Kit.Item(menu, "Cont_NouvellePartie"), "NewGameEntry", "");
		Kit.Text(Kit.Item(menu, "Cont_Options"), "Options", "");
		GameObject slots = Kit.Obj("Cont_Slots", menu);
		Kit.Anim(slots, false, "Slot_In", "Slot_Out");
		// Builds four save slots, Slot_1 to Slot_4, each with level and total texts plus a LockBar
		// sprite.
		for (int i = 1; i <= 4; i++)
		{
			GameObject slot = Kit.Item(slots, "Slot_" + i);
			Kit.Text(slot, "Cont_txt/Level", "");
			Kit.Text(slot, "Cont_txt/Total", "");
			Kit.Sprite(slot, "LockBar");
		}
		Kit.Text(slots, "Cont_InfosNewGame/InfosNewGame", "");
		Kit.Text(slots, "Cont_InfosLoadGame/InfosLoadGame", "");
		Kit.Text(Kit.Item(menu, "Cont_Retour"), "Back", "");
		Kit.Anim(Kit.Sprite(menu, "NavBar"), true, "Navbar1");
		Kit.Button(menu, "Bt_Quitter");
		// This bare Bt_Unlock inside the main menu is a different object from the Bt_Unlock button
		// built on the Unlock screen.
		Kit.Obj("Bt_Unlock", menu);
		Kit.Text(Kit.Item(root, "Cont_txt/Cont_PressStart"), "Txt_ClicToStart", "");
	}

	static void PopUp(GameObject gui)
	{
		PopUpGUI screen = Kit.Screen<PopUpGUI>(gui, "Cont_PopUp", GUIManager.GUIType.PopUpGUI);
		Kit.Text(screen.gameObject, "Text_Body", "");
		Kit.Text(Kit.Button(screen.gameObject, "Bt_Choice1"), "Text", "");
		Kit.Text(Kit.Button(screen.gameObject, "Bt_Choice2"), "Text", "");
	}

	static void Intro(GameObject gui)
	{
		IntroGUI screen = Kit.Screen<IntroGUI>(gui, "Cont_Intro", GUIManager.GUIType.IntroGUI);
		GameObject images = Kit.Obj("Cont_Images", screen.gameObject);
		// The four intro images sit side by side 1376 units apart: Intro_1 at x = 0, Intro_2 at
		// 1376, and Intro_4 at 4128.
		for (int i = 1; i <= 4; i++)
			Kit.Sprite(images, "Intro_" + i).transform.localPosition = new Vector3((i - 1) * 1376, 0, 0);
		GameObject arrows = Kit.Obj("Cont_Bt", screen.gameObject);
		Kit.Button(arrows, "Bt_Left");
		Kit.Button(arrows, "Bt_Right");
	}

	static void LevelSelection(GameObject gui)
	{
		LevelSelectionv2GUI screen = Kit.Screen<LevelSelectionv2GUI>(gui, "Cont_LevelSelection", GUIManager.GUIType.LevelSelectionGUI);
		GameObject root = screen.gameObject;
		GameObject face = Kit.Obj("Cont_Interface", root);
		Kit.Anim(face, false, "Interface_EndLevel");
		Kit.Events(face, screen);
		GameObject select = Kit.Obj("Cont_SelectLevel", face);
		GameObject levels = Kit.Obj("Cont_Levels", select);
		Kit.Anim(levels, false, "Levels_Change");
		// Five level entries, one per level in a world. Each entry's Txt_Level is filled with its
		// number, "1" to "5".
		for (int i = 1; i <= 5; i++)
		{
			GameObject level = Kit.Item(levels, "Cont_Level" + i);
			Kit.Anim(level, false, "Level_Unlocked");
			Kit.Events(level, screen);
			Kit.Sprite(level, "Base_Off");
			Kit.Sprite(level, "Base_On");
			Kit.Text(level, "Txt_Level", "" + i);
		}
		Kit.Sprite(levels, "Cont_Gary");
		Kit.Sprite(levels, "Cont_Bars/Sprite3");
		Kit.Sprite(levels, "Cont_Bars/Sprite4");
		GameObject infos = Kit.Obj("Cont_Infos", select);
		Kit.Sprite(infos, "Cont_Toy/Toy_On");
		Kit.Sprite(infos, "Cont_Toy/Toy_Off");
		Kit.Sprite(infos, "Cont_Secret/Secret_On");
		Kit.Sprite(infos, "Cont_Secret/Secret_Off");
		Kit.Obj("Cont_Txt", infos);
		GameObject world = Kit.Obj("Cont_World", select);
		Kit.Button(world, "Cont_Arrows/ArrowL");
		Kit.Button(world, "Cont_Arrows/ArrowR");
		Kit.Text(world, "Cont_Txt/Txt_World", "");
		Kit.Text(world, "Cont_Txt/Txt_World_Shadow", "");
		Kit.Text(world, "Cont_Txt/Total", "");
		// Gary under Cont_EndLevel gets only an animated sprite component, with no Kit helper.
		Kit.Path(face, "Cont_EndLevel/Gary").AddComponent<tk2dAnimatedSprite>();
		Kit.Anim(Kit.Path(root, "Cont_BG/BG_Color"), false, "BG_Color");
		Kit.Text(Kit.SpecialButton(root, "Cont_GO"), "Txt_GO", "");
		Kit.Text(Kit.SpecialButton(root, "Cont_BackPc"), "Back", "");
	}

	static void Options(GameObject gui)
	{
		OptionsGUI screen = Kit.Screen<OptionsGUI>(gui, "Cont_Options", GUIManager.GUIType.OptionsGUI);
		GameObject root = screen.gameObject;
		GameObject sound = Kit.Obj("Cont_Sound", root);
		GameObject music = Kit.Item(sound, "Cont_Music");
		Kit.Sprite(music, "Bt_On");
		Kit.Sprite(music, "Bt_Off");
		Kit.Anim(Kit.Text(music, "Txt_Musique", "").gameObject, true, "Txt_Highlight");
		GameObject fx = Kit.Item(sound, "Cont_FX");
		Kit.Sprite(fx, "Bt_On");
		Kit.Sprite(fx, "Bt_Off");
		Kit.Anim(Kit.Text(fx, "Txt", "").gameObject, true, "Txt_Highlight");
		GameObject volume = Kit.Obj("Cont_Volume", sound);
		Kit.Anim(Kit.Text(volume, "Txt_Volume", "").gameObject, true, "Txt_Highlight");
		// Bars are named Cont_Volume/Cont_01 to Cont_05, each with two sprites; for i = 2 these
		// are "2" and "2b". The "Cont_0" prefix yields two-digit names only while i stays below
		// 10.
		for (int i = 1; i <= 5; i++)
		{
			GameObject bar = Kit.Item(volume, "Cont_Volume/Cont_0" + i);
			Kit.Sprite(bar, "" + i);
			Kit.Sprite(bar, i + "b");
		}
		Kit.Obj("Filtre", root);
		Kit.Obj("Cont_Controls_PC", root);
		Kit.Obj("Cont_Controls_Tactil", root);
		Kit.Text(Kit.Button(root, "Cont_Back"), "Back", "");
	}

	// The popup that tells a trophy unlocked.
	static void Trophy(GameObject gui)
	{
		// The component sits on the holder, while the visible parts sit under root. Deactivating
		// root at the end hides the popup but keeps the holder, and its AchievementPopup, active.
		GameObject holder = Kit.Obj("AchievementPopup", gui);
		GameObject root = Kit.Obj("Cont_Trophy", holder);
		AchievementPopup popup = holder.AddComponent<AchievementPopup>();
		popup.popupRoot = root;
		popup.image = Kit.Sprite(root, "Trophy").transform;
		popup.image.GetComponent<Renderer>().sharedMaterial = new Material();
		popup.text = Kit.Text(root, "Txt_Trophy", "").transform;
		// The popup starts hidden; its root is left for AchievementPopup to switch on through
		// popupRoot.
		root.SetActive(false);
	}
}
