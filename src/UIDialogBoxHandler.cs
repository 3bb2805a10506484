/*
 * Runs one dialog created by UIController.ShowDialog. Awake finds the title and body labels and
 * the three buttons by their object names, and it raises the UI camera's depth to 5. The setters
 * then fill in the text, choose the one- or two-button layout and can pause the game. Either
 * button press runs its callback and then starts the close sequence. That sequence lowers the
 * camera depth to 0, hides the panel, waits for the click sound, unpauses the game if this dialog
 * paused it, and destroys the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class UIDialogBoxHandler : MonoBehaviour
{
	private const string OK = "OK";
	private const string OK_ONLY = "OKOnly";
	private const string CANCEL = "Cancel";
	private const string TITLE_TEXT = "TitleText";
	private const string BODY_TEXT = "BodyText";

	private UIButton _bpOk;
	private UIButton _bpOkOnly;
	private UIButton _bpCancel;
	private UILabel _title;
	private UILabel _body;
	private Transform _dialogBox;
	private bool _isPaused;
	private Camera _mainUICamera;
	
	public System.Action OkPressed;
	public System.Action CancelPressed;

	public void SetTitleText(string titleText)
	{
		_title.text = titleText;
	}

	public void SetBodyText(string bodyText)
	{
		_body.text = bodyText;
	}

	public void SetPause(bool pause)
	{
		// Only a dialog that paused the game itself unpauses it when it closes.
		_isPaused = pause && !GameManager.Instance.PauseGame.IsPaused;

		if (_isPaused)
		{
			GameManager.Instance.PauseGame.Pause(false);
		}
	}

	public void SetButtonsText(string okButtonText, string cancelButtonText)
	{
		// cancelButtonText must not be null. With an empty string, only the OK-only button stays
		// active and takes the OK text; otherwise OK and Cancel are shown and the OK-only button
		// is hidden.
		if (cancelButtonText.Length == 0)
		{
			_bpOkOnly.GetComponentInChildren<UILabel>().text = okButtonText;
			_bpOk.gameObject.SetActive(false);
			_bpCancel.gameObject.SetActive(false);
		}
		else
		{
			_bpOk.GetComponentInChildren<UILabel>().text = okButtonText;
			_bpCancel.GetComponentInChildren<UILabel>().text = cancelButtonText;
			_bpOkOnly.gameObject.SetActive(false);
		}
	}

	public void OnOkButtonPress()
	{
		// The callback runs before closing starts, so if this dialog paused the game, the game is
		// still paused while the callback runs.
		if (OkPressed != null)
		{
			OkPressed();
		}

		StartCoroutine (DestroyDialog ());
	}

	public void OnCancelButtonPress()
	{
		if (CancelPressed != null)
		{
			CancelPressed();
		}

		StartCoroutine (DestroyDialog ());
	}

	private IEnumerator DestroyDialog()
	{
		_mainUICamera.depth = 0;
		SoundEffectManager sound = GetComponent<SoundEffectManager> ();
		sound.Play();
		// Hiding every child also hides the buttons, so no second press can start another close
		// while the sound plays.
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
		// Waits for the click sound plus 0.1 s so that Destroy does not cut the sound off.
		yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(sound.SoundDuration + 0.1f));

		if (_isPaused)
		{
			GameManager.Instance.PauseGame.Unpause();
		}

		Destroy (gameObject);
	}

	protected void Awake()
	{
		_mainUICamera = GameObject.FindGameObjectWithTag("MainUICamera").camera;		
		_mainUICamera.depth = 5;
		_dialogBox = transform;

		// Passing true makes the search include inactive children.
		List<UILabel> labels = new List<UILabel>(_dialogBox.GetComponentsInChildren<UILabel>(true));
		_title = labels.Find(
			delegate(UILabel label)
			{
				return label.name == TITLE_TEXT;
			});

		_body = labels.Find(
			delegate(UILabel label)
			{
				return label.name == BODY_TEXT;
			});

		UIGrid[] grids = _dialogBox.GetComponentsInChildren<UIGrid>(true);
		// Buttons are searched only under the first UIGrid found; a button name with no match
		// leaves its field null.
		List<UIButton> buttons = new List<UIButton>(grids[0].GetComponentsInChildren<UIButton>(true));

		_bpOk = buttons.Find (
			delegate(UIButton button)
			{
				return button.name == OK;
			});

		_bpOkOnly = buttons.Find (
			delegate(UIButton button)
			{
				return button.name == OK_ONLY;
			});

		_bpCancel = buttons.Find(
			delegate(UIButton button)
			{
				return button.name == CANCEL;
			});
	}
}
