/*
 * Spawns floating time-change labels. A gain shows as "+N" and a loss as the raw number. Each
 * label is instantiated from its prefab, parented under this object at unit scale and placed at
 * this object's position.
 */
using UnityEngine;

public class C04UIController : MonoBehaviour {
    public GameObject _increaseTimePrefab;
    public GameObject _decreaseTimePrefab;

    public void ShowIncreaseTime(int seconds) {
        Transform transform = (Instantiate(_increaseTimePrefab) as GameObject).transform;
        transform.GetComponentInChildren<UILabel>().text = string.Format("+{0}", seconds);
        // Parenting comes before the scale reset so the label ends at scale 1 inside this
        // hierarchy.
        transform.parent = this.transform;
        transform.localScale = new Vector3(1, 1, 1);
        transform.position = transform.parent.position;
    }

    public void ShowDecreaseTime(int seconds) {
        Transform transform = (Instantiate(_decreaseTimePrefab) as GameObject).transform;
        // No sign is added, so a caller passing -3 shows "-3".
        transform.GetComponentInChildren<UILabel>().text = seconds.ToString();
        transform.parent = this.transform;
        transform.localScale = new Vector3(1, 1, 1);
        transform.position = transform.parent.position;
    }
}
