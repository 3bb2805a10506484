// Stand-in for the Unity engine (UnityEngine): GameObject, its components, activation, tags, layers,
// lookups by name and tag, and SendMessage (messages found by name, private too).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _keepOnLoad;

		public GameObject(string name)
		{
			this.name = name;
			Transform t = new Transform();
			t.gameObject = this;
			_components.Add(t);
			transform = t;
			EngineHost._objects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool isStatic { get; set; }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy { get { return _activeSelf && !_destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); } }

		/// <summary>Awake/OnEnable or OnDisable run on the objects whose activeInHierarchy changes.</summary>
		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			List<GameObject> tree = Subtree();
			bool[] before = tree.ConvertAll(g => g.activeInHierarchy).ToArray();
			_activeSelf = value;
			EngineHost.ApplyActivation(tree, before);
		}

		// This object and all its descendants, parents first.
		internal List<GameObject> Subtree()
		{
			List<GameObject> list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform._children) list.Add(child.gameObject);
			return list;
		}

		#region Components
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public Collider collider { get { return GetComponent<Collider>(); } }

		public Camera camera { get { return GetComponent<Camera>(); } }

		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds the components named by [RequireComponent] first (not a bare Collider: its shape is the host's
		/// choice); Awake and OnEnable run at once on an active object.</summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { rc.m_Type0, rc.m_Type1 })
					if (required != null && !required.IsAbstract && required != typeof(Collider) && GetComponent(required) == null) AddComponent(required);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour mb) EngineHost.WakeScript(mb);
			return c;
		}

		public Component GetComponent(Type type) { return _components.Find(c => type.IsInstanceOfType(c) && !c._destroyed); }

		public T GetComponent<T>()
		{
			foreach (Component c in _components) if (c is T t && !c._destroyed) return t;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in _components) if (c is T t && !c._destroyed) list.Add(t);
			return list.ToArray();
		}

		/// <summary>Self first, then descendants depth first; active objects only.</summary>
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(list, includeInactive);
			return list.ToArray();
		}

		void CollectInChildren<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents<T>());
			foreach (Transform child in transform._children) child.gameObject.CollectInChildren(list, includeInactive);
		}

		/// <summary>Self first, then ancestors; active objects only.</summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t._parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
		#endregion

		#region Messages
		/// <summary>Calls methodName (any access, with no parameter or one) on every script of this active object.</summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (Component c in _components.ToArray())
					if (c is MonoBehaviour mb && !mb._destroyed && mb.Send(methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion

		#region Find
		/// <summary>The first active object with this name, or a path from a root ("a/b").</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/', 2);
			foreach (GameObject go in EngineHost._objects.ToArray())
			{
				if (path.Length == 1 ? go.name != name : go.transform._parent != null || go.name != path[0]) continue;
				GameObject found = path.Length == 1 ? go : go.transform.Find(path[1])?.gameObject;
				if (found != null && found.activeInHierarchy) return found;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineHost._objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
		#endregion
	}
}
