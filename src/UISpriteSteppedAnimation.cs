/*
 * Steps a UISprite through the atlas sprites whose names start with a prefix, one frame per call.
 * OnEnable rebuilds the sorted name list from the atlas, and the stepping methods index into that
 * list, wrapping at either end only when looping is on.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(UISprite))]
public class UISpriteSteppedAnimation : MonoBehaviour
{
	// Property that sets the prefix of the sprite name to use for animation. 
	// Sprites should not have a numerical suffix. They will be sorted in alphabetical order.
	public string _spritePrefix;
	public bool _loop;

	// Internal variables
	private UISprite		_sprite;
	private int				_index = 0;
	private List<string>	_spriteNames = new List<string>();

	public int SpriteCount { get { return _spriteNames.Count; } }

	public void GoToStartFrame()
	{
		if(_spriteNames.Count > 1)
		{
			_index = 0;
			_sprite.spriteName = _spriteNames[0];
		}
	}

	public void GoToNextFrame()
	{
		if(_spriteNames.Count > 1)
		{
			// With three sprites and looping on, index 2 becomes -1 and then 0 after the
			// increment, so the next frame is the first one.
			if (_index >= _spriteNames.Count - 1 && !_loop)
			{
				return;
			}
			if (_index >= _spriteNames.Count - 1)
			{
				_index = -1;
			}
			_index++;
			_sprite.spriteName = _spriteNames[_index];
		}
	}

	public void GoToPreviousFrame()
	{ 
		if (_spriteNames.Count > 1)
		{
			if (_index <= 0 && !_loop)
			{
				return;
			}
			if (_index <= 0)
			{
				// Setting the index to Count lets the decrement land on the last frame: with three
				// sprites, 0 becomes 3 and then 2.
				_index = _spriteNames.Count;
			}
			_index--;
			_sprite.spriteName = _spriteNames[_index];
		}
	}

	public void GoToFrame(int frameID)
	{
		if (_spriteNames.Count == 0)
		{
			// Rebuilds here when the list is empty, so a frame can be set before OnEnable has
			// filled it.
			RebuildSpriteList();
		}

		if (frameID >= 0 && frameID <= _spriteNames.Count -1)
		{
			_index = frameID;
			_sprite.spriteName = _spriteNames[_index];
		}
		else
		{
			Debug.LogError(string.Format("Invalid frameID: {0}.", frameID));
		}
	}

	private void RebuildSpriteList()
	{
		if (_sprite == null)
		{
			_sprite = GetComponent<UISprite>();
		}
		
		_spriteNames.Clear();
		if (_sprite != null && _sprite.atlas != null)
		{
			List<UISpriteData> sprites = _sprite.atlas.spriteList;
			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UISpriteData sprite = sprites[i];
				if (string.IsNullOrEmpty(_spritePrefix) || sprite.name.StartsWith(_spritePrefix))
				{
					_spriteNames.Add(sprite.name);
				}
			}
			// Plain string sort, so a name ending in 10 comes before one ending in 2 unless the
			// numbers are zero-padded.
			_spriteNames.Sort();
		}
	}

	protected void OnEnable()
	{
		RebuildSpriteList();
	}
}
