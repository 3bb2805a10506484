/*
 * One collectible scarab. When something tagged Player enters its trigger and the scarab is
 * uncollected, a coroutine pulls it toward that object with an accelerating lerp until it is
 * within half a unit. Once there, it tells the challenge manager, hides its mesh, marks itself
 * collected, increments three achievements, plays its sound and stops its particles. Respawn shows
 * it again and clears both flags. Disable hides it and marks it collected, which makes it
 * available for the manager's random respawn.
 */
using System.Collections;
using UnityEngine;

public class C05Scarab : MonoBehaviour {

    public float _initialSpeed = 5f;
    private Transform _trans;
    private Transform _player;
    private bool _isMovingToPlayer = false;
    private ParticleSystem _particles;

    public bool IsCollected { get; private set;}

    private IEnumerator MoveToPlayer() {
        _isMovingToPlayer = true;

        float distance = Vector3.Distance(_trans.position, _player.position);

        float speed = _initialSpeed;
        // The lerp fraction is speed * deltaTime and speed grows by _initialSpeed * totalTime each
        // step. With 5 and steps of 0.02, the first fraction is 0.1, then speed becomes 5.2.
        float totalTime = Time.deltaTime;
        while(distance > .5f) {
            _trans.position = Vector3.Lerp(_trans.position, _player.position, speed * Time.deltaTime);
            distance = Vector3.Distance(_trans.position, _player.position);
            totalTime += Time.deltaTime;
            speed += (_initialSpeed * totalTime);

            yield return new WaitForFixedUpdate();
        }


        // Collection is reported only after the scarab reaches the player.
        C05ChallengeManager.Instance.ScarabCollected();

        GetComponentInChildren<MeshRenderer>().enabled = false;
        IsCollected = true;

        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.GoldRush1);
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.GoldRush2);
        DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.GoldRush3);

        SoundEffectManager sound = GetComponent<SoundEffectManager>();
        sound.Play();

        _particles.Stop();
    }

    public void Respawn() {
        if(particleSystem == null) {
            _particles = GetComponentInChildren<ParticleSystem>();
        }

        _particles.Play();
        GetComponentInChildren<MeshRenderer>().enabled = true;
        IsCollected = false;
        // Clearing this lets the trigger start another pull after respawn; nothing else resets it.
        _isMovingToPlayer = false;
    }

    public void Disable() {
        if(particleSystem == null) {
            _particles = GetComponentInChildren<ParticleSystem>();
        }

        _particles.Stop();
        GetComponentInChildren<MeshRenderer>().enabled = false;
        // Counted as collected so the manager's SpawnRandomScarab can pick this scarab again.
        IsCollected = true;
    }

    void Awake() {
        _trans = transform;
        _particles = GetComponentInChildren<ParticleSystem>();
    }

    void OnTriggerEnter(Collider other) {
        // Ignores further triggers while a pull is in progress.
        if(!_isMovingToPlayer) {
            if(other.tag == "Player") {
                if(IsCollected) {
                    return;
                }

                _player = other.transform;

                StartCoroutine(MoveToPlayer());
            }
        }
    }
}
