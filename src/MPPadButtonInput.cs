using UnityEngine;
using MPInputData;

/// <summary>
/// Leaf input on a pad button named through the MP_XboxOne table, the pad layout read on PC (A is
/// button 0, Start button 7). Player 0 reads every pad, player n reads pad n.
/// </summary>
public class MPPadButtonInput : MPInput
{
	public MP_XboxOne.Button button;

	public override bool IsUsed(int player)
	{
		return MP_XboxOne.GetButton(button, player, false);
	}

	public override bool IsStarting(int player)
	{
		// True only in the frame the button went down.
		return MP_XboxOne.GetButton(button, player, true);
	}
}
