using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;

/// <summary>
/// Shared setup of the tests: a fresh engine world, a fresh save folder, empty service stand-ins and
/// fresh game singletons (every static `_instance` field of the game is cleared), no old service listeners;
/// and the scene-building helpers the test files share.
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

	/// <summary>Boots as the start does (the kept GameManager with SkinsHandler and GraphicsQuality);
	/// false when the MainMenu scene was not activated within 600 frames.</summary>
	public static bool Boot()
	{
		GameObject boot = new GameObject("Boot");
		boot.SetActive(false);
		boot.AddComponent<GameManager>()._keepManager = true;
		boot.AddComponent<SkinsHandler>();
		boot.AddComponent<GraphicsQuality>();
		boot.SetActive(true);
		return EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 600);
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

	/// <summary>The level properties of the scene.</summary>
	public static LevelProperties Level
	{
		get { return GameManager.Instance.LevelProperties; }
	}

	/// <summary>The inactive holder of the prefabs: what it holds sleeps until instantiated.</summary>
	public static GameObject Prefabs;

	/// <summary>A new inactive GameObject, to be wired before it wakes.</summary>
	public static GameObject Inactive(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>A component on a new inactive object; withSound puts a click sound before it, as the UI prefabs do.</summary>
	public static T Inactive<T>(string name, bool withSound = false) where T : Component
	{
		GameObject go = Inactive(name);
		if (withSound)
		{
			Sound(go);
		}
		return go.AddComponent<T>();
	}

	/// <summary>A new GameObject under parent, at the parent's origin (or left at the world origin).</summary>
	public static GameObject Child(GameObject parent, string name, bool atWorldOrigin = false)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		if (!atWorldOrigin)
		{
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	public static T Child<T>(GameObject parent, string name, bool atWorldOrigin = false) where T : Component
	{
		return Child(parent, name, atWorldOrigin).AddComponent<T>();
	}

	/// <summary>A new object under parent, or else under the prefab holder (made when missing).</summary>
	public static GameObject Prefab(string name, GameObject parent = null)
	{
		if (parent == null && !Prefabs)
		{
			Prefabs = Inactive("Prefabs");
		}
		return Child(parent ?? Prefabs, name);
	}

	/// <summary>An AudioSource with a clip of the given length, then the sound script T.</summary>
	public static T Sound<T>(GameObject go, float length = 0.2f, bool playOnAwake = true) where T : Component
	{
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = new AudioClip("click", length);
		source.playOnAwake = playOnAwake;
		return go.AddComponent<T>();
	}

	/// <summary>The click sound of the UI prefabs.</summary>
	public static SoundEffectManager Sound(GameObject go)
	{
		return Sound<SoundEffectManager>(go, 0.1f);
	}

	/// <summary>The dialog box prefab: a click sound, TitleText and BodyText, and a grid of the OK, OKOnly
	/// and Cancel buttons (each with a label) calling its UIDialogBoxHandler.</summary>
	public static GameObject DialogPrefab(float soundLength = 0.1f)
	{
		GameObject dialog = Prefab("DialogBox");
		Sound<SoundEffectManager>(dialog, soundLength);
		UIDialogBoxHandler handler = dialog.AddComponent<UIDialogBoxHandler>();
		Child<UILabel>(dialog, "TitleText");
		Child<UILabel>(dialog, "BodyText");
		GameObject grid = Child<UIGrid>(dialog, "Buttons").gameObject;
		foreach (string name in new[] { "OK", "OKOnly", "Cancel" })
		{
			UIButton button = Child<UIButton>(grid, name);
			button.onClick.Add(new EventDelegate(handler, name == "Cancel" ? "OnCancelButtonPress" : "OnOkButtonPress"));
			Child<UILabel>(button.gameObject, "Label");
		}
		return dialog;
	}

	/// <summary>The message prefab: a UIMessageHandler with a Text label whose alpha tween (from 1 to fadeTo) waits disabled.</summary>
	public static GameObject MessagePrefab(float fadeTo = 1f)
	{
		GameObject message = Prefab("Message");
		message.AddComponent<UIMessageHandler>();
		TweenAlpha fade = Child<TweenAlpha>(message, "Text");
		fade.gameObject.AddComponent<UILabel>();
		fade.to = fadeTo;
		fade.duration = 0.5f;
		fade.enabled = false;
		return message;
	}

	/// <summary>Clicks the buttons of that name under screen, inactive ones too.</summary>
	public static void Click(Component screen, string button)
	{
		foreach (UIButton candidate in screen.GetComponentsInChildren<UIButton>(true))
		{
			if (candidate.name == button) candidate.SendMessage("OnClick");
		}
	}

	/// <summary>What the engine logged while action ran (Debug writes to standard output; a script's
	/// fault in a message or coroutine is logged there as an "Exception:").</summary>
	public static string Logged(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	/// <summary>Runs frames until condition holds, giving worker threads (Parse tasks, HTTP) real time
	/// between frames; false after about ten seconds.</summary>
	public static bool WaitUntil(Func<bool> condition)
	{
		return EngineHost.RunUntil(() =>
		{
			if (condition()) return true;
			Thread.Sleep(5);
			return false;
		}, 2000);
	}
}
