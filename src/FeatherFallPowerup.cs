/*
 * Raises the player's rigidbody drag while active to slow falls and jumps, and parents an optional
 * effect to this object. Removal subtracts the same _dragIncrease, so drag returns to its earlier
 * value as long as that field is unchanged in between.
 */
using UnityEngine;

/// <summary>
/// Adjusts the player's drag when falling/jumping to give the illusion of a slower fall.
/// </summary>
public class FeatherFallPowerup : PowerupBase
{
    public float _dragIncrease = 3;
    public GameObject _featherFallEffectPrefab;
    public bool _makeInfinite;

    private GameObject _featherFallEffectInstance;

    protected override void SetPowerupLifeTime()
    {
        if (_makeInfinite)
        {
            IsInfinite = true;
        }
        else
        {
            LifeTimeSeconds = Constants.POWERUP_TIME_FEATHER_FALL;
        }
    }

    protected override void ApplyPowerup()
    {
        GameManager.Instance.Player.rigidbody.drag += _dragIncrease;

        if (_featherFallEffectPrefab != null)
        {
            _featherFallEffectInstance = Instantiate(_featherFallEffectPrefab) as GameObject;
            Transform trans = _featherFallEffectInstance.transform;
            trans.parent = transform;
            // Snaps the effect onto this object, since instantiating alone leaves it at the
            // prefab's own position.
            trans.position = trans.parent.position;
        }
    }

    protected override void RemovePowerup()
    {
        GameManager.Instance.Player.rigidbody.drag -= _dragIncrease;
        Destroy(_featherFallEffectInstance);
    }
}
