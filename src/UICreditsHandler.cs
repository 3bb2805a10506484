/*
 * Closes the credits screen. Close saves the inventory to both targets, then plays the click sound
 * and destroys the object after the sound's duration plus 0.1 seconds. The sound component comes
 * from this object and is fetched in Awake.
 */
using UnityEngine;
using System.Collections;

public class UICreditsHandler : MonoBehaviour 
{
	private SoundEffectManager _buttonClickSound;

	public void Close()
	{
		DataManager.Instance.Inventory.Save(DataProcessType.Both);
		StartCoroutine(DestroyCredits());
	}

	/// <summary>
	/// Destroys the credits screen once the click sound has played
	/// </summary>
	private IEnumerator DestroyCredits()
	{
		_buttonClickSound.Play();
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(
			_buttonClickSound.SoundDuration + 0.1f));
		Destroy(gameObject);
	}

	#region Unity Methods

	protected void Awake()
	{
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}
	
	#endregion
}
