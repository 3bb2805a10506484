/*
 * Shows a level's countdown on screen, using the level's target time. OnEnable starts two
 * coroutines. One steps the hourglass sprite evenly across the target time. The other refreshes
 * the remaining-time label once a second. Remaining time is read from GameManager's
 * LevelProperties, so this class keeps no clock of its own. Near the end it starts a scale pulse
 * and then a ticking sound, and it resets the scale when the count reaches zero.
 */
using UnityEngine;
using System;
using System.Collections;

public class HourGlassController : MonoBehaviour 
{
	public SoundEffectManager _tickTock;
	public SoundEffectManager _tickTockEnd;
	/// <summary>
	/// Seconds before the target time at which the scale pulse starts. With a 60 s target and 15,
	/// it starts once TimeElapsed reaches 45.
	/// </summary>
	public int _timeToStartBeepAnimation = 15;
	/// <summary>
	/// Seconds before the target time at which ticking starts. With a 60 s target and 5, it starts
	/// at TimeElapsed 55.
	/// </summary>
	public int _timeToStartBeepSound = 5;
	
	private float _time;
	/// <summary>
	/// Remaining seconds. TimerCoroutine writes it and TimerBeep reads it to decide when to stop
	/// ticking.
	/// </summary>
	private float _currentTime;
	private UISpriteSteppedAnimation _steppedSpriteAnimation;
	private UILabel _elapsedTimeLabel;
	private TweenScale _tweenScale;
	/// <summary>
	/// These flags are set once each effect starts and are never cleared in this class, so each
	/// effect starts at most once per component.
	/// </summary>
	private bool _tweenScalePlayed;
	private bool _soundStarted;
	
	public void StartTimer()
	{
		// Spreads the sprite frames over the target time. For example, 60 s over 12 frames
		// advances a frame every 5 s.
		var timeToWait = GameManager.Instance.LevelProperties.TargetTimeSeconds / _steppedSpriteAnimation.SpriteCount;
		
		StartCoroutine(StartSpriteLooperCoroutine(timeToWait));
		StartCoroutine(TimerCoroutine());
	}
	
	private IEnumerator TimerCoroutine()
	{
		// Starts high so the loop condition holds before the first real remaining time is
		// computed.
		_currentTime = int.MaxValue;
		_elapsedTimeLabel.text = ConvertSecondsToMinutes(GameManager.Instance.LevelProperties.TargetTimeSeconds);
		
		while (_currentTime > 0)
		{
			yield return new WaitForSeconds(1);
			_currentTime = GameManager.Instance.LevelProperties.TargetTimeSeconds - GameManager.Instance.LevelProperties.TimeElapsed;
			_elapsedTimeLabel.text = ConvertSecondsToMinutes (_currentTime);

			// Checked every second, but the flag below makes PlayForward run only on the first
			// pass that crosses the threshold.
			if (GameManager.Instance.LevelProperties.TimeElapsed >= GameManager.Instance.LevelProperties.TargetTimeSeconds - _timeToStartBeepAnimation)
			{
				if (!_tweenScalePlayed)
				{
					_tweenScale.PlayForward();
					_tweenScalePlayed = true;
				}
			}

			if (GameManager.Instance.LevelProperties.TimeElapsed >= GameManager.Instance.LevelProperties.TargetTimeSeconds - _timeToStartBeepSound)
			{
                if (!_soundStarted)
                {
                    StartCoroutine(TimerBeep());
                    _soundStarted = true;
                }
			}
		}
		
		// After the count reaches zero, the pulse is stopped and the scale is reset to 1 so the
		// hourglass is not left mid-pulse.
		_tweenScale.enabled = false;
		_tweenScale.value = new Vector3(1, 1, 1);
	}

	private IEnumerator TimerBeep()
	{
		// Ticks once a second until one second or less remains, or until the level is completed.
		while(_currentTime > 1 && !GameManager.Instance.LevelProperties.IsLevelCompleted)
		{
			_tickTock.Play();
			yield return new WaitForSeconds(1);
		}

		// The final sound is skipped if the level finished before time ran out.
		if(!GameManager.Instance.LevelProperties.IsLevelCompleted)
		{
			_tickTockEnd.Play();
		}
	}
	
	private IEnumerator StartSpriteLooperCoroutine(float timeToWait)
	{
		// Has no exit condition, so frames keep advancing until Unity stops this object's
		// coroutines.
		while(true)
		{
			yield return new WaitForSeconds(timeToWait);
			_steppedSpriteAnimation.GoToNextFrame();
		}
	}
	
	private string ConvertSecondsToMinutes (float timeInSeconds)
	{
		// Only the Minutes and Seconds parts are shown, with seconds zero-padded. For example, 65
		// s gives "1:05" and 75 s gives "1:15".
		var elapsedTime = TimeSpan.FromSeconds(timeInSeconds);
		var secondsString = elapsedTime.Seconds.ToString();
		if (elapsedTime.Seconds.ToString().Length <= 1)
		{
			secondsString = string.Format("{0}{1}", "0", elapsedTime.Seconds.ToString ());
		}
		
		return (string.Format("{0}:{1}", elapsedTime.Minutes, secondsString));
	}
	
	protected void Awake()
	{
		// Runs before OnEnable, so these references are cached before StartTimer uses them.
		var go = transform.gameObject;
		_steppedSpriteAnimation = go.GetComponent<UISpriteSteppedAnimation>();
		_elapsedTimeLabel = go.GetComponentInChildren<UILabel>();
		_tweenScale = go.GetComponentInChildren<TweenScale>();
	}
	
	protected void OnEnable()
	{
		// Every enable starts a new pair of coroutines.
		StartTimer();
	}	
}
