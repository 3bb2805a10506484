using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles all the logic for the gravity well in the level.
/// </summary>
public class GravityWell : ActivatableObject 
{
	#region	Editor Fields

	/// <summary>
	/// The force.
	/// </summary>
	public float _force = 5f;

	/// <summary>
	/// The drag increase.
	/// </summary>
	public float _dragIncrease = 5f;

	/// <summary>
	/// Indicates which Layers this will be active for
	/// </summary>
	public LayerMask _activeOn = -1;

	#endregion

	#region Private Fields

	/// <summary>
	/// The objects in gravity well.
	/// </summary>
	private List<Rigidbody> _objectsInGravityWell = null;
	
	/// <summary>
	/// The objects to remove.
	/// </summary>
	private List<Rigidbody> _objectsToRemove = null;

	/// <summary>
	/// The gravity well's transform.
	/// </summary>
	private Transform _trans = null;

	/// <summary>
	/// The well's up vector.
	/// </summary>
	private Vector3 _localUp = Vector3.zero;

	/// <summary>
	/// The well's particle effect.
	/// </summary>
	private ParticleSystem _wellParticles = null;

	/// <summary>
	/// Sound effects for the gravity well.
	/// </summary>
	private SoundEffectsManager _soundEffectsMan = null;

	#endregion

	#region Public Functions

	/// <summary>
	/// Activate this gravity well.
	/// </summary>
	public override void Activate()
	{
		IsActivated = true;

		foreach (Rigidbody rb in _objectsInGravityWell)
		{
			AddWellEffect(rb);
		}
		
		_wellParticles.Play(true);
		_soundEffectsMan.Play();

		if (_autoDeactivate)
		{
			Deactivate();
		}
	}

	/// <summary>
	/// Deactivates this gravity well immediately.
	/// </summary>
	protected override void DeactivateNow()
	{
		IsActivated = false;

		foreach (Rigidbody rb in _objectsInGravityWell)
		{
			RemoveWellEffect(rb);
		}

		_wellParticles.Stop(true);
		_soundEffectsMan.Stop();
	}

	/// <summary>
	/// Adds the effect of the gravity well to the rigidbody.
	/// </summary>
	/// <param name="rb">The Rigidbody requesting the use of the gravity well.</param>
	private void AddWellEffect(Rigidbody rb)
	{
		rb.drag += _dragIncrease;
		rb.useGravity = false;
	}

	/// <summary>
	/// Removes the effect of the gravity well on the rigidbody.
	/// </summary>
	/// <param name="rb">The Rigidbody requesting the removal of the gravity well.</param>
	private void RemoveWellEffect(Rigidbody rb)
	{
		rb.drag -= _dragIncrease;
		rb.useGravity = true;
	}

	#endregion

	#region Unity Functions

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected void Awake()
	{
		_objectsInGravityWell = new List<Rigidbody>();
		_objectsToRemove = new List<Rigidbody>();

		_trans = transform;
		_localUp = _trans.TransformDirection(Vector3.up);
		_wellParticles = GetComponentInChildren<ParticleSystem>();
		_soundEffectsMan = GetComponent<SoundEffectsManager>();
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected void OnEnable()
	{
		// Setup the particles
		_wellParticles.startSpeed = _force / 10.0f;
		if (Mathf.Approximately(Mathf.Abs(_localUp.x), 1.0f))
		{
			_wellParticles.startLifetime = this.collider.bounds.size.x / _wellParticles.startSpeed;
		}
		else
		{
			_wellParticles.startLifetime = this.collider.bounds.size.y / _wellParticles.startSpeed;
		}
		
		_wellParticles.emissionRate = _wellParticles.startSpeed * 10.0f;
		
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
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="other">Other.</param>
	protected void OnTriggerEnter(Collider other)
	{
		int layerMask = 1 << other.gameObject.layer;
		if ((_activeOn == -1 || (layerMask & _activeOn) != 0) && other.rigidbody != null && !other.isTrigger)
		{
			if (_objectsInGravityWell.Find(rb => rb == other.rigidbody) != null)
			{
				return;
			}

			_objectsInGravityWell.Add(other.rigidbody);
			if (IsActivated)
			{
				AddWellEffect(other.rigidbody);
			}
		}
	}

	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="other">Other.</param>
	protected void OnTriggerExit(Collider other)
	{
		int layerMask = 1 << other.gameObject.layer;
		if ((_activeOn == -1 || (layerMask & _activeOn) != 0) && other.rigidbody != null && !other.isTrigger)
		{
			if (_objectsInGravityWell.Find(rb => rb == other.rigidbody) == null)
			{
				return;
			}

			_objectsInGravityWell.Remove(other.rigidbody);
			if (IsActivated)
			{
				RemoveWellEffect(other.rigidbody);
			}
		}
	}

	/// <summary>
	/// Fixed Update to help with changes to the bounds.
	/// </summary>
	protected void FixedUpdate()
	{
		if (_objectsInGravityWell.Count > 0 && IsActivated)
		{
			foreach (Rigidbody rb in _objectsInGravityWell)
			{
				if (rb == null)
				{
					_objectsToRemove.Add(rb);
					continue;
				}

				if (!rb.collider.bounds.Intersects(this.collider.bounds))
				{
					_objectsToRemove.Add(rb);
					continue;
				}

				// Move this object towards the center
				Vector3 objectInverse = _trans.InverseTransformPoint(rb.position);
				Vector3 target = new Vector3(0, objectInverse.y, 0);
				target = _trans.TransformPoint(target);

				Vector3 direction = target - rb.position;
				direction.Normalize();

				rb.MovePosition(Vector3.Lerp(rb.position, rb.position + direction, Time.deltaTime));
				if (rb.velocity.magnitude < (_force / 2f))
				{
					// We're going without insane speed, but make sure we're gaining a bit of height.
					rb.AddForce(_localUp * _force, ForceMode.Force);
				}
			}

			// Make sure there's no more objects to wait on.
			if (_objectsToRemove.Count > 0)
			{
				foreach (Rigidbody rb in _objectsToRemove)
				{
					_objectsInGravityWell.Remove(rb);
					if (rb != null)
					{
						RemoveWellEffect(rb);
					}
				}

				_objectsToRemove.Clear();
			}
		}
	}

	#endregion
}
