/*
 * Runs one spawn point that shows a snake, a scorpion or nothing at random intervals. While
 * enabled, a coroutine rolls Random.Range(0, _seed), splits the range into thirds (None, Snake,
 * Scorpion), activates the chosen child and resets the other. It then waits between the min and
 * max respawn times. If _destroyIfNone is set, a None result destroys the whole spawn point;
 * otherwise each round first clears both children. OnEnable starts the loop, and Disable ends it
 * and hides the object.
 */
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

public class C04EnemyParentHandler : MonoBehaviour {
    public C04EnemyHandler _snake;
    public C04EnemyHandler _scorpion;

    public bool _destroyIfNone;

    public int _minRespawnTime = 2;
    public int _maxRespawnTime = 4;

    /// <summary>
    /// Upper bound for the spawn roll; -1 is logged as an error in OnEnable.
    /// </summary>
    public int _seed = -1;

    private bool IsEnabled { get; set; }
    public int MinRespawnTime { get { return _minRespawnTime; } set { _minRespawnTime = value; } }
    public int MaxRespawnTime { get { return _maxRespawnTime; } set { _maxRespawnTime = value; } }

    public enum SpawnState {
        None,
        Snake,
        Scorpion
    }

    private IEnumerator SpawnRandom() {
        while(IsEnabled) {
            // Clears both children before the new roll so the previous enemy never stays visible.
            // This is skipped with _destroyIfNone, because a None there would destroy the spawn
            // point.
            if (!_destroyIfNone) {
                SpawnEnemy(SpawnState.None);
            }

            // The integer overload excludes the upper bound, giving 0 to _seed-1.
            int randomValue = Random.Range(0,_seed);
            SpawnState spawnState;

            // Both thresholds use integer division before rounding. With _seed 10: 10/3 = 3, so
            // 0–2 is None; 3*2 = 6, so 3–5 is Snake; 6–9 is Scorpion.
            if(randomValue < Mathf.RoundToInt(_seed / 3)){
                spawnState = SpawnState.None;
            }
            else if(randomValue < Mathf.RoundToInt(_seed / 3 * 2)) {
                spawnState = SpawnState.Snake;
            }
            else {
                spawnState = SpawnState.Scorpion;
            }

            SpawnEnemy(spawnState);

            // Integer overload with exclusive max, so the defaults 2 and 4 give waits of 2 or 3
            // seconds.
            int randomWait = Random.Range(_minRespawnTime, _maxRespawnTime);
            yield return new WaitForSeconds(randomWait);
        }
    }

    public void SpawnEnemy(SpawnState state) {
        if (state == SpawnState.None) {
            if(_destroyIfNone) {
                // Once the object is destroyed, the coroutine does not resume after its wait.
                Destroy(gameObject);
                return;
            }
            
            _snake.ResetEnemy();
            _scorpion.ResetEnemy();
        }
        else if(state == SpawnState.Snake) {
            _snake.gameObject.SetActive(true);
            _scorpion.ResetEnemy();
        }
        else if(state == SpawnState.Scorpion) {
            _snake.ResetEnemy();
            _scorpion.gameObject.SetActive(true);
        }
    }

    public void Disable() {
        IsEnabled = false;
        gameObject.SetActive(false);
    }

    void OnEnable() {
        if(_scorpion == null) {
            Debug.LogError("Scorpion cannot be set to null in gameObject: " + gameObject.name);
        }

        if(_snake == null) {
            Debug.LogError("Snake cannot be set to null in gameObject: " + gameObject.name);
        }

        if(_seed == -1) {
            Debug.LogError("Seed cannot be set to -1 in gameObject: " + gameObject.name);
        }

        IsEnabled = true;
        // Every enable starts a fresh loop; deactivating the object stops any running one.
        StartCoroutine(SpawnRandom());
    }
}
