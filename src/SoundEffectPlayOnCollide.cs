/*
 * Plays its sound on a collision with an object whose layer is in _collideWith, unless the sound
 * is already playing. ~0 accepts every layer.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectPlayOnCollide : SoundEffectManager {

	public LayerMask _collideWith = ~0;

	protected void OnCollisionEnter(Collision collision) {

		if (IsPlaying) { return; }
		
		int collisionLayermask = 1 << collision.gameObject.layer;
		if (_collideWith == ~0 || ((collisionLayermask & _collideWith) != 0)) {
			Play();
		}
	}

}
