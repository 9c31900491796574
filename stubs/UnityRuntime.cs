// Stand-in for Unity's player loop and runtime services: Time, Application, Screen, Cursor,
// SceneManager, Resources, PlayerPrefs and JsonUtility. StandIn.Engine is not Unity's: it is
// the frame loop that the headless player and the tests run in place of the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		/// <summary>
		/// Unity's platform is read-only and reports the device actually running. Here it can be
		/// set, and it starts as Android.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string persistentDataPath { get; set; } = Path.GetTempPath();
		public static int targetFrameRate { get; set; } = -1;
		public static bool isQuitting { get; internal set; }
		/// <summary>
		/// Only raises isQuitting. Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { isQuitting = true; }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		/// <summary>
		/// Unity's width and height are read-only and report the real display. Here they are
		/// settable values that start at 1280 by 720.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum CursorMode { Auto, ForceSoftware }

	public static class Cursor
	{
		/// <summary>
		/// Empty body, so the cursor never changes here, unlike Unity, which replaces the cursor
		/// image.
		/// </summary>
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public static class Resources
	{
		/// <summary>
		/// Unity returns null when nothing is found at path. Here, asking by type for a Sprite,
		/// AudioClip, Texture2D or Material always gives an object: a blank one is made and kept
		/// under that path if none was registered.
		/// </summary>
		public static Object Load(string path) { return StandIn.Assets.Find(path, null); }
		public static Object Load(string path, Type systemTypeInstance) { return StandIn.Assets.Find(path, systemTypeInstance); }
		public static T Load<T>(string path) where T : Object { return StandIn.Assets.Find(path, typeof(T)) as T; }
	}

	/// <summary>Kept in a file in persistentDataPath, so values outlive a restart.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static Dictionary<string, string> Values
		{
			get
			{
				// Unity keeps PlayerPrefs in the platform's own store, such as the registry on
				// Windows. This stub uses a text file of key=value lines in persistentDataPath
				// instead.
				string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (values == null || loadedFrom != file)
				{
					values = new Dictionary<string, string>();
					loadedFrom = file;
					if (File.Exists(file))
						foreach (string line in File.ReadAllLines(file))
						{
							int eq = line.IndexOf('=');
							if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
						}
				}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out int i) ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Any, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(loadedFrom ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"), Values.Select(kv => kv.Key + "=" + kv.Value));
		}
		/// <summary>Forgets what was read, so the next call reads the file again (a new start).</summary>
		public static void Reload() { values = null; }
	}

	public static class JsonUtility
	{
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				StandIn.Serialization.Overwrite(doc.RootElement, objectToOverwrite);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		internal static string pending;
		internal static Scene active;
		/// <summary>Sent once a scene has loaded: the player builds its objects here.</summary>
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(string sceneName) { pending = sceneName; }
		internal static void FinishLoad()
		{
			string name = pending;
			pending = null;
			foreach (GameObject go in StandIn.Engine.SceneObjects())
				if (!go.transform.root.gameObject.keepOnLoad) StandIn.Engine.DestroyNow(go);
			StandIn.Engine.Sweep();
			active = new Scene { name = name };
			StandIn.Engine.Build(() => sceneLoaded?.Invoke(active, LoadSceneMode.Single));
		}
	}
}

namespace StandIn
{
	using UnityEngine;
	using UnityEngine.SceneManagement;

	/// <summary>
	/// The frame loop that the headless player and the tests run in place of Unity's: Start before
	/// a component's first Update, Update, LateUpdate, then the destroys of the frame, then a pending
	/// scene load.
	/// </summary>
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		public static Action<string> Log;
		public static Action<string> ErrorLog = Console.Error.WriteLine;
		/// <summary>Every exception a script threw, in order.</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Called at the start of every frame, before any Update.</summary>
		public static event Action BeforeUpdate;

		public static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static List<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed).ToList(); }

		/// <summary>Forgets every object and scene, for a fresh start in the same process.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects) go.destroyed = true;
			objects.Clear();
			toDestroy.Clear();
			Errors.Clear();
			SceneManager.pending = null;
			SceneManager.active = default(Scene);
			Time.timeScale = 1f;
			Time.time = 0f;
			Input.Reset();
			PlayerPrefs.Reload();
			Application.isQuitting = false;
		}

		/// <summary>The player closing: as Unity does at quit, PlayerPrefs are written to disk.</summary>
		public static void Shutdown() { PlayerPrefs.Save(); }

		public static void LoadScene(string name)
		{
			SceneManager.LoadScene(name);
			SceneManager.FinishLoad();
		}

		/// <summary>
		/// Unity's loop also sends FixedUpdate, OnEnable, OnDisable and OnDestroy. This loop sends
		/// only Start, Update and LateUpdate, plus Awake when components wake, and destroyed
		/// objects get no message.
		/// </summary>
		public static void RunFrame(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			BeforeUpdate?.Invoke();
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour b in live)
				if (Runs(b) && !b.started) { b.started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in live) if (Runs(b)) Send(b, "Update");
			foreach (MonoBehaviour b in live) if (Runs(b)) Send(b, "LateUpdate");
			Input.EndFrame();
			Sweep();
			if (SceneManager.pending != null) SceneManager.FinishLoad();
		}

		static bool Runs(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy && b.awoken; }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> l = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.components) if (c is MonoBehaviour m) l.Add(m);
			return l;
		}

		static List<Component> deferred;

		/// <summary>
		/// Builds objects as a scene file would hold them: no Awake runs until build returns, so
		/// references can be set first; then every component built wakes, in order.
		/// </summary>
		public static void Build(Action build)
		{
			bool outer = deferred == null;
			if (outer) deferred = new List<Component>();
			try { build(); }
			finally
			{
				if (outer)
				{
					List<Component> wake = deferred;
					deferred = null;
					foreach (Component c in wake) if (c && c.gameObject.activeInHierarchy) Awaken(c);
				}
			}
		}

		internal static void AwakenOrDefer(Component c)
		{
			if (deferred != null) deferred.Add(c);
			else Awaken(c);
		}

		internal static void Awaken(Component c)
		{
			if (c is MonoBehaviour m && !m.awoken && !m.destroyed)
			{
				m.awoken = true;
				Send(m, "Awake");
			}
		}

		/// <summary>Calls a message method (public or not, no arguments) if the component has it.</summary>
		public static void Send(Component c, string message, params object[] args)
		{
			Type t = c.GetType();
			if (!messages.TryGetValue((t, message), out MethodInfo mi))
			{
				for (Type k = t; k != null && mi == null; k = k.BaseType)
					mi = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
				messages[(t, message)] = mi;
			}
			if (mi == null) return;
			try { mi.Invoke(c, args); }
			catch (TargetInvocationException e)
			{
				// As in Unity, an exception in a script is logged and the frame goes on.
				string error = t.Name + "." + message + ": " + e.InnerException;
				Errors.Add(error);
				if (ErrorLog != null) ErrorLog(error);
			}
		}

		internal static void QueueDestroy(Object o) { if (o) toDestroy.Add(o); }

		internal static void DestroyNow(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
		}

		internal static void Sweep()
		{
			Object[] batch = toDestroy.ToArray();
			toDestroy.Clear();
			foreach (Object o in batch)
			{
				if (o is GameObject go)
				{
					if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
					DestroyNow(go);
				}
				else if (o is Component c && !(c is Transform))
				{
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
			objects.RemoveAll(g => g.destroyed);
		}
	}

	/// <summary>What Resources.Load finds: the prefabs the player registers, else blank art.</summary>
	public static class Assets
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		internal static bool building;

		/// <summary>Builds a prefab asset (not in any scene, never updated) and registers it under path.</summary>
		public static GameObject Prefab(string path, Action<GameObject> build)
		{
			building = true;
			GameObject go;
			try
			{
				go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
				build(go);
			}
			finally { building = false; }
			registered[path] = go;
			return go;
		}

		public static bool Has(string path) { return registered.ContainsKey(path); }

		internal static Object Find(string path, Type type)
		{
			if (registered.TryGetValue(path, out Object o) && (type == null || type.IsInstanceOfType(o))) return o;
			if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Texture2D) || type == typeof(Material))
			{
				Object blank = (Object)Activator.CreateInstance(type, true);
				blank.name = path;
				registered[path] = blank;
				return blank;
			}
			return null;
		}
	}

	/// <summary>What Unity's serializer does to a component's fields: defaults, copies, JSON.</summary>
	public static class Serialization
	{
		static bool Serialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		static IEnumerable<FieldInfo> Fields(Type t, Type stopAt)
		{
			for (Type k = t; k != null && k != stopAt && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static bool IsGameType(Type t) { return t.Assembly != typeof(Engine).Assembly; }
		static bool IsDataClass(Type t) { return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray; }

		/// <summary>Null arrays become empty, null [Serializable] fields new instances, null strings "".</summary>
		internal static void FillDefaults(object o) { if (IsGameType(o.GetType())) Fill(o, 0); }

		static void Fill(object o, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(o.GetType(), typeof(MonoBehaviour)))
			{
				if (!Serialized(f)) continue;
				object v = f.GetValue(o);
				Type ft = f.FieldType;
				if (v == null)
				{
					if (ft == typeof(string)) f.SetValue(o, string.Empty);
					else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
					else if (IsDataClass(ft) && ft != o.GetType()) { object n = Activator.CreateInstance(ft, true); Fill(n, depth + 1); f.SetValue(o, n); }
				}
				else if (IsDataClass(ft)) Fill(v, depth + 1);
				else if (v is Array arr && IsDataClass(ft.GetElementType()))
					foreach (object e in arr) if (e != null) Fill(e, depth + 1);
			}
		}

		/// <summary>Copies a component's fields into its clone; references inside the copied tree point into the copy.</summary>
		internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool game = IsGameType(from.GetType());
			foreach (FieldInfo f in Fields(from.GetType(), typeof(Component)))
			{
				if (game && f.DeclaringType.Assembly != typeof(Engine).Assembly && !Serialized(f)) continue;
				f.SetValue(to, Copy(f.GetValue(from), map, 0));
			}
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}

		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				Array c = (Array)a.Clone();
				for (int i = 0; i < c.Length; i++) c.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (v is IList list && t.IsGenericType)
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object e in list) c.Add(Copy(e, map, depth + 1));
				return c;
			}
			if (depth > 7 || !IsDataClass(t)) return v;
			object n = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in Fields(t, null)) if (!f.IsStatic) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
			return n;
		}

		internal static void Overwrite(JsonElement json, object target)
		{
			foreach (JsonProperty p in json.EnumerateObject())
			{
				FieldInfo f = Fields(target.GetType(), typeof(MonoBehaviour)).FirstOrDefault(x => x.Name == p.Name && Serialized(x));
				if (f == null) continue;
				f.SetValue(target, Read(p.Value, f.FieldType, f.GetValue(target)));
			}
		}

		static object Read(JsonElement e, Type t, object existing)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (t == typeof(string)) return e.GetString();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetInt32() != 0);
			if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive) return Convert.ChangeType(e.GetDouble(), t, CultureInfo.InvariantCulture);
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Read(item, et, null), i++);
				return a;
			}
			if (typeof(Object).IsAssignableFrom(t)) return existing;
			object target = existing ?? Activator.CreateInstance(t, true);
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f = Fields(t, null).FirstOrDefault(x => x.Name == p.Name && !x.IsStatic);
				if (f != null) { object cur = f.GetValue(target); f.SetValue(target, Read(p.Value, f.FieldType, cur)); }
			}
			if (t.IsValueType || existing == null) Fill(target, 1);
			return target;
		}
	}
}
