// Stand-in for the Unity engine's GameObject and Transform: components, activation, tags, prefabs
// made from recipes, and a translation-only hierarchy with ordered children.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Action<GameObject> recipe;
		internal bool template, keep;
		bool _active = true;

		public string tag = "Untagged";
		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			template = Host.templateDepth > 0;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			Host.objects.Add(this);
		}

		/// <summary>
		/// A template that never runs: the recipe builds it now and builds every Instantiate'd copy again.
		/// </summary>
		public static GameObject CreatePrefab(string name, Action<GameObject> recipe)
		{
			Host.templateDepth++;
			try
			{
				GameObject g = new GameObject(name);
				g.recipe = recipe;
				recipe(g);
				return g;
			}
			finally
			{
				Host.templateDepth--;
			}
		}

		public void SetActive(bool value)
		{
			if (_active == value)
				return;
			_active = value;
			Host.Refresh(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null)
					AddComponent(r.type);
			return Attach(type);
		}

		Component Attach(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Host.Added(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		/// <summary>The first component that is the type (a class or an interface).</summary>
		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t)
					found.Add(t);
			return found.ToArray();
		}

		/// <summary>Self first, then the children depth-first; active objects only.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> found) where T : Component
		{
			if (!includeInactive && !g.activeInHierarchy)
				return;
			foreach (Component c in g.components)
				if (c is T t)
					found.Add(t);
			foreach (Transform child in g.transform.children)
				Collect(child.gameObject, includeInactive, found);
		}

		/// <summary>Calls the named method (any visibility, 0 or 1 parameter) on every component.</summary>
		public void SendMessage(string methodName, object arg = null)
		{
			// A name that no component has is ignored silently in this stub, unlike Unity, whose
			// default SendMessage logs an error when the message has no receiver.
			foreach (Component c in components.ToArray())
				Host.Call(c, methodName, arg);
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject g in Host.objects)
				if (g && !g.template && g.tag == tag && g.activeInHierarchy)
					return g;
			return null;
		}

		/// <summary>
		/// Makes a live copy named name + "(Clone)": re-runs the source's recipe, or else copies its
		/// hierarchy and component fields. Lifecycle waits until the copy is complete.
		/// </summary>
		internal static GameObject Copy(GameObject source)
		{
			GameObject copy = null;
			Host.Build(() =>
			{
				if (source.recipe != null)
				{
					copy = new GameObject(source.name + "(Clone)");
					copy.recipe = source.recipe;
					source.recipe(copy);
				}
				else
				{
					Dictionary<Object, Object> map = new Dictionary<Object, Object>();
					copy = Clone(source, map);
					foreach (KeyValuePair<Object, Object> pair in map)
						if (pair.Key is Component && !(pair.Key is Transform))
							CopyFields(pair.Key, pair.Value, map);
				}
				copy.name = source.name + "(Clone)";
				copy.tag = source.tag;
				copy.transform.localPosition = source.transform.localPosition;
				copy.transform.localRotation = source.transform.localRotation;
				copy.transform.localScale = source.transform.localScale;
				copy.SetActive(source.activeSelf);
			});
			return copy;
		}

		static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name);
			g.tag = source.tag;
			g._active = source._active;
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (Component c in source.components)
				if (!(c is Transform))
					map[c] = g.Attach(c.GetType());
			foreach (Transform child in source.transform.children)
			{
				GameObject cg = Clone(child.gameObject, map);
				cg.transform.SetParent(g.transform, false);
				cg.transform.localPosition = child.localPosition;
				cg.transform.localRotation = child.localRotation;
				cg.transform.localScale = child.localScale;
			}
			return g;
		}

		/// <summary>
		/// Copies every instance field, private and non-serialized ones too, where Unity's
		/// Instantiate copies only serialized fields; a list or array field ends up shared by
		/// reference between source and copy, while Unity gives the clone its own copy.
		/// </summary>
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(from);
					if (value is Object o && map.TryGetValue(o, out Object mapped))
						value = mapped;
					f.SetValue(to, value);
				}
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public int childCount { get { return children.Count; } }

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		/// <summary>Local position plus the parents' positions (translation only).</summary>
		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// Only the world position is kept when worldPositionStays is true, and a parent's rotation
		/// and scale never affect position, unlike Unity, which also keeps world rotation and scale
		/// and applies them.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 world = position;
			if (_parent != null)
				_parent.children.Remove(this);
			_parent = parent;
			if (parent != null)
				parent.children.Add(this);
			if (worldPositionStays)
				position = world;
			Host.Refresh(gameObject);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}
	}
}
