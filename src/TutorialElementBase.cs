/*
 * Shared contract for tutorial elements: they can be activated and deactivated, and they signal
 * completion through OnStepCompleted.
 */
using UnityEngine;
using System;

public abstract class TutorialElementBase : MonoBehaviour
{
	public Action OnStepCompleted;

	public abstract void Activate ();
	public abstract void Deactivate ();
	public abstract void TutorialStepComplete ();
}
