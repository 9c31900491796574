// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with Unity's null rules, Instantiate and Destroy.
// Nothing is drawn; the frame loop that drives these objects is StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		/// <summary>
		/// Destroying an object here only sets this flag, so the object compares equal to null
		/// while name, transform and the rest still work. Unity instead throws
		/// MissingReferenceException when engine members such as name or transform are used on a
		/// destroyed object.
		/// </summary>
		internal bool destroyed;
		string nameValue = string.Empty;
		public virtual string name { get { return nameValue; } set { nameValue = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>
		/// Destroying a Transform is dropped without a word when the queue is swept. Unity logs an
		/// error for it.
		/// </summary>
		public static void Destroy(Object obj) { StandIn.Engine.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, null, null, parent); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (GameObject go in StandIn.Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (go is T t) found.Add(t);
				foreach (Component c in go.components)
					if (c is T tc && c && (!(c is Behaviour b) || b.enabled)) found.Add(tc);
			}
			return found.ToArray();
		}

		static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			// The parent setter keeps world position. The copy is still a root here, so its world
			// position equals the original's local values. With a parent, the copy therefore lands
			// at those values in world space. Unity's Instantiate(original, parent) keeps them
			// relative to the new parent instead.
			copy.transform.parent = parent;
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform))
					StandIn.Serialization.CopyFields(c, (Component)pair.Value, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Value is GameObject go && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) StandIn.Engine.Awaken(c);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelf = source.activeSelf;
			map[source] = copy;
			Transform st = source.transform, ct = copy.transform;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			map[st] = ct;
			foreach (Component c in source.components)
				if (!(c is Transform)) map[c] = copy.AddComponentSilently(c.GetType());
			foreach (Transform child in st.children.ToArray())
				CopyTree(child.gameObject, map).transform.SetParent(ct, false);
			copy.sleeping = false;
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;
		internal bool isAsset;
		internal bool sleeping;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get; internal set; } = true;
		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool sleeping)
		{
			this.name = name;
			this.sleeping = sleeping;
			transform = new Transform();
			transform.gameObjectRef = this;
			components.Add(transform);
			isAsset = StandIn.Assets.building;
			if (!isAsset) StandIn.Engine.Register(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = AddComponentSilently(type);
			StandIn.Serialization.FillDefaults(c);
			if (!sleeping && activeInHierarchy) StandIn.Engine.AwakenOrDefer(c);
			return c;
		}
		internal Component AddComponentSilently(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectRef = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T t && c) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (Component c in components) if (type.IsInstanceOfType(c) && c) return c; return null; }
		public T[] GetComponents<T>() { List<T> l = new List<T>(); foreach (Component c in components) if (c is T t && c) l.Add(t); return l.ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			Collect(this, l, includeInactive);
			return l.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> l, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.isAsset) return;
			foreach (Component c in go.components) if (c is T t && c) l.Add(t);
			foreach (Transform child in go.transform.children) Collect(child.gameObject, l, includeInactive);
		}

		/// <summary>
		/// Matches on the object's own name only. Unity's GameObject.Find also reads a name
		/// containing '/' as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in StandIn.Engine.SceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		/// <summary>
		/// A tag that matches no object gives null here, and tags are never checked against a list.
		/// Unity throws when the tag is not defined in the project's tag list.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject go in StandIn.Engine.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) l.Add(go);
			return l.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectRef;
		public GameObject gameObject { get { return gameObjectRef; } }
		public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }
		public Transform transform { get { return gameObjectRef.transform; } }
		public string tag { get { return gameObjectRef.tag; } set { gameObjectRef.tag = value; } }
		public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObjectRef.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObjectRef.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectRef.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentRef;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return parentRef; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			Vector3 s = lossyScale;
			if (parentRef != null) parentRef.children.Remove(this);
			parentRef = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform root { get { return parentRef == null ? this : parentRef.root; } }
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Vector3 lossyScale
		{
			get { return parentRef == null ? localScale : Vector3.Scale(parentRef.lossyScale, localScale); }
		}
		public Vector3 position
		{
			get { return parentRef == null ? localPosition : parentRef.TransformPoint(localPosition); }
			set { localPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentRef == null ? localRotation : parentRef.rotation * localRotation; }
			set { localRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
		}
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return rotation * Vector3.Scale(lossyScale, p) + position; }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
			else rotation = Quaternion.Euler(eulers) * rotation;
		}
	}

	public enum Space { World, Self }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public static class Debug
	{
		public static void Log(object message) { StandIn.Engine.Log?.Invoke(message == null ? "Null" : message.ToString()); }
	}
}
