using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The main (battle) scene: an orthographic camera looking down on the field at 30 degrees,
	/// MOTHERBRAIN with every reference its code uses, the ground and the field's borders, and the
	/// buttons its input tests by name, each on the layer of the mask it casts against. MotherBrain
	/// itself makes the party, the enemies and the map when it wakes.
	/// </summary>
	public static class BattleScene
	{
		public const int UILayer = 5, ControllableLayer = 8, GroundLayer = 10;
		static readonly Vector3 CameraPosition = new Vector3(0f, 11.8f, -20.44f);
		static readonly Quaternion CameraRotation = Quaternion.Euler(30f, 0f, 0f);
		const float CameraSize = 6.2f;

		/// <summary>A point in front of the camera at a viewport position (0..1 across and up).</summary>
		public static Vector3 OnScreen(float x, float y, float distance = 2f)
		{
			float aspect = (float)Screen.width / Screen.height;
			return CameraPosition + CameraRotation * new Vector3((x * 2f - 1f) * CameraSize * aspect, (y * 2f - 1f) * CameraSize, distance);
		}

		public static void Build()
		{
			Transform cameraRoot = SceneKit.Make("cameraRoot").transform;
			Camera cam = SceneKit.Make<Camera>("Main Camera", cameraRoot);
			cam.tag = "MainCamera";
			cam.orthographic = true;
			cam.orthographicSize = CameraSize;
			cam.transform.localPosition = CameraPosition;
			cam.transform.localRotation = CameraRotation;

			GameObject brain = SceneKit.Make("MOTHERBRAIN");
			brain.AddComponent<PhotonView>().viewID = 1;
			MotherBrain mb = brain.AddComponent<MotherBrain>();
			Transform t = brain.transform;
			mb.cameraLens = cam;
			mb.cameraRoot = cameraRoot;
			mb.cameraShaker = cam.gameObject.AddComponent<Animator>();
			mb.ppProfile = new UnityEngine.PostProcessing.PostProcessingProfile();
			mb.healthbarPrefab = Resources.Load<GameObject>("Healthbar");
			mb.shortCountdown = 3f;
			mb.autoTargetRange = 14f;
			mb.UImask = SceneKit.Mask(UILayer);
			mb.controllableHeroes = SceneKit.Mask(ControllableLayer);
			mb.allyMask = SceneKit.Mask(ControllableLayer);
			mb.enemyMask = SceneKit.Mask(Prefabs.EnemyLayer);
			mb.groundMask = SceneKit.Mask(GroundLayer);

			// The field: a ground collider to drag to, and its borders (max z, min z, max x, min x).
			SceneKit.Button("Ground", GroundLayer, new Vector3(0f, -0.05f, -1.5f), t).GetComponent<BoxCollider>().size = new Vector3(40f, 0.1f, 20f);
			mb.borders = new Transform[4];
			Vector3[] borders = { new Vector3(0f, 0f, 2f), new Vector3(0f, 0f, -5f), new Vector3(9.5f, 0f, 0f), new Vector3(-9.5f, 0f, 0f) };
			for (int i = 0; i < 4; i++) mb.borders[i] = SceneKit.Make("border" + i, t, borders[i]).transform;
			mb.startPositions = new Transform[4];
			Vector3[] starts = { new Vector3(-2f, 0f, -1f), new Vector3(-3.5f, 0f, 0.8f), new Vector3(-4f, 0f, -3f), new Vector3(-5.5f, 0f, -1f) };
			for (int i = 0; i < 4; i++) mb.startPositions[i] = SceneKit.Make("startPosition" + i, t, starts[i]).transform;
			mb.victoryPositions = new[] { new Vector3(-1.5f, 0f, -1f), new Vector3(1.5f, 0f, -1f), new Vector3(-3f, 0f, -3f), new Vector3(3f, 0f, -3f) };
			mb.heroQuickSelect = new Actor[4];
			mb.tutorialCircles = new Effect[4];
			mb.tutorialFingers = new Finger[2];

			// The buttons: pause (top right), the ability buttons (bottom), and the pause menu,
			// parked out of sight until MotherBrain moves it in front of the camera.
			SceneKit.Button("pause", UILayer, OnScreen(0.95f, 0.92f), t, 0.5f);
			mb.abilityButtons = new Transform[3];
			mb.abilityColliders = new Collider[3];
			for (int i = 0; i < 3; i++)
			{
				mb.abilityButtons[i] = SceneKit.Make("abilityButton" + (i + 1), t).transform;
				mb.abilityButtons[i].position = OnScreen(0.4f + 0.1f * i, 0.1f);
				mb.abilityColliders[i] = SceneKit.Button("Ability" + (i + 1), UILayer, mb.abilityButtons[i].position, mb.abilityButtons[i], 0.6f).GetComponent<Collider>();
				mb.abilityColliders[i].enabled = false;
			}
			mb.pauseMenuGroup = SceneKit.Make("pauseMenuGroup", t, new Vector3(0f, 100f, 0f)).transform;
			Vector3 up = CameraRotation * new Vector3(0f, 1f, 0f);
			SceneKit.Button("resume", UILayer, mb.pauseMenuGroup.position + up * 1.5f, mb.pauseMenuGroup, 0.6f);
			SceneKit.Button("surrender", UILayer, mb.pauseMenuGroup.position - up * 1.5f, mb.pauseMenuGroup, 0.6f);

			// Party frames down the left edge; MotherBrain puts them on the controllable layer.
			mb.partyFrames = new PartyFrame[4];
			for (int i = 0; i < 4; i++)
			{
				PartyFrame frame = SceneKit.Make<PartyFrame>("PartyFrame" + (i + 1), t);
				frame.transform.position = OnScreen(0.05f, 0.85f - 0.13f * i);
				frame.myTransform = frame.transform;
				frame.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.2f);
				SceneKit.Wire(frame, new Dictionary<string, int> { { "healthBarRend", 3 }, { "healthBarTran", 2 } });
				mb.partyFrames[i] = frame;
			}

			// The first progress dot; MotherBrain copies it for every further pull.
			mb.progressDotGroup = SceneKit.Make("progressDotGroup", t).transform;
			mb.progressDotGroup.position = OnScreen(0.4f, 0.95f);
			ProgressDot dot = SceneKit.Make<ProgressDot>("progressDot", mb.progressDotGroup);
			dot.myTransform = dot.transform;
			dot.myGO = dot.gameObject;
			SceneKit.Wire(dot);
			mb.progressDots = new ProgressDot[16];
			mb.progressDots[0] = dot;

			// The arena's wave counter: a label and the number next to it.
			mb.waveGroup = SceneKit.Make("waveGroup", t).transform;
			mb.waveMeshes = new MeshRenderer[2];
			mb.waveTransforms = new Transform[2];
			for (int i = 0; i < 2; i++)
			{
				TextMesh text = SceneKit.Make<TextMesh>(i == 0 ? "waveLabel" : "waveText", mb.waveGroup, new Vector3(i * 0.8f, 0f, 0f));
				mb.waveMeshes[i] = text.GetComponent<MeshRenderer>();
				mb.waveTransforms[i] = text.transform;
			}
			mb.waveText = mb.waveTransforms[1].GetComponent<TextMesh>();

			// Effects the scene holds, each idle until played.
			mb.selectionEffect = MakeEffect("selectionEffect", t, -1f);
			mb.selectionEffectAttack = MakeEffect("selectionEffectAttack", t, 0.6f);
			mb.selectionEffectHeal = MakeEffect("selectionEffectHeal", t, 0.6f);
			mb.VictoryEffect = MakeEffect("VictoryEffect", t, 3f);
			mb.DefeatEffect = MakeEffect("DefeatEffect", t, 3f);
			mb.newRecordEffect = MakeEffect("newRecordEffect", t, 2f);
			mb.deathEffects = new Effect[4];
			mb.deflectEffects = new Effect[4];
			for (int i = 0; i < 4; i++)
			{
				mb.deathEffects[i] = MakeEffect("deathEffect" + i, t, 1f);
				mb.deflectEffects[i] = MakeEffect("deflectEffect" + i, t, 0.5f);
			}

			mb.fader = SceneKit.Make<Renderer>("fader", cam.transform, new Vector3(0f, 0f, 0.5f));
			mb.fader.material.color = new Color(0f, 0f, 0f, 1f);
			SceneKit.Wire(mb, new Dictionary<string, int>
			{
				{ "wavesClearedText", 2 }, { "arenaTotalsText", 6 }, { "arenaTotalTextBounds", 3 }, { "arenaTotalsTextCentering", 3 },
				{ "levelUpSkillText", 2 }, { "itemTextTitle", 2 }, { "itemText", 2 }, { "bonuxXPFade", 2 },
				{ "currencyGainText", 2 }, { "currencyGainTitle", 2 }, { "currencyGainIcon", 2 }, { "currencyIcons", 6 },
				{ "xpBarFade", 3 }, { "xpGainText", 2 }, { "partyLevelText", 2 }, { "chaserLights", 3 },
				{ "abilityButtonRenderers", 3 }, { "abilityFlash", 3 }, { "abilityShades", 3 },
				{ "fingerInfo", 5 }, { "speakers", 4 }, { "mySounds", 8 }, { "theAudio", 1 },
			}, "DB", "activeBackground", "progressDots", "tutorialCircles", "tutorialFingers");
			foreach (SoundMachine.soundDetails s in mb.globalSounds.mySounds) s.pitchRange = new Vector2(1f, 1f);
			foreach (SpriteRenderer flash in mb.abilityFlash) flash.color = new Color(1f, 1f, 1f, 0f);

			brain.AddComponent<BattleNames>();
		}

		static Effect MakeEffect(string name, Transform parent, float lifeSpan)
		{
			Effect e = SceneKit.Make<Effect>(name, parent);
			e.myTransform = e.transform;
			e.lifeSpan = lifeSpan;
			return e;
		}
	}

	/// <summary>
	/// The player's naming rule for the battle: each actor's collider object is named so a user can
	/// type it (a hero by its name, an enemy on the field by its kind and a number, "Goblin1"), and
	/// the "health" text on its health bar shows that name and its health, as the bar shows it.
	/// </summary>
	public class BattleNames : MonoBehaviour
	{
		MotherBrain brain;

		void Awake() { brain = GetComponent<MotherBrain>(); }

		void LateUpdate()
		{
			Dictionary<enemyID, int> counts = new Dictionary<enemyID, int>();
			foreach (Actor a in brain.actorList)
			{
				if (a == null) continue;
				string name;
				if (a.isHero) name = a.heroType.ToString();
				else if (!a.inUse) name = a.enemyType + "_";
				else
				{
					counts.TryGetValue(a.enemyType, out int n);
					counts[a.enemyType] = ++n;
					name = a.enemyType.ToString() + n;
				}
				if (a.gameObject.name != name) a.gameObject.name = name;
				TextMesh label = a.myHealthBar == null ? null : a.myHealthBar.transform.Find("health").GetComponent<TextMesh>();
				if (label != null)
					label.text = a.inUse ? name + " " + (int)System.Math.Ceiling(System.Math.Max(a.health, 0f)) + "/" + (int)System.Math.Ceiling(a.stats.maxHealth) : string.Empty;
			}
		}
	}
}
