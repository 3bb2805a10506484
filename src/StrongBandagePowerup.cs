/*
 * Makes the shot bandages strong: they hit for Constants.POWERUP_VALUE_STRONG_HIT_STRENGTH, wear the
 * strong material, carry the strong effect on their end and play the hit sound effect on a hit.
 * Lasts Constants.POWERUP_TIME_STRONG_BANDAGE seconds unless made infinite (the ninja skin's).
 */
using UnityEngine;

public class StrongBandagePowerup : PowerupBase
{
	public Material _strongBandageMaterial;
	public GameObject _strongBandageEffectPrefab;
	public GameObject _bandageHitSfx;
	public bool _makeInfinite;

	private BandageManager _bandageManager;

	protected override void SetPowerupLifeTime()
	{
		if (_makeInfinite)
		{
			IsInfinite = true;
		}
		else
		{
			LifeTimeSeconds = Constants.POWERUP_TIME_STRONG_BANDAGE;
		}
	}

	protected override void ApplyPowerup()
	{
		_bandageManager = GetComponent<BandageManager>();
		_bandageManager.OnBandageShot += OnBandageShot;
	}

	protected override void RemovePowerup()
	{
		_bandageManager.OnBandageShot -= OnBandageShot;
	}

	private void OnBandageShot(Bandage bandage)
	{
		foreach (HitObject hitObject in bandage.GetComponentsInChildren<HitObject>())
		{
			hitObject._hitStrength = Constants.POWERUP_VALUE_STRONG_HIT_STRENGTH;
			if (_bandageHitSfx != null)
			{
				hitObject._onHitEffect = _bandageHitSfx;
			}
		}

		if (_strongBandageMaterial != null)
		{
			foreach (Renderer rend in bandage.GetComponentsInChildren<Renderer>())
			{
				rend.material = _strongBandageMaterial;
			}
		}

		if (_strongBandageEffectPrefab != null)
		{
			Transform effect = (Instantiate(_strongBandageEffectPrefab) as GameObject).transform;
			effect.parent = bandage.EndPoint;
			effect.localPosition = Vector3.zero;
		}
	}
}
