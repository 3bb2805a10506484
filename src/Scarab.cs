using System.Collections;
using UnityEngine;

public class Scarab : MonoBehaviour
{
    /// <summary>
    /// The initial speed of movement towards the player once the scarab has been picked up
    /// </summary>
    public float _initialSpeed = 5.0f;

    private Transform _trans;
    private Transform _player;
    private bool _isMovingToPlayer;
    private ParticleSystem _particles;

    public bool IsCollected { get; private set; }

    private IEnumerator MoveToPlayer() {
        _isMovingToPlayer = true;
        float distance = Vector3.Distance(_trans.position, _player.position);
        float speed = _initialSpeed;
        float totalTime = Time.deltaTime;

        while (distance > 0.5f) {
            _trans.position = Vector3.Lerp(
                                    _trans.position,
                                    _player.position,
                                    speed * Time.deltaTime
                                );

            distance = Vector3.Distance(_trans.position, _player.position);

            totalTime += Time.deltaTime;

            speed += _initialSpeed * totalTime; // Fade in speed

            yield return new WaitForFixedUpdate();
        }

        GameManager.Instance.LevelProperties.ScarabCollected();

        // Disable to "respawn" later
        GetComponentInChildren<MeshRenderer>().enabled = false;
        IsCollected = true;

        // Increment achievements
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.GoldRush1);
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.GoldRush2);
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.GoldRush3);

        SoundEffectManager sound = GetComponent<SoundEffectManager>();
        sound.Play();

        _particles.Stop();
    }

    /// <summary>
    /// Called from the CheckpointSaver script after a respawn. Scarab looses on the effect.
    /// </summary>
    public void Respawn()
    {
        _particles.Play();
        GetComponentInChildren<MeshRenderer>().enabled = true;
        IsCollected = false;
        _isMovingToPlayer = false;
    }

    protected void Awake() {
        _trans = transform;
        _particles = GetComponentInChildren<ParticleSystem>();
    }

    /// <summary>
    /// Called when overlapped by another objects collider
    /// </summary>
    protected void OnTriggerEnter(Collider other)
    {
        if (!_isMovingToPlayer && other.tag == "Player")
        {
            _player = other.transform;
            StartCoroutine( MoveToPlayer() );
        }
    }
}
