/*
 * Validates a sign-up form, then checks the username and the email against a remote service, one
 * after the other. SignUpPressed hides the form's child objects and starts a coroutine that polls
 * each frame until the username callback sets its done flag. If the name is free, that coroutine
 * sends the email check and starts a second polling coroutine. The callbacks and coroutines share
 * state only through the done and exists flags, and either coroutine shows the form again when its
 * value is taken.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;

public class UISignUpHandler : MonoBehaviour {
	// References to Unity Objects
	public UIInput _username;
	public UIInput _email;

	// private variables
	private Transform				_trans;
	private List<GameObject>		_children;
	/// <summary>
	/// Set by the callbacks and cleared by the coroutine that reads them, so a later press waits
	/// for a fresh answer.
	/// </summary>
	private bool					_isCheckUsernameDone = false;
	private bool					_isCheckEmailDone = false;
	/// <summary>
	/// The failure callbacks leave these unchanged, so the last successful check decides the
	/// result, or true if none has succeeded yet.
	/// </summary>
	private bool					_usernameExists = true;
	private bool					_emailExists = true;

	// Button Press Handlers

	public void SignUpPressed()
	{
		// Check if username and email are not blank
		if (_username.value == string.Empty)
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Invalid username. Please try again.", "Ok", string.Empty, false, null, null);
			return;
		}
		// Case-insensitive substring test, so the blocked word is refused anywhere inside the
		// name.
		if (_username.value.ToLower().Contains("hitler"))
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "This username is not allowed. Please try again.", "Ok", string.Empty, false, null, null);
			return;
		}
		// The pattern is anchored at both ends with \A and \Z and runs case-insensitively, so the
		// whole input must be a single address; an empty value is refused before the regex runs.
		if (_email.value == string.Empty || !Regex.IsMatch(_email.value, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase))
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Invalid email address. Please try again.", "Ok", string.Empty, false, null, null);
			return;
		}

		// The name is sent lowercased, so the uniqueness check ignores case.
		SignInManager.Instance.ParseSignIn.CheckUsername(_username.value.ToLower(), 
		                                                 OnCheckUsernameSuccess, OnCheckUsernameFailed);
		
		// Hide the signup button, username and email text while trying to signup
		foreach (Transform child in _trans)
		{
			child.gameObject.SetActive(false);
		}

		StartCoroutine(WaitForCheckUsername());
	}

	private IEnumerator WaitForCheckUsername()
	{
		while (!_isCheckUsernameDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		_isCheckUsernameDone = false;
		
		if (_usernameExists)
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Username already exists. Please try again.", "Ok", string.Empty, false, null, null);
			foreach (Transform child in _trans)
			{
				child.gameObject.SetActive(true);
			}
		}
		else
		{
			Debug.Log("Email: " + _email.value);
			SignInManager.Instance.ParseSignIn.CheckEmail(_email.value.ToLower(), OnCheckEmailSuccess, OnCheckEmailFailed);
			StartCoroutine(WaitForCheckEmail());
		}
	}

	private IEnumerator WaitForCheckEmail()
	{
		while (!_isCheckEmailDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		_isCheckEmailDone = false;
		
		if (_emailExists)
		{
			GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "This Email is already being used. Please try again.", "Ok", string.Empty, false, null, null);
			foreach (Transform child in _trans)
			{
				child.gameObject.SetActive(true);
			}
		}
	}

	// Unity callbacks
	protected void Awake()
	{
		_trans = transform;
	}

	// Internal callbacks


	private void OnCheckUsernameSuccess(string visualUsername, int usernameCount)
	{
		// Zero matches means the name is free; any other count marks it taken.
		if (usernameCount == 0)
		{
			Debug.Log("Username is unique.");
			_usernameExists = false;
		}
		else
		{
			Debug.Log("Username already exist.");
			_usernameExists = true;
		}
		
		_isCheckUsernameDone = true;
	}
	
	private void OnCheckUsernameFailed(ParseHelpers.ParseError errorType, string error)
	{
		_isCheckUsernameDone = true;
	}

	private void OnCheckEmailSuccess(string email, int emailCount)
	{
		if (emailCount == 0)
		{
			Debug.Log("Email is unique.");
			_emailExists = false;
		}
		else
		{
			Debug.Log("Email already exist.");
			_emailExists = true;
		}

		_isCheckEmailDone = true;
	}
	
	private void OnCheckEmailFailed(ParseHelpers.ParseError errorType, string error)
	{
		_isCheckEmailDone = true;
	}

	private void OnSignUpSuccess()
	{
		// Hide the activity indicator.
		GameManager.Instance.UIContoller.HideActivityIndicator();
		// Destroy the UI. Used Destroy here as there were some spurious problems with the tweening object
		Destroy(gameObject, 0.01f);
	}

	private void OnSignUpFailed(ParseHelpers.ParseError errorType)
	{
		SignInManager.Instance.GoogleGameService.SignOut();
		// Hide the activity indicator.
		GameManager.Instance.UIContoller.HideActivityIndicator();
		GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Sign up failed. Please try again.", "Ok", string.Empty, false, null, null);
	}
}
