using System;
using System.Collections;

using UnityEngine;

/// <summary>
/// Lets you set hitpoints on a game object and remove them through collisions.
/// The hitpoints of a player are given by CurrentHitPoints.
/// If CurrentHitPoints is zero then the player die and should be teleported back to the last checkpoint.
/// Checkpoints handle the spawning of the player when the player were to die/revive.
/// </summary>
public class PlayerHitPoints : MonoBehaviour
{
    public Action OnHit;
    public Action OnKill;
    public Action OnRespawn;

    public ParticleSystem _playerDeathEffectPrefab;

    public SoundEffectPlayRandom _killSound;

    public float _waitBeforeRestart = 5;
    public int _startingHitPoints = 1;
    public bool _autoKillOnZeroHitPoints = true;

    private Transform _trans;
    private bool _killing;
    private Checkpoint _checkpoint;
    private ParticleSystem _playerDeathEffect;

    /// <summary>
    /// If the players hitpoints on this object.
    /// </summary>
    public int CurrentHitPoints { get; private set; }

    /// <summary>
    /// Replenishes the hitpoints of the object to the new amount. Must be greater than 0.
    /// </summary>
    public void SetHitPoints(int amount)
    {
        if (amount <= 0)
        {
            Debug.LogError("Amount cannot be smaller or equal to zero. This would otheriwse Kill the player.");
            return;
        }

        CurrentHitPoints = amount;
    }

    /// <summary>
    /// Reduces the CurrentHitPoints with the given amount.
    /// </summary>
    public void HitPlayer(int amount)
	{
        CurrentHitPoints -= amount;
        GameManager.Instance.ActionManager.BandageManager.DetachAll();

        if (OnHit != null)
        {
            OnHit();
        }

        if (_autoKillOnZeroHitPoints && CurrentHitPoints <= 0)
		{
            KillPlayer();
		}
	}

    /// <summary>
    /// Kills the player by freezing and hiding him and spawning him at the last active check point.
    /// </summary>
    public void KillPlayer()
    {
        StartCoroutine(KillPlayerCoroutine());
    }

    private IEnumerator KillPlayerCoroutine()
    {
        if (_killing)
        {
            yield break; // Don't kill the player if allready killing.
        }

        _killing = true;

        // Give achievement if player died in under 5 seconds.
        if (GameManager.Instance.LevelProperties.TimeElapsed <= 5)
        {
            DataManager.Instance.Achievements.IncrementAchievement(AchievementsManager.Achievement.Whoopsy);
        }

        // Track the player's death
        HoneyTracksManagerBase.Space("Android").TrackFeatureUsage("PlayerDeath", GameManager.Instance.LevelSequence.CurrentLevel.ToString(), string.Empty);
		
        if (OnKill != null)
        {
            OnKill();
        }

        // Freeze the player's rigidbody
        _trans.rigidbody.isKinematic = true;

        foreach (Collider col in GetComponents<Collider>())
        {
            col.enabled = false;
        }

        // Play some sound
        _killSound.Play();
        GameManager.Instance.ActionManager.EnableActions(false);

        // Detach the player from the bandages
        GameManager.Instance.ActionManager.BandageManager.DetachAll();

        // Hide the player
        GameManager.Instance.ActionManager.ShowPlayer.Show(false);

        // Show the Death Effect
        ShowDeathEffect();
		
		yield return new WaitForSeconds(_waitBeforeRestart / 2f);
		
        _checkpoint = Checkpoint.GetLastActivatedCheckPoint();
        if (_checkpoint == null)
        {
            GameManager.Instance.LevelSequence.ReloadLevel();
            yield break;
        }

        if (GameManager.Instance.LevelProperties.LivesRemaining > 0)
        {
            RevivePlayer();
        }
        else
        {
            if (!GameManager.Instance.PauseGame.IsPaused)
            {
                GameManager.Instance.PauseGame.Pause(false);
            }

            GameManager.Instance.UIContoller.ShowSaveMeDialog();
        }
    }

    /// <summary>
    /// Revives the play by respawning him at on the last active checkpoint and decreases the available lives.
    /// </summary>
    public void RevivePlayer()
    {
        _checkpoint.OnPlayerRespawn += OnPlayerRespawn;
        _checkpoint.SpawnHere(_waitBeforeRestart / 2f);

        if (GameManager.Instance.LevelProperties.LivesRemaining > 0)
        {
            --GameManager.Instance.LevelProperties.LivesRemaining;
        }

        FindObjectOfType<UILivesController>().UpdateCount();
    }

    /// <summary>
    /// Instantiates the player death effect.
    /// </summary>
    private void ShowDeathEffect()
    {
        if (_playerDeathEffect == null)
        {
            _playerDeathEffect = Instantiate(_playerDeathEffectPrefab) as ParticleSystem;
        }

        _playerDeathEffect.transform.position = _trans.position;
        _playerDeathEffect.Play(true);
    }

    protected void Awake()
    {
        _trans = transform;
    }

    protected void OnEnable()
    {
        CurrentHitPoints = _startingHitPoints;

        if (_playerDeathEffectPrefab == null)
        {
            Debug.LogWarning("Player's death has no effect applied. Are you sure you don't want a glorious death for the Pharaoh?");
            return;
        }
    }

    private void OnPlayerRespawn(Checkpoint spawnedOn)
    {
        spawnedOn.OnPlayerRespawn -= OnPlayerRespawn;

        GameManager.Instance.ActionManager.ShowPlayer.Show(true);
        GameManager.Instance.ActionManager.EnableActions(true);

        foreach (Collider col in GetComponents<Collider>())
        {
            col.enabled = true;
        }

        // Unfreeze the player's rigidbody
        _trans.rigidbody.isKinematic = false;
        _trans.rigidbody.WakeUp();
        _killing = false;

        if (OnRespawn != null)
        {
            OnRespawn();
        }
    }
}
