/*
 * Turns touch input into tap, pan, zoom and finger up/down callbacks using a small state machine.
 * One finger moves from FingerDown to Panning once it travels far enough; a release still in
 * FingerDown counts as a tap. Two or more fingers switch the state to Pinching and report zoom. A
 * raycast against the UI layer through the UI camera keeps touches on UI elements from starting
 * gestures.
 */
using UnityEngine;

public class UserInputController : MonoBehaviour {

	private enum UIState {
		None,
		FingerDown,
		Panning,
		Zooming,
		Pinching

	}
	private const string MOUSE_WHEEL_AXIS = "Mouse ScrollWheel";

	public System.Action<Vector2> OnFingerDown;
	public System.Action<Vector2> OnFingerUp;
	public System.Action<Vector2> OnTap;
	public System.Action<Vector2> OnPan;
	public System.Action<float> OnZoom;

	private UIState _uiState = UIState.None;

	/// <summary>
	/// The distance in screen pixels that a touch must move from the last recorded position before
	/// a pan is reported.
	/// </summary>
	private const int PANNING_BUFFER = 20; 
	private Vector2 _lastPosition;

	private Transform _cameraTrans;
	private Vector3 _cameraZeroFront;
	private int _layerMaskUI;

	private Camera _uiCamera;
	private Transform _uiCameraTrans;

	// Use this for initialization
	void Awake () {
		_layerMaskUI = 1 << LayerMask.NameToLayer("UI");
		_cameraTrans = GameManager.Instance.MainGameCamera.transform;
		_cameraZeroFront = Vector3.zero;
		_uiCamera = FindObjectOfType<UICamera>().GetComponent<Camera>();
		_uiCameraTrans = _uiCamera.transform;
	}

	void Update() {
		// Takes the main camera's x and y at z 0; CheckUIClick uses this point to size its ray.
		_cameraZeroFront.Set(_cameraTrans.position.x, _cameraTrans.position.y, 0);

		if(Input.touchCount == 1) {
			Touch touch = Input.touches[0];

			if(touch.phase == TouchPhase.Began) 
				DoFingerDown(touch.position);
			else if(touch.phase == TouchPhase.Moved && Vector2.Distance(touch.position, _lastPosition) > PANNING_BUFFER) 
				DoPanning(touch.position);
			else if(touch.phase == TouchPhase.Ended) {
				// Runs before DoFingerUp because DoFingerUp resets the state to None. A tap is
				// reported only if the touch never panned or pinched.
				DoClick(touch.position);
				DoFingerUp(touch.position);
			}

		}
		else if (Input.touchCount >= 2)
			DoPinchZoom();
	}
		
	private void DoFingerDown(Vector2 position) {
		// Check to make sure we're not touching a UI element.
		if(CheckUIClick())
			return;

		_lastPosition = position;
		_uiState = UIState.FingerDown;
		
		// Invoke finger down delegate method.
		// Check for null just to be safe.
		if(OnFingerDown != null)
			OnFingerDown(position);
	}

	private void DoFingerUp(Vector2 position) {
		// Check to make sure we're not touching a UI element.
		if(_uiState == UIState.None && CheckUIClick())
			return;

		_uiState = UIState.None;

		// Invoke finger up delegate method.
		// Check for null just to be safe.
		if(OnFingerUp != null)
			OnFingerUp(position);
	}

	private void DoClick(Vector2 position) {
		if(_uiState != UIState.FingerDown)
			return;

		if(OnTap != null)
			OnTap(position);
	}

	private void DoPanning(Vector2 newPosition) {
		// We can't be panning unless the user's finger is down 
		// (or we're already panning).
		if(_uiState != UIState.FingerDown && _uiState != UIState.Panning)
			return;

		// We're going into panning state.
		_uiState = UIState.Panning;

		// Find the difference between where our finger was between calls
		// and store it as our panning delta and then save the new position.
		Vector2 pan = newPosition - _lastPosition;
		
		if(OnPan != null)
			OnPan(pan);
		
		_lastPosition = newPosition;
	}

	private void DoMouseWheelZoom() {
		// Check for invalid states; if false then this is invalid.
		if(_uiState != UIState.None && _uiState != UIState.Zooming)
			return;

		_uiState = UIState.Zooming;

		// Give our delegate our mouse wheel axis values.
		if(OnZoom != null)
			OnZoom(Input.GetAxis(MOUSE_WHEEL_AXIS));
	}

	private void DoPinchZoom() {
		// Stays Pinching until a one-finger release resets it, so lifting fingers after a pinch
		// produces no tap.
		_uiState = UIState.Pinching;
		
		Touch zero = Input.touches[0];
		Touch one = Input.touches[1];
		
		Vector2 p0 = zero.position;
		Vector2 p1 = one.position;
		
		Vector2 separation = p0 - p1;
		// The finger separation in the previous frame, rebuilt by subtracting each touch's
		// movement delta.
		Vector2 previousSeparation = p0 - zero.deltaPosition - (p1 - one.deltaPosition);
		
		// Spreading the fingers from 280 to 300 pixels apart gives 20 * deltaTime, a positive
		// value; pinching them together gives a negative one.
		float zoom = (separation.magnitude - previousSeparation.magnitude) * Time.deltaTime;

		if(OnZoom != null)
			OnZoom(zoom);
	}

	private bool CheckUIClick() {
		Ray ray = _uiCamera.ScreenPointToRay(Input.mousePosition);
		// Limits the ray to the distance from the UI camera to the main camera's point at z 0,
		// plus 0.01.
		float distance = Vector3.Distance(_uiCameraTrans.position, _cameraZeroFront) + .01f;

		if(Physics.Raycast(ray, distance, _layerMaskUI))
			return true;

		return false;
	}
}
