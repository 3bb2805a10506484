/*
 * Relays Unity's collision enter, stay and exit messages to the public OnEnter, OnStay and OnExit
 * delegates so other components can subscribe; each call is skipped while its delegate is null.
 */
using UnityEngine;
using System;

public class OnCollider : MonoBehaviour 
{
	#region PUBLIC VARIABLES

	public Action<Collision> OnEnter;
	public Action<Collision> OnStay;
	public Action<Collision> OnExit;

	#endregion	// PUBLIC VARIABLES

	#region UNITY
	
	void OnCollisionEnter(Collision collision)
	{
		if (OnEnter != null)
		{
			OnEnter(collision);
		}
	}

	void OnCollisionStay(Collision collision)
	{
		if (OnStay != null)
		{
			OnStay(collision);
		}
	}

	void OnCollisionExit(Collision collision)
	{
		if (OnExit != null)
		{
			OnExit(collision);
		}
	}
	#endregion // UNITY
}
