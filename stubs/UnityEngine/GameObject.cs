// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		internal bool asset;   // a prefab asset root (Engine.Prefab): it and its children never run
		internal bool keep;    // DontDestroyOnLoad
		public Transform transform { get; private set; }
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			_name = name;
			Engine.objects.Add(this);
			bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
			transform = rect ? new RectTransform() : new Transform();
			Attach(transform);
			foreach (Type t in components)
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } internal set { activeSelfField = value; } }
		public bool activeInHierarchy
		{
			get { return activeSelfField && (transform._parent == null || transform._parent.gameObject.activeInHierarchy); }
		}
		internal bool IsAsset
		{
			get { return asset || (transform._parent != null && transform._parent.gameObject.IsAsset); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			Engine.ActiveChanged(this, was);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			Engine.components.Add(c);
			if (c is MonoBehaviour m) Engine.RequestAwake(m);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}
		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform child in transform.children) child.gameObject.Collect(list, includeInactive);
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		/// <summary>
		/// This stub returns the first match from any object up the parent chain, active or not;
		/// Unity's GetComponentInParent without includeInactive passes over components on inactive
		/// GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t._parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Seam for the other stand-ins: delivers a message (private methods too, 0 or 1 parameter)
		// to the enabled MonoBehaviours of a live, active GameObject.
		internal void Send(string message, object arg)
		{
			foreach (Component c in components.ToArray())
			{
				if (destroyed || !activeInHierarchy) return;
				if (c is MonoBehaviour m && m._enabled && !m.destroyed) Engine.Call(m, message, arg);
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		/// <summary>
		/// This setter only flips the flag and calls neither OnEnable nor OnDisable, unlike Unity,
		/// which runs them when enabled changes.
		/// </summary>
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy || destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines() { Engine.StopCoroutines(this); }
	}
}
