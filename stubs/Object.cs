// Stand-in for Unity's Object: names, fake null (a destroyed object equals null), Instantiate (deep copy of an object
// tree with serialized fields), deferred Destroy and FindObject(s)OfType over the active scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value; }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static implicit operator bool(Object exists) { return !Dead(exists); }
		public static bool operator ==(Object x, Object y)
		{
			bool dx = Dead(x), dy = Dead(y);
			return dx || dy ? dx && dy : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		/// <summary>
		/// A null original ends in a NullReferenceException in this stub, whereas Unity throws an
		/// ArgumentException.
		/// </summary>
		public static Object Instantiate(Object original) { return Cloner.Clone(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
		public static void Destroy(Object obj) { Engine.DestroyLater(obj); }
		// There is no scene loading here, so nothing is unloaded anyway.
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject g in Engine.ActiveObjects()) {
				if ((Object)g is T t) return t;
				foreach (Component c in g.comps) if (c is T tc) return tc;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject g in Engine.ActiveObjects()) {
				if ((Object)g is T t) list.Add(t);
				foreach (Component c in g.comps) if (c is T tc) list.Add(tc);
			}
			return list.ToArray();
		}
	}

	// Copies object trees like Unity's Instantiate.
	internal static class Cloner
	{
		internal static Object Clone(Object original)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				// Objects other than GameObjects and components are copied member by member, so
				// reference fields such as arrays point to the same instances as in the original,
				// unlike Unity's Instantiate.
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			root.tr.lp = src.tr.position;
			root.tr.lr = src.tr.rotation;
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component c) CopyFields(c, (Component)p.Value, map);
			Engine.Enter(root);
			if (root.activeInHierarchy) Engine.Activate(root);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, false);
			g.active = src.active;
			g.tag = src.tag;
			g.layer = src.layer;
			if (src.tr is RectTransform) g.AddComponent(typeof(RectTransform));
			map[src] = g;
			map[src.tr] = g.tr;
			g.tr.lp = src.tr.lp;
			g.tr.lr = src.tr.lr;
			g.tr.ls = src.tr.ls;
			if (parent != null) {
				g.tr.par = parent.tr;
				parent.tr.kids.Add(g.tr);
			}
			foreach (Component c in src.comps) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
			}
			foreach (Transform t in src.tr.kids) CopyTree(t.go, g, map);
			return g;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			Type t = src.GetType();
			bool eng = t.Assembly == Ser.EngineAsm;
			foreach (FieldInfo f in eng ? Ser.EngineFields(t) : Ser.Fields(t))
				f.SetValue(dst, Ser.Copy(f.GetValue(src), f.FieldType, map, eng, 0));
			if (src is Behaviour b) ((Behaviour)dst).on = b.on;
		}
	}

	// Unity's serialization rules: which fields are saved, and copying their values.
	internal static class Ser
	{
		internal static readonly Assembly EngineAsm = typeof(Object).Assembly;
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> engineFields = new Dictionary<Type, FieldInfo[]>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool IsCore(Type t)
		{
			return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}

		// Public or [SerializeField] fields of serializable types, base class fields first.
		internal static FieldInfo[] Fields(Type type)
		{
			lock (fields) {
				if (fields.TryGetValue(type, out FieldInfo[] r)) return r;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; !IsCore(t); t = t.BaseType) {
					List<FieldInfo> own = new List<FieldInfo>();
					foreach (FieldInfo f in t.GetFields(Declared))
						if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSerialize(f.FieldType, false))
							own.Add(f);
					list.InsertRange(0, own);
				}
				return fields[type] = list.ToArray();
			}
		}

		// Public and [SerializeField] fields of an engine component, of any type (they hold its saved state).
		internal static FieldInfo[] EngineFields(Type type)
		{
			lock (engineFields) {
				if (engineFields.TryGetValue(type, out FieldInfo[] r)) return r;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; !IsCore(t); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Declared))
						if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) list.Add(f);
				return engineFields[type] = list.ToArray();
			}
		}

		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static bool IsSerializableType(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t)
				&& !(t.Namespace ?? "").StartsWith("System");
		}

		internal static bool CanSerialize(Type t, bool element)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return !element && t.GetArrayRank() == 1 && CanSerialize(t.GetElementType(), true);
			if (IsList(t)) return !element && CanSerialize(t.GetGenericArguments()[0], true);
			if (t.IsValueType && t.Assembly == EngineAsm) return true;
			return IsSerializableType(t);
		}

		internal static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// Copies a field value the way Unity's serializer round-trips it: references to objects in map are remapped,
		// arrays and lists are copied, serializable classes deep-copied, and (outside engine mode) nulls become
		// "", empty arrays/lists or new instances. Engine mode copies an engine component's private state.
		internal static object Copy(object v, Type t, Dictionary<Object, Object> map, bool eng, int depth)
		{
			if (v is Object o) return map != null && map.TryGetValue(o, out Object c) ? c : o;
			if (v == null) {
				if (eng) return null;
				if (t == typeof(string)) return "";
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				if (IsList(t)) return Activator.CreateInstance(t);
				if (typeof(Object).IsAssignableFrom(t) || !IsSerializableType(t) || depth >= 7) return null;
				v = Create(t);
			}
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string) return v;
			if (vt.IsArray) {
				Array a = (Array)v;
				Type et = vt.GetElementType();
				Array r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), et, map, eng, depth), i);
				return r;
			}
			if (IsList(vt)) {
				Type et = vt.GetGenericArguments()[0];
				IList r = (IList)Activator.CreateInstance(vt);
				foreach (object x in (IList)v) r.Add(Copy(x, et, map, eng, depth));
				return r;
			}
			if (eng) return vt.Assembly == EngineAsm && !vt.IsValueType ? memberwiseClone.Invoke(v, null) : v;
			if (vt.IsValueType && vt.Assembly == EngineAsm) return v;
			// Nested serializable classes are cut off here, as null, at depth 7, while Unity's
			// serializer stops at a depth of 10.
			if (depth >= 7) return null;
			object n = Create(vt);
			foreach (FieldInfo f in Fields(vt)) f.SetValue(n, Copy(f.GetValue(v), f.FieldType, map, false, depth + 1));
			return n;
		}
	}
}
