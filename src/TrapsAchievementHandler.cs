/*
 * Awards player achievements when the HitObject on this object reports a player hit, choosing the
 * achievement from the trap kind set in the inspector. The hit points passed with the hit are
 * stored first, because the fire trap award depends on them.
 */
using UnityEngine;

public class TrapsAchievementHandler : MonoBehaviour {

    public enum Traps {
        None, 
        Spikes,
        FireTrap,
        Boulder,
        ArrowTrap,
        SwingingTrap
    }

    public Traps _trap;

    private HitObject _hitObject;
    private PlayerHitPoints _playerHitPoints;

    private void IncrementAchievement() {
        switch (_trap) {
            case Traps.Spikes: 
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Spiked);
                break;

            case Traps.FireTrap:
                // A fire trap hit grants HolySmokes only when the player still has nonzero hit
                // points. FlamingPhero is granted on every fire trap hit.
                if (_playerHitPoints.CurrentHitPoints != 0) {
                    DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.HolySmokes);
                }

                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.FlamingPhero);
                break;

            case Traps.Boulder:
                DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.CrushingBlow);
                break;

            // Arrow and swinging trap hits award nothing.
            case Traps.ArrowTrap:
                break;

            case Traps.SwingingTrap:
                break;
        }
    }

    protected void Awake() {
        _hitObject = GetComponent<HitObject>();
        _hitObject.OnHitPlayer += OnHitPlayer;
    }

    protected void OnEnable() {
        if (_trap == Traps.None) {
            Debug.LogError("Traps cannot be set to null in gameObject " + string.Format("{0}!", gameObject.name));
        }
    }

    protected void OnHitPlayer(HitObject hitObject, PlayerHitPoints hitPoints) {
        _playerHitPoints = hitPoints;
        IncrementAchievement();
    }
}
