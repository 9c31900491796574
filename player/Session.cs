/*
 * Drives one scripted run of the game. It resets the engine, loads DATABASE from JSON, builds each
 * scene by name as it loads, and turns typed commands into touches, key presses, pauses and waits.
 * Every command advances time only through Run, which steps fixed 1/60-second frames and stops
 * once Quit is set. Touch commands find buttons by name and go through ScreenPoint, which maps a
 * collider's centre to the screen. Every message goes through Say, so Output holds a full log of
 * the run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
	/// <summary>
	/// One run of the game: makes the DATABASE object from data/DATABASE.json, builds each scene
	/// when it loads, runs frames and takes the touch screen's commands.
	/// </summary>
	public class Session
	{
		/// <summary>
		/// One frame at 60 frames per second; every command's waits are whole multiples of it.
		/// </summary>
		public const float FrameTime = 1f / 60f;
		/// <summary>
		/// Keyed by scene name. OnSceneLoaded builds a scene only when its name is in this table.
		/// </summary>
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>
		{
			{ "title", TitleScene.Build },
			{ "tutorialCheck", TutorialCheckScene.Build },
			{ "transfer", TransferScene.Build },
			{ "thanks", ThanksScene.Build },
			{ "mainmenu", MainMenuScene.Build },
			{ "main", BattleScene.Build },
		};

		public readonly List<string> Output = new List<string>();
		public Database DB { get; private set; }
		public bool Quit { get; private set; }

		public Session(string saveFolder, string dataFile = null)
		{
			Engine.Reset();
			StandIn.PhotonServer.Reset();
			Directory.CreateDirectory(saveFolder);
			Application.persistentDataPath = saveFolder;
			// The handler reads current when it fires, so one subscription serves every later
			// session; subscribing again would build each scene once per subscription.
			if (current == null) SceneManager.sceneLoaded += (scene, mode) => current.OnSceneLoaded(scene);
			current = this;
			string json = File.ReadAllText(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data", "DATABASE.json"));
			// DB must exist before Prefabs.RegisterAll, and both must exist before the title scene
			// loads and builds.
			Engine.Build(() => DB = MakeDatabase(json));
			Prefabs.RegisterAll(DB);
			Engine.LoadScene("title");
		}

		static Database MakeDatabase(string json)
		{
			GameObject go = new GameObject("DATABASE");
			Database db = go.AddComponent<Database>();
			db.heroes = go.AddComponent<HeroDB>();
			db.items = go.AddComponent<ItemDB>();
			db.enemies = go.AddComponent<EnemyDB>();
			db.zones = go.AddComponent<ZoneDB>();
			db.auras = go.AddComponent<AuraDB>();
			// Each component is overwritten from the root property named by its type name, for
			// example "HeroDB". A missing property leaves that component with its defaults.
			using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json))
				foreach (Component c in new Component[] { db, db.heroes, db.items, db.enemies, db.zones, db.auras })
					if (doc.RootElement.TryGetProperty(c.GetType().Name, out System.Text.Json.JsonElement part))
						JsonUtility.FromJsonOverwrite(part.GetRawText(), c);
			return db;
		}

		/// <summary>The session that builds the scenes: the engine runs one game at a time.</summary>
		static Session current;

		void OnSceneLoaded(Scene scene)
		{
			Say("scene: " + scene.name);
			// Unknown scenes still load; they are only reported.
			if (Scenes.TryGetValue(scene.name, out Action build)) build();
			else Say("(the " + scene.name + " scene is not built by this player)");
		}

		public void Say(string line)
		{
			Output.Add(line);
			Console.WriteLine(line);
		}

		public void Run(float seconds)
		{
			// The 0.0001 margin stops float drift from adding a frame. Run(2/60) steps at t = 0
			// and t ≈ 0.0167, then stops. A zero, negative or non-numeric wait runs no frames.
			for (float t = 0f; t < seconds - 0.0001f && !Quit; t += FrameTime)
			{
				Engine.RunFrame(FrameTime);
				// End sets Quit, so the loop exits after this frame.
				if (Application.isQuitting) { End(); Say("the game quit"); }
			}
		}

		/// <summary>Runs one typed command; false when it asks to quit.</summary>
		public bool Execute(string line)
		{
			// The command is split into its first word and the rest. Blank lines and lines
			// starting with "#" do nothing.
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return !Quit;
			string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0])
			{
				case "tap": Touch(arg, 0.1f); break;
				case "hold":
					{
						// The last space splits the seconds from the name, so the name itself may
						// contain spaces.
						int cut = arg.LastIndexOf(' ');
						if (cut < 0) { Say("hold NAME SECONDS"); break; }
						Touch(arg.Substring(0, cut), Number(arg.Substring(cut + 1)));
						break;
					}
				case "drag":
					{
						// drag names must contain no spaces, because exactly two words are
						// required.
						string[] names = arg.Split(' ');
						if (names.Length != 2) { Say("drag NAME NAME"); break; }
						Drag(names[0], names[1]);
						break;
					}
				case "press":
					{
						Vector2? at = ScreenPoint(arg);
						if (at != null) Press(at.Value);
						break;
					}
				case "move":
					{
						Vector2? at = ScreenPoint(arg);
						if (at == null) break;
						// MoveTo reads touch 0, so it needs a held touch from press.
						if (Input.touchCount == 0) Say("no touch is held");
						else MoveTo(at.Value);
						break;
					}
				case "release": Release(); break;
				case "type":
				case "cancel":
					if (!Device.Type(arg, words[0] == "cancel")) Say("no keyboard is open");
					Run(FrameTime * 2);
					break;
				case "background": Background(Number(arg)); break;
				case "drop":
					if (!StandIn.PhotonServer.Drop()) Say("not connected");
					Run(FrameTime * 2);
					break;
				case "key": Device.Key(arg); Run(FrameTime); break;
				case "wait": Run(Number(arg)); break;
				case "look": Look(); break;
				case "quit": End(); break;
				default: Say("commands: tap NAME, hold NAME SECONDS, drag NAME NAME, press NAME, move NAME, release, type TEXT, cancel, key KEY, wait SECONDS, background SECONDS, drop, look, quit"); break;
			}
			return !Quit;
		}

		/// <summary>Closes the game as the engine does at quit.</summary>
		public void End()
		{
			// A second call does nothing, so the engine is shut down only once.
			if (Quit) return;
			Quit = true;
			Engine.Shutdown();
		}

		static float Number(string s)
		{
			// Text that won't parse counts as 0, for example "wait x" runs no frames.
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
		}

		void Touch(string name, float seconds)
		{
			Vector2? at = ScreenPoint(name);
			if (at == null) return;
			Device.TouchDown(at.Value);
			// The touch is held for at least one frame, so even "hold X 0" registers.
			Run(Math.Max(seconds, FrameTime));
			Release();
		}

		void Drag(string from, string to)
		{
			Vector2? a = ScreenPoint(from), b = ScreenPoint(to);
			// ScreenPoint has already reported whichever name failed, so no touch is made.
			if (a == null || b == null) return;
			Press(a.Value);
			MoveTo(b.Value);
			Release();
		}

		void Press(Vector2 at)
		{
			Device.TouchDown(at);
			Run(FrameTime * 3);
		}

		/// <summary>Slides the held touch to the point over ten frames.</summary>
		void MoveTo(Vector2 b)
		{
			Vector2 a = Input.GetTouch(0).position;
			for (int i = 1; i <= 10; i++)
			{
				// This moves a tenth of the way each frame. From (0,0) to (100,50) the points are
				// (10,5), (20,10) and so on to (100,50). Three more frames follow at the end.
				Device.TouchMove(new Vector2(a.x + (b.x - a.x) * i / 10f, a.y + (b.y - a.y) * i / 10f));
				Run(FrameTime);
			}
			Run(FrameTime * 3);
		}

		void Release()
		{
			Device.TouchUp();
			Run(FrameTime * 2);
		}

		/// <summary>The app sent to the background for a while and back: OnApplicationPause to every active script, as the engine sends it.</summary>
		void Background(float seconds)
		{
			// The pause is sent to every MonoBehaviour found, then one frame runs after the resume
			// so it can take effect.
			foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) Engine.Send(b, "OnApplicationPause", true);
			Run(seconds);
			foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()) Engine.Send(b, "OnApplicationPause", false);
			Run(FrameTime);
		}

		/// <summary>Where on the screen the named button is: "Name", or "Parent/Name".</summary>
		public Vector2? ScreenPoint(string name)
		{
			string[] parts = name.Split('/');
			Camera cam = Camera.main;
			foreach (Collider c in UnityEngine.Object.FindObjectsOfType<Collider>())
			{
				// With a "Parent/Name" form, only the direct parent's name is checked against the
				// first part.
				if (!c.enabled || c.gameObject.name != parts[parts.Length - 1]) continue;
				if (parts.Length > 1 && (c.transform.parent == null || c.transform.parent.gameObject.name != parts[0])) continue;
				// With no main camera nothing can be placed, and the name is reported as not on
				// screen.
				if (cam == null) break;
				Vector3 s = cam.WorldToScreenPoint(c.bounds.center);
				// The first enabled match whose bounds centre is on screen wins; off-screen
				// matches are skipped.
				if (OnScreen(s)) return new Vector2(s.x, s.y);
			}
			Say(name + " is not on screen");
			return null;
		}

		static bool OnScreen(Vector3 s)
		{
			// z > 0 means in front of the camera. The screen edges count as on screen.
			return s.z > 0f && s.x >= 0f && s.y >= 0f && s.x <= Screen.width && s.y <= Screen.height;
		}

		/// <summary>The texts the camera shows: shown, not transparent, and with their middle on the screen.</summary>
		void Look()
		{
			Say("on screen in " + Engine.ActiveScene + ":");
			foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			{
				MeshRenderer r = t.GetComponent<MeshRenderer>();
				// A text is listed only when it is non-blank, has alpha above 0.05, has a renderer
				// that is enabled if it has one at all, and has its centre on screen.
				if (t.text.Trim().Length > 0 && t.color.a > 0.05f && (r == null || r.enabled) && Camera.main != null && OnScreen(Camera.main.WorldToScreenPoint(r != null ? r.bounds.center : t.transform.position)))
					Say("  " + t.gameObject.name + ": " + t.text.Replace("\n", " / "));
			}
			if (Device.KeyboardPrompt != null) Say("  keyboard open: " + Device.KeyboardPrompt);
		}
	}
}
