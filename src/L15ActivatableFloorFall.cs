/*
 * On activation, it stops the chameleon's layer from colliding with PickUpObjects, stops the
 * listed falling platforms from respawning and starts a staged collapse. The collapse detaches all
 * bandages and waits 3 seconds. It then drops each floor briefly, one at a time, releases them all
 * 5 seconds later, and destroys them about 11 seconds after that. Deactivation does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class L15ActivatableFloorFall : ActivatableObject {
    public List<Transform> _fallingFloors;
    public List<FallingPlatform> _fallingPlatforms;
    public Collider _chameleonCollider;

	public override void Activate() {
        IsActivated = true;

        if(_chameleonCollider != null) {
            // IgnoreLayerCollision applies to every object on both layers, not just this collider.
            Physics.IgnoreLayerCollision(_chameleonCollider.gameObject.layer, LayerMask.NameToLayer("PickUpObjects"));
        }

        foreach(FallingPlatform platform in _fallingPlatforms) {
            platform._respawn = false;
        }

        StartCoroutine(FloorFall());
    }

    private IEnumerator FloorFall() {
        GameManager.Instance.ActionManager.BandageManager.DetachAll();
        yield return new WaitForSeconds(3);

        foreach(Transform floor in _fallingFloors) {
            floor.rigidbody.isKinematic = false;
            floor.rigidbody.WakeUp();

            // Each floor moves freely for three physics steps, then is frozen again, giving a
            // short drop per floor.
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();

            floor.rigidbody.isKinematic = true;
        }

        yield return new WaitForSeconds(5);

        foreach(Transform floor in _fallingFloors) {
            floor.rigidbody.isKinematic = false;
            floor.rigidbody.WakeUp();
        }

        yield return new WaitForSeconds(10);

        foreach(Transform floor in _fallingFloors) {
            // Each floor is destroyed one second after this call.
            Destroy(floor.gameObject, 1);
        }
    }

    protected override void DeactivateNow() {
    }
}
