/*
 * Plays a particle effect where the object collides with an object whose layer is in
 * _effectWith (by default every layer). The effect removes itself once played.
 */
using UnityEngine;

public class ParticleEffectPlayOnCollide : MonoBehaviour
{
	public LayerMask _effectWith = ~0;
	public GameObject _collisionEffectPrefab;

	protected void OnCollisionEnter(Collision collision)
	{
		int collisionLayermask = 1 << collision.gameObject.layer;
		if (_collisionEffectPrefab == null || (collisionLayermask & _effectWith) == 0)
		{
			return;
		}

		Vector3 point = collision.contacts.Length > 0 ? collision.contacts[0].point : transform.position;
		GameObject effect = Instantiate(_collisionEffectPrefab, point, Quaternion.identity) as GameObject;
		ParticleSystem particles = effect.GetComponent<ParticleSystem>();
		float duration = 0;
		if (particles != null)
		{
			particles.Play(true);
			duration = particles.duration;
		}

		Destroy(effect, duration + 0.1f);
	}
}
