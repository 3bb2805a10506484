/*
 * Completes a tutorial step when an OnClick message reaches this GameObject; activating and
 * deactivating need no work.
 */
using UnityEngine;

public class TutorialUI : TutorialElementBase {
	public override void Activate ()
	{
	}

	public override void Deactivate ()
	{
	}

	void OnClick()
	{
		TutorialStepComplete();
	}

	public override void TutorialStepComplete()
	{
		if (OnStepCompleted != null)
		{
			OnStepCompleted();
		}
	}
}
