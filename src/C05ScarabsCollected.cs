/*
 * Copies the challenge manager's scarab count into this object's UILabel when UpdateLabelUI is
 * called.
 */
using UnityEngine;

public class C05ScarabsCollected : MonoBehaviour {
    private UILabel _label;

    public void UpdateLabelUI() {
        _label.text = C05ChallengeManager.Instance.ScarabsCollected.ToString();
    }

    void OnEnable() {
        _label = GetComponent<UILabel>();
    }
}
