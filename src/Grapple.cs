/*
 * When its HitObject reports a player hit, the grapple pins the player to itself with a
 * FixedJoint. It also adds a SpringJoint anchored at the shoot point, whose strength grows each
 * physics step, and draws a line from the shoot point to itself. The player's kill event removes
 * the fixed joint and this component.
 */
using UnityEngine;
using System.Collections;

public class Grapple : MonoBehaviour {

    /// <summary>
    /// How fast to pull the player towards it.
    /// </summary>
    public float _pullSpeed = 1f;

    /// <summary>
    /// HitObject.
    /// </summary>
    private HitObject _hitObject;

    private LineRenderer _lineRend;

    private Transform _shootPoint;
    private Transform _trans;
    private SpringJoint _springJoint;
    private FixedJoint _fixedJoint;

    private void UpdateLineRenderer() {
        _lineRend.SetPosition(0, _shootPoint.position);
        _lineRend.SetPosition(1, _trans.position);
    }

    /// <summary>
    /// Pulls player towards grapple point at pull speed.
    /// </summary>
    /// <returns></returns>
    private IEnumerator GrapplePull() {
        while (enabled) {
           // With _pullSpeed 1, fifty steps of 0.02 s add a spring strength of 1, so the pull
           // tightens gradually from 0.
           _springJoint.spring += _pullSpeed * Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
    }

    protected void Awake() {
        _hitObject = GetComponent<HitObject>();
        _lineRend = GetComponent<LineRenderer>();
        _trans = transform;
        // Until a hit supplies a ShootPoint, the line runs from the grapple to itself.
        _shootPoint = _trans;
    }

    protected void OnEnable() {
        _hitObject.OnHitPlayer = OnHitPlayer;
    }

    protected void FixedUpdate() {
        UpdateLineRenderer();
        if (_springJoint != null) {
            // The anchor is re-read every step, so a moving shoot point drags the spring target
            // along.
            _springJoint.connectedAnchor = _shootPoint.position;
        }
    }

    private void OnHitPlayer(HitObject hitObject, PlayerHitPoints hitPoints) {
        if (hitObject.ShootPoint != null) {
            _shootPoint = hitObject.ShootPoint;
        }

        _springJoint = gameObject.AddComponent<SpringJoint>();
        _springJoint.autoConfigureConnectedAnchor = false;
        _springJoint.connectedAnchor = _shootPoint.position;
        _springJoint.spring = 0f;
        _springJoint.damper = 0f;
        _springJoint.minDistance = 0f;
        // With both distances 0, the spring pulls toward the anchor with no slack.
        _springJoint.maxDistance = 0f;

        _fixedJoint = gameObject.AddComponent<FixedJoint>();
        _fixedJoint.connectedBody = hitPoints.rigidbody;

        hitPoints.OnKill += OnPlayerKill;

        StartCoroutine(GrapplePull());
    }

    private void OnPlayerKill() {
        Destroy(_fixedJoint);
        // Destroying this component also ends GrapplePull, which runs on it.
        Destroy(this);
    }

}
