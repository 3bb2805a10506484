// Stand-in for NGUI (the UI library): event delegates, button, slider, grid, centre-on-child.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// A call set in the inspector: a method (no arguments) of a target script.
[System.Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public void Execute()
	{
		if (target != null && !string.IsNullOrEmpty(methodName))
		{
			MethodInfo m = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
			if (m != null) m.Invoke(target, null);
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null) d.Execute();
	}
}

// Runs onClick when it gets the OnClick message while enabled; tints its widget.
public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public Color hover = Color.white;
	public Color pressed = Color.grey;
	public Color disabledColor = Color.grey;

	bool _isEnabled = true;
	bool _hasDefault;
	Color _defaultColor = Color.white;

	public Color defaultColor
	{
		get
		{
			if (!_hasDefault)
			{
				UIWidget w = GetComponent<UIWidget>();
				if (w != null) _defaultColor = w.color;
				_hasDefault = true;
			}
			return _defaultColor;
		}
		set
		{
			_defaultColor = value;
			_hasDefault = true;
			UpdateColor();
		}
	}

	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : _isEnabled;
		}
		set
		{
			_isEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			UpdateColor();
		}
	}

	void UpdateColor()
	{
		Color c = isEnabled ? defaultColor : disabledColor;
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = c;
	}

	void OnClick()
	{
		if (!isEnabled) return;
		EventDelegate.Execute(onClick);
	}
}

// A 0..1 value; onChange runs when it changes, and once when the slider starts (its callers skip that first call).
public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float _value = 1f;

	void Start()
	{
		EventDelegate.Execute(onChange);
	}

	public float value
	{
		get { return _value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == _value) return;
			_value = v;
			EventDelegate.Execute(onChange);
		}
	}
}

// Lays its children out in rows or columns of fixed cells.
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		Transform t = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform child = t.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0, y = 0;
		foreach (Transform child in list)
		{
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

// Sits on a scrolled grid; the centred object is the active child nearest the centre (the grid's own local position plus the child's).
public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject
	{
		get
		{
			Transform t = transform;
			GameObject best = null;
			float bestDist = float.MaxValue;
			for (int i = 0; i < t.childCount; ++i)
			{
				Transform child = t.GetChild(i);
				if (!child.gameObject.activeSelf) continue;
				float d = (t.localPosition + child.localPosition).sqrMagnitude;
				if (d < bestDist)
				{
					bestDist = d;
					best = child.gameObject;
				}
			}
			return best;
		}
	}

	// Scrolls the grid so that the given child sits at the centre.
	public void CenterOn(Transform target)
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(-target.localPosition.x, -target.localPosition.y, p.z);
	}
}
