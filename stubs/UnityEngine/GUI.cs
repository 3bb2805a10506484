// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUILayout) that OnGUI draws.
// Nothing is drawn; a button returns true once when the host queued a click on its text
// (EngineHost.QueueGuiClick), and a text field returns its text unchanged.
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal readonly float _value;

		internal GUILayoutOption(float value) { _value = value; }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }

		public static void BeginArea(Rect screenRect, string text) { }

		public static void EndArea() { }

		public static void Space(float pixels) { }

		public static void Label(string text, params GUILayoutOption[] options) { }

		public static string TextField(string text, params GUILayoutOption[] options) { return text; }

		public static bool Button(string text, params GUILayoutOption[] options) { return EngineHost._guiClicks.Remove(text); }

		public static GUILayoutOption Height(float height) { return new GUILayoutOption(height); }
	}
}
