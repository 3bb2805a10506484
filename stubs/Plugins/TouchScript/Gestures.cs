// Stand-in for TouchScript (the multi-touch gesture library): gesture components with the events and properties the
// scripts read. Nothing recognises gestures here: a host or a test raises them with the Raise* methods.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TouchScript
{
	public interface ITouch
	{
		Vector2 Position { get; }
	}

	internal class TouchPoint : ITouch
	{
		public Vector2 Position { get; set; }
	}
}

namespace TouchScript.Gestures
{
	public abstract class Gesture : MonoBehaviour
	{
		public IList<ITouch> ActiveTouches { get; private set; } = new List<ITouch>();
		public Vector2 ScreenPosition { get; private set; }

		// Sets the touches on the gesture and its screen position (their centre).
		protected void SetTouches(Vector2[] positions)
		{
			List<ITouch> touches = new List<ITouch>();
			Vector2 sum = Vector2.zero;
			for (int i = 0; i < positions.Length; i++)
			{
				touches.Add(new TouchPoint { Position = positions[i] });
				sum += positions[i];
			}
			ActiveTouches = touches;
			if (positions.Length > 0) ScreenPosition = sum / positions.Length;
		}
	}

	public class TapGesture : Gesture
	{
		public event EventHandler<EventArgs> Tapped;

		public void RaiseTapped(Vector2 screenPosition)
		{
			SetTouches(new[] { screenPosition });
			if (Tapped != null) Tapped(this, EventArgs.Empty);
		}
	}

	public class PanGesture : Gesture
	{
		public event EventHandler<EventArgs> PanStarted;
		public event EventHandler<EventArgs> Panned;
		public event EventHandler<EventArgs> PanCompleted;

		// A drag: started at a point, moved to further points, completed (ScreenPosition follows the touch).
		public void RaisePanStarted(Vector2 screenPosition) { Raise(PanStarted, screenPosition); }

		public void RaisePanned(Vector2 screenPosition) { Raise(Panned, screenPosition); }

		public void RaisePanCompleted(Vector2 screenPosition) { Raise(PanCompleted, screenPosition); }

		void Raise(EventHandler<EventArgs> handler, Vector2 screenPosition)
		{
			SetTouches(new[] { screenPosition });
			if (handler != null) handler(this, EventArgs.Empty);
		}
	}

	public class ScaleGesture : Gesture
	{
		public event EventHandler<EventArgs> Scaled;

		// Raised with the current touch positions (a pinch needs two).
		public void RaiseScaled(params Vector2[] touchPositions)
		{
			SetTouches(touchPositions);
			if (Scaled != null) Scaled(this, EventArgs.Empty);
		}
	}

	public class FlickGesture : Gesture
	{
	}
}

namespace TouchScript.Gestures.Simple
{
	// Holds the namespace that CameraController imports.
	internal class SimpleGestures
	{
	}
}
