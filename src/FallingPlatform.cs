using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A Falling Platform will disappear into the void after a certain period of time
/// when the player steps foot on it.
/// </summary>
public class FallingPlatform : MonoBehaviour 
{
	#region Editor Fields

	/// <summary>
	/// The amount of time to start falling.
	/// </summary>
	public float _fallOffTimeSeconds = 5.0f;

	/// <summary>
	/// Flags whether this instance should respawn after falling of.
	/// </summary>
	public bool _respawn = true;

	/// <summary>
	/// The respawn time in seconds.
	/// </summary>
	public float _respawnTimeSeconds = 5.0f;

	/// <summary>
	/// The warning effect.
	/// </summary>
	public ParticleSystem _warningEffect;

	/// <summary>
	/// The breaking effect.
	/// </summary>
	public ParticleSystem _breakingEffect;

	#endregion

	#region Private Fields

	/// <summary>
	/// The bandages attached.
	/// </summary>
	private List<Bandage> _bandagesAttached = new List<Bandage>();

	/// <summary>
	/// The falling platform object.
	/// </summary>
	private Transform _fallingPlatform = null;

	/// <summary>
	/// The falling platform rigidbody.
	/// </summary>
	private Rigidbody _fallingPlatformRigidBody = null;

	/// <summary>
	/// The original position of the falling platform.
	/// </summary>
	private Vector3 _originalPosition = Vector3.zero;

	/// <summary>
	/// The original rotation of the falling platform.
	/// </summary>
	private Quaternion _originalRotation = Quaternion.identity;

	/// <summary>
	/// The falling platform materials.
	/// </summary>
	private Material[] _materials = null;

	/// <summary>
	/// Flag having the sequence started.
	/// </summary>
	private bool _hasFallingSequenceStarted = false;

	#endregion

	#region Private Functions

	/// <summary>
	/// Falls the platform off.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator FallOff()
	{
		if (_hasFallingSequenceStarted)
		{
			yield break;
		}

		_hasFallingSequenceStarted = true;

		if (_warningEffect != null)
		{
			_warningEffect.Play(true);
		}

		yield return new WaitForSeconds(_fallOffTimeSeconds);

		if (_breakingEffect != null)
		{
			_breakingEffect.Play(true);
		}

		if (_bandagesAttached.Count > 0)
		{
			foreach(Bandage bandage in _bandagesAttached)
			{
				if (bandage != null)
				{
					GameManager.Instance.ActionManager.BandageManager.Detach(bandage);
				}
			}
			_bandagesAttached.Clear();
		}

		collider.enabled = false;
		_fallingPlatformRigidBody.isKinematic = false;
		_fallingPlatformRigidBody.WakeUp();

		// Just add a little fade out.
		StartCoroutine(FadeOut());

		if (!_respawn)
		{
			Destroy(_fallingPlatform.gameObject, 2f);
			yield break;
		}

		StartCoroutine(Respawn());

		// Sleep
		yield return new WaitForSeconds(_fallOffTimeSeconds);
		_fallingPlatformRigidBody.isKinematic = true;
	}

	/// <summary>
	/// Respawn this instance.
	/// </summary>
	/// <returns>The coroutine.</returns>
	private IEnumerator Respawn()
	{
		yield return new WaitForSeconds(_respawnTimeSeconds);
		_hasFallingSequenceStarted = false;
		collider.enabled = true;
		_fallingPlatformRigidBody.isKinematic = true;
		_fallingPlatform.position = _originalPosition;
		_fallingPlatform.rotation = _originalRotation;

		StartCoroutine(FadeIn());
	}

	/// <summary>
	/// Fades the material out.
	/// </summary>
	/// <returns>Coroutine.</returns>
	private IEnumerator FadeOut()
	{
		float materialAlpha = 1.0f;
		while (materialAlpha >= 0.1 && _hasFallingSequenceStarted)
		{
			foreach (Material material in _materials)
			{
				material.SetFloat("_Alpha", material.GetFloat("_Alpha") - (Time.deltaTime * 0.25f));
				materialAlpha = material.GetFloat("_Alpha");
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}

		foreach (Material material in _materials)
		{
			material.SetFloat("_Alpha", 0f);
		}
	}

	/// <summary>
	/// Fades the material in.
	/// </summary>
	/// <returns>Coroutine.</returns>
	private IEnumerator FadeIn()
	{
		float materialAlpha = 0f;
		while (materialAlpha <= 0.9f)
		{
			foreach (Material material in _materials)
			{
				material.SetFloat("_Alpha", material.GetFloat("_Alpha") + (Time.deltaTime * 0.25f));
				materialAlpha = material.GetFloat("_Alpha");
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}

		foreach (Material material in _materials)
		{
			material.SetFloat("_Alpha", 1.0f);
		}
	}

	#endregion

	#region Unity Functions

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected void Awake()
	{
		_fallingPlatform = gameObject.FindChildByTag("FallingPlatforms").transform;
		_fallingPlatformRigidBody = _fallingPlatform.GetComponent<Rigidbody>();
		_materials = _fallingPlatform.GetComponent<MeshRenderer>().materials;
		_originalPosition = _fallingPlatform.position;
		_originalRotation = _fallingPlatform.rotation;
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	protected void OnEnable()
	{
		if (_warningEffect == null)
		{
			Debug.LogWarning("The Warning Effect is missing. Are you sure you want to completely surprise the player?");
		}
		
		if (_breakingEffect == null)
		{
			Debug.LogWarning("The Breaking Effect is missing. Are you sure you don't want to make an epic fall?");
		}
	}

	/// <summary>
	/// Raises the collision enter event.
	/// </summary>
	/// <param name="collision">Collision.</param>
	protected void OnCollisionEnter(Collision collision)
	{
		// Detach bandage if attached to this falling platform.
		_bandagesAttached.Add(collision.transform.GetComponentInParent<Bandage>());

		StartCoroutine(FallOff());
	}

	#endregion
}
