// Stand-in for the Unity engine's MonoBehaviour and its coroutines and Invoke timers, plus the
// WaitForSeconds and WaitForEndOfFrame yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Component
	{
		/// <summary>Runs the routine to its first yield now; later steps run once a frame.</summary>
		public void StartCoroutine(IEnumerator routine)
		{
			// Unity's StartCoroutine returns a Coroutine handle, but this one returns nothing and
			// records no method name, so only StopAllCoroutines can stop this routine.
			Routines.Start(this, routine, null);
		}

		public void StartCoroutine(string methodName)
		{
			if (Host.Call(this, methodName, null) is IEnumerator routine)
				Routines.Start(this, routine, methodName);
		}

		/// <summary>Stops the coroutines started by that method name.</summary>
		public void StopCoroutine(string methodName)
		{
			Routines.Stop(this, methodName);
		}

		public void StopAllCoroutines()
		{
			Routines.Stop(this, null);
		}

		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Routines.invokes.Add(new Routines.Timer { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke()
		{
			Routines.invokes.RemoveAll(t => t.owner == (object)this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	/// <summary>The running coroutines and Invoke timers of all behaviours, stepped by Host.</summary>
	static class Routines
	{
		internal sealed class Routine
		{
			public MonoBehaviour owner;
			public string method;
			public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public bool dead, endOfFrame;
			public int frame;
			public float until;
		}

		internal sealed class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float at, rate;
		}

		static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<Timer> invokes = new List<Timer>();

		internal static void Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return;
			}
			Routine r = new Routine { owner = owner, method = method };
			r.stack.Push(routine);
			routines.Add(r);
			Advance(r);
		}

		internal static void Stop(MonoBehaviour owner, string method)
		{
			foreach (Routine r in routines)
				if (r.owner == (object)owner && (method == null || r.method == method))
					r.dead = true;
		}

		internal static void Forget(MonoBehaviour owner)
		{
			Stop(owner, null);
			invokes.RemoveAll(t => t.owner == (object)owner);
		}

		internal static void Clear()
		{
			routines.Clear();
			invokes.Clear();
		}

		/// <summary>Runs the routine until it yields something to wait for, or ends.</summary>
		static void Advance(Routine r)
		{
			while (!r.dead)
			{
				IEnumerator e = r.stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					Debug.LogError(ex.ToString());
					r.dead = true;
					return;
				}
				if (r.dead)
					return;
				if (!more)
				{
					r.stack.Pop();
					r.dead = r.stack.Count == 0;
					continue;
				}
				object y = e.Current;
				if (y is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				r.frame = Host.frame;
				r.until = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
				r.endOfFrame = y is WaitForEndOfFrame;
				if (r.endOfFrame && Host.inEndPhase)
					r.frame++;
				return;
			}
		}

		/// <summary>The coroutine and Invoke phase of a frame.</summary>
		internal static void Tick()
		{
			int n = routines.Count;
			for (int i = 0; i < n; i++)
			{
				Routine r = routines[i];
				if (!r.dead && !r.endOfFrame && Host.frame > r.frame && Time.time >= r.until - 1e-4f)
					Advance(r);
			}
			foreach (Timer t in invokes.ToArray())
			{
				if (!invokes.Contains(t) || Time.time < t.at - 1e-4f)
					continue;
				if (t.rate > 0f)
					t.at += t.rate;
				else
					invokes.Remove(t);
				Host.Call(t.owner, t.method, null);
			}
			routines.RemoveAll(r => r.dead);
		}

		/// <summary>Resumes the routines waiting for the end of this frame.</summary>
		internal static void EndOfFrame()
		{
			int n = routines.Count;
			for (int i = 0; i < n; i++)
			{
				Routine r = routines[i];
				if (!r.dead && r.endOfFrame && Host.frame >= r.frame)
					Advance(r);
			}
			routines.RemoveAll(r => r.dead);
		}
	}
}
