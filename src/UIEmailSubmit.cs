/*
 * Collects an email address, checks whether it is already in use and stores it on the user. Submit
 * first validates the format and hides the panel's children. It then starts an asynchronous check
 * whose callbacks set _emailExists and raise _isCheckEmailDone. A coroutine polls that flag every
 * frame and then takes one of two paths: it re-shows the panel with an already-used message, or it
 * shows the activity indicator and updates the user's email. Both update callbacks hide the
 * indicator, save the lower-cased address to settings and raise _onEmailObtained. The panel
 * destroys itself only on cancel.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

public class UIEmailSubmit : MonoBehaviour
{
	public UIInput _email;

	/// <summary>
	/// Starts true and keeps its last value when a check fails. A failed check with no earlier
	/// unique result therefore shows the already-used message.
	/// </summary>
	private bool _emailExists = true;
	private ParseDataHandler _parseHandler;
	private Transform _trans;
	private bool _isCheckEmailDone;

	public System.Action _onEmailObtained;
	public System.Action _onCancelPressed;

	public void CancelButtonPressed()
	{
		if (_onCancelPressed != null)
		{
			_onCancelPressed();
		}

		Destroy (gameObject);
	}

	public void SubmitButtonPressed()
	{
		// The pattern match ignores case, while the address that is checked and stored is
		// lower-cased.
		if (_email.value == string.Empty || 
		    !Regex.IsMatch(_email.value, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase)) 
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Invalid email address. Please try again.",
			                                            "Ok", string.Empty, false, null, null);
			return;
		}

		// The children stay hidden while the check runs and are shown again only if the address is
		// already used.
		foreach(Transform child in _trans)
		{
			child.gameObject.SetActive(false);
		}

		SignInManager.Instance.ParseSignIn.CheckEmail (_email.value.ToLower (), OnCheckEmailSuccess, OnCheckEmailFailed);
		StartCoroutine (WaitForCheckEmail ());
	}

	private IEnumerator WaitForCheckEmail()
	{
		while (!_isCheckEmailDone)
		{
			yield return new WaitForEndOfFrame();
		}

		// Reset so that the next submit waits for its own check result.
		_isCheckEmailDone = false;

		if (_emailExists)
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "This Email is already being used. Please try again.",
			                                            "Ok", string.Empty, false, null, null);

			foreach(Transform child in _trans)
			{
				child.gameObject.SetActive(true);
			}
		}
		else
		{
			GameManager.Instance.UIContoller.ShowActivityIndicator();
			_parseHandler.UpdateUserEmail(_email.value.ToLower(), OnUpdateEmailSuccess, OnUpdateEmailFailed);
		}
	}

	protected void Awake()
	{
		_trans = transform;
		_parseHandler = new ParseDataHandler();
	}

	protected void OnEnable()
	{
		if (_email == null)
		{
			Debug.LogError(string.Format("UIInput email cannot be null in gameObject: {0}", gameObject.name));
		}
	}

	private void OnCheckEmailSuccess(string email, int emailCount)
	{
		// For example, a count of 0 leads to the update path and a count of 1 leads to the
		// already-used dialog.
		if (emailCount == 0)
		{
			Debug.Log ("Email is unique.");
			_emailExists = false;
		}
		else
		{
			Debug.Log ("Email already exist.");
			_emailExists = true;
		}

		_isCheckEmailDone = true;
	}

	private void OnCheckEmailFailed(ParseHelpers.ParseError errorType, string error)
	{
		_isCheckEmailDone = true;
	}

	private void OnUpdateEmailSuccess()
	{
		Debug.Log ("Updating Email Succeeded.");
		GameManager.Instance.UIContoller.HideActivityIndicator ();
		DataManager.Instance.GameSettings.Set("PlayerEmailAddress", _email.value.ToLower());

		if(_onEmailObtained != null)
		{
			_onEmailObtained ();
		}
	}

	private void OnUpdateEmailFailed(ParseHelpers.ParseError parseError, string error)
	{
		Debug.Log ("Updating Email Failed.");
		GameManager.Instance.UIContoller.HideActivityIndicator ();
		// A failed update stores the address and raises _onEmailObtained exactly as a successful
		// one does.
		DataManager.Instance.GameSettings.Set("PlayerEmailAddress", _email.value.ToLower());

		if(_onEmailObtained != null)
		{
			_onEmailObtained ();
		}
	}
}
