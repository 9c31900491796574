using System.Collections.Generic;
using UnityEngine;
using Step = ActionList.Step;
using Action = ActionList.Action;

namespace Player
{
	/// <summary>The prefabs the scripts load by path, registered with the stand-in's Resources.</summary>
	public static class Prefabs
	{
		public const int HeroLayer = 11, EnemyLayer = 9;
		/// <summary>Action indices every actor prefab shares; heroes add three specials after them.</summary>
		public const int SpawnAction = 0, AutoAction = 1, ContactAction = 2, DeathAction = 3, FirstSpecial = 4;

		public static void RegisterAll(Database db)
		{
			// A weapon or handle prefab is spawned only to read its sprite (Actor, MainMenu).
			foreach (ItemDB.item item in db.items.items)
			{
				Sprite("Weapons/" + item.prefab);
				if (item.hasHandle) Sprite("Handles/" + item.prefab);
			}
			// The battle (MotherBrain, Actor, Effect) loads these by path.
			Effect("Effects/Hit", 0.4f, false);
			Effect("Effects/Heal", 0.6f, false);
			Effect("Effects/Arrow", 3f, true);
			Sound("Sounds/Hit");
			Sound("Sounds/Heal");
			foreach (HeroDB.hero hero in db.heroes.heroes)
				Actor(hero.prefabPath, true, hero.heroClass == HeroClass.support, enemyID.empty, (heroID)System.Array.IndexOf(db.heroes.heroes, hero), false, new enemyID[0]);
			foreach (EnemyDB.enemy enemy in db.enemies.enemies)
			{
				string name = enemy.prefabPath.Substring(enemy.prefabPath.LastIndexOf('/') + 1);
				Actor(enemy.prefabPath, false, name.Contains("Archer") || name.Contains("Mage") || name.Contains("Shaman"), enemy.enemyType, heroID.empty, enemy.boss, enemy.adds);
			}
			foreach (ZoneDB.zone zone in db.zones.zones)
				foreach (ZoneDB.map map in zone.maps) Map(map.mapPath);
			foreach (Database.MusicClass track in db.musicPool) Resources.Load<AudioClip>("Music/" + track.thePath);
			Resources.Load<AudioClip>("Music/VICTORY2");
			Healthbar();
			TutorialPrefabs();
		}

		static void Sprite(string path)
		{
			StandIn.Assets.Prefab(path, go => go.AddComponent<SpriteRenderer>().sprite = Resources.Load<UnityEngine.Sprite>(path));
		}

		static void Effect(string path, float lifeSpan, bool projectile)
		{
			StandIn.Assets.Prefab(path, go =>
			{
				global::Effect e = go.AddComponent<global::Effect>();
				e.myTransform = go.transform;
				e.lifeSpan = lifeSpan;
				e.isProjectile = projectile;
				e.projectileSpeed = 16f;
				e.projectileRadius = 0.6f;
				SceneKit.Make<SpriteRenderer>("art", go.transform).sprite = Resources.Load<UnityEngine.Sprite>(path);
			});
		}

		static void Sound(string path)
		{
			StandIn.Assets.Prefab(path, go => go.AddComponent<SoundMachine>().mySounds = new[] { new SoundMachine.soundDetails { soundName = path, theAudio = new[] { Resources.Load<AudioClip>(path) }, pitchRange = new Vector2(0.9f, 1.1f), theVolume = 1f } });
		}

		/// <summary>
		/// A plain actor: Actor, ActionList, PhotonView, a collider on the layer the battle's masks
		/// cast against, three sprite groups (idle, walk, action) under a wiggle root, and a shadow.
		/// Heroes fight in melee (tanks, damage) or heal from range (supports); enemies with a bow
		/// or a spell in their name shoot. A boss with adds calls them with a special, and the
		/// Ratmancer, once under half health, calls three at once (its enrage). Cyrus raises
		/// CyrusMinions, which fight on the heroes' side, and orders them to strike.
		/// </summary>
		static void Actor(string path, bool hero, bool ranged, enemyID enemyType, heroID heroType, bool boss, enemyID[] adds)
		{
			StandIn.Assets.Prefab(path, go =>
			{
				bool minion = enemyType == enemyID.CyrusMinion, enrages = enemyType == enemyID.Ratmancer;
				go.tag = "Actor";
				go.layer = hero || minion ? HeroLayer : EnemyLayer;
				go.AddComponent<PhotonView>();
				ActionList list = go.AddComponent<ActionList>();
				BoxCollider box = go.AddComponent<BoxCollider>();
				box.center = new Vector3(0f, 0.8f, 0f);
				box.size = new Vector3(1f, 1.6f, 0.6f);
				global::Actor a = go.AddComponent<global::Actor>();
				a.myTransform = go.transform;
				a.actionList = list;
				a.isHero = hero;
				a.isHeroMinion = minion;
				a.AI = !hero;
				a.tauntable = !hero;
				a.inUse = hero;
				a.enemyType = enemyType;
				a.heroType = heroType;
				a.isBoss = boss;
				a.sizeModifier = boss ? 1.4f : 1f;
				a.melee = !ranged && enemyType != enemyID.Dummy;
				a.canTargetEnemies = !(hero && ranged);
				a.canTargetAllies = hero && ranged;
				a.immobile = enemyType == enemyID.Dummy;
				a.baseSwingTimer = hero ? 1.2f : 1.8f;
				a.spawnSwingTimer = 0.5f;
				a.deathAction = DeathAction;
				a.autoAttacks = enemyType == enemyID.Dummy ? new int[0] : new[] { AutoAction };
				a.specials = hero ? new[] { FirstSpecial, FirstSpecial + 1, FirstSpecial + 2 } : enrages ? new[] { FirstSpecial, FirstSpecial + 1 } : adds.Length > 0 ? new[] { FirstSpecial } : new int[0];
				if (enrages) a.enrageAction = new Vector2(FirstSpecial + 1, 0.5f);
				string name = path.Substring(path.LastIndexOf('/') + 1);
				a.myPartyFramePortrait = Resources.Load<UnityEngine.Sprite>("Portraits/" + name);
				a.abilityIcons = new UnityEngine.Sprite[3];
				a.abilityIcons2 = new UnityEngine.Sprite[3];
				for (int i = 0; i < 3; i++) a.abilityIcons[i] = a.abilityIcons2[i] = Resources.Load<UnityEngine.Sprite>("AbilityIcons/" + name + (i + 1));
				a.statusAnimations = new global::Actor.StatusAnimation[4];
				string[] clips = { "stun", "stunShort", "stagger", "fear" };
				for (int i = 0; i < 4; i++) a.statusAnimations[i] = new global::Actor.StatusAnimation { whichStatusEffect = clips[i], spriteGroup = i == 3 ? 1 : 0, clip = clips[i], duration = 1f };
				a.wiggleRoot = SceneKit.Make("wiggleRoot", go.transform).transform;
				a.mySpriteGroups = new SpriteGroup[3];
				string[] groups = { "idle", "walk", "action" };
				for (int i = 0; i < 3; i++) a.mySpriteGroups[i] = Group(groups[i], a.wiggleRoot, name, hero);
				a.myShadowRend = SceneKit.Make<SpriteRenderer>("shadow", go.transform);
				a.myShadowRend.color = new Color(1f, 1f, 1f, 0.6875f);
				a.myShadow = a.myShadowRend.transform;
				string sound = hero && ranged ? "Sounds/Heal" : "Sounds/Hit";
				List<Action> actions = new List<Action>
				{
					new Action { steps = new[] { S(0.5f, StepType.end) } },
					ranged && hero ? Heal(sound) : ranged ? Shot(sound) : Strike(sound, false),
					Contact(),
					new Action { steps = hero ? new[] { S(0f, StepType.die) } : new[] { S(0f, StepType.die), S(1f, StepType.flicker), S(2f, StepType.despawn) } },
				};
				for (int i = 0; hero && i < 3; i++) actions.Add(ranged ? GroupHeal(sound) : Strike(sound, true));
				if (heroType == heroID.Cyrus)
				{
					a.myMinions = new[] { new global::Actor.MinionDef { minionPrefab = "Enemies/" + enemyID.CyrusMinion, pool = new global::Actor[3], powerRatio = 0.5f, healthRatio = 0.5f, maxMinions = 2 } };
					actions[FirstSpecial] = Minions(StepType.summonMinion, 0f);
					actions[FirstSpecial + 1] = Minions(StepType.forceActionOnMinions, AutoAction);
				}
				if (adds.Length > 0) actions.Add(CallAdds(adds, 1, new Vector2(3f, 5f), new Vector2(10f, 14f)));
				if (enrages) actions.Add(CallAdds(adds, 3, Vector2.zero, Vector2.zero));
				list.actionList = actions.ToArray();
			});
		}

		static SpriteGroup Group(string name, Transform parent, string art, bool hero)
		{
			SpriteGroup g = SceneKit.Make<SpriteGroup>(name, parent);
			g.myTransform = g.transform;
			g.myAnimator = g.gameObject.AddComponent<Animator>();
			g.sprites = new[] { SceneKit.Make<SpriteRenderer>("body", g.transform), SceneKit.Make<SpriteRenderer>("weapon", g.transform) };
			g.sprites[0].sprite = Resources.Load<UnityEngine.Sprite>("Actors/" + art);
			g.offsets = new[] { 0, 1 };
			g.weaponSprites = hero ? new[] { 1 } : new int[0];
			return g;
		}

		static Step S(float time, StepType type, float x = 0f, float y = 0f, float z = 0f, string text = "")
		{
			return new Step { stepTime = time, stepType = type, stepArgument = new Vector3(x, y, z), stringArgument = text };
		}

		static Action WithArt(Action action, string effect, int pool, string sound)
		{
			action.effectPrefabPaths = new[] { effect };
			action.myEffects = new[] { new ActionList.EffectGroup { effects = new global::Effect[pool] } };
			action.soundPrefabPath = sound;
			return action;
		}

		/// <summary>A melee hit; as a special it hits twice as hard and poisons (aura 20).</summary>
		static Action Strike(string sound, bool special)
		{
			Step hit = S(0.3f, StepType.dealAutoAttackDamage, special ? 2f : 1f, 0.5f, 0f, "melee");
			if (special) hit.subActions = new[] { new ActionList.SubAction { stepType = StepType.applyAuraToTarget, stepArgument = new Vector3(20f, -2.5f, 0f) } };
			Action action = new Action
			{
				special = special,
				requiresMelee = special,
				charges = special ? 1 : 0,
				maxCharges = special ? 1 : 0,
				cooldown = new Vector2(8f, 8f),
				steps = new[] { S(0f, StepType.playAnimation, 2f, 0f, 0f, "attack"), hit, S(0.3f, StepType.playEffectOnTarget, 0f, 0f, 0f, "melee"), S(0.3f, StepType.playSound, 0f, 0f, 0f, "melee"), S(0.6f, StepType.end) },
			};
			return WithArt(action, "Effects/Hit", 2, sound);
		}

		/// <summary>A projectile that runs the contact action on the target when it arrives.</summary>
		static Action Shot(string sound)
		{
			return WithArt(new Action { steps = new[] { S(0f, StepType.playAnimation, 2f, 0f, 0f, "attack"), S(0.3f, StepType.projectileEffect, 0f, 0.6f, ContactAction), S(0.3f, StepType.playSound), S(0.6f, StepType.end) } }, "Effects/Arrow", 2, sound);
		}

		/// <summary>Run inside another action (projectile contact), so it has no end step.</summary>
		static Action Contact()
		{
			return WithArt(new Action { steps = new[] { S(0f, StepType.dealAutoAttackDamage, 1f), S(0f, StepType.playEffectOnTarget) } }, "Effects/Hit", 1, string.Empty);
		}

		static Action Heal(string sound)
		{
			return WithArt(new Action { steps = new[] { S(0f, StepType.playAnimation, 2f, 0f, 0f, "cast"), S(0.3f, StepType.autoHeal, 1f), S(0.3f, StepType.playEffectOnTarget), S(0.3f, StepType.playSound), S(0.6f, StepType.end) } }, "Effects/Heal", 2, sound);
		}

		/// <summary>Heals every hero in reach and gives each Regeneration (aura 30, a heal over time).</summary>
		static Action GroupHeal(string sound)
		{
			Step heal = S(0.3f, StepType.groupHeal, 1.5f, 0f, 30f);
			heal.subActions = new[] { new ActionList.SubAction { stepType = StepType.applyAuraToTarget, stepArgument = new Vector3(30f, 0f, 0f) } };
			Action action = new Action
			{
				special = true,
				charges = 1,
				maxCharges = 1,
				cooldown = new Vector2(10f, 10f),
				steps = new[] { S(0f, StepType.playAnimation, 2f, 0f, 0f, "cast"), heal, S(0.3f, StepType.playSound), S(0.6f, StepType.end) },
			};
			return WithArt(action, "Effects/Heal", 4, sound);
		}

		/// <summary>
		/// An AI special: the boss calls each of its adds, times over, 3 units beside it. Its charge
		/// is ready a roll within initialCooldown after the boss spawns, then a roll within cooldown
		/// after each use. The enrage special has no cooldown: it is held until health first falls
		/// below the mark, and used only then.
		/// </summary>
		static Action CallAdds(enemyID[] adds, int times, Vector2 initialCooldown, Vector2 cooldown)
		{
			List<Step> steps = new List<Step> { S(0f, StepType.playAnimation, 2f, 0f, 0f, "cast") };
			for (int i = 0; i < times; i++)
				foreach (enemyID add in adds) steps.Add(S(0.3f, StepType.spawnEnemy, (float)add, 0f, 0f, "infront"));
			steps.Add(S(0.6f, StepType.end));
			return new Action { special = true, maxCharges = 1, cooldown = cooldown, initialCooldown = initialCooldown, steps = steps.ToArray() };
		}

		/// <summary>
		/// Cyrus's first two specials work his one minion pool (0): summonMinion raises a minion in
		/// front of him (spawn type y 0, no kill needed), and forceActionOnMinions makes every living
		/// one start action y.
		/// </summary>
		static Action Minions(StepType type, float y)
		{
			return new Action
			{
				special = true,
				charges = 1,
				maxCharges = 1,
				cooldown = new Vector2(8f, 8f),
				steps = new[] { S(0f, StepType.playAnimation, 2f, 0f, 0f, "cast"), S(0.3f, type, 0f, y), S(0.6f, StepType.end) },
			};
		}

		static void Map(string path)
		{
			StandIn.Assets.Prefab(path, go =>
			{
				go.tag = "Map";
				go.AddComponent<PhotonView>();
				Background b = go.AddComponent<Background>();
				b.rends = new[] { SceneKit.Make<SpriteRenderer>("back", go.transform), SceneKit.Make<SpriteRenderer>("front", go.transform) };
				b.rends[0].sprite = Resources.Load<UnityEngine.Sprite>(path);
				b.foreground = b.rends[1].transform;
			});
		}

		/// <summary>The health bar every actor spawns; its "health" text stands in for the bar drawn on screen.</summary>
		static GameObject Healthbar()
		{
			return StandIn.Assets.Prefab("Healthbar", go =>
			{
				global::Healthbar bar = go.AddComponent<global::Healthbar>();
				bar.myTransform = go.transform;
				bar.myAnimator = go.AddComponent<Animator>();
				bar.frame = SceneKit.Make<SpriteRenderer>("frame", go.transform);
				bar.underBar = SceneKit.Make<SpriteRenderer>("underBar", go.transform);
				bar.mainBar = SceneKit.Make<SpriteRenderer>("mainBar", go.transform);
				bar.underBarTran = bar.underBar.transform;
				bar.mainBarTran = bar.mainBar.transform;
				bar.redBar = bar.mainBar.sprite = Resources.Load<UnityEngine.Sprite>("UI/redBar");
				bar.blueBar = Resources.Load<UnityEngine.Sprite>("UI/blueBar");
				bar.yellowBar = Resources.Load<UnityEngine.Sprite>("UI/yellowBar");
				SceneKit.Make<TextMesh>("health", go.transform, new Vector3(0f, 0.3f, 0f));
			});
		}

		static void TutorialPrefabs()
		{
			StandIn.Assets.Prefab("Tutorial/TutorialDialog", go =>
			{
				TutorialDialog d = go.AddComponent<TutorialDialog>();
				d.myTransform = go.transform;
				d.scaler = SceneKit.Make("scaler", go.transform).transform;
				d.descriptionBody = SceneKit.Make<TextMesh>("tutorialText", d.scaler, new Vector3(-4f, 0f, 0f));
				d.descriptionBodyRend = d.descriptionBody.GetComponent<MeshRenderer>();
				d.edge = SceneKit.Make("edge", d.scaler, new Vector3(4f, 0f, 0f)).transform;
				d.showPosition = BattleScene.OnScreen(0.5f, 0.8f);
				d.hidePosition = BattleScene.OnScreen(0.5f, 1.6f);
				go.transform.localPosition = d.hidePosition;
			});
			// A circle drawn on the ground: its collider is on the ground layer, so dragging a hero
			// onto "TutorialCircle" orders a move to it.
			StandIn.Assets.Prefab("Effects/TutorialCircle", go =>
			{
				global::Effect e = go.AddComponent<global::Effect>();
				e.myTransform = go.transform;
				e.lifeSpan = -1f;
				SceneKit.Button("TutorialCircle", BattleScene.GroundLayer, new Vector3(0f, 0.02f, 0f), go.transform, 1.2f).GetComponent<BoxCollider>().size = new Vector3(1.2f, 0.04f, 1.2f);
			});
			StandIn.Assets.Prefab("Tutorial/Finger", go =>
			{
				Finger f = go.AddComponent<Finger>();
				f.myTransform = go.transform;
				f.myAnimator = go.AddComponent<Animator>();
				SceneKit.Make<SpriteRenderer>("finger", go.transform).sprite = Resources.Load<UnityEngine.Sprite>("Tutorial/finger");
			});
		}
	}
}
