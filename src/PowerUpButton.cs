/*
 * Button that plays a click sound and toggles the powerup bar's position tween. OnEnable only logs
 * when a required reference is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpButton : MonoBehaviour 
{
	public List<UIButton> _disabledButtons;
	public SoundEffectManager _buttonClickSound;
	public TweenPosition _tweenPowerupBarPosition;
	
	protected void OnEnable()
	{
		if(_buttonClickSound == null)
		{
			Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
			// These returns only end OnEnable. OnClick still runs and would use the missing
			// reference.
			return;
		}

		if(_tweenPowerupBarPosition == null)
		{
			Debug.LogError(string.Format("Tween Position of powerupbar in gameObject {0} cannot be null!", gameObject.name));
			return;
		}
	}

	protected void OnClick()
	{
		{
			_buttonClickSound.Play();
			// Toggle reverses the tween's direction, sliding the bar in or out.
			_tweenPowerupBarPosition.Toggle();
		}
	}
}
