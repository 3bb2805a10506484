/*
 * Moves a grounded enemy rigidbody around a looping list of waypoints and turns it toward the
 * current one. It pauses whenever a child EnemyFollowPlayer is chasing the player or
 * MoveOnPath(false) has been called.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class EnemyFollowPath : MonoBehaviour
{
	private const float ROTATION_SPEED = 10;
	
	public List<Transform> _pathPoints;
	private Transform _trans;
	private Rigidbody _rigidBody;
	private EnemyFollowPlayer _followPlayer;
	private int _movingToPoint;
	private bool _hasFollowPlayerComponenet;
	
	public float _movingSpeed = 5;
	public bool IsMoving { get; private set; }
	
	public void MoveOnPath(bool move)
	{
		IsMoving = move;
	}
	
	protected void Awake()
	{
		_trans = transform;
		_rigidBody = rigidbody;
		_followPlayer = GetComponentInChildren<EnemyFollowPlayer>();
	}
	
	protected void OnEnable()
	{
		if(_followPlayer != null)
		{
			_hasFollowPlayerComponenet = true;
		}
		
		// With no waypoints, FixedUpdate would index an empty list, so movement stays off.
		if(_pathPoints.Count == 0)
		{
			Debug.LogWarning(string.Format("Enemy {" + 
									"0} does not have any path set. He will never move!", gameObject.name));
			IsMoving = false;
			return;
		}
		IsMoving = true;
	}
	
	
	protected void FixedUpdate()
	{
		if((_hasFollowPlayerComponenet && _followPlayer.IsFollowing) ||
			!IsMoving || !_rigidBody.IsGrounded())
		{
			return;
		}
		
		Vector3 heading = _pathPoints[_movingToPoint].position - _rigidBody.position;
		heading.Normalize();
		// Lerp clamps t to 1, so each step moves at most one unit. At speed 5 and a 0.02 s step, t
		// is 0.1, so the enemy advances 0.1 units, about 5 units per second.
		_rigidBody.MovePosition(Vector3.Lerp(_rigidBody.position, _rigidBody.position + heading, _movingSpeed * Time.deltaTime));
		EnemyLookAt(_pathPoints[_movingToPoint].position);
		
		// Within 2 units the next waypoint is taken; with three points the index runs 0, 1, 2, 0.
		if(Vector3.Distance(_rigidBody.position, _pathPoints[_movingToPoint].position) < 2)
		{
			_movingToPoint++;
			if(_movingToPoint == _pathPoints.Count)
			{
				_movingToPoint = 0;
			}
		}
	}
	
	private void EnemyLookAt(Vector3 point)
	{
		// relative keeps only the x offset, so Atan2 gives 0 degrees when the point lies at
		// greater x and 180 when it lies at smaller x, leaving the enemy two facings.
		Vector3 relative = new Vector3(point.x, _trans.position.y, _trans.position.z) - _trans.position;
		float angle = Mathf.Atan2(relative.y, relative.x) * Mathf.Rad2Deg;
 		Quaternion target = Quaternion.AngleAxis(angle, Vector3.up);
		
		_trans.rotation = Quaternion.Slerp(_trans.rotation, target, ROTATION_SPEED * Time.deltaTime);
	}
}
