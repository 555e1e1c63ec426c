// Stand-in for Unity's GameObject: a named node holding a Transform and components, active flag with Awake/OnEnable/
// OnDisable on activation changes, component lookup and Find over the active scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform tr;
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true;
		internal bool inScene;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		// scene false: an asset (prefab) object, outside the scene and its messages.
		internal GameObject(string name, bool scene)
		{
			SetName(name);
			tr = new Transform();
			Attach(tr);
			if (scene) Engine.Enter(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.par == null || tr.par.go.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (!inScene) return;
			if (was && !value) Engine.Deactivate(this);
			else if (!was && activeInHierarchy) Engine.Activate(this);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps) if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in comps) if (c is T t) list.Add(t);
			return list.ToArray();
		}

		// Only active objects are searched, this one first, then its children depth first.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T r = GetComponent<T>();
			if (r != null) return r;
			foreach (Transform t in tr.kids) {
				r = t.go.GetComponentInChildren<T>();
				if (r != null) return r;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in comps) if (c is T t) list.Add(t);
			foreach (Transform t in tr.kids) t.go.Collect(list, includeInactive);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType)) {
				if (!componentType.IsInstanceOfType(tr)) ReplaceTransform((Transform)Activator.CreateInstance(componentType, true));
				return tr;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (inScene) {
				Engine.live.Add(c);
				if (activeInHierarchy) Engine.Wake(c);
			}
			return c;
		}

		// A RectTransform takes the place of the plain Transform, as in Unity.
		void ReplaceTransform(Transform n)
		{
			Transform o = tr;
			n.go = this;
			n.lp = o.lp; n.lr = o.lr; n.ls = o.ls;
			n.par = o.par;
			n.kids.AddRange(o.kids);
			foreach (Transform k in n.kids) k.par = n;
			if (o.par != null) o.par.kids[o.par.kids.IndexOf(o)] = n;
			comps[comps.IndexOf(o)] = n;
			tr = n;
			o.destroyed = true;
		}

		// Active objects only; a name, or a path "a/b" ("/a/b" starts at a root object).
		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/', 2);
			foreach (GameObject g in Engine.ActiveObjects()) {
				if (g.name != parts[0] || rootOnly && g.tr.par != null) continue;
				if (parts.Length == 1) return g;
				Transform t = g.tr.Find(parts[1]);
				if (t != null && t.go.activeInHierarchy) return t.go;
			}
			return null;
		}
	}
}
