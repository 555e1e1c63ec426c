// Not a Unity type: reads the stand-in's text prefab format (described in README.md) into an asset GameObject tree, which is
// outside the scene until Instantiate copies it. Field values are set after the whole tree is built, so `&path`
// references can point anywhere in it; `@path` loads an asset through Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	internal static class PrefabReader
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly object Skip = new object();	// owner of the lines under an unknown component

		internal static GameObject Read(string text, string name)
		{
			GameObject root = null;
			List<object> owners = new List<object>();	// object or component declared at each indentation level
			List<(Component c, string path, string value)> fields = new List<(Component, string, string)>();
			foreach (string raw in text.Split('\n')) {
				string line = raw.TrimEnd('\r');
				string body = line.TrimStart(' ', '\t');
				if (body.Length == 0 || body[0] == '#') continue;
				int level = 0, spaces = 0;
				foreach (char ch in line.Substring(0, line.Length - body.Length)) if (ch == '\t') level++; else spaces++;
				level += spaces / 2;
				object owner = level > 0 && level - 1 < owners.Count ? owners[level - 1] : null;
				if (owners.Count > level) owners.RemoveRange(level, owners.Count - level);
				if (owner == Skip) continue;
				if (owner is Component comp) {
					int eq = body.IndexOf('=');
					if (eq > 0) fields.Add((comp, body.Substring(0, eq).Trim(), body.Substring(eq + 1).Trim()));
					else Debug.LogError("Prefab " + name + ": expected 'field = value': " + body);
					continue;
				}
				body = Regex.Replace(body, @"\s+#.*$", "");
				string word = body.Split(' ', 2)[0];
				string arg = body.Length > word.Length ? body.Substring(word.Length).Trim() : "";
				GameObject go = owner as GameObject;
				if (word == "object") {
					GameObject g = new GameObject(arg.Length > 0 ? arg : name, false);
					if (go != null) {
						g.tr.par = go.tr;
						go.tr.kids.Add(g.tr);
					} else if (root == null) {
						root = g;
						if (arg.Length == 0) g.name = name;
					}
					owners.Add(g);
					continue;
				}
				if (go == null) {
					Debug.LogError("Prefab " + name + ": line outside an object: " + body);
					continue;
				}
				string[] n = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				switch (word) {
					case "component":
						Type t = FindType(arg);
						if (t == null) Debug.LogError("Prefab " + name + ": unknown component " + arg);
						owners.Add(t == null ? Skip : t == typeof(Transform) ? go.tr : go.AddComponent(t));
						break;
					case "active": go.active = bool.Parse(arg); break;
					case "position": go.tr.lp = Vec(n, 0); break;
					case "rotation": go.tr.lr = n.Length == 1 ? Quaternion.Euler(0, 0, F(n[0])) : Quaternion.Euler(Vec(n, 0)); break;
					case "scale": go.tr.ls = Vec(n, 1); break;
					case "tag": go.tag = arg; break;
					case "layer": go.layer = int.Parse(arg, Inv); break;
					case "name": go.name = arg; break;
					default: Debug.LogError("Prefab " + name + ": unknown line: " + body); break;
				}
			}
			if (root == null) root = new GameObject(name, false);
			foreach ((Component c, string path, string value) in fields) {
				try {
					Set(c, c.GetType(), path.Split('.'), 0, value, root);
				} catch (Exception e) {
					Debug.LogError("Prefab " + name + ": cannot set " + c.GetType().Name + "." + path + " = " + value + ": " + e.Message);
				}
			}
			// Serialized nulls become "", empty arrays/lists or new instances, as after Unity's deserialization.
			Normalize(root);
			return root;
		}

		static void Normalize(GameObject g)
		{
			foreach (Component c in g.comps) {
				Type t = c.GetType();
				if (t.Assembly != Ser.EngineAsm)
					foreach (FieldInfo f in Ser.Fields(t)) f.SetValue(c, Ser.Copy(f.GetValue(c), f.FieldType, null, false, 0));
			}
			foreach (Transform k in g.tr.kids) Normalize(k.go);
		}

		static float F(string s) { return float.Parse(s, Inv); }
		static Vector3 Vec(string[] n, float dz) { return new Vector3(n.Length > 0 ? F(n[0]) : 0, n.Length > 1 ? F(n[1]) : 0, n.Length > 2 ? F(n[2]) : dz); }

		static Type FindType(string name)
		{
			lock (types) {
				if (types.TryGetValue(name, out Type r)) return r;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
					Type[] all;
					try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
					foreach (Type t in all)
						if (t != null && (t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) {
							if (r == null || t.FullName == name) r = t;
						}
				}
				return types[name] = r;
			}
		}

		// Sets path[i..] inside obj (a component, a boxed struct, a class instance, an array or a list); returns obj,
		// or a new array when an array had to grow.
		static object Set(object obj, Type type, string[] path, int i, string value, GameObject root)
		{
			bool last = i == path.Length - 1;
			if (obj is IList list) {
				Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				int index = int.Parse(path[i], Inv);
				if (index >= list.Count) {
					if (type.IsArray) {
						Array grown = Array.CreateInstance(et, index + 1);
						Array.Copy((Array)list, grown, list.Count);
						list = grown;
					} else while (list.Count <= index) list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
				}
				object cur = list[index];
				list[index] = last ? Parse(value, et, root) : Set(cur ?? New(et), et, path, i + 1, value, root);
				return list;
			}
			MemberInfo m = FindMember(type, path[i]);
			if (m == null) throw new MissingMemberException(type.Name, path[i]);
			FieldInfo f = m as FieldInfo;
			PropertyInfo p = m as PropertyInfo;
			Type mt = f != null ? f.FieldType : p.PropertyType;
			object v;
			if (last) v = Parse(value, mt, root);
			else {
				object cur = f != null ? f.GetValue(obj) : p.GetValue(obj);
				v = Set(cur ?? New(mt), mt, path, i + 1, value, root);
			}
			if (f != null) f.SetValue(obj, v);
			else p.SetValue(obj, v);
			return obj;
		}

		static object New(Type t) { return t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Ser.Create(t); }

		// Public or [SerializeField] field, else a settable property, else any field; through base classes.
		static MemberInfo FindMember(Type type, string name)
		{
			MemberInfo other = null;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				FieldInfo f = t.GetField(name, Declared);
				if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return f;
				PropertyInfo p = t.GetProperty(name, Declared);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
				other ??= f;
			}
			return other;
		}

		static object Parse(string s, Type t, GameObject root)
		{
			if (t != typeof(string)) s = Regex.Replace(s, @"\s+#\s.*$", "").Trim();
			if (s == "null" && !t.IsValueType) return null;
			if (t.IsArray || Ser.IsList(t)) {
				Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<object> items = new List<object>();
				if (s.Length > 0) foreach (string part in s.Split(';')) items.Add(Parse(part.Trim(), et, root));
				IList r = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int k = 0; k < items.Count; k++) if (t.IsArray) r[k] = items[k]; else r.Add(items[k]);
				return r;
			}
			if (t == typeof(string)) return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
			if (typeof(Object).IsAssignableFrom(t)) {
				if (s.StartsWith("@")) return Resources.Load(s.Substring(1).Trim(), t);
				if (s.StartsWith("&")) return Ref(s.Substring(1).Trim(), t, root);
				throw new FormatException("expected @asset, &path or null");
			}
			if (t == typeof(bool)) return bool.Parse(s);
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (t.IsPrimitive) return Convert.ChangeType(s, t, Inv);
			if (t.IsValueType) {
				string[] n = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				foreach (ConstructorInfo ctor in t.GetConstructors()) {
					ParameterInfo[] ps = ctor.GetParameters();
					if (ps.Length != n.Length || !Array.TrueForAll(ps, q => q.ParameterType.IsPrimitive)) continue;
					object[] args = new object[n.Length];
					for (int k = 0; k < n.Length; k++) args[k] = Convert.ChangeType(n[k], ps[k].ParameterType, Inv);
					return ctor.Invoke(args);
				}
			}
			throw new FormatException("cannot read a " + t.Name);
		}

		// "&", "&." or "&a/b": an object of the prefab by its path from the root (the root's own name may lead).
		static Object Ref(string path, Type t, GameObject root)
		{
			Transform tr = root.tr;
			if (path.Length > 0 && path != ".") {
				string[] parts = path.Split('/');
				int k = 0;
				if (parts[0] == root.name && root.tr.Find(parts[0]) == null) k = 1;
				for (; k < parts.Length && tr != null; k++) tr = tr.Find(parts[k]);
				if (tr == null) throw new ArgumentException("no object at &" + path);
			}
			GameObject g = tr.go;
			if (t == typeof(GameObject) || t == typeof(Object)) return g;
			return g.GetComponent(t);
		}
	}
}
