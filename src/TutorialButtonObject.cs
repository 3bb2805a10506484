/*
 * Makes a tutorial button glow and reports the step done once the button is pressed. Activate adds
 * a GlowingEffect to the object of every child MeshRenderer and starts a coroutine that polls this
 * object's AnimatedActivatableObject on each physics step. When the button reports activated,
 * OnStepCompleted is raised. Deactivate disables those effects, destroys them after half a second,
 * and removes this component.
 */
using UnityEngine;
using System.Collections;

public class TutorialButtonObject : TutorialElementBase
{
	public float _frequency;
	public float _maxGlow;
	public float _minGlow;
	public Color32 _glowColor;

	// ------------------------------------------------------------------------
	// Name	: Activate
	// Desc : 
	// ------------------------------------------------------------------------
	public override void Activate () 
	{
		// Set to Layer renderers
		Renderer[] renderers = GetComponentsInChildren<MeshRenderer>();
		foreach (Renderer rend in renderers) {
			GlowingEffect glowing = rend.gameObject.AddComponent<GlowingEffect>();
			glowing._frequency = _frequency;
			glowing._glowColor = _glowColor;
			glowing._minGlow = _minGlow;
			glowing._maxGlow = _maxGlow;
			glowing.Initialize();
		}

		StartCoroutine(ButtonPress());
	}

	// ------------------------------------------------------------------------
	// Name	: Deactivate
	// Desc : 
	// ------------------------------------------------------------------------
	public override void Deactivate () 
	{
		// Remove renderers from Glowing List
		Renderer[] renderers = GetComponentsInChildren<MeshRenderer>();
		foreach (Renderer rend in renderers) {
			rend.gameObject.GetComponent<GlowingEffect>().enabled = false;
			// The effect was disabled on the line above so the glow stops at once; only the
			// removal of the component waits half a second.
			Destroy(rend.gameObject.GetComponent<GlowingEffect>(), 0.5f);
		}

		Destroy(gameObject.GetComponent<TutorialButtonObject>());
	}

	// ------------------------------------------------------------------------
	// Name	: TutorialStepComplete
	// Desc : 
	// ------------------------------------------------------------------------
	public override void TutorialStepComplete () 
	{
		if (OnStepCompleted != null) {
			OnStepCompleted();
		}
	}
	
	// ==================================================
	// Coroutines
	// ==================================================
	IEnumerator ButtonPress() {
		// GetComponent runs on every fixed step, and this GameObject must carry an
		// AnimatedActivatableObject or reading IsActivated throws.
		while(!GetComponent<AnimatedActivatableObject>().IsActivated) {
			yield return new WaitForFixedUpdate();
		}

		TutorialStepComplete();
	}
}
