/*
 * Makes a single object glow as a tutorial target and reports the step done when something on the
 * Bandages layer collides with it. Activate adds and initializes a GlowingEffect on this
 * GameObject. Deactivate disables that effect, destroys it half a second later, and removes this
 * component.
 */
using UnityEngine;

public class TutorialGameObject : TutorialElementBase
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
		GlowingEffect glowing = gameObject.AddComponent<GlowingEffect>();
		glowing._frequency = _frequency;
		glowing._glowColor = _glowColor;
		glowing._minGlow = _minGlow;
		glowing._maxGlow = _maxGlow;
		glowing.Initialize();
	}

	// ------------------------------------------------------------------------
	// Name	: Deactivate
	// Desc : 
	// ------------------------------------------------------------------------
	public override void Deactivate () 
	{
		// Remove renderers from Glowing List
		GetComponent<GlowingEffect>().enabled = false;
		// The effect was disabled on the line above so the glow stops now; only its removal is
		// delayed by half a second.
		Destroy(gameObject.GetComponent<GlowingEffect>(), 0.5f);

		Destroy(gameObject.GetComponent<TutorialGameObject>());
	}

	// ------------------------------------------------------------------------
	// Name	: OnCollisionEnter
	// Desc : 
	// ------------------------------------------------------------------------
	protected void OnCollisionEnter(Collision collision) {
		// Completion fires on each such collision while this component lives; TutorialStepHandler
		// wires it to DeactivateStep, which calls Deactivate and removes the component.
		if (collision.gameObject.layer == LayerMask.NameToLayer("Bandages")) {
			TutorialStepComplete();
		}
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
}
