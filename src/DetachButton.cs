/*
 * On click, plays the click sound and tells the bandage manager to detach everything; OnEnable
 * only logs a missing sound.
 */
using UnityEngine;

public class DetachButton : MonoBehaviour 
{
	public SoundEffectManager _buttonClickSound;
	
	#region Unity Callback Methods

	protected void OnEnable()
	{
		if(_buttonClickSound == null)
		{
			Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
		}
	}
	
	protected void OnClick()
	{
		_buttonClickSound.Play();
		GameManager.Instance.ActionManager.BandageManager.DetachAll();
	}

	#endregion
}
