// Stand-in for the engine's Time: the clock of the frame loop, advanced by Engine at a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1.0f;
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
			frameCount++;
		}
	}
}
