using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for level objects that switch on and off. `_isActivated` is the serialized state.
/// `Deactivate` waits `_deactivationDelay` seconds before calling the subclass's `DeactivateNow`,
/// unless the object was activated again meanwhile.
/// </summary>
public abstract class ActivatableObject : MonoBehaviour
{
	public bool _isActivated;
	public bool _autoDeactivate;
	public float _deactivationDelay;
	// Counts activations, so a deactivation timer started before the latest one does nothing.
	private int _activations;
	
	public bool IsActivated 
	{
		get 
		{
			return _isActivated;
		}
		protected set 
		{
			if (value)
			{
				_activations++;
			}
			_isActivated = value;
		}
	}
		
	public abstract void Activate();
	public void Toggle()
	{
		if (IsActivated) 
		{
			Deactivate();
		}
		else 
		{
			Activate();
		}
	}
	public void Deactivate()
	{
		StartCoroutine(DeactivateTimer());
	}
	
	protected IEnumerator DeactivateTimer ()
	{
		int activations = _activations;
		// `WaitForSeconds` follows `Time.timeScale`, so the delay stands still while the game is
		// paused.
		yield return new WaitForSeconds(_deactivationDelay);
		if (activations == _activations)
		{
			DeactivateNow();
		}
	}
	
	protected abstract void DeactivateNow();
}
