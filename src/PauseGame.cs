/*
 * Singleton that pauses play by setting `Time.timeScale` to 0 and disabling player actions, then
 * notifies listeners. `Unpause` reverses both and sets the time scale back to exactly 1.
 */
using System;
using UnityEngine;
using Object=UnityEngine.Object;

public class PauseGame {
	private static PauseGame _instance;
	public Action<bool> OnPaused;
	public Action OnUnPaused; 

	private PauseGame ()
	{
	}

	public static PauseGame Instance {
		get {
			if (_instance == null) {
				_instance = new PauseGame();
			}
			return _instance;
		}
	}
	
	public bool IsPaused { get; private set;}
	
	public void Pause (bool showMarker)
	{
		if(GameManager.Instance.ActionManager != null)
		{
			GameManager.Instance.ActionManager.EnableActions(false);
		}
		
		Time.timeScale = 0;
		IsPaused = true;
		
		if (OnPaused != null) 
		{
			// Forwards `showMarker` so listeners decide what to display.
			OnPaused(showMarker);
		}
	}
	
	public void Unpause ()
	{
		if(GameManager.Instance.ActionManager != null)
		{
			GameManager.Instance.ActionManager.EnableActions(true);
		}
		
		Time.timeScale = 1;
		IsPaused = false;
		
		if (OnUnPaused != null) 
		{
			OnUnPaused();
		}
	}
}
