/*
 * Uses the same collision rule as SoundEffectPlayOnCollide, but each accepted hit plays a freshly
 * chosen random clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectPlayRandomOnCollide : SoundEffectPlayRandom {
	
	public LayerMask _collideWith = ~0;
	
	protected void OnCollisionEnter(Collision collision) {

		if (IsPlaying) { return; }

		int collisionLayermask = 1 << collision.gameObject.layer;
		if (_collideWith == ~0 || ((collisionLayermask & _collideWith) != 0)) {
			Play();
		}
	}
	
}
