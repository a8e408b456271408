// Stand-in for the Unity engine's player loop (the Host class the example and tests drive), with
// Time, Input and KeyCode. Lifecycle messages are found by name on each component, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 30f;

		internal static int frame, buildDepth, templateDepth;
		internal static float time;
		internal static bool inEndPhase;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly List<Component> components = new List<Component>();
		static List<Component> pending = new List<Component>();
		static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>Live root objects (not prefabs, not destroyed) in creation order.</summary>
		public static IEnumerable<GameObject> Roots
		{
			get { return objects.Where(g => g && !g.template && g.transform.parent == null).ToArray(); }
		}

		/// <summary>
		/// One frame: key input, Start of new components, Update, coroutines and invokes, LateUpdate,
		/// end of frame (WaitForEndOfFrame, deferred destroys, a requested level load).
		/// </summary>
		public static void Step()
		{
			frame++;
			time = frame * FrameTime;
			keysDown = keysNext;
			keysNext = new HashSet<KeyCode>();
			for (int i = 0; i < components.Count; i++)
			{
				Component c = components[i];
				if (c.enabledCalled && !c.started)
				{
					c.started = true;
					if (Call(c, "Start", null) is IEnumerator routine)
						((MonoBehaviour)c).StartCoroutine(routine);
				}
			}
			Each("Update");
			Routines.Tick();
			Each("LateUpdate");
			inEndPhase = true;
			Routines.EndOfFrame();
			inEndPhase = false;
			DestroyQueued();
			if (Application.LoadPendingLevel())
				DestroyQueued();
			components.RemoveAll(c => c.destroyed);
			objects.RemoveAll(g => g.destroyed);
		}

		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / FrameTime);
			for (int i = 0; i < frames; i++)
				Step();
		}

		/// <summary>Input.GetKeyDown(key) is true during the next frame only.</summary>
		public static void PressKey(KeyCode key)
		{
			keysNext.Add(key);
		}

		/// <summary>
		/// Runs build with lifecycle deferred: components made inside get Awake/OnEnable after it
		/// returns, in creation order, as the objects of a Unity scene do.
		/// </summary>
		public static void Build(Action build)
		{
			buildDepth++;
			try
			{
				build();
			}
			finally
			{
				buildDepth--;
			}
			while (buildDepth == 0 && pending.Count > 0)
			{
				List<Component> list = pending;
				pending = new List<Component>();
				foreach (Component c in list)
					c.ready = true;
				foreach (Component c in list)
					Apply(c);
			}
		}

		/// <summary>Destroys every live object (OnDestroy sent) and clears all engine state, for tests.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.template && g.transform.parent == null)
					Kill(g);
			objects.Clear();
			components.Clear();
			pending.Clear();
			destroyQueue.Clear();
			Routines.Clear();
			keysDown.Clear();
			keysNext.Clear();
			frame = buildDepth = templateDepth = 0;
			time = 0f;
			Resources.Reset();
			Application.Reset();
			PlayerPrefs.Reset();
			Screen.width = 1280;
			Screen.height = 720;
			Random.Reset();
		}

		internal static void Added(Component c)
		{
			if (c.gameObject.template)
				return;
			components.Add(c);
			if (buildDepth > 0)
				pending.Add(c);
			else
			{
				c.ready = true;
				Apply(c);
			}
		}

		/// <summary>Brings the object's and its children's components up to date with their activation.</summary>
		internal static void Refresh(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				Apply(c);
			foreach (Transform child in g.transform.children.ToArray())
				Refresh(child.gameObject);
		}

		/// <summary>Awake the first time the component is active, then OnEnable/OnDisable on changes.</summary>
		internal static void Apply(Component c)
		{
			if (!c.ready || c.destroyed || c is Transform)
				return;
			if (!c.awoken && c.gameObject.activeInHierarchy)
			{
				c.awoken = true;
				Call(c, "Awake", null);
			}
			bool active = c.gameObject.activeInHierarchy;
			if (!active && c is MonoBehaviour behaviour)
				Routines.Stop(behaviour, null);
			bool on = c.awoken && !c.destroyed && active;
			if (on == c.enabledCalled)
				return;
			c.enabledCalled = on;
			Call(c, on ? "OnEnable" : "OnDisable", null);
		}

		static void Each(string method)
		{
			int n = components.Count;
			for (int i = 0; i < n; i++)
			{
				Component c = components[i];
				if (c.started && c.enabledCalled && !c.destroyed)
					Call(c, method, null);
			}
		}

		/// <summary>Sends OnLevelWasLoaded(level) to every active component.</summary>
		internal static void LevelLoaded(int level)
		{
			foreach (Component c in components.ToArray())
				if (c.enabledCalled && !c.destroyed)
					Call(c, "OnLevelWasLoaded", level);
		}

		internal static void DestroyRoots(Func<GameObject, bool> which)
		{
			foreach (GameObject g in Roots.ToArray())
				if (which(g))
					Kill(g);
		}

		/// <summary>
		/// Calls the named method (any visibility, inherited too) with arg when it takes one parameter;
		/// an exception is logged, as Unity does. Returns the method's result.
		/// </summary>
		internal static object Call(Component c, string name, object arg)
		{
			Type type = c.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo[] found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsAbstract && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
							list.Add(m);
				methods[(type, name)] = found = list.ToArray();
			}
			if (found.Length == 0)
				return null;
			int wanted = arg == null ? 0 : 1;
			MethodInfo method = found.FirstOrDefault(m => m.GetParameters().Length == wanted) ?? found[0];
			object[] args = new object[method.GetParameters().Length];
			if (args.Length == 1)
			{
				Type p = method.GetParameters()[0].ParameterType;
				args[0] = arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null);
			}
			try
			{
				return method.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
				return null;
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			if (obj && !destroyQueue.Contains(obj))
				destroyQueue.Add(obj);
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue)
				{
					if (o is GameObject g)
						Kill(g);
					else if (o is Component c && !(c is Transform))
						KillComponent(c);
					else if (!(o is Component))
						o.destroyed = true;
				}
			}
		}

		static void Kill(GameObject g)
		{
			if (g.destroyed)
				return;
			foreach (Component c in g.components.ToArray())
				KillComponent(c);
			foreach (Transform child in g.transform.children.ToArray())
				Kill(child.gameObject);
			g.transform.destroyed = true;
			g.destroyed = true;
			Transform parent = g.transform.parent;
			if (parent != null)
				parent.children.Remove(g.transform);
		}

		static void KillComponent(Component c)
		{
			if (c.destroyed || c is Transform)
				return;
			if (c.enabledCalled)
			{
				c.enabledCalled = false;
				Call(c, "OnDisable", null);
			}
			if (c is MonoBehaviour mb)
				Routines.Forget(mb);
			if (c.awoken)
				Call(c, "OnDestroy", null);
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}
	}

	public static class Time
	{
		/// <summary>Game time in seconds: frames stepped times Host.FrameTime.</summary>
		public static float time { get { return Host.time; } }
		public static float deltaTime { get { return Host.FrameTime; } }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key)
		{
			return Host.keysDown.Contains(key);
		}
	}

	public enum KeyCode
	{
		Escape = 27
	}
}
