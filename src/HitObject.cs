using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(Collider))]
public class HitObject : MonoBehaviour {

	public int _hitStrength = 1;
	public bool _destroyOnHit = true;
	public Action<HitObject, EnemyHitPoints> OnHitEnemy;
	public Action<HitObject, PlayerHitPoints> OnHitPlayer;
	public Action<HitObject, GameObject> OnHitOther;
	public bool _baseOnTriggerCollider = false;

	public float _pushStrength = 0f;
	public GameObject _onHitEffect = null;
	public List<Renderer> _disableRenderers;
	public List<ParticleSystem> _stopEffects;
	public List<MaduStartChatSequence.ChatStep> _maduRandomQuotes;
	public bool _maduChatOnEnemyHit = false;
	public bool _maduChatOnPlayerHit = false;
	public bool _maduChatOnOtherHit = false;

	public bool HasHit{ get; private set; }
	public Vector3 HitPoint{ get; private set; }
	public GameObject Owner{ get; set; }
	public Transform ShootPoint { get; set; }

	Transform _trans;

	void Awake() {
		_trans = transform;
	}
	
	void CheckEnemyHit (GameObject obj) {
		// Check hit enemy
		if (obj.layer == LayerMask.NameToLayer("Enemies")) {
			// Do damage to the enemy
			EnemyHitPoints hitPoints = obj.GetComponent<EnemyHitPoints>();
			if (hitPoints != null && _hitStrength > 0) {
				HoneyTracksManagerBase.Space("Android")
					.TrackFeatureUsage("EnemyHit", gameObject.name, string.Empty, 1);
				hitPoints.HitFor(_hitStrength);
			}

			// Do physics push if a rigidbody is attached to the hit object
			if (obj.rigidbody != null && _pushStrength > 0f) {
				Push(obj);
			}
			
			// Play effects and destroy self
			if (_destroyOnHit) {
				KillHitObject(PlayOnHitEffect());
			} else {
				PlayOnHitEffect();
			}

			// Perform random maduchat when enabled
			if (_maduChatOnEnemyHit) {
				GameManager.Instance.MaduChat.MaduSayRandomFromList(25, _maduRandomQuotes);
			}

			// Check if hit was succesful
			if (OnHitEnemy != null) {
				OnHitEnemy(this, hitPoints);
			}
		} else {	// Hit something else
			// Play effects and destroy self
			if (_destroyOnHit) {
				KillHitObject(PlayOnHitEffect());
			} else {
				PlayOnHitEffect();
			}

			// Perform random maduchat when enabled
			if (_maduChatOnOtherHit) {
				GameManager.Instance.MaduChat.MaduSayRandomFromList(25, _maduRandomQuotes);
			}

			if (OnHitOther != null) {
				OnHitOther(this, obj);
			}
		}
	}

	void Push(GameObject obj) {
		// Check hit location
		Vector3 direction = obj.rigidbody.position - _trans.position;
		
		// Normalize and add strength
		direction.Normalize();

		obj.rigidbody.AddForce(direction * _pushStrength, ForceMode.Impulse);
	}

	void CheckPlayerHit (GameObject obj) {
		// Check hit player
		if (obj.layer == LayerMask.NameToLayer("Player")) {
			// Do damage
			PlayerHitPoints hitPoints = obj.GetComponent<PlayerHitPoints>();
			if (hitPoints != null && _hitStrength > 0) {
				HoneyTracksManagerBase.Space("Android")
					.TrackFeatureUsage("PlayerHit", gameObject.name, string.Empty, 1);
				hitPoints.HitPlayer(_hitStrength);
			}

			// Dp physics push if a rigidbody is attached to the hit object
			if (obj.rigidbody != null && _pushStrength > 0f) {
				GameManager.Instance.ActionManager.BandageManager.DetachAll();
				Push(obj);
			}
			
			// Play effects and destroy self
			if (_destroyOnHit) {
				KillHitObject(PlayOnHitEffect());
			} else {
				PlayOnHitEffect();
			}

			// Perform random maduchat when enabled
			if (_maduChatOnPlayerHit) {
				GameManager.Instance.MaduChat.MaduSayRandomFromList(25, _maduRandomQuotes);
			}

			// Check if hit was succesful
			if (OnHitPlayer != null) {
				OnHitPlayer(this, hitPoints);
			}
		} else {	// Hit something else
			// Play effects and destroy self
			if (_destroyOnHit) {
				KillHitObject(PlayOnHitEffect());
			} else {
				PlayOnHitEffect();
			}

			// Perform random maduchat when enabled
			if (_maduChatOnOtherHit) {
				GameManager.Instance.MaduChat.MaduSayRandomFromList(25, _maduRandomQuotes);
			}

			if (OnHitOther != null) {
				OnHitOther(this, obj);
			}
		}
	}

	// Play on hit effect and store when it's safe to destroy this GameObject
	float PlayOnHitEffect () {
		if (_onHitEffect == null) {
			return 0f;
		}
		
		GameObject hitEffect = Instantiate(_onHitEffect) as GameObject;
		ParticleSystem particle = hitEffect.GetComponent<ParticleSystem>();
		SoundEffectManager sound = hitEffect.GetComponent<SoundEffectManager>();

		if (particle == null && sound == null) {
			Debug.LogError(string.Format("The prefab _shotHitEffect for Enemy {0} has no Particle System or Sound Effect manager attached!", this.name));
			GameObject.Destroy(hitEffect.gameObject);
			GameObject.Destroy(gameObject);
			return 0f;
		}
		
		Transform hitEffectTrans = hitEffect.transform;
		hitEffectTrans.position = _trans.position;
		
		float destroyDuration = 0f;

		if (particle != null) {
			particle.Play(true);
			destroyDuration = particle.duration;
		}
		if (sound != null) {
			sound.Play();
			if (sound.SoundDuration > destroyDuration) {
				destroyDuration = sound.SoundDuration;
			}
		}

		GameObject.Destroy(hitEffect.gameObject, destroyDuration + 0.1f);
		
		return destroyDuration;
	}

	void KillHitObject (float destroyDuration) {
		// Cleanly remove this object from the scene
		rigidbody.isKinematic = true;
		collider.enabled = false;
		Destroy(rigidbody);
		
		foreach (Renderer rend in _disableRenderers) {
			rend.enabled = false;
		}

		foreach (ParticleSystem particle in _stopEffects) {
			particle.Stop(true);
			if (particle.duration > destroyDuration) {
				destroyDuration = particle.duration;
			}
		}
		
		// Destroy self
		GameObject.Destroy(gameObject, destroyDuration + 0.15f);
	}

	void CheckCollision (Collider other) {
		// Check and do damage
		if (other.isTrigger) {
			return;
		}

		GameObject obj = other.gameObject;
		
		// Set hit
		HasHit = true;
		
		// Check if hit item is from player or other
		if (gameObject.layer == LayerMask.NameToLayer("Bandages") || gameObject.layer == LayerMask.NameToLayer("BandageIgnoreAll")) {
			CheckEnemyHit(obj);
		} else if (gameObject.layer == LayerMask.NameToLayer("Enemies")) {
			CheckPlayerHit(obj);
		} else if (gameObject.layer == LayerMask.NameToLayer("Traps")) {
			if (obj.layer == LayerMask.NameToLayer("Player")) {
				CheckPlayerHit(obj);
			} else {
				CheckEnemyHit(obj);
			}
		}
	}

	#region Collider functions

	void OnCollisionEnter (Collision collision) {
		if (_baseOnTriggerCollider || enabled == false) {
			return;
		}

		HitPoint = collision.contacts[0].point;
		CheckCollision(collision.contacts[0].otherCollider);
	}
	
	void OnTriggerEnter (Collider other) {
		if (!_baseOnTriggerCollider || enabled == false) {
			return;
		}

		HitPoint = other.transform.position;
		CheckCollision(other);
	}

	#endregion	// Collider functions
}
