/*
 * Plays a configurable set of scenery effects on request: Animator triggers, particle systems
 * stopped and started, lights switched off and on, sound effects stopped and played, and a timed
 * alpha fade of selected renderers. Awake gathers the materials of the fade renderers once.
 * FadeOut switches them to a transparent shader and remembers the old shader names, which FadeIn
 * later restores and clears, so a fade out should come before a fade in. DoAllAnimations runs
 * every step in a fixed order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimateObject : MonoBehaviour {

	public enum FadeTypes { None, FadeIn, FadeOut };

	#region Public Members
	/// <summary>
	/// Only checked in OnEnable, which clears it and logs an error when no Animator is attached.
	/// </summary>
	public bool _hasAnimator;

	public List<string> _animations;
	public List<Renderer> _meshesToFadeOut;
	public List<ParticleSystem> _stopEffects;
	public List<ParticleSystem> _startEffects;
	public List<Light> _turnOffLights;
	public List<Light> _turnOnLights;
	public List<SoundEffectManager> _playSfx;
	public List<SoundEffectManager> _stopSfx;

	public float _waitBeforeFadeStart = 0.5f;
	/// <summary>
	/// This is the alpha change per second. At 0.1, the materials go from 1 to 0 in about ten
	/// seconds, since each frame subtracts 0.1 × Time.deltaTime.
	/// </summary>
	public float _fadeSpeed = 0.1f;
	#endregion

	#region Private Members
	private Animator _anim;
	/// <summary>
	/// Materials of every renderer in _meshesToFadeOut, flattened in renderer order by Awake. Both
	/// fades and the shader restore index into this array.
	/// </summary>
	private Material[] _mats;

	// The names of the original shaders that have been changed.
	private List<string> _previousShaders;
	#endregion

	#region Public Methods 
	/// <summary>
	/// Executes the animations the object has.
	/// </summary>
	public void DoAnimations() {

		foreach (string animation in _animations) {
			// Needs an Animator on this object whenever _animations is not empty, since _anim
			// comes from GetComponent in Awake.
			_anim.SetTrigger(animation);
		}
	}

	/// <summary>
	/// Stops the particle effects from occurring.
	/// </summary>
	public void StopParticleEffects() {

		foreach (ParticleSystem particleEffect in _stopEffects) {
			particleEffect.Stop(true);
		}
	}

	/// <summary>
	/// Starts the particle effects from occurring.
	/// </summary>
	public void StartParticleEffects() {

		foreach (ParticleSystem particleEffect in _startEffects) {
			particleEffect.Play(true);
		}
	}

	/// <summary>
	/// Stops the lights.
	/// </summary>
	public void StopLights() {

		foreach (Light light in _turnOffLights) {
			light.enabled = false;
		}
	}

	/// <summary>
	/// Starts the lights.
	/// </summary>
	public void StartLights() {

		foreach (Light light in _turnOnLights) {
			light.enabled = true;
		}
	}

	/// <summary>
	/// Plays a sound effect.
	/// </summary>
	public void PlaySoundEffect() {

		foreach (SoundEffectManager soundEffect in _playSfx) {
			soundEffect.Play();
		}
	}

	/// <summary>
	/// Stops a sound effect.
	/// </summary>
	public void StopSoundEffect() {

		foreach (SoundEffectManager soundEffect in _stopSfx) {
			soundEffect.Stop();
		}
	}

	/// <summary>
	/// Fades in the object and restores its previous shaders. Fully opaque by end.
	/// </summary>
	/// <param name="onFadeInComplete"></param>
	public void DoFadeIn(System.Action onFadeInComplete) {
		StartCoroutine(FadeIn(onFadeInComplete));
	}

	/// <summary>
	/// Fades out the mesh object and changes the Shader to Mobile/Transparent/Diffuse Set Alpha
	/// </summary>
	/// <param name="onFadeOutComplete"></param>
	public void DoFadeOut(System.Action onFadeOutComplete) {
		StartCoroutine(FadeOut(onFadeOutComplete));
	}

	/// <summary>
	/// Does all the available animations for this object.
	/// </summary>
	public void DoAllAnimations(FadeTypes fadeType) {

		// Stops run before starts, so an effect, light or sound listed in both lists ends up
		// playing or on. None leaves the object's alpha as it is.
		DoAnimations();
		StopParticleEffects();
		StartParticleEffects();
		StopLights();
		StartLights();
		StopSoundEffect();
		PlaySoundEffect();

		if (fadeType == FadeTypes.FadeIn) {
			DoFadeIn(null);
		}
		else if (fadeType == FadeTypes.FadeOut) {
			DoFadeOut(null);
		}
	}
	#endregion

	#region Animation Coroutines
	/// <summary>
	/// Fades in the material.
	/// </summary>
	private IEnumerator FadeIn(System.Action onFadeInComplete) {
		yield return new WaitForSeconds(_waitBeforeFadeStart);

		// Fade the mesh in.
		float alpha = 0;
		while (alpha < 1f) {

			alpha += _fadeSpeed * Time.deltaTime;
			foreach (Material mat in _mats) {
				mat.SetFloat("_Alpha", alpha);
			}
			yield return new WaitForEndOfFrame();
		}

		// Reset the shader to the previous shader once this child object has been faded in
		// and is fully opaque.
		for (int i = 0; i < _mats.Length; i++) {

			// Only change back if the object shader was set to Mobile/Transparent/DiffuseSetAlpha.
			if (_mats[i].shader.name == "Mobile/Transparent/Diffuse Set Alpha") {
				// Restores the shader name FadeOut stored at the same index. The list is then
				// cleared so the next fade out records fresh names.
				_mats[i].shader = Shader.Find(_previousShaders[i]);
			}
		}
		_previousShaders.Clear();
		
		if (onFadeInComplete != null) {
			onFadeInComplete();
		}
	}
	
	/// <summary>
	/// Fades out the material.
	/// </summary>
	private IEnumerator FadeOut(System.Action onFadeOutComplete) {
		
		yield return new WaitForSeconds(_waitBeforeFadeStart);
		
		// Change the shader of all materials to be a transparent shader.
		foreach (Material mat in _mats) {
			// Every material stores its shader name, so FadeIn finds each at its own index;
			// materials already using the transparent shader are left unchanged.
			_previousShaders.Add(mat.shader.name);
			if (mat.shader.name != "Mobile/Transparent/Diffuse Set Alpha") {
				mat.shader = Shader.Find("Mobile/Transparent/Diffuse Set Alpha");
			}
		}

		// Fade out the mesh.
		float alpha = 1;
		while (alpha > 0f) {

			alpha -= _fadeSpeed * Time.deltaTime;
			foreach (Material mat in _mats) {
				mat.SetFloat("_Alpha", alpha);
			}
			yield return new WaitForEndOfFrame();
		}

		if (onFadeOutComplete != null) {
			onFadeOutComplete();
		}
	}
	#endregion

	#region Unity Functions
	protected void Awake() {

		_previousShaders = new List<string>();

		// Get the animator for the object if they have one.
		_anim = GetComponent<Animator>();

		// Grab all materials from each renderer.
		List<Material> materials = new List<Material>();
		foreach (Renderer r in _meshesToFadeOut) {
			materials.AddRange(r.materials);
		}

		_mats = materials.ToArray();
	}

	protected void OnEnable() {

		if (_hasAnimator && _anim == null) {
			Debug.LogError(string.Format("{0} has Animator is specified, but no animator is attached!", gameObject.name));
			_hasAnimator = false;
		}
	}
	#endregion
}
