/*
 * Pick-up button. It logs missing inspector references when enabled and plays a click sound when
 * clicked. When a bandage is picked up, it hides itself and shows the drop-off button.
 */
using UnityEngine;

public class PickUpButton : MonoBehaviour 
{
	public GameObject _dropOffButton;
	public SoundEffectManager _buttonClickSound;
	private Transform _pickUpButton;
	
	protected void Awake()
	{
		_pickUpButton = transform;
	}
	
	protected void OnEnable()
	{
		if(_dropOffButton == null)
		{
			// Only logs an error. Execution continues, so a missing reference fails later when it
			// is used.
			Debug.LogError(string.Format("Drop Off button is not assigned in gameObject {0}!", gameObject.name));
		}
		
		if(_buttonClickSound == null)
		{
			Debug.LogError(string.Format("Button Click sound in gameObject {0} cannot be null!", gameObject.name));
		}
	}

	protected void OnClick()
	{
		_buttonClickSound.Play();
	}
	
	/// <summary>
	/// Swaps visibility: the drop-off button is shown and this button's own GameObject is hidden.
	/// </summary>
	private void OnBandagePickup(Bandage bandage)
	{
		_dropOffButton.SetActive(true);
		_pickUpButton.gameObject.SetActive(false);
	}
}
