/*
 * Holds only activation state, for other code to read. `OnEnable` reapplies the serialized state,
 * starting the delayed deactivation if `_autoDeactivate` is set.
 */
using UnityEngine;

[RequireComponent (typeof(ActivatableObject))]
[RequireComponent (typeof(Collider))]
public class ActivatableInvisibleObject : ActivatableObject
{
	public override void Activate ()
	{
		IsActivated = true;
		
		if (_autoDeactivate) 
		{
			Deactivate();
		}
	}
	
	protected override void DeactivateNow ()
	{
		IsActivated = false;
	}
	
	void OnEnable()
	{
		if(IsActivated)
		{
			Activate();
		}
		else
		{
			DeactivateNow();
		}
	}
}
