/*
 * Completes a tutorial step when a collider on the Player layer enters this trigger; Deactivate
 * destroys the whole GameObject, trigger included.
 */
using UnityEngine;

public class TutorialTrigger : TutorialElementBase
{
	public override void Activate()
	{
	}

	public override void Deactivate()
	{
		Destroy(gameObject);
	}

	protected void OnTriggerEnter(Collider collision)
	{
		if(collision.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			TutorialStepComplete();
		} 
	}

	public override void TutorialStepComplete()
	{
		if (OnStepCompleted != null)
		{
			OnStepCompleted();
		}
	}
}
