/*
 * Records an `ActivatableObject`'s state when storing a checkpoint and restores it on load:
 * `Activate` if it was on, otherwise the delayed `Deactivate`.
 */
using UnityEngine;

public class ActivatableObjectCheckpointSave : CheckpointSaveBase
{
	private ActivatableObject _activatableObj;
	
	private bool _wasActivated;
	
	protected override void StorePropertiesOnAwake ()
	{
		_activatableObj = GetComponent<ActivatableObject>();
	}
	
	protected override void StorePropertiesOnActivate ()
	{
		_wasActivated = _activatableObj.IsActivated;
	}
	
	
	protected override void LoadProperties ()
	{
		if (_wasActivated) 
		{
			_activatableObj.Activate();
		}
		else
		{
			_activatableObj.Deactivate();
		}
	}
}
