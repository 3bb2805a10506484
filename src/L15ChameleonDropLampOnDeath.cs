/*
 * When the boss dies, it removes the collider, hit, rope, line and hinge components from this
 * object and activates each listed door. The death handler is subscribed only while this component
 * is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class L15ChameleonDropLampOnDeath : MonoBehaviour {
    public EnemyHitPoints _enemyHitPoints;
    public List<AnimatedActivatableObject> _doorsToOpen;

    void OnEnable() {
        _enemyHitPoints.OnEnemyDeath += OnBossDeath;
    }

    void OnDisable() {
        _enemyHitPoints.OnEnemyDeath -= OnBossDeath;
    }

    private void OnBossDeath() {
        Destroy(GetComponent<SphereCollider>());
        Destroy(GetComponent<HitOtherOnCollide>());
        Destroy(GetComponent<DrawRope>());
        Destroy(GetComponent<LineRenderer>());
        Destroy(GetComponent<HingeJoint>());

        foreach(AnimatedActivatableObject door in _doorsToOpen) {
            door.Activate();
        }
    }
}
