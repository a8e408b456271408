// Stand-in for the iTween animation library: MoveTo, MoveFrom and ValueTo driven by a Hashtable of
// arguments (keys in any case). Each tween is an iTween component on the object, stepped by
// Time.deltaTime in Update and destroyed when done; callbacks are sent by name (SendMessage).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Hashtable _args;
	private bool _move;
	private bool _local;
	private object _from;
	private object _to;
	private float _time;
	private float _elapsed;
	private bool _done;

	/// <summary>A Hashtable of the key/value pairs.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	/// <summary>Moves to the position given by "position" and/or "x", "y", "z" over "time" (world unless "islocal").</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true, false);
	}

	/// <summary>Puts the object at the given position at once and moves it back to where it was.</summary>
	public static void MoveFrom(GameObject target, Hashtable args)
	{
		Launch(target, args, true, true);
	}

	/// <summary>Sends "onupdate" each frame with a value going from "from" to "to" (float, Vector2 or Vector3).</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = Launch(target, args, false, false);
		tween._from = tween._args["from"];
		tween._to = tween._args["to"];
	}

	private static iTween Launch(GameObject target, Hashtable args, bool move, bool reverse)
	{
		Hashtable lower = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			lower[entry.Key.ToString().ToLowerInvariant()] = entry.Value;
		}
		if (move)
		{
			// A new move replaces a running one, as iTween does.
			foreach (iTween other in target.GetComponents<iTween>())
			{
				if (other._move) other.Finish(false);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween._args = lower;
		tween._move = move;
		tween._local = lower["islocal"] is bool local && local;
		tween._time = lower["time"] != null ? System.Convert.ToSingle(lower["time"]) : 1f;
		if (move)
		{
			Vector3 current = tween.Position;
			Vector3 goal = current;
			if (lower["position"] is Vector3 position) goal = position;
			if (lower["x"] != null) goal.x = System.Convert.ToSingle(lower["x"]);
			if (lower["y"] != null) goal.y = System.Convert.ToSingle(lower["y"]);
			if (lower["z"] != null) goal.z = System.Convert.ToSingle(lower["z"]);
			tween._from = reverse ? goal : current;
			tween._to = reverse ? current : goal;
			if (reverse) tween.Position = goal;
		}
		return tween;
	}

	private Vector3 Position
	{
		get { return _local ? transform.localPosition : transform.position; }
		set
		{
			if (_local) transform.localPosition = value;
			else transform.position = value;
		}
	}

	private void Update()
	{
		if (_done) return;
		_elapsed += Time.deltaTime;
		float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
		if (_move)
		{
			Vector3 a = (Vector3)_from;
			Vector3 b = (Vector3)_to;
			Position = a + (b - a) * t;
		}
		else
		{
			Send("onupdate", Lerp(_from, _to, t));
		}
		if (t >= 1f) Finish(true);
	}

	private static object Lerp(object from, object to, float t)
	{
		if (from is Vector2 a2 && to is Vector2 b2) return new Vector2(a2.x + (b2.x - a2.x) * t, a2.y + (b2.y - a2.y) * t);
		if (from is Vector3 a3 && to is Vector3 b3) return a3 + (b3 - a3) * t;
		float a = System.Convert.ToSingle(from);
		return a + (System.Convert.ToSingle(to) - a) * t;
	}

	/// <summary>Stops the tween (sending "oncomplete" when it ran to its end) and removes it.</summary>
	private void Finish(bool complete)
	{
		_done = true;
		Destroy(this);
		if (complete) Send("oncomplete", _args["oncompleteparams"]);
	}

	/// <summary>Sends the method named by the key to its "...target" object, or to the tweened object.</summary>
	private void Send(string key, object arg)
	{
		string method = _args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = _args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		target.SendMessage(method, arg);
	}
}
