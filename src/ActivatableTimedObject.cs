using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class ActivatableTimedObject : ActivatableObject {

    /// <summary>
    /// The supply timers. Ups all connected labels.
    /// </summary>
    public List<UILabel> _timerLabels;

    /// <summary>
    /// The effect to play when the supply time runs out.
    /// </summary>
    public Transform _destroyEffectPrefab;

    /// <summary>
    /// The lifeTime of the object.
    /// </summary>
    /// <value>The time.</value>
    private float _time = 0f;
    public float Time {
        get { return _time; }
        set { _time = value; }
    }

    public override void Activate() {
        IsActivated = true;

        // Update deactivationDelay. This makes sure if the deactivation time for the parent class is different in the inspector, it will be overwritten.
        _deactivationDelay = Time;

        // Start timer
        StartCoroutine(UpdateTimerCoroutine());

        // Deactivate if requested.
        if (_autoDeactivate) {
            Deactivate();
        }
    }

    /// <summary>
    /// Checks for any errors.
    /// </summary>
    /// <returns></returns>
    private string ErrorChecks() {
        return string.Empty;
    }

    protected override void DeactivateNow() {
        IsActivated = false;
    }

    /// <summary>
    /// Destroys the time supply stuff.
    /// </summary>
    /// <returns></returns>
    private IEnumerator DestroyObject() {
        _destroyEffectPrefab.particleSystem.Play();
        rigidbody.isKinematic = true;
        Collider[] colliders = GetComponents<Collider>();
        foreach (Collider collider in colliders) {
            collider.enabled = false;
        }

        // Drop bandage if attached to the object about to explode.
        Bandage pickUpBandage = GameManager.Instance.ActionManager.BandageManager.PickupBandage;
        if (pickUpBandage != null && pickUpBandage.AttachedTo == gameObject) {
            GameManager.Instance.ActionManager.BandageManager.Detach(pickUpBandage);
        }

        // Create list of renderers
        List<Renderer> enemyRenderers = new List<Renderer>(GetComponentsInChildren<SkinnedMeshRenderer>());
        enemyRenderers.AddRange(GetComponentsInChildren<MeshRenderer>());

        // Hide the object.
        foreach (Renderer rend in enemyRenderers) {
            rend.enabled = false;
        }

        yield return new WaitForSeconds(0.5f);

        // Destroy object.
        Destroy(gameObject);
    }

    /// <summary>
    /// Updates all connected timer labels.
    /// </summary>
    private IEnumerator UpdateTimerCoroutine() {
        while (IsActivated && _time > 0) {
            yield return new WaitForSeconds(1f);
            _time -= 1;

            // Update labels.
            foreach (UILabel label in _timerLabels) {
                label.text = ConvertSecondsToMinutes(_time);
            }
        }

        // Disable labels so it wont show the 0:00 when destroyed.
        foreach (UILabel label in _timerLabels) {
            label.gameObject.SetActive(false);
        }

        // Timer is over. Destroy object.
        StartCoroutine(DestroyObject());
    }

    /// <summary>
    /// Returns a string formatted in a time format. Takes a float.
    /// </summary>
    /// <param name="timeInSeconds"></param>
    /// <returns></returns>
    private string ConvertSecondsToMinutes(float timeInSeconds) {
        TimeSpan time = TimeSpan.FromSeconds(timeInSeconds);

        // double digits
        string secondsString = time.Seconds.ToString();
        if (time.Seconds.ToString().Length <= 1) {
            secondsString = string.Format("0{0}", time.Seconds.ToString());
        }

        return string.Format("{0}:{1}", time.Minutes, secondsString);
    }

    protected void OnEnable() {
        // Checks.
        if (ErrorChecks().Length > 0) {
            Debug.LogError(ErrorChecks());
        }

        // Update texts
        foreach (UILabel label in _timerLabels) {
            label.text = ConvertSecondsToMinutes(_time);
        }

        if (IsActivated) {
            Activate();
        }
        else {
            DeactivateNow();
        }
    }

}
