// The host's galleries of toys and secrets, opened from the pause menu (built with the rest of the GUI in the
// first scene): a row of one entry a level holding a toy or a safe, each with its found and not found
// pictures, the name, level and count texts and the buttons the screens read by name.
using UnityEngine;

public static partial class Scenes
{
	static void Galleries(GameObject gui)
	{
		Gallery<ToyGUI>(gui, "Cont_ToysGallery", GUIManager.GUIType.ToyGUI, "Cont_Toys", "Toy", "Txt_Toys");
		Gallery<SecretsGUI>(gui, "Cont_SecretsGallery", GUIManager.GUIType.SecretsGUI, "Cont_Secrets", "Secret", "Txt_Secrets");
	}

	// The entries are named after the world and level they lie in, the first four levels of each world.
	static void Gallery<T>(GameObject gui, string name, GUIManager.GUIType type, string row, string entry, string title) where T : GUIScreen
	{
		T screen = Kit.Screen<T>(gui, name, type);
		Kit.Text(screen.gameObject, title, "");
		GameObject entries = Kit.Obj(row, screen.gameObject);
		// The row sits above the screen's centre: the screens take a target at the origin for none.
		entries.transform.localPosition = new Vector3(0, 1, 0);
		for (int world = 1; world <= 4; world++)
		{
			for (int level = 1; level <= 4; level++)
			{
				GameObject go = Kit.Obj(entry + "_W" + world + "_L" + level, entries);
				go.transform.localPosition = new Vector3(((world - 1) * 4 + level - 1) * 480, 0, 0);
				Kit.Sprite(go, "unlocked");
				Kit.Sprite(go, "locked");
			}
		}
		Kit.Text(screen.gameObject, "Cont_Name/Name", "");
		Kit.Text(screen.gameObject, "Cont_Infos/Infos", "");
		Kit.Text(screen.gameObject, "Cont_Count/Count", "");
		Kit.Button(screen.gameObject, "Cont_Back");
		Kit.Button(screen.gameObject, "Cont_ArrowL");
		Kit.Button(screen.gameObject, "Cont_ArrowR");
	}
}
