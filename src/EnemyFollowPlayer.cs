/*
 * Makes an enemy chase the player while the player is inside its trigger collider and the enemy is
 * on the ground. The chase can halt for _pauseTime seconds after the HitObject reports hitting the
 * player. Trigger callbacks set _isFollowingPlayer, and FixedUpdate checks it against collider
 * bounds before moving the rigidbody. FollowingAllowed gates the whole chase, and EnemyHitPoints
 * and EnemyShoot also toggle it through FollowPlayer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class EnemyFollowPlayer : MonoBehaviour 
{
	private const float ROTATION_SPEED = 10;
	
	private Rigidbody _rigidBody;
	private Transform _playerTrans;
	private bool _isFollowingPlayer;
	private HitObject _hitObject;
	private Collider _triggerCollider;
	
	public float _followSpeed = 5;
	public bool _pauseOnHitPlayer = true;
	public float _pauseTime = 1;
	private bool _followsPlayer = true;
	
	/// <summary>
	/// True only when the player is in range and following has not been switched off, for example
	/// by PauseFollowPlayer or by EnemyShoot while it fires.
	/// </summary>
	public bool IsFollowing {
		get {
			return _isFollowingPlayer && FollowingAllowed;
		}
	}
	
	public bool FollowingAllowed {
		get {
			return _followsPlayer;
		}
		private set {
			_followsPlayer = value;
		}
	}
	
	public void FollowPlayer(bool follows)
	{
		FollowingAllowed = follows;
	}
	
	/// <summary>
	/// Each hit starts its own copy, so when hits overlap within _pauseTime, the first copy to
	/// finish turns following back on.
	/// </summary>
	private IEnumerator PauseFollowPlayer()
	{
		FollowPlayer(false);
		yield return new WaitForSeconds(_pauseTime);
		FollowPlayer(true);
	}
	
	protected void Awake()
	{
		// The rigidbody may sit on this object or on a parent, as with a trigger child of the
		// enemy body.
		_rigidBody = transform.rigidbody;
		if(_rigidBody == null)
		{
			_rigidBody = transform.GetComponentInParent<Rigidbody>();
			if(_rigidBody == null)
			{
				Debug.LogError(string.Format("Enemy {0}'s Enemy Follow Player cannot find a valid Rigid Body. " + 
									"A RigidBody must be present in the current Gameobject, or a parent GameObject. Disabling Enemy", 
									gameObject.name));
				enabled = false;
			}
		}
		
		_playerTrans = GameManager.Instance.Player.transform;
		
		// Picks the first trigger collider found on this object or its children; FixedUpdate
		// measures range with its bounds.
		foreach(Collider col in GetComponentsInChildren<Collider>())
		{
			if(col.isTrigger)
			{
				_triggerCollider = col;
				break;
			}
		}
		
		_hitObject = GetComponent<HitObject>();
		if(_hitObject == null)
		{
			_hitObject = GetComponentInParent<HitObject>();
			if(_hitObject == null)
			{
				Debug.LogError(string.Format("Enemy {0}'s Enemy Follow Player cannot find a valid Hit Object. A HitObject " + 
									"must be present in the current Gameobject, or a parent GameObject. Disabling Enemy", 
									gameObject.name));
				enabled = false;
			}
		}
	}
	
	protected void OnEnable()
	{
		List<SphereCollider> sphereCols = new List<SphereCollider>(GetComponentsInChildren<SphereCollider>());
		if(sphereCols.Find(sc => sc.isTrigger) == null)
		{
			Debug.LogError(string.Format("You need a Sphere Collider which is set to Trigger on enemy {0}. Disabling component...", 
										gameObject.name));
			enabled = false;
		}
		
		if(!_pauseOnHitPlayer)
		{
			return;
		}
				
		// A non-positive pause time turns pausing off rather than pausing for zero seconds.
		if(_pauseOnHitPlayer && _pauseTime <= 0)
		{
			_pauseTime = 0;
			_pauseOnHitPlayer = false;
			return;
		}
		
		if(_hitObject == null)
		{
			Debug.LogWarning(string.Format("You need a Hit Object on enemy {0} when " + 
										"_pauseOnHitPlayer == true. Disabling _pauseOnHitPlayer...", 
										gameObject.name));
			_pauseOnHitPlayer = false;
			return;
		}
		_hitObject.OnHitPlayer += OnHitPlayer;
	}
	
	protected void OnDisable()
	{
		if(_hitObject != null)
		{
			_hitObject.OnHitPlayer -= OnHitPlayer;
		}
	}
	
	protected void FixedUpdate()
	{
		// Bounds overlap acts as a second range test besides OnTriggerExit and clears following as
		// soon as the boxes separate.
		if(!_triggerCollider.bounds.Intersects(_playerTrans.collider.bounds))
		{
			_isFollowingPlayer = false;
			return;
		}
		// Stops within 2 units of the player so the enemy does not push into it.
		if(IsFollowing && _rigidBody.IsGrounded() && Vector3.Distance(_rigidBody.position, _playerTrans.position) > 2)
		{
			Vector3 heading = _playerTrans.position - _rigidBody.position;
			heading.Normalize();
			_rigidBody.MovePosition(Vector3.Lerp(_rigidBody.position, _rigidBody.position + heading, _followSpeed * Time.deltaTime));
			EnemyLookAt();
		}
	}
	
	private void EnemyLookAt()
	{
		Vector3 relative = new Vector3(_playerTrans.position.x, _rigidBody.position.y, _rigidBody.position.z) - _rigidBody.position;
		float angle = Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg;
 		Quaternion target = Quaternion.AngleAxis(angle, Vector3.up);
		
		_rigidBody.rotation = Quaternion.Slerp(_rigidBody.rotation, target, ROTATION_SPEED * Time.deltaTime);
	}
	
	protected void OnTriggerEnter(Collider collider)
	{
		if(!enabled)
		{
			return;
		}
		
		if(!_followsPlayer)
		{
			return;
		}
		
		if(collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			_isFollowingPlayer = true;
		}
	}
	
	protected void OnTriggerStay(Collider collider)
	{
		if(!enabled)
		{
			return;
		}
		
		// OnTriggerEnter ignores a player who enters while following is switched off; this picks
		// that player up once following is allowed again.
		if(IsFollowing || !_followsPlayer)
		{
			// We are already following the player, or we are not allowed to, 
			// no need to run the code below.
			return;
		}
		
		if(collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			_isFollowingPlayer = true;
		}
	}
	
	protected void OnTriggerExit(Collider collider)
	{
		if(collider.gameObject.layer == LayerMask.NameToLayer("Player"))
		{
			_isFollowingPlayer = false;
		}
	}
	
	protected void OnHitPlayer(HitObject hitObject, PlayerHitPoints hitPoints)
	{
		StartCoroutine(PauseFollowPlayer());
	}
}
