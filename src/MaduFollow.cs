/*
 * Keeps Madu, the companion, beside the player: each frame Madu eases towards the player's
 * position plus the offset.
 */
using UnityEngine;

public class MaduFollow : MonoBehaviour
{
	public Vector3 _maduOffset = new Vector3(-1.5f, 1.5f, 0);
	public float _followSpeed = 5;

	private Transform _trans;
	private Transform _playerTrans;

	/// <summary>
	/// Where Madu keeps from the player.
	/// </summary>
	public Vector3 MaduOffsetVector { get { return _maduOffset; } }

	protected void Awake()
	{
		_trans = transform;
	}

	protected void LateUpdate()
	{
		if (_playerTrans == null)
		{
			GameObject player = GameManager.Instance.Player;
			if (player == null)
			{
				return;
			}
			_playerTrans = player.transform;
		}

		_trans.position = Vector3.Lerp(_trans.position, _playerTrans.position + MaduOffsetVector, _followSpeed * Time.deltaTime);
	}
}
