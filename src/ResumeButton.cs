/*
 * Resume button for the pause screen. A click swaps it back to the pause button, re-enables listed
 * buttons that have finished fading in and unpauses the game.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResumeButton : MonoBehaviour 
{
	public GameObject _pauseButton;
	public List<UIButton> _disabledButtons;
	public SoundEffectManager _buttonClickSound;
	private Transform _resumeButton;
	
	public void ToggleButton()
	{
		// Hides this button and shows the pause button. PowerupBarUI.Resume also calls this.
		_resumeButton.gameObject.SetActive(false);
		_pauseButton.SetActive(true);
	}
	
	protected void Awake()
	{
		_resumeButton = transform;
	}
	
	protected void OnEnable()
	{
		if(_pauseButton == null)
		{
			// Only logs, without returning, so a missing reference fails later when the button is
			// used.
			Debug.LogError(string.Format("Pause button is not assigned in gameObject {0}!", gameObject.name));
		}
		
		if(_buttonClickSound == null)
		{
			Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
		}
	}

	protected void OnClick()
	{
		{
			_buttonClickSound.Play();
			ToggleButton();
			 foreach (var button in _disabledButtons)
			{
				var tweenAlpha = button.GetComponent<TweenAlpha>();
				// A button is re-enabled only if it has no alpha tween or its alpha is exactly 1.
				// For example, a button at alpha 0.5 stays disabled.
				if (tweenAlpha == null || tweenAlpha.value == 1 )
				{
						button.isEnabled  = true;
				}
			}
		}
		
		// Runs after the buttons are restored, so they are usable as play resumes.
		GameManager.Instance.PauseGame.Unpause();
	}
}
