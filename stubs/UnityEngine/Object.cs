// Part of the plain stand-in of the Unity engine: Object, with destroyed objects comparing equal to null.
using System;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextId = 1;
		internal static int NextId() { return nextId++; }
		internal int id = nextId++;
		internal bool destroyed;
		string objectName = "";
		public virtual string name { get => objectName; set => objectName = value; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) EngineLoop.ScheduleDestroy(obj); }
		/// <summary>
		/// Does nothing here, unlike Unity, which marks the target so that loading another scene
		/// does not destroy it.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }
		public static Object Instantiate(Object original) { return Clone(original); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T o = (T)Clone(original);
			Transform t = o is GameObject g ? g.transform : (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}

		static Object Clone(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is Component c) return ((GameObject)Clone(c.gameObject)).GetComponent(c.GetType());
			if (!(original is GameObject go))
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.id = nextId++;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject clone = GameObject.CloneHierarchy(go);
			clone.name = go.name + "(Clone)";
			return clone;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject g in EngineLoop.LiveObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) return g;
				foreach (Component c in g.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		internal virtual void OnDestroyedByEngine() { destroyed = true; }
	}

}
