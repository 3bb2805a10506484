/*
 * Copies the challenge manager's killed-snake count into this object's UILabel when
 * UpdateKilledSnakesUI is called.
 */
using UnityEngine;

public class C04SnakesKilledUI : MonoBehaviour {
    private UILabel _label;

    public void UpdateKilledSnakesUI() {
        _label.text = C04ChallengeManager.Instance.KilledSnakes.ToString();
    }

    void OnEnable() {
        _label = GetComponent<UILabel>();
    }
}
