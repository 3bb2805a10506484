// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts.
// Messages (Awake, Update, OnTriggerEnter...) are found by name through reflection, private and
// inherited methods too; a message method that returns an IEnumerator runs as a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

		internal bool _awoken, _started;

		static MethodInfo FindMethod(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = m;
						break;
					}
				}
			}
			_methods[(type, name)] = found;
			return found;
		}

		/// <summary>Calls the message if this script has it; exceptions are logged, as Unity does.</summary>
		internal bool Send(string name, object value)
		{
			MethodInfo m = FindMethod(GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator routine && gameObject.activeInHierarchy) StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		#region Coroutines
		/// <summary>Runs the routine at once up to its first yield.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			EngineHost._coroutines.Add(c);
			c.Step();
			return c;
		}

		/// <summary>Starts the coroutine method of that name, which StopCoroutine(name) can stop.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			Coroutine c = StartCoroutine((IEnumerator)FindMethod(GetType(), methodName).Invoke(this, null));
			if (c != null) c._name = methodName;
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in EngineHost._coroutines.ToArray()) if (c._owner == this && c._name == methodName) c.Kill();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in EngineHost._coroutines.ToArray()) if (c._owner == this) c.Kill();
		}
		#endregion
	}
}
