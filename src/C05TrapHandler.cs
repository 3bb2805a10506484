/*
 * Adds _timeDecrease to the scarab challenge timer whenever an object on an accepted layer
 * collides with or enters this trap, and shows that value as a popup. A _collideWith of -1 accepts
 * any layer. Both collision and trigger contact apply the change.
 */
using UnityEngine;

public class C05TrapHandler : MonoBehaviour {
    public int _timeDecrease;
    public LayerMask _collideWith = -1;

    void OnEnable() {
        // A value of 0 would change nothing, so it is logged as a setup error.
        if(_timeDecrease == 0) {
            Debug.LogError(string.Format("TimeDecrease cannot be set to 0 in {0}", gameObject.name));
        }
    }

    void OnCollisionEnter(Collision collision) {
        int layer = 1 << collision.gameObject.layer;
        if (_collideWith == -1 || (layer & _collideWith) != 0) {
            // UpdateTime adds the value as-is, so a penalty must be negative; for example, -3
            // removes three seconds.
            C05ChallengeManager.Instance.UpdateTime(_timeDecrease);
            C05ChallengeManager.Instance.C04UIContoller.ShowDecreaseTime(_timeDecrease);
        }
    }

    void OnTriggerEnter(Collider collision) {
        int layer = 1 << collision.gameObject.layer;
        if(_collideWith == -1 || (layer & _collideWith) != 0) {
            C05ChallengeManager.Instance.UpdateTime(_timeDecrease);
            C05ChallengeManager.Instance.C04UIContoller.ShowDecreaseTime(_timeDecrease);
        }
    }
}
