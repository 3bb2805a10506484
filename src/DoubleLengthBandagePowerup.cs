using System.Collections;

using UnityEngine;

/// <summary>
/// Doubles the bandage length and displays a 'long' effect when the player shoots the bandage.
/// </summary>
public class DoubleLengthBandagePowerup : PowerupBase
{
    public GameObject _doubleLengthEffectPrefab;
    public bool _makeInfinite;

    private BandageManager _bandageManager;
    private float _originalBandageLength;
    private bool _isDestroying;

    protected override void SetPowerupLifeTime()
    {
        IsInfinite = true;
    }

    protected override void ApplyPowerup()
    {
        // Get the bandage manager, get the original bandage length and double the bandage length
        _bandageManager = GameManager.Instance.Player.GetComponent<BandageManager>();
        _originalBandageLength = _bandageManager._bandageLength;
        _bandageManager._bandageLength *= 2;
        _bandageManager.OnBandageShot += OnBandageManagerBandageShot;
    }

    protected override void RemovePowerup()
    {
        // Restore the original bandage length
        _bandageManager._bandageLength = _originalBandageLength;
        _bandageManager.OnBandageShot -= OnBandageManagerBandageShot;
    }

    private IEnumerator MoveEffect(Transform effectTrans, Transform bandageEndPoint)
    {
        while (bandageEndPoint != null && !_isDestroying)
        {
            effectTrans.position = bandageEndPoint.position;
            yield return new WaitForEndOfFrame();
        }

        ParticleSystem effect = effectTrans.GetComponent<ParticleSystem>();
        effect.Stop();
        Destroy(effectTrans.gameObject, effect.duration);
    }

    private void OnBandageManagerBandageShot(Bandage bandage)
    {
        // Check to make sure we have an effect applied, otherwise avoid throwing exceptions
        if (_doubleLengthEffectPrefab == null)
        {
            return;
        }

        GameObject doubleLengthEffectInstance = Instantiate(_doubleLengthEffectPrefab) as GameObject;

        // This is done as a safety measure
        if (doubleLengthEffectInstance == null)
        {
            return;
        }

        StartCoroutine(MoveEffect(doubleLengthEffectInstance.transform, bandage.EndPoint));
    }
}
