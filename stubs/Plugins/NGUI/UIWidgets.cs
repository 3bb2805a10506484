// Stand-in for NGUI (the UI library): widgets, root, atlas, camera and input.
// Widgets only hold their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	// The nearest UIRect above this one in the hierarchy.
	public UIRect parent
	{
		get
		{
			Transform p = transform.parent;
			return p != null ? p.GetComponentInParent<UIRect>() : null;
		}
	}
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UIRoot : MonoBehaviour
{
}

[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
}

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
}

// The camera that sends NGUI's messages (OnClick...); here the host sends them.
[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	string _value = "";

	public string value
	{
		get { return _value; }
		set
		{
			_value = value ?? "";
			if (label != null) label.text = _value;
		}
	}
}
