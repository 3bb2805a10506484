// Stand-in for the Unity engine (UnityEngine): rendering, particles and animator. Plain: these hold
// the values the scripts set and read; nothing is drawn. Camera conversions use a plain perspective
// (or orthographic) formula from the camera's position, rotation, fieldOfView and the Screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		// Every name is found; the same name gives the same Shader.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!_shaders.TryGetValue(name, out shader))
				_shaders[name] = shader = new Shader { name = name };
			return shader;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		internal Renderer _owner;

		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }

		public Material(Shader shader) { this.shader = shader; name = ""; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			foreach (KeyValuePair<string, float> pair in source._floats)
				_floats[pair.Key] = pair.Value;
		}

		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float value;
			return _floats.TryGetValue(propertyName, out value) ? value : 0f;
		}
	}

	public class Renderer : Component
	{
		Material[] _materials;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";

		// As in Unity, reading material(s) gives this renderer its own copies ("name (Instance)")
		// of materials it shares with others; a renderer without materials gets a default one.
		public Material[] materials
		{
			get
			{
				if (_materials == null || _materials.Length == 0)
					_materials = new[] { new Material(Shader.Find("Diffuse")) { name = "Default-Material" } };
				for (int i = 0; i < _materials.Length; i++)
				{
					Material m = _materials[i];
					if (m != null && m._owner != this)
						_materials[i] = new Material(m) { name = m.name + " (Instance)", _owner = this };
				}
				return (Material[])_materials.Clone();
			}
			set
			{
				_materials = value == null ? null : (Material[])value.Clone();
				if (_materials != null)
					foreach (Material m in _materials)
						if (m != null && m._owner == null)
							m._owner = this;
			}
		}

		public Material material
		{
			get { return materials[0]; }
			set { materials = new[] { value }; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			if (index >= _positions.Length)
				Array.Resize(ref _positions, index + 1);
			_positions[index] = position;
		}

		// For hosts and tests.
		public Vector3 GetPosition(int index) { return _positions[index]; }
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public static class RenderSettings
	{
		public static Color ambientLight;
		public static bool fog;
		public static Color fogColor;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;

		static RenderSettings() { Reset(); }

		internal static void Reset()
		{
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
		}
	}

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera camera in FindObjectsOfType<Camera>())
					if (camera.enabled && camera.gameObject.tag == "MainCamera")
						return camera;
				return null;
			}
		}

		public void Render() { }

		// Screen point to a point in camera space at depth z (the view half height is 1 at depth 1
		// for a 90 degree field of view).
		Vector3 ToCameraSpace(Vector3 p, float z)
		{
			float half = Screen.height * 0.5f;
			float x = (p.x - Screen.width * 0.5f) / half, y = (p.y - half) / half;
			float scale = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f) * z;
			return new Vector3(x * scale, y * scale, z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			if (orthographic)
				return new Ray(t.position + t.rotation * ToCameraSpace(position, 0f), t.rotation * Vector3.forward);
			return new Ray(t.position, t.rotation * ToCameraSpace(position, 1f));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float half = Screen.height * 0.5f;
			float scale = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f) * local.z;
			return new Vector3(Screen.width * 0.5f + local.x / scale * half, half + local.y / scale * half, local.z);
		}
	}

	// A Component, not a Behaviour, as in Unity 4. A system that does not loop stops playing
	// duration + startLifetime (scaled) seconds after Play.
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public Color startColor = Color.white;
		public float startSpeed = 5f;
		public float startLifetime = 5f;
		public float emissionRate = 10f;
		public int maxParticles = 1000;
		public float playbackSpeed = 1f;

		bool _playing;
		float _playTime;

		public bool isPlaying
		{
			get { return _playing && (loop || Time.time - _playTime < duration + startLifetime); }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (system.isPlaying)
					continue;
				system._playing = true;
				system._playTime = Time.time;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system._playing = false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}
	}

	// Parameters are kept and readable; a trigger reads as a bool that stays set.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) { _bools[name] = value; }

		public bool GetBool(string name)
		{
			bool value;
			return _bools.TryGetValue(name, out value) && value;
		}

		public void SetTrigger(string name) { _bools[name] = true; }
	}
}
