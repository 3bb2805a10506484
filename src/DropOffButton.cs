/*
 * Click handler that plays a sound and detaches the bandage the bandage manager reports as picked
 * up. It then hides itself and shows the pick-up button, so only one of the pair is visible at a
 * time.
 */
using UnityEngine;

public class DropOffButton : MonoBehaviour 
{
	public GameObject _pickUpButton;
	public SoundEffectManager _buttonClickSound;
	
	private Transform _dropOffButton;
	
	#region Unity Callback Methods

	/// <summary>
	/// Initialize value on awake to improve efficiency
	/// </summary>
	protected void Awake()
	{
		_dropOffButton = this.transform;
	}
	
	protected void OnEnable()
	{
		if(_pickUpButton == null)
		{
			Debug.LogError(string.Format("Pick Up button is not assigned in gameObject {0}!", gameObject.name));
		}

		if(_buttonClickSound == null)
		{
			Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
		}
	}
	
	protected void OnClick()
	{
		_buttonClickSound.Play();
		BandageManager bandageManager = GameManager.Instance.ActionManager.BandageManager;
		bandageManager.Detach(bandageManager.PickupBandage);
		
		// always disable this button
		_dropOffButton.gameObject.SetActive(false);
		// Showing the pick-up button after hiding this one completes the swap, the same way
		// PauseButton trades places with its resume button.
		_pickUpButton.SetActive(true);
	}

	#endregion
}
