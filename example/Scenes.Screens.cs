// The host's in-game screens of the GUI (built with the rest of the GUI in the first scene): the HUD, the
// inventory, the pause menu and its galleries, game over, dialogs, objects obtained, the bank, the bosses'
// bars and the credits, each with the children its code finds and the buttons it reads by name.
using UnityEngine;

public static partial class Scenes
{
	// The items of the game, as the galleries and the inventory name them.
	public static readonly string[] s_ItemNames = { "Inv_Card", "Inv_Newspaper", "Inv_Donut", "Inv_Box", "Inv_Bombe", "Inv_Leurre",
		"Inv_Coffee", "Inv_Projectile", "Inv_Laxative", "Inv_Book", "Inv_Weight", "Inv_RadioactiveDonut", "Inv_LaxativeDonut",
		"Inv_Blade", "Inv_Drop_G", "Inv_Drop_R", "Inv_Drop_Y" };

	/// <summary>
	/// Each Kit.Screen call restarts the click layout, so the first Kit.Item of every screen below
	/// takes slot 0 at (-7, 4), the second (-5, 4), and so on, eight to a row.
	/// </summary>
	static void InGameScreens(GameObject gui)
	{
		IngameGUI ingame = Kit.Screen<IngameGUI>(gui, "Cont_Ingame", GUIManager.GUIType.IngameGUI);
		Kit.Obj("Cont_Boutons", ingame.gameObject);
		// The HUD's pause button in the top right corner, the inventory's slots along the bottom left, away
		// from the menus' entries.
		GameObject pause = Kit.Item(ingame.gameObject, "Bt_Pause");
		// Kit.Item first put the pause button in slot 0; this move overrides that place, and the
		// smaller box keeps it inside the corner.
		pause.transform.position = new Vector3(8.3f, 4.6f, 0);
		pause.GetComponent<BoxCollider>().size = new Vector3(1.0f, 0.7f, 1.0f);
		Kit.Sprite(pause, "Pause");

		InventoryGUI inventory = Kit.Screen<InventoryGUI>(gui, "Cont_Inventory", GUIManager.GUIType.InventoryGUI);
		// The layout was restarted for the inventory, so the slots take grid places 0 to 2, then
		// get moved to the bottom row: i = 1, 2, 3 gives x = -6.4, -4.8, -3.2, 1.6 apart with
		// 1.5-wide boxes, leaving a 0.1 gap between them.
		for (int i = 1; i <= 3; i++)
		{
			GameObject slot = Kit.Item(inventory.gameObject, "Cont_Bt_Obj_" + i);
			slot.transform.position = new Vector3(-8.0f + i * 1.6f, -4.6f, 0);
			slot.GetComponent<BoxCollider>().size = new Vector3(1.5f, 0.7f, 1.0f);
			// Bt_In is the slot's default clip and nothing plays until asked; the slot's animation
			// events go to the inventory screen.
			Kit.Anim(slot, false, "Bt_In", "Bt_Out", "Bt_Pop");
			Kit.Events(slot, inventory);
			Kit.Sprite(slot, "BG_On");
			Kit.Text(slot, "Cont_Number", "");
			// Each slot holds an _On and an _Off picture for all 17 items, the same names
			// Scenes.Inventory gives as each item type's activation and deactivation icons.
			foreach (string item in s_ItemNames)
			{
				Kit.Sprite(slot, item + "_On");
				Kit.Sprite(slot, item + "_Off");
			}
		}

		Pause(gui);
		GameOver(gui);
		Dialog(gui);
		ObjectObtention(gui);
		Bank(gui);
		BossBars<Boss1GUI>(gui, "Cont_Boss1", GUIManager.GUIType.Boss1GUI);
		BossBars<Boss3GUI>(gui, "Cont_Boss3", GUIManager.GUIType.Boss3GUI);

		CreditsGUI credits = Kit.Screen<CreditsGUI>(gui, "Cont_Credits", GUIManager.GUIType.CreditsGUI);
		Kit.Text(credits.gameObject, "Cont_Txt/Credits", "");
		Kit.Button(credits.gameObject, "Back");

		Items(gui);
	}

	static void Pause(GameObject gui)
	{
		PauseGUI screen = Kit.Screen<PauseGUI>(gui, "Cont_Pause", GUIManager.GUIType.PauseGUI);
		GameObject txt = Kit.Path(screen.gameObject, "Cont_Menu/Cont_Txt");
		// The seven entries take layout slots 0 to 6, one row; Kit.Path makes the Cont_Txt_Up and
		// Cont_Txt_Down groups on first use.
		foreach (string entry in new string[] { "Cont_Txt_Up/Cont_Retry", "Cont_Txt_Up/Cont_Stage", "Cont_Txt_Up/Cont_Menu",
			"Cont_Txt_Down/Cont_Toys", "Cont_Txt_Down/Cont_Secrets", "Cont_Txt_Down/Cont_Items", "Cont_Txt_Down/Cont_Options" })
			Kit.Text(Kit.Item(txt, entry), "Txt_" + entry.Substring(entry.LastIndexOf('/') + 1), "");
		Kit.Anim(Kit.Sprite(txt, "NavBar"), true, "Navbar");
		Kit.Obj("Cont_Back", Kit.Path(screen.gameObject, "Cont_Menu"));
	}

	static void GameOver(GameObject gui)
	{
		GameOverGUI screen = Kit.Screen<GameOverGUI>(gui, "Cont_GameOver", GUIManager.GUIType.GameOverGUI);
		// The shake plays as soon as the screen is active, and its events go back to the screen
		// itself.
		Kit.Anim(screen.gameObject, true, "GameOver_Shake");
		Kit.Events(screen.gameObject, screen);
		Kit.Sprite(screen.gameObject, "GameOver");
		Kit.Text(Kit.SpecialButton(screen.gameObject, "Cont_GO"), "Txt_Retry", "");
		Kit.Text(Kit.SpecialButton(screen.gameObject, "Cont_BackPc"), "Txt_BackToMenu", "");
	}

	static void Dialog(GameObject gui)
	{
		DialogGUI screen = Kit.Screen<DialogGUI>(gui, "Cont_Dialog", GUIManager.GUIType.DialogGUI);
		GameObject root = screen.gameObject;
		// The box sits on the screen's root, so the dialog itself can take a click, apart from the
		// Phone item.
		root.AddComponent<BoxCollider>().size = new Vector3(16, 4, 1);
		GameObject content = Kit.Obj("Contenu", root);
		Kit.Anim(content, false, "Dial_Contenu_Out", "Dial_Contenu_Pop");
		Kit.Events(content, screen);
		GameObject phone = Kit.Item(root, "Phone");
		Kit.Sprite(phone, "Arrows/Arrow_In");
		Kit.Sprite(phone, "Arrows/Arrow_Out");
		Kit.Sprite(phone, "Txt_Phone/Txt_Marty");
		GameObject avatar = Kit.Path(content, "Cont_Faces/Avatar");
		Kit.Anim(avatar, true, "Dial_Faces_Avatar", "Dial_Faces_Avatar_Stand");
		Kit.Events(avatar, screen);
		Kit.Sprite(avatar, "Gary");
		GameObject pnj = Kit.Path(content, "Cont_Faces/PNJ");
		Kit.Anim(pnj, true, "Dial_Faces_PNJ", "Dial_Faces_PNJ_Stand");
		Kit.Events(pnj, screen);
		foreach (string face in new string[] { "Marty", "Guard", "Scientist", "Boss" })
			Kit.Sprite(pnj, face);
		Kit.Text(content, "Cont_Txt/TXT_Avatar", "");
		Kit.Text(content, "Cont_Txt/TXT_PNJ", "");
	}

	static void ObjectObtention(GameObject gui)
	{
		ObjectObtentionGUI screen = Kit.Screen<ObjectObtentionGUI>(gui, "Cont_ObjectObtention", GUIManager.GUIType.ObjectObtentionGUI);
		Kit.Anim(screen.gameObject, true, "ObjectObtention_Pop");
		Kit.Events(screen.gameObject, screen);
		GameObject objects = Kit.Obj("Cont_object", screen.gameObject);
		Kit.Sprite(objects, "Secret");
		foreach (string item in s_ItemNames)
			Kit.Sprite(objects, item);
		Kit.Text(Kit.Item(screen.gameObject, "Cont_Obtention_Obj"), "Desc", "");
	}

	static void Bank(GameObject gui)
	{
		BankGUI screen = Kit.Screen<BankGUI>(gui, "Cont_Bank", GUIManager.GUIType.BankGUI);
		for (int i = 1; i <= 6; i++)
		{
			// Six digits, as many as the safe's code in Scenes.Safe; each block's text starts at
			// "0".
			Kit.Text(screen.gameObject, "Cont_Blocs/Bloc" + i + "/Cont_Number_" + i + "/Digit", "0");
			// The arrows take slots in pairs: Up i at slot 2(i-1), Down i next to it. Up3 is slot
			// 4 at (1, 4), Down6 is slot 11 at (-1, 2.8), and Valider and Back follow at slots 12
			// and 13.
			Kit.Button(screen.gameObject, "Cont_Arrow_Up" + i);
			Kit.Button(screen.gameObject, "Cont_Arrow_Down" + i);
		}
		Kit.Text(Kit.Button(screen.gameObject, "Cont_Valider"), "Txt_Valider", "");
		Kit.Text(Kit.Button(screen.gameObject, "Cont_Back"), "Back", "");
	}

	static void BossBars<T>(GameObject gui, string name, GUIManager.GUIType type) where T : GUIScreen
	{
		T screen = Kit.Screen<T>(gui, name, type);
		// The four bar pictures are added straight under the screen root, alike for both boss
		// screens.
		foreach (string bar in new string[] { "01a", "02a", "03a", "04a" })
			Kit.Sprite(screen.gameObject, bar);
	}

	static void Items(GameObject gui)
	{
		ItemsGUI screen = Kit.Screen<ItemsGUI>(gui, "Cont_ItemsGallery", GUIManager.GUIType.ItemsGUI);
		Kit.Text(screen.gameObject, "Txt_Items", "");
		GameObject items = Kit.Obj("Cont_Items", screen.gameObject);
		// The row sits above the screen's centre: the screen takes a target at the origin for none.
		items.transform.localPosition = new Vector3(0, 1, 0);
		// Entries stand 480 units apart in the order of s_ItemNames, as the galleries' entries do:
		// the third is at x = 960 and the last at 7680.
		for (int i = 0; i < s_ItemNames.Length; i++)
		{
			GameObject entry = Kit.Obj(s_ItemNames[i], items);
			entry.transform.localPosition = new Vector3(i * 480, 0, 0);
			Kit.Sprite(entry, "unlocked");
			Kit.Sprite(entry, "locked");
		}
		Kit.Text(screen.gameObject, "Cont_Name/Name", "");
		Kit.Text(screen.gameObject, "Cont_Infos/Infos", "");
		Kit.Button(screen.gameObject, "Cont_Back");
		Kit.Button(screen.gameObject, "Cont_ArrowL");
		Kit.Button(screen.gameObject, "Cont_ArrowR");
	}
}
