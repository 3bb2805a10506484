/*
 * Tracks hit points for a single snake or scorpion enemy and handles its death. Each colliding
 * object on an accepted layer subtracts its HitObject strength. When points reach zero, the kill
 * is reported to the challenge manager with a time change, the matching sound and particle effect
 * play, and the enemy hides itself. Awake caches the effect and sound from the two assigned
 * "killed" objects, and OnEnable sets the starting points by enemy type. ResetEnemy is also what
 * the parent spawner calls to clear this slot.
 */
using UnityEngine;

public class C04EnemyHandler : MonoBehaviour {
    public EnemyAchievementsHandler.Enemies _enemy;
    public GameObject _snakeKilled;
    public GameObject _scorpionKilled;
    private SoundEffectManager _snakeKilledSound;
    private SoundEffectManager _scorpionKilledSound;
    private ParticleSystem _snakeKilledEffect;
    private ParticleSystem _scorpionKilledEffect;
    /// <summary>
    /// A value of -1 accepts every layer; any other value is treated as a layer bitmask.
    /// </summary>
    public LayerMask _collideWith = -1;
    public int _killSnakeTimeIncrease = 2;
    /// <summary>
    /// Default is negative because it is passed as-is to KilledScorpion.
    /// </summary>
    public int _hitScorpionTimeDecrease = -3;
    private int _initialEnemyHitPoints = 0;
    private int _enemyHitPoints = 0;

    public void ResetEnemy() {
        _enemyHitPoints = _initialEnemyHitPoints;
        gameObject.SetActive (false);
    }

    void Awake() {
        if (_snakeKilled == null) {
            Debug.LogError("Snaked killed object cannot be null in gameObject: " + gameObject.name);
            // Returns at the first missing object, so neither effect nor sound gets cached.
            return;
        }

        if (_scorpionKilled == null) {
            Debug.LogError("Scorpion killed object cannot be null in gameObject: " + gameObject.name);
            return;
        }

        _snakeKilledEffect = _snakeKilled.GetComponentInChildren<ParticleSystem>();
        _snakeKilledSound = _snakeKilled.GetComponentInChildren<SoundEffectManager>();

        _scorpionKilledEffect = _scorpionKilled.GetComponentInChildren<ParticleSystem>();
        _scorpionKilledSound= _scorpionKilled.GetComponentInChildren<SoundEffectManager>();
    }

    void OnEnable() {
        if(_enemy == EnemyAchievementsHandler.Enemies.Snake) {
            // A snake needs 2 points of damage; a scorpion, or any other type, needs 1.
            _initialEnemyHitPoints = 2;
            _enemyHitPoints = 2;
        }
        else {
            _initialEnemyHitPoints = 1;
            _enemyHitPoints = 1;
        }
    }

    void OnCollisionEnter(Collision collision) {
        // Turns the layer index into its mask bit, e.g. layer 8 becomes 256, so it can be ANDed
        // with _collideWith.
        int layer = 1 << collision.gameObject.layer;
        if (_collideWith == -1 || (layer & _collideWith) != 0) {
            if(_enemy == EnemyAchievementsHandler.Enemies.Snake) {
                // Expects the colliding object to carry a HitObject. For example, strength 1 takes
                // a snake from 2 to 1, and a second such hit kills it.
                _enemyHitPoints -= collision.gameObject.GetComponent<HitObject>()._hitStrength;
                if(_enemyHitPoints <= 0) {
                    C04ChallengeManager.Instance.KilledSnake(_killSnakeTimeIncrease);
                    _snakeKilledSound.Play();
                    _snakeKilledEffect.Play();
                    // Deactivating here means the next SetActive(true) from the parent runs
                    // OnEnable and restores full points.
                    ResetEnemy();
                }
            }
            else if(_enemy == EnemyAchievementsHandler.Enemies.Scorpion) {
                _enemyHitPoints -= collision.gameObject.GetComponent<HitObject>()._hitStrength;
                if(_enemyHitPoints <= 0) {
                    C04ChallengeManager.Instance.KilledScorpion(_hitScorpionTimeDecrease);
                    _scorpionKilledSound.Play();
                    _scorpionKilledEffect.Play();
                    ResetEnemy();
                }
            }
        }
    }
}
