/*
 * When a non-trigger collider on an allowed layer enters this object's trigger, it runs all of the
 * object's AnimateObject effects with the chosen fade type.
 */
using UnityEngine;

[RequireComponent(typeof(Collider), typeof(AnimateObject))]
public class AnimateObjectOnTriggerEnter : MonoBehaviour {

	public AnimateObject.FadeTypes _fadeType;
	private AnimateObject _animateObject;

	public LayerMask _layerMask = ~0;
	
	protected void Awake() {
		_animateObject = GetComponent<AnimateObject>();
	}
	
	protected void OnTriggerEnter(Collider other) {
		if (other.isTrigger) { return; }

		int otherLayermask = 1 << other.gameObject.layer;
		if (_layerMask == ~0 || ((otherLayermask & _layerMask) != 0)) {
			_animateObject.DoAllAnimations(_fadeType);
		}
	}
}
