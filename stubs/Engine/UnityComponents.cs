// Stand-in for the Unity engine's Animator, AudioSource and BoxCollider. The Animator plays states
// by number: timed events the host gives a state (as Unity's animation clips have) send a message
// to its GameObject or switch it off; time is game time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public sealed class Animator : Component
	{
		sealed class Event
		{
			public int state;
			public float time;
			public string method;
			public object arg;
		}

		/// <summary>Host: the state played when the animator is switched on (-1: none).</summary>
		public int defaultState = -1;

		readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		readonly List<Event> events = new List<Event>();
		bool triggered;
		int state = -1, plays;
		float since, checkedUpTo;

		public void SetTrigger(string name)
		{
			triggered = true;
		}

		public void SetInteger(string name, int value)
		{
			integers[name] = value;
		}

		public int GetInteger(string name)
		{
			return integers.TryGetValue(name, out int value) ? value : 0;
		}

		/// <summary>Host: sends method(arg) to this GameObject time seconds after the state starts.</summary>
		public void AddEvent(int state, float time, string method, object arg = null)
		{
			events.Add(new Event { state = state, time = time, method = method, arg = arg });
		}

		/// <summary>Host: switches this GameObject off time seconds after the state starts.</summary>
		public void AddDeactivate(int state, float time)
		{
			AddEvent(state, time, null);
		}

		void OnEnable()
		{
			Play(defaultState);
		}

		void Update()
		{
			if (triggered)
			{
				triggered = false;
				Play(GetInteger("State"));
			}
			float elapsed = Time.time - since;
			int play = plays;
			foreach (Event e in events.Where(e => e.state == state && e.time > checkedUpTo && e.time <= elapsed + 1e-4f).OrderBy(e => e.time).ToArray())
			{
				if (play != plays || !gameObject.activeInHierarchy)
					return;
				checkedUpTo = e.time;
				if (e.method == null)
					gameObject.SetActive(false);
				else
					gameObject.SendMessage(e.method, e.arg);
			}
			if (play == plays)
				checkedUpTo = Math.Max(checkedUpTo, elapsed + 1e-4f);
		}

		void Play(int newState)
		{
			state = newState;
			since = Time.time;
			checkedUpTo = -1f;
			plays++;
		}
	}

	public sealed class AudioSource : Component
	{
		/// <summary>Prints "[sound] clip volumeScale".</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			Console.WriteLine("[sound] " + (clip == null ? "null" : clip.name) + " " + volumeScale.ToString(CultureInfo.InvariantCulture));
		}
	}

	public sealed class BoxCollider : Component
	{
		public Vector3 size { get; set; }
	}
}
