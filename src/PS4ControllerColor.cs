using UnityEngine;

/// <summary>
/// Colour of the pad's light bar: white on the menus, one colour per world in the levels and on
/// the level selection.
/// </summary>
public static class PS4ControllerColor
{
	/// <summary>
	/// r, g, b of each world, 0-based; the fifth is the last level's world.
	/// </summary>
	private static int[,] WORLD_COLORS = new int[,] {
		{ 0, 130, 255 },
		{ 40, 200, 80 },
		{ 255, 140, 0 },
		{ 220, 30, 30 },
		{ 150, 50, 200 } };

	public static void SetColor(int r, int g, int b)
	{
		LightBar.SetColor(r, g, b);
	}

	public static void SetWorldColor(int world)
	{
		SetColor(WORLD_COLORS[world, 0], WORLD_COLORS[world, 1], WORLD_COLORS[world, 2]);
	}
}
