/*
 * Click handler that pauses the game. It swaps itself for the resume button and fills the level
 * label with the current world and level names on two lines. It then disables the listed buttons
 * and calls Pause. OnEnable only logs missing references.
 */
using System.Collections.Generic;
using UnityEngine;

public class PauseButton : MonoBehaviour
{
	public GameObject _resumeButton;
	public List<UIButton> _disabledButtons;
	public UILabel _worldLevelText;
	public SoundEffectManager _buttonClickSound;

	private Transform _pauseButton;

	#region Unity Callback Methods

	protected void Awake()
	{
		_pauseButton = this.transform;
	}

	protected void OnEnable()
	{
		if(_resumeButton == null)
		{
			Debug.LogError(string.Format("Resume button is not assigned in gameObject {0}!", gameObject.name));
		}

		if(_buttonClickSound == null)
		{
			Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
		}
	}

	protected void OnClick()
	{
		_buttonClickSound.Play();

		// always disable this button
		_pauseButton.gameObject.SetActive(false);
		_resumeButton.SetActive(true);

		_worldLevelText.text = string.Format("{0}\n{1}", 
		                                     GameManager.Instance.LevelSequence.CurrentLevel.FriendlyWorldName(),
		                                     GameManager.Instance.LevelSequence.CurrentLevel.FriendlyLevelName());

		foreach(UIButton button in _disabledButtons)
		{
			TweenAlpha tween = button.GetComponent<TweenAlpha>();
			// A button is disabled when it has no alpha tween or its tween sits at exactly 1; a
			// button mid-fade, for example at 0.5, is left as it is.
			if(tween == null || tween.value == 1)
			{
				button.isEnabled = false;
			}
		}

		GameManager.Instance.PauseGame.Pause(true);
	}

	#endregion
}
