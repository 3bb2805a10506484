/*
 * Highlights a tutorial enemy and reports the step done once it dies. Activate adds a
 * GlowingEffect to the object of each child SkinnedMeshRenderer and starts a coroutine that polls
 * EnemyHitPoints.IsAlive on every physics step. Deactivate disables and later destroys those
 * effects and removes this component.
 */
using UnityEngine;
using System.Collections;

public class TutorialEnemy : TutorialElementBase 
{
	public float _frequency;
	public float _maxGlow;
	public float _minGlow;
	public Color32 _glowColor;

	public override void Activate()
	{
		// Set to Layer renderers
		SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (Renderer rend in renderers) {
			GlowingEffect glowing = rend.gameObject.AddComponent<GlowingEffect>();
			glowing._frequency = _frequency;
			glowing._glowColor = _glowColor;
			glowing._minGlow = _minGlow;
			glowing._maxGlow = _maxGlow;
			glowing.Initialize();
		}

		StartCoroutine(EnemyDie());
	}

	public override void Deactivate()
	{
		// Remove renderers from Glowing List
		SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (Renderer rend in renderers) {
			rend.GetComponent<GlowingEffect>().enabled = false;
			Destroy(rend.GetComponent<GlowingEffect>(), 0.5f);
		}

		Destroy(gameObject.GetComponent<TutorialEnemy>());
	}

	public override void TutorialStepComplete()
	{
		if (OnStepCompleted != null)
		{
			OnStepCompleted();
		}
	}
	
	// ==================================================
	// Coroutines
	// ==================================================
	IEnumerator EnemyDie()
	{
		// This is fetched once, before the loop, so the enemy must have EnemyHitPoints on this
		// same GameObject or the IsAlive check throws.
		EnemyHitPoints hitPoints = GetComponent<EnemyHitPoints>();
		while (hitPoints.IsAlive) {
			yield return new WaitForFixedUpdate();
		}

		TutorialStepComplete();
	}
}
