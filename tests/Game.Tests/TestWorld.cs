using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Shared setup of the tests: a fresh engine world, a fresh save folder, empty service stand-ins and
/// fresh game singletons (every static `_instance` field of the game is cleared), no old service listeners.
/// </summary>
static class TestWorld
{
	public static string Reset()
	{
		EngineHost.Reset();
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		EngineHost.PersistentDataPath = dir;
		EngineHost.InternetReachabilityOverride = NetworkReachability.ReachableViaLocalAreaNetwork;
		Parse.ParseObject.ClearStore();
		PlayGameServices.Reset();
		FB.Logout();
		Unibiller.Reset();
		// The services' static events would keep the handlers of earlier tests' managers.
		BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (Type type in typeof(FB).Assembly.GetTypes())
		{
			foreach (FieldInfo field in type.GetFields(statics))
			{
				if (!type.ContainsGenericParameters && type.GetEvent(field.Name, statics) != null)
				{
					field.SetValue(null, null);
				}
			}
		}
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
		{
			FieldInfo field = type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
			if (field != null && !type.ContainsGenericParameters)
			{
				field.SetValue(null, null);
			}
		}
		return dir;
	}

	/// <summary>A new active GameObject with the given component added (Awake/OnEnable run at once).</summary>
	public static T Add<T>(string name, string tag = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (tag != null)
		{
			go.tag = tag;
		}
		return go.AddComponent<T>();
	}
}
