/*
 * Plays an intro camera tour. After the first entry of _durationPerScene, the camera glides in x
 * and y to each scene transform in turn, keeping its z, and holds for the next duration. After the
 * last scene it zooms toward z -55 while fading in the launch video. It then enables the sprite
 * animation, waits for it to finish, loads Temple level one and destroys itself. The durations are
 * read at indices 0 through _scenes.Count, one more entry than there are scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class L00CameraController : MonoBehaviour {
    public List<Transform> _scenes;
    public List<float> _durationPerScene;
    public int _moveSpeed = 5;
    public int _zoomSpeed = 3;
    public GameObject _launchVideo;

    private UISpriteAnimation _spriteAnimation;
    private TweenAlpha _launch;
    private int _count = 0;
    private Transform _camera;
    private float _closeDistance = .5f;

    private IEnumerator MoveToNextScene() {
        yield return new WaitForSeconds(_durationPerScene[_count]);
        _count++;

        foreach(Transform scene in _scenes) {
            Vector3 scenePosition = new Vector3(scene.position.x, scene.position.y, _camera.position.z);

            // The lerp moves a fixed fraction of the remaining distance each step, so movement
            // ends once within _closeDistance rather than exactly on target.
            while(Vector3.Distance(_camera.position, scenePosition) >= _closeDistance) {
                _camera.position = Vector3.Lerp(_camera.position, scenePosition, _moveSpeed * Time.deltaTime);
                yield return new WaitForFixedUpdate();
            }

            yield return new WaitForSeconds(_durationPerScene[_count]);
            _count++;
        }

        StartCoroutine(PlayLastScene());
    }

    private IEnumerator PlayLastScene() {
        // Zooming runs as its own coroutine, alongside the fade below.
        StartCoroutine(ZoomIn());

        _launch.PlayForward();

        // Waits until the tween's value is exactly 1.
        while(_launch.value != 1) {
            yield return new WaitForEndOfFrame();
        }

        _spriteAnimation.enabled = true;

        while(_spriteAnimation.isPlaying) {
            yield return new WaitForFixedUpdate();
        }

        GameManager.Instance.LevelSequence.LoadLevel(new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelOne), true);

        Destroy(gameObject);
    }

    /// <summary>
    /// Keeps x and y and moves only toward z -55, with the same approach as the scene moves.
    /// </summary>
    private IEnumerator ZoomIn() {
        Vector3 zoomPosition = new Vector3(_camera.position.x, _camera.position.y, -55);
        while(Vector3.Distance(_camera.position, zoomPosition) >= _closeDistance) {
            _camera.position = Vector3.Lerp(_camera.position, zoomPosition, _zoomSpeed * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }
    }

    void Awake() {
        _camera = gameObject.transform;
        _launch = _launchVideo.GetComponent<TweenAlpha>();
        _spriteAnimation = _launchVideo.GetComponent<UISpriteAnimation>();
    }

    void OnEnable() {
        StartCoroutine(MoveToNextScene());
    }
}
