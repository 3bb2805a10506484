/*
 * Relays Unity's trigger enter, stay and exit messages to the public OnEnter, OnStay and OnExit
 * delegates so other components can subscribe; each call is skipped while its delegate is null.
 */
using UnityEngine;
using System;

public class OnTrigger : MonoBehaviour {

	#region PUBLIC VARIABLES

	public Action<Collider> OnEnter;
	public Action<Collider> OnStay;
	public Action<Collider> OnExit;

	#endregion	// PUBLIC VARIABLES

	#region MONOBEHAVIOUR

	void OnTriggerEnter(Collider collision)
	{
		if (OnEnter != null)
		{
			OnEnter(collision);
		}
	}

	void OnTriggerStay(Collider collision)
	{
		if (OnStay != null)
		{
			OnStay(collision);
		}
	}
	
	void OnTriggerExit(Collider collision)
	{
		if (OnExit != null)
		{
			OnExit(collision);
		}
	}
	#endregion	// MONOBEHAVIOUR
}
