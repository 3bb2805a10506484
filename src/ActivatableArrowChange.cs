/*
 * Moves a `HelpingArrow` to a set position on activation and restores the position recorded at
 * that activation when deactivated after the base delay.
 */
using UnityEngine;

public class ActivatableArrowChange : ActivatableObject
{
	public HelpingArrow _helpingArrowObject;
	public int _positionChangeOnActivate;
	private int _previousPosition;
	
	public override void Activate ()
	{
		if (!IsActivated)
		{
			_previousPosition = _helpingArrowObject.CurrentArrowPosition;
		}
		IsActivated = true;
		_helpingArrowObject.SetArrowPosition(_positionChangeOnActivate);
		
		if (_autoDeactivate) 
		{
			Deactivate();
		}
	}
	
	protected override void DeactivateNow ()
	{
		IsActivated = false;
		_helpingArrowObject.SetArrowPosition(_previousPosition);
	}
}
