/*
 * Listens to collisions reported by the OnCollider on this GameObject and, when the other object's
 * layer passes the mask, plays the optional particle and sound effects and deals amount damage to
 * whichever hit points are assigned.
 */
using UnityEngine;

[RequireComponent (typeof(OnCollider))]
public class HitOtherOnCollide : MonoBehaviour 
{
	public LayerMask _collideWith = -1;
 
	public EnemyHitPoints _enemyToHit;
	public PlayerHitPoints _playerToHit;
	public ParticleSystem _particleEffect;
	public SoundEffectManager _soundEffect;
	public int amount;

	#region UNITY

	protected void OnEnable () 
	{
		OnCollider collider = GetComponent<OnCollider>();
		collider.OnEnter += OnColliderEnter;
	}

	protected void OnDisable () 
	{
		OnCollider collider = GetComponent<OnCollider>();
		collider.OnEnter -= OnColliderEnter;
	}

	#endregion // UNITY

	private void OnColliderEnter (Collision collision) 
	{
		// Check collision layer
		int collisionLayer = (1 << collision.gameObject.layer);
		
		// A mask of -1 has every bit set, so any layer passes; for example, layer 8 gives 1 << 8 =
		// 256, which passes only when bit 8 is set in the mask.
		if (_collideWith == -1 || (collisionLayer & _collideWith) != 0)
		{
			if (_particleEffect != null) 
			{
				_particleEffect.Play (true);
			}

			if (_soundEffect != null)
			{
				_soundEffect.Play();
			}
			
			if (_enemyToHit != null)
			{
				_enemyToHit.HitFor(amount);
			}

			if (_playerToHit != null) 
			{
				_playerToHit.HitPlayer(amount);
			}
		}
	}
}
