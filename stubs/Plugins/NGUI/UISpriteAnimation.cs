// Stand-in for NGUI (the UI library): UISpriteAnimation, stepping the sprite of its UISprite through
// the atlas sprites whose names start with namePrefix (sorted), framesPerSecond frames each second of unscaled time.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public bool loop = true;

	string _prefix = "";
	readonly List<string> _names = new List<string>();
	int _index;
	float _delta;
	bool _active = true;

	public string namePrefix
	{
		get { return _prefix; }
		set
		{
			if (_prefix == value) return;
			_prefix = value ?? "";
			RebuildSpriteList();
		}
	}

	public bool isPlaying { get { return _active; } }

	void Start()
	{
		RebuildSpriteList();
	}

	void Update()
	{
		float delta = Time.unscaledDeltaTime;
		if (!_active || framesPerSecond <= 0) return;

		_delta += delta;
		float rate = 1f / framesPerSecond;
		// Catches up on every frame that is due within one Update, where NGUI's own component
		// advances at most one frame per Update.
		while (_active && _delta >= rate)
		{
			_delta -= rate;
			if (++_index >= _names.Count)
			{
				if (loop)
				{
					_index = 0;
				}
				else
				{
					_index = _names.Count > 0 ? _names.Count - 1 : 0;
					_active = false;
				}
			}
			ShowFrame();
		}
	}

	void RebuildSpriteList()
	{
		_names.Clear();
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && sprite.atlas != null)
		{
			foreach (UISpriteData data in sprite.atlas.spriteList)
				if (string.IsNullOrEmpty(_prefix) || data.name.StartsWith(_prefix, System.StringComparison.Ordinal)) _names.Add(data.name);
			_names.Sort(string.CompareOrdinal);
		}
		_index = 0;
	}

	void ShowFrame()
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && _index < _names.Count) sprite.spriteName = _names[_index];
	}

	public void ResetToBeginning()
	{
		_active = true;
		_index = 0;
		_delta = 0f;
		ShowFrame();
	}
}
