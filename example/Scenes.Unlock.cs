// The host's unlock screen (built with the rest of the GUI in the first scene): the offer to buy the full
// game that the menu scene shows at the end of the trial, its texts, its buy button and its back button.
using UnityEngine;

public static partial class Scenes
{
	static void Unlock(GameObject gui)
	{
		UnlockGUI screen = Kit.Screen<UnlockGUI>(gui, "Cont_Unlock", GUIManager.GUIType.UnlockGUI);
		GameObject root = screen.gameObject;
		Kit.Text(root, "Txt_UnlockTitle", "");
		Kit.Text(root, "Txt_UnlockInfos", "");

		GameObject buy = Kit.Item(root, "Bt_Unlock");
		GUIUnlockButton button = buy.AddComponent<GUIUnlockButton>();
		Kit.Anim(buy, false, "OnMouseOver", "OnMouseDown");
		button.m_On = Kit.Sprite(buy, "Bt_On");
		button.m_Off = Kit.Sprite(buy, "Bt_Off");
		button.m_On.SetActive(false);
		Kit.Text(buy, "Txt_Unlock", "");

		Kit.Text(Kit.Button(root, "Bt_Back"), "Back", "");
	}
}
