// Stand-in for the pad's light bar (a device of the console): keeps the last colour set (red, green, blue,
// 0 to 255); nothing lights up.
public static class LightBar
{
	static int s_Red = 255;
	static int s_Green = 255;
	static int s_Blue = 255;

	public static int red { get { return s_Red; } }
	public static int green { get { return s_Green; } }
	public static int blue { get { return s_Blue; } }

	public static void SetColor(int r, int g, int b)
	{
		s_Red = r;
		s_Green = g;
		s_Blue = b;
	}
}
