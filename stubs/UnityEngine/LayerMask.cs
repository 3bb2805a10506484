// Stand-in for the Unity engine (UnityEngine): LayerMask and layer names. Unity's built-in layers keep
// their numbers; each further name gets the next free number (8, 9, ...) on first use.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		int _mask;

		public static implicit operator int(LayerMask mask) { return mask._mask; }

		public static implicit operator LayerMask(int intVal) { return new LayerMask { _mask = intVal }; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int layer = _names.IndexOf(layerName);
			if (layer < 0 && _names.Count < 32)
			{
				_names.Add(layerName);
				layer = _names.Count - 1;
			}
			return layer;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
