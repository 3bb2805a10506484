using UnityEngine;
using System.Collections;

public class ActivatableSpawnableObject : ActivatableObject {

    [System.Serializable]
    public class SpawnObject {

        /// <summary>
        /// The object to spawn.
        /// </summary>
        public GameObject spawnableObject;

        /// <summary>
        /// Set to a value other than 0 to spawn that object as a timed object. Timer is in seconds.
        /// </summary>
        public int timedObjectTimer = 0;

    }

    /// <summary>
    /// How often to spawn the object i seconds.
    /// </summary>
    public float _frequency = 0f;

    /// <summary>
    /// The object to spawn, and it's options.
    /// </summary>
    public SpawnObject _spawnableObject;

    /// <summary>
    /// Set to true to allow the spawned object to destroy itself.
    /// </summary>
    public bool _destroysObject = false;

    /// <summary>
    /// How long until the spawned object is destroyed. Only works if destroysObject is set to true.
    /// </summary>
    public float _destroyAfter = 0f;

    /// <summary>
    /// Active sequence running.
    /// </summary>
    private bool _isSpawning = false;

    public override void Activate() {
        IsActivated = true;

        // Start the spawning sequence.
        StartCoroutine(SpawnCoroutine());

        // Deativate after spawning.
        if (_autoDeactivate) {
            Deactivate();
        }
    }

    /// <summary>
    /// Checks for any errors.
    /// </summary>
    /// <returns></returns>
    private string ErrorChecks() {
        if (_spawnableObject == null) {
            return string.Format("Spawnable Object Prefab is not assigned on {0}.", gameObject.name);
        }

        if (_frequency == 0) {
            return string.Format("Spawnable Object frequency is not assigned on {0}.", gameObject.name);
        }

        return string.Empty;
    }

    protected override void DeactivateNow() {
        IsActivated = false;
    }

    /// <summary>
    /// Spawns objects every *x* seconds.
    /// </summary>
    /// <returns></returns>
    private IEnumerator SpawnCoroutine() {
        // Abort function if active sequence is already running.
        if (_isSpawning) {
            yield break;
        }

        // Mark the sequence as running.
        _isSpawning = true;

        while (IsActivated) {
            // Spawn new spawnable object.
            Transform _spawnableObjectInstance = (Instantiate(_spawnableObject.spawnableObject) as GameObject).transform;

            // Set position to transform.
            _spawnableObjectInstance.position = transform.position;

            // If a timer is defined, and the object has a timed ability, set it and start it.
            if (_spawnableObject.timedObjectTimer != 0 && _spawnableObjectInstance.GetComponent<ActivatableTimedObject>()) {
                _spawnableObjectInstance.GetComponent<ActivatableTimedObject>().Time = _spawnableObject.timedObjectTimer;
                _spawnableObjectInstance.GetComponent<ActivatableTimedObject>().Activate();
            }

            // Should the spanwned object destroy itself.
            if (_destroysObject) {
                Destroy(_spawnableObjectInstance.gameObject, _destroyAfter);
            }

            // Wait for frequency.
            yield return new WaitForSeconds(_frequency);
        }

        // Timer has ran. Reset.
        _isSpawning = false;
    }

    protected void OnEnable() {
        // Checks.
        if (ErrorChecks().Length > 0) {
            Debug.LogError(ErrorChecks());
        }

        // Disabling stopped any running sequence before it could reset the flag.
        _isSpawning = false;

        if (IsActivated) {
            Activate();
        }
        else {
            DeactivateNow();
        }
    }

}
