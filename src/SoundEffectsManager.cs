/*
 * Base class for positional sound effects. Awake gives every AudioSource on the object the same 3D
 * distance, priority and Doppler settings from the chosen range, and finds the scene's
 * SceneAudioManager. Playing goes through PlaySfx, which applies the manager's effects volume and
 * adds the source to its PlayingAudioSources list; StopSfx removes it. Without a
 * SceneAudioManager, the component disables itself in OnEnable and plays nothing.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundEffectsManager : MonoBehaviour {

	public enum SoundRange { VeryShort, Short, Medium, Long, VeryLong };

	#region Public Atributes
	public bool _randomizePitch;
	public SoundRange _soundRange = SoundRange.Medium;
	public float _minPitch = 1f;
	public float _maxPitch = 1.5f;
	#endregion
	
	#region Private Attributes
	private float MAX_DISTANCE = 800f; // The default is 800
	private int PRIORITY = 128;// The default is 128
	private float DOPPLER_LEVEL = 1f;

	/// <summary>
	/// These are the minDistance values per SoundRange. A source stays at full volume within this
	/// distance and fades from there out to MAX_DISTANCE; for Long that is 25, then 800 units.
	/// </summary>
	private float VERY_SHORT_RANGE = 2f;
	private float SHORT_RANGE = 4f;
	private float MEDIUM_RANGE = 10f;
	private float LONG_RANGE = 25f;
	private float VERY_LONG_RANGE = 50f;
	#endregion

	#region Serialized Properties
	public AudioSource[] AudioSources { get; private set; }
	protected SceneAudioManager SceneAudioManager { get; private set; }

	public virtual bool IsPlaying { 
		get { 
			foreach (AudioSource source in AudioSources) {
				if (source.isPlaying) {
					return true;
				}
			}
			return false;
		}
	}
	#endregion

	#region Methods
	protected void PlaySfx(AudioSource audio) {
		
		// Already-playing sources are skipped, so a repeated Play neither restarts the sound nor
		// adds it to the list again; without a SceneAudioManager no SFX is played.
		if (audio.isPlaying || SceneAudioManager == null) { return; }

		// if randomizePitch is set, vary the pitch
		if (_randomizePitch) {
			// The float Random.Range includes both ends, so the defaults give a pitch from 1 to
			// 1.5. The delayed overload below leaves the pitch unchanged.
			float p = Random.Range(_minPitch, _maxPitch);
			audio.pitch = p;
		}
		audio.volume = SceneAudioManager.SoundEffectsVolume;
		audio.Play();
		SceneAudioManager.PlayingAudioSources.Add(audio);
	}

	protected void PlaySfx(AudioSource audio, float startDelay) {
		
		if (audio.isPlaying || SceneAudioManager == null) { return; }

		audio.volume = SceneAudioManager.SoundEffectsVolume;
		audio.PlayDelayed(startDelay);
		SceneAudioManager.PlayingAudioSources.Add(audio);
	}
	
	protected void StopSfx(AudioSource audio) { 
		
		if (!audio.isPlaying) { return; }

		audio.Stop();
		SceneAudioManager.PlayingAudioSources.Remove(audio);
	}

	public virtual void Play() {
		foreach (AudioSource audio in AudioSources) {
			PlaySfx(audio);
		}
	}
	
	public virtual void PlayDelayed(float startDelay) {
		foreach (AudioSource audio in AudioSources) {
			PlaySfx(audio, startDelay);
		}
	}
	
	public virtual void Stop() {
		foreach (AudioSource audio in AudioSources) {
			StopSfx(audio);
		}
	}
	#endregion

	#region Unity Methods
	protected void Awake() {

		// Get my Audio Source
		AudioSources = GetComponents<AudioSource>();

		// Get the Audio manager
		SceneAudioManager = FindObjectOfType<SceneAudioManager>();

		foreach (AudioSource audio in AudioSources) {
			// Set disance properties
			float distance = MEDIUM_RANGE;
			switch (_soundRange) {
			case SoundRange.VeryShort:
				distance = VERY_SHORT_RANGE;
				break;
			case SoundRange.Short:
				distance = SHORT_RANGE;
				break;
			case SoundRange.Medium:
				distance = MEDIUM_RANGE;
				break;
			case SoundRange.Long:
				distance = LONG_RANGE;
				break;
			case SoundRange.VeryLong:
				distance = VERY_LONG_RANGE;
				break;
			}

			audio.maxDistance = MAX_DISTANCE;
			audio.minDistance = distance;
			audio.priority = PRIORITY;
			audio.dopplerLevel = DOPPLER_LEVEL;
		}
	}

	protected void OnEnable() {

		foreach (AudioSource audio in AudioSources) {

			if (audio.clip == null) {
				Debug.LogError(string.Format("The component SoundEffectsManager on GameObject {0} requires an Audio Clip in the Audio Source component.", gameObject.name));
			}

			// Play-on-awake sources start without going through PlaySfx, so they are registered
			// here to receive volume changes.
			if (audio.playOnAwake && SceneAudioManager != null)
				SceneAudioManager.PlayingAudioSources.Add(audio);
		}

		if (SceneAudioManager == null) {
			Debug.LogError("No Scene Audio Manager found! No SFX will be played.");
			enabled = false;
		}
	}
	#endregion

}
