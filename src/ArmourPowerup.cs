using UnityEngine;

public class ArmourPowerup : PowerupBase
{
    public GameObject _armourPrefab;
    public GameObject _hitEffectPrefab;

    private GameObject _armourModelInstance;
    private PlayerHitPoints _hitPoints;
    private ParticleSystem _hitEffectInstance;
    private int _originalHitPoints;
    
    protected override void SetPowerupLifeTime()
    {
        IsInfinite = true;
    }

    protected override void ApplyPowerup()
    {
        // Instantiate our armour model and position it on the equipment location of the robot
        _armourModelInstance = Instantiate(_armourPrefab) as GameObject;
        Transform trans = _armourModelInstance.transform;

        // Set the armour to be the child of the robot
        trans.parent = GameManager.Instance.ItemEquipmentLocation;
        trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.Euler(Vector3.zero);
        trans.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        
        // Update the player's hit points
        _hitPoints = GetComponent<PlayerHitPoints>();
        _originalHitPoints = _hitPoints.CurrentHitPoints;
        _hitPoints.SetHitPoints(Constants.POWERUP_VALUE_ARMOUR_HITPOINTS);

        // Listen to when the player gets hit
        _hitPoints.OnHit += OnHit;
    }

    protected override void RemovePowerup()
    {
        // Reset the player's hit points
        _hitPoints.OnHit -= OnHit;
        _hitPoints.SetHitPoints(_originalHitPoints);
        Destroy(_armourModelInstance);
    }

    private void OnHit()
    {
        // Instantiate the hit effect
        _hitEffectInstance = (Instantiate(_hitEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
        _hitEffectInstance.transform.position = GameManager.Instance.ItemEquipmentLocation.position;
        _hitEffectInstance.Play(true);
        Destroy(_hitEffectInstance.gameObject, _hitEffectInstance.duration + 0.1f);

        // Destroy this powerup if the player has no more hits left
        if (_hitPoints.CurrentHitPoints == _originalHitPoints)
        {
            DestroyPowerup();
        }
    }
}
