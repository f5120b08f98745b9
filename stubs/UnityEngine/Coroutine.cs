// Stand-in for Unity's coroutines and yield instructions, stepped by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class YieldInstruction { }

	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed partial class WaitForEndOfFrame : YieldInstruction { }

	public sealed partial class WaitForFixedUpdate : YieldInstruction { }

	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed partial class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting { get { return !_predicate(); } }
	}

	public sealed partial class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _predicate;
		public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
		public override bool keepWaiting { get { return _predicate(); } }
	}

	public partial class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;
		public bool isDone { get { return _isDone; } }
		/// <summary>
		/// Jumps from 0 to 1 when _isDone is set; Unity reports values in between while the work
		/// goes on.
		/// </summary>
		public float progress { get { return _isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
	}

	public sealed partial class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour _owner;
		internal readonly string _methodName;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		object _wait;
		float _waitUntil;
		int _yieldFrame;
		internal bool _done;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			_methodName = methodName;
			_stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine(owner, routine, methodName);
			owner._coroutines.Add(c);
			Engine.AddCoroutine(c);
			c.Advance();
			return c;
		}

		internal bool Runs(IEnumerator routine) { return _stack.Contains(routine); }

		internal void Stop()
		{
			_done = true;
			_owner._coroutines.Remove(this);
		}

		internal bool WaitsForEndOfFrame { get { return _wait is WaitForEndOfFrame; } }

		// True when what the coroutine last yielded has been met.
		internal bool Ready()
		{
			switch (_wait)
			{
				case null: return Time.frameCount > _yieldFrame;
				case WaitForSeconds _: return Time.time >= _waitUntil;
				case WaitForEndOfFrame _: return true;
				case Coroutine c: return c._done;
				case AsyncOperation op: return op.isDone;
				case CustomYieldInstruction cy: return !cy.keepWaiting;
				// A WaitForFixedUpdate lands here and resumes on the next frame; Unity resumes it
				// after the next physics step.
				default: return Time.frameCount > _yieldFrame;
			}
		}

		internal void Advance()
		{
			while (!_done)
			{
				if (_stack.Count == 0) { Stop(); return; }
				IEnumerator top = _stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more) { _stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { _stack.Push(nested); continue; }
				_wait = cur;
				_yieldFrame = Time.frameCount;
				if (cur is WaitForSeconds w) _waitUntil = Time.time + w._seconds;
				return;
			}
		}
	}
}
