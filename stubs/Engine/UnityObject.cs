// Stand-in for the Unity engine's Object and Component: named objects, deferred Destroy (a destroyed
// object compares == null, as in Unity), Instantiate and DontDestroyOnLoad.
using System;

namespace UnityEngine
{
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		/// <summary>Destroys the object at the end of the current frame.</summary>
		public static void Destroy(Object obj)
		{
			Host.QueueDestroy(obj);
		}

		/// <summary>A live copy of a GameObject (or of a component's GameObject, giving the copy's component).</summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = GameObject.Copy(source);
			if (original is Component c)
				return copy.GetComponent(c.GetType());
			return copy;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			Transform t = copy is GameObject g ? g.transform : ((Component)copy).transform;
			t.position = position;
			t.localRotation = rotation;
			return copy;
		}

		/// <summary>Keeps the object's root through Application.LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null)
				g.keep = true;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(b, null))
				return !a;
			if (ReferenceEquals(a, null))
				return !b;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool ready, awoken, enabledCalled, started;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() where T : Component
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}
	}
}
