// Stand-in for Unity's Component, Behaviour and MonoBehaviour: attached to a GameObject, lifecycle state for the
// messages Engine sends, enabled with OnEnable/OnDisable, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, enableCalled, started;
		Messages msgs;

		internal Messages Msgs { get { return msgs ??= Messages.Of(GetType()); } }
		internal virtual bool IsOn { get { return true; } }

		internal override string GetName() { return go != null ? go.name : base.GetName(); }
		internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		internal override bool IsOn { get { return on; } }

		public bool enabled
		{
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return on && go.inScene && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}
}
