/*
 * Controls a cart that starts rolling when hit by an object on a chosen layer and settles again
 * once it stops. A hit reported through the cart's OnCollider disables the slingshot, releases the
 * kinematic wheel, plays a sound and records the Bandage above the hitting object. FixedUpdate
 * watches wheel speed, and once the cart stops it freezes both bodies, detaches the recorded
 * bandages and allows the slingshot again. The cart is then destroyed, or, with _respawn, faded
 * out after _respawnTimer, moved back to its start, faded in and released. The fade callbacks only
 * set flags, which FixedUpdate acts on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cart : MonoBehaviour {
    public LayerMask _layer;
    public GameObject _cart;
    public GameObject _wheel;
    public bool _respawn;
    public float _respawnTimer;

    private Vector3 _wheelOriginalPosition;
    private Vector3 _cartOriginalPosition;
    private Rigidbody _wheelRigidBody;
    private Rigidbody _cartRigidBody;
    private AnimateObject _animateObject;
    private List<Bandage> _bandagesAttached;
    private bool _fadeOutDone;
    private bool _fadeInDone;
    /// <summary>
    /// -1 is below any speed, so the first moving frame can never count as slowing down.
    /// </summary>
    private float _previousVelocity = -1;
    public bool IsMoving { get; private set; }

    void Awake() {
        _bandagesAttached = new List<Bandage>();
        _animateObject = GetComponent<AnimateObject>();
    }

    void OnEnable() {
        if(_cart == null) {
            Debug.LogError(string.Format("Cart {0} has no cart object set! Disabling...", name));
            gameObject.SetActive(false);
            return;
        }

        if(_wheel == null) {
            Debug.LogError(string.Format("Cart {0} has no wheel object set! Disabling...", name));
            gameObject.SetActive(false);
            return;
        }

        _cartRigidBody = _cart.rigidbody;
        _wheelRigidBody = _wheel.rigidbody;
        // Start positions are captured on each enable and used when respawning.
        _wheelOriginalPosition = _wheelRigidBody.position;
        _cartOriginalPosition = _cartRigidBody.position;
        // Assignment replaces any handler already set on that OnCollider.
        _cart.GetComponent<OnCollider>().OnEnter = OnCartColliderEnter;
    }

    private void OnCartColliderEnter(Collision collision) {
        int layer = 1 << collision.gameObject.layer;
        if(_layer == -1 || (layer & _layer) != 0) {
            GameManager.Instance.ActionManager.SlingshotHandler.AllowSlingshot = false;
            _wheelRigidBody.isKinematic = false;
            _wheelRigidBody.WakeUp();
            IsMoving = true;
            _animateObject.PlaySoundEffect();
            // Every accepted hit adds an entry, null when no Bandage parent exists; the stop loop
            // skips nulls.
            _bandagesAttached.Add(collision.transform.GetComponentInParent<Bandage>());
        }
    }

    private IEnumerator Respawn() {
        yield return new WaitForSeconds(_respawnTimer);
        _animateObject.DoFadeOut(() => _fadeOutDone = true);
    }

    void FixedUpdate() {
        if(IsMoving) {
            float velocity = _wheelRigidBody.velocity.magnitude;

            // The cart stops only when it is both slowing and under 0.5. For example, 0.6 then 0.4
            // stops it, while 0.3 then 0.4 keeps it moving.
            if(velocity < _previousVelocity && velocity < .5f) {
                IsMoving = false;
                _previousVelocity = -1;

                _wheelRigidBody.isKinematic = true;
                _cartRigidBody.isKinematic = true;
                _animateObject.StopSoundEffect();
                foreach(Bandage bandage in _bandagesAttached) {
                    if(bandage != null) {
                        GameManager.Instance.ActionManager.BandageManager.Detach(bandage);
                    }
                }
                _bandagesAttached.Clear();
                GameManager.Instance.ActionManager.SlingshotHandler.AllowSlingshot = true;

                if(_respawn) {
                    StartCoroutine(Respawn());
                }
                else {
                    Destroy(gameObject);
                }
            }
            else {
                _previousVelocity = velocity;
            }
        }
        else {
            if(_fadeOutDone) {
                _fadeOutDone = false;
                // Both bodies are kinematic here, so setting the transforms moves them without
                // physics.
                _wheelRigidBody.transform.position = _wheelOriginalPosition;
                _cartRigidBody.transform.position = _cartOriginalPosition;
                _animateObject.DoFadeIn(() => _fadeInDone = true);
            }

            if(_fadeInDone) {
                _fadeInDone = false;
                // Only the cart body is released; the wheel stays kinematic until the next
                // accepted hit.
                _cartRigidBody.isKinematic = false;
                _cartRigidBody.WakeUp();
            }
        }
    }
}
