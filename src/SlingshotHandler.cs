using System;
using System.Collections;
using System.Collections.Generic;

using TouchScript.Gestures;
using UnityEngine;

/// <summary>
/// Handles the slingshot (pull to rotate) mechanic for the player.
/// This is not good coding practice since we're breaking the abstraction for the player too much, but it is a much better fit than the InputController.
/// Since the slingshot mechanic only works by dragging the player.
/// </summary>
public class SlingshotHandler : MonoBehaviour
{
	private const float FOLLOW_SPEED = 80;	// How fast does the player jump to the mouse position
	private const float BOUNCE_BACK_DISTANCE = 0.5f;

	public SoundEffectPlayRandom _slingStartSound;
	public SoundEffectsManager _releaseSound;

    private BandageManager _bandageManager;

    private Rigidbody _rigidBody;

    private Vector3 _centerPoint;

    private Vector3 _previousPosition;
    private Vector2 _newDelta;

    private Vector3 _oldPosition;  // For calculating bounce back

    public LayerMask _layerMask;
    public Action OnSlingingStart;
    public Action OnSlingingShot;

    public bool _allowSlingshot = true;
    public float _stretchLimit = 15;
    public float _forceMultiplier = 50;

    public bool IsSlinging { get; private set; }
    public bool AllowSlingshot 
    {
        get
        {
            return _allowSlingshot;
        }
        set
        {
            _allowSlingshot = value;

            if (!_allowSlingshot && IsSlinging)
            {
                CancelSlingshot();
            }
        }
    }

    /* Jump code (for one touch) */
    public bool StartSlingShot(Vector2 position, BandageManager bandageManager)
    {
        if (!_allowSlingshot)
        {
            return false;
        }

        _bandageManager = bandageManager;

        // Shoot a ray to the tap/pan position to see if our player has been hit
        List<RaycastHit> raycastHits = new List<RaycastHit>(Physics.RaycastAll(GameManager.Instance.MainGameCamera.ScreenPointToRay((Vector3)position)));
        RaycastHit playerHit = raycastHits.Find(h => h.collider.gameObject.tag == "Player");

        // If the transform is null, then no collider has been hit, so return
        if (playerHit.transform == null)
        {
            return false;
        }

        // Play starting sound
        _slingStartSound.Play();

        StartSlinging(); 

        // Calculate the center between the 2 bandage anchors. This is to determine if the bandages are far relative to one another. If they are, don't pull as hard.
        if (_bandageManager.GetAttachedBandages()[0] == null)
        {
            CancelSlingshot();
            return false;
        }
        Vector3 p1 = _bandageManager.GetAttachedBandages()[0].EndPoint.position;
        Vector3 p2 = Vector3.zero;
        float max = float.MinValue;
        foreach (Bandage band in _bandageManager.GetAttachedBandages())
        {
            if (band == null)
            {
                Debug.LogWarning("Bandage destroyed, next...");
                continue;    // Bandags can potentially be destroyed upon level restart
            }

            Vector3 point = band.EndPoint.position;
            float dist = Vector3.Distance(p1, point);
            if (dist > max)
            {
                p2 = point;
                max = dist;
            }
        }

        if (p2 == Vector3.zero)
        {
            CancelSlingshot();
            return false;
        }
        _centerPoint = Vector3.Lerp(p1, p2, 0.5f);

        return true;
    }

    private void StartSlinging()
    {
        _oldPosition = rigidbody.position;
        
        rigidbody.velocity = Vector3.zero;

        // Stop gravity (physics) so the Robot won't fall down. 
        rigidbody.isKinematic = true;
        rigidbody.mass = 1;
        rigidbody.drag = 2;
        rigidbody.useGravity = false;

        IsSlinging = true;

        if (OnSlingingStart != null)
        {
            OnSlingingStart();
        }
    }

    private void StopSlinging()
    {
        rigidbody.mass = 0.33f; 
        rigidbody.drag = 0f;
        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;

        IsSlinging = false;
    }

    protected void FixedUpdate()
    {
        if (IsSlinging)
        {
            _oldPosition = (rigidbody.position + (transform.up * BOUNCE_BACK_DISTANCE));

            Vector2 screenPosition = GameManager.Instance.Player.GetComponent<PanGesture>().ScreenPosition;

            var camToPlayerVector = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
            Vector3 pointToMoveTowards = Camera.main.ScreenPointToRay(screenPosition).GetPoint(Vector3.Distance(Camera.main.transform.position, camToPlayerVector));
            pointToMoveTowards.z = 0;

            Vector3 newPosition = Vector3.MoveTowards(rigidbody.position + (transform.up * BOUNCE_BACK_DISTANCE), pointToMoveTowards, FOLLOW_SPEED * Time.fixedDeltaTime);
			
            // Prevent the player from moving past the bandages
            Vector3 moveDelta = newPosition - _oldPosition;
            moveDelta.Normalize();

            RaycastHit raycastHit;
            if (Physics.Linecast(_oldPosition, newPosition, out raycastHit, _layerMask))
            {
                newPosition = raycastHit.point - (0.5f * moveDelta);
            }

            if (newPosition.x > _centerPoint.x + _stretchLimit)
            {
                newPosition.x = _centerPoint.x + _stretchLimit;
            } 
            if (newPosition.x < _centerPoint.x - _stretchLimit)
            {
                newPosition.x = _centerPoint.x - _stretchLimit;
            }

            if (newPosition.y > _centerPoint.y + _stretchLimit)
            {
                newPosition.y = _centerPoint.y + _stretchLimit;
            }
            if (newPosition.y < _centerPoint.y - _stretchLimit)
            {
                newPosition.y = _centerPoint.y - _stretchLimit;
            }

            rigidbody.position = newPosition - (transform.up * BOUNCE_BACK_DISTANCE);
        }
    }

    public void Shoot()
    {
        StopSlinging();

        // Apply the force in the opposite direction of where the player is pointing
        Vector3 direction = _centerPoint - _rigidBody.position; // fromPoint - toPoint
        direction.Normalize();

        _rigidBody.AddForce(direction * _forceMultiplier);

        // Play shooting sound
        _releaseSound.Play();

        // Fire off our event
        if (OnSlingingShot != null)
        {
            OnSlingingShot();
        }

        StartCoroutine(CheckRelease());
    }

    public void CancelSlingshot()
    {
        StopSlinging();
    }

    private IEnumerator CheckRelease()
    {
        bool checkDistance = true;

        while (checkDistance)
        {
            if (Vector3.Distance(_rigidBody.position, _centerPoint) <= 5)
            {
                checkDistance = false;
            }
            else
            {
                yield return new WaitForEndOfFrame(); 
            }
        }

        _bandageManager.DetachAll();
    }

    protected void Awake()
    {
        _rigidBody = rigidbody;
    }

    protected void OnEnable()
    {
        GetComponent<PlayerHitPoints>().OnKill += OnPlayerKillOrCompleteLevel;       
        GetComponent<BandageManager>().OnBandageAttached += OnPlayerBandageAttached;

        GameManager.Instance.LevelProperties.OnLevelComplete += OnPlayerKillOrCompleteLevel;
    }
    
    protected void OnCollisionEnter(Collision collision)
    {
        if (!enabled)
        {
            return;
        }

        if (_releaseSound.IsPlaying)
        {
            _releaseSound.Stop();
        }
    }

    private void OnPlayerKillOrCompleteLevel()
    {
        if (_releaseSound.IsPlaying)
        {
            _releaseSound.Stop();
        }
    }

    private void OnPlayerBandageAttached(Bandage bandage)
    {
        if (_releaseSound.IsPlaying)
        {
            _releaseSound.Stop();
        }
    }
}
