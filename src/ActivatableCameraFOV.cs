/*
 * Locks camera zoom at a fixed distance while active and restores the saved distance and zooming
 * on deactivation. `OnEnable` locates the `CameraController` and reapplies the serialized state.
 */
using UnityEngine;

public class ActivatableCameraFOV : ActivatableObject
{
	private CameraController _cameraController;
	
	public float _newCameraDistance = 120;
	
	private float _previousDistance;
	
	public override void Activate ()
	{
		if (!IsActivated)
		{
			_previousDistance = _cameraController.ZoomDistance;
		}
		IsActivated = true;
		
		_cameraController.IsZoomingEnabled = false;
		_cameraController.ZoomDistance = _newCameraDistance;
		
		if (_autoDeactivate) 
		{
			Deactivate();
		}
	}
	
	protected override void DeactivateNow ()
	{
		IsActivated = false;
		
		_cameraController.ZoomDistance = _previousDistance;
		_cameraController.IsZoomingEnabled = true;
	}
	
	void OnEnable()
	{
		_cameraController = GameManager.Instance.MainGameCamera.GetComponent<CameraController>();
		
		// Captured first so the `DeactivateNow` branch below restores the unchanged distance.
		_previousDistance = _cameraController.ZoomDistance;
		
		if(IsActivated)
		{
			Activate();
		}
		else
		{
			DeactivateNow();
		}
	}
}
