/*
 * When an object on the Player layer enters this trigger, it asks the scene's SceneAudioManager to
 * fade over to the given clip, then destroys itself so the change happens only once.
 */
using UnityEngine;

public class ChangeBackgroundMusic : MonoBehaviour {

	public AudioClip _audioClip;

	private SceneAudioManager _sceneAudioManager;

	protected void Awake() {

		// Find the scene Audio Manager for the scene.
		_sceneAudioManager = FindObjectOfType<SceneAudioManager>();

		if (_audioClip == null) {
			Debug.LogError(string.Format("Audio Clip is null in gameObject: {0}", gameObject.name));
			return;
		}
	}

	protected void OnTriggerEnter(Collider collision) {

		if (collision.gameObject.layer == LayerMask.NameToLayer("Player")) {
			_sceneAudioManager.ChangeBackgroundMusic(_audioClip);

			// Destroy this object, it's job is done.
			Destroy(gameObject);
		}
	}
}
