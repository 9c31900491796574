/*
 * Builds the main menu in code. Build registers two tutorial prefabs, then makes the camera, a
 * catch-all background collider, and MainMenu with one layer mask per kind of input. It creates 32
 * UISliders and two price sliders, all at the origin, and hangs each panel's buttons, text and
 * icons under the slider that moves it, named by index through s. BuildMap adds the quest map, and
 * SceneKit.Wire fills every reference still unset. Only then are hidden sliders moved down,
 * carrying their children off screen; Text and Button place children in world space, so this step
 * must come after all placing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The main menu: an orthographic camera (the map and party drags project screen points at
	/// depth 0), MainMenu with its 32 UISliders, each panel's buttons and icons under the slider that
	/// shows it (a hidden panel is off screen), the quest map with 22 pins and the tutorial prefabs.
	/// </summary>
	public static class MainMenuScene
	{
		/// <summary>
		/// Each kind of input gets its own layer, so a cast through one mask meets only that kind's
		/// colliders; NoMask (31) is in none of the masks built here.
		/// </summary>
		public const int UILayer = 5, ItemLayer = 8, MerchantLayer = 9, StatWindowLayer = 10, StatLayer = 11, SwipeLayer = 12, CycleLayer = 13, QuestLayer = 14, NoMask = 31;
		/// <summary>How far below its place a hidden panel waits: off screen.</summary>
		static readonly Vector3 hidden = new Vector3(0f, -20f, 0f);

		public static void Build()
		{
			RegisterPrefabs();
			// At z -10 facing the panels; an orthographic size of 5 shows 10 units of height.
			Camera cam = SceneKit.Make<Camera>("Main Camera", null, new Vector3(0f, 0f, -10f));
			cam.orthographic = true;
			cam.orthographicSize = 5f;
			cam.tag = "MainCamera";
			// A tap on nothing the menu tests (for stepping through dialogs).
			GameObject background = SceneKit.Button("Background", NoMask, new Vector3(0f, 0f, 20f));
			background.GetComponent<BoxCollider>().size = new Vector3(17f, 9.6f, 0.2f);

			GameObject root = SceneKit.Make("MainMenu");
			root.AddComponent<PhotonView>().viewID = 1;
			MainMenu m = root.AddComponent<MainMenu>();
			m.cameraLens = cam;
			m.layerMask = SceneKit.Mask(UILayer);
			m.itemMask = SceneKit.Mask(ItemLayer);
			m.merchantMask = SceneKit.Mask(MerchantLayer);
			m.statWindowMask = SceneKit.Mask(StatWindowLayer);
			m.statSelectMask = SceneKit.Mask(StatLayer);
			m.partySwipeMask = SceneKit.Mask(SwipeLayer);
			m.cycleMask = SceneKit.Mask(CycleLayer);
			m.questMask = SceneKit.Mask(QuestLayer);
			// -1 marks that nothing is grabbed or selected.
			m.grabbedGear = m.grabbedInv = m.grabbedShop = m.selectedGearSlot = m.selectedBagSlot = m.selectedActive = m.selectedPassive = -1;

			// Shown at arrival: the main buttons, the top currency bar and the local party frame.
			m.UISliders = new UISlider[32];
			// These six start shown; slider 27 carries only the first party frame.
			foreach (int i in new[] { 0, 1, 2, 3, 11, 27 }) m.UISliders[i] = Slider("UISlider" + i, Vector3.zero, true);
			// Fills every slot the line above left empty, so all 32 exist before s is read.
			for (int i = 0; i < m.UISliders.Length; i++) if (m.UISliders[i] == null) m.UISliders[i] = Slider("UISlider" + i, Vector3.zero, false);
			m.priceDisplay = Slider("priceDisplay", Vector3.zero, false);
			m.legendaryPriceDisplay = Slider("legendaryPriceDisplay", Vector3.zero, false);
			// s[i] is slider i's transform; the panels below name their slider only by this index.
			Transform[] s = System.Array.ConvertAll(m.UISliders, u => u.transform);

			// Main screen: hero slots (always there), bottom buttons, party frames, notice.
			m.heroSlotPositions = new Transform[4];
			// With no parent, the hero slots never move with a slider.
			for (int i = 0; i < 4; i++) m.heroSlotPositions[i] = SceneKit.Button("heroslot" + (i + 1), UILayer, new Vector3(-7.6f + 1.4f * i, 4.2f, 0f), null, 1.2f).transform;
			// The button's collider object also carries the sprite kept as multiButton.
			m.multiButton = SceneKit.Button("buttonMulti", UILayer, new Vector3(-2.5f, -4.2f, 0f), s[0], 1.2f).AddComponent<SpriteRenderer>();
			SceneKit.Button("buttonExit", UILayer, new Vector3(-7.5f, -4.2f, 0f), s[1], 1.2f);
			SceneKit.Button("buttonBattle", UILayer, new Vector3(5.5f, -4.2f, 0f), s[2], 1.4f);
			SceneKit.Button("buttonSkill", UILayer, new Vector3(1.5f, -4.2f, 0f), s[3], 1.2f);
			m.goldReadout = Text("goldReadout", s[11], new Vector3(0f, 4.7f, 0f));
			m.crystalReadout = Text("crystalReadout", s[11], new Vector3(2f, 4.7f, 0f));
			m.skillReadout = Text("skillReadout", s[11], new Vector3(4f, 4.7f, 0f));
			m.noticeText = Text("noticeText", s[26], new Vector3(-1f, 2.5f, 0f));
			m.partyDisplays = new MainMenu.PartyDisplay[4];
			for (int i = 0; i < 4; i++)
			{
				MainMenu.PartyDisplay d = m.partyDisplays[i] = new MainMenu.PartyDisplay();
				// Frame i hangs under slider 27 + i, stepping down 1.2 each: y 2.4, 1.2, 0, -1.2.
				d.gameObject = SceneKit.Make("partyFrame" + i, s[27 + i], new Vector3(5.5f, 2.4f - 1.2f * i, 0f));
				d.playerName = Text("partyName" + i, d.gameObject.transform, Vector3.zero);
				d.playerLevel = Text("partyLevel" + i, d.gameObject.transform, new Vector3(0f, -0.4f, 0f));
				d.readyMark = SceneKit.Make<SpriteRenderer>("readyMark" + i, d.gameObject.transform);
				d.portraits = new SpriteRenderer[4];
				for (int p = 0; p < 4; p++) d.portraits[p] = SceneKit.Make<SpriteRenderer>("portrait" + i + "_" + p, d.gameObject.transform);
			}

			// Submenu tabs and the way back.
			string[] tabs = { "equipbutton", "talentsbutton", "shopbutton", "enchantbutton" };
			// Four tabs 1.6 apart from x -1 (-1, 0.6, 2.2, 3.8), all under slider 8.
			for (int i = 0; i < tabs.Length; i++) SceneKit.Button(tabs[i], UILayer, new Vector3(-1f + 1.6f * i, 3.2f, 0f), s[8], 1.2f);
			SceneKit.Button("backToMain", UILayer, new Vector3(7.6f, 4.2f, 0f), s[12], 1.2f);

			// Description panel.
			m.descriptionTitle = Text("descriptionTitle", s[4], new Vector3(-3f, -2.3f, 0f));
			m.heroClassDisplay = Text("heroClassDisplay", s[4], new Vector3(-3f, -2.7f, 0f));
			m.cooldownDisplay = Text("cooldownDisplay", s[4], new Vector3(2f, -2.3f, 0f));
			m.descriptionBody = Text("descriptionBody", s[4], new Vector3(-3f, -3.1f, 0f));
			// Sits exactly where descriptionBody does.
			m.trinketDetailsField = Text("trinketDetails", s[4], new Vector3(-3f, -3.1f, 0f));
			m.enchantLevelText = Text("enchantLevel", s[4], new Vector3(0f, -2.3f, 0f));
			m.enchantLevel = m.enchantLevelText.transform;
			// The price texts hang under their own sliders, not under a UISlider from the array.
			m.priceDisplayText = Text("price", m.priceDisplay.transform, new Vector3(4f, -2.3f, 0f));
			m.priceCenterPoint = m.priceDisplayText.transform;
			m.legendaryPriceText = new[] { Text("legendarySkillPrice", m.legendaryPriceDisplay.transform, new Vector3(5f, -2.3f, 0f)), Text("legendaryCrystalPrice", m.legendaryPriceDisplay.transform, new Vector3(6f, -2.3f, 0f)) };

			// Stats panel: a window to scroll and 16 stat rows to tap.
			GameObject window = SceneKit.Button("statWindow", StatWindowLayer, new Vector3(-7.3f, 0.3f, 0.5f), s[5]);
			window.GetComponent<BoxCollider>().size = new Vector3(2.6f, 5.4f, 0.2f);
			m.statSlider = SceneKit.Make("statSlider", s[5]).transform;
			m.statPanelTop = SceneKit.Make("statPanelTop", s[5], new Vector3(-7.3f, 2.8f, 0f)).transform;
			m.statPanelBottom = SceneKit.Make("statPanelBottom", s[5], new Vector3(-7.3f, -2.3f, 0f)).transform;
			m.statSlots = new MainMenu.StatSlot[16];
			for (int i = 0; i < m.statSlots.Length; i++)
			{
				// Rows hang under statSlider and step down 0.51 from y 2.5, so row 15 sits at y
				// -5.15, below statPanelBottom's -2.3.
				Transform row = SceneKit.Button("stat" + i, StatLayer, new Vector3(-7.3f, 2.5f - 0.51f * i, 0f), m.statSlider, 0.5f).transform;
				m.statSlots[i] = new MainMenu.StatSlot { myTransform = row, whichStat = -1, myText = Text("statText" + i, row, new Vector3(0.3f, 0f, 0f)) };
				m.statSlots[i].myTextRend = m.statSlots[i].myText.GetComponent<MeshRenderer>();
			}

			// Gear, the hero on show and the inventory.
			m.gearIcons = Icons("Gear", 4, s[6], i => new Vector3(-4.5f, 2f - 1.1f * i, 0f));
			m.heroName = Text("heroName", s[6], new Vector3(-2.8f, 2.6f, 0f));
			Transform stage = SceneKit.Make("heroStage", s[6], new Vector3(-2.2f, 0f, 0f)).transform;
			m.heroSprites = new Transform[12];
			for (int i = 0; i < m.heroSprites.Length; i++)
			{
				// Under a stage at x -2.2, each group starts 20 units up, above the camera's view.
				SpriteGroup g = SceneKit.Make<SpriteGroup>("heroSprite" + i, stage, new Vector3(0f, 20f, 0f));
				// Sprite 0 is the weapon and sprite 1 the handle, as weaponSprites and
				// handleSprites index them.
				g.sprites = new[] { SceneKit.Make<SpriteRenderer>("weapon", g.transform), SceneKit.Make<SpriteRenderer>("handle", g.transform) };
				g.weaponSprites = new[] { 0 };
				g.handleSprites = new[] { 1 };
				SceneKit.Wire(g);
				m.heroSprites[i] = g.transform;
			}
			// Five to a row: icon 7 is column 2, row 1, at (3.8, 0.9).
			m.inventoryIcons = Icons("Bag", 20, s[7], i => new Vector3(1.6f + 1.1f * (i % 5), 2f - 1.1f * (i / 5), 0f));

			// Merchant: 15 icons over the window that buys what is dropped on it.
			m.merchantIcons = Icons("Merchant", 15, s[9], i => new Vector3(-7.6f + 1.1f * (i % 5), 2f - 1.1f * (i / 5), 0f));
			// Sized to cover the merchant icons, which span x -7.6 to -3.2 and y -0.2 to 2: the
			// box runs x -8.3 to -2.5 and y -0.9 to 2.7.
			GameObject shop = SceneKit.Button("merchantWindow", MerchantLayer, new Vector3(-5.4f, 0.9f, 0f), s[9]);
			shop.GetComponent<BoxCollider>().size = new Vector3(5.8f, 3.6f, 0.2f);

			// Upgrade panel.
			m.upgradeButton = SceneKit.Button("upgradeButton", UILayer, new Vector3(-2.5f, -3.2f, 0f), s[13], 1.2f).AddComponent<SpriteRenderer>();
			// The upgrade button starts with its sprite off, as does the crystals warning below.
			m.upgradeButton.enabled = false;
			m.upgradeTitle = Text("upgradeTitle", s[13], new Vector3(-4f, -1.9f, 0f));
			// enchantTextWidth takes upgradeTitle's renderer.
			m.enchantTextWidth = m.upgradeTitle.GetComponent<MeshRenderer>();
			m.upgradePrice = Text("upgradePrice", s[13], new Vector3(-2f, -2.4f, 0f));
			m.upgradePriceWidth = m.upgradePrice.GetComponent<MeshRenderer>();
			TextMesh broke = Text("notEnoughCrystals", s[13], new Vector3(-4f, -2.4f, 0f));
			// Set once here; the renderer then starts disabled.
			broke.text = "Not enough crystals";
			m.notEnoughCrystals = broke.GetComponent<MeshRenderer>();
			m.notEnoughCrystals.enabled = false;

			// Talents: three active skills, twenty passives and the buttons that buy them.
			m.activeSkillIcons = Icons("Active", 3, s[16], i => new Vector3(-4.5f, 2f - 1.1f * i, 0f));
			m.talentIcons = Icons("Talent", 20, s[16], i => new Vector3(1.6f + 1.1f * (i % 5), 2f - 1.1f * (i / 5), 0f));
			SceneKit.Button("learnactive", UILayer, new Vector3(-2.8f, 1f, 0f), s[18]);
			m.skillPriceText = Text("skillPrice", s[19], new Vector3(-3.2f, 0.2f, 0f));
			SceneKit.Button("learnPassive", UILayer, new Vector3(7.4f, 0.6f, 0f), s[20]);
			SceneKit.Button("unlearnPassive", UILayer, new Vector3(7.4f, -0.7f, 0f), s[21]);

			// Party select: the hero carousel, its arrows and the buttons under it.
			m.partySlider = SceneKit.Make("partySlider", s[22]).transform;
			m.heroSelectSprites = new Transform[12];
			// Twelve portraits 2.3 apart along partySlider, from x 0 to x 25.3.
			for (int i = 0; i < m.heroSelectSprites.Length; i++) m.heroSelectSprites[i] = SceneKit.Make<SpriteRenderer>("heroSelect" + i, m.partySlider, new Vector3(2.3f * i, 0f, 0f)).transform;
			// At z 0.5, behind the arrow and select buttons at z 0.
			GameObject swipe = SceneKit.Button("partySwipe", SwipeLayer, new Vector3(0f, 1f, 0.5f), s[22]);
			swipe.GetComponent<BoxCollider>().size = new Vector3(8f, 2.4f, 0.2f);
			SceneKit.Button("CycleLeft", CycleLayer, new Vector3(-5f, 1f, 0f), s[22]);
			SceneKit.Button("CycleRight", CycleLayer, new Vector3(5f, 1f, 0f), s[22]);
			SceneKit.Button("selectButton", UILayer, new Vector3(3f, -1.3f, 0f), s[23]);
			SceneKit.Button("removeButton", UILayer, new Vector3(5f, -1.3f, 0f), s[24]);
			SceneKit.Button("hireButton", UILayer, new Vector3(7f, -1.3f, 0f), s[25]);

			// Error line and the map.
			m.errorText = Text("errorText", null, new Vector3(-4f, 0f, -1f));
			m.errorTextRenderer = m.errorText.GetComponent<MeshRenderer>();
			m.errorTextRenderer.enabled = false;
			BuildMap(m);

			m.fightLogoEffect = SceneKit.Make<Effect>("fightLogo");
			m.fightLogoEffect.lifeSpan = 1.5f;
			m.descriptionTitleRend = m.descriptionTitle.GetComponent<MeshRenderer>();
			m.descriptionBodyRend = m.descriptionBody.GetComponent<MeshRenderer>();
			m.skillPriceWidth = m.skillPriceText.GetComponent<MeshRenderer>();
			m.priceEdges = m.priceDisplayText.GetComponent<MeshRenderer>();
			// Sized to match the gear, bag and merchant icon counts: 4, 20 and 15.
			m.gearSpriteNames = new string[4];
			m.inventorySpriteNames = new string[20];
			m.merchantSpriteNames = new string[15];
			// An empty array, not null, and absent from the sizes below, so Wire leaves it empty.
			m.snapToLeft = new Transform[0];

			// Fills every reference still unset and leaves DB null; a size applies only where the
			// array is null or empty, so arrays filled above keep their lengths.
			SceneKit.Wire(m, new Dictionary<string, int>
			{
				{ "questIcons", 7 }, { "currencyReadouts", 3 }, { "portraitGreyout", 4 }, { "conArrows", 8 }, { "merchantArrows", 2 },
				{ "descriptionIcons", 16 }, { "statDefinitions", 17 }, { "arrowRends", 4 }, { "gearBorders", 4 }, { "chaserLightsRend", 5 },
				{ "inventoryIconsRed", 20 }, { "inventoryBorders", 20 }, { "subMenuLights", 4 }, { "snapToRight", 1 }, { "mainButtonFlashers", 5 },
				{ "portraits", 12 }, { "audioClips", 9 }, { "merchantIconsRed", 15 }, { "merchantBorders", 15 }, { "activeBlackout", 2 },
				{ "talentBlackout", 20 }, { "underGlowSprites", 2 }, { "readySprites", 3 }, { "multiButtons", 2 },
			}, "DB");
			// Seventeen names, one for each of the 17 statDefinitions sized above.
			string[] stats = { "Power", "Armor", "Health", "Deflection", "Crit", "Crit Power", "Haste", "Skill Haste", "Regen", "Healing", "Rewind", "Life Drain", "Move Speed", "Knowledge", "Wealth", "Skill Power", "Cooldown" };
			// Each description is the name with a full stop, as in "Crit."
			for (int i = 0; i < stats.Length; i++) { m.statDefinitions[i].name = stats[i]; m.statDefinitions[i].description = stats[i] + "."; }
			// draggedIcon exists only once Wire has made it.
			m.draggedIconRend = m.draggedIcon.gameObject.AddComponent<SpriteRenderer>();
			// The map waits 100 units down until opened.
			m.mapGroup.position = new Vector3(0f, -100f, 0f);
			// Panels are laid out in place, then the hidden ones wait off screen.
			foreach (UISlider u in m.UISliders) if (!u.show) u.myTransform.localPosition = u.hidePosition;
			// The two price sliders always start hidden.
			m.priceDisplay.myTransform.localPosition = m.priceDisplay.hidePosition;
			m.legendaryPriceDisplay.myTransform.localPosition = m.legendaryPriceDisplay.hidePosition;
		}

		/// <summary>
		/// The map: pins on a slider under the group that opens at y 0, close enough that every pin
		/// stays on screen whichever one the map centres; each pin's collider two levels under its QuestPin.
		/// </summary>
		static void BuildMap(MainMenu m)
		{
			m.mapGroup = SceneKit.Make("mapGroup").transform;
			m.mapSlider = SceneKit.Make("mapSlider", m.mapGroup).transform;
			// The bounds sit at opposite corners of the map group, (-12, 12) and (12, -12).
			m.mapTopBounds = SceneKit.Make("mapTopBounds", m.mapGroup, new Vector3(-12f, 12f, 0f)).transform;
			m.mapBottomBounds = SceneKit.Make("mapBottomBounds", m.mapGroup, new Vector3(12f, -12f, 0f)).transform;
			m.levelPlaqueText = Text("levelPlaque", null, Vector3.zero);
			m.rewardPlaqueText = Text("rewardPlaque", null, Vector3.zero);
			m.rewardPlaqueTextTop = Text("rewardPlaqueTop", null, Vector3.zero);
			m.levelPlaqueTextBounds = m.levelPlaqueText.GetComponent<MeshRenderer>();
			m.rewardPlaqueTextBounds = m.rewardPlaqueText.GetComponent<MeshRenderer>();
			m.plaqueRoot = SceneKit.Make("plaqueRoot", null, new Vector3(0f, -100f, 0f)).transform;
			// Text set a world position of zero, and SetParent with worldPositionStays false keeps
			// that as local, so all three plaques sit at plaqueRoot's origin, 100 units down.
			foreach (TextMesh t in new[] { m.levelPlaqueText, m.rewardPlaqueText, m.rewardPlaqueTextTop }) t.transform.SetParent(m.plaqueRoot, false);
			m.questPins = new QuestPin[22];
			for (int i = 0; i < m.questPins.Length; i++)
			{
				// Six pins to a row: pin 21 is column 3, row 3, at (0.8, -1.95) on the slider, and
				// every pin sits at z 4.454.
				QuestPin pin = SceneKit.Make<QuestPin>("QuestPin" + i, m.mapSlider, new Vector3(-4f + 1.6f * (i % 6), 1.95f - 1.3f * (i / 6), 4.454f));
				pin.myTransform = pin.transform;
				pin.mySpriteGroup = SceneKit.Make<SpriteGroup>("Art" + i, pin.transform);
				// One sprite slot for the pin's art.
				SceneKit.Wire(pin.mySpriteGroup, new Dictionary<string, int> { { "sprites", 1 } });
				// Placed at the pin's world position but parented to the art, which puts the
				// collider two levels under the QuestPin.
				SceneKit.Button("Pin" + i, QuestLayer, pin.transform.position, pin.mySpriteGroup.transform, 1.2f);
				pin.levelReadout = Text("pinLevel" + i, pin.transform, Vector3.zero);
				pin.levelReadoutRend = pin.levelReadout.GetComponent<MeshRenderer>();
				SceneKit.Wire(pin, new Dictionary<string, int> { { "renderersToConvert", 1 }, { "bossSet", 1 }, { "arenaSet", 1 } });
				// Wire made both icons; each pin starts with them hidden.
				pin.skullIcon.enabled = pin.arenaIcon.enabled = false;
				m.questPins[i] = pin;
			}
		}

		static UISlider Slider(string name, Vector3 show, bool shown)
		{
			// With no parent, the show position is also the world position, and hidePosition lies
			// 20 below it: (0, -20, 0) for every slider here.
			UISlider s = SceneKit.Make<UISlider>(name, null, show);
			s.myTransform = s.transform;
			s.show = shown;
			s.showPosition = s.showPosition2 = show;
			s.hidePosition = show + hidden;
			return s;
		}

		static TextMesh Text(string name, Transform parent, Vector3 position)
		{
			TextMesh t = SceneKit.Make<TextMesh>(name, parent);
			// The world position is set after parenting, so a child of a slider still at the
			// origin gets the same value as its local offset.
			t.transform.position = position;
			return t;
		}

		/// <summary>Item or skill icons: each a sprite with a collider on the item layer, named NameN.</summary>
		static SpriteRenderer[] Icons(string name, int count, Transform parent, System.Func<int, Vector3> at)
		{
			SpriteRenderer[] icons = new SpriteRenderer[count];
			// Each icon is its collider object on ItemLayer, with a SpriteRenderer added.
			for (int i = 0; i < count; i++) icons[i] = SceneKit.Button(name + i, ItemLayer, at(i), parent).AddComponent<SpriteRenderer>();
			return icons;
		}

		/// <summary>The tutorial dialog and finger that MainMenu loads, registered once.</summary>
		static void RegisterPrefabs()
		{
			// Checked first so a second Build does not register the same path again.
			if (!StandIn.Assets.Has("Tutorial/TutorialDialog2"))
				StandIn.Assets.Prefab("Tutorial/TutorialDialog2", go =>
				{
					TutorialDialog d = go.AddComponent<TutorialDialog>();
					// The root serves as both myTransform and scaler.
					d.myTransform = d.scaler = go.transform;
					d.showPosition = new Vector3(0f, -3.8f, -2f);
					// The prefab starts at its hide position, 20 units below view, and shows at y
					// -3.8.
					d.hidePosition = go.transform.localPosition = new Vector3(0f, -20f, -2f);
					// Text at x -6 and the edge at x 6 mark the dialog's two ends.
					d.descriptionBody = SceneKit.Make<TextMesh>("dialogText", go.transform, new Vector3(-6f, 0f, 0f));
					d.descriptionBodyRend = d.descriptionBody.GetComponent<MeshRenderer>();
					d.edge = SceneKit.Make("edge", go.transform, new Vector3(6f, 0f, 0f)).transform;
				});
			if (!StandIn.Assets.Has("Tutorial/Finger2"))
				StandIn.Assets.Prefab("Tutorial/Finger2", go =>
				{
					Finger f = go.AddComponent<Finger>();
					f.myTransform = go.transform;
					f.myAnimator = go.AddComponent<Animator>();
				});
		}
	}
}
