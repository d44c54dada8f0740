// Stand-in for the Unity engine: UnityEngine.Object (null semantics, Destroy, Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object b ? this == b : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (Dead(a) || Dead(b)) return Dead(a) && Dead(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t)
		{
			if (Dead(o)) return;
			Engine.ScheduleDestroy(o, t);
		}

		public static void DontDestroyOnLoad(Object o)
		{
			// This stub marks the GameObject as kept at any depth in the hierarchy, unlike Unity,
			// which applies DontDestroyOnLoad only to root GameObjects or components on them and
			// warns otherwise.
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return Clone(original, null, false, default(Vector3), default(Quaternion)); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Clone(original, parent, false, default(Vector3), default(Quaternion)); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Clone(original, null, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Clone(original, parent, true, position, rotation); }
		public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false, default(Vector3), default(Quaternion)); }

		// Clones the original's whole GameObject hierarchy; Awake runs once the clone is complete.
		static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
		{
			if (Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// An Object that is neither a GameObject nor a Component, such as a ScriptableObject,
			// throws here in this stub, unlike Unity, which clones it too.
			if (src == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
			var map = new Dictionary<Object, Object>();
			Engine.deferDepth++;
			try
			{
				GameObject copy = CloneTree(src, map);
				copy._name = src._name + "(Clone)";
				Transform t = copy.transform;
				if (placed) { t.SetParent(parent, false); t.position = position; t.rotation = rotation; }
				else if (parent != null) t.SetParent(parent, false);
				else { t.position = src.transform.position; t.rotation = src.transform.rotation; }
				foreach (var pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			finally { Engine.EndDefer(); }
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			Transform st = src.transform;
			var g = new GameObject(src._name, st is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			g.activeSelf = src.activeSelf;
			g.layer = src.layer;
			map[src] = g;
			map[st] = g.transform;
			g.transform.localPosition = st.localPosition;
			g.transform.localRotation = st.localRotation;
			g.transform.localScale = st.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
				map[c] = n;
				g.Attach(n);
			}
			foreach (Transform child in st.children)
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.SetParent(g.transform, false);
			}
			return g;
		}

		// Unity-serialized fields: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable kind.
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		static List<FieldInfo> SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
						list.Add(f);
			fieldCache[type] = list;
			return list;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			return Element(t);
		}

		static bool Element(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
		}

		static object CopyValue(object v, Type type, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
			if (type.IsArray)
			{
				var a = (Array)v;
				var r = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map), i);
				return r;
			}
			if (v is IList l && type.IsGenericType)
			{
				var r = (IList)Activator.CreateInstance(type);
				foreach (var e in l) r.Add(CopyValue(e, type.GetGenericArguments()[0], map));
				return r;
			}
			if (type.IsPrimitive || type.IsEnum || v is string || (type.IsValueType && type.Namespace == "UnityEngine")) return v;
			object n = type.IsValueType ? v : Activator.CreateInstance(type, true);
			CopyFields(v, n, map);
			return n;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
}
