/*
 * Copies the scarab challenge's remaining time into this object's UILabel when UpdateTimeUI is
 * called.
 */
using UnityEngine;




public class C05TimeLeftUI : MonoBehaviour {
    private UILabel _label;

    public void UpdateTimeUI() {
        _label.text = C05ChallengeManager.Instance.RemainingTime.ToString();
    }

    void OnEnable() {
        _label = GetComponent<UILabel>();
    }
}
