/*
 * On activation, every listed boulder falls, the gravity well activates and the lights dim toward
 * black. Deactivation does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class L15FinalSection : ActivatableObject {
    public List<Rigidbody> _fallingBoulders;
    public List<Light> _lights;
    public GravityWell _gravityWell;

    public override void Activate() {
        foreach(Rigidbody boulder in _fallingBoulders) {
            Debug.Log(boulder.name);
            boulder.isKinematic = false;
            boulder.WakeUp();
        }

        _gravityWell.Activate();
        StartCoroutine(FadeOutLights());
    }

    private IEnumerator FadeOutLights() {
        while(enabled) {
            foreach(Light light in _lights) {
                // Each pass moves a light 10% of its remaining way to black, one light per frame,
                // for as long as this component is enabled.
                light.color = Color.Lerp(light.color, Color.black, .1f);
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
        }
    }

    protected override void DeactivateNow() {
    }
}
