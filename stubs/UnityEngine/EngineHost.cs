// Stand-in for the Unity engine (UnityEngine): EngineHost, the engine's own part that hosts and tests
// drive. It keeps every live object, runs frames in Unity's order (scene loads, Start, FixedUpdate
// steps, Update, coroutines, LateUpdate, OnGUI, end-of-frame coroutines, pending destroys) and takes
// the scenes' build callbacks, the IMGUI clicks and the device state (data folder, network).
// Frames run inside a task on MainThread, so task continuations the scripts queue (ContinueWith)
// run on the frame thread at the start of a later frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal static readonly List<string> _guiClicks = new List<string>();
		static readonly List<KeyValuePair<Object, double>> _destroys = new List<KeyValuePair<Object, double>>();
		static double _fixedTime;

		/// <summary>Application.persistentDataPath; a folder under the temp dir unless set. Reset keeps it.</summary>
		public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-persistent-data");

		/// <summary>When set, Application.internetReachability answers this; Reset clears it.</summary>
		public static NetworkReachability? InternetReachabilityOverride { get; set; }

		#region Host entry points
		/// <summary>Destroys every object at once (no messages) and resets time, scenes, input and queues.</summary>
		public static void Reset()
		{
			foreach (GameObject go in _objects)
			{
				go._destroyed = true;
				foreach (Component c in go._components) c._destroyed = true;
			}
			_objects.Clear();
			_coroutines.Clear();
			_guiClicks.Clear();
			_destroys.Clear();
			_mainThread._queue.Clear();
			_fixedTime = 0;
			Time.Reset();
			Application.Reset();
			PlainState.Reset();
			InternetReachabilityOverride = null;
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++) _mainThread.Run(() => RunFrame(deltaTime));
		}

		/// <summary>Runs frames until condition holds (checked before each frame); false if it never did within maxFrames.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				_mainThread.Run(() => RunFrame(deltaTime));
			}
			return condition();
		}

		/// <summary>What the scene holds: build creates its objects when the scene activates.</summary>
		public static void RegisterScene(string name, Action build)
		{
			Application.SceneIndex(name);
			Application._builds[name] = build;
		}

		/// <summary>GUILayout.Button(buttonText) returns true once in the next OnGUI pass.</summary>
		public static void QueueGuiClick(string buttonText) { _guiClicks.Add(buttonText); }
		#endregion

		#region Frame driver
		static readonly MainThread _mainThread = new MainThread();

		sealed class MainThread : TaskScheduler
		{
			internal readonly ConcurrentQueue<Task> _queue = new ConcurrentQueue<Task>();
			int _threadId;

			protected override void QueueTask(Task task) { _queue.Enqueue(task); }

			protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
			{
				return Environment.CurrentManagedThreadId == _threadId && TryExecuteTask(task);
			}

			protected override IEnumerable<Task> GetScheduledTasks() { return _queue.ToArray(); }

			// The continuations queued before this call.
			internal void RunQueued()
			{
				for (int n = _queue.Count; n > 0 && _queue.TryDequeue(out Task task); n--) TryExecuteTask(task);
			}

			internal void Run(Action frame)
			{
				_threadId = Environment.CurrentManagedThreadId;
				Task task = new Task(frame);
				task.RunSynchronously(this);
				if (task.IsFaulted) ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
			}
		}

		static void RunFrame(float dt)
		{
			Time.frameCount++;
			Time._unscaledDeltaTime = dt;
			Time._realtime += dt;
			float scaled = dt * Time.timeScale;
			Time._time += scaled;
			Time._deltaTime = scaled;
			_mainThread.RunQueued();
			Application.ProcessLoads();
			StartPending();
			while (Time.fixedDeltaTime > 0f && _fixedTime + Time.fixedDeltaTime <= Time._time + 1e-6)
			{
				_fixedTime += Time.fixedDeltaTime;
				Time._deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
				RunCoroutines(Coroutine.Wait.FixedUpdate);
			}
			Time._deltaTime = scaled;
			StartPending();
			CallAll("Update");
			RunCoroutines(Coroutine.Wait.Frame);
			CallAll("LateUpdate");
			CallAll("OnGUI");
			_guiClicks.Clear();
			RunCoroutines(Coroutine.Wait.EndOfFrame);
			ProcessDestroys();
		}

		static bool Runs(MonoBehaviour mb) { return !mb._destroyed && mb._enabled && mb.gameObject.activeInHierarchy; }

		static void StartPending()
		{
			foreach (MonoBehaviour mb in Scripts(true))
			{
				if (mb._started || !Runs(mb)) continue;
				mb._started = true;
				mb.Send("Start", null);
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in Scripts(true)) if (mb._started && Runs(mb)) mb.Send(message, null);
		}

		static void RunCoroutines(Coroutine.Wait phase)
		{
			foreach (Coroutine c in _coroutines.ToArray())
			{
				if (c._done) continue;
				if (!c.Alive) c.Kill();
				else if (c.Ready(phase)) c.Step();
			}
		}

		/// <summary>The awake scripts of active objects (enabled ones only if asked), in creation order.</summary>
		internal static List<MonoBehaviour> Scripts(bool enabledOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in _objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go._components)
					if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed && (!enabledOnly || mb._enabled)) list.Add(mb);
			}
			return list;
		}
		#endregion

		#region Object life
		internal static void Wake(List<GameObject> tree)
		{
			foreach (GameObject go in tree)
				foreach (Component c in go._components.ToArray())
					if (c is MonoBehaviour mb && !mb._awoken) WakeScript(mb);
		}

		// Awake, then OnEnable if enabled, when its object is active.
		internal static void WakeScript(MonoBehaviour mb)
		{
			if (mb._destroyed || !mb.gameObject.activeInHierarchy) return;
			mb._awoken = true;
			mb.Send("Awake", null);
			if (Runs(mb)) mb.Send("OnEnable", null);
		}

		/// <summary>Sends Awake/OnEnable or OnDisable to the objects of tree whose activeInHierarchy changed.</summary>
		internal static void ApplyActivation(List<GameObject> tree, bool[] before)
		{
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject go = tree[i];
				if (go.activeInHierarchy == before[i]) continue;
				foreach (Component c in go._components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
					if (before[i])
					{
						if (mb._awoken && mb._enabled) mb.Send("OnDisable", null);
						mb.StopAllCoroutines();
					}
					else if (!mb._awoken) WakeScript(mb);
					else if (Runs(mb)) mb.Send("OnEnable", null);
				}
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			_destroys.Add(new KeyValuePair<Object, double>(obj, Time._time + Math.Max(0f, delay)));
		}

		static void ProcessDestroys()
		{
			List<KeyValuePair<Object, double>> due;
			while ((due = _destroys.FindAll(d => d.Value <= Time._time + 1e-5)).Count > 0)
			{
				_destroys.RemoveAll(d => d.Value <= Time._time + 1e-5);
				foreach (KeyValuePair<Object, double> d in due) DestroyNow(d.Key);
			}
		}

		/// <summary>OnDisable then OnDestroy on the scripts, then the object (and its children) equals null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = go.Subtree();
				foreach (GameObject g in tree)
					if (g.activeInHierarchy)
						foreach (Component c in g._components.ToArray())
							if (c is MonoBehaviour mb && mb._awoken && mb._enabled && !mb._destroyed) mb.Send("OnDisable", null);
				foreach (GameObject g in tree)
					foreach (Component c in g._components.ToArray())
						if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) mb.Send("OnDestroy", null);
				foreach (GameObject g in tree)
				{
					g._destroyed = true;
					foreach (Component c in g._components) c._destroyed = true;
					_objects.Remove(g);
				}
				if (go.transform._parent != null) go.transform._parent._children.Remove(go.transform);
				_coroutines.RemoveAll(c => c._owner._destroyed);
			}
			else if (obj is Component component)
			{
				if (component is Transform) return;
				if (component is MonoBehaviour mb && mb._awoken)
				{
					if (mb._enabled && mb.gameObject.activeInHierarchy) mb.Send("OnDisable", null);
					mb.Send("OnDestroy", null);
					mb.StopAllCoroutines();
				}
				component._destroyed = true;
				component.gameObject._components.Remove(component);
			}
			else obj._destroyed = true;
		}

		/// <summary>Active objects (or their components) of the type, in creation order.</summary>
		internal static List<Object> FindObjects(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in _objects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go._components) if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}
		#endregion
	}
}
