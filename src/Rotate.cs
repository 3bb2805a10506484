/*
 * Spins its object every frame about one fixed axis chosen in the inspector, at a speed that other
 * code can change at run time through the two setters.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {

	public enum Rotation { None, Up, Down, Left, Right, Forward, Back };

	#region Public
	public float _speed = 70.0f;
	public Rotation _rotation;
	#endregion

	#region Private
	/// <summary>
	/// Our transform.
	/// </summary>
	private Transform _trans;
	#endregion

	#region Public Methods 
	/// <summary>
	/// Changes the speed of the rotation.
	/// </summary>
	/// <param name="speed"></param>
	public void ChangeSpeed(float speed) {
		_speed = speed;
	}

	/// <summary>
	/// Changes the rotation of the object.
	/// </summary>
	/// <param name="rotation"></param>
	public void ChangeRotation(Rotation rotation) {
		_rotation = rotation;
	}
	#endregion

	#region Unity Functions
	protected void Awake() {

		_trans = transform;

		// This only logs an error: the component stays enabled, and Update then does nothing for
		// None.
		if (_rotation == Rotation.None) {
			Debug.LogError(string.Format("Rotation cannot be set to None in gameObject: {0}", gameObject.name));
			return;
		}
	}

	protected void Update() {

		switch (_rotation) {
			
		// No rotation
		case Rotation.None:
			break;
			
		// Rotate us up.
		case Rotation.Up:
			// Transform.Rotate takes Euler degrees in local space by default, so at the default 70
			// the object turns 70 degrees per second, a full turn in about 5.1 seconds. Down, Left
			// and Back turn the opposite way to Up, Right and Forward.
			_trans.Rotate(Vector3.up * _speed * Time.deltaTime);
			break;
			
		// Rotate us down.
		case Rotation.Down:
			_trans.Rotate(Vector3.down * _speed * Time.deltaTime);
			break;
			
		// Rotate us left.
		case Rotation.Left:
			_trans.Rotate(Vector3.left * _speed * Time.deltaTime);
			break;
			
		// Rotate us right.
		case Rotation.Right:
			_trans.Rotate(Vector3.right * _speed * Time.deltaTime);
			break;
			
		// Rotate us forward.
		case Rotation.Forward:
			_trans.Rotate(Vector3.forward * _speed * Time.deltaTime);
			break;
			
		// Rotate us back.
		case Rotation.Back:
			_trans.Rotate(Vector3.back * _speed * Time.deltaTime);
			break;
		}
	}
	#endregion
}
