/*
 * Moves the camera after a target, which is the player unless level markers are being shown during
 * a pause. The camera keeps its x and y until the target drifts more than MaxDistance away in the
 * plane, then eases back toward it. A pinch gesture sets ZoomDistance between 50 and 100, and that
 * value sets both the camera's depth offset and MaxDistance. Update measures its own real-time
 * delta, so easing and marker timing keep running while the game is paused. Awake caches the
 * player, and OnEnable subscribes to the pinch and pause events and computes the zoom-to-distance
 * line.
 */
using UnityEngine;
using System.Collections;
using System;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// The distance is measured from _pointer, which Update keeps at the camera's x and y but the
    /// target's z, so the zoom depth is left out.
    /// </summary>
    public float DistanceToTarget
    {
        get
        {
            return Vector3.Distance(this._pointer, this._target.position);
        }
    }

    public bool IsZoomingEnabled { get; set; }

    public float ZoomDistance { get; set; }

    public float MaxDistance { get; private set; }

    public float _cameraMovementSpeed = 0.5f;
    public float _levelMarkerSwitchSeconds = 2.0f;
    public int _levelMarkerShowSteps = 5;
    public float _defaultLevelZoom = 80f;

    private Transform _trans;
    private Transform _playerTrans;
    private Vector3 _pointer;
    private Transform _target;
    private LevelMarker _currentLevelMarker;

    private float _deltaTime;
    private float _previousRealTimeSinceStartup;

    private SphereCollider _sphereCollider;
    private ScaleGesture _scaleGesture;

    /// <summary>
    /// The zoom range and the allowed lag range. OnEnable maps zoom linearly onto lag: zoom 50
    /// allows 3 units and zoom 100 allows 8.
    /// </summary>
    private float _zoomDistanceMin = 50f;
    private float _zoomDistanceMax = 100f;
    private float _maxDistanceClose = 3f;
    private float _maxDistanceFar = 8f;

    /// <summary>
    /// Slope and intercept of that line. With the defaults, _m is 5 / 50 = 0.1 and _c is 3 - 0.1 *
    /// 50 = -2, so the default zoom of 80 gives MaxDistance 6.
    /// </summary>
    private float _m;
    private float _c;

    private float _zoomSpeedMultiplier = 1f;
    private float _prevDistance;

    public void SetCameraTarget(Transform target)
    {
        _target = target;
    }

    /// <summary>
    /// Each outer pass jumps to the marker closest to the player, then steps through following
    /// markers every _levelMarkerSwitchSeconds, up to _levelMarkerShowSteps times, and stops early
    /// at the last marker. With the defaults, that is 5 steps of 2 real seconds. The pass ends when
    /// a wait finishes after the game has been unpaused.
    /// </summary>
    private IEnumerator LevelMarkerSwitch()
    {
        while (GameManager.Instance.PauseGame.IsPaused)
        {
            SetMaker(GameManager.Instance.LevelMarkerManager.GetClosestToPlayer());

            int i = 0;

            while (i < _levelMarkerShowSteps)
            {
                yield return StartCoroutine(WaitForRealSeconds(_levelMarkerSwitchSeconds));

                if (_currentLevelMarker.IsLast)
                {
                    break;
                }

                // The pause may have ended during the wait. In that case the target is left as
                // OnUnpaused set it.
                if (GameManager.Instance.PauseGame.IsPaused)
                {
                    SetMaker(GameManager.Instance.LevelMarkerManager.GetNext());
                }

                i++;
            }
        }
    }

    private void SetMaker(LevelMarker marker)
    {
        _currentLevelMarker = marker;
        _target = _currentLevelMarker.CachedTransform;
    }

    /// <summary>
    /// Adds up the _deltaTime computed in this component's Update instead of scaled time, so the
    /// wait still finishes while the time scale is 0.
    /// </summary>
    public IEnumerator WaitForRealSeconds(float seconds)
    {
        float elapsedTime = 0;

        while (elapsedTime < seconds)
        {
            yield return null;
            elapsedTime += _deltaTime;
        }
    }

    #region Unity API

    protected void Awake()
    {
        _trans = this.transform;
        _playerTrans = GameManager.Instance.Player.transform;

        _pointer = new Vector3(_trans.position.x, _trans.position.y, _playerTrans.position.z);

        // The first trigger SphereCollider on the player is kept. Update resizes its radius to
        // follow the zoom.
        SphereCollider[] sphereColliders = GameManager.Instance.Player.GetComponents<SphereCollider>();
        foreach (SphereCollider sc in sphereColliders)
        {
            if (sc.isTrigger)
            {
                _sphereCollider = sc;
                break;
            }
        }

        _target = _playerTrans;
        _previousRealTimeSinceStartup = Time.realtimeSinceStartup;
    }

    protected void OnEnable()
    {
        IsZoomingEnabled = true;

        ZoomDistance = _defaultLevelZoom;
        // Places the camera ZoomDistance behind the target. The assignment below then snaps x and
        // y to the player and keeps this z.
        _trans.position = _target.position + Vector3.back * ZoomDistance;

        //"Global Pinch Gesture" must be attached to an object that always exists through the game and though all levels. For that purpose, I have created "TouchScript" which is always loaded if there is a game.
        _scaleGesture = GameManager.Instance.GlobalScaleGesture;
        _scaleGesture.Scaled += OnScale;

        GameManager.Instance.PauseGame.OnPaused += OnPaused;

        GameManager.Instance.PauseGame.OnUnPaused += OnUnpaused;

        _trans.position = new Vector3(_playerTrans.position.x, _playerTrans.position.y, _trans.position.z);

        _m = (_maxDistanceFar - _maxDistanceClose) / (_zoomDistanceMax - _zoomDistanceMin);
        _c = _maxDistanceClose - _m * _zoomDistanceMin;
    }

    protected void OnDisable()
    {
        _scaleGesture.Scaled -= OnScale;
        GameManager.Instance.PauseGame.OnPaused -= OnPaused;
        GameManager.Instance.PauseGame.OnUnPaused -= OnUnpaused;
    }

    private void OnScale(object sender, EventArgs e)
    {
        if (IsZoomingEnabled == false)
            return;

        // With fewer than two touches the baseline is reset, so the next pinch starts from its own
        // first distance instead of jumping.
        if (GameManager.Instance.GlobalScaleGesture.ActiveTouches.Count < 2)
        {
            _prevDistance = 0f;
            return;
        }

        float distance = Vector3.Distance(GameManager.Instance.GlobalScaleGesture.ActiveTouches[0].Position, GameManager.Instance.GlobalScaleGesture.ActiveTouches[1].Position);

        // The first frame with two touches only records a baseline.
        if (_prevDistance == 0f)
        {
            _prevDistance = distance;
            return;
        }

        // Spreading the fingers lowers ZoomDistance, which brings the camera closer. For example,
        // a distance going from 100 to 120 pixels lowers the zoom by 20, and the result is then
        // clamped to 50 to 100.
        float change = distance - _prevDistance;

        ZoomDistance -= change * _zoomSpeedMultiplier;

        if (ZoomDistance < _zoomDistanceMin)
        {
            ZoomDistance = _zoomDistanceMin;
        }

        if (ZoomDistance > _zoomDistanceMax)
        {
            ZoomDistance = _zoomDistanceMax;
        }

        _prevDistance = distance;
    }

    private void OnPaused(bool showMarker)
    {
        if (showMarker)
        {
            StartCoroutine(LevelMarkerSwitch());
        }
    }

    private void OnUnpaused()
    {
        _target = _playerTrans;
    }

    protected void Update()
    {
        //Calculating Delta Time regardless of Time.timeScale
        float realtimeSinceStartup = Time.realtimeSinceStartup;
        _deltaTime = realtimeSinceStartup - _previousRealTimeSinceStartup;
        _previousRealTimeSinceStartup = realtimeSinceStartup;

        // The delta is clamped at zero so that a backwards time reading never moves the camera
        // away or shortens WaitForRealSeconds.
        if (_deltaTime < 0f)
        {
            _deltaTime = 0f;
        }

        _pointer.Set(_trans.position.x, _trans.position.y, _target.position.z);

        MaxDistance = _m * ZoomDistance + _c;
        // The desired point keeps the camera's x and y in the target's plane. Within MaxDistance
        // of the target it does not move, which leaves a dead zone.
        Vector3 desiredPosition = new Vector3(_trans.position.x, _trans.position.y, _target.position.z);

        float distanceToTarget = Vector3.Distance(_target.position, desiredPosition);
        if (distanceToTarget > MaxDistance)
        {
            // Outside the dead zone, the point is pulled onto the circle of radius MaxDistance
            // around the target, in the direction of the camera.
            Vector3 newDir = desiredPosition - _target.position;
            newDir.Normalize();
            desiredPosition = _target.position + newDir * MaxDistance;
        }

        // The interpolation factor is speed times real delta. For example, 0.5 * 0.016 = 0.008
        // covers about 0.8% of the remaining gap in that frame.
        _trans.position = Vector3.Lerp(_trans.position, desiredPosition + Vector3.back * ZoomDistance, _cameraMovementSpeed * _deltaTime);

        // The trigger radius grows with zoom: 1.5 at zoom 50 and 1.5 * 2^1.5 ≈ 4.24 at zoom 100.
        _sphereCollider.radius = 1.5f * Mathf.Pow(ZoomDistance / _zoomDistanceMin, 1.5f);
    }

    #endregion //Unity API
}
