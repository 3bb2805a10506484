/*
 * Makes an object glow to point it out (the tutorials add it): while enabled, its renderers pulse,
 * _frequency times a second, between _minGlow and _maxGlow, tinted towards _glowColor. Disabling
 * it puts the renderers back as they were.
 */
using System.Collections.Generic;

using UnityEngine;

public class GlowingEffect : MonoBehaviour
{
	private const string GLOW_PROPERTY = "_Glow";

	public float _frequency = 1;
	public Color32 _glowColor;
	public float _minGlow;
	public float _maxGlow = 1;

	private List<Material> _materials = new List<Material>();
	private List<Color> _originalColors = new List<Color>();

	/// <summary>
	/// Collects the renderers to glow; call once the fields are set.
	/// </summary>
	public void Initialize()
	{
		foreach (Renderer rend in GetComponentsInChildren<Renderer>())
		{
			foreach (Material material in rend.materials)
			{
				_materials.Add(material);
				_originalColors.Add(material.color);
			}
		}
	}

	protected void Update()
	{
		// Rises from 0 to 1 and falls back once per period
		float phase = Time.time * _frequency;
		phase -= (int)phase;
		float pulse = 1 - Mathf.Abs(1 - 2 * phase);

		for (int i = 0; i < _materials.Count; i++)
		{
			_materials[i].SetFloat(GLOW_PROPERTY, Mathf.Lerp(_minGlow, _maxGlow, pulse));
			_materials[i].color = Color.Lerp(_originalColors[i], _glowColor, pulse);
		}
	}

	protected void OnDisable()
	{
		for (int i = 0; i < _materials.Count; i++)
		{
			_materials[i].SetFloat(GLOW_PROPERTY, 0);
			_materials[i].color = _originalColors[i];
		}
	}
}
