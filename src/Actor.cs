/*
 * Runs one networked combatant in a Photon-synchronised Unity scene. Awake finds the scene objects
 * named MOTHERBRAIN and DATABASE, creates one aura slot per database aura, detaches the shadow and
 * spawns a health bar. On the owning client, Initialize marks the actor controllable and
 * broadcasts InitializeRPC to every client. That RPC parses the stat and talent strings, swaps in
 * weapon sprites and instantiates each action's sounds and effects with talent modifiers applied.
 * Every frame, Update recomputes move speed, runs automation once the match has started, corrects
 * position on copies this client does not control, animates and clamps the actor to the arena
 * borders. Speed, haste and targeting read fixed slots of the shared auras array by index.
 */
using System.Globalization;
using UnityEngine;


public partial class Actor : Photon.MonoBehaviour {
	

	/// <summary>
	/// For heroes, InitializeRPC overwrites this with entry 20 of the talent string.
	/// </summary>
	public int coreSkillsAvailable = 1;
	public float healthBarHeight = 2f;
	public Sprite myPartyFramePortrait;
	public float sizeModifier = 1f;
	public float parentedEffectSize = 1f;
	public float slideMultiplier = 1f;
	/// <summary>
	/// Filled by findHealthLinks, which matches each entry's enemyType against the scene's actor
	/// list.
	/// </summary>
	public HealthLinkDef[] healthLinks;
	/// <summary>
	/// Read by handleAuraLinks, which binds each entry to the first actor carrying the named aura.
	/// </summary>
	public AuraLinkDef[] actorAuraLinks;
	public Sprite[] abilityIcons;
	public Sprite[] abilityIcons2;
	/// <summary>
	/// calculateHaste applies this cap only when isHero or isHeroMinion is set.
	/// </summary>
	public float hasteCap = 1.25f;
	public MinionDef[] myMinions;
	public int activeIconSet = 0;
	public bool inUse = false;
	public bool dead = false;
	public enemyID enemyType;
	public heroID heroType;
	public bool AI = false;
	public bool tauntable;
	public bool blackSpawn = false;
	/// <summary>
	/// Holds one entry per aura in the database, indexed by aura number and allocated in Awake, so
	/// fixed indexes such as 68 depend on the database's aura count.
	/// </summary>
	public AuraApplication[] auras;
	/// <summary>
	/// Sized from the talent string in InitializeRPC and left unassigned when that string is empty.
	/// </summary>
	bool[] myTalents;
	public MotherBrain motherBrain;
	Database DB;
	public Healthbar myHealthBar;
	public float spawnSwingTimer = 0f;
	public int[] autoAttacks;
	public int[] specials;
	public float baseMoveSpeed = 4f;
	public float fearMoveSpeed = 4f;
	public Vector2 enrageAction;
	bool enrageActionTriggered = false;
	public int deathAction;
	public StatusAnimation[] statusAnimations;
	/// <summary>
	/// Counts down at the current haste rate in advanceSwingTimer; a queued target is applied
	/// during autoAction only once this reaches zero.
	/// </summary>
	float swingTimer = 0f;
	public float baseSwingTimer = 1.8f;
	public Vector3 currentVector = Vector3.zero;
	/// <summary>
	/// Recomputed every frame by calculateMoveSpeed, so values set elsewhere last at most one
	/// frame.
	/// </summary>
	float moveSpeed = 4f;
	public float threatModifier = 1f;
	public int constantAction = -1;
	public int victoryAction = -1;
	public float constantActionTimer = 3f;
	public float constantActionDelay = 3f;
	/// <summary>
	/// clampPosition waits until this has counted down to zero before snapping the actor to the
	/// borders.
	/// </summary>
	float clampDelay = 4f;
	public ActionList actionList;
	public ActorState myState;
	public Vector3 targetLocation = Vector3.zero;
	public Actor myTarget;
	public bool canTargetEnemies = true;
	public bool canTargetAllies;
	public int currentAction = -1;
	public int currentActionStep = -1;
	public bool silenceDisablesAutos = false;
	public bool immuneToCC = false;
	public bool isBoss = false;
	public bool isHeroMinion = false;
	public bool movesRandomly = false;
	public bool alwaysPreferBack = false;
	public bool immobile = false;
	public bool doesNotFlip = false;
	float frictionConstant = 10f;
	public bool isHero = true;
	public bool melee = true;
	public float meleeToggleRange = -1f;
	public int myPlayerID;
	Vector3 savedPoint = Vector3.zero;
	public Transform myTransform;
	public bool controllable = false;
	float silhouetteFade = 1f;
	/// <summary>
	/// -1 means no charge; any other value makes calculateMoveSpeed use a fixed 6x multiplier.
	/// </summary>
	public int chargeAction = -1;
	int activeSpriteGroup = 0;
	float blinkCounter = 0f;
	public SpriteGroup[] mySpriteGroups;
	public float health;
	public StatPack stats;
	public itemID mainhand;
	public int level;
	public int xp = 0;
	Vector3 leapVector = new Vector3 (-1f, -1f, -1f);
	int defaultLayer;
	float offsetCheckTimer = 0.2f;
	float shadowOffsetSpecial;
	float flickerTimer = 0f;
	float regenTimer = 0f;
	public bool isCCd;
	public Transform wiggleRoot;
	public Color targetColor = new Color(0.25f, 0.25f, 0.25f, 1f);
	public Color actualColor = new Color(0.25f, 0.25f, 0.25f, 1f);
	public float colorSpeed = 4f;
	public Vector3 slideVector;
	public Vector3 wiggleVector;
	/// <summary>
	/// The vector (-100, -100, -100) means no move is queued; handleQueuedCommands compares against
	/// it and resets to it after issuing the move.
	/// </summary>
	Vector3 queuedMoveCommand = new Vector3(-100f, -100f, -100f);

	bool flicker;
	public float currentActionTime;
	public Vector3[] randomPoints;
	int currentRandomPoint;
	Vector3 syncPosition = Vector3.zero;
	Vector3 syncVector = Vector3.zero;
	SpriteGroup silhouetteSpriteGroup;
	/// <summary>
	/// While this is above zero, copies this client does not control skip positionCorrection.
	/// </summary>
	float suppressPositionSync = 0f;
	int totalTargetsHit = 0;
	int totalMinionSac = 0;
	float leapTime = 0f;
	float storedDamage = 0f;
	bool freshKill = false;
	public PermanentAura permanentAura = PermanentAura.none;
	Actor cachedTarget;
	float counterCooldown = 0f;
	public Actor queuedTarget;
	public int queuedSpecial = -1;
	public Transform myShadow;
	public Transform myShadowSpecial;
	public SpriteRenderer myShadowRend;
	Vector3 shadowOffset;
	bool shadowFade;
	float defaultShadowAlpha = 0.6875f;
	public Vector3 meleeOffset;

	float timeSinceStateSync = 0f;
	float colorFlashTimer = 0f;

	public bool activePull;

	public float suppressTime;

	public float dimBackground;

	public bool turnBlack;

	public bool endingSequence;

	/// <summary>
	/// Picks one of three cases in priority order: charging, then aura 19, then an additive
	/// multiplier built from stats and auras. For example, with stats.moveSpeed 0.1, haste 0.2 and
	/// aura 23 at magnitude 0.5, the multiplier is 1 + 0.1 + 0.2 - 0.5 = 0.8, so a base of 4 gives
	/// 3.2.
	/// </summary>
	void calculateMoveSpeed(){
		float speedMultiplier = 1f;
		if(chargeAction != -1){
			speedMultiplier = 6f;
			moveSpeed = baseMoveSpeed * speedMultiplier;
			mySpriteGroups[1].setSpeed (3f);
		} else if(auras[19].stacks > 0) {
			moveSpeed = fearMoveSpeed;
		} else {
			speedMultiplier += stats.moveSpeed;
			speedMultiplier += stats.haste;
			if(auras[23].stacks > 0) {
				speedMultiplier -= auras[23].magnitude;
			}
			if(auras[53].stacks > 0) {
				speedMultiplier -= auras[53].magnitude;
			}
			if(auras[28].stacks > 0) {
				speedMultiplier -= auras[28].magnitude;
			}
			if(auras[61].stacks > 0) {
				// This aura scales with its stacks: magnitude 0.1 at 3 stacks subtracts 0.3.
				speedMultiplier -= auras[61].magnitude * auras[61].stacks;
			}
			if(auras[45].stacks > 0) {
				speedMultiplier -= auras[45].magnitude;
			}
			if(auras[46].stacks > 0) {
				speedMultiplier -= auras[46].magnitude;
			}
			if(auras[39].stacks > 0) {
				speedMultiplier += auras[39].magnitude;
			}
			if(auras[59].stacks > 0) {
				speedMultiplier += auras[59].magnitude;
			}
			if(auras[65].stacks > 0) {
				speedMultiplier += auras[65].magnitude;
			}
			if(auras[41].stacks > 0) {
				// Auras 41, 67 and 63 add fixed amounts here, whatever their magnitude.
				speedMultiplier += 0.5f;
			}
			if(auras[67].stacks > 0) {
				speedMultiplier += 0.75f;
			}
			if(auras[17].stacks > 0) {
				speedMultiplier += auras[17].magnitude;
			}
			if(auras[63].stacks > 0) {
				speedMultiplier += 0.3f;
			}
			// Keeping the multiplier within 0 to 6 stops negative speeds and matches the ceiling
			// used while charging.
			if(speedMultiplier < 0f) {
				speedMultiplier = 0f;
			}
			if(speedMultiplier > 6f) {
				speedMultiplier = 6f;
			}
			moveSpeed = baseMoveSpeed * speedMultiplier;
			// Sprite group 1's animation speed follows the same multiplier as movement.
			mySpriteGroups[1].setSpeed (speedMultiplier);
		}
	}

	// Use this for initialization
	void Awake () {
		// Keeps the prefab's layer, since Initialize may change it.
		defaultLayer = gameObject.layer;
		GameObject sceneObject = GameObject.Find("MOTHERBRAIN");
		if(sceneObject != null){
			motherBrain = sceneObject.GetComponent<MotherBrain> ();
		}
		sceneObject = null;
		sceneObject = GameObject.Find ("DATABASE");
		if(sceneObject != null){
			DB = sceneObject.GetComponent<Database> ();
		}
		// The array is sized from the database, so DB must be found first.
		auras = new AuraApplication[DB.auras.auras.Length];
		for(int i = 0; i < auras.Length; i++){
			auras[i] = new AuraApplication();
		}
		myTransform = transform;
		// The shadow is unparented so it no longer moves with the actor, and the offset it had at
		// spawn is stored.
		myShadow.parent = null;
		shadowOffset = myShadow.position - myTransform.position;
		// Hides every sprite group, then shows group 0 only when enemyType is empty.
		for(int i = 0; i < mySpriteGroups.Length; i++){
			mySpriteGroups[i].setStatus(false, string.Empty);
		}
		if(enemyType == enemyID.empty){
			mySpriteGroups[0].setStatus(true, string.Empty);
		}
		// Gives each actor a different starting blink counter between 0.9 and 4.2.
		blinkCounter = Random.Range(0.9f, 4.2f);
		actionList = gameObject.GetComponent<ActionList>();
		// Every actor spawns its own health bar from MotherBrain's prefab and places it
		// healthBarHeight above itself.
		GameObject healthbarSpawn = Instantiate (motherBrain.healthbarPrefab);
		myHealthBar = healthbarSpawn.GetComponent<Healthbar> ();
		myHealthBar.myActor = this;
		myHealthBar.setColor ();
		healthbarSpawn.transform.position = myTransform.position +  new Vector3(0f, healthBarHeight, 0f);
		// When a shadow renderer exists, its own alpha replaces the 0.6875 default.
		if(myShadowRend){
			defaultShadowAlpha = myShadowRend.color.a;
		}
		if(myShadowSpecial){
			shadowOffsetSpecial = myShadowSpecial.position.x - myTransform.position.x;
		}
	}
	/// <summary>
	/// Call this on the owning client only. controllable is set locally and is not sent, while the
	/// RPC reaches every client, this one included, along with the sender's player ID.
	/// </summary>
	public void Initialize(string statString, int newlevel, itemID newmainhand, string talentString){
		if(enemyType == enemyID.empty){
			gameObject.layer = 8;
		}
		controllable = true;
		photonView.RPC("InitializeRPC", PhotonTargets.All, statString, newlevel, newmainhand, PhotonNetwork.player.ID, talentString);
	}

	/// <summary>
	/// For each link, keeps the last actor in the list whose enemyType matches, because later
	/// matches overwrite earlier ones; links with no match keep their old actor.
	/// </summary>
	public void findHealthLinks(){
		if(healthLinks.Length > 0) {
			for(int i = 0; i < healthLinks.Length; i++) {
				for(int j = 0; j < motherBrain.actorList.Length; j++) {
					if(motherBrain.actorList[j].enemyType == healthLinks[i].enemyType) {
						healthLinks[i].whichActor = motherBrain.actorList[j];
					}
				}
			}
		}
	}

	[PunRPC]
	void InitializeRPC(string arrivingStats, int newlevel, itemID newmainhand, int thePlayerID, string talentString){
			// The stat string is pipe-separated with at least 16 fields in a fixed order. A
			// shorter string or an out-of-range mainhand makes the RPC return before any state
			// changes.
			string[] statentry = arrivingStats.Split("|"[0]);
			if(statentry.Length < 16 || (int)newmainhand < 0 || (int)newmainhand >= DB.items.items.Length){
				return;
			}
			// A non-empty talent string needs 20 talent flags plus the coreSkillsAvailable field
			// at index 20, so 21 fields.
			if(talentString != string.Empty && talentString.Split("|"[0]).Length < 21){
				return;
			}
			// Parsing with the invariant culture means decimals use a period on every client,
			// whatever its locale.
			stats.weaponPower = float.Parse(statentry[0], CultureInfo.InvariantCulture);
			stats.abilityPower = float.Parse(statentry[1], CultureInfo.InvariantCulture);
			stats.armor = float.Parse(statentry[2], CultureInfo.InvariantCulture);
			stats.deflection = float.Parse(statentry[3], CultureInfo.InvariantCulture);
			stats.critChance = float.Parse(statentry[4], CultureInfo.InvariantCulture);
			stats.critPower = float.Parse(statentry[5], CultureInfo.InvariantCulture);
			stats.haste = float.Parse(statentry[6], CultureInfo.InvariantCulture);
			stats.skillHaste = float.Parse(statentry[7], CultureInfo.InvariantCulture);
			stats.regen = float.Parse(statentry[8], CultureInfo.InvariantCulture);
			stats.bonusHealing = float.Parse(statentry[9], CultureInfo.InvariantCulture);
			stats.noCooldownChance = float.Parse(statentry[10], CultureInfo.InvariantCulture);
			stats.lifeDrain = float.Parse(statentry[11], CultureInfo.InvariantCulture);
			stats.moveSpeed = float.Parse(statentry[12], CultureInfo.InvariantCulture);
			stats.bonusXP = float.Parse(statentry[13], CultureInfo.InvariantCulture);
			stats.bonusGold = float.Parse(statentry[14], CultureInfo.InvariantCulture);
			stats.maxHealth = float.Parse(statentry[15], CultureInfo.InvariantCulture);
			// Health is reset to the newly parsed maximum.
			health = stats.maxHealth;
			level = newlevel;
			mainhand = newmainhand;
		bool gotItem = false;
		bool gotHandle = false;
		SpriteRenderer itemRend = null;
		SpriteRenderer handleRend = null;
		GameObject itemTemp = null;
		GameObject handleTemp = null;
		for(int i = 0; i < mySpriteGroups.Length; i++){
			for(int j = 0; j < mySpriteGroups[i].weaponSprites.Length; j++){
				// The weapon prefab is instantiated once, only to borrow its sprite for every
				// weapon slot in every group; the temporary object is destroyed after the loops.
				if(!gotItem){
					gotItem = true;
					itemTemp = (GameObject)GameObject.Instantiate(Resources.Load("Weapons/" + DB.items.items[(int)mainhand].prefab));
					itemRend = itemTemp.GetComponent<SpriteRenderer>();
					mySpriteGroups[i].sprites[mySpriteGroups[i].weaponSprites[j]].sprite = itemRend.sprite;
				} else {
					mySpriteGroups[i].sprites[mySpriteGroups[i].weaponSprites[j]].sprite = itemRend.sprite;
				}
			}
			for(int k = 0; k < mySpriteGroups[i].handleSprites.Length; k++){
				// Handles are loaded from the Handles folder under the same prefab name, and only
				// when the item has a handle.
				if(DB.items.items[(int)mainhand].hasHandle){
					if(!gotHandle){
						gotHandle = true;
						handleTemp = (GameObject)GameObject.Instantiate(Resources.Load("Handles/" + DB.items.items[(int)mainhand].prefab));
						handleRend = handleTemp.GetComponent<SpriteRenderer>();
						mySpriteGroups[i].sprites[mySpriteGroups[i].handleSprites[k]].sprite = handleRend.sprite;
					} else {
						mySpriteGroups[i].sprites[mySpriteGroups[i].handleSprites[k]].sprite = handleRend.sprite;
					}
				}
			}
		}
		if(itemTemp != null){
			Destroy(itemTemp);
		}
		if(handleTemp != null){
			Destroy(handleTemp);
		}
		// Visibility is reset again, with the same rule as in Awake.
		for(int i = 0; i < mySpriteGroups.Length; i++){
			mySpriteGroups[i].setStatus(false, string.Empty);
		}
		if(enemyType == enemyID.empty){
			mySpriteGroups[0].setStatus(true, string.Empty);
		}

		myPlayerID = thePlayerID;
		if(talentString != string.Empty) {
			string[] talentEntry = talentString.Split ("|"[0]);
			//CLUNKY: Setting myTalents to the length of the talentEntry - the number of skill tree levels that are coreSkillsAvailable. The 1 is because there
			//is one extra spot for a coreSkillsAvailable stat at the end of talentEntry
			//I could set this as cleaner in the code, but if I ever come up with another stat to tack on the end of that string, I can just change the 1 to 2 and
			//all will be well
			myTalents = new bool[talentEntry.Length - 1];
			// Only the first 20 fields are read as flags, and only "1" counts as chosen. With 21
			// fields, myTalents has 20 entries.
			for (int i = 0; i < 20; i++) {
				if (talentEntry [i] == "1") {
					myTalents [i] = true;
					// For heroes, each chosen talent that carries a permanent aura overwrites
					// permanentAura, so the highest-numbered such talent wins.
					if (isHero && DB.heroes.heroes [(int)heroType].talents [i].permanentAura != PermanentAura.none) {
						permanentAura = DB.heroes.heroes [(int)heroType].talents [i].permanentAura;
						if (permanentAura == PermanentAura.disease && heroType == heroID.Cyrus) {
							constantAction = 7;
						}
					}
				} else {
					myTalents [i] = false;
				}
			}
			if (isHero) {
				coreSkillsAvailable = int.Parse (talentEntry [20]);
			}
		}
		// Setting the destination to the current position keeps the actor from moving toward a
		// stale location.
		targetLocation = myTransform.position;
		// For each action, one sound machine is spawned if a path is set. For each effect path,
		// one effect is spawned per preallocated slot and tagged with the ID (action, path, slot).
		for(int i = 0; i < actionList.actionList.Length; i++){
			string prefabPath;
			if(actionList.actionList[i].soundPrefabPath != string.Empty){
				prefabPath = actionList.actionList[i].soundPrefabPath;
				GameObject soundSpawn = (GameObject)GameObject.Instantiate(Resources.Load(prefabPath));
				actionList.actionList[i].mySounds = soundSpawn.GetComponent<SoundMachine>();
			}
			for(int j = 0; j < actionList.actionList[i].effectPrefabPaths.Length; j++){
				prefabPath = actionList.actionList[i].effectPrefabPaths[j];
				for(int k = 0; k < actionList.actionList[i].myEffects[j].effects.Length; k++){
					GameObject effectSpawn = (GameObject)GameObject.Instantiate(Resources.Load(prefabPath));
					actionList.actionList[i].myEffects[j].effects[k] = effectSpawn.GetComponent<Effect>();
					actionList.actionList[i].myEffects[j].effects[k].myOwner = this;
					actionList.actionList[i].myEffects[j].effects[k].theCamera = motherBrain.cameraLens;
					actionList.actionList[i].myEffects[j].effects[k].ID = new Vector3(i, j, k);
				}
			}
			// Each talent modifier that is met lowers cooldown.x, adds charges to both current and
			// maximum, and can drop the melee requirement.
			for(int j = 0; j < actionList.actionList[i].talentMods.Length; j++){
				int reqTalent = actionList.actionList[i].talentMods[j].requiredTalent;
				if(myTalents[reqTalent]){
					actionList.actionList[i].cooldown.x -= actionList.actionList[i].talentMods[j].cooldownReduction;
					actionList.actionList[i].charges += actionList.actionList[i].talentMods[j].bonusCharges;
					actionList.actionList[i].maxCharges += actionList.actionList[i].talentMods[j].bonusCharges;
					if(actionList.actionList[i].talentMods[j].removeMeleeRequirement){
						actionList.actionList[i].requiresMelee = false;
					}
				}
			}
			// Step-level modifiers add their argumentChange to the step's argument.
			for(int j = 0; j < actionList.actionList[i].steps.Length; j++){
				for(int k = 0; k < actionList.actionList[i].steps[j].talentMods.Length; k++){
					if(myTalents[actionList.actionList[i].steps[j].talentMods[k].requiredTalent]){
						actionList.actionList[i].steps[j].stepArgument += actionList.actionList[i].steps[j].talentMods[k].argumentChange;
					}
				}
			}
		}
	}



	
	// Update is called once per frame
	void Update () {
		// Speed is recomputed even when the actor is not in use. automation runs only once it is
		// in use, all players are ready and the countdown has finished.
		calculateMoveSpeed();
		if(inUse && motherBrain.allPlayersReady && motherBrain.shortCountdown <= 0f){
			automation();
		}
		if(!controllable){
			timeSinceStateSync += Time.deltaTime;
			if(suppressPositionSync <= 0f){
				positionCorrection();
			}
		}
		slidingAnimation();
		animateColor();
		// Blinking is skipped while aura 68 has stacks.
		if(auras[68].stacks == 0){
			blink();
		}
		if(motherBrain.allPlayersReady && motherBrain.shortCountdown <= 0f){
			clampPosition();
		}
		shadowAnimation ();
		if(myHealthBar != null){
			myHealthBar.remoteUpdate ();
		}
		auraDecay();
		// Dividing by timeScale makes these timers count in real time even when the game is
		// slowed.
		if(suppressTime > 0f){
			suppressTime -= Time.deltaTime / Time.timeScale;
		}

		if(dimBackground > 0f){
			dimBackground -= Time.deltaTime / Time.timeScale;
		}
	}
	/// <summary>
	/// Borders 0 and 1 are the maximum and minimum z, and 2 and 3 the maximum and minimum x. Any
	/// clamp also sets y to 0. No clamping happens during endingSequence.
	/// </summary>
	void clampPosition(){
		if(inUse){
			if(clampDelay <= 0f && !endingSequence){
				if(myTransform.position.z > motherBrain.borders[0].position.z) {
					myTransform.position = new Vector3(myTransform.position.x, 0f, motherBrain.borders[0].position.z);
				} else if (myTransform.position.z < motherBrain.borders[1].position.z) {
					myTransform.position = new Vector3(myTransform.position.x, 0f, motherBrain.borders[1].position.z);
				}
				if(myTransform.position.x > motherBrain.borders[2].position.x) {
					myTransform.position = new Vector3(motherBrain.borders[2].position.x, 0f, myTransform.position.z);
				} else if (myTransform.position.x < motherBrain.borders[3].position.x) {
					myTransform.position = new Vector3(motherBrain.borders[3].position.x, 0f, myTransform.position.z);
				}
			} else {
				clampDelay -= Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Starts from 1 + stats.haste and adds or subtracts aura effects; aura 65 counts at half its
	/// magnitude here. With haste 0.2 and aura 39 at 0.3, the total is 1.5, which a hero would have
	/// capped to 1.25. No lower bound is applied.
	/// </summary>
	float calculateHaste(){
		float currentHaste = stats.haste + 1f;
		if(auras[39].stacks > 0) {
			currentHaste += auras[39].magnitude;
		}
		if(auras[41].stacks > 0) {
			currentHaste += auras[41].magnitude;
		}
		if(auras[67].stacks > 0) {
			currentHaste += auras[67].magnitude;
		}
		if(auras[59].stacks > 0) {
			currentHaste += auras[59].magnitude;
		}
		if(auras[17].stacks > 0) {
			currentHaste += auras[17].magnitude;
		}
		if(auras[63].stacks > 0) {
			currentHaste += 0.3f;
		}
		if(auras[47].stacks > 0) {
			currentHaste -= auras[47].magnitude;
		}
		if(auras[61].stacks > 0) {
			currentHaste -= auras[61].magnitude * auras[61].stacks;
		}
		if(auras[65].stacks > 0) {
			currentHaste += auras[65].magnitude * 0.5f;
		}
		if(isHero || isHeroMinion) {
			if(currentHaste > hasteCap) {
				currentHaste = hasteCap;
			}
		}
		return currentHaste;
	}

	/// <summary>
	/// A hero at a haste of 1.25 runs down a 1.8 timer in 1.44 seconds.
	/// </summary>
	void advanceSwingTimer(){
		swingTimer -= Time.deltaTime * calculateHaste();
	}

	/// <summary>
	/// A queued target applies when idle, or during autoAction once the swing has finished. A
	/// queued move applies in either state. Both apply only to controllable actors and are cleared
	/// once issued.
	/// </summary>
	void handleQueuedCommands(){
		if(controllable && queuedTarget != null){
			if(myState == ActorState.idle || (myState == ActorState.autoAction && swingTimer <= 0f)){
				targetCommand(queuedTarget);
				queuedTarget = null;
			}
		}
		if(controllable && queuedMoveCommand != new Vector3(-100f, -100f, -100f)){
			if(myState == ActorState.idle || myState == ActorState.autoAction){
				moveCommand(queuedMoveCommand);
				queuedMoveCommand = new Vector3(-100f, -100f, -100f);
			}
		}
	}

	/// <summary>
	/// Actors that are not hero minions first confirm that a live, in-use hero or hero minion
	/// without aura 68 exists among the first highestHeroOrMinion slots; setting i to that bound
	/// ends the scan. Random slots are then drawn until one is alive, in use and free of aura 68.
	/// </summary>
	void queueRandomTarget(){
		if(!isHeroMinion){
			bool enemyFound = false;
			for(int i = 0; i < motherBrain.highestHeroOrMinion; i++){
				if(motherBrain.actorList[i] != null && motherBrain.actorList[i].health > 0f && motherBrain.actorList[i].inUse && motherBrain.actorList[i].auras[68].stacks == 0){
					if(motherBrain.actorList[i].isHero || motherBrain.actorList[i].isHeroMinion){
						enemyFound = true;
						i = motherBrain.highestHeroOrMinion;
					}
				}
			}
			if(enemyFound){
				bool targetAcquisition = false;
				while(!targetAcquisition){
					int randomSlot = Random.Range(0, motherBrain.highestHeroOrMinion);
					if(motherBrain.actorList[randomSlot] != null && motherBrain.actorList[randomSlot].health > 0f && motherBrain.actorList[randomSlot].inUse && motherBrain.actorList[randomSlot].auras[68].stacks == 0){
						queuedTarget = motherBrain.actorList[randomSlot];
						targetAcquisition = true;
					}
				}
			}
		} else {
			// Hero minions take the nearest live, in-use non-ally within 30 units. If none is
			// found, queuedTarget keeps its previous value.
			float closest = 100f;
			if(canTargetEnemies){
				for(int i = 0; i < motherBrain.actorList.Length; i++){
					if(motherBrain.actorList[i] != null && !isAlly(motherBrain.actorList[i]) && motherBrain.actorList[i].health > 0f && motherBrain.actorList[i].inUse && Vector3.Distance(myTransform.position, motherBrain.actorList[i].myTransform.position) <= 30f){
						if(closest > Vector3.Distance(myTransform.position, motherBrain.actorList[i].myTransform.position)) {
							closest = Vector3.Distance(myTransform.position, motherBrain.actorList[i].myTransform.position);
							queuedTarget = motherBrain.actorList[i];
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Applies clampPosition's border mapping to the destination rather than the current position.
	/// </summary>
	void clampTargetLocation(){
		if(targetLocation.x > motherBrain.borders[2].position.x) {
			targetLocation = new Vector3 (motherBrain.borders[2].position.x, 0f, targetLocation.z);
		} else if(targetLocation.x < motherBrain.borders[3].position.x) {
			targetLocation = new Vector3 (motherBrain.borders[3].position.x, 0f, targetLocation.z);
		}
		if(targetLocation.z > motherBrain.borders[0].position.z) {
			targetLocation = new Vector3 (targetLocation.x, 0f, motherBrain.borders[0].position.z);
		} else if(targetLocation.z < motherBrain.borders[1].position.z) {
			targetLocation = new Vector3 (targetLocation.x, 0f, motherBrain.borders[1].position.z);
		}
	}

	/// <summary>
	/// A link without an actor binds to the first actor in the list carrying its aura; setting j to
	/// 99999 ends that scan. A bound actor is moved onto its partner each call and is killed with
	/// twice its health once the aura is gone. Once its health is zero, it clears the partner's
	/// aura stacks and duration.
	/// </summary>
	void handleAuraLinks(){
		if(actorAuraLinks.Length != 0){
			for(int i = 0; i < actorAuraLinks.Length; i++){
				if(actorAuraLinks[i].whichActor == null){
					for(int j = 0; j < motherBrain.actorList.Length; j++){
						if(motherBrain.actorList[j].auras[actorAuraLinks[i].whichAura].stacks > 0){
							actorAuraLinks[i].whichActor = motherBrain.actorList[j];
							j = 99999;
						}
					}
				}
				if(actorAuraLinks[i].whichActor != null){
					myTransform.position = actorAuraLinks[i].whichActor.myTransform.position;
					if(actorAuraLinks[i].whichActor.auras[actorAuraLinks[i].whichAura].stacks == 0){
						takeDamage(health * 2f, new Vector3(0f,0f,0f), false, photonView.viewID, false);
					}
					if(health <= 0){
						actorAuraLinks[i].whichActor.auras[actorAuraLinks[i].whichAura].stacks = 0;
						actorAuraLinks[i].whichActor.auras[actorAuraLinks[i].whichAura].duration = 0f;
					}
				}
			}
		}
	}
}
