// Stand-in for the engine's Time: the clock of the frame loop, advanced by Engine at a fixed step.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1.0f;
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		// A real clock moves within a frame too: the frame's clock plus the real time since the frame began, kept below one step.
		public static float realtimeSinceStartup { get { return s_FrameClock + System.Math.Min((float)s_SinceFrame.Elapsed.TotalSeconds, unscaledDeltaTime * 0.99f); } }
		public static int frameCount { get; private set; }
		static float s_FrameClock;
		static readonly Stopwatch s_SinceFrame = Stopwatch.StartNew();

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			s_FrameClock += step;
			s_SinceFrame.Restart();
			frameCount++;
		}

		// A fresh start of the program: its clocks from 0.
		internal static void Reset()
		{
			timeScale = 1.0f;
			time = 0;
			s_FrameClock = 0;
			frameCount = 0;
		}
	}
}
