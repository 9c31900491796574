/*
 * Builds scene objects in code and fills a script's unset references by reflection. Make creates a
 * named child at a local position, Make<T> adds a component, and Button adds a thin box collider
 * on a layer. Wire walks the script's serialized fields, sizes empty arrays from a name-keyed
 * table, creates [Serializable] game classes and recurses into them. It fills unset Unity
 * references through Blank, which wires each new game script in turn.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// Builds scene objects in code, as a scene file would hold them: a script's still-null
	/// references get blank objects named after their fields, arrays get the sizes the code indexes,
	/// and buttons get a collider on the layer the code casts against.
	/// </summary>
	public static class SceneKit
	{
		/// <summary>Game types a scene finds or makes at run time, never given a blank one.</summary>
		static readonly HashSet<Type> foundAtRunTime = new HashSet<Type> { typeof(Database), typeof(HeroDB), typeof(ItemDB), typeof(EnemyDB), typeof(ZoneDB), typeof(AuraDB), typeof(Actor), typeof(MotherBrain), typeof(MainMenu) };

		public static GameObject Make(string name, Transform parent = null, Vector3 localPosition = default(Vector3))
		{
			GameObject go = new GameObject(name);
			// SetParent with worldPositionStays false keeps the local values, so the next line
			// places the object relative to its parent.
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = localPosition;
			return go;
		}

		public static T Make<T>(string name, Transform parent = null, Vector3 localPosition = default(Vector3)) where T : Component
		{
			GameObject go = Make(name, parent, localPosition);
			// A TextMesh needs a MeshRenderer, and a request for Renderer or MeshRenderer gets the
			// same text object, returning its MeshRenderer.
			if (typeof(T) == typeof(TextMesh) || typeof(T) == typeof(Renderer) || typeof(T) == typeof(MeshRenderer))
			{
				go.AddComponent<MeshRenderer>();
				TextMesh text = go.AddComponent<TextMesh>();
				return typeof(T) == typeof(TextMesh) ? (T)(Component)text : go.GetComponent<T>();
			}
			if (typeof(T) == typeof(Transform)) return (T)(Component)go.transform;
			return go.AddComponent<T>();
		}

		/// <summary>A collider named for a button, on a layer, at a world position.</summary>
		public static GameObject Button(string name, int layer, Vector3 position, Transform parent = null, float size = 1f)
		{
			GameObject go = Make(name, parent);
			// Set after parenting, so this position is in world space.
			go.transform.position = position;
			go.layer = layer;
			go.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.2f);
			return go;
		}

		/// <summary>
		/// A one-bit mask: layer 5 gives 1 &lt;&lt; 5 = 32.
		/// </summary>
		public static LayerMask Mask(int layer) { return (LayerMask)(1 << layer); }

		/// <summary>Gives every still-null reference of the script (and of its [Serializable] parts) a blank object.</summary>
		public static void Wire(Component script, Dictionary<string, int> sizes = null, params string[] leaveNull)
		{
			// Both tables are passed down every level, so a size or a left-null name matches a
			// field of that name in nested objects too.
			WireObject(script, script.GetType(), script.transform, sizes ?? new Dictionary<string, int>(), new HashSet<string>(leaveNull), 0);
		}

		static void WireObject(object owner, Type type, Transform parent, Dictionary<string, int> sizes, HashSet<string> leaveNull, int depth)
		{
			// Caps nesting at depths 0 to 4, which also ends loops between types that hold each
			// other.
			if (depth > 4) return;
			// Walks up base types only while they are in the game's assembly, and DeclaredOnly
			// reads each field once, at the type that declares it.
			for (Type t = type; t != null && t.Assembly == typeof(Database).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Mirrors what serialization sees: instance fields that are public or marked
					// [SerializeField].
					if (f.IsStatic || leaveNull.Contains(f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					object value = f.GetValue(owner);
					Type ft = f.FieldType;
					if (ft.IsArray)
					{
						Type et = ft.GetElementType();
						if (!Wireable(et) && !IsData(et)) continue;
						Array a = (Array)value;
						// A size replaces only a null or empty array; "mySounds" 8 yields eight
						// elements, while an array with entries keeps its length, and an unsized
						// null array stays null.
						if ((a == null || a.Length == 0) && sizes.TryGetValue(f.Name, out int n))
						{
							a = Array.CreateInstance(et, n);
							f.SetValue(owner, a);
						}
						if (a == null) continue;
						for (int i = 0; i < a.Length; i++)
						{
							object e = a.GetValue(i);
							if (IsData(et))
							{
								if (e == null) { e = Activator.CreateInstance(et, true); a.SetValue(e, i); }
								// Each element gets its own child object, named field plus index
								// such as "mySounds0", to hold its blank references.
								WireObject(e, et, Make(f.Name + i, parent).transform, sizes, leaveNull, depth + 1);
							}
							else if (!(e is UnityEngine.Object o && o)) a.SetValue(Blank(et, f.Name + i, parent, sizes, leaveNull, depth), i);
						}
					}
					else if (IsData(ft))
					{
						if (value == null) { value = Activator.CreateInstance(ft, true); f.SetValue(owner, value); }
						WireObject(value, ft, Make(f.Name, parent).transform, sizes, leaveNull, depth + 1);
					}
					else if (Wireable(ft) && !(value is UnityEngine.Object o && o))
					{
						// myTransform takes the owner's own transform rather than a new child.
						if (f.Name == "myTransform" && owner is Component c) f.SetValue(owner, c.transform);
						else f.SetValue(owner, Blank(ft, f.Name, parent, sizes, leaveNull, depth));
					}
				}
		}

		static bool IsData(Type t)
		{
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Assembly == typeof(Database).Assembly;
		}

		static bool Wireable(Type t)
		{
			if (t == typeof(GameObject) || t == typeof(Transform) || t == typeof(AudioClip) || t == typeof(Sprite)) return true;
			if (!typeof(Component).IsAssignableFrom(t) || foundAtRunTime.Contains(t) || t.IsAbstract) return false;
			// With the checks above, this admits any concrete component except the base Component
			// type itself.
			return t.Assembly == typeof(Database).Assembly || t != typeof(Component);
		}

		static object Blank(Type t, string name, Transform parent, Dictionary<string, int> sizes, HashSet<string> leaveNull, int depth)
		{
			if (t == typeof(GameObject)) return Make(name, parent);
			if (t == typeof(AudioClip) || t == typeof(Sprite)) return Resources.Load(name, t);
			// Invoking Make<T> keeps its TextMesh and Transform cases for fields of those types.
			MethodInfo make = typeof(SceneKit).GetMethod("Make", 1, new[] { typeof(string), typeof(Transform), typeof(Vector3) }).MakeGenericMethod(t);
			Component c = (Component)make.Invoke(null, new object[] { name, parent, Vector3.zero });
			if (c is MonoBehaviour && c.GetType().Assembly == typeof(Database).Assembly)
				WireObject(c, c.GetType(), c.transform, sizes, leaveNull, depth + 1);
			return c;
		}
	}
}
