// Part of the plain stand-in of the Unity engine: GameObject with components, tag, layer, activity and look-ups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		bool isActive = true;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; private set; }
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			isAsset = EngineLoop.buildingAsset;
			transform = (Transform)AddComponentRaw(typeof(Transform));
			EngineLoop.Register(this);
			foreach (Type t in types) AddComponent(t);
		}

		public bool activeSelf => isActive;
		public bool active => activeInHierarchy;
		public bool activeInHierarchy => isActive && !destroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == isActive) return;
			var before = SelfAndChildren().Where(g => g.activeInHierarchy).ToList();
			isActive = value;
			var after = SelfAndChildren().Where(g => g.activeInHierarchy).ToList();
			foreach (GameObject g in before.Except(after)) g.SendToBehaviours("OnDisable");
			foreach (GameObject g in after.Except(before)) g.Activated();
		}

		internal IEnumerable<GameObject> SelfAndChildren()
		{
			yield return this;
			foreach (Transform c in transform.children.ToList())
				foreach (GameObject g in c.gameObject.SelfAndChildren()) yield return g;
		}

		internal void Activated()
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
			{
				if (!b.awoken) { b.awoken = true; EngineLoop.CallMessage(b, "Awake"); }
				if (b.enabled && gameObject.activeInHierarchy) EngineLoop.CallMessage(b, "OnEnable");
			}
		}

		internal void SendToBehaviours(string message)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
				if (b.awoken && (message != "OnDisable" || b.enabled)) EngineLoop.CallMessage(b, message);
		}

		Component AddComponentRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = AddComponentRaw(type);
			if (c is MonoBehaviour b && activeInHierarchy)
			{
				b.awoken = true;
				EngineLoop.CallMessage(b, "Awake");
				if (b.enabled && !b.destroyed) EngineLoop.CallMessage(b, "OnEnable");
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return SelfAndChildren().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				GameObject root = EngineLoop.LiveObjects().FirstOrDefault(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy);
				Transform t = root == null ? null : root.transform.Find(parts[1]);
				return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
			}
			return EngineLoop.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
				received |= EngineLoop.CallMessage(b, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal override void OnDestroyedByEngine()
		{
			foreach (Transform c in transform.children.ToList()) EngineLoop.DestroyNow(c.gameObject);
			if (activeInHierarchy) SendToBehaviours("OnDisable");
			SendToBehaviours("OnDestroy");
			foreach (Component c in components) c.destroyed = true;
			if (transform.parent != null) transform.parent.children.Remove(transform);
			base.OnDestroyedByEngine();
			EngineLoop.Unregister(this);
		}

		// Instantiate: a copy of the object with its children and components; references inside the copied hierarchy point at the copies.
		internal static GameObject CloneHierarchy(GameObject source)
		{
			var map = new Dictionary<Object, Object>();
			bool wasBuilding = EngineLoop.buildingAsset;
			EngineLoop.buildingAsset = true;
			GameObject clone = CopyTree(source, map);
			EngineLoop.buildingAsset = wasBuilding;
			foreach (Object o in map.Values.ToList())
				if (o is Component c) RemapFields(c, map);
			foreach (GameObject g in clone.SelfAndChildren()) g.isAsset = false;
			foreach (GameObject g in clone.SelfAndChildren().ToList()) if (g.activeInHierarchy) g.Activated();
			return clone;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name);
			map[source] = g;
			g.tag = source.tag; g.layer = source.layer; g.isActive = source.isActive;
			g.transform.CopyLocal(source.transform);
			map[source.transform] = g.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = c.CloneFor(g);
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, map).transform.SetParent(g.transform, false);
			return g;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) is Object o && map.TryGetValue(o, out Object to))
						f.SetValue(c, to);
		}
	}
}
