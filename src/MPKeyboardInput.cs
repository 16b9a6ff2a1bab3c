using UnityEngine;

/// <summary>
/// Leaf input on a keyboard key. The keyboard is the first player's, so it answers player 1 and
/// all players (0). With useSavedKey set, the key is the saved binding for savedKey (the camera
/// keys are ZQSD or WASD by language) instead of key.
/// </summary>
public class MPKeyboardInput : MPInput
{
	private const int KEYBOARD_PLAYER = 1;

	public KeyCode key;
	public bool useSavedKey = false;
	public InputWrapper.KeyType savedKey;

	public override bool IsUsed(int player)
	{
		return isKeyboardPlayer(player) && MPInputWrapper.GetKey(getKeyCode());
	}

	public override bool IsStarting(int player)
	{
		return isKeyboardPlayer(player) && MPInputWrapper.GetKeyDown(getKeyCode());
	}

	private bool isKeyboardPlayer(int player)
	{
		return player == MPInputManager.ALL_PLAYERS || player == KEYBOARD_PLAYER;
	}

	private KeyCode getKeyCode()
	{
		if (useSavedKey)
			return StaticSave.GetKey(savedKey);
		return key;
	}
}
