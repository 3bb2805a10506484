using UnityEngine;
using System.Collections;

public class UITutorialChooserHandler : MonoBehaviour
{
	private const string FRAME1 = "_frame01";
	// the sprite that should be set to the appropriate tutorial.
	public UISprite _sprite;

	// internal variables
	private SoundEffectManager		_buttonClickSound;
	
	// Private functions
	private void SetTutorial(UITutorialHandler.Tutorial tutorial)
	{
		string tutString = tutorial.ToString().ToLower();
		UISpriteAnimation anim = gameObject.GetComponentInChildren<UISpriteAnimation>();
		anim.namePrefix = tutString;
		anim.ResetToBeginning();
	}

	// Button press handler
	public void CloseTutorialChooser()
	{
		StartCoroutine(DestroyTutorialChooser());
	}

	// Coroutines
	// Coroutine to destroy the tutorial page
	private IEnumerator DestroyTutorialChooser()
	{
		// Play the button click sound
		_buttonClickSound.Play();

		// Disallow all other presses
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
		
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));
		Destroy(gameObject);
	}

	// Unity callback functions
	protected void Awake()
	{
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}
}
