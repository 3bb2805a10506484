// Stand-in for the Unity engine (UnityEngine): Application, scene loading, persistentDataPath and
// internetReachability. A scene holds what the build callback registered for its name creates
// (EngineHost.RegisterScene); the index of a scene is its order of registration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		internal static readonly List<string> _sceneNames = new List<string>();
		internal static readonly Dictionary<string, Action> _builds = new Dictionary<string, Action>();
		internal static readonly List<AsyncOperation> _loads = new List<AsyncOperation>();

		public static int loadedLevel { get; private set; }

		public static string loadedLevelName { get; private set; } = "";

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineHost.PersistentDataPath);
				return EngineHost.PersistentDataPath;
			}
		}

		public static NetworkReachability internetReachability
		{
			get
			{
				if (EngineHost.InternetReachabilityOverride.HasValue) return EngineHost.InternetReachabilityOverride.Value;
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
					if (ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
						return NetworkReachability.ReachableViaLocalAreaNetwork;
				return NetworkReachability.NotReachable;
			}
		}

		#region Scenes
		internal static int SceneIndex(string name)
		{
			if (!_sceneNames.Contains(name)) _sceneNames.Add(name);
			return _sceneNames.IndexOf(name);
		}

		/// <summary>The scene becomes active at the start of the next frame.</summary>
		public static void LoadLevel(string name) { Queue(SceneIndex(name), name); }

		public static void LoadLevel(int index) { Queue(index, index < _sceneNames.Count ? _sceneNames[index] : ""); }

		/// <summary>Loaded (progress 0.9) at the start of the next frame; activated then, or in the first frame after allowSceneActivation is set.</summary>
		public static AsyncOperation LoadLevelAsync(string name) { return Queue(SceneIndex(name), name); }

		static AsyncOperation Queue(int index, string name)
		{
			AsyncOperation op = new AsyncOperation { _index = index, _name = name, _frame = Time.frameCount };
			_loads.Add(op);
			return op;
		}

		// Called by the frame driver at the start of each frame.
		internal static void ProcessLoads()
		{
			while (_loads.Count > 0 && _loads[0]._frame < Time.frameCount)
			{
				AsyncOperation op = _loads[0];
				op.progress = Math.Max(op.progress, 0.9f);
				if (!op.allowSceneActivation) return;
				_loads.RemoveAt(0);
				Activate(op._index, op._name);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		/// <summary>Destroys the roots not kept by DontDestroyOnLoad, builds the scene, then sends OnLevelWasLoaded.</summary>
		static void Activate(int index, string name)
		{
			foreach (GameObject go in EngineHost._objects.ToArray())
				if (!go._destroyed && go.transform._parent == null && !go._keepOnLoad) EngineHost.DestroyNow(go);
			loadedLevel = index;
			loadedLevelName = name;
			Time._levelLoadTime = Time._time;
			if (_builds.TryGetValue(name, out Action build) && build != null) build();
			foreach (MonoBehaviour mb in EngineHost.Scripts(false)) mb.Send("OnLevelWasLoaded", index);
		}

		internal static void Reset()
		{
			_sceneNames.Clear();
			_builds.Clear();
			_loads.Clear();
			loadedLevel = 0;
			loadedLevelName = "";
		}
		#endregion
	}
}
