using UnityEngine;
using System.Collections;

public class UITutorialHandler : MonoBehaviour
{
	// Enumeration to list all the tutorial files
	public enum Tutorial
	{
		None,
		Tap,
		Slingshot,
		CutBandages
	}

	private const string FRAME1 = "_00";
	// the sprite that should be set to the appropriate tutorial.
	public UISprite _sprite;
	// Close buttong gameObject
	public GameObject _closeButton;

	// internal variables
	private SoundEffectManager		_buttonClickSound;

	// Public functions
	public bool ShowTutorial(Tutorial tutorial, bool pauseGame)
	{
		if (pauseGame && !GameManager.Instance.PauseGame.IsPaused)
		{
			GameManager.Instance.PauseGame.Pause(false);
		}

		string tutString = tutorial.ToString();
		_sprite.spriteName = string.Format("{0}{1}",tutString, FRAME1);
		UISpriteAnimation anim = gameObject.GetComponentInChildren<UISpriteAnimation>();
		anim.namePrefix = tutString;
		return true;
	}

	// Button press handler

	public void CloseTutorial()
	{
		StartCoroutine(CloseTutorialCoroutine());
	}

	// Coroutines
	private IEnumerator CloseTutorialCoroutine()
	{
		// Play the button click sound
		_buttonClickSound.Play();

		// Disallow all other presses
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}

		if (GameManager.Instance.PauseGame.IsPaused)
		{
			GameManager.Instance.PauseGame.Unpause();
		}

		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));
		Destroy(gameObject);
	}

	private IEnumerator ShowCloseButton()
	{
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(1.5f));
		_closeButton.SetActive(true);
	}

	// Unity callback functions
	protected void Awake()
	{
		_buttonClickSound = GetComponent<SoundEffectManager>();
	}

	protected void OnEnable()
	{
		if (_sprite == null)
		{
			Debug.LogError(string.Format("Sprite cannot be null on gameObject {0}!", gameObject.name));
		}

		StartCoroutine(ShowCloseButton());
	}
}
