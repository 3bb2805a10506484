/*
 * Keeps a two-point LineRenderer stretched between _point1 and _point2. Static objects set the
 * ends once in Awake; other objects start a coroutine that resets both ends after every physics
 * step.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class DrawRope : MonoBehaviour {

    public Transform _point1;
    public Transform _point2;

    private LineRenderer _renderer;

    protected void Awake() {
        _renderer = GetComponent<LineRenderer>();
        if (gameObject.isStatic) {
            _renderer.SetPosition(0, _point1.position);
            _renderer.SetPosition(1, _point2.position);
        }
        else {
            StartCoroutine(UpdateRope());
        }
    }

    private IEnumerator UpdateRope() {
        while (enabled) {
            _renderer.SetPosition(0, _point1.position);
            _renderer.SetPosition(1, _point2.position);
            // Waiting for the physics step keeps the rope ends in line with moving rigidbodies.
            yield return new WaitForFixedUpdate();
        }
    }

}
