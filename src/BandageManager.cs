/*
 * Shoots the player's bandages and keeps the ones that hold on. A bandage flies from the player's
 * "BandagePoint" towards the target for at most _bandageLength; where it hits a collider on the
 * layers it may stick to, it anchors and a spring joint holds the player there. A bandage that
 * anchors on the "PickUpObjects" layer carries that object instead (the PickupBandage) and tells the
 * PickUpButton. Enemies and traps are hit but not held. Disabling the component stops shooting.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BandageManager : MonoBehaviour
{
	private const string BANDAGE_POINT = "BandagePoint";
	private const float MISSED_BANDAGE_LIFETIME = 0.2f;

	public GameObject _bandagePrefab;
	public float _bandageLength = 15;
	public int _maxBandages = 2;
	public LayerMask _attachTo = -1;

	public Action<Bandage> OnBandageShot;
	public Action<Bandage> OnBandageAttached;

	private Transform _bandagePoint;
	private List<Bandage> _attachedBandages = new List<Bandage>();

	/// <summary>
	/// The bandage carrying a picked up object, or null.
	/// </summary>
	public Bandage PickupBandage { get; private set; }
	public bool HasPickupBandage { get { return PickupBandage != null; } }

	/// <summary>
	/// True when as many bandages are anchored as the player can hold.
	/// </summary>
	public bool MaxBandagesAttached { get { return GetAttachedBandages().Length >= _maxBandages; } }

	/// <summary>
	/// The anchored bandages, oldest first (the pickup bandage is not among them).
	/// </summary>
	public Bandage[] GetAttachedBandages()
	{
		_attachedBandages.RemoveAll(b => b == null);
		return _attachedBandages.ToArray();
	}

	/// <summary>
	/// Shoots a bandage from the player towards a world point.
	/// </summary>
	public void ShootBandage(Vector3 target)
	{
		if (!enabled || _bandagePrefab == null)
		{
			return;
		}

		Vector3 origin = _bandagePoint.position;
		Vector3 direction = target - origin;
		direction.Normalize();

		Bandage bandage = (Instantiate(_bandagePrefab, origin, Quaternion.identity) as GameObject).GetComponent<Bandage>();
		bandage.Shoot(_bandagePoint);

		if (OnBandageShot != null)
		{
			OnBandageShot(bandage);
		}

		// The nearest solid collider on the way, leaving out the player, the bandages and the level areas
		int ignore = LayerMask.GetMask("Player", "Bandages", "BandageIgnoreAll", "IgnoreAllCollisions", "LevelAreas", "UI");
		RaycastHit[] hits = Physics.RaycastAll(new Ray(origin, direction), _bandageLength, _attachTo & ~ignore);
		int nearest = Array.FindIndex(hits, h => !h.collider.isTrigger);
		if (nearest < 0)
		{
			bandage.EndPoint.position = origin + direction * _bandageLength;
			Destroy(bandage.gameObject, MISSED_BANDAGE_LIFETIME);
			return;
		}

		RaycastHit hit = hits[nearest];
		int layer = hit.collider.gameObject.layer;
		bandage.EndPoint.position = hit.point;

		if (layer == LayerMask.NameToLayer("Enemies") || layer == LayerMask.NameToLayer("Traps"))
		{
			bandage.HitOn(hit.collider);
			Destroy(bandage.gameObject, MISSED_BANDAGE_LIFETIME);
		}
		else if (layer == LayerMask.NameToLayer("PickUpObjects"))
		{
			Attach(bandage, hit, true);
		}
		else
		{
			Attach(bandage, hit, false);
		}
	}

	private void Attach(Bandage bandage, RaycastHit hit, bool pickUp)
	{
		SpringJoint joint;
		if (pickUp)
		{
			if (PickupBandage != null)
			{
				Detach(PickupBandage);
			}

			// The picked up object hangs on the player's bandage point
			joint = hit.collider.gameObject.AddComponent<SpringJoint>();
			joint.connectedBody = rigidbody;
			joint.connectedAnchor = _bandagePoint.localPosition;
			PickupBandage = bandage;
		}
		else
		{
			if (MaxBandagesAttached)
			{
				Detach(_attachedBandages[0]);
			}

			// The player hangs on the anchor, in the anchor's body space when it has one
			joint = gameObject.AddComponent<SpringJoint>();
			joint.connectedBody = hit.rigidbody;
			joint.connectedAnchor = hit.rigidbody != null ? hit.rigidbody.transform.InverseTransformPoint(hit.point) : hit.point;
			_attachedBandages.Add(bandage);
		}

		joint.autoConfigureConnectedAnchor = false;
		joint.minDistance = 0;
		joint.maxDistance = Vector3.Distance(_bandagePoint.position, hit.point);

		bandage.Attach(hit.collider, joint);

		if (pickUp)
		{
			PickUpButton pickUpButton = FindObjectOfType<PickUpButton>();
			if (pickUpButton != null)
			{
				pickUpButton.SendMessage("OnBandagePickup", bandage);
			}
		}

		if (OnBandageAttached != null)
		{
			OnBandageAttached(bandage);
		}
	}

	/// <summary>
	/// Releases one bandage, anchored or carrying.
	/// </summary>
	public void Detach(Bandage bandage)
	{
		if (bandage == null)
		{
			return;
		}

		_attachedBandages.Remove(bandage);
		if (bandage == PickupBandage)
		{
			PickupBandage = null;
		}

		bandage.Release();
	}

	/// <summary>
	/// Releases every bandage, the carrying one included.
	/// </summary>
	public void DetachAll()
	{
		foreach (Bandage bandage in GetAttachedBandages())
		{
			Detach(bandage);
		}

		Detach(PickupBandage);
	}

	protected void Awake()
	{
		_bandagePoint = transform.FindChild(BANDAGE_POINT);
		if (_bandagePoint == null)
		{
			_bandagePoint = transform;
		}
	}
}
