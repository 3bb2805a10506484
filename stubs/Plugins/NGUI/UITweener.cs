// Stand-in for NGUI (the UI library): tweens (UITweener, TweenAlpha, TweenColor, TweenPosition, TweenScale).
// An enabled tween runs its factor from 0 to 1 (or back) over duration seconds after delay, and applies the value to its target.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float _factor;
	bool _forward = true;
	bool _started;
	float _delayLeft;

	protected void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

		if (!_started)
		{
			_started = true;
			_delayLeft = delay;
		}
		if (_delayLeft > 0f)
		{
			_delayLeft -= delta;
			if (_delayLeft > 0f) return;
			delta = -_delayLeft;
			_delayLeft = 0f;
		}

		float step = duration > 0f ? delta / duration : 1f;
		_factor += _forward ? step : -step;

		if (style == Style.Loop)
		{
			if (_factor > 1f) _factor -= (float)System.Math.Floor(_factor);
			else if (_factor < 0f) _factor += (float)System.Math.Ceiling(-_factor);
		}
		else if (style == Style.PingPong)
		{
			if (_factor > 1f) { _factor = 2f - _factor; _forward = false; }
			else if (_factor < 0f) { _factor = -_factor; _forward = true; }
			_factor = Mathf.Clamp01(_factor);
		}
		else if (_forward ? _factor >= 1f : _factor <= 0f)
		{
			_factor = Mathf.Clamp01(_factor);
			Sample(_factor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		Sample(_factor, false);
	}

	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		_forward = forward;
		enabled = true;
	}

	// Plays back towards the start if it has moved off it, else forwards.
	public void Toggle()
	{
		Play(_factor <= 0f);
	}
}

// Tweens the alpha of the UIRect (a widget) on its object.
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	float _value = 1f;

	public float value
	{
		get { UIRect r = GetComponent<UIRect>(); return r != null ? r.alpha : _value; }
		set { _value = value; UIRect r = GetComponent<UIRect>(); if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}

// Tweens the colour of the UIWidget on its object.
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	Color _value = Color.white;

	public Color value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : _value; }
		set { _value = value; UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}
}

// Tweens transform.localPosition.
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}

// Tweens transform.localScale.
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}
