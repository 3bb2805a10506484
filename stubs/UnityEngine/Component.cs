// Stand-in for the Unity engine (UnityEngine): Component and Behaviour, the parts attached to a
// GameObject; they hand GetComponent, tag, name and SendMessage on to their GameObject.
namespace UnityEngine
{
	public class Component : Object
	{
		/// <summary>
		/// This stub keeps the object link after a destroy, so gameObject and every member that
		/// reads through it go on answering; Unity throws MissingReferenceException on a destroyed
		/// component instead.
		/// </summary>
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		#region Unity 4 shortcuts
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

		public Collider collider { get { return gameObject.collider; } }

		public Camera camera { get { return gameObject.camera; } }

		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }

		public Renderer renderer { get { return gameObject.renderer; } }

		public AudioSource audio { get { return gameObject.audio; } }
		#endregion

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		/// <summary>OnEnable/OnDisable run when this changes on an awake script of an active object.</summary>
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb && mb._awoken && !_destroyed && gameObject.activeInHierarchy)
					mb.Send(value ? "OnEnable" : "OnDisable", null);
			}
		}
	}
}
