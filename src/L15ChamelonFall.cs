using UnityEngine;

public class L15ChamelonFall : MonoBehaviour {
    void OnEnable() {
        // Replaces any handler already set on this object's OnCollider.
        GetComponent<OnCollider>().OnEnter = OnEnter;
    }

    private void OnEnter(Collision collision) {
        // Only an object on the Player layer triggers the fall. This object then becomes
        // non-kinematic so it drops, "Ouch!!" is shown, and its collider is removed one second
        // later.
        if(collision.gameObject.layer == LayerMask.NameToLayer("Player")) {
            rigidbody.isKinematic = false;
            rigidbody.WakeUp();
            GameManager.Instance.UIContoller.ShowMessage("Ouch!!");
            Destroy(gameObject.collider, 1);
        }
    }
}
