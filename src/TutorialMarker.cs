/*
 * Shows a marker while a tutorial step is active by switching its whole GameObject on and off.
 */
using UnityEngine;

public class TutorialMarker : TutorialElementBase
{
	// ------------------------------------------------------------------------
	// Name	: Activate
	// Desc : 
	// ------------------------------------------------------------------------
	public override void Activate()
	{
		// Deactivate turns off the whole GameObject, including this component, so only an outside
		// call such as the step handler's Activate shows the marker again.
		gameObject.SetActive(true);
	}

	// ------------------------------------------------------------------------
	// Name	: Deactivate
	// Desc : 
	// ------------------------------------------------------------------------
	public override void Deactivate()
	{
		gameObject.SetActive(false);
	}

	// ------------------------------------------------------------------------
	// Name	: TutorialStepComplete
	// Desc : 
	// ------------------------------------------------------------------------
	public override void TutorialStepComplete()
	{
		if (OnStepCompleted != null)
		{
			OnStepCompleted();
		}
	}
}
