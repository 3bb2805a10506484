/*
 * Narrows SoundEffectsManager to the first AudioSource on the object. Playing state, looping,
 * duration, Play and Stop all refer to that one source, while still going through PlaySfx and
 * StopSfx for volume and registration.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectManager : SoundEffectsManager {

	public AudioSource AudioSource { get { return AudioSources[0]; } }

	#region Public Callable Methods
	public override bool IsPlaying { get { return AudioSource.isPlaying; } }
	public bool Looping { get { return AudioSource.loop; } }

	/// <summary>
	/// How long the sound effect will be played for.
	/// </summary>
	public float SoundDuration { get { return AudioSource.clip.length; } } 

	public override void Play() {
		PlaySfx(AudioSource);
	}

	public override void Stop() {
		StopSfx(AudioSource);
	}
	#endregion
}
