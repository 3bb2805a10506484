/*
 * Swaps a randomly chosen clip into the first AudioSource before each play.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sound effect that plays one of many sound effects at random at the position of the game object this is attached to.
/// </summary>
public class SoundEffectPlayRandom : SoundEffectManager {

	public List<AudioClip> _soundEffects;

	/// <summary>
	/// Selects and sound effect from the List and plays it.
	/// </summary>
	public override void Play() {

		// The integer Random.Range excludes the maximum, so any index from 0 to Count − 1 can be
		// picked. An empty list leaves no valid index, and the lookup throws.
		int index = Random.Range(0, _soundEffects.Count);
		AudioSource.clip = _soundEffects[index];
		base.Play();
	}
}
