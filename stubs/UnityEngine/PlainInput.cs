// Stand-in for the Unity engine (UnityEngine): input and screen. Plain: touches, the mouse position,
// axes and the screen size are whatever the host sets (see the setters marked for hosts).
using System.Collections.Generic;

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
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] _touches = new Touch[0];
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static int touchCount { get { return _touches.Length; } }
		// Settable by hosts and tests.
		public static Vector3 mousePosition { get; set; }

		public static float GetAxis(string axisName)
		{
			float value;
			return _axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		// For hosts and tests: the touches of the coming frames, and axis values.
		public static void SetTouches(params Touch[] touches) { _touches = (Touch[])touches.Clone(); }
		public static void SetAxis(string axisName, float value) { _axes[axisName] = value; }

		internal static void Reset()
		{
			_touches = new Touch[0];
			_axes.Clear();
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
