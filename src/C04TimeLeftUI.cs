/*
 * Copies the challenge manager's remaining time into this object's UILabel when UpdateTimeUI is
 * called.
 */
using UnityEngine;

public class C04TimeLeftUI : MonoBehaviour {
    private UILabel _label;

    public void UpdateTimeUI() {
        _label.text = C04ChallengeManager.Instance.RemainingTime.ToString();
    }

    void OnEnable() {
        _label = GetComponent<UILabel>();
    }
}
