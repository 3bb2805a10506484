/*
 * Plays the scene's background music on this object's AudioSource, replaying the clip after a
 * random pause, and switches tracks with a fade out and fade in. It also keeps the list of
 * sound-effect sources that SoundEffectsManager components register, so a change of effects volume
 * reaches every one. The change coroutine waits for a flag set by FadeOut before swapping the
 * clip, then replaces the play loop with a new one and starts FadeIn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SceneAudioManager : MonoBehaviour {

	#region Public
	public int _minInterval = 2;
	public int _maxInterval = 5;
	public float _soundsVolume = 1f;
	public float _musicVolume = 1.0f;
	public bool _enableMusic = true;
	#endregion

	#region Private
	/// <summary>
	/// The background music source.
	/// </summary>
	private AudioSource _backgroundMusicSource;

	/// <summary>
	/// The frequency that we change the volume for the fade in and fade out change.
	/// </summary>
	private float _frequency = 10f;

	/// <summary>
	/// Whether or not the Fade Out coroutine has finished fading out the background music.
	/// </summary>
	private bool _fadeOutComplete;
	private float _volumeBeforeFadeOut;
	#endregion

	#region Serialized Properties
	/// <summary>
	/// Filled by SoundEffectsManager.PlaySfx and OnEnable, and emptied only by StopSfx. A source
	/// that ends on its own stays listed.
	/// </summary>
	public List<AudioSource> PlayingAudioSources { get; private set; }

	public float SoundEffectsVolume {
		get { return _soundsVolume; }
		set { 
			if (_soundsVolume == value) { return; }
			_soundsVolume = value;

			// Apply the change in sound volume to all playing sources.
			foreach (AudioSource source in PlayingAudioSources) {
				source.volume = _soundsVolume;
			}
		}
	}

	public void SetMusicVolume(float volume) {
		audio.volume = volume;
	}
	#endregion

	#region Background Music Functions
	/// <summary>
	/// Plays the background music.
	/// </summary>
	private IEnumerator BeckgroundMusic() {

		while(_enableMusic) {
			audio.Play();
			
			// Wait for the time the clip will play.
			yield return new WaitForSeconds(audio.clip.length);
			
			// Wait for a base time + a random time.
			int randomWait = Random.Range(_minInterval, _maxInterval);
			yield return new WaitForSeconds(randomWait);
		}
	}

	public void ChangeBackgroundMusic(AudioClip newAudioClip) {
		StartCoroutine(ChangeBackgroundMusicCoroutine(newAudioClip));
	}

	private IEnumerator ChangeBackgroundMusicCoroutine(AudioClip newAudioClip) {

		// Fade out.
		_volumeBeforeFadeOut = audio.volume;
		StartCoroutine(FadeOut());

		// Wait for it to fade.
		while (!_fadeOutComplete) {
			yield return new WaitForFixedUpdate();
		}

		// Set the audio clip.
		_backgroundMusicSource.clip = newAudioClip;

		// Start the background music manage for this backround music, in place of the old clip's.
		StopCoroutine("BeckgroundMusic");
		StartCoroutine("BeckgroundMusic");
		
		// Fade in.
		StartCoroutine(FadeIn());
	}

	/// <summary>
	/// Fades out the audio.
	/// </summary>
	private IEnumerator FadeOut() {

		_fadeOutComplete = false;

		while (audio.volume > 0.1) {
			// 0.1 × 10 makes the rate one volume unit per second of deltaTime, so a fade from 1.0
			// stops just under 0.1 after roughly 0.9 seconds. The new clip therefore starts near
			// 0.1, not at silence.
			audio.volume -= 0.1f * _frequency * Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}

		_fadeOutComplete = true;
	}

	/// <summary>
	/// Fades in the audio.
	/// </summary>
	private IEnumerator FadeIn() {

		while (audio.volume < _volumeBeforeFadeOut) {
			audio.volume += 0.1f * _frequency * Time.deltaTime;
			yield return new WaitForFixedUpdate();
		}
	}
	#endregion

	#region Unity API
	protected void Awake() {

		PlayingAudioSources = new List<AudioSource>();
		_backgroundMusicSource = GetComponent<AudioSource>();
	}

	protected void OnEnable() {
	
		if (audio.clip == null) {
			Debug.LogWarning("Audio Source is null. Are you sure you don't want background music?"); 
			return;
		}

		// Update the background music volume.
		SetMusicVolume(DataManager.Instance.GameSettings.Get<float>("MusicVolume", _musicVolume));

		SoundEffectsVolume = DataManager.Instance.GameSettings.Get<float>("SoundsVolume", _soundsVolume);

		// Setup and start the background music
		audio.Play();
		StartCoroutine("BeckgroundMusic");
	}
	#endregion
}
