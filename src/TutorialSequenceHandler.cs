using UnityEngine;
using System;
using System.Collections;

using System.Collections.Generic;

public class TutorialSequenceHandler : MonoBehaviour 
{
	public List<TutorialStepHandler> _tutorialSteps;
	public TutorialSequenceHandler _nextTutorial;
	public List<ActivatableObject> _activatables = new List<ActivatableObject>();
	public bool _slingShot;
	public bool _landBox;
	public AnimatedActivatableObject _button;
	public LayerMask _collideWith = -1;

	int _count;
	bool _initialized;
	bool _isCheckBoxInitialized;
	bool _isCheckSlingshotInitialized;

	public bool IsInitialized
	{
		get { return _initialized; }
		set { _initialized = value; }
	}
	
	public Action _onTutorialFinished;

	// ------------------------------------------------------------------------
	// Name	: Step
	// Desc : 
	// ------------------------------------------------------------------------
	public void Step()
	{
		// Check if steps are compleet
		if (_count >= _tutorialSteps.Count) {
			OnTutorialFinished();
			return;
		}

		// Check if slingshot tutorial
		if (_slingShot) {
			// First step, check for current slingshot bandages attached
			if (_count == 0) {
				// Get all attached bandages
				List<Bandage> attachedBandages = new List<Bandage>(GameManager.Instance.ActionManager.BandageManager.GetAttachedBandages());
				foreach (Bandage bandage in attachedBandages) {
					if (bandage.AttachedTo == _tutorialSteps[0]._tutorialObjects[0]) {
						_count++;
					}
				}
			}

			// Second step,  check for second bandage being attached
			if (_count == 1) {
				GameManager.Instance.ActionManager.BandageManager.OnBandageAttached = OnSecondBandageAttached;
			}
		}

		// Check for landbox tutorial
		if (_landBox && _count > 3) {
			StartCoroutine(CheckBox());
		}

		// Start Tutorial Sequence
		_tutorialSteps[_count].OnStepCompleted = OnTutorialStepComplete;
		_tutorialSteps[_count].ActivateStep();
	}

	void OnFirstBandageAttached(Bandage bandage)
	{
	}

	void OnSecondBandageAttached(Bandage bandage)
	{
		Bandage[] attachedBandages = GameManager.Instance.ActionManager.BandageManager.GetAttachedBandages();
		if (attachedBandages.Length == 2) {
			if ((attachedBandages[0].AttachedTo == _tutorialSteps[0]._tutorialObjects[0] && attachedBandages[1].AttachedTo == _tutorialSteps[1]._tutorialObjects[0]) ||
			    (attachedBandages[0].AttachedTo == _tutorialSteps[1]._tutorialObjects[0] && attachedBandages[1].AttachedTo == _tutorialSteps[0]._tutorialObjects[0])) {
				GameManager.Instance.ActionManager.BandageManager.OnBandageAttached = null;
				StartCoroutine(CheckBandages());
			} else {
				_tutorialSteps[_count].DeactivateStep(false);
				_count = 0;
				Step();
			}
		} else {
			_tutorialSteps[_count].DeactivateStep(false);
			_count = 0;
			Step();
		}
	}

	IEnumerator CheckBandages() {
		// Prevent double start of tutorial
		if (_isCheckSlingshotInitialized) {
			yield break;
		}

		_isCheckSlingshotInitialized = true;
		  
		// Wait for third step
		while (_count != 2) {
			yield return new WaitForFixedUpdate();
		}

		// At third step, check if the bandages are still attached
		Bandage[] attachedBandages = GameManager.Instance.ActionManager.BandageManager.GetAttachedBandages();
		while (GameManager.Instance.ActionManager.BandageManager.MaxBandagesAttached && ((attachedBandages[0].AttachedTo == _tutorialSteps[0]._tutorialObjects[0] && attachedBandages[1].AttachedTo == _tutorialSteps[1]._tutorialObjects[0]) ||
		       (attachedBandages[0].AttachedTo == _tutorialSteps[1]._tutorialObjects[0] && attachedBandages[1].AttachedTo == _tutorialSteps[0]._tutorialObjects[0])) && _count == 2) {	
			attachedBandages = GameManager.Instance.ActionManager.BandageManager.GetAttachedBandages();
			yield return new WaitForFixedUpdate();
		}

		// Stop tutorial
		if (_count < 3) {
			_tutorialSteps[2].DeactivateStep(false);
			_count = 0;
			Step();
		}

		_isCheckSlingshotInitialized = false;
	}

	IEnumerator CheckBox() {
		// Prevent double check
		if (_isCheckBoxInitialized) {
			yield break;
		}

		_isCheckBoxInitialized = true;

		// Wait for button activation
		while (_button.IsActivated) {
			yield return new WaitForFixedUpdate();
		}

		// Stop tutorial, unless all its steps are done
		if (_count < _tutorialSteps.Count) {
			_tutorialSteps[_count].DeactivateStep(false);
			_count = 0;
			Step();
		}

		_isCheckBoxInitialized = false;
	}

	// ------------------------------------------------------------------------
	// Name	: OnEnable
	// Desc : Function that is called when the object becomes enabled and active
	// ------------------------------------------------------------------------
	void OnEnable()
	{
		// Check if TutorialStep list isn't empty
		if (_tutorialSteps.Count == 0) {
			Debug.LogError(string.Format("Tutorial steps cannot be 0!! in {0}", gameObject.name));
			return;
		}

		// Check if it is a slingshotTutorial and has the exact amount of steps
		if (_slingShot && _tutorialSteps.Count != 4) {
			Debug.LogError(string.Format("Slingshot tutorial cannot contain more than 4 steps!! in gameObject: {0}", gameObject.name));
			return;
		}

		GetComponent<OnTrigger>().OnEnter += OnTriggerEnter;
	} // function OnEnable

	// ------------------------------------------------------------------------
	// Name	: OnTriggerEnter
	// Desc	: Function that is called when a trigger is triggered
	// ------------------------------------------------------------------------
	private void OnTriggerEnter(Collider collision)
	{
		int collisionLayermask = (1 << collision.gameObject.layer);

		if (_collideWith == -1 || (collisionLayermask & _collideWith) != 0)
		{
			if (_initialized)
			{
				return;
			}

			Destroy(gameObject.collider);
			Step();

			_initialized = true;
		}
	}

	// ------------------------------------------------------------------------
	// Name	: OnTutorialStepComplete
	// Desc : 
	// ------------------------------------------------------------------------
	void OnTutorialStepComplete()
	{
		// Count up
		_count++;

		// Show next step
		Step();
	}

	// ------------------------------------------------------------------------
	// Name	: OnTutorialFinished
	// Desc : 
	// ------------------------------------------------------------------------
	void OnTutorialFinished()
	{
		// Notify finish
		if (_onTutorialFinished != null) {
			_onTutorialFinished();
		}
	
		// Activate next action
		foreach (ActivatableObject obj in _activatables) {
			obj.Activate();
		}

		if (_nextTutorial != null) {
			_nextTutorial.Step();
			_nextTutorial.IsInitialized = true;
		}
	}

} // class TutorialSequenceHandler
