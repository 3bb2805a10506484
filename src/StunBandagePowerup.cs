/*
 * Makes the shot bandages stun: an enemy hit stops moving, following and shooting for
 * Constants.POWERUP_VALUE_STUN_ENEMY_DURATION seconds. Lasts Constants.POWERUP_TIME_STUN_BANDAGE
 * seconds.
 */
using System.Collections;

using UnityEngine;

/// <summary>
/// Subscribes to the player's BandageManager while running and hooks the OnHitEnemy event of every
/// HitObject on each bandage shot in that time. A hit enemy then runs the Stun coroutine, which
/// switches its path moving, player following and auto shooting off, waits, and restores them;
/// RemovePowerup unsubscribes again.
/// </summary>
public class StunBandagePowerup : PowerupBase
{
	private BandageManager _bandageManager;

	protected override void SetPowerupLifeTime()
	{
		LifeTimeSeconds = Constants.POWERUP_TIME_STUN_BANDAGE;
	}

	protected override void ApplyPowerup()
	{
		_bandageManager = GetComponent<BandageManager>();
		_bandageManager.OnBandageShot += OnBandageShot;
	}

	protected override void RemovePowerup()
	{
		// Must remove the same handler added in ApplyPowerup, or bandages shot after expiry would
		// still be hooked.
		_bandageManager.OnBandageShot -= OnBandageShot;
	}

	private void OnBandageShot(Bandage bandage)
	{
		foreach (HitObject hitObject in bandage.GetComponentsInChildren<HitObject>())
		{
			hitObject.OnHitEnemy += OnHitEnemy;
		}
	}

	private void OnHitEnemy(HitObject hitObject, EnemyHitPoints hitPoints)
	{
		// With no EnemyHitPoints there is nothing to run the coroutine on, so the hit is skipped.
		if (hitPoints != null)
		{
			// Runs on the enemy, so the stun outlasts this powerup
			hitPoints.StartCoroutine(Stun(hitPoints.transform));
		}
	}

	private static IEnumerator Stun(Transform enemy)
	{
		EnemyFollowPath followPath = enemy.GetComponentInChildren<EnemyFollowPath>();
		EnemyFollowPlayer followPlayer = enemy.GetComponentInChildren<EnemyFollowPlayer>();
		EnemyShoot shoot = enemy.GetComponentInChildren<EnemyShoot>();
		// Only what was on before is switched back, so an enemy whose shooting was already off
		// stays off.
		bool wasMoving = followPath != null && followPath.IsMoving;
		bool wasFollowing = followPlayer != null && followPlayer.FollowingAllowed;
		bool wasShooting = shoot != null && shoot.AutoShootAllowed;

		if (wasMoving) followPath.MoveOnPath(false);
		if (wasFollowing) followPlayer.FollowPlayer(false);
		if (wasShooting) shoot.AutomaticShoot(false);

		yield return new WaitForSeconds(Constants.POWERUP_VALUE_STUN_ENEMY_DURATION);

		if (wasMoving) followPath.MoveOnPath(true);
		if (wasFollowing) followPlayer.FollowPlayer(true);
		if (wasShooting) shoot.AutomaticShoot(true);
	}
}
