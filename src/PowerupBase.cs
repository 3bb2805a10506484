using System.Collections;

using UnityEngine;

/// <summary>
/// Base class for powerups like bandages, or health upgrades.
/// Contains basic functionality like deciding when to get revoked and removing itself.
/// </summary>
public abstract class PowerupBase : MonoBehaviour
{
    protected abstract void SetPowerupLifeTime();
    protected abstract void ApplyPowerup();
    protected abstract void RemovePowerup();

    private PlayerHitPoints _playerHitPoints;

    public bool IsInfinite { get; protected set; } 
    public float LifeTimeSeconds { get; protected set; }
    public bool IsSkinPowerUp { get; set; }

    private IEnumerator PowerupLifeTime()
    {
        SetPowerupLifeTime();
        ApplyPowerup();

        if (IsInfinite)
        {
            yield break;
        }

        if (LifeTimeSeconds == 0)
        {
            Debug.LogError("Powerup LifeTimeSeconds was not set! The Powerup will be removed immediately!");
        }

        yield return new WaitForSeconds(LifeTimeSeconds);

        DestroyPowerup();
    }

    /// <summary>
    /// Sets the lifetime for the powerup.
    /// Applies the powerup and removes the powerup after the preset lifetime.
    /// </summary>
    public void StartPowerup()
    {
        _playerHitPoints = GameManager.Instance.Player.GetComponent<PlayerHitPoints>();
        _playerHitPoints.OnKill += OnPlayerDeath;

        StartCoroutine(PowerupLifeTime());
    }

    /// <summary>
    /// Disables the powerup by revoking the perks associated with it.
    /// Then the gameobject is destroyed.
    /// </summary>
    public void DestroyPowerup()
    {
        _playerHitPoints.OnKill -= OnPlayerDeath;

        RemovePowerup();
        Destroy(this);
    }

    private void OnPlayerDeath()
    {
        if (!IsSkinPowerUp)
        {
            DestroyPowerup();
        }
    }
}
