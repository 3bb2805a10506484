using UnityEngine;

/// <summary>
/// Shows how many scarabs have been collected and sets the hourglass-style sprite to a frame for
/// each tenth of the level's target.
/// </summary>
public class UIScarabController : MonoBehaviour 
{
	private int _scarabCount;
	private UILabel _scarabCountLabel;
	private UISpriteSteppedAnimation _steppedSpriteAnimation;
	
	public void UpdateScarab ()
	{
		_scarabCountLabel.text = GameManager.Instance.LevelProperties.ScarabsCollected.ToString();

		// The cast forces floating-point division. For example, 7 of 20 scarabs gives 0.35.
		var completion = (float)GameManager.Instance.LevelProperties.ScarabsCollected / GameManager.Instance.LevelProperties.TargetScarabsCount;
		
		// Thresholds are checked from highest to lowest, so the first match picks the frame. For
		// example, 0.35 gives frame 3. Below 0.1 the frame is not changed. A target of 0 with some
		// scarabs collected gives Infinity, which selects frame 10.
		if (completion >= 1)
		{
			_steppedSpriteAnimation.GoToFrame(10);
		}
		else if (completion >= .9f)
		{
			_steppedSpriteAnimation.GoToFrame(9);
		}
		else if (completion >= .8f)
		{
			_steppedSpriteAnimation.GoToFrame(8);
		}
		else if (completion >= .7f)
		{
			_steppedSpriteAnimation.GoToFrame(7);
		}
		else if (completion >= .6f)
		{
			_steppedSpriteAnimation.GoToFrame(6);
		}
		else if (completion >= .5f)
		{
			_steppedSpriteAnimation.GoToFrame(5);
		}
		else if (completion >= .4f)
		{
			_steppedSpriteAnimation.GoToFrame(4);
		}
		else if (completion >= .3f)
		{
			_steppedSpriteAnimation.GoToFrame(3);
		}
		else if (completion >= .2f)
		{
			_steppedSpriteAnimation.GoToFrame(2);
		}
		else if (completion >= .1f)
		{
			_steppedSpriteAnimation.GoToFrame(1);
		}
	}
	
	/// <summary>
	/// Caches the label and the stepped animation. UpdateScarab needs them, so it must be called
	/// after Awake.
	/// </summary>
	protected void Awake()
	{
		var go = transform.gameObject;
		_scarabCountLabel = go.GetComponentInChildren<UILabel>();
		_steppedSpriteAnimation = go.GetComponent<UISpriteSteppedAnimation>();
	}
}
