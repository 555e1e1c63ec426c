// Not a Unity type: the stand-in's frame loop and scene. The host and the tests drive the game through Step and Reset.
// Message methods (Awake, OnEnable, Start, Update, ...) are found by name through the class hierarchy, private too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static string ResourcesPath = "Resources";
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin");
		public static string StreamingAssetsPath = "StreamingAssets";
		public static bool QuitRequested;

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Component> live = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pending = new List<Object>();
		internal static int phase;	// 0 between frames, 1 in a frame, 2 end of frame

		public static IEnumerable<GameObject> Roots() { return roots.FindAll(g => !g.destroyed); }

		public static void Step(float deltaTime = 1f / 30f)
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			phase = 1;
			for (bool any = true; any;) {
				any = false;
				foreach (Component c in live.ToArray())
					if (!c.started && c.enableCalled && !c.destroyed) {
						c.started = any = true;
						Call(c, c.Msgs.Start);
					}
			}
			Send(m => m.Update);
			RunCoroutines(false);
			Send(m => m.LateUpdate);
			GUI.Drawn.Clear();
			// OnGUI runs once per frame here, while Unity calls it at least twice per frame, once
			// for the layout event and once for the repaint event.
			Send(m => m.OnGUI);
			phase = 2;
			RunCoroutines(true);
			phase = 0;
			while (pending.Count > 0) {
				Object[] list = pending.ToArray();
				pending.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			live.RemoveAll(c => c.destroyed);
		}

		public static void Reset()
		{
			foreach (GameObject g in roots) Kill(g);
			roots.Clear();
			live.Clear();
			coroutines.Clear();
			pending.Clear();
			Resources.ClearCache();
			PlayerPrefs.DeleteAll();
			Input.Reset();
			Time.Reset();
			Screen.Reset();
			QuitRequested = false;
			GUI.Drawn.Clear();
		}

		static void Kill(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.comps) c.destroyed = true;
			foreach (Transform t in g.tr.kids) Kill(t.go);
		}

		static void Send(Func<Messages, MethodInfo> pick)
		{
			foreach (Component c in live.ToArray())
				if (c.started && c.enableCalled && !c.destroyed) Call(c, pick(c.Msgs));
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (endOfFrame ? co.wait == Coroutine.Wait.EndOfFrame && Time.frameCount >= co.frame : co.Ready()) co.Run();
			}
			coroutines.RemoveAll(co => co.done);
		}

		internal static object Call(Component c, MethodInfo m)
		{
			if (m == null) return null;
			try {
				object r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
				if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
				return r;
			} catch (Exception e) {
				Debug.LogException(e);
				return null;
			}
		}

		// All active objects of the scene, depth first.
		internal static List<GameObject> ActiveObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject g in roots.ToArray()) AddActive(g, list);
			return list;
		}

		static void AddActive(GameObject g, List<GameObject> list)
		{
			if (g.destroyed || !g.active) return;
			list.Add(g);
			foreach (Transform t in g.tr.kids) AddActive(t.go, list);
		}

		// A new object tree joins the scene (its messages start with activation).
		internal static void Enter(GameObject g)
		{
			if (g.tr.par == null) roots.Add(g);
			Mark(g);
		}

		static void Mark(GameObject g)
		{
			g.inScene = true;
			live.AddRange(g.comps);
			foreach (Transform t in g.tr.kids) Mark(t.go);
		}

		internal static void Wake(Component c)
		{
			if (!c.awoken) {
				c.awoken = true;
				Call(c, c.Msgs.Awake);
			}
			if (c.IsOn && !c.enableCalled && !c.destroyed && c.go.activeInHierarchy) {
				c.enableCalled = true;
				Call(c, c.Msgs.OnEnable);
			}
		}

		// g has just become active in the hierarchy: Awake (first time) and OnEnable down the tree.
		internal static void Activate(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.comps.ToArray()) if (c.go == g && !c.destroyed && g.activeInHierarchy) Wake(c);
			foreach (Transform t in g.tr.kids.ToArray()) if (t.go.active) Activate(t.go);
		}

		// g has just become inactive in the hierarchy: OnDisable down the tree; its coroutines stop.
		internal static void Deactivate(GameObject g)
		{
			foreach (Component c in g.comps.ToArray()) {
				if (c is MonoBehaviour mb) StopCoroutines(mb);
				if (c.enableCalled) {
					c.enableCalled = false;
					Call(c, c.Msgs.OnDisable);
				}
			}
			foreach (Transform t in g.tr.kids.ToArray()) if (t.go.active) Deactivate(t.go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.go.inScene || !b.awoken || !b.go.activeInHierarchy) return;
			if (b.on && !b.enableCalled) {
				b.enableCalled = true;
				Call(b, b.Msgs.OnEnable);
			} else if (!b.on && b.enableCalled) {
				b.enableCalled = false;
				Call(b, b.Msgs.OnDisable);
			}
		}

		internal static void DestroyLater(Object o)
		{
			if (o && !pending.Contains(o)) pending.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g) {
				if (g.inScene && g.activeInHierarchy) Deactivate(g);
				if (g.tr.par != null) g.tr.par.kids.Remove(g.tr);
				else roots.Remove(g);
				Dispose(g);
			} else if (o is Component c) {
				// A Transform is skipped here without any message, while Unity refuses to destroy
				// a Transform component and logs an error telling the caller to destroy the game
				// object instead.
				if (c is Transform) return;
				if (c is MonoBehaviour mb) StopCoroutines(mb);
				if (c.enableCalled) {
					c.enableCalled = false;
					Call(c, c.Msgs.OnDisable);
				}
				if (c.awoken) Call(c, c.Msgs.OnDestroy);
				c.go.comps.Remove(c);
				c.destroyed = true;
			} else o.destroyed = true;
		}

		static void Dispose(GameObject g)
		{
			foreach (Component c in g.comps) {
				if (c is MonoBehaviour mb) StopCoroutines(mb);
				if (c.awoken) Call(c, c.Msgs.OnDestroy);
				c.destroyed = true;
			}
			g.destroyed = true;
			foreach (Transform t in g.tr.kids) Dispose(t.go);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.inScene || !owner.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			coroutines.Add(co);
			co.Run();
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}
	}

	// Message methods of a component type, looked up once.
	internal sealed class Messages
	{
		static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
		internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;

		internal static Messages Of(Type t)
		{
			lock (cache) {
				if (cache.TryGetValue(t, out Messages m)) return m;
				return cache[t] = new Messages {
					Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"), Update = Find(t, "Update"),
					LateUpdate = Find(t, "LateUpdate"), OnGUI = Find(t, "OnGUI"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy")
				};
			}
		}

		static MethodInfo Find(Type t, string name)
		{
			for (; t != typeof(Component) && t != null; t = t.BaseType) {
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}
	}
}
