/*
 * Runs a timed challenge: enabling the object starts a coroutine that takes one second off
 * _challengeTime each second, while snake kills add time and scorpion kills add whatever amount
 * they pass. At level elapsed times of 20 and 60 the coroutine shortens enemy respawn times, and
 * at 20 it also activates each listed object. When the clock reaches zero the loop ends and
 * GameOver disables enemies and activatables, waits three seconds and loads the main menu. Awake
 * must cache the UI lookups before any time change, since every update refreshes them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class C04ChallengeManager : MonoBehaviour
{
	private static C04ChallengeManager _instance;

	public List<C04EnemyParentHandler> _enemyParent;
	public List<ActivatableObject> _activatables;
	
	public int _challengeTime = 30;  //gets reduced by 1 second per second
	private int _snakesKilled;
	
	private C04TimeLeftUI _timerUI;
	private C04SnakesKilledUI _snakesKilledUI;
	private C04UIController _c04uiController;

	public static C04ChallengeManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<C04ChallengeManager>();
			}
			return _instance;
		}
	}

	public int KilledSnakes
	{
		get
		{
			return _snakesKilled;
		}
	}
	
	public int RemainingTime
	{
		get
		{
			return _challengeTime;
		}
	}

	public C04UIController C04UIContoller
	{
		get
		{
			if(this._c04uiController == null)
			{
				this._c04uiController = GameObject.FindObjectOfType<C04UIController>();
			}
			return _c04uiController;
		}
	}


	private IEnumerator TimerCoroutine()
	{
		GameManager.Instance.UIContoller.ShowMessage("Stage 1");
		while(_challengeTime > 0)
		{
			yield return new WaitForSeconds(1);
			UpdateTime(-1);
			
			// TimeElapsed comes from the level properties, not from this countdown, and is
			// compared for equality once per tick, so each stage fires only on the tick where it
			// matches exactly.
			if(GameManager.Instance.LevelProperties.TimeElapsed == 20)
			{
				GameManager.Instance.UIContoller.ShowMessage("Stage 2");
				foreach(C04EnemyParentHandler parentHandler in _enemyParent)
				{
					parentHandler.MinRespawnTime -= 1;
					parentHandler.MaxRespawnTime -= 1;
				}
				
				foreach(ActivatableObject activatbleObject in _activatables)
				{
					activatbleObject.Activate();
				}
			}
			
			if(GameManager.Instance.LevelProperties.TimeElapsed == 60)
			{
				GameManager.Instance.UIContoller.ShowMessage("Stage 3");
				foreach(C04EnemyParentHandler parentHandler in _enemyParent)
				{
					parentHandler.MaxRespawnTime -= 1;
				}
			}
		}
	}
	
	private IEnumerator GameOver()
	{
		foreach(C04EnemyParentHandler parentHandler in _enemyParent)
		{
			parentHandler.Disable();
		}
		
		foreach(ActivatableObject activatbleObject in _activatables)
		{
			activatbleObject.Deactivate();
		}
		
		yield return new WaitForSeconds(3);
		
		GameManager.Instance.LevelSequence.LoadMainMenu();
	}


	//int.time represents the amount seconds added or subtracted from the total time.
	public void UpdateTime(int time)
	{
		// A change that would bring the clock to zero or below clamps it to 0 and starts GameOver;
		// for example 3 seconds left with -5 gives -2, so the clock becomes 0, while +4 gives 7.
		if(_challengeTime + time <= 0)
		{
			_challengeTime = 0;
			StartCoroutine(GameOver());
		}
		else
		{
			_challengeTime += time;
		}
		
		_timerUI.UpdateTimeUI();	
	}
	
	public void KilledSnake(int timeIncrease)
	{
		_snakesKilled++;
		_snakesKilledUI.UpdateKilledSnakesUI();
		UpdateTime(timeIncrease);
		C04UIContoller.ShowIncreaseTime(timeIncrease);
	}

	public void KilledScorpion(int timeDecrease)
	{
		// The amount is added unchanged, so it shortens the clock only when the caller passes a
		// negative value.
		UpdateTime(timeDecrease);
		C04UIContoller.ShowDecreaseTime(timeDecrease);
	}
	
	protected void Awake()
	{
		_timerUI = FindObjectOfType<C04TimeLeftUI>();
		_snakesKilledUI = FindObjectOfType<C04SnakesKilledUI>();
	}
	
	protected void OnEnable()
	{		
		StartCoroutine(TimerCoroutine());  //Starting the Timer Coroutine
	}
}
