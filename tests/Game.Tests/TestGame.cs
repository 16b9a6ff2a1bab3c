using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

// Starts the program as the host does, on a fresh engine and an empty save folder.
public static class TestGame
{
	// The inventory's slots, 1 to 3, in the GUI.
	public const string SLOT = "GUI/Cont_Inventory/Cont_Bt_Obj_";
	static bool s_Registered;

	// keepSaves: the program started anew over what the last run saved.
	public static void Boot(bool keepSaves = false)
	{
		Engine.Reset();
		ResetStatics(typeof(GUIManager).Assembly);
		ResetStatics(typeof(NotificationCenter).Assembly);
		// One folder a test run, so that runs side by side keep their saves apart.
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId);
		if (Directory.Exists(folder) && !keepSaves)
			Directory.Delete(folder, true);
		PlayerPrefs.folder = folder;
		if (!s_Registered)
			Scenes.Register();
		s_Registered = true;
		Application.LoadLevel(0);
	}

	// The program started and in its menus, then the level loaded as the game asks for it; its objects have
	// started. The player, where the level has one.
	public static MovingObject Level(string scene = "ExWorld1_Lvl1")
	{
		Boot();
		Host.Wait(6);
		Load(scene);
		GameObject perso = GameObject.Find("Perso");
		return perso == null ? null : perso.GetComponent<MovingObject>();
	}

	// The scene loaded as the game asks for it, from where the program is.
	public static void Load(string scene)
	{
		Hashtable data = new Hashtable();
		data.Add("scene", scene);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnLoadScene", data);
		Host.Frames(2);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	// The player given an item, as the level's inventory takes it (every item's type is the level's).
	public static void Give(string itemName)
	{
		Hashtable data = new Hashtable();
		data.Add("itemName", itemName);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnAddItemToInventory", data);
		Host.Frames(2);
	}

	public static GameManager Manager()
	{
		return (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
	}

	// The clip a character's sprite plays.
	public static string Clip(MovingObject mo)
	{
		return mo.GetComponent<tk2dAnimatedSprite>().CurrentClip.name;
	}

	// A profile stored in a slot as the game stores it: the levels finished from the first one on, and as
	// many toys and secrets from the first level on.
	public static void StoreProfile(int slot, int levels, int toys, int secrets, params string[] items)
	{
		Profile profile = new Profile();
		profile.Create();
		foreach (string item in items)
			profile.OnFoundItem(item);
		for (int i = 0; i < levels; i++)
			profile.OnFinishedLevel(i / 5 + 1, i % 5 + 1);
		for (int i = 0; i < toys; i++)
			profile.OnToyFound(i / 5 + 1, i % 5 + 1);
		for (int i = 0; i < secrets; i++)
			profile.OnSecretFound(i / 5 + 1, i % 5 + 1);
		profile.MPSaveProfile(slot);
		MPPlayerPrefs.Save();
	}

	// A new process: the static fields of the game's and the plug-ins' classes back to their first values
	// (events with no listener, singletons unset), as a fresh start of the program has them.
	static void ResetStatics(Assembly assembly)
	{
		foreach (Type type in assembly.GetTypes())
		{
			if (type.ContainsGenericParameters)
				continue;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			if (type.TypeInitializer != null)
			{
				// The engine runs a class's initializer once; a call of it in code runs it again.
				DynamicMethod rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, type.Module, true);
				ILGenerator il = rerun.GetILGenerator();
				il.Emit(OpCodes.Call, type.TypeInitializer);
				il.Emit(OpCodes.Ret);
				rerun.Invoke(null, null);
			}
		}
	}
}
