/*
 * Runs one tutorial step. ActivateStep attaches tutorial element components to the listed objects
 * or registers game events, and routes each completion to DeactivateStep. DeactivateStep tears
 * down all of the step's elements, restores UI buttons, clears the slingshot handlers, and when
 * asked invokes OnStepCompleted before clearing it. The caller sets OnStepCompleted first, then
 * calls ActivateStep.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialStepHandler : MonoBehaviour
{
	[Range(0.0f, 6.0f)]
	public float _maxGlow = 0.5f;
	[Range(0.0f, 6.0f)]
	public float _minGlow = 3.0f;
	public float _frequency = 0.001f;
	public Color32 _glowColor;
	public List<GameObject> _tutorialObjects;
	public List<GameObject> _tutorialTriggers;
	public List<GameObject> _tutorialButtons;
	public List<UIRoot> _tutorialMarkers;
	public List<GameObject> _tutorialUIMarkers;
	public List<GameObject> _tutorialEnemies;
	public UIButton _tutorialUIButton;
	public bool _powerupButton;
	public bool _slingingStart;
	public bool _slingingShot;
	public bool _dropObject;
	public bool _cutBandages;
	public bool _pickUpBox;

	public Action OnStepCompleted;
	public Action OnDropObjectCompleted;
	public Action OnCutBandagesCompleted;

	/// <summary>
	/// Holds buttons that were already disabled before this step took over the UI; it is only
	/// filled when _tutorialUIButton is assigned.
	/// </summary>
	List<UIButton> _disabledButtons;

	// ------------------------------------------------------------------------
	// Name	: ActivateStep
	// Desc : 
	// ------------------------------------------------------------------------
	public void ActivateStep() 
	{
		// With the powerup bar always shown, the step is skipped: OnStepCompleted fires at once
		// and nothing is attached. The setting is read with false as its fallback argument.
		if (_powerupButton && DataManager.Instance.GameSettings.Get<bool>("AlwaysShowPowerupBar", false)) {
			CompleteStep();
			return;
		}
		
		// Activate renderers on objects
		foreach (GameObject obj in _tutorialObjects) {
			TutorialGameObject gameObj = obj.AddComponent<TutorialGameObject>();
			gameObj._frequency = _frequency;
			gameObj._glowColor = _glowColor;
			gameObj._maxGlow = _maxGlow;
			gameObj._minGlow = _minGlow;
			gameObj.Activate();
			// Completion is wired to DeactivateStep(), which is DeactivateStep(true), so any one
			// element finishing ends the whole step and notifies the sequence.
			gameObj.OnStepCompleted = DeactivateStep;
		}

		// Activate triggers
		foreach (GameObject trigger in _tutorialTriggers) {
			TutorialTrigger triggerObj = trigger.AddComponent<TutorialTrigger>();
			triggerObj.OnStepCompleted = DeactivateStep;
		}

		// Activate additional buttons
		foreach (GameObject btn in _tutorialButtons) {
			TutorialButtonObject buttonObj = btn.AddComponent<TutorialButtonObject>();
			buttonObj._frequency = _frequency;
			buttonObj._glowColor = _glowColor;
			buttonObj._maxGlow = _maxGlow;
			buttonObj._minGlow = _minGlow;
			buttonObj.OnStepCompleted = DeactivateStep;
			buttonObj.Activate();
		}

		// Activate markers
		foreach (UIRoot marker in _tutorialMarkers) {
			TutorialMarker markerObj = marker.gameObject.AddComponent<TutorialMarker>();
			markerObj.Activate();
		}

		// Activate enemies
		foreach (GameObject enemy in _tutorialEnemies) {
			TutorialEnemy enemyObj = enemy.AddComponent<TutorialEnemy>();
			enemyObj._frequency = _frequency;
			enemyObj._glowColor = _glowColor;
			enemyObj._maxGlow = _maxGlow;
			enemyObj._minGlow = _minGlow;
			// This must be set before Activate, because Activate starts EnemyDie, which runs
			// synchronously up to its first yield, so an enemy that is already dead completes the
			// step inside Activate.
			enemyObj.OnStepCompleted = DeactivateStep;
			enemyObj.Activate();
		}

		// Activate UI
		if (_tutorialUIButton != null) {
			_disabledButtons = new List<UIButton>();

			// Disable all buttons
			UIButton[] buttons = GameObject.FindObjectsOfType<UIButton>();
			// Enabled buttons are switched off, while ones already off are recorded. For example,
			// with A enabled and B disabled, A is turned off and B is listed; on teardown A is
			// re-enabled and B stays off.
			foreach (UIButton button in buttons) {
				if (button.isEnabled) {
					button.isEnabled = false;
				} else {
					_disabledButtons.Add(button);
				}
			}

			// Enable only the tutorial button
			_tutorialUIButton.isEnabled = true;
			// TutorialUI completes on OnClick, so pressing the one enabled button ends the step.
			TutorialUI tutorialUI = _tutorialUIButton.gameObject.AddComponent<TutorialUI>();
			tutorialUI.OnStepCompleted = DeactivateStep;
		}

		// Activate UI markers
		foreach (GameObject uiMarker in _tutorialUIMarkers) {
			TutorialMarker markerObj = uiMarker.gameObject.AddComponent<TutorialMarker>();
			markerObj.Activate();
		}

		// register slinging start and shot events
		if (_slingingStart) {
			// This assignment replaces any handler already set, rather than adding to it;
			// DeactivateStep sets it back to null.
			GameManager.Instance.ActionManager.SlingshotHandler.OnSlingingStart = DeactivateStep;
		}
		if (_slingingShot) {
			GameManager.Instance.ActionManager.SlingshotHandler.OnSlingingShot = DeactivateStep;
		}

		if (_dropObject)
		{
			OnDropObjectCompleted = DeactivateStep;
			StartCoroutine(CheckDropObject());
		}

		if (_cutBandages)
		{
			OnCutBandagesCompleted = DeactivateStep;
			StartCoroutine(CheckCutBandages());
		}

		// The box is checked once, here: a pickup bandage that exists at activation ends the step
		// at once.
		if (_pickUpBox && GameManager.Instance.ActionManager.BandageManager.PickupBandage != null)
		{
			DeactivateStep();
		}
	}

	/// <summary>
	/// Polls on each physics step until no pickup bandage is held; if none is held when it starts,
	/// the step completes during ActivateStep itself.
	/// </summary>
	IEnumerator CheckDropObject()
	{
		while (GameManager.Instance.ActionManager.BandageManager.HasPickupBandage)
		{
			yield return new WaitForFixedUpdate();
		}

		if (OnDropObjectCompleted != null)
		{
			OnDropObjectCompleted();
		}
	}

	/// <summary>
	/// Polls until no bandages are attached; if none are attached when it starts, the step
	/// completes during ActivateStep.
	/// </summary>
	IEnumerator CheckCutBandages()
	{
		while (GameManager.Instance.ActionManager.BandageManager.GetAttachedBandages().Length != 0)
		{
			yield return new WaitForFixedUpdate();
		}

		if (OnCutBandagesCompleted != null)
		{
			OnCutBandagesCompleted();
		}
	}

	// ------------------------------------------------------------------------
	// Name	: DeactivateStep
	// Desc : 
	// ------------------------------------------------------------------------
	public void DeactivateStep() 
	{
		DeactivateStep(true);
	}
	
	// ------------------------------------------------------------------------
	// Name	: DeactivateStep
	// Desc : 
	// ------------------------------------------------------------------------
	public void DeactivateStep(bool completeStep) 
	{
		// Deactivate renderers on objects
		foreach (GameObject obj in _tutorialObjects) {
			obj.GetComponent<TutorialGameObject>().Deactivate();
		}

		// Deactivate triggers
		foreach (GameObject trigger in _tutorialTriggers) {
			trigger.gameObject.GetComponent<TutorialTrigger>().Deactivate();
		}

		// Deactivate additional buttons
		foreach (GameObject btn in _tutorialButtons) {
			btn.GetComponent<TutorialButtonObject>().Deactivate();
		}

		// Deactivate markers
		foreach (UIRoot marker in _tutorialMarkers) {
			marker.gameObject.GetComponent<TutorialMarker>().Deactivate();
		}

		// Deactivate enemies
		foreach (GameObject enemy in _tutorialEnemies) {
			enemy.GetComponent<TutorialEnemy>().Deactivate();
		}

		// Deactivate UI
		if (_tutorialUIButton != null) {
			// Enable all buttons
			UIButton[] buttons = GameObject.FindObjectsOfType<UIButton>();
			foreach (UIButton button in buttons) {
				// Only buttons recorded as already disabled stay off; every other UIButton found
				// now is enabled, including ones created during the step.
				UIButton disableButton = _disabledButtons.Find(disabledButton => disabledButton == button);
				if (disableButton == null) {
					button.isEnabled = true;
				}
			}
		}

		// Deactivate UI markers
		foreach (GameObject uiMarker in _tutorialUIMarkers) {
			uiMarker.gameObject.GetComponent<TutorialMarker>().Deactivate();
		}

		// Unregister slinging start and shot events, before the next step registers its own
		if (_slingingStart) {
			GameManager.Instance.ActionManager.SlingshotHandler.OnSlingingStart = null;
		}
		if (_slingingShot) {
			GameManager.Instance.ActionManager.SlingshotHandler.OnSlingingShot = null;
		}

		// The sequence handler passes false when it aborts and restarts a tutorial, so the step is
		// torn down without counting it as done.
		if (completeStep) {
			CompleteStep();
		}

		// Cleared after notifying, so a later call from another element of this step cannot
		// advance the sequence a second time.
		OnStepCompleted = null;
	}

	// ------------------------------------------------------------------------
	// Name	: CompleteStep
	// Desc : 
	// ------------------------------------------------------------------------
	void CompleteStep() 
	{
		if (OnStepCompleted != null) {
			OnStepCompleted();
		}
	}
}
