/*
 * Tracks an enemy's hit points. On death it raises OnEnemyDeath and then either deactivates the
 * object at once or plays a kill effect. During the effect it stops movement, shooting and
 * collisions, then hides the renderers. Respawn reverses those steps, and OnEnable resets health
 * each time the object is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class EnemyHitPoints : MonoBehaviour 
{
	public System.Action OnEnemyDeath;
	
	private EnemyFollowPath _enemyFollowPath;
	private EnemyFollowPlayer _enemyFollowPlayer;
	private EnemyShoot _enemyShoot;
	
	public int _startingHitPoints = 5;
	public float _waitToKillSeconds = 0.5f;
	public bool _autoKillOnZeroHitPoints = true;
	public ParticleSystem _killEffect;
	public bool IsAlive {
		get; private set;
	}	
	public int CurrentHitPoints {
		get; private set;
	}
	public bool _isBoss = false;
	
	public void HitFor(int hits)
	{
		// Example: with 5 points, calling HitFor(2) three times leaves 3, then 1, then -1, which
		// triggers Kill when auto-kill is on.
		CurrentHitPoints -= hits;
		if(_autoKillOnZeroHitPoints && CurrentHitPoints <= 0)
		{
			Kill ();
		}
	}
	
	public void Hit()
	{
		HitFor (1);
	}
	
	public void Kill()
	{
		StartCoroutine (KillCoroutine ());
	}
	
	private IEnumerator KillCoroutine()
	{
		// Cleared before the event so OnEnemyDeath handlers already see the enemy as dead.
		IsAlive = false;
		if(OnEnemyDeath != null)
		{
			OnEnemyDeath();
		}
		
		// Without a kill effect there is nothing to wait for, so the object is simply deactivated.
		if(_killEffect == null)
		{
			gameObject.SetActive(false);
			yield break;
		}
		
		EnemyActions(false);
		_killEffect.Play(true);
		// The kinematic body and disabled colliders keep the dying enemy from being pushed or hit
		// again during the effect.
		rigidbody.isKinematic = true;
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach(Collider col in cols)
		{
			col.enabled = false;
		}
		
		yield return new WaitForSeconds(_waitToKillSeconds);
		
		// Only skinned and plain mesh renderers are hidden; other renderer types stay visible.
		List<Renderer> enemyRenderers = new List<Renderer>(GetComponentsInChildren<SkinnedMeshRenderer>());
		enemyRenderers.AddRange(GetComponentsInChildren<MeshRenderer>());
		
		foreach(Renderer rend in enemyRenderers)
		{
			rend.enabled = false;
		}	
				
		// Keeps the coroutine running until the effect finishes; the object itself stays active.
		while(_killEffect.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void EnemyActions(bool enable)
	{
		if(_enemyFollowPath != null)
		{
			_enemyFollowPath.MoveOnPath(enable);
		}
		
		if(_enemyFollowPlayer != null)
		{
			_enemyFollowPlayer.FollowPlayer(enable);
		}
		
		if(_enemyShoot != null)
		{
			_enemyShoot.AutomaticShoot(enable);
		}
	}
	
	public void Respawn()
	{
		List<Renderer> enemyRenderers = new List<Renderer>(GetComponentsInChildren<SkinnedMeshRenderer>());
		enemyRenderers.AddRange(GetComponentsInChildren<MeshRenderer>());
		
		foreach(Renderer rend in enemyRenderers)
		{
			rend.enabled = true;
		}
		
		Collider[] cols = GetComponentsInChildren<Collider>();
		foreach(Collider col in cols)
		{
			col.enabled = true;
		}
		
		rigidbody.isKinematic = true;
		EnemyActions(true);
		IsAlive = true;
		CurrentHitPoints = _startingHitPoints;
	}
    
    public void SetHitPoints(int amount)
    {
        // Values at or below zero are refused and leave the current hit points unchanged.
        if(amount <= 0)
        {
            Debug.LogError("Amount cannot be smaller or equal to zero. This would otheriwse Kill the player.");
            return;
        }
        
        CurrentHitPoints = amount;
    }
	
    protected void Awake()
    {
		Transform trans = this.transform;
        _enemyFollowPath = trans.GetComponentInChildren<EnemyFollowPath>();
        _enemyFollowPlayer = trans.GetComponentInChildren<EnemyFollowPlayer>();
        _enemyShoot = trans.GetComponentInChildren<EnemyShoot>();
    }
	
	protected void OnEnable()
	{
		IsAlive = true;
		CurrentHitPoints = _startingHitPoints;
		if(_killEffect == null)
		{
			Debug.LogWarning(string.Format("Enemy {0} has no kill effect. " + 
										"Are you sure you do not want a glorious death to your enemy?", 
										gameObject.name));
		}
		
		// Only reached when _startingHitPoints is zero or negative.
		if(CurrentHitPoints <= 0)
		{
			Debug.LogWarning(string.Format("Enemy {0} has zero or less hit points at start up... Bye bye!", 
										gameObject.name));
			Kill();
		}
	}
}
