/*
 * Forwards a UI press to the OnPress callback when one is assigned.
 */
using UnityEngine;
using System;

public class ButtonPress : MonoBehaviour 
{
	public Action OnPress;

	public void OnPressHandler()
	{
		if(OnPress != null)
		{
			OnPress();
		}
	}
}
