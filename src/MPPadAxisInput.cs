using UnityEngine;
using MPInputData;

/// <summary>
/// Leaf input on one half of a pad axis (a stick, the D-pad or a trigger) named through the
/// MP_XboxOne table. Left and Down read the negative half, Right and Up the positive half, so the
/// value is 0 to 1; inside deadZone the axis is unused. It starts in the frame it leaves the dead
/// zone. Player 0 reads the "XBO_0_" axes, player n the "XBO_n_" ones.
/// </summary>
public class MPPadAxisInput : MPInput
{
	public MP_XboxOne.Axis axis = MP_XboxOne.Axis.LS_H;
	public AxisDirections direction = AxisDirections.Right;
	public float deadZone = 0.3f;

	private int mSampleFrame = -1;
	private bool[] mUsed = new bool[CommonInput.MAX_PLAYERS];
	private bool[] mWasUsed = new bool[CommonInput.MAX_PLAYERS];

	private void Update()
	{
		sample();
	}

	public override bool IsUsed(int player)
	{
		return GetInputValue(player) > 0f;
	}

	public override bool IsStarting(int player)
	{
		sample();
		return mUsed[player] && !mWasUsed[player];
	}

	public override float GetInputValue(int player)
	{
		float value = MP_XboxOne.GetAxisValue(axis, player);
		if (direction == AxisDirections.Left || direction == AxisDirections.Down)
			value = -value;
		return (value > deadZone) ? value : 0f;
	}

	/// <summary>
	/// Keeps, for every player, whether the axis is used this frame and was the frame before. Update
	/// samples each frame; a query that comes before it in the frame samples on the spot.
	/// </summary>
	private void sample()
	{
		if (mSampleFrame == Time.frameCount)
			return;
		mSampleFrame = Time.frameCount;
		for (int i = 0; i < CommonInput.MAX_PLAYERS; i++)
		{
			mWasUsed[i] = mUsed[i];
			mUsed[i] = IsUsed(i);
		}
	}
}
