/*
 * A shot bandage (layer "Bandages"): a line from the player's bandage point to its end point. Once
 * anchored, the end point stays on the spot it hit and moves with that object; the joint holding on
 * goes with the bandage. Its collider and HitObject (on the end in the prefab) meet what it hits:
 * both sides get the collision, so enemies are hurt and objects learn a bandage struck them.
 */
using UnityEngine;

public class Bandage : MonoBehaviour
{
	public Transform _endPoint;

	private Transform _startPoint;
	private Transform _anchorTrans;
	private Vector3 _localAnchor;
	private Joint _joint;
	private LineRenderer _lineRenderer;

	/// <summary>
	/// The end of the bandage, on the anchor once attached.
	/// </summary>
	public Transform EndPoint { get { return _endPoint; } }

	/// <summary>
	/// The object the bandage is stuck to, or null while it is not anchored.
	/// </summary>
	public GameObject AttachedTo { get; private set; }

	public void Shoot(Transform startPoint)
	{
		_startPoint = startPoint;
		UpdateLine();
	}

	public void Attach(Collider attachTo, Joint joint)
	{
		AttachedTo = attachTo.gameObject;
		_anchorTrans = attachTo.transform;
		_localAnchor = _anchorTrans.InverseTransformPoint(_endPoint.position);
		_joint = joint;
		HitOn(attachTo);
	}

	/// <summary>
	/// Sends the impact of the bandage's end on a collider to both sides.
	/// </summary>
	public void HitOn(Collider other)
	{
		UpdateLine();

		Collider own = GetComponentInChildren<Collider>();
		if (own == null)
		{
			return;
		}

		Vector3 point = _endPoint.position;
		other.gameObject.SendMessage("OnCollisionEnter", new Collision(own, new ContactPoint { point = point, thisCollider = other, otherCollider = own }), SendMessageOptions.DontRequireReceiver);
		own.gameObject.SendMessage("OnCollisionEnter", new Collision(other, new ContactPoint { point = point, thisCollider = own, otherCollider = other }), SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Lets go: removes the joint and the bandage.
	/// </summary>
	public void Release()
	{
		if (_joint != null)
		{
			Destroy(_joint);
		}

		AttachedTo = null;
		Destroy(gameObject);
	}

	private void UpdateLine()
	{
		if (_lineRenderer != null && _startPoint != null)
		{
			_lineRenderer.SetPosition(0, _startPoint.position);
			_lineRenderer.SetPosition(1, _endPoint.position);
		}
	}

	protected void Awake()
	{
		if (_endPoint == null)
		{
			_endPoint = transform;
		}

		_lineRenderer = GetComponent<LineRenderer>();
	}

	protected void LateUpdate()
	{
		if (_anchorTrans != null)
		{
			_endPoint.position = _anchorTrans.TransformPoint(_localAnchor);
		}

		UpdateLine();
	}
}
