/*
 * Marks a respawn point that activates when a Player-tagged collider enters its trigger. Activate
 * plays effects, turns off the trigger, records itself as the last activated checkpoint and raises
 * OnActivated. SpawnHere runs a coroutine that moves the player, plays a respawn effect, raises
 * OnPlayerRespawn partway through and then places Madu near the player. Static helpers find the
 * closest activated checkpoint or the last one activated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Checkpoint : ActivatableObject
{
    private const string SPAWN_POINT = "SpawnPoint";
    private const string ACTIVATED_EFFECT = "ActivatedEffect";
    private const string SMOKE_EFFECT = "SmokeEffect";
    
    public System.Action<Checkpoint> OnPlayerRespawn;
    public System.Action<Checkpoint> OnActivated;

    public GameObject _respawnEffectPrefab;

    public Color _activatedColor = new Color(1, 0.92f, 0.016f, 0.667f);
    private Color _deactivateColor;

    public Vector3 SpawnPoint { get; private set; }

    private ParticleSystem _activatedEffect;
    private ParticleSystem _smokeEffect;
    private Light _activatedLight;

    private ParticleSystem _respawnEffect;

    private Transform _playerTrans;
    private Transform _maduTrans;

    private SoundEffectManager _sfx;

    /// <summary>
    /// IsActivated and _lastActivated are set before OnActivated fires, so listeners see the
    /// finished state. Turning off the collider stops the trigger from firing again until
    /// DeactivateNow turns it back on.
    /// </summary>
    public override void Activate()
    {
        GameManager.Instance.UIContoller.ShowMessage("Checkpoint   Reached!");

        IsActivated = true;
        _activatedEffect.Play(true);
        _smokeEffect.startColor = _activatedColor;
        _activatedLight.enabled = true;
        _sfx.Play();
        collider.enabled = false;

        _lastActivated = this;

        if (OnActivated != null)
        {
            OnActivated(this);
        }

        if (_autoDeactivate)
        {
            Deactivate();
        }
    }

    protected override void DeactivateNow()
    {
        IsActivated = false;
        _activatedEffect.Stop(true);
        _smokeEffect.startColor = _deactivateColor;
        _activatedLight.enabled = false;
        collider.enabled = true;
    }

    public void SpawnHere(float delay)
    {
        StartCoroutine(Spawn(delay));
    }

    private IEnumerator Spawn(float delay)
    {
        _playerTrans.GetComponent<BandageManager>().enabled = false;

        _sfx.Play();
        _playerTrans.position = SpawnPoint;
        yield return new WaitForSeconds(delay);

        ShowRespawnEffect();
        // Waits half of the effect's duration, which is read only after ShowRespawnEffect has
        // created the effect. With delay 1 and a 2 second effect, OnPlayerRespawn fires about 2
        // seconds after SpawnHere.
        yield return new WaitForSeconds(_respawnEffect.duration / 2);

        if (OnPlayerRespawn != null)
        {
            OnPlayerRespawn(this);
        }

        _playerTrans.GetComponent<BandageManager>().enabled = true;
        // Sets the position again so the player ends on the spawn point whatever moved it during
        // the waits; Madu then goes 3 units above the player plus the MaduFollow offset.
        _playerTrans.position = SpawnPoint;
        _maduTrans.position = _playerTrans.position + Vector3.up * 3 + _maduTrans.GetComponent<MaduFollow>().MaduOffsetVector;
    }

    private void ShowRespawnEffect()
    {
        if (_respawnEffect == null)
        {
            _respawnEffect = (Instantiate(_respawnEffectPrefab) as GameObject).GetComponent<ParticleSystem>();
        }

        _respawnEffect.transform.position = _playerTrans.position;
        _respawnEffect.Play();
    }

    protected void Awake()
    {
        Transform thisTrans = transform;

        // Expects children named SpawnPoint, ActivatedEffect and SmokeEffect; the light may sit on
        // any child.
        SpawnPoint = thisTrans.FindChild(SPAWN_POINT).position;

        _activatedEffect = thisTrans.FindChild(ACTIVATED_EFFECT).GetComponent<ParticleSystem>();
        _smokeEffect = thisTrans.FindChild(SMOKE_EFFECT).GetComponent<ParticleSystem>();

        _activatedLight = thisTrans.GetComponentInChildren<Light>();

        _sfx = GetComponent<SoundEffectManager>();

        _deactivateColor = _smokeEffect.startColor;

        _playerTrans = GameManager.Instance.Player.transform;
        _maduTrans = GameManager.Instance.Madu.transform;
    }

    protected void OnEnable()
    {
        // Reapplies the state that matches IsActivated, so re-enabling an activated checkpoint
        // repeats the message, sound, events and _lastActivated update.
        if (IsActivated) Activate();
        else DeactivateNow();
    }

    protected void OnTriggerEnter(Collider collider)
    {
        if (collider.tag == "Player")
        {
            Activate();
        }
    }

    #region Other

    /// <summary>
    /// Returns null when the scene has no checkpoints or none is activated. Distances are measured
    /// to each SpawnPoint, and the strict comparison keeps the first one found on a tie, so with
    /// distances 5, 3 and 3 the first checkpoint at 3 wins.
    /// </summary>
    public static Checkpoint GetClosestActiveToPlayer()
    {
        Transform playerTrans = GameManager.Instance.Player.transform;

        List<Checkpoint> checkpoints = new List<Checkpoint>(FindObjectsOfType<Checkpoint>());
        if (checkpoints.Count == 0) return null;

        checkpoints = checkpoints.FindAll(delegate(Checkpoint checkpoint) { return checkpoint.IsActivated; });
        if (checkpoints.Count == 0) return null;

        float shortestDistance = float.MaxValue;
        Checkpoint closestActiveCheckpoint = null;

        foreach (Checkpoint checkpoint in checkpoints)
        {
            float distanceToCheckpoint = Vector3.Distance(playerTrans.position, checkpoint.SpawnPoint);

            if (distanceToCheckpoint < shortestDistance)
            {
                shortestDistance = distanceToCheckpoint;
                closestActiveCheckpoint = checkpoint;
            }
        }

        if (closestActiveCheckpoint == null)
        {
            return null;
        }
        else
        {
            return closestActiveCheckpoint;
        }
    }

    /// <summary>
    /// Static, so one value is shared by every checkpoint; it stays null until some checkpoint
    /// activates.
    /// </summary>
    static Checkpoint _lastActivated;

    public static Checkpoint GetLastActivatedCheckPoint()
    {
        return _lastActivated;
    }

    #endregion Other
}
