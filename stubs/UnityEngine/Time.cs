// Stand-in for the Unity engine (UnityEngine): Time. The frame driver (EngineHost) advances it with
// the frame time the host chooses, so runs are deterministic.
namespace UnityEngine
{
	public static class Time
	{
		internal static double _time, _realtime, _levelLoadTime;
		internal static float _deltaTime, _unscaledDeltaTime;

		/// <summary>Scaled time since the start.</summary>
		public static float time { get { return (float)_time; } }

		/// <summary>The frame time times timeScale (fixedDeltaTime inside FixedUpdate).</summary>
		public static float deltaTime { get { return _deltaTime; } }

		public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale { get; set; } = 1f;

		/// <summary>The sum of the unscaled frame times.</summary>
		public static float realtimeSinceStartup { get { return (float)_realtime; } }

		public static float timeSinceLevelLoad { get { return (float)(_time - _levelLoadTime); } }

		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			_time = _realtime = _levelLoadTime = 0;
			_deltaTime = _unscaledDeltaTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
