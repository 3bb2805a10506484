// Stand-in for the Unity engine (UnityEngine): input and screen. Plain: touches, the mouse position
// and the screen size are whatever the host sets (see the setters marked for hosts).
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] _touches = new Touch[0];

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		// Settable by hosts and tests.
		public static Vector3 mousePosition { get; set; }

		// No axis moves here.
		public static float GetAxis(string axisName) { return 0f; }

		// For hosts and tests: the touches of the coming frames.
		public static void SetTouches(params Touch[] touches) { _touches = (Touch[])touches.Clone(); }

		internal static void Reset()
		{
			_touches = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}

	public static class Screen
	{
		// Settable by hosts and tests.
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;

		internal static void Reset()
		{
			width = 1280;
			height = 720;
		}
	}

	// EngineHost.Reset calls this to put the plain parts back to their start values.
	internal static class PlainState
	{
		internal static void Reset()
		{
			Input.Reset();
			Screen.Reset();
			Physics.Reset();
			RenderSettings.Reset();
		}
	}
}
