using UnityEngine;

public class StoreCharactersRotate : MonoBehaviour
{
	public float _speed = 70.0f;
	private float _deltaTime = 0.0f;
	private float _previousRealTimeSinceStartup;
	private Transform _trans;

	protected void Awake()
	{
		_previousRealTimeSinceStartup = Time.realtimeSinceStartup;

		_trans = transform;
	}

	protected void Update()
	{
		//As this is not affected by Time.timeScale we need to do it ourselves!
		//If we didn't the Dialog boxes that have the Time.timeScale set to 0.0f would jump REALLY fast
		//This is happening because the when the dialog box is triggered ( time scale is set to 0.0f )
		//so the first frame of the texture animation will be time scaled to 0.0f.
		//On the next frame however the time scale of 1.0, so we will be multiplied by 1.0f by the Time.timeScale
		//So that means the entire frame time will be calculated since the last frame. Which could have been 5 seconds.
		//So we will be jumping 5 seconds worth of frames, which will result in a pretty lame animation!
		float currentRealTimeSinceStartup = Time.realtimeSinceStartup;
		_deltaTime = currentRealTimeSinceStartup - _previousRealTimeSinceStartup;
		_previousRealTimeSinceStartup = currentRealTimeSinceStartup;
		
		//Just a double check to make sure that the realtimeSinceStartup and/or the calculation was not faulty and made the delta negative
		//Negative numbers can also affect this negatively
		if(_deltaTime < 0.0f)
		{
			_deltaTime = 0.0f;
		}

		_trans.Rotate(Vector3.up * _speed * _deltaTime);
	}
}
