using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for level objects that switch on and off. `_isActivated` is the serialized state.
/// `Deactivate` waits `_deactivationDelay` seconds before calling the subclass's `DeactivateNow`.
/// </summary>
public abstract class ActivatableObject : MonoBehaviour
{
	public bool _isActivated;
	public bool _autoDeactivate;
	public float _deactivationDelay;
	
	public bool IsActivated 
	{
		get 
		{
			return _isActivated;
		}
		protected set 
		{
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
		// `WaitForSeconds` follows `Time.timeScale`, so the delay stands still while the game is
		// paused.
		yield return new WaitForSeconds(_deactivationDelay);
		DeactivateNow();
	}
	
	protected abstract void DeactivateNow();
}
