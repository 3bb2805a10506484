// Stand-in for the Unity engine (UnityEngine): coroutines and their yield instructions. The frame
// driver (EngineHost) resumes each coroutine in the phase its yield asks for; a coroutine dies with
// its script's object (destroyed or inactive).
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A scene load (Application.LoadLevelAsync); activation waits for allowSceneActivation.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal int _index;
		internal string _name;
		internal int _frame;

		public bool isDone { get; internal set; }

		public float progress { get; internal set; }

		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, FixedUpdate, EndOfFrame, Nested, Async }

		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal bool _done;
		internal string _name;
		Wait _wait;
		int _frame;
		double _resumeAt;
		AsyncOperation _async;
		Coroutine _waiter;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_routine = routine;
		}

		internal bool Alive { get { return !_owner._destroyed && _owner.gameObject.activeInHierarchy; } }

		/// <summary>True when the coroutine may go on in this phase of the frame.</summary>
		internal bool Ready(Wait phase)
		{
			switch (_wait)
			{
				case Wait.Frame: return phase == Wait.Frame && Time.frameCount > _frame;
				case Wait.Seconds: return phase == Wait.Frame && Time.frameCount > _frame && Time._time + 1e-5 >= _resumeAt;
				case Wait.Async: return phase == Wait.Frame && Time.frameCount > _frame && _async.isDone;
				case Wait.Nested: return false;
				default: return phase == _wait;
			}
		}

		internal void Step()
		{
			if (_done) return;
			bool more;
			try
			{
				more = _routine.MoveNext();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Kill();
				if (_waiter != null && _waiter.Alive) _waiter.Step();
				return;
			}
			object current = _routine.Current;
			_frame = Time.frameCount;
			_wait = Wait.Frame;
			if (current is WaitForSeconds seconds)
			{
				_wait = Wait.Seconds;
				_resumeAt = Time._time + seconds._seconds;
			}
			else if (current is WaitForFixedUpdate) _wait = Wait.FixedUpdate;
			else if (current is WaitForEndOfFrame) _wait = Wait.EndOfFrame;
			else if (current is AsyncOperation op)
			{
				_wait = Wait.Async;
				_async = op;
			}
			else
			{
				Coroutine inner = current as Coroutine;
				if (current is IEnumerator nested) inner = _owner.StartCoroutine(nested);
				if (inner != null && !inner._done)
				{
					_wait = Wait.Nested;
					inner._waiter = this;
				}
			}
		}

		internal void Kill()
		{
			_done = true;
			EngineHost._coroutines.Remove(this);
		}
	}
}
