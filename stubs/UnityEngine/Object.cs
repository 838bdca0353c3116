// Stand-in for the Unity engine's objects: GameObject, Component, Transform, MonoBehaviour with its
// lifecycle and coroutines called by name, and Instantiate. Plain and in memory; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public static void Destroy(Object obj)
		{
			// Destroy acts at once here and calls no OnDestroy. Unity delays destruction until
			// after the current Update loop and calls OnDestroy on the destroyed behaviours.
			if (obj is GameObject go) {
				go.DestroyTree();
			} else if (obj is Component c) {
				// A behaviour destroyed on its own gets no OnDisable in this stub, unlike Unity,
				// which calls it on an enabled behaviour.
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Clone(original);
			Transform t = copy is GameObject g ? g.transform : ((Component)copy).transform;
			t.localPosition = position;
			t.localRotation = rotation;
			GameObject.Refresh(t.gameObject);
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			T copy = (T)Clone(original);
			GameObject.Refresh(copy is GameObject g ? g : ((Component)(Object)copy).gameObject);
			return copy;
		}

		// Copies the whole hierarchy: every component and its serialized (public) fields. A reference
		// to anything inside the copied hierarchy points at the copy.
		static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(source.name);
			g.tag = source.tag;
			g.activeSelfValue = source.activeSelf;
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localRotation = source.transform.localRotation;
			g.transform.localScale = source.transform.localScale;
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (Component c in source.components) {
				if (c is Transform)
					continue;
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.go = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children) {
				Transform t = CloneTree(child.gameObject, map).transform;
				t.parentTransform = g.transform;
				g.transform.children.Add(t);
			}
			return g;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			// Only public fields are copied here. Unity also copies private fields marked with
			// SerializeField.
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && TryCopy(f.GetValue(from), map, out object value))
						f.SetValue(to, value);
		}

		// Copies a serialized value; false for what the engine does not serialize (the copy keeps its
		// own initial value then).
		static bool TryCopy(object value, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null || value is string || value.GetType().IsValueType)
				return true;
			if (value is Object o) {
				result = map.TryGetValue(o, out object mapped) ? mapped : o;
				return true;
			}
			Type t = value.GetType();
			if (value is Array array) {
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					if (TryCopy(array.GetValue(i), map, out object e))
						copy.SetValue(e, i);
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(TryCopy(item, map, out object e) ? e : null);
				result = copy;
				return true;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")) {
				result = RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(value, result, map);
				return true;
			}
			return false;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool isPrefab;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			EngineHost.objects.Add(this);
		}

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy {
			get {
				return activeSelfValue && !destroyed && (transform.parent == null ? !isPrefab : transform.parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
				return;
			activeSelfValue = value;
			Refresh(this);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T found)
					return found;
			return default(T);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.go = this;
			components.Add(c);
			Refresh(this);
			return c;
		}

		/// <summary>
		/// A method that no behaviour has is silently skipped in this stub. Unity's SendMessage
		/// reports an error by default (RequireReceiver).
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b)
					b.Call(methodName, value);
		}

		public static GameObject Find(string name)
		{
			// Only a leading slash is understood here, as a search among root objects. Unity also
			// treats slashes as a path through the hierarchy.
			bool rootOnly = name.StartsWith("/");
			name = name.TrimStart('/');
			foreach (GameObject g in EngineHost.objects)
				if (g.name == name && g.activeInHierarchy && (!rootOnly || g.transform.parent == null))
					return g;
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject g in EngineHost.objects)
				if (g.tag == tag && g.activeInHierarchy)
					return g;
			return null;
		}

		// Brings every behaviour of the hierarchy in line with its object's active state, as Unity
		// does: Awake once and OnEnable on activation, OnDisable (and the end of its coroutines) on
		// deactivation. Nothing runs while the host builds a scene.
		internal static void Refresh(GameObject go)
		{
			if (EngineHost.building)
				return;
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour b) || b.destroyed)
					continue;
				if (go.activeInHierarchy && !b.live) {
					if (!b.awake) {
						b.awake = true;
						b.Call("Awake");
					}
					if (go.activeInHierarchy && !b.live) {
						b.live = true;
						b.Call("OnEnable");
					}
				} else if (!go.activeInHierarchy && b.live) {
					b.live = false;
					b.StopAllCoroutines();
					b.Call("OnDisable");
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				Refresh(child.gameObject);
		}

		internal void DestroyTree()
		{
			destroyed = true;
			Refresh(this);
			transform.parent = null;
			Forget(this);
		}

		// Marks the hierarchy destroyed and takes it out of the scene.
		internal static void Forget(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
				c.destroyed = true;
			EngineHost.objects.Remove(go);
			foreach (Transform child in go.transform.children)
				Forget(child.gameObject);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		class Routine
		{
			public string name;
			public IEnumerator steps;
			public int startFrame;
			public float secondsLeft;
		}

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal bool awake, live, started;
		readonly List<Routine> routines = new List<Routine>();

		// Finds a method by name as Unity does for its messages: public or private, in this class or
		// a base class, taking the argument or nothing.
		static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out MethodInfo m))
				return m;
			for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo each in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (each.Name == name && each.GetParameters().Length == args) {
						m = each;
						break;
					}
			return methods[(type, name, args)] = m;
		}

		internal object Call(string name, object value = null)
		{
			MethodInfo m = value != null ? Method(GetType(), name, 1) : null;
			if (m != null)
				return m.Invoke(this, new[] { value });
			m = Method(GetType(), name, 0);
			return m == null ? null : m.Invoke(this, null);
		}

		public void StartCoroutine(string methodName, object value = null)
		{
			Routine r = new Routine { name = methodName, steps = (IEnumerator)Call(methodName, value), startFrame = EngineHost.frame };
			routines.Add(r);
			Resume(r);
		}

		public void StopAllCoroutines() { routines.Clear(); }

		public void StopCoroutine(string methodName)
		{
			routines.RemoveAll(r => r.name == methodName);
		}

		void Resume(Routine r)
		{
			if (!r.steps.MoveNext())
				routines.Remove(r);
			else if (r.steps.Current is WaitForSeconds w)
				r.secondsLeft = w.seconds;
		}

		// Resumes each coroutine whose wait is over: null and WaitForEndOfFrame wait one frame,
		// WaitForSeconds scaled time, an AsyncOperation until it is done.
		internal void StepCoroutines()
		{
			foreach (Routine r in routines.ToArray()) {
				if (r.startFrame == EngineHost.frame || !routines.Contains(r))
					continue;
				object wait = r.steps.Current;
				if (wait is WaitForSeconds && (r.secondsLeft -= Time.deltaTime) > 0f)
					continue;
				if (wait is AsyncOperation op && !op.isDone)
					continue;
				Resume(r);
			}
		}
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		// Setting the parent keeps the local position, rotation and scale.
		public Transform parent {
			get { return parentTransform; }
			// This setter keeps the local values. Unity's parent setter keeps the world position,
			// rotation and scale instead.
			set {
				if (parentTransform != null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null)
					value.children.Add(this);
				GameObject.Refresh(gameObject);
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 position {
			get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
			set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
		}

		public Vector3 lossyScale {
			get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			return position + RotationInWorld() * Vector3.Scale(lossyScale, point);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = Quaternion.Inverse(RotationInWorld()) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
		}

		Quaternion RotationInWorld()
		{
			return parent == null ? localRotation : parent.RotationInWorld() * localRotation;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		}
	}
}
