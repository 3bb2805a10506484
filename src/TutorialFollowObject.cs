/*
 * Moves this object toward the target's x and y on each physics step while keeping its own z.
 */
using UnityEngine;

public class TutorialFollowObject : MonoBehaviour
{
	// ==================================================
	// Variables
	// ==================================================

	// --------------------------------------------------
	// Inspector
	// --------------------------------------------------
	public Transform _objectToFollow;
	public float _speed = 15f;

	// --------------------------------------------------
	// Private Variables
	// --------------------------------------------------
	Transform _trans;

	// ==================================================
	// Tree
	// ==================================================

	// --------------------------------------------------
	// Unity
	// --------------------------------------------------
	void OnEnable()
	{
		_trans = gameObject.transform;
	}

	void FixedUpdate()
	{
		// Inside FixedUpdate, deltaTime is the fixed step, so t = 15 × 0.02 = 0.3 per step; Slerp
		// clamps t to 1, so larger products land exactly on the target point.
		transform.position = Vector3.Slerp (_trans.position, new Vector3(_objectToFollow.position.x, _objectToFollow.position.y, _trans.position.z), _speed * Time.deltaTime);
	}
} // class TutorialFollowObject
