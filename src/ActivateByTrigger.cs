using System;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(ActivatableObject))]
[RequireComponent(typeof(Collider))]
public class ActivateByTrigger : MonoBehaviour {

    /// <summary>
    /// Which layers will activate this object.
    /// </summary>
    public LayerMask _activatedBy = -1;

    public bool _attract = false;
    public Transform _attractor;
    public float _attractorForce = 5f;

    /// <summary>
    /// Holds a reference to the activatable object, used as a shortcut.
    /// </summary>
    private ActivatableObject _activatableObject;

    private bool _deactivateOnExit = false;

    private List<Collider> _collidersActivating;

    protected void Awake() {
        _activatableObject = GetComponent<ActivatableObject>();
        _collidersActivating = new List<Collider>();
    }

    protected void OnEnable() {
        if (_attract && _attractor == null) {
            Debug.LogError("Attractor is null, and is required if Attract is set to True");
            _attract = false;
        }

        // By default all trigger items will deactivate on exit, this is however a bad choice when dealing with
        // event based activation object (see Use() and Break()). So by default we turn off this behaviour and trust
        // in the user to turn it on.
        _deactivateOnExit = _deactivateOnExit || _activatableObject._autoDeactivate;
        _activatableObject._autoDeactivate = false;
    }

    protected void FixedUpdate() {
        if (_attract && _collidersActivating.Count > 0) {
            _collidersActivating.RemoveAll(col => col == null);
            _collidersActivating.RemoveAll(col => !col.bounds.Intersects(collider.bounds));

            // Collider is still in vortex. Keep attracting.
            if (_collidersActivating.Count > 0 && _collidersActivating[0] != null) {
                Rigidbody _colliderActivatingBody = _collidersActivating[0].rigidbody;
                if (_colliderActivatingBody != null) {
                    Vector3 torque = _attractor.position - _colliderActivatingBody.position;
                    torque.Normalize();

                    _colliderActivatingBody.AddForceAtPosition(torque * _attractorForce, _attractor.position);
                }
            }
            // Collider is no longer present. Deactivate if requested.
            else if (_deactivateOnExit && _collidersActivating.Count <= 0) {
                _activatableObject.Deactivate();
            }
        }
    }

    protected void OnTriggerEnter(Collider other) {
        if (!enabled) {
            return;
        }

        // If already activated. No need to continue.
        if (_activatableObject.IsActivated) {
            return;
        }

        // Any collider?
        if (other.isTrigger) {
            return;
        }

        // That specific layers activates the object.
        int layerMask = 1 << other.gameObject.layer;
        if ((int)_activatedBy == -1 || (layerMask & _activatedBy) != 0) {
            _collidersActivating.Add(other);
            _activatableObject.Activate();
        }
    }

    protected void OnTriggerStay(Collider other) {
        if (!enabled) {
            return;
        }

        // If already activated. No need to continue.
        if (_activatableObject.IsActivated) {
            return;
        }

        // Any collider?
        if (other.isTrigger) {
            return;
        }

        // That specific layers activates the object.
        int layerMask = 1 << other.gameObject.layer;
        if ((int)_activatedBy == -1 || (layerMask & _activatedBy) != 0) {
            _collidersActivating.Add(other);
            _activatableObject.Activate();
        }
    }

    protected void OnTriggerExit(Collider other) {
        if (!enabled) {
            return;
        }

        // Any collider?
        if (other.isTrigger) {
            return;
        }

        _collidersActivating.Remove(other);
        _collidersActivating.RemoveAll(c => c == null);

        if (_activatableObject.IsActivated && _deactivateOnExit && _collidersActivating.Count == 0) {
            _activatableObject.Deactivate();
        }
    }

}
