/*
 * Applies a stored high or low graphics setting to each newly loaded scene and offers to change it
 * based on measured frame rate. `OnLevelWasLoaded` collects the scene's sprites and lights and
 * reapplies low quality if stored. `SetHighGraphics` and `SetLowGraphics` rely on those lists and
 * on `_graphicsQualitySetting` to avoid applying twice. `Update` averages the frame rate over
 * 5-second windows and prompts only after two windows in a row that qualify. Answering "No" turns
 * off prompting for good through a saved setting.
 */
using UnityEngine;

public class GraphicsQuality : MonoBehaviour
{
	public GameObject _directionalLight;
	private GameObject _directionalLightInstance;
	
	private float _updateFPSInterval = 5;
	public enum GraphicsQualitySetting
	{
		High,
		Low
	}
	
	/// <summary>
	/// The getter defaults to high. The setter saves the value, then applies it only if the current
	/// state differs, so particle limits are not scaled twice.
	/// </summary>
	public bool HighGraphics
	{
		get 
		{
			return DataManager.Instance.GameSettings.Get<bool>("GraphicsQuality", true);
		}
		set 
		{
			DataManager.Instance.GameSettings.Set<bool>("GraphicsQuality", value);
			if (value && _graphicsQualitySetting == GraphicsQualitySetting.Low) 
			{
				SetHighGraphics();
			}
			else if (!value && _graphicsQualitySetting == GraphicsQualitySetting.High) 
			{
				SetLowGraphics();
			}
		}
	}
	
	GraphicsQualitySetting _graphicsQualitySetting;

	private float _accum = 0;		// FPS accumulated over the interval
	private int _frames = 0; 		// Frames drawn over the interval
	private float _timeleft;		// Left time for current interval
	
	private float _previousCriticalFps = -1;
	private float _previousOptimalFps = -1;
	
	Light[] _dynamicLights;
	SpriteRenderer[] _sprites;
	
	private bool _askSettings;
	
	/// <summary>
	/// Undoes `SetLowGraphics`: turns lights back on, triples particle caps, reactivates every
	/// collected sprite and removes the extra directional light. The caps are tripled while the
	/// hidden sprites are still inactive, so the particle systems under them, which the lowering
	/// skipped, keep their caps.
	/// </summary>
	public void SetHighGraphics()
	{
		_graphicsQualitySetting = GraphicsQualitySetting.High;
		
		foreach(Light l in _dynamicLights)
		{
			l.enabled = true;
		}
		
		ParticleSystem[] particleSystems = FindObjectsOfType<ParticleSystem>();
		foreach(ParticleSystem ps in particleSystems)
		{
			ps.maxParticles = ps.maxParticles * 3;
		} 
		
		foreach(SpriteRenderer sp in _sprites)
		{
			sp.gameObject.SetActive(true);
		}
		
		Destroy(_directionalLightInstance);
	}
	
	/// <summary>
	/// Requires a `LevelAmbient` in the scene. Particle caps use integer division, so 100 becomes
	/// 33 and tripling back gives 99.
	/// </summary>
	public void SetLowGraphics()
	{
		_graphicsQualitySetting = GraphicsQualitySetting.Low;
		
		foreach(Light l in _dynamicLights)
		{
			l.enabled = false;
		}
		
		foreach(SpriteRenderer sp in _sprites)
		{
			// Sprites whose material instance is named "Background" stay visible.
			if(sp.material.name != "Background (Instance)")
			{
				sp.gameObject.SetActive(false);
			}
		}
		
		ParticleSystem[] particleSystems = FindObjectsOfType<ParticleSystem>();
		foreach(ParticleSystem ps in particleSystems)
		{
			ps.maxParticles = Mathf.RoundToInt(ps.maxParticles / 3);
		} 
		
		_directionalLightInstance = Instantiate(_directionalLight) as GameObject;
		_directionalLightInstance.GetComponent<Light>().color = FindObjectOfType<LevelAmbient>()._sceneAmbientColor;
	}
	
	protected void OnLevelWasLoaded(int levelLoaded) 
	{	
		_askSettings = DataManager.Instance.GameSettings.Get<bool>("AskGraphicsQuality", true);
		
		_sprites = FindObjectsOfType<SpriteRenderer>();
		_dynamicLights = FindObjectsOfType<Light>();
		
		// A freshly loaded scene is still in its authored high state, so only low needs applying.
		if(!HighGraphics)
		{
			SetLowGraphics();
		}
		
		_timeleft = _updateFPSInterval;
	}
	
	protected void Update()
	{
		if(_askSettings)
		{
			_timeleft -= Time.deltaTime;
			// Adds the frame's instantaneous FPS (weighted by `timeScale`), so `_accum/_frames` is
			// the window average; 300 frames at 60 give 60.
			_accum += Time.timeScale/Time.deltaTime;
			
			++_frames;
			
			if( _timeleft <= 0.0 )
			{
				float fps = _accum/_frames;
	
				// Example: windows of 8 then 7 FPS prompt, while 8 then 9 keep waiting with 8
				// stored. Any window at 10 or above clears the stored value.
				if(fps < 10 && _graphicsQualitySetting == GraphicsQualitySetting.High)
				{
					if(_previousCriticalFps == -1)
					{
						_previousCriticalFps = fps;
					}
					else if(fps <= _previousCriticalFps)
					{
						GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Bungee Mummy is running slow? Do you want to lower your graphical settings?", "Yes", "No", true, OnLowerGraphicsYes, OnGraphicsNo);
						_previousCriticalFps = -1;
					}
				}
				else
				{
					_previousCriticalFps = -1;
				}
				
				// Mirror of the check above: in low quality, two windows above 60 with the second
				// no higher trigger the offer to raise quality.
				if(fps > 60 && _graphicsQualitySetting == GraphicsQualitySetting.Low)
				{
					if(_previousOptimalFps == -1)
					{
						_previousOptimalFps = fps;
					}
					else if(fps <= _previousOptimalFps)
					{
						GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Bungee Mummy is running very good! Do you want to raise your graphical settings?", "Yes", "No", true, OnRaiseGraphicsYes, OnGraphicsNo);
						_previousOptimalFps = -1;
					}
				}
				else
				{
					_previousOptimalFps = -1;
				}
				
				_timeleft = _updateFPSInterval;
				_accum = 0;
				_frames = 0; 
			}
		}
	}
	
	private void OnLowerGraphicsYes()
	{
		HighGraphics = false;
	}
	
	/// <summary>
	/// Shared by both prompts, so declining either one stops all future prompts, including after
	/// later scene loads.
	/// </summary>
	private void OnGraphicsNo()
	{
		_askSettings = false;
		DataManager.Instance.GameSettings.Set<bool>("AskGraphicsQuality", false);
	}
	
	private void OnRaiseGraphicsYes()
	{
		HighGraphics = true;
	}
}
