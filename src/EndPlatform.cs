using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The End Platform is what the player uses to complete the levels in the game.
/// </summary>
[ExecuteInEditMode]
public class EndPlatform : ActivatableObject
{
	#region Const Fields

	/// <summary>
	/// The name of the end position.
	/// </summary>
	private const string END_POINT_NAME = "EndPoint";

	/// <summary>
	/// The name of the material used at the end position.
	/// </summary>
	private const string END_EFFECT_SMOKE = "EndEffectSmoke";

	/// <summary>
	/// The name of the particle used when the player reaches the end position.
	/// </summary>
	private const string END_EFFECT_GLITTERS = "EndEffectGlitters";

	/// <summary>
	/// The name of the material used at the bottom of the platform to just show a glow.
	/// </summary>
	private const string FINISH_EFFECT_GLITTERS = "FinishEffectGlitters";

	/// <summary>
	/// The name of the material used at the bottom of the platform to just show a glow.
	/// </summary>
	private const string FINISH_EFFECT_SMOKE = "FinishEffectSmoke";

	#endregion

	#region Editor Fields

	/// <summary>
	/// The speed of the animation when reaching the End Platform.
	/// The speed is approximately how fast you would want the end
	/// platform animation to finish.
	/// </summary>
	public float _animSpeed = 4.0f;

	/// <summary>
	/// The _wait before end level screen.
	/// </summary>
	public float _waitBeforeEndLevelScreen = 1.0f;

	/// <summary>
	/// The _madu random quotes.
	/// </summary>
	public List<MaduStartChatSequence.ChatStep> _maduRandomQuotes = null;

	#endregion
	
	#region Private Fields

	/// <summary>
	/// The player transform object.
	/// </summary>
	private Transform _playerTrans = null;

	/// <summary>
	/// The player's original rotation when reaching the End Platform.
	/// </summary>
	private Quaternion _originalPlayerRotation = Quaternion.identity;

	/// <summary>
	/// The end position.
	/// </summary>
	private Vector3 _endPoint = Vector3.zero;

	/// <summary>
	/// Determines whether this instance is ending level.
	/// </summary>
	private bool _isEndingLevel = false;
	
	/// <summary>
	/// The end platform light.
	/// </summary>
	private Light _endPlatformLight = null;
	
	/// <summary>
	/// The end effect smoke.
	/// </summary>
	private ParticleSystem _endEffectSmoke = null;
	
	/// <summary>
	/// The end effect glitters.
	/// </summary>
	private ParticleSystem _endEffectGlitters = null;
	
	/// <summary>
	/// The finish effect glitters.
	/// </summary>
	private ParticleSystem _finishEffectGlitters = null;
	
	/// <summary>
	/// The finish effect smoke.
	/// </summary>
	private ParticleSystem _finishEffectSmoke = null;

	#endregion
	
	#region Private Functions
	
	/// <summary>
	/// Moves the player to middle of the end platform.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator MovePlayerToEndPosition()
	{
		if (!IsActivated || _isEndingLevel)
		{
			yield break;
		}
		_isEndingLevel = true;

		// Track information requested by honeytracks
		int world = (int)GameManager.Instance.LevelSequence.CurrentLevel.World;
		int level = (int)GameManager.Instance.LevelSequence.CurrentLevel.Level;

		GameManager.Instance.LevelProperties.CompleteLevel();
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("EndLevel", string.Format("W{0}", world), string.Format("L{0}", level), 1);
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ScarabsCollected", string.Format("W{0}", world), string.Format("L{0}", level), GameManager.Instance.LevelProperties.ScarabsCollected);
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ScarabsNotCollected", string.Format("W{0}", world), string.Format("L{0}", level), GameManager.Instance.LevelProperties.TargetScarabsCount - GameManager.Instance.LevelProperties.ScarabsCollected);
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("TimeRemaining", string.Format("W{0}", world), string.Format("L{0}", level), Mathf.RoundToInt(GameManager.Instance.LevelProperties.TargetTimeSeconds - GameManager.Instance.LevelProperties.TimeElapsed));
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ScoreObtained", string.Format("W{0}", world), string.Format("L{0}", level), GameManager.Instance.LevelProperties.TotalPoints);
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("LivesRemaining", string.Format("W{0}", world), string.Format("L{0}", level), GameManager.Instance.LevelProperties.LivesRemaining);
		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("StarsObtained", string.Format("W{0}", world), string.Format("L{0}", level), GameManager.Instance.LevelProperties.StarsObtained());

		float scarabsPerSecond = (float)GameManager.Instance.LevelProperties.ScarabsCollected / (float)GameManager.Instance.LevelProperties.TimeElapsed;
		Debug.Log(string.Format("Scarab per Second = {0}", scarabsPerSecond.ToString("N5")));

		float scarabsPerMinute = scarabsPerSecond * 60;
		Debug.Log(string.Format("Scarab per Minute = {0}", scarabsPerMinute.ToString("N5")));

		float scarabsPerHour = scarabsPerMinute * 60;
		Debug.Log(string.Format("Scarab per Hour = {0}", scarabsPerHour.ToString("N5")));

		HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("ScarabsPerHour", string.Empty, string.Empty, Mathf.RoundToInt(scarabsPerHour));

		this.GetComponent<SoundEffectManager>().Play();

		GameManager.Instance.MaduChat.MaduSayRandomFromList(50, _maduRandomQuotes); 

		// Achievement Handling.
		float levelTimeLeft = GameManager.Instance.LevelProperties.TargetTimeSeconds - GameManager.Instance.LevelProperties.TimeElapsed;

		// Achievement: SpeedyAchivement - Finished level with over 60 seconds to spare.
		if (levelTimeLeft > 60.0f)
		{
			DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Speedy);
		}
		
		// Achievement: PhotoFinishAchievement - Completing the level with only a second to spare
		if (levelTimeLeft == 1.0f)
		{
			DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.PhotoFinish);
		}
		
		// Achievement: FamilarFaceAchievement -  Completing the same level for multiple days in a row
		//							Silver: 3 Days
		//							Gold: 5 Days
		//							Platinum: 10 Days
		int dayCurrent = (DateTime.Today - DateTime.MinValue).Days;
		int dayLast = DataManager.Instance.GameSettings.Get<int>("AchievementFamiliarFaceDate", DateTime.MinValue.Day);
		
		// Was the last level completed yesterday?
		if (dayCurrent - 1 == dayLast)
		{
			int daysCount = DataManager.Instance.GameSettings.Get<int>("AchievementFamiliarFaceCount", 0);
			DataManager.Instance.GameSettings.Set<int>("AchievementFamiliarFaceCount", ++daysCount);
			DataManager.Instance.GameSettings.Set<int>("AchievementFamiliarFaceDate", dayCurrent);
			if (daysCount == 10)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.AFamiliarFace3);
			}
			else if (daysCount == 5)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.AFamiliarFace2);
			}
			else if (daysCount == 3)
			{
				DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.AFamiliarFace1);
			}
		}
		else if (dayCurrent != dayLast) // if not yesterday nor today then reset the counter and store this date
		{
			DataManager.Instance.GameSettings.Set<int>("AchievementFamiliarFaceCount", 0);
			DataManager.Instance.GameSettings.Set<int>("AchievementFamiliarFaceDate", dayCurrent);
		}
		
		GameManager.Instance.ActionManager.EnableActions(false);

		// Detach any bandages if attached
		GameManager.Instance.ActionManager.BandageManager.DetachAll();

		// Move the player to the mid of the platform.
		float distanceToEndPoint = Vector3.Distance(_playerTrans.position, _endPoint);
		while (distanceToEndPoint > 0.1f)
		{
			_playerTrans.rigidbody.isKinematic = true;
			_playerTrans.position = Vector3.Lerp(_playerTrans.position, _endPoint, Time.deltaTime * _animSpeed);
			_playerTrans.rotation = Quaternion.Lerp(_playerTrans.rotation, _originalPlayerRotation, Time.deltaTime * _animSpeed);
			distanceToEndPoint = Vector3.Distance(_playerTrans.position, _endPoint);
			yield return new WaitForFixedUpdate();
		}

		StartCoroutine(LiftAndRotate());
		StartCoroutine(IncreaseGlitterSpeed());
	}
	
	/// <summary>
	/// Lifts and rotate's the player.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator LiftAndRotate()
	{
		// Make sure the smoke effect is disabled.
		_endEffectSmoke.Stop(true);

		// Show the end platform finish effect.
		_finishEffectGlitters.Play(true);

		float rotationSpeed = _animSpeed;

		Vector3 liftTo = _endPoint + (Vector3.up * 5f);
		float distanceToLiftTo = Vector3.Distance(_endPoint, liftTo);
		while (distanceToLiftTo > 0.1f)
		{
			// Lift the player up.
			_playerTrans.position = Vector3.Lerp(_playerTrans.position, liftTo, Time.deltaTime);
			_playerTrans.Rotate(Vector3.up * rotationSpeed);

			rotationSpeed += Time.deltaTime * _animSpeed;
			distanceToLiftTo = Vector3.Distance(_playerTrans.position, liftTo);
			yield return new WaitForFixedUpdate();
		}

		while (enabled)
		{
			_playerTrans.Rotate(Vector3.up * rotationSpeed);
			yield return new WaitForFixedUpdate();
		}
	}
	
	/// <summary>
	/// Increase the glitter speed.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator IncreaseGlitterSpeed()
	{
		while (_endEffectGlitters.playbackSpeed < 10f)
		{
			_endEffectGlitters.playbackSpeed += Time.deltaTime * _animSpeed;
			yield return new WaitForFixedUpdate();
		}
		
		_finishEffectSmoke.Play(true);

		// Wait for the effect to finish, just to knock off the last part only.
		yield return new WaitForSeconds(_finishEffectSmoke.duration / 2);

		GameManager.Instance.ActionManager.ShowPlayer.Show(false);
		_endEffectGlitters.Stop(true);

		yield return new WaitForSeconds(_waitBeforeEndLevelScreen);

		GameManager.Instance.LevelSequence.UnlockLevel(GameManager.Instance.LevelSequence.NextLevel);
		if (!DataManager.Instance.Worlds.IsLevelUnlocked(GameManager.Instance.LevelSequence.NextLevel))
		{
			HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("LevelUnlock", GameManager.Instance.LevelSequence.NextLevel.GetActualLevelNumber().ToString(), string.Empty, 1);
		}
		GameManager.Instance.UIContoller.ShowEndLevel();
	}

	#endregion
	
	#region Public Functions

	/// <summary>
	/// Activate this instance.
	/// </summary>
	public override void Activate()
	{
		IsActivated = true;
		_endPlatformLight.enabled = true;
		_endEffectGlitters.Play(true);
		_endEffectSmoke.Play(true);
		
		if (_autoDeactivate)
		{
			Deactivate();
		}
	}

	/// <summary>
	/// Deactivates this instance.
	/// </summary>
	protected override void DeactivateNow()
	{
		IsActivated = false;
		_endPlatformLight.enabled = false;
		_endEffectGlitters.Stop(true);
		_endEffectSmoke.Stop(true);
	}

	#endregion
	
	#region Unity Functions
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected void Awake()
	{
		Transform trans = this.transform;
		_endPoint = trans.FindChild(END_POINT_NAME).position;
		_endPlatformLight = trans.GetComponentInChildren<Light>(true);
		_endEffectGlitters = trans.FindChild(END_EFFECT_GLITTERS).GetComponent<ParticleSystem>();
		_endEffectSmoke = trans.FindChild(END_EFFECT_SMOKE).GetComponent<ParticleSystem>();
		_finishEffectGlitters = trans.FindChild(FINISH_EFFECT_GLITTERS).GetComponent<ParticleSystem>();
		_finishEffectSmoke = trans.FindChild(FINISH_EFFECT_SMOKE).GetComponent<ParticleSystem>();
	}
	
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected void OnEnable()
	{
		_playerTrans = GameManager.Instance.Player.transform;
		_originalPlayerRotation = _playerTrans.rotation;

		if (IsActivated)
		{
			Activate();
		}
		else
		{
			DeactivateNow();
		}
	}
	
	/// <summary>
	/// Raises the on collision enter event.
	/// </summary>
	/// <param name="collider">Collider.</param>
	protected void OnTriggerEnter(Collider collider)
	{
		if (collider.tag == "Player" && IsActivated)
		{
			StartCoroutine(MovePlayerToEndPosition());
		}
	}

	#endregion
}
