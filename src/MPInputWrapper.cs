using UnityEngine;

/// <summary>
/// Platform input read by the game instead of Input: mouse, touches, keys, pad buttons and axes.
/// On PC it reads the engine's Input. Touch and mouse can be switched off for the whole game, and
/// with multiTouchEnabled off only the first touch is reported.
/// </summary>
public static class MPInputWrapper
{
	public static bool enableTouchInputs = true;
	public static bool enableMouseInputs = true;
	public static bool multiTouchEnabled = true;

	//----------------------------
	// TOUCH
	//----------------------------
	public static int touchCount
	{
		get
		{
			if (!enableTouchInputs)
				return 0;
			if (!multiTouchEnabled && Input.touchCount > 1)
				return 1;
			return Input.touchCount;
		}
	}

	public static Touch GetTouch(int index)
	{
		return Input.GetTouch(index);
	}

	//----------------------------
	// MOUSE
	//----------------------------
	public static Vector3 mousePosition
	{
		get { return Input.mousePosition; }
	}

	public static bool GetMouseButton(int button)
	{
		return enableMouseInputs && Input.GetMouseButton(button);
	}

	public static bool GetMouseButtonDown(int button)
	{
		return enableMouseInputs && Input.GetMouseButtonDown(button);
	}

	public static bool GetMouseButtonUp(int button)
	{
		return enableMouseInputs && Input.GetMouseButtonUp(button);
	}

	//----------------------------
	// KEYS, PAD BUTTONS AND AXES
	//----------------------------
	public static bool GetKey(KeyCode key)
	{
		return Input.GetKey(key);
	}

	public static bool GetKeyDown(KeyCode key)
	{
		return Input.GetKeyDown(key);
	}

	/// <summary>
	/// Names are the engine's key names, e.g. "joystick 2 button 3" from the MPInputData tables.
	/// </summary>
	public static bool GetKey(string name)
	{
		return Input.GetKey(name);
	}

	public static bool GetKeyDown(string name)
	{
		return Input.GetKeyDown(KeyCodeFromName(name));
	}

	/// <summary>
	/// Axis names must exist in the input settings, e.g. "XBO_1_LS_H".
	/// </summary>
	public static float GetAxis(string axisName)
	{
		return Input.GetAxis(axisName);
	}

	/// <summary>
	/// The engine tells "down" by KeyCode only. "joystick button 3" is any pad's button 3, and
	/// "joystick 2 button 3" is pad 2's; each pad has 20 button codes. Other names are KeyCode
	/// names written with spaces, e.g. "left shift".
	/// </summary>
	private static KeyCode KeyCodeFromName(string name)
	{
		string[] parts = name.ToLowerInvariant().Split(' ');
		if (parts.Length == 3 && parts[0] == "joystick" && parts[1] == "button")
			return KeyCode.JoystickButton0 + int.Parse(parts[2]);
		if (parts.Length == 4 && parts[0] == "joystick" && parts[2] == "button")
			return KeyCode.Joystick1Button0 + (int.Parse(parts[1]) - 1) * 20 + int.Parse(parts[3]);
		return (KeyCode)System.Enum.Parse(typeof(KeyCode), name.Replace(" ", string.Empty), true);
	}
}
