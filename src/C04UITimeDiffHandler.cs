/*
 * Destroys its parent object 0.1 seconds after its TweenAlpha's delay plus duration have elapsed.
 */
using UnityEngine;

public class C04UITimeDiffHandler : MonoBehaviour {
    void OnEnable() {
        TweenAlpha tween = GetComponent<TweenAlpha>();
        Destroy(transform.parent.gameObject, tween.delay + tween.duration + .1f);
    }
}
