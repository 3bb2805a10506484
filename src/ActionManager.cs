/*
 * Sits on the player and gathers its action components. It turns the gestures into actions: a tap
 * on the level areas shoots a bandage towards the tapped point, a pan that starts on the player
 * pulls the slingshot and its release shoots the player. EnableActions switches all of it off and
 * on together (pause, death, end of level).
 */
using System;

using TouchScript.Gestures;
using UnityEngine;

public class ActionManager : MonoBehaviour
{
	private BandageManager _bandageManager;
	private SlingshotHandler _slingshotHandler;
	private ShowPlayer _showPlayer;
	private TapGesture _tapGesture;
	private PanGesture _panGesture;
	private bool _actionsEnabled = true;

	public BandageManager BandageManager { get { return _bandageManager; } }
	public SlingshotHandler SlingshotHandler { get { return _slingshotHandler; } }
	public ShowPlayer ShowPlayer { get { return _showPlayer; } }

	/// <summary>
	/// Allows or blocks every player action; blocking also cancels a slingshot being pulled.
	/// </summary>
	public void EnableActions(bool enable)
	{
		_actionsEnabled = enable;

		if (!enable && _slingshotHandler != null && _slingshotHandler.IsSlinging)
		{
			_slingshotHandler.CancelSlingshot();
		}
	}

	private bool CanAct
	{
		get { return enabled && _actionsEnabled; }
	}

	private void OnTapped(object sender, EventArgs e)
	{
		if (!CanAct || _slingshotHandler.IsSlinging)
		{
			return;
		}

		// The tapped point on the plane the player moves in
		Vector3 bandagePoint = _bandageManager.transform.position;
		Ray ray = GameManager.Instance.MainGameCamera.ScreenPointToRay((Vector3)_tapGesture.ScreenPosition);
		float distance = ray.direction.z != 0 ? (bandagePoint.z - ray.origin.z) / ray.direction.z : 0;
		_bandageManager.ShootBandage(ray.GetPoint(distance));
	}

	private void OnPanStarted(object sender, EventArgs e)
	{
		if (!CanAct || _bandageManager.GetAttachedBandages().Length == 0)
		{
			return;
		}

		_slingshotHandler.StartSlingShot(_panGesture.ScreenPosition, _bandageManager);
	}

	private void OnPanCompleted(object sender, EventArgs e)
	{
		if (_slingshotHandler.IsSlinging)
		{
			_slingshotHandler.Shoot();
		}
	}

	protected void Awake()
	{
		_bandageManager = GetComponent<BandageManager>();
		_slingshotHandler = GetComponent<SlingshotHandler>();
		_showPlayer = GetComponent<ShowPlayer>();
		_panGesture = GetComponent<PanGesture>();
	}

	protected void Start()
	{
		// The level areas may be built after the player, so the tap gesture is found here
		_tapGesture = GameManager.Instance.GlobalTapGesture;
		if (_tapGesture != null)
		{
			_tapGesture.Tapped += OnTapped;
		}

		if (_panGesture != null)
		{
			_panGesture.PanStarted += OnPanStarted;
			_panGesture.PanCompleted += OnPanCompleted;
		}
	}

	protected void OnDestroy()
	{
		if (_tapGesture != null)
		{
			_tapGesture.Tapped -= OnTapped;
		}

		if (_panGesture != null)
		{
			_panGesture.PanStarted -= OnPanStarted;
			_panGesture.PanCompleted -= OnPanCompleted;
		}
	}
}
