/*
 * When activated, this object shows one piece of UI through the game manager's UI controller: a
 * dialog, a message or a tutorial, chosen by _uiElementToActivate. Each Show method first runs the
 * matching Check...Requirements method. If the returned text is not empty it logs it and stops;
 * otherwise it calls the controller and, when _destroy is set, destroys its own game object.
 * OnEnable runs the same checks up front, so a misconfigured object is reported as soon as it is
 * enabled and not only when it is triggered.
 */
using UnityEngine;
using System;

public class ActivatableUI : ActivatableObject 
{
	/// <summary>
	/// Handed to the dialog as its OK and Cancel button callbacks. Only the Dialog element uses
	/// them, and they are read when ShowDialog runs, so they must be assigned before Activate.
	/// </summary>
	public Action OnOkPress;
	public Action OnCancelPress;

	public enum UIElement
	{
		None,
		Dialog,
		Message,
		Tutorial,
	}

	/// <summary>
	/// Selects which Show method Activate calls; with None, Activate does nothing beyond marking
	/// the object activated.
	/// </summary>
	public UIElement _uiElementToActivate;
	public UITutorialHandler.Tutorial _tutorialToShow;
	/// <summary>
	/// _pause is forwarded to the dialog and the tutorial; the requirement checks forbid it for
	/// Message and demand it for Tutorial. _destroy removes this game object right after a
	/// successful show.
	/// </summary>
	public bool _pause;
	public bool _destroy;

	public string _titleText;
	public string _message;
	public string _okText;
	public string _cancelText;

	/// <summary>
	/// Activates the UI
	/// </summary>
	public override void Activate()
	{
		// Set before the switch, so the object counts as activated even when the element is None
		// or the requirement check fails and nothing is shown.
		IsActivated = true;

		switch(_uiElementToActivate)
		{
		case UIElement.Dialog:
			ShowDialog();
			break;
		case UIElement.Message:
			ShowMessage();
			break;
		case UIElement.Tutorial:
			ShowTutorial();
			break;
		}
	}

	/// <summary>
	/// Not used.
	/// </summary>
	protected override void DeactivateNow()
	{
		throw new NotImplementedException("UI Elements will deactivate depending on their own functionality");
	}

	/// <summary>
	/// Checks the dialog requirements.
	/// </summary>
	/// <returns>The dialog requirements.</returns>
	private string CheckDialogRequirements()
	{
		// Returns the first missing field as a log message, checked in the order title, message,
		// OK text, cancel text, or an empty string when all four are set. Callers treat any
		// non-empty result as failure.
		if(string.IsNullOrEmpty(_titleText))
		{
			return string.Format("Title text was not specified for {0}! This is required for Dialog.", 
			                     gameObject.name);
		}

		if(string.IsNullOrEmpty(_message))
		{
			return string.Format("Message was not specified for {0}! This is required for Dialog.", 
			                     gameObject.name);
		}

		if(string.IsNullOrEmpty(_okText))
		{
			return string.Format("OK text was not specified for {0}! This is required for Dialog.", 
			                     gameObject.name);
		}

		if(string.IsNullOrEmpty(_cancelText))
		{
			return string.Format("Cancel text was not specified for {0}! This is required for Dialog.", 
			                     gameObject.name);
		}

		return string.Empty;
	}

	/// <summary>
	/// Checks the message requirements.
	/// </summary>
	/// <returns>The message requirements.</returns>
	private string CheckMessageRequirements()
	{
		if(string.IsNullOrEmpty(_message))
		{
			return string.Format("Message was not specified for {0}! This is required for Message.", 
			                     gameObject.name);
		}
		
		// A message must not pause the game, and ShowMessage never receives the pause flag.
		if(_pause)
		{
			return string.Format("Cannot pause game when showing message in gameObject {0}! This is required for Message.",
			                     gameObject.name);
		}

		return string.Empty;
	}

	/// <summary>
	/// Checks the tutorial requirements.
	/// </summary>
	/// <returns>The tutorial requirements.</returns>
	private string CheckTutorialRequirements()
	{
		if(_tutorialToShow == UITutorialHandler.Tutorial.None)
		{
			return string.Format("Tutorial enum was not specified for {0}! This is required for the Tutorial.", 
			                     gameObject.name);
		}
		
		// The opposite rule to Message: a tutorial is only shown with _pause set, and that flag is
		// forwarded to ShowTutorial.
		if(!_pause)
		{
			return string.Format("In order to show a tutorial for {0}, the game must be paused. Please set variable Pause to true.",
			                     gameObject.name);
		}

		return string.Empty;
	}

	/// <summary>
	/// Shows the dialog.
	/// </summary>
	private void ShowDialog()
	{
		string errorMsg = CheckDialogRequirements();
		if(errorMsg.Length > 0)
		{
			Debug.LogError(errorMsg);
			return;
		}

		GameManager.Instance.UIContoller.ShowDialog(_titleText, _message, _okText,
		                                            _cancelText, _pause, OnOkPress, OnCancelPress);

		// Reached only after the controller call; on a failed check the early return above leaves
		// the object alive.
		if(_destroy)
		{
			Destroy(this.gameObject);
		}
	}
	
	/// <summary>
	/// Shows the message.
	/// </summary>
	private void ShowMessage()
	{
		string errorMsg = CheckMessageRequirements();
		if(errorMsg.Length > 0)
		{
			Debug.LogError(errorMsg);
			return;
		}

		GameManager.Instance.UIContoller.ShowMessage(_message);

		if(_destroy)
		{
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Shows the tutorial.
	/// </summary>
	private void ShowTutorial()
	{
		string errorMsg = CheckTutorialRequirements();
		if(errorMsg.Length > 0)
		{
			Debug.LogError(errorMsg);
			return;
		}

		GameManager.Instance.UIContoller.ShowTutorial(_tutorialToShow, _pause);
		
		if(_destroy)
		{
			Destroy(this.gameObject);
		}
	}
	
	#region Unity Methods

	protected void OnEnable()
	{
		if(_uiElementToActivate == UIElement.None)
		{
			Debug.LogWarning(string.Format("{0} UI Element To Activate is set to none. Nothing will show.", gameObject.name));
		}

		if(_uiElementToActivate == UIElement.Dialog)
		{
			string errorMsg = CheckDialogRequirements();
			if(errorMsg.Length > 0)
			{
				Debug.LogError(errorMsg);
			}
		}
		
		if(_uiElementToActivate == UIElement.Message)
		{
			string errorMsg = CheckMessageRequirements();
			if(errorMsg.Length > 0)
			{
				Debug.LogError(errorMsg);
			}
		}
		
		if(_uiElementToActivate == UIElement.Tutorial)
		{
			string errorMsg = CheckTutorialRequirements();
			if(errorMsg.Length > 0)
			{
				Debug.LogError(errorMsg);
			}	
		}
	}

	#endregion
}
