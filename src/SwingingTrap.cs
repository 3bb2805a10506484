/*
 * Drives a hinge-jointed trap that swings back and forth between two angle limits. Activate checks
 * the limits, applies them to the joint and starts a motor turning in the negative direction.
 * FixedUpdate then reverses the motor whenever the hinge angle gets within 5 degrees of either
 * limit. Deactivation either stops and freezes the trap at once, or runs a coroutine that lets the
 * motor carry it to the chosen limit before freezing it. Contacts reported by a child OnCollider
 * on the masked layers pause the motor until the contact ends.
 */
using UnityEngine;
using System.Collections;

public class SwingingTrap : ActivatableObject {

	public enum StopPosition {
		UpperLimit,
		LowerLimit
	}
	
	public HingeJoint _trapHingeJoint;
    public Rigidbody _trapRigidbody;
	public int _lowerLimit = -70;
	public int _upperLimit = 70;
	public int _targetVelocity = 150;
	public int _force = 50;
	public bool _setPositionOnDeactivate = true;
	public LayerMask _collideWith = ~0;
	public StopPosition _stopPosition;

	SoundEffectManager _sfx;
    private OnCollider _onCollision;
	JointMotor _motor = new JointMotor();

	/// <summary>
	/// Leaves the trap inactive and only warns when the upper limit is below the lower one. When
	/// _upperLimit is 360 or more, no limits are applied and FixedUpdate never reverses, so the
	/// motor keeps turning one way.
	/// </summary>
	public override void Activate() {	
		if(ErrorChecks().Length != 0) {
			Debug.LogWarning(ErrorChecks());
			return;
		}
		
		IsActivated = true;
		// A return to the stop position still under way would freeze the trap again.
		StopAllCoroutines();
		// A kinematic body ignores the joint motor; a deactivation froze it.
		_trapRigidbody.isKinematic = false;

		if(_upperLimit < 360) 
			SetHingeJointLimits();
		
		SetJointMotor();
		
		if(_autoDeactivate)
			Deactivate();
	}
	
	string ErrorChecks() {
		if(_upperLimit < _lowerLimit)
			return string.Format("Upper limit cannot be lower than the lower limit in game object {0}!!", gameObject.name);
			
		return string.Empty;
	}
	
	void SetHingeJointLimits() {
		_trapHingeJoint.useLimits = true;
		JointLimits limits = new JointLimits();		
		limits.min = _lowerLimit;
		limits.max = _upperLimit;	
		limits.minBounce = 0;	
		limits.maxBounce = 0;
		_trapHingeJoint.limits = limits;
	}

	void SetJointMotor() {
		_trapHingeJoint.useMotor = true;
		// The negative target velocity means every activation starts by swinging toward the lower
		// limit.
		_motor.targetVelocity = -_targetVelocity;
		_motor.force = _force;
		_motor.freeSpin = true;
		_trapHingeJoint.motor = _motor;
	}

	protected override void DeactivateNow() {
		// The coroutine leaves IsActivated true until the trap reaches its stop angle, so
		// FixedUpdate keeps reversing the motor along the way.
		if(_setPositionOnDeactivate)
			StartCoroutine(BackToStartingPosition());
		else {
			IsActivated = false;
			_trapHingeJoint.useMotor = false;
			_trapHingeJoint.useLimits = false;
            _trapRigidbody.useGravity = false;
		    _trapRigidbody.isKinematic = true;
		}
	}

	IEnumerator BackToStartingPosition() {
		if(!_trapHingeJoint.useMotor)
			SetJointMotor();
		
		if(!_trapHingeJoint.useLimits)
			SetHingeJointLimits();

		int angleToRotateTo;
		switch(_stopPosition) {
			case StopPosition.UpperLimit:
				angleToRotateTo = _upperLimit;
				// The motor starts toward the lower limit; turn it toward the upper one.
				_motor.targetVelocity = _targetVelocity;
				_trapHingeJoint.motor = _motor;
				break;
			case StopPosition.LowerLimit:
				angleToRotateTo = _lowerLimit;
				break;
			default:
				angleToRotateTo = _lowerLimit;
				break;
		}

		// Waits one physics step at a time until the angle is within 5 degrees of the target. For
		// example, with a LowerLimit stop and _lowerLimit -70, the loop ends once the angle is
		// between -75 and -65.
		while(_trapHingeJoint.angle > angleToRotateTo + 5 || _trapHingeJoint.angle < angleToRotateTo - 5)
			yield return new WaitForFixedUpdate();

		IsActivated = false;
		_trapHingeJoint.useMotor = false;
		_trapRigidbody.useGravity = false;
		_trapRigidbody.isKinematic = true;
	}

    protected void Awake() {
        _sfx = GetComponent<SoundEffectManager>();
        _onCollision = GetComponentInChildren<OnCollider>();
    }

	protected void OnEnable() {
        if(ErrorChecks().Length != 0)
			Debug.LogError(ErrorChecks());

        // Needs Awake to have found an OnCollider in the children, because the collision handlers
        // are attached here.
        _onCollision.OnEnter = OnCollisionEnter;
        _onCollision.OnExit = OnCollisionExit;

		if(IsActivated)
			Activate();
		else 
			DeactivateNow();
	}

	protected void FixedUpdate() {
		if(IsActivated && _upperLimit < 360) {
			// With _upperLimit 70 and an angle of 66, the gap is 4, so the motor turns back toward
			// the lower limit.
			if(_upperLimit - _trapHingeJoint.angle < 5) {
				_motor.targetVelocity = -_targetVelocity;
				_trapHingeJoint.motor = _motor;
			}
			else if(_trapHingeJoint.angle < _lowerLimit + 5) {
				_motor.targetVelocity = _targetVelocity;
				_trapHingeJoint.motor = _motor;		
			}
			else
				if(_sfx != null)
					_sfx.Play();
					
		}
	}

	void OnCollisionEnter(Collision collision) {
		int collisionLayermask = 1 << collision.gameObject.layer;

		// A mask of -1 (~0) accepts every layer; otherwise the object's layer bit must be set in
		// the mask.
		if((int)_collideWith == -1 || (collisionLayermask & (int)_collideWith) != 0)
			_trapHingeJoint.useMotor = false;
	}

	void OnCollisionExit(Collision collision) {
		int collisionLayermask = 1 << collision.gameObject.layer;
		
		if((int)_collideWith == -1 || (collisionLayermask & (int)_collideWith) != 0)
			_trapHingeJoint.useMotor = true;
	}
}
