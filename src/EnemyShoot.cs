/*
 * Fires shots at the player while the player is inside the enemy's trigger, holding the enemy
 * still during each volley. OnTriggerEnter and OnTriggerExit set IsShooting, and FixedUpdate
 * clears it when the bounds stop overlapping. A single ShootCoroutine loop fires every
 * _shotRateSeconds while both IsShooting and AutoShootAllowed hold. Each Shoot spawns a shot,
 * moves it toward the player with its own coroutine and destroys it after _shotLastsFor seconds.
 */
using UnityEngine;
using System.Collections;

public class EnemyShoot : MonoBehaviour 
{
	private const float THRESHOLD_ANGLE = 175f;
	private const float ROTATION_SPEED = 10f;

	public System.Action OnShot;
	
	public GameObject _shotPrefab;
	public Transform _shootPoint;
	public float _shotRateSeconds = 0.5f;
	public float _shotSpeed = 5;
	public float _shotLastsFor = 5;
	public bool _shotFollowPlayer = false;
	
	private Transform _trans;
	private Rigidbody _rigidBody;
	private Transform _playerTrans;
	private EnemyFollowPath _enemyFollowPath;
	private EnemyFollowPlayer _enemyFollowPlayer;
	private Collider _objectBeingShotAt;
	/// <summary>
	/// Guards ShootCoroutine so repeated AutomaticShoot(true) calls, such as the one from
	/// EnemyHitPoints.Respawn, do not start a second firing loop.
	/// </summary>
	private bool _autoShotRunning;
	
	public bool IsShooting {
		get; private set;
	}
	
	public bool AutoShootAllowed {
		get; private set;
	}
	
	public void AutomaticShoot(bool shoot)
	{
		AutoShootAllowed = shoot;
		if(AutoShootAllowed)
		{
			StartCoroutine(ShootCoroutine());
		}
	}
	
	public void Shoot()
	{
		Transform currentShot = (Instantiate(_shotPrefab, _shootPoint.position, _shootPoint.localRotation) as GameObject).transform;
		// Keeps the new shot from colliding with the enemy that fired it.
		Physics.IgnoreCollision(currentShot.collider, _rigidBody.collider);
		if(_shotFollowPlayer)
		{
			StartCoroutine(ShotFollowPlayer(currentShot));
		}
		else
		{
			StartCoroutine(ShotStraight(currentShot));
		}
		
		if(OnShot != null)
		{
			OnShot();
		}
		
		Destroy(currentShot.gameObject, _shotLastsFor);
	}
	
	private IEnumerator ShootCoroutine()
	{
		if(_autoShotRunning)
		{
			yield break;
		}
		
		_autoShotRunning = true;
		bool movementEnabled = true;
		while(enabled && AutoShootAllowed)
		{
			// FacePlayer snaps toward the player and movement is switched off before each shot, so
			// the enemy stands still while firing.
			while(IsShooting && AutoShootAllowed)
			{
				FacePlayer();
				movementEnabled = false;
				EnableEnemyMovement(movementEnabled);
				
				Shoot();
				yield return new WaitForSeconds(_shotRateSeconds);
			}
			
			// Movement returns once per volley, and only while shooting is still allowed; after
			// AutomaticShoot(false), it stays as the caller left it.
			if(!movementEnabled && AutoShootAllowed)
			{
				movementEnabled = true;
				EnableEnemyMovement(movementEnabled);
			}
			yield return new WaitForFixedUpdate();
		}
		
		_autoShotRunning = false;
	}
	
	private void EnableEnemyMovement(bool enable)
	{
		if(_enemyFollowPath != null)
		{
			_enemyFollowPath.MoveOnPath(enable);
		}
		
		if(_enemyFollowPlayer != null)
		{
			_enemyFollowPlayer.FollowPlayer(enable);
		}
	}
	
	private IEnumerator ShotFollowPlayer(Transform shotTrans)
	{
		HitObject hitObject = shotTrans.GetComponent<HitObject>();
		hitObject.ShootPoint = _shootPoint;
		// The Transform compares equal to null once Destroy removes the shot, which ends the loop.
		while(shotTrans != null && !hitObject.HasHit)
		{
			// Lerp moves the shot a fraction of the remaining distance each frame. At speed 5 and
			// a 0.016 s frame, t is 0.08, so a shot 10 units away moves 0.8 units and slows as it
			// closes in.
			shotTrans.position = Vector3.Lerp(shotTrans.position, _playerTrans.position, _shotSpeed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
	}
	
	private IEnumerator ShotStraight(Transform shotTrans)
	{
		HitObject hitObject = shotTrans.GetComponent<HitObject>();
		hitObject.ShootPoint = _shootPoint;
		// Captured once, so this shot heads for where the player stood when it was fired.
		Vector3 playerPosAtShoot = _playerTrans.position;
		while(shotTrans != null && !hitObject.HasHit)
		{
			shotTrans.position = Vector3.Lerp(shotTrans.position, playerPosAtShoot, _shotSpeed * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void FacePlayer()
	{
		// Gives the same 0 or 180 degree facing as the other enemy scripts, but applies it at once
		// without Slerp.
		Vector3 relative = new Vector3(_playerTrans.position.x, _rigidBody.position.y, _rigidBody.position.z) - _rigidBody.position;
		float angle = Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg;
 		_rigidBody.rotation = Quaternion.AngleAxis(angle, Vector3.up);
	}
	
	protected void Awake()
	{
		_trans = transform;
		// When this object lacks a rigidbody, _trans moves up to the parent, and the follow
		// components are then searched from there.
		_rigidBody = _trans.rigidbody;
		if(_rigidBody == null)
		{
			_trans = _trans.parent;
			_rigidBody = _trans.rigidbody;
			if(_rigidBody == null)
			{
				Debug.LogError(string.Format("Enemy {0}'s Enemy Follow Player cannot find a valid Rigid Body. " + 
									"A RigidBody must be present in the current Gameobject, or a parent GameObject. Disabling Enemy", 
									gameObject.name));
				enabled = false;
			}
		}
		
		_playerTrans = GameManager.Instance.Player.transform;
		_enemyFollowPath = _trans.GetComponentInChildren<EnemyFollowPath>();
		_enemyFollowPlayer = _trans.GetComponentInChildren<EnemyFollowPlayer>();
	}
	
	protected void OnEnable()
	{
		if(_shotPrefab == null)
		{
			Debug.LogError(string.Format("You need to set a Shot Prefab for enemy {0}. Disabling componenent...", 
										gameObject.name));
			Destroy(this);
		}
		
		if(_shootPoint == null)
		{
			Debug.LogError(string.Format("You need to set a Shoot Point for enemy {0}. Disabling componenent...", 
										gameObject.name));
			Destroy(this);
		}
		
		// A rate of exactly zero disables automatic fire, so AutomaticShoot then starts nothing.
		if(_shotRateSeconds == 0)
		{
			AutoShootAllowed = false;
		}
		else
		{
			AutoShootAllowed = true;
		}
		
		AutomaticShoot(AutoShootAllowed);
	}
	
	protected void OnDisable()
	{
		_autoShotRunning = false;
	}
	
	protected void OnTriggerEnter(Collider collider)
	{
		// Entering while auto fire is off is ignored, and with no OnTriggerStay, that player is
		// only targeted after re-entering.
		if(collider.gameObject.layer == LayerMask.NameToLayer("Player") && AutoShootAllowed)
		{
			IsShooting = true;
			_objectBeingShotAt = collider;
		}
	}

	protected void OnTriggerExit(Collider collider)
	{
		if(collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			IsShooting = false;
			_objectBeingShotAt = null;
		}
	}
	
	protected void FixedUpdate()
	{
		if(_objectBeingShotAt != null)
		{
			if(!_objectBeingShotAt.bounds.Intersects(collider.bounds))
			{
				IsShooting = false;
				_objectBeingShotAt = null;
			}
		}
	}
}
