/*
 * Runs one networked battle scene with Unity and Photon PUN. Awake creates the local party's
 * heroes and minions, and on the master client it also creates an enemy pool and the map. Update
 * waits for every client's ReadyUp and a short countdown. After that it handles input, master-side
 * enemy spawning and the defeat check, and the UI animation each frame. Victory and defeat go out
 * to every client as RPCs, which start timed step sequences. These sequences credit rewards to the
 * Database object, save, and load the "transfer" scene. actorList, rebuilt by buildHeroList, is
 * shared by nearly every method: heroes come first, then hero minions, then everything else.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// Photon.MonoBehaviour supplies the photonView used for every RPC call here. Each [PunRPC] method
/// runs locally on every client it is sent to, so fields such as victoryStep, arenaWave and
/// defeatStarted are set on each machine rather than synced as data.
/// </summary>
public class MotherBrain : Photon.MonoBehaviour {

public UnityEngine.PostProcessing.PostProcessingProfile ppProfile;
public Transform progressDotGroup;
public PartyFrame[] partyFrames;
public Effect newRecordEffect;
public Transform wavesClearedGroup;
public TextMesh[] wavesClearedText;
public TextMesh[] arenaTotalsText;
public MeshRenderer[] arenaTotalTextBounds;
public Transform[] arenaTotalsTextCentering;
public Transform arenaTotalsGroup;
public Transform waveGroup;
public MeshRenderer[] waveMeshes;
public Transform[] waveTransforms;
public TextMesh waveText;
/// <summary>
/// Slot 0 is placed in the scene. Awake clones slots 1 to DB.pullCount-1 from it, so the array must
/// be at least pullCount long. progressBarSequence indexes it by pull number.
/// </summary>
public ProgressDot[] progressDots;
/// <summary>
/// buildHeroList fills this with controllable heroes in actorList order. PCInput maps number keys 1
/// to 4 onto its first four slots.
/// </summary>
public Actor[] heroQuickSelect;
public Effect DefeatEffect;
public Transform levelUpSkillGroup;
public Transform levelUpSkillCenter;
public TextMesh[] levelUpSkillText;
public MeshRenderer levelUpSkillTextBound;
public SpriteRenderer itemBackground;
public SpriteRenderer itemBorder;
public SpriteRenderer itemIcon;
public TextMesh[] itemTextTitle;
public TextMesh[] itemText;
public Transform itemGainGroup;
public Transform bonusXPText;
public TextMesh[] bonuxXPFade;
public Transform currencyGainGroup;
public MeshRenderer currencyGainTextBounds;
public Transform currencyTextCentering;
public TextMesh[] currencyGainText;
public TextMesh[] currencyGainTitle;
public SpriteRenderer[] currencyGainIcon;
public Sprite[] currencyIcons;
public Effect VictoryEffect;
public SpriteRenderer[] xpBarFade;
public Transform xpFrame;
public Transform xpBar;
public Transform xpBarWhite;
public Transform xpGainDisplay;
public TextMesh[] xpGainText;
public TextMesh[] partyLevelText;
public Collider[] abilityColliders;
public Transform cameraRoot;
public Background activeBackground;
public Animator cameraShaker;
/// <summary>
/// Indexed by ability slot 0 to 2. UIAnimation switches the first three off every frame and then
/// re-enables just the one for the selected hero's queued special.
/// </summary>
public Renderer[] chaserLights;
public Transform[] abilityButtons;
public SpriteRenderer[] abilityButtonRenderers;
public SpriteRenderer[] abilityFlash;
/// <summary>
/// While an ability slot has no charges, UIAnimation sets its y scale to 0.9 times the fraction of
/// the cooldown still remaining. Otherwise the y scale is zero.
/// </summary>
public Transform[] abilityShades;
public Transform topLeftCorner;
public Transform topRightCorner;
public float autoTargetRange;
public Database DB;
public Actor selectedHero;
/// <summary>
/// Measured in screen pixels and set in Awake to 3% of the screen width. A touch must move this far
/// from where it landed before it counts as a drag rather than a tap. At 1920 pixels wide that is
/// 57.6 pixels.
/// </summary>
float draggingThreshold;
/// <summary>
/// Playfield limits. [0] gives the largest z, [1] the smallest z, [2] the largest x and [3] the
/// smallest x. Ground targets are clamped to them, and spawnEnemy draws spawn positions from them.
/// </summary>
public Transform[] borders;
public GameObject healthbarPrefab;
public LayerMask UImask;
public LayerMask controllableHeroes;
public LayerMask allyMask;
public LayerMask enemyMask;
public LayerMask groundMask;
public Camera cameraLens;
/// <summary>
/// One entry per touch, indexed directly by the touch's fingerId. Desktop mouse input uses entry 0.
/// </summary>
public FingerInfo[] fingerInfo;
RaycastHit hit;
Ray ray;
TutorialDialog tutorialDialog;
public Effect[] tutorialCircles;
public Finger[] tutorialFingers;
Actor touchedActor;
public bool allPlayersReady;
public float shortCountdown;
int currentPull;
int currentSpawnGroup;
float pullTime;
bool centerCamera;
float battleEndDelay;
/// <summary>
/// While true, Update skips playerInput and PCInput. It is set by the tutorial steps and by
/// victoryRPC and defeatRPC.
/// </summary>
bool killInput;
bool defeatStarted;
/// <summary>
/// Seconds before this client sends its one ReadyUp broadcast. Update counts it down whether or not
/// the scene is ready yet.
/// </summary>
float readyBroadcastDelay = 1f;
/// <summary>
/// Latch for the tutorial and pause-menu input, so a held press acts once and the next press needs
/// a release first.
/// </summary>
bool fingerAlreadyDown;
float tutorialTimer;
bool selectionDisabled;
bool targetAlliesDisabled;
public bool proximityAggroDisabled;
public bool autoAttacksDisabled;
/// <summary>
/// Gap before the next pull starts. SpawnEnemies sets it to a random 1 to 2.5 seconds after a pull
/// is cleared, and the tutorial zeroes it.
/// </summary>
float spawnDelay;
/// <summary>
/// timeDilation decays this by 1.15 per second and writes 20 times its value into the bloom
/// intensity.
/// </summary>
public float bloomPercentage;
bool hideXPBar;
bool fadeWaveCounter;
/// <summary>
/// A pull counts as finished once this has run down with no living pull actors. Any living one
/// resets it to 0.08 seconds.
/// </summary>
float pullTimeBuffer;
/// <summary>
/// Arena wave being fought. advanceArenaWave raises it after each clear, so the number of waves
/// cleared is arenaWave - 1.
/// </summary>
int arenaWave = 1;
int victoryRewardType;
int victoryRewardAmount;
int victoryEnchant;
int victoryXP;
int victoryBaseGold;
float totalArenaXP;
float progressBarSequenceTime;
bool progressBarSequenceActive;
int progressBarSequencePull;
int progressBarSequenceStep;
/// <summary>
/// Running sum of the per-wave enemy level steps from advanceArenaWave. It sets how many growth
/// iterations WaveRewardSequence applies.
/// </summary>
int arenaMobLevel;
bool weSetArenaRecord;
bool thanksForPlayingScene;
float levelUpSkillGainTimer;
/// <summary>
/// Step of VictorySequence, where 0 means not started. Steps 1 to 13 are the main timeline, 20 and
/// 21 the arena totals, and 50 and 51 the level-ups from an xp reward. UIAnimation also reads
/// thresholds of it to grow panels.
/// </summary>
int victoryStep;
int defeatStep;
float victorySequenceTime;
float defeatSequenceTime;
bool fadeCurrencyDisplay;
public int readyPlayers;
/// <summary>
/// Number of heroes plus hero minions at the front of actorList. spawnEnemy picks random enemy
/// targets from indexes below it.
/// </summary>
public int highestHeroOrMinion;
/// <summary>
/// Built by buildHeroList with one slot per tagged Actor. Slots that were not filled stay null,
/// which is why most loops null-check. The tutorial assumes slots 0 and 1 hold the two heroes.
/// </summary>
public Actor[] actorList;
public Transform[] startPositions;
/// <summary>
/// Indexed by actorList slot. VictorySequence walks the first four controllable heroes here.
/// </summary>
public Vector3[] victoryPositions;
float forceActorListRebuild;
public bool fade;
public Renderer fader;
public AudioSource music;
public AudioSource[] speakers;
/// <summary>
/// Round-robin cursor into speakers, advanced by PlaySound.
/// </summary>
int nextSpeaker;
public SoundMachine globalSounds;
public Effect[] deathEffects;
public Effect selectionEffect;
public Effect selectionEffectAttack;
public Effect selectionEffectHeal;
bool slowmo;
/// <summary>
/// Set to 5.5 seconds when a boss spawns. SpawnEnemies waits this out after the pull is empty
/// before it advances or declares victory.
/// </summary>
float delayedVictory;
Actor lastSpawnedEnemy;
bool pauseActive;
public Transform pauseMenuGroup;
int waveRewardStep;
float waveRewardSequenceTime;
int totalArenaGold;
int totalArenaSkills;
int totalArenaCrystals;
public Sprite lineSprite;
public Sprite enemyLineSprite;
public Sprite allyLineSprite;
public Sprite dotSprite;
public Sprite enemyDotSprite;
public Effect[] deflectEffects;
public int nextDeflectEffect;


/// <summary>
/// Shows arenaWave and centres the two wave meshes about waveGroup's x. The second transform is
/// first placed just right of the first mesh's bounds with a 0.2 gap.
/// </summary>
void UpdateWaveCount() {
waveText.text = arenaWave.ToString();
waveTransforms[1].position = new Vector3(waveMeshes[0].bounds.max.x + waveMeshes[1].bounds.size.x*0.5f+0.2f,waveTransforms[1].position.y,waveTransforms[1].position.z);
// leftNeg is how far the left edge sits left of the group centre, and rightNeg how far the right
// edge sits right of it. Shifting both by half their difference balances them. For example,
// leftNeg 1 and rightNeg 3 give an adjust of -1, and both sides then measure 2.
float leftNeg = waveGroup.position.x-waveMeshes[0].bounds.min.x;
float rightNeg = waveMeshes[1].bounds.max.x-waveGroup.position.x;
float adjust = (leftNeg-rightNeg)*0.5f;
waveTransforms[0].position += new Vector3(adjust,0,0);
waveTransforms[1].position += new Vector3(adjust,0,0);
// The 1.7 scale is a pop that UIAnimation lerps back to 1 on later frames.
waveTransforms[1].localScale = new Vector3(1.7f,1.7f,1.7f);
}

void Awake() {
// The serialize rate is 9 for up to two players, 7 for three and 6 for four or more. The >= 4 test
// has to come before >= 3, or four-player rooms would get 7.
PhotonNetwork.sendRate = 15;

if(PhotonNetwork.playerList.Length <= 2) {
	PhotonNetwork.sendRateOnSerialize = 9;		
} else if(PhotonNetwork.playerList.Length >= 4) {
	PhotonNetwork.sendRateOnSerialize = 6;		
} else if(PhotonNetwork.playerList.Length >= 3) {
	PhotonNetwork.sendRateOnSerialize = 7;	
}
PhotonNetwork.QuickResends = 3;
PhotonNetwork.MaxResendsBeforeDisconnect = 7;
// Ability buttons start collapsed. UIAnimation grows them once a hero is selected.
for(int i=0;i<abilityButtons.Length;i++)
	abilityButtons[i].localScale = Vector3.zero;

// If a DATABASE object survives from an earlier scene, its Database replaces the inspector
// reference. The rest of Awake dereferences DB without a check.
GameObject databaseCopy = GameObject.Find("DATABASE");
if(databaseCopy != null) DB = databaseCopy.GetComponent<Database>();

for(int i=0;i<partyFrames.Length;i++) {
	partyFrames[i].motherBrain = this;	
}


// Each new dot is a clone of the previous one, parented with slot 0 and shifted 0.75 local units
// right. With pullCount 4, dots 1 to 3 end at +0.75, +1.5 and +2.25 from slot 0. Slot 0 grows to
// mark the first pull.
for(int i=1;i<DB.pullCount;i++) {
	GameObject theDot = Instantiate(progressDots[i-1].myGO);
	progressDots[i] = theDot.GetComponent<ProgressDot>();
	progressDots[i].myTransform.parent = progressDots[0].myTransform.parent;
	progressDots[i].myTransform.position = progressDots[i-1].myTransform.position;
	progressDots[i].myTransform.rotation = progressDots[i-1].myTransform.rotation;
	progressDots[i].myTransform.localPosition += new Vector3(0.75f,0,0);
}
progressDots[0].grow = true;
if(DB.UIstyle == 1) {
	progressDotGroup.localPosition = new Vector3(0.88f,-1.86f,0);
}



// The tutorial starts with input locked and with selection, ally targeting and proximity aggro
// off. Tutorial() re-enables them step by step. The four circles and two fingers are loaded from
// Resources because the tutorial steps index them directly.
if(DB.tutorialMode) {
	killInput = true;
	GameObject tutorialObject = Instantiate(Resources.Load("Tutorial/TutorialDialog", typeof(GameObject))) as GameObject;
	tutorialDialog = tutorialObject.GetComponent<TutorialDialog>();
	// A textSpeed setting of 0 maps to 100 on the dialog. Any other value maps to 10000.
	if(DB.textSpeed == 0) tutorialDialog.textSpeed = 100;
	else tutorialDialog.textSpeed = 10000;
	tutorialObject = Instantiate(Resources.Load("Effects/TutorialCircle", typeof(GameObject))) as GameObject;
	tutorialCircles[0] = tutorialObject.GetComponent<Effect>();
	tutorialObject = Instantiate(Resources.Load("Effects/TutorialCircle", typeof(GameObject))) as GameObject;
	tutorialCircles[1] = tutorialObject.GetComponent<Effect>();
	tutorialObject = Instantiate(Resources.Load("Effects/TutorialCircle", typeof(GameObject))) as GameObject;
	tutorialCircles[2] = tutorialObject.GetComponent<Effect>();
	tutorialObject = Instantiate(Resources.Load("Effects/TutorialCircle", typeof(GameObject))) as GameObject;
	tutorialCircles[3] = tutorialObject.GetComponent<Effect>();
	tutorialObject = Instantiate(Resources.Load("Tutorial/Finger", typeof(GameObject))) as GameObject;
	tutorialFingers[0] = tutorialObject.GetComponent<Finger>();
	tutorialObject = Instantiate(Resources.Load("Tutorial/Finger", typeof(GameObject))) as GameObject;
	tutorialFingers[1] = tutorialObject.GetComponent<Finger>();
	selectionDisabled = true;
	targetAlliesDisabled = true;
	proximityAggroDisabled = true;
}

// Lets PUN dispatch messages again. Both end sequences and the tutorial exit turn the queue off
// before loading "transfer".
PhotonNetwork.isMessageQueueRunning = true;

float refWidth = Screen.width;
draggingThreshold = refWidth*0.03f;

// For each non-empty party slot, the compiled stats are packed into one pipe-separated string of
// 16 values in a fixed order, ending with maxHealth, and given to Actor.Initialize.
// InvariantCulture keeps the decimal separator the same regardless of device locale.
for(int i=0;i<DB.activeParty.Length;i++) {
	if(DB.activeParty[i] != heroID.empty) {
		StatPack stats = DB.compileStats(DB.activeParty[i]);
		string theStats = stats.weaponPower.ToString(CultureInfo.InvariantCulture) + "|" + stats.abilityPower.ToString(CultureInfo.InvariantCulture) + "|" + stats.armor.ToString(CultureInfo.InvariantCulture) + "|" + stats.deflection.ToString(CultureInfo.InvariantCulture) + "|" + stats.critChance.ToString(CultureInfo.InvariantCulture) + "|" + stats.critPower.ToString(CultureInfo.InvariantCulture) + "|" + stats.haste.ToString(CultureInfo.InvariantCulture) + "|" + stats.skillHaste.ToString(CultureInfo.InvariantCulture) + "|" + stats.regen.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusHealing.ToString(CultureInfo.InvariantCulture) + "|" + stats.noCooldownChance.ToString(CultureInfo.InvariantCulture) + "|" + stats.lifeDrain.ToString(CultureInfo.InvariantCulture) + "|" + stats.moveSpeed.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusXP.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusGold.ToString(CultureInfo.InvariantCulture) + "|" + stats.maxHealth.ToString(CultureInfo.InvariantCulture);
		int whoIAmInt = (int)DB.activeParty[i];
		string whoIAm = DB.heroes.heroes[whoIAmInt].prefabPath;
		string talents = buildTalentString(whoIAmInt);
		// Heroes are created at x = -15, off the field. buildHeroList later moves them to their
		// start positions.
		GameObject heroBeingBuilt = PhotonNetwork.Instantiate(whoIAm, new Vector3(-15.0f,0,0), Quaternion.identity, 0);
		Actor wetware = heroBeingBuilt.GetComponent<Actor>();
		itemID passedItemID = DB.heroes.heroes[whoIAmInt].equipment[(int)ItemSlot.weapon].id;
		wetware.Initialize(theStats, DB.level, passedItemID, talents);

		// Each minion entry has a pool, and one networked instance is made per pool slot. Minions
		// copy the owner's stats except that weaponPower is scaled by powerRatio and maxHealth by
		// healthRatio. For heroID.Cyrus, active talent 1 multiplies the health ratio by 1.75 (0.4
		// becomes 0.7), and active talent 2 multiplies the power ratio by 1.25.
		if(wetware.myMinions.Length > 0) {
			for(int j=0;j<wetware.myMinions.Length;j++) {
				whoIAm = wetware.myMinions[j].minionPrefab;
				float myHealthRatio = wetware.myMinions[j].healthRatio;
				if(wetware.heroType == heroID.Cyrus && DB.heroes.heroes[(int)heroID.Cyrus].talents[1].active) {
					myHealthRatio *= 1.75f;
				}
				float myPowerRatio = wetware.myMinions[j].powerRatio;
				if(wetware.heroType == heroID.Cyrus && DB.heroes.heroes[(int)heroID.Cyrus].talents[2].active) {
					myPowerRatio *= 1.25f;
				}
				theStats = (stats.weaponPower*myPowerRatio).ToString(CultureInfo.InvariantCulture) + "|" + stats.abilityPower.ToString(CultureInfo.InvariantCulture) + "|" + stats.armor.ToString(CultureInfo.InvariantCulture) + "|" + stats.deflection.ToString(CultureInfo.InvariantCulture) + "|" + stats.critChance.ToString(CultureInfo.InvariantCulture) + "|" + stats.critPower.ToString(CultureInfo.InvariantCulture) + "|" + stats.haste.ToString(CultureInfo.InvariantCulture) + "|" + stats.skillHaste.ToString(CultureInfo.InvariantCulture) + "|" + stats.regen.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusHealing.ToString(CultureInfo.InvariantCulture) + "|" + stats.noCooldownChance.ToString(CultureInfo.InvariantCulture) + "|" + stats.lifeDrain.ToString(CultureInfo.InvariantCulture) + "|" + stats.moveSpeed.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusXP.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusGold.ToString(CultureInfo.InvariantCulture) + "|" + (stats.maxHealth*myHealthRatio).ToString(CultureInfo.InvariantCulture);
				for(int k=0;k<wetware.myMinions[j].pool.Length;k++) {
					heroBeingBuilt = PhotonNetwork.Instantiate(whoIAm, new Vector3(-15.0f,0,0), Quaternion.identity, 0);
					Actor brain = heroBeingBuilt.GetComponent<Actor>();
					wetware.myMinions[j].pool[k] = brain;
					brain.Initialize(theStats, DB.level, itemID.sword1, talents);
				}
			}
		}
	}
}

// Only the master client builds shared objects. First every enemy's inCurrentQuest flag is
// cleared. Then each enemy in every spawn group of the quest's pulls is marked, along with the
// adds listed directly on it. Pull entries of -1 are skipped.
if(PhotonNetwork.isMasterClient) {
	GameObject builtObject = null;
	for(int i=0;i<DB.enemies.enemies.Length;i++)
		DB.enemies.enemies[i].inCurrentQuest = false;
	for(int i=0;i<DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls.Length;i++) {
		int whichPull = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls[i];
		int whichZone = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pullZones[i];
		if(whichPull != -1) {
			for(int j=0;j<DB.zones.zones[whichZone].pulls[whichPull].spawnGroups.Length;j++) {
				for(int k=0;k<DB.zones.zones[whichZone].pulls[whichPull].spawnGroups[j].enemies.Length;k++) {
					int preloadObj = (int)DB.zones.zones[whichZone].pulls[whichPull].spawnGroups[j].enemies[k];
					DB.enemies.enemies[preloadObj].inCurrentQuest = true;
					for(int l=0;l<DB.enemies.enemies[preloadObj].adds.Length;l++)
						DB.enemies.enemies[(int)DB.enemies.enemies[preloadObj].adds[l]].inCurrentQuest = true;
				}
			}
		}
	}

	for(int i=0;i<DB.enemies.enemies.Length;i++) {
		if(DB.enemies.enemies[i].inCurrentQuest) {
			// Up to eight copies of each marked enemy are created at x = -100 as a reusable pool.
			// An actor flagged isBoss stops after its first copy, because j = 99 ends the loop.
			// spawnEnemy later draws from this pool rather than creating actors mid-fight.
			for(int j=0;j<8;j++) {
				StatPack stats = DB.compileEnemyStats(i);
				string theStats = stats.weaponPower.ToString(CultureInfo.InvariantCulture) + "|" + stats.abilityPower.ToString(CultureInfo.InvariantCulture) + "|" + stats.armor.ToString(CultureInfo.InvariantCulture) + "|" + stats.deflection.ToString(CultureInfo.InvariantCulture) + "|" + stats.critChance.ToString(CultureInfo.InvariantCulture) + "|" + stats.critPower.ToString(CultureInfo.InvariantCulture) + "|" + stats.haste.ToString(CultureInfo.InvariantCulture) + "|" + stats.skillHaste.ToString(CultureInfo.InvariantCulture) + "|" + stats.regen.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusHealing.ToString(CultureInfo.InvariantCulture) + "|" + stats.noCooldownChance.ToString(CultureInfo.InvariantCulture) + "|" + stats.lifeDrain.ToString(CultureInfo.InvariantCulture) + "|" + stats.moveSpeed.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusXP.ToString(CultureInfo.InvariantCulture) + "|" + stats.bonusGold.ToString(CultureInfo.InvariantCulture) + "|" + stats.maxHealth.ToString(CultureInfo.InvariantCulture);
				string whoIAm = DB.enemies.enemies[i].prefabPath;
				builtObject = PhotonNetwork.Instantiate(whoIAm, new Vector3(-100.0f,0,0), Quaternion.identity, 0, null);
				Actor brain = builtObject.GetComponent<Actor>();
				brain.Initialize(theStats, DB.monsterLevel, itemID.sword1, string.Empty);
				if(brain.isBoss) j=99;
			}

		}
	}

	// The quest's map is created as a networked object at the origin. A musicTrack of -1 picks a
	// random index into DB.musicPool, and the RPC sends that one index to every client so they all
	// play the same track.
	int map = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].map;
	string mapName = DB.zones.zones[DB.activeZone].maps[map].mapPath;
	builtObject = PhotonNetwork.Instantiate(mapName, new Vector3(0,0,0), Quaternion.identity, 0, null);
	activeBackground = builtObject.GetComponent<Background>();
	int whichTrack = DB.zones.zones[DB.activeZone].maps[map].musicTrack;
	if(whichTrack == -1) whichTrack = Random.Range(0,DB.musicPool.Length);
	photonView.RPC ("selectMusicTrack", PhotonTargets.All, whichTrack);
}

	// Adjusts the camera for screen shape, measured from a 1.7777778 width-to-height ratio. Ratios
	// within 0.01 of it change nothing, and 1920 by 1080 lands exactly on it.
	float refHeight = Screen.height;
	float rawMultiplier = refWidth / refHeight;
	float multiplier = (rawMultiplier - 1.7777778f) * -1f;

	if(multiplier < 0.01f && multiplier > -0.01f)
		multiplier = 0;

	// Narrower screens zoom out by up to 2.1 units and move the tutorial dialog down by up to 2.
	// At 1024 by 768 the ratio is 1.3333, the multiplier is 0.4444, and dividing by 0.4446768
	// gives about 0.9995, for an orthographic size of about 8.3.
	if(multiplier > 0)  {

		multiplier /= 0.4446768f;
		if(multiplier > 1) multiplier = 1;
		cameraLens.orthographicSize = 6.2f + 2.1f*multiplier;
		if(DB.tutorialMode) {
			tutorialDialog.hidePosition += new Vector3(0,-2f*multiplier,0);
			tutorialDialog.showPosition += new Vector3(0,-2f*multiplier,0);
		}
	}
	else if(multiplier < 0) {
		// Dividing the negative multiplier by a negative constant makes it positive, and it is
		// then capped at 1. At 2340 by 1080 it comes to about 1.003, is capped to 1, and gives
		// size 5.65 and a dialog scale of 0.88. The camera root offset is undone later, when
		// cameraAnimation lerps it back to the origin.
		multiplier /= -0.38755554f;
		if(multiplier > 1) multiplier = 1;
		cameraLens.orthographicSize = 6.2f -0.55f*multiplier;
		cameraRoot.position = new Vector3(0,2f,2f);
		if(DB.tutorialMode)  {
			tutorialDialog.scaler.localScale = new Vector3(1f-0.12f*multiplier,1f-0.12f*multiplier,1f-0.12f*multiplier);
		}
	}

// Corner anchors are recomputed from the final lens so they sit on the real top corners at depth 2
// for any aspect.
topLeftCorner.position = cameraLens.ViewportToWorldPoint(new Vector3(0,1,2));
topRightCorner.position = cameraLens.ViewportToWorldPoint(new Vector3(1,1,2));

	// Outside arena mode, the wave counter is parked at y = 100, out of view. Parking objects far
	// away is how this class hides them.
	if(DB.arenaMode) {
		waveGroup.position = cameraLens.ViewportToWorldPoint(new Vector3(0.5f,1,2));
		UpdateWaveCount();
	} else {
		waveGroup.position = new Vector3(0f,100,0);
	}
}

/// <summary>
/// Produces a "1" or "0" per talent, joined by "|", plus a final field of 1, 2 or 3 for 0, 1 or
/// more talent points. Talents [on, off, on] with 1 point give "1|0|1|2". With no talents the
/// result is just "|1".
/// </summary>
string buildTalentString(int whichHero) {
	string retVal = string.Empty;
	for(int i=0;i<DB.heroes.heroes[whichHero].talents.Length;i++) {
		if(retVal != string.Empty) retVal += "|";
		if(DB.heroes.heroes[whichHero].talents[i].active) retVal += "1";
		else retVal += "0";
	}
	if(DB.heroes.heroes[whichHero].talentPoints == 0) retVal += "|1";
	else if(DB.heroes.heroes[whichHero].talentPoints == 1) retVal += "|2";
	else retVal += "|3";

	return retVal;
}


/// <summary>
/// On Windows editor and player builds, the left mouse button stands in for one finger. Elsewhere
/// the first touch is used. A UI hit acts once per press.
/// </summary>
void pauseMenuInput() {
	int numFingers = 0;
	Vector2 currentFingerPosition = new Vector2(0,0);
	if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
		if(Input.GetMouseButton(0)) {
			numFingers = 1;
			currentFingerPosition = Input.mousePosition;
		}
	}
	else {
		numFingers = Input.touchCount;
		if(numFingers > 0)
			currentFingerPosition = Input.GetTouch(0).position;
	}
	if(numFingers > 0 && !fingerAlreadyDown) {
		fingerAlreadyDown = true;
		ray = cameraLens.ScreenPointToRay(currentFingerPosition);
		if(Physics.Raycast(ray, out hit, 60, UImask)) {
			// "pause" and "resume" both toggle the menu. "surrender" sends defeatRPC to every
			// client before the menu closes.
			if(hit.transform.name == "pause" || hit.transform.name == "resume") {
				pauseMenu();
			} else if(hit.transform.name == "surrender") {
				photonView.RPC("defeatRPC", PhotonTargets.All);
				pauseMenu();
			}
		}
	}
	else if(numFingers <= 0) {
		fingerAlreadyDown = false;
	}
}

/// <summary>
/// Tutorial state machine keyed on DB.tutorialProgress. The timed intro runs first. Odd-looking
/// gaps in the tap chain (9, 11, 12, 14, 16, 19, 21, 23, 26) are steps that wait for a player
/// action, checked by the blocks after the tap handling.
/// </summary>
void Tutorial() {

	// Progress 0 or 1 means the intro text has not shown yet. After 2.5 seconds the first string
	// appears and progress jumps to 2.
	if(DB.tutorialProgress <= 1) {
		tutorialTimer += Time.deltaTime;
		if(tutorialTimer >= 2.5f) {
			tutorialDialog.changeString(DB.tutorialStrings[0]);
			tutorialDialog.show = true;
			DB.tutorialProgress = 2;
		}
	}

// Presses are edge-triggered through fingerAlreadyDown, so holding a finger advances the dialog by
// one step only.
int numFingers = 0;
	if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
		if(Input.GetMouseButton(0)) {
			numFingers = 1;
		}
	}
	else {
		numFingers = Input.touchCount;
	}

	if(numFingers > 0 && !fingerAlreadyDown) {
		fingerAlreadyDown = true;
		// Up to progress 8, each tap shows tutorialStrings[progress - 1] and moves on by one.
		if(DB.tutorialProgress == 2) {
			tutorialDialog.changeString(DB.tutorialStrings[1]);
			DB.tutorialProgress = 3;
			globalSounds.Play(0);
			
			// Entering step 3 triples the second hero's weapon power and cuts both heroes' maximum
			// and current health to 70%.
			actorList[1].stats.weaponPower *= 3;
			actorList[1].stats.maxHealth *= 0.7f;
			actorList[1].health *= 0.7f;
			actorList[0].stats.maxHealth *= 0.7f;
			actorList[0].health *= 0.7f;
		}
		else if(DB.tutorialProgress == 3) {
			tutorialDialog.changeString(DB.tutorialStrings[2]);
			DB.tutorialProgress = 4;
			globalSounds.Play(0);
		}
		else if(DB.tutorialProgress == 4) {
			tutorialDialog.changeString(DB.tutorialStrings[3]);
			DB.tutorialProgress = 5;
			globalSounds.Play(0);
		}
		else if(DB.tutorialProgress == 5) {
			tutorialDialog.changeString(DB.tutorialStrings[4]);
			DB.tutorialProgress = 6;
			globalSounds.Play(0);
		}
		else if(DB.tutorialProgress == 6) {
			tutorialDialog.changeString(DB.tutorialStrings[5]);
			DB.tutorialProgress = 7;
			globalSounds.Play(0);
		}
		else if(DB.tutorialProgress == 7) {
			tutorialDialog.changeString(DB.tutorialStrings[6]);
			DB.tutorialProgress = 8;
			globalSounds.Play(0);

			tutorialCircles[0].Play(new Vector3(6.75f,0,-3.78f));
			tutorialCircles[1].Play(new Vector3(-7.12f,0,-4.04f));
		}
		else if(DB.tutorialProgress == 8) {
			// Step 8 closes the dialog, unlocks input and points each finger from a hero to its
			// circle. Step 9 then waits for both heroes to walk through them.
			tutorialDialog.show = false;
			DB.tutorialProgress = 9;
			killInput = false;
			globalSounds.Play(0);

			tutorialFingers[0].activate(actorList[0].myTransform,tutorialCircles[0].myTransform,new Vector3(0,1.5f,0),new Vector3(0,0,0));
			tutorialFingers[1].activate(actorList[1].myTransform,tutorialCircles[1].myTransform,new Vector3(0,1.5f,0),new Vector3(0,0,0));
		}
		else if(DB.tutorialProgress == 10) {
				// Steps 10 and 13 re-enable spawning with no delay. Step 11 turns spawning off
				// again 0.1 seconds later, so only what spawned in that window appears.
				spawnDelay = 0;
				tutorialDialog.show = false;
				DB.tutorialProgress = 11;
				globalSounds.Play(0);
				DB.spawningDisabled = false;
				tutorialTimer = 0;
		}
		else if(DB.tutorialProgress == 13) {
				spawnDelay = 0;
				tutorialDialog.show = false;
				DB.tutorialProgress = 14;
				globalSounds.Play(0);
				DB.spawningDisabled = false;
				tutorialTimer = 0;
		}
		else if(DB.tutorialProgress == 15) {

			// Auto attacks and input come back on, and the finger points the second hero at the
			// last spawned enemy for the attack lesson.
			tutorialDialog.show = false;
			autoAttacksDisabled = false;
			killInput = false;
			DB.tutorialProgress = 16;
			globalSounds.Play(0);
			tutorialFingers[0].activate(actorList[1].myTransform,lastSpawnedEnemy.myTransform,new Vector3(0,1.5f,0),new Vector3(0,1.3f,0));
		}
		else if(DB.tutorialProgress == 17) {
			tutorialDialog.changeString(DB.tutorialStrings[11]);
			DB.tutorialProgress = 18;
			globalSounds.Play(0);
		}
		else if(DB.tutorialProgress == 18) {
			// Ally targeting is unlocked, and the finger shows the first hero dragging onto the
			// second. Step 19 waits until the second hero is at full health.
			killInput = false;
			targetAlliesDisabled = false;
			tutorialDialog.show = false;
			DB.tutorialProgress = 19;
			globalSounds.Play(0);
			tutorialFingers[0].activate(actorList[0].myTransform,actorList[1].myTransform,new Vector3(0,1.5f,0),new Vector3(0,1.3f,0));
		}
		else if(DB.tutorialProgress == 20) {
			killInput = false;
			selectionDisabled = false;
			tutorialDialog.show = false;
			DB.tutorialProgress = 21;
			globalSounds.Play(0);
			tutorialFingers[0].activate(actorList[0].myTransform,actorList[0].myTransform,new Vector3(0,1.5f,0),new Vector3(0,1.5f,0));
		}
		else if(DB.tutorialProgress == 22) {
			killInput = false;
			tutorialDialog.show = false;
			DB.tutorialProgress = 23;
			globalSounds.Play(0);
			tutorialFingers[0].activate(abilityButtons[0],abilityButtons[0],new Vector3(0,0,0),new Vector3(0,0,0));
		}
		else if(DB.tutorialProgress == 24) {
			tutorialDialog.changeString(DB.tutorialStrings[15]);
			tutorialDialog.show = true;
			DB.tutorialProgress = 25;
			globalSounds.Play(0);
		}
		else if(DB.tutorialProgress == 25) {
			tutorialDialog.show = false;
			DB.tutorialProgress = 26;
			globalSounds.Play(0);
			// Both heroes walk 12 units right, and the timer restarts for the exit fade in step
			// 26.
			actorList[0].moveCommand(actorList[0].myTransform.position + new Vector3(12,0,0));
			actorList[1].moveCommand(actorList[1].myTransform.position + new Vector3(12,0,0));
			tutorialTimer = 0;
		}
	}
	else if(numFingers == 0) {
		fingerAlreadyDown = false;
	}

	// Condition checks run every frame, tap or not. Step 11 lets spawning run 0.1 seconds, then
	// locks it and points the second hero at lastSpawnedEnemy.
	if(DB.tutorialProgress == 11) {
		tutorialTimer += Time.deltaTime;
		if(tutorialTimer >= 0.1) {
		tutorialTimer = 0;
			DB.spawningDisabled = true;
			DB.tutorialProgress = 12;
			tutorialFingers[0].activate(actorList[1].myTransform,lastSpawnedEnemy.myTransform,new Vector3(0,1.5f,0),new Vector3(0,1.3f,0));
		}
	}
	else if(DB.tutorialProgress == 12) {
		// The pointer disappears once the second hero targets the enemy. The enemy's death moves
		// on to step 13 and locks input behind the dialog.
		if(actorList[1].myTarget == lastSpawnedEnemy)
			tutorialFingers[0].active = false;
		if(lastSpawnedEnemy.health <= 0) {
			DB.tutorialProgress = 13;
			killInput = true;
			tutorialDialog.changeString(DB.tutorialStrings[8]);
			tutorialDialog.show = true;
		}
	}
	else if(DB.tutorialProgress == 14) {
		// spawnDelay stays at zero. The first sign of damage to the first hero freezes auto
		// attacks and opens step 15's dialog.
		spawnDelay = 0;
		if(actorList[0].health < actorList[0].stats.maxHealth) {
			autoAttacksDisabled = true;
			DB.tutorialProgress = 15;
			tutorialDialog.changeString(DB.tutorialStrings[9]);
			tutorialDialog.show = true;
		}
	}
	else if(DB.tutorialProgress == 16) {

		if(actorList[1].myTarget == lastSpawnedEnemy)
			tutorialFingers[0].active = false;
		if(lastSpawnedEnemy.health <= 0) {
			DB.tutorialProgress = 17;
			tutorialDialog.changeString(DB.tutorialStrings[10]);
			tutorialDialog.show = true;
			killInput = true;
		}
	}
	else if(DB.tutorialProgress == 19) {
	// Once the second hero is back to full health, the first hero's target is cleared so it stops
	// acting on its ally.
	if(actorList[0].myTarget == actorList[1])
		tutorialFingers[0].active = false;
		if(actorList[1].health >= actorList[1].stats.maxHealth) {
			actorList[0].myTarget = null;
			tutorialDialog.changeString(DB.tutorialStrings[12]);
			tutorialDialog.show = true;
			DB.tutorialProgress = 20;
		}
	}
	else if(DB.tutorialProgress == 21) {
		// Selecting the first hero ends the selection lesson and locks selection again.
		if(selectedHero == actorList[0]) {
			selectionDisabled = true;
			tutorialFingers[0].active = false;
			tutorialDialog.changeString(DB.tutorialStrings[13]);
			tutorialDialog.show = true;
			DB.tutorialProgress = 22;
		}
	}
	else if(DB.tutorialProgress == 23) {
		// Step 23 completes as soon as the first hero enters ActorState.specialAction, that is,
		// once the highlighted ability has been used.
		if(actorList[0].myState == ActorState.specialAction) {
			killInput = true;
			tutorialFingers[0].active = false;
			DB.tutorialProgress = 24;
			tutorialDialog.changeString(DB.tutorialStrings[14]);
			tutorialDialog.show = true;
		}
	}
	else if(DB.tutorialProgress == 26) {
		// The fade starts at 0.7 seconds. At 2.7 seconds the tutorial is marked done (100), a
		// fixed two-hero party is written to DB.activeParty, and the main menu is reached through
		// "transfer".
		tutorialTimer += Time.deltaTime;
		if(tutorialTimer >= 0.7f) {
			fade = true;
		}
		if(tutorialTimer >= 2.7f) {
			DB.tutorialProgress = 100;
			DB.tutorialMode = false;
			DB.activeParty[0] = heroID.Cedric;
			DB.activeParty[1] = heroID.Mint;
			DB.transferLevel = "mainmenu";
			PhotonNetwork.isMessageQueueRunning = false;
			UnityEngine.SceneManagement.SceneManager.LoadScene("transfer");
    }
  }
	// A circle ends when either hero comes within 1.6 units of it. Reaching circle 0 starts circle
	// 2 for the first hero, and reaching circle 1 starts circle 3 for the second. Circles 2 and 3
	// hide the fingers.
	if(DB.tutorialProgress == 9) {
		for(int i=0;i<4;i++) {
			if(Vector3.Distance(actorList[0].myTransform.position,tutorialCircles[i].myTransform.position) <= 1.6f || Vector3.Distance(actorList[1].myTransform.position,tutorialCircles[i].myTransform.position) <= 1.6f) {
				tutorialCircles[i].endEffect();
				if(i == 0) {
					tutorialCircles[2].Play(new Vector3(3f,0,1.07f));
					tutorialFingers[0].activate(actorList[0].myTransform,tutorialCircles[2].myTransform,new Vector3(0,1.5f,0),new Vector3(0,0,0));
				}
				else if(i == 1) {
					tutorialCircles[3].Play(new Vector3(-3.7f,0,1.5f));
					tutorialFingers[1].activate(actorList[1].myTransform,tutorialCircles[3].myTransform,new Vector3(0,1.5f,0),new Vector3(0,0,0));
				}
				else if(i == 2) tutorialFingers[0].active = false;
				else if(i == 3) tutorialFingers[1].active = false;
				globalSounds.Play(6);
			}
		}
		// The step finishes once all four circles have an x position below -90. Progress then goes
		// to 10.
		if(tutorialCircles[0].myTransform.position.x < -90) {
			if(tutorialCircles[1].myTransform.position.x < -90) {
				if(tutorialCircles[2].myTransform.position.x < -90) {
					if(tutorialCircles[3].myTransform.position.x < -90) {
						DB.tutorialProgress = 10;
						tutorialDialog.changeString(DB.tutorialStrings[7]);
						tutorialDialog.show = true;
					}
				}
			}
		}
	}
}


/// <summary>
/// When the app is backgrounded in multiplayer, this client leaves the room and flags the main menu
/// with a disconnect notice. In single-player nothing happens here.
/// </summary>
void OnApplicationPause(bool pause) {
	if(pause && DB.multiplayer) {
		DB.transferLevel = "mainmenu";
		DB.announceDisconnect = true;
		DB.multiplayer = false;
		PhotonNetwork.Disconnect();
	}
}

/// <summary>
/// Order per frame: readiness gating, then input, defeat check, spawning and tutorial, then the
/// ReadyUp broadcast timer, and last the cosmetic updates. The cosmetic updates run whether or not
/// the match has started.
/// </summary>
void Update () {

	DebugTools();
	
	// Input waits for both readiness and the end of shortCountdown. With pause active,
	// pauseMenuInput replaces normal input.
	if(allPlayersReady) {
		if(shortCountdown <= 0) {
			if(!killInput && !pauseActive) {

					playerInput();
					PCInput();
					if(Input.GetKeyDown(KeyCode.Escape))
						pauseMenu();
			}
			else if(pauseActive) {
				pauseMenuInput();
			}



			// The master client treats the match as lost when none of actorList slots 0 to 3 is a
			// living hero. In arena mode that same loss ends the run through arenaVictoryStart, so
			// the waves cleared are still rewarded. defeatStarted keeps this from firing twice.
			if(PhotonNetwork.isMasterClient) {
				bool invaded = true;
				for(int i=0;i<4;i++) {
					if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].health > 0) {
						invaded = false;
					}
				}
				if(invaded && !defeatStarted) {
					defeatStarted = true;
					if(DB.arenaMode) arenaVictoryStart();
					else photonView.RPC("defeatRPC", PhotonTargets.All);
				}
			}

			// Spawning is master-only, and executeSpawn relays each spawn to the other clients.
			if(PhotonNetwork.isMasterClient && !DB.spawningDisabled && !defeatStarted) {
				SpawnEnemies();
			}

			if(DB.tutorialMode) {
				Tutorial();

			}
	
			 // A positive forceActorListRebuild counts down and triggers one buildHeroList when it
			 // reaches zero.
			 if(forceActorListRebuild > 0) {
			 	forceActorListRebuild -= Time.deltaTime;
			 	if(forceActorListRebuild <= 0) buildHeroList();
			}


		}
		else {
			// When the countdown ends (or at once offline), the screen fades in, the camera starts
			// centring, music starts and actorList is built. Non-master clients look up the map by
			// its "Map" tag, since they did not create it and activeBackground is still null.
			shortCountdown -= Time.deltaTime;
			if(shortCountdown <= 0 || PhotonNetwork.offlineMode) {
				fade = false;
				centerCamera = true;
				startMusic();
				buildHeroList();
				shortCountdown = 0;
				if(activeBackground == null) {
					GameObject tempBackground = GameObject.FindWithTag("Map");
					if(tempBackground != null) {
						activeBackground = tempBackground.GetComponent<Background>();
					}
				}
			}
		}
	}
	else {
		waitForReadySignal();
	}

	// Each client sends ReadyUp to all, including itself, once the delay ends. waitForReadySignal
	// compares the received count to the room's player count.
	if(readyBroadcastDelay > 0) {
		readyBroadcastDelay -= Time.deltaTime;
		if(readyBroadcastDelay <= 0 || PhotonNetwork.offlineMode) {
			readyBroadcastDelay = 0;
			photonView.RPC ("ReadyUp", PhotonTargets.All);
		}
	}


	cameraAnimation();
	UIAnimation();
	faderAnimation();
	timeDilation();
	// If both flags were somehow set, the victory sequence takes precedence over defeat. The arena
	// wave reward sequence runs independently of both.
	if(victoryStep >= 1) VictorySequence();
	else if(defeatStep >= 1) DefeatSequence();

	if(waveRewardStep >=1) WaveRewardSequence();
}

/// <summary>
/// A single-player pause sets the time scale to 0.00001 rather than 0. The UI animations divide by
/// Time.timeScale, and a nonzero scale keeps that division finite. Multiplayer pause does not slow
/// time.
/// </summary>
void timeDilation() {
	if(pauseActive && !DB.multiplayer)  {
		Time.timeScale = 0.00001f;
	}
	else if(slowmo) {
		if(Time.timeScale != 0.1f) Time.timeScale = 0.1f;
	}
	else {
		// Any actor with suppressTime above zero slows the game to 0.1 speed. The loop ends early
		// by jumping i to the array length.
		bool dilation = false;
		for(int i=0;i<actorList.Length;i++) {
			if(actorList[i] != null && actorList[i].suppressTime > 0) {
				dilation = true;
				i = actorList.Length;
			}
		}
		if(dilation) {
			if(Time.timeScale != 0.1f) Time.timeScale = 0.1f;
		}
		else {
			if(Time.timeScale != 1) Time.timeScale = 1;
		}
	}



		// The background dims while any actor has dimBackground above zero.
		if(activeBackground != null) {
			bool dimNeeded = false;
			for(int i=0;i<actorList.Length;i++) {
				if(actorList[i] != null && actorList[i].dimBackground > 0) {
					dimNeeded = true;
					i = actorList.Length;
				}
			}
			if(dimNeeded) {
				activeBackground.dim = true;
			}
			else {
				activeBackground.dim = false;
			}
		}

		// Bloom starting at 1.0 gives intensity 20 and reaches zero after about 0.87 seconds. The
		// settings are copied, edited and assigned back into the shared profile.
		if(bloomPercentage > 0) {
			bloomPercentage -= Time.deltaTime*1.15f;
			if(bloomPercentage < 0) bloomPercentage = 0;
			var bloom = ppProfile.bloom.settings;
			bloom.bloom.intensity = bloomPercentage*20;
			ppProfile.bloom.settings = bloom;
		}
}

/// <summary>
/// Eases the camera root toward the origin by 2 times deltaTime per frame, for as long as
/// centerCamera is set and the position is not exactly zero.
/// </summary>
void cameraAnimation() {
	if(
		(centerCamera && cameraRoot.position.x != 0
		|| centerCamera && cameraRoot.position.y != 0
		|| centerCamera && cameraRoot.position.z != 0)) {

		cameraRoot.position = Vector3.Lerp(cameraRoot.position,new Vector3(0,0,0),2f*Time.deltaTime);
	}
}

void UIAnimation() {
	if(DB.arenaMode) {

		// The wave number fades at 1 alpha per second. At zero the text is restored to opaque and
		// UpdateWaveCount shows the new arenaWave with its 1.7 pop, which the next block shrinks
		// back to 1.
		if(fadeWaveCounter) {
			float currentAlpha = waveText.color.a;
			currentAlpha -= Time.deltaTime*1f;
			if(currentAlpha <= 0) {
				waveText.color = new Color(1,1,1,1);
				UpdateWaveCount();
				fadeWaveCounter = false;
			}
			else {
				waveText.color = new Color(1,1,1,currentAlpha);
			}
		}

		if(waveTransforms[1].localScale.x > 1) {
			waveTransforms[1].localScale = Vector3.Lerp(waveTransforms[1].localScale,new Vector3(1f,1f,1f),Time.deltaTime*8f);
		}
	}

	// Progress dots are driven from here each frame through RemoteUpdate.
	progressBarSequence();

	for(int i=0;i<progressDots.Length;i++) {
		if(progressDots[i] != null) {
			progressDots[i].RemoteUpdate();
		}
	}

	// Panels are revealed by victoryStep thresholds. From step 4 the XP bar lerps toward
	// xpBarWhite's width, so the white bar leads and the coloured bar catches up.
	if(victoryStep >= 3) {
		xpFrame.localScale = Vector3.Lerp(xpFrame.localScale, new Vector3(2.76f,2.76f,2.76f), Time.deltaTime*15f);
	}

	if(victoryStep >= 4) {
		xpGainDisplay.localScale = Vector3.Lerp(xpGainDisplay.localScale, new Vector3(0.0225f,0.0225f,0.0225f), Time.deltaTime*15f);
		xpBar.localScale = Vector3.Lerp(xpBar.localScale, xpBarWhite.localScale, Time.deltaTime*12f);
	}

	if(victoryStep >= 8) {
		bonusXPText.localScale = Vector3.Lerp(bonusXPText.localScale, new Vector3(0.0225f,0.0225f,0.0225f), Time.deltaTime*15f);
	}

	// The XP bar fades at 2 alpha per second. Entry [1] of each text pair tracks 0.3 below entry
	// [0].
	if(hideXPBar) {
		xpBarFade[2].enabled = false;
		if(xpBarFade[0].color.a > 0) {
			for(int i=0;i<xpBarFade.Length;i++) {
				xpBarFade[i].color = new Color(xpBarFade[i].color.r,xpBarFade[i].color.g,xpBarFade[i].color.b,xpBarFade[i].color.a-Time.deltaTime*2f);
			}
			partyLevelText[0].color = new Color(partyLevelText[0].color.r,partyLevelText[0].color.g,partyLevelText[0].color.b,xpBarFade[0].color.a);
			partyLevelText[1].color = new Color(partyLevelText[1].color.r,partyLevelText[1].color.g,partyLevelText[1].color.b,xpBarFade[0].color.a-0.3f);
			xpGainText[0].color = new Color(xpGainText[0].color.r,xpGainText[0].color.g,xpGainText[0].color.b,xpBarFade[0].color.a);
			xpGainText[1].color = new Color(xpGainText[1].color.r,xpGainText[1].color.g,xpGainText[1].color.b,xpBarFade[0].color.a-0.3f);
			bonuxXPFade[0].color = xpGainText[0].color;
			bonuxXPFade[1].color = xpGainText[1].color;
		}
	}

	// Currency and item panels fade the same way and stop once the leading alpha reaches zero.
	// VictorySequence and WaveRewardSequence restore full alpha before reusing them.
	if(fadeCurrencyDisplay) {
		if(currencyGainIcon[0].color.a > 0) {
			currencyGainIcon[0].color = new Color(currencyGainIcon[0].color.r,currencyGainIcon[0].color.g,currencyGainIcon[0].color.b,currencyGainIcon[0].color.a-Time.deltaTime*2f);
			currencyGainIcon[1].color = new Color(currencyGainIcon[1].color.r,currencyGainIcon[1].color.g,currencyGainIcon[1].color.b,currencyGainIcon[0].color.a-0.3f);
			currencyGainTitle[0].color = currencyGainIcon[0].color;
			currencyGainTitle[1].color = new Color(currencyGainTitle[1].color.r,currencyGainTitle[1].color.g,currencyGainTitle[1].color.b,currencyGainIcon[1].color.a);
			currencyGainText[0].color = currencyGainIcon[0].color;
			currencyGainText[1].color = currencyGainTitle[1].color;
		}

		if(itemText[0].color.a > 0) {
			itemText[0].color = new Color(itemText[0].color.r,itemText[0].color.g,itemText[0].color.b,itemText[0].color.a-Time.deltaTime*2f);
			itemText[1].color = new Color(itemText[1].color.r,itemText[1].color.g,itemText[1].color.b,itemText[0].color.a-0.3f);
			itemTextTitle[0].color = itemText[0].color;
			itemTextTitle[1].color = itemText[1].color;
			itemIcon.color = new Color(itemIcon.color.r,itemIcon.color.g,itemIcon.color.b,itemText[0].color.a);
			itemBorder.color = new Color(itemBorder.color.r,itemBorder.color.g,itemBorder.color.b,itemText[0].color.a);
			itemBackground.color = new Color(itemBackground.color.r,itemBackground.color.g,itemBackground.color.b,itemText[1].color.a);
		}
	}

	// Panels shown at 1.3 scale settle to 1 while the victory or wave-reward sequence is active.
	if(victoryStep >= 3 || waveRewardStep > 0) {
		currencyGainGroup.localScale = Vector3.Lerp(currencyGainGroup.localScale, new Vector3(1f,1f,1f), Time.deltaTime*15f);
	}

	if(victoryStep >= 8 && DB.arenaMode) {
		wavesClearedGroup.localScale = Vector3.Lerp(wavesClearedGroup.localScale, new Vector3(1,1,1), Time.deltaTime*15f);
	}

	if(DB.arenaMode && victoryStep >= 8) {
		arenaTotalsGroup.localScale = Vector3.Lerp(arenaTotalsGroup.localScale, new Vector3(1,1,1), Time.deltaTime*15f);
	}

	if(victoryStep >= 8) {
		itemGainGroup.localScale = Vector3.Lerp(itemGainGroup.localScale, new Vector3(1f,1f,1f), Time.deltaTime*15f);
	}

	// The level-up text settles toward 0.3623 scale. After levelUpSkillGainTimer's 1.25 seconds it
	// is moved to y = 50, out of view.
	if(victoryStep >= 6) {
		levelUpSkillGroup.localScale = Vector3.Lerp(levelUpSkillGroup.localScale, new Vector3(0.3623f,0.3623f,0.3623f), Time.deltaTime*15f);
		if(levelUpSkillGainTimer > 0) {
			levelUpSkillGainTimer -= Time.deltaTime;
			if(levelUpSkillGainTimer <= 0) {
				levelUpSkillGroup.localPosition = new Vector3(0,50,0);
			}
		}
	}

	for(int i=0;i<3;i++) {
		chaserLights[i].enabled = false;
	}

	if(selectedHero != null && defeatStarted) {
		selectedHero = null;
	}

	// Buttons shrink to zero with no hero selected or with the UI hidden. Dividing by
	// Time.timeScale keeps them animating at normal speed under 0.1 slow motion: at 60 fps, 20 ×
	// 0.00167 / 0.1 gives the same 0.33 step as 20 × 0.0167 at full speed.
	if(selectedHero == null || DB.hideUI) {
		for(int i=0;i<abilityButtons.Length;i++) {
			if(abilityButtons[i].localScale.x > 0) {
				abilityButtons[i].localScale = Vector3.Lerp(abilityButtons[i].localScale, Vector3.zero, 20f*Time.deltaTime/Time.timeScale);
				if(abilityButtons[i].localScale.x <= 0.01) {
					abilityButtons[i].localScale = Vector3.zero;
				}
			}
		}
	}
	else {

		// Only slots below coreSkillsAvailable are animated. They grow in from below 1, or settle
		// back from the 1.55 press pop.
		for(int i=0;i<selectedHero.coreSkillsAvailable;i++) {
			if(abilityButtons[i].localScale.x < 1) {
				abilityButtons[i].localScale = Vector3.Lerp(abilityButtons[i].localScale, new Vector3(1f,1f,1f), 20f*Time.deltaTime/Time.timeScale);
				if(abilityButtons[i].localScale.x >= 0.99) {
					abilityButtons[i].localScale = new Vector3(1f,1f,1f);
				}
			}
			else if(abilityButtons[i].localScale.x > 1) {
				abilityButtons[i].localScale = Vector3.Lerp(abilityButtons[i].localScale, new Vector3(1f,1f,1f), 18f*Time.deltaTime/Time.timeScale);
				if(abilityButtons[i].localScale.x <= 1.005) {
					abilityButtons[i].localScale = new Vector3(1f,1f,1f);
				}
			}
		}

		// The queued special's chaser light scrolls its texture one unit per second, wrapping
		// inside 0 to 1.
		if(selectedHero.queuedSpecial != -1) {
			chaserLights[selectedHero.queuedSpecial].enabled = true;
			float scroll = chaserLights[selectedHero.queuedSpecial].material.mainTextureOffset.y;
			scroll += Time.deltaTime;
			if(scroll > 1) scroll -= 1;
			chaserLights[selectedHero.queuedSpecial].material.mainTextureOffset = new Vector2(0,scroll);
		}

		for(int i=0;i<selectedHero.specials.Length;i++) {
			if(selectedHero.actionList.actionList[selectedHero.specials[i]].charges == 0) {
				// The shade height is the remaining fraction of cooldown.x, never below zero,
				// times 0.9. With cooldown.x 10 and recharge 4 it is 0.6, so the shade scale is
				// 0.54.
				float shadeHeight = (selectedHero.actionList.actionList[selectedHero.specials[i]].cooldown.x - selectedHero.actionList.actionList[selectedHero.specials[i]].recharge)/selectedHero.actionList.actionList[selectedHero.specials[i]].cooldown.x;
				if(shadeHeight < 0) shadeHeight = 0;
				abilityShades[i].localScale = new Vector3(abilityShades[i].localScale.x,0.9f*shadeHeight,abilityShades[i].localScale.z);
			}
			else {
				abilityShades[i].localScale = new Vector3(abilityShades[i].localScale.x,0,abilityShades[i].localScale.z);
			}
		}
	}

	// Press flashes fade at 5 alpha per second in real time. The colour is forced to white as it
	// fades.
	for(int j=0;j<abilityFlash.Length;j++) {
		if(abilityFlash[j].color.a > 0) {
			float currentAlpha = abilityFlash[j].color.a - 5f*Time.deltaTime/Time.timeScale;
			abilityFlash[j].color = new Color(1,1,1,currentAlpha);
		}
	}

}

/// <summary>
/// Master-only pull driver. Each spawn group's timeDelay is measured from the start of its pull,
/// and at most one group spawns per frame. Spawning stops at the end of the quest's pull list or at
/// a -1 entry.
/// </summary>
void SpawnEnemies() {
	if(spawnDelay<=0) {
		if(currentPull < DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls.Length && DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls[currentPull] != -1) {
			int whichPull = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls[currentPull];
			int whichZone = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pullZones[currentPull];
			pullTime += Time.deltaTime;
			if(currentSpawnGroup < DB.zones.zones[whichZone].pulls[whichPull].spawnGroups.Length && pullTime >= DB.zones.zones[whichZone].pulls[whichPull].spawnGroups[currentSpawnGroup].timeDelay) {
				for(int i=0;i<DB.zones.zones[whichZone].pulls[whichPull].spawnGroups[currentSpawnGroup].enemies.Length;i++) {
					spawnEnemy(DB.zones.zones[whichZone].pulls[whichPull].spawnGroups[currentSpawnGroup].enemies[i], DB.zones.zones[whichZone].pulls[whichPull].spawnGroups[currentSpawnGroup].rightSide, new Vector3(-1,-1,-1));
				}
				currentSpawnGroup++;
			}
			else if(currentSpawnGroup >= DB.zones.zones[whichZone].pulls[whichPull].spawnGroups.Length) {
				// After the last group, the pull waits for every living activePull actor to die.
				// Then the 0.08-second buffer runs out, then any boss delayedVictory, before
				// advancing.
				bool pullCleared = true;
				for(int i=0;i<actorList.Length;i++) {
					if(actorList[i] != null && actorList[i].activePull && actorList[i].health > 0) {
						pullCleared = false;
						pullTimeBuffer = 0.08f;
					}
				}
				if(pullCleared && pullTimeBuffer > 0) {
					pullTimeBuffer -= Time.deltaTime;
				}
				else if(pullCleared && delayedVictory > 0) {
					delayedVictory -= Time.deltaTime;
				}
				else if(pullCleared && pullTimeBuffer <= 0 && delayedVictory <= 0) {
					currentPull++;
					// Story quests animate the next progress dot. The arena bumps the wave on
					// every client and wraps currentPull to 0, so its pulls repeat and the
					// end-of-list test below does not fire unless pulls[0] is -1.
					if(currentPull < DB.pullCount && !DB.arenaMode) photonView.RPC ("progressBarShow", PhotonTargets.All, currentPull);
					if(DB.arenaMode) photonView.RPC ("advanceArenaWave", PhotonTargets.All);
					if(DB.arenaMode && currentPull >= DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls.Length) currentPull = 0;
					pullTimeBuffer = 0.08f;
					currentSpawnGroup = 0;
					pullTime = 0;
					for(int i=0;i<actorList.Length;i++) {
						if(actorList[i] != null)
							actorList[i].activePull = false;
					}
					// Running past the last pull, or onto a -1 entry, means the quest is won.
					// Otherwise the next pull waits a random 1 to 2.5 seconds.
					if(currentPull >= DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls.Length || (currentPull < DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls.Length && DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].pulls[currentPull] == -1)) {
						if(!DB.tutorialMode && !defeatStarted) victoryStart();
					}
					else {
						spawnDelay = Random.Range(1f,2.5f);
					}
				}
			}
		}
	}
	else {
		spawnDelay -= Time.deltaTime;
	}
}

/// <summary>
/// Sends the quest's reward parameters to every client. The enchant of -1 is replaced inside
/// victoryRPC when the reward is an item.
/// </summary>
void victoryStart() {
	int passType = (int)DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].reward;
	int passAmount = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].rewardAmount;
	int passEnchant = -1;
	int passXP = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].xpGain;
	int passBaseGold = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].baseGold;
	int passLevel = DB.zones.zones[DB.activeZone].generatedQuests[DB.activeQuest].level;
	photonView.RPC("victoryRPC",PhotonTargets.All,passType,passAmount,passEnchant,passXP,passBaseGold,passLevel);
}

/// <summary>
/// An arena run ends as a gold reward of 0, with the wave XP summed by WaveRewardSequence rounded
/// to a whole number. In arena mode, step 8 of VictorySequence branches to the totals panel before
/// the gold branch.
/// </summary>
void arenaVictoryStart() {
	int passType = (int)questReward.gold;
	int passAmount = 0;
	int passEnchant = -1;
	int passXP = Mathf.RoundToInt(totalArenaXP);
	int passBaseGold = 0;
	int passLevel = 15;
	photonView.RPC("victoryRPC",PhotonTargets.All,passType,passAmount,passEnchant,passXP,passBaseGold,passLevel);
}

/// <summary>
/// Runs on every client. It restarts the dot animation toward the given pull, which is at least 1
/// here, since progressBarSequence also touches the previous dot.
/// </summary>
[PunRPC] void progressBarShow(int whatPullToShow) {
if(!DB.tutorialMode) {
progressBarSequenceTime = 0;
progressBarSequenceActive = true;
progressBarSequencePull = whatPullToShow;
progressBarSequenceStep = 0;
for(int i=0;i<progressDots.Length;i++) {
	if(progressDots[i] != null) {
		progressDots[i].show = true;
	}
}
}
}

/// <summary>
/// arenaWave still holds the wave just cleared when it is compared to the record. Clearing wave 8
/// over a record of 7 sets the record to 8.
/// </summary>
[PunRPC] void advanceArenaWave() {
if(arenaWave > DB.arenaRecord) {
DB.arenaRecord = arenaWave;
weSetArenaRecord = true;
}
		arenaWave++;
		// Per-wave level step by new wave number: 2 above 5, 3 above 15, 4 above 25, 5 above 35,
		// otherwise 1. Moving to wave 12 adds 2 levels.
		int mobScaleAdjust = 1;
		if(arenaWave > 35) mobScaleAdjust = 5;
		else if(arenaWave > 25) mobScaleAdjust = 4;
		else if(arenaWave > 15) mobScaleAdjust = 3;
		else if(arenaWave > 5) mobScaleAdjust = 2;

		// Every AI, non-minion actor in the list, pooled ones included, gains the per-level weapon
		// power and maximum health times the step. Current health is not changed here.
		for(int i=0;i<actorList.Length;i++) {
			if(actorList[i] != null && actorList[i].AI && !actorList[i].isHeroMinion) {
				int whatEnemy = (int)actorList[i].enemyType;
				actorList[i].stats.weaponPower += DB.enemies.enemies[whatEnemy].statsPerLevel.weaponPower*mobScaleAdjust;
				actorList[i].stats.maxHealth += DB.enemies.enemies[whatEnemy].statsPerLevel.maxHealth*mobScaleAdjust;
			}
		}

		arenaMobLevel += mobScaleAdjust;

		fadeWaveCounter = true;
		waveRewardStep = 1;

}

/// <summary>
/// One second after showing, the new pull's dot grows and the previous dot is marked cleared. Three
/// seconds after that, every dot hides again.
/// </summary>
void progressBarSequence() {
	if(progressBarSequenceActive) {
		progressBarSequenceTime += Time.deltaTime;
		if(progressBarSequenceStep == 0 && progressBarSequenceTime >= 1f) {
			progressDots[progressBarSequencePull].grow = true;
			progressDots[progressBarSequencePull-1].grow = false;
			progressDots[progressBarSequencePull-1].cleared = true;
			progressBarSequenceStep++;
			progressBarSequenceTime = 0;
		}
		if(progressBarSequenceStep == 1 && progressBarSequenceTime >= 3f) {
			progressBarSequenceStep = 2;
			progressBarSequenceTime = 0;
			for(int i=0;i<progressDots.Length;i++) {
				if(progressDots[i] != null) {
					progressDots[i].show = false;
				}
			}
		}
	}
}


[PunRPC] void victoryRPC(int rewardType, int rewardAmount, int rewardEnchant, int XP, int baseGold, int theQuestLevel) {
	victoryRewardType = rewardType;
	victoryRewardAmount = rewardAmount;
	victoryEnchant = rewardEnchant;
	victoryXP = XP;
	victoryBaseGold = baseGold;
	if(victoryRewardType == (int)questReward.item) { // Item
	// Item rewards are rolled inside the RPC, so each client calls generateItem itself with these
	// arguments. The item id is carried in victoryRewardAmount and its rank in victoryEnchant.
	itemInstance rewardItem = DB.generateItem(theQuestLevel,false,true,30,50);
	victoryRewardAmount = (int)rewardItem.id;
	victoryEnchant = rewardItem.rank;
	}
	else if(victoryRewardType == (int)questReward.boss) { // Boss: an item, and 2.5 times the XP
	itemInstance rewardItem = DB.generateItem(theQuestLevel,true,true,40,55);
	victoryRewardAmount = (int)rewardItem.id;
	victoryEnchant = rewardItem.rank + 1;
	}

	// Ends play locally: stops music, locks input, clears drag lines and party frames, and drops
	// the selection before the timeline starts.
	music.Stop();
	killInput = true;
	for(int i=0;i<fingerInfo.Length;i++) {
		fingerInfo[i].hideLine();
	}
	for(int i=0;i<partyFrames.Length;i++) {
		partyFrames[i].hide();
	}
	selectedHero = null;
	selectionEffect.endEffect();
	victorySequenceTime = 0;
	victoryStep = 1;
	if(DB.bossQuest) DB.zones.zones[DB.activeZone].bossDefeated = true;
	// Beating the boss quest of zone index 4 for the first time routes the scene change to
	// "thanks" instead of the main menu.
	if(DB.bossQuest && DB.activeZone == 4 && DB.thanksForPlaying == 0) {
		DB.thanksForPlaying = 1;
		thanksForPlayingScene = true;
	}
}

/// <summary>
/// Same local teardown as victory, then DefeatSequence runs from step 1. Setting defeatStarted here
/// also stops SpawnEnemies on the master client.
/// </summary>
[PunRPC] void defeatRPC() {
	defeatStarted = true;
	music.Stop();
	killInput = true;
	for(int i=0;i<fingerInfo.Length;i++) {
		fingerInfo[i].hideLine();
	}
	for(int i=0;i<partyFrames.Length;i++) {
		partyFrames[i].hide();
	}
	selectedHero = null;
	selectionEffect.endEffect();
	defeatSequenceTime = 0;
	defeatStep = 1;
}

/// <summary>
/// Each step fires once the absolute time since victory reaches its threshold. When a step is
/// skipped, the next one fires as soon as its time has already passed.
/// </summary>
void VictorySequence() {
	victorySequenceTime += Time.deltaTime;

	if(victoryStep == 1 && victorySequenceTime >= 1) {
		victoryStep++;
		for(int i=0;i<actorList.Length;i++) {
			// The first four controllable heroes walk to their victory positions. Every hero,
			// local or remote, is flagged endingSequence.
			if(actorList[i] != null && actorList[i].controllable && actorList[i].isHero && i<4) {
				actorList[i].moveCommand(victoryPositions[i]);
				actorList[i].myTarget = null;
			}
			if(actorList[i] != null && actorList[i].isHero) {
				actorList[i].endingSequence = true;
			}
		}
		music.clip = (AudioClip)Resources.Load("Music/VICTORY2");
		music.volume = DB.masterVolume*DB.musicVolume;
		music.Play();
		music.loop = false;
	}
	else if(victoryStep == 2 && victorySequenceTime >= 2) {
		victoryStep++;
		VictoryEffect.Play(new Vector3(0,1.75f,0));
	}
	else if(victoryStep == 3 && victorySequenceTime >= 4.53f) {

		victoryStep++;
		xpBarFade[2].enabled = false;
		xpFrame.position = new Vector3(0,2.5f,1.43f);
		if(DB.level < 30) {
		partyLevelText[0].text = "Party Lv. " + DB.level;
		partyLevelText[1].text = partyLevelText[0].text;
		}
		else {
		partyLevelText[0].text = "Party Lv. MAX";
		partyLevelText[1].text = partyLevelText[0].text;
		}
		xpFrame.localScale = new Vector3(3.5f,3.5f,3.5f);

		xpGainText[0].text = string.Empty;
		xpGainText[1].text = string.Empty;

		// The bar starts at the party's current progress, DB.xp divided by the XP needed for this
		// level.
		float xpPercentage = ((float)DB.xp/(float)DB.xpTable[DB.level]);
		xpBar.localScale = new Vector3(xpPercentage,xpBar.localScale.y,xpBar.localScale.z);
		xpBarWhite.localScale = xpBar.localScale;
		if(!DB.arenaMode) {
			currencyGainGroup.position = new Vector3(0,-1.67f,-2.54f);

			currencyGainIcon[0].sprite = currencyIcons[0];
			currencyGainIcon[1].sprite = currencyIcons[3];
			currencyGainTitle[0].text = "Gold Earned";
			currencyGainTitle[1].text = currencyGainTitle[0].text;
			// The gold multiplier is 1 plus the positive bonusGold of heroes in slots 0 to 3,
			// capped at 3. Base gold 100 with bonuses of 0.25 and 0.5 pays 175. Three heroes at
			// 0.8 would give 3.4, capped to 3.
			float goldBonus = 1f;
			for(int i=0;i<4;i++) {
				if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusGold > 0) {
					goldBonus += actorList[i].stats.bonusGold;
				}
			}
			if(goldBonus > 3) goldBonus = 3;

			float gold = victoryBaseGold;
			gold *= goldBonus;
			victoryBaseGold = (int)Mathf.Round(gold);
			DB.gold += victoryBaseGold;
			currencyGainText[0].text = victoryBaseGold.ToString();
			currencyGainText[1].text = currencyGainText[0].text;
			// Shifting the text left by half its right bound's x centres it about the group.
			float adjustPosition = currencyGainTextBounds.bounds.max.x/2;
			currencyTextCentering.position = new Vector3(-adjustPosition,currencyTextCentering.position.y,currencyTextCentering.position.z);
			currencyGainGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
		}
	}
	else if(victoryStep == 4 && victorySequenceTime >= 5.3f) {
		victoryStep++;

		// The XP multiplier works like the gold one, and a boss reward then multiplies by 2.5.
		// Thus 200 XP with a 1.2 bonus on a boss quest gives 600.
		float xpBonus = 1f;
		for(int i=0;i<4;i++) {
			if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusXP > 0) {
				xpBonus += actorList[i].stats.bonusXP;
			}
		}
		if(xpBonus > 3) xpBonus = 3;
		
		float xp = victoryXP;
		xp *= xpBonus;
		if(victoryRewardType == (int)questReward.boss)
			xp *= 2.5f;
		victoryXP = (int)Mathf.Round(xp);
		DB.xp += victoryXP;

	}
	else if(victoryStep == 5 && victorySequenceTime >= 5.3f) {
		victoryStep++;

		xpGainDisplay.localScale = new Vector3(0.0293f,0.0293f,0.0293f);
		xpGainText[0].text = "+" + victoryXP + " xp";
		xpGainText[1].text = xpGainText[0].text;

		
		xpBarFade[2].enabled = true;
		// If the gain reaches the level threshold, the white bar fills and step 6 levels up.
		// Otherwise step 7 is reached directly and the white bar shows the new fraction.
		if(DB.xp >= DB.xpTable[DB.level]) {
			xpBarWhite.localScale = new Vector3(1f,xpBar.localScale.y,xpBar.localScale.z);
		}
		else {
			victoryStep++;
			float xpPercentage = ((float)DB.xp/(float)DB.xpTable[DB.level]);
			xpBarWhite.localScale = new Vector3(xpPercentage,xpBar.localScale.y,xpBar.localScale.z);
		}
	}
	else if(victoryStep == 6 && victorySequenceTime >= 5.5f) {
		victoryStep++;
		// A level-up subtracts the threshold and raises the level up to 30. The skill points for
		// the new level come from skillPointGainTable.
		DB.xp -= DB.xpTable[DB.level];
		globalSounds.Play(6);
		if(DB.level < 30) DB.level += 1;
		levelUpSkillGainTimer = 1.25f;
		levelUpSkillGroup.localPosition = new Vector3(0,-0.632f,0); 
		int skillPointReward = DB.skillPointGainTable[DB.level];
		DB.skillPoints += skillPointReward;
			

		if(skillPointReward == 1) {
			levelUpSkillText[0].text = "+1 Skill Point";
		}
		else {
			levelUpSkillText[0].text = "+" + skillPointReward + " Skill Points";
		}
		levelUpSkillText[1].text = levelUpSkillText[0].text;
		float adjustPosition = levelUpSkillTextBound.bounds.max.x/2;
		levelUpSkillCenter.position = new Vector3(-adjustPosition,levelUpSkillCenter.position.y,levelUpSkillCenter.position.z);
		levelUpSkillGroup.localScale = new Vector3(0.48f,0.48f,0.48f);


		if(DB.level < 30) {
		partyLevelText[0].text = "Party Lv. " + DB.level;
		partyLevelText[1].text = partyLevelText[0].text;
		}
		else {
		partyLevelText[0].text = "Party Lv. MAX";
		partyLevelText[1].text = partyLevelText[0].text;
		}


		xpBar.localScale = new Vector3(0,xpBar.localScale.y,xpBar.localScale.z);

		// Leftover XP that still meets the next threshold steps back to 6 and rewinds the clock to
		// 5.3, repeating the 0.2-second level-up. With 250 XP against thresholds of 100 then 120,
		// it levels twice and keeps 30.
		if(DB.xp >= DB.xpTable[DB.level]) {
			victoryStep-=1;
			victorySequenceTime = 5.3f;
			xpBarWhite.localScale = new Vector3(1f,xpBar.localScale.y,xpBar.localScale.z);
		}
		else {
			float xpPercentage = ((float)DB.xp/(float)DB.xpTable[DB.level]);
			xpBarWhite.localScale = new Vector3(xpPercentage,xpBar.localScale.y,xpBar.localScale.z);
		}
	}
	else if(victoryStep == 7 && victorySequenceTime >= 7.25f) {
		victoryStep++;
		// The XP bar stays up when the quest reward is itself XP, because steps 50 and 51 animate
		// it further.
		if(victoryRewardType != (int)questReward.xp) hideXPBar = true;
		fadeCurrencyDisplay = true;
	}
	else if(victoryStep == 8 && victorySequenceTime >= 8.25f) {
		victoryStep++;

		// The arena jumps to step 20. It fills the gold, crystal and skill-point totals collected
		// over all waves, each centred by half its text bounds.
		if(DB.arenaMode) {
		victoryStep = 20;
		arenaTotalsGroup.position = new Vector3(0,0.5f,1.43f);
		arenaTotalsText[0].text = totalArenaGold.ToString();
		arenaTotalsText[1].text = arenaTotalsText[0].text;
		float adjustPosition = arenaTotalTextBounds[0].bounds.max.x/2;
		arenaTotalsTextCentering[0].position = new Vector3(-adjustPosition,arenaTotalsTextCentering[0].position.y,arenaTotalsTextCentering[0].position.z);
		arenaTotalsText[2].text = totalArenaCrystals.ToString();
		arenaTotalsText[3].text = arenaTotalsText[2].text;
		adjustPosition = arenaTotalTextBounds[1].bounds.max.x/2;
		arenaTotalsTextCentering[1].position = new Vector3(-adjustPosition,arenaTotalsTextCentering[1].position.y,arenaTotalsTextCentering[1].position.z);
		arenaTotalsText[4].text = totalArenaSkills.ToString();
		arenaTotalsText[5].text = arenaTotalsText[4].text;
		adjustPosition = arenaTotalTextBounds[2].bounds.max.x/2;
		arenaTotalsTextCentering[2].position = new Vector3(-adjustPosition,arenaTotalsTextCentering[2].position.y,arenaTotalsTextCentering[2].position.z);
		arenaTotalsGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
		}
		else {
		// Before the reward panel is reused, it is parked out of view and its fade is undone, so
		// the earlier gold display does not carry over.
		currencyGainGroup.position = new Vector3(0,100,-2.54f);
		fadeCurrencyDisplay = false;
		currencyTextCentering.position = new Vector3(0,currencyTextCentering.position.y,currencyTextCentering.position.z);
		currencyGainIcon[0].color = new Color(currencyGainIcon[0].color.r,currencyGainIcon[0].color.g,currencyGainIcon[0].color.b,1);
		currencyGainIcon[1].color = new Color(currencyGainIcon[1].color.r,currencyGainIcon[1].color.g,currencyGainIcon[1].color.b,1);
		currencyGainTitle[0].color = currencyGainIcon[0].color;
		currencyGainTitle[1].color = new Color(currencyGainTitle[1].color.r,currencyGainTitle[1].color.g,currencyGainTitle[1].color.b,1);
		currencyGainText[0].color = currencyGainIcon[0].color;
		currencyGainText[1].color = currencyGainTitle[1].color;

		itemText[0].color = new Color(itemText[0].color.r,itemText[0].color.g,itemText[0].color.b,1);
		itemText[1].color = new Color(itemText[1].color.r,itemText[1].color.g,itemText[1].color.b,1);
		itemTextTitle[0].color = itemText[0].color;
		itemTextTitle[1].color = itemText[1].color;

		itemIcon.color = new Color(itemIcon.color.r,itemIcon.color.g,itemIcon.color.b,itemText[0].color.a);
		itemBorder.color = new Color(itemBorder.color.r,itemBorder.color.g,itemBorder.color.b,itemText[0].color.a);
		itemBackground.color = new Color(itemBackground.color.r,itemBackground.color.g,itemBackground.color.b,itemText[1].color.a);


		if(victoryRewardType == (int)questReward.gold) {
			currencyGainGroup.position = new Vector3(0,2.5f,1.43f);
			
			currencyGainIcon[0].sprite = currencyIcons[0];
			currencyGainIcon[1].sprite = currencyIcons[3];
			currencyGainTitle[0].text = "Bonus Gold!";
			currencyGainTitle[1].text = currencyGainTitle[0].text;

			// Bonus gold uses the same capped gold multiplier as the base gold.
			float goldBonus = 1f;
			for(int i=0;i<4;i++) {
				if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusGold > 0) {
					goldBonus += actorList[i].stats.bonusGold;
				}
			}
			if(goldBonus > 3) goldBonus = 3;

			float gold = victoryRewardAmount;
			gold *= goldBonus;
			victoryRewardAmount = (int)Mathf.Round(gold);

			DB.gold += victoryRewardAmount;
			currencyGainText[0].text = victoryRewardAmount.ToString();
			currencyGainText[1].text = currencyGainText[0].text;

			float adjustPosition = currencyGainTextBounds.bounds.max.x/2;
			currencyTextCentering.position = new Vector3(-adjustPosition,currencyTextCentering.position.y,currencyTextCentering.position.z);
			currencyGainGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
		}
		else if(victoryRewardType == (int)questReward.item || victoryRewardType == (int)questReward.boss) {
			itemGainGroup.position = new Vector3(0,2.5f,1.43f);
			itemGainGroup.localScale = new Vector3(1.3f,1.3f,1.3f);

			itemText[0].text = DB.items.items[victoryRewardAmount].itemName;
			// A positive rank is shown as " +rank" after the name.
			if(victoryEnchant > 0) itemText[0].text += " +" + victoryEnchant;
			itemText[1].text = itemText[0].text;

			itemIcon.sprite = Resources.Load <Sprite> ("ItemIcons/" + DB.items.items[victoryRewardAmount].icon);
			// The border colour tier comes from rank. Non-trinkets step up at ranks 1, 2, 3, 4 and
			// 5 or more, while trinkets use pairs (1–2, 3–4, 5–6, 7–8, 9 or more). Rank 0 leaves
			// the border colour as it was.
			if((victoryEnchant == 1 && DB.items.items[victoryRewardAmount].itemType != ItemType.trinket) || (victoryEnchant >= 1 && victoryEnchant <= 2 && DB.items.items[victoryRewardAmount].itemType == ItemType.trinket))
				itemBorder.color = new Color(0.125f,0.718f,0.109f);
			else if((victoryEnchant == 2 && DB.items.items[victoryRewardAmount].itemType != ItemType.trinket) || (victoryEnchant >= 3 && victoryEnchant <= 4 && DB.items.items[victoryRewardAmount].itemType == ItemType.trinket))
				itemBorder.color = new Color(0f,0.59f,0.887f);
			else if((victoryEnchant == 3 && DB.items.items[victoryRewardAmount].itemType != ItemType.trinket) || (victoryEnchant >= 5 && victoryEnchant <= 6 && DB.items.items[victoryRewardAmount].itemType == ItemType.trinket))
				itemBorder.color = new Color(0.593f,0.23f,0.914f);
			else if((victoryEnchant == 4 && DB.items.items[victoryRewardAmount].itemType != ItemType.trinket) || (victoryEnchant >= 7 && victoryEnchant <= 8 && DB.items.items[victoryRewardAmount].itemType == ItemType.trinket))
				itemBorder.color = new Color(0.746f,0.48f,0f);
			else if((victoryEnchant >= 5 && DB.items.items[victoryRewardAmount].itemType != ItemType.trinket) || (victoryEnchant >= 9 && DB.items.items[victoryRewardAmount].itemType == ItemType.trinket))
				itemBorder.color = new Color(0.886f,0.05f,0.05f);

			// The item goes into the first empty inventory slot and the search stops there. If no
			// slot is empty, it is not stored.
			for(int i=0;i<DB.inventory.Length;i++) {
				if(DB.inventory[i].id == itemID.empty) {
					DB.inventory[i].id = (itemID)victoryRewardAmount;
					DB.inventory[i].rank = victoryEnchant;
					i = DB.inventory.Length;
				}
			}
		}
		else if(victoryRewardType == (int)questReward.skillpoints) {
			currencyGainGroup.position = new Vector3(0,2.5f,1.43f);
			currencyGainIcon[0].sprite = currencyIcons[1];
			currencyGainIcon[1].sprite = currencyIcons[4];
			currencyGainTitle[0].text = "Skill Points Acquired!";
			currencyGainTitle[1].text = currencyGainTitle[0].text;

			// Skill-point rewards are scaled by the XP multiplier, while crystal rewards below use
			// the gold multiplier.
			float xpBonus = 1f;
			for(int i=0;i<4;i++) {
				if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusXP > 0) {
					xpBonus += actorList[i].stats.bonusXP;
				}
			}
			if(xpBonus > 3) xpBonus = 3;
			float rewardAmount = victoryRewardAmount;
			rewardAmount *= xpBonus;
			victoryRewardAmount = (int)Mathf.Round(rewardAmount);
			DB.skillPoints += victoryRewardAmount;
			currencyGainText[0].text = victoryRewardAmount.ToString();
			currencyGainText[1].text = currencyGainText[0].text;
			float adjustPosition = currencyGainTextBounds.bounds.max.x/2;
			currencyTextCentering.position = new Vector3(-adjustPosition,currencyTextCentering.position.y,currencyTextCentering.position.z);
			currencyGainGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
		}
		else if(victoryRewardType == (int)questReward.crystals) {
			currencyGainGroup.position = new Vector3(0,2.5f,1.43f);
			currencyGainIcon[0].sprite = currencyIcons[2];
			currencyGainIcon[1].sprite = currencyIcons[5];
			currencyGainTitle[0].text = "Crystals Acquired!";
			currencyGainTitle[1].text = currencyGainTitle[0].text;


			float goldBonus = 1f;
			for(int i=0;i<4;i++) {
				if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusGold > 0) {
					goldBonus += actorList[i].stats.bonusGold;
				}
			}
			if(goldBonus > 3) goldBonus = 3;
			float crystalAmount = victoryRewardAmount;
			crystalAmount *= goldBonus;
			victoryRewardAmount = (int)Mathf.Round(crystalAmount);
			DB.crystals +=  victoryRewardAmount;
			currencyGainText[0].text = victoryRewardAmount.ToString();
			currencyGainText[1].text = currencyGainText[0].text;
			float adjustPosition = currencyGainTextBounds.bounds.max.x/2;
			currencyTextCentering.position = new Vector3(-adjustPosition,currencyTextCentering.position.y,currencyTextCentering.position.z);
			currencyGainGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
		}
		else if(victoryRewardType == (int)questReward.xp) {
			// An XP reward adds to the same bar. Step 50 then runs its own level-up loop, which
			// returns to step 9.
			float xpBonus = 1f;
			for(int i=0;i<4;i++) {
				if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusXP > 0) {
					xpBonus += actorList[i].stats.bonusXP;
				}
			}
			if(xpBonus > 3) xpBonus = 3;
			float xpAmount = victoryRewardAmount;
			xpAmount *= xpBonus;
			victoryRewardAmount = (int)Mathf.Round(xpAmount);
			DB.xp += victoryRewardAmount;

			xpGainText[0].text = "+" + victoryRewardAmount + " xp";
			xpGainText[1].text = xpGainText[0].text;

			bonusXPText.localPosition = new Vector3(bonusXPText.localPosition.x, -0.637f, bonusXPText.localPosition.z);
			bonusXPText.localScale = new Vector3(0.0293f,0.0293f,0.0293f);
			victoryStep = 50;
		}
		}
	}
	else if(victoryStep == 50 && victorySequenceTime >= 8.25f) {
	victoryStep++;
		xpBarFade[2].enabled = true;
		if(DB.xp >= DB.xpTable[DB.level]) {
			xpBarWhite.localScale = new Vector3(1f,xpBar.localScale.y,xpBar.localScale.z);
		}
		else {
			victoryStep = 9;
			float xpPercentage = ((float)DB.xp/(float)DB.xpTable[DB.level]);
			xpBarWhite.localScale = new Vector3(xpPercentage,xpBar.localScale.y,xpBar.localScale.z);
		}
	}
	else if(victoryStep == 51 && victorySequenceTime >= 8.45f) {
		DB.xp -= DB.xpTable[DB.level];
		globalSounds.Play(6);
		if(DB.level < 30) DB.level += 1;
		levelUpSkillGainTimer = 1.25f;
		levelUpSkillGroup.localPosition = new Vector3(0,-0.953f,0); 
		int skillPointReward = DB.skillPointGainTable[DB.level];
		DB.skillPoints += skillPointReward;

		if(skillPointReward == 1) {
			levelUpSkillText[0].text = "+1 Skill Point";
		}
		else {
			levelUpSkillText[0].text = "+" + skillPointReward + " Skill Points";
		}
		levelUpSkillText[1].text = levelUpSkillText[0].text;
		float adjustPosition = levelUpSkillTextBound.bounds.max.x/2;
		levelUpSkillCenter.position = new Vector3(-adjustPosition,levelUpSkillCenter.position.y,levelUpSkillCenter.position.z);
		levelUpSkillGroup.localScale = new Vector3(0.48f,0.48f,0.48f);

		if(DB.level < 30) {
		partyLevelText[0].text = "Party Lv. " + DB.level;
		partyLevelText[1].text = partyLevelText[0].text;
		}
		else {
		partyLevelText[0].text = "Party Lv. MAX";
		partyLevelText[1].text = partyLevelText[0].text;
		}

		xpBar.localScale = new Vector3(0,xpBar.localScale.y,xpBar.localScale.z);

		if(DB.xp >= DB.xpTable[DB.level]) {
			victoryStep-=1;
			victorySequenceTime = 8.25f;
			xpBarWhite.localScale = new Vector3(1f,xpBar.localScale.y,xpBar.localScale.z);
		}
		else {
			victoryStep = 9;
			float xpPercentage = ((float)DB.xp/(float)DB.xpTable[DB.level]);
			xpBarWhite.localScale = new Vector3(xpPercentage,xpBar.localScale.y,xpBar.localScale.z);
		}
	}
	else if(victoryStep == 20 && victorySequenceTime >= 9.2f) {
		victoryStep++;
		// Waves cleared is arenaWave - 1, because arenaWave counts the wave that ended the run.
		wavesClearedText[0].text = "Waves Cleared: " + (arenaWave-1);
		wavesClearedText[1].text = wavesClearedText[0].text;
		wavesClearedGroup.position = new Vector3(0,-1.11f,-0.66f);
		wavesClearedGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
	}
	else if(victoryStep == 21 && victorySequenceTime >= 9.5f) {
		// The record effect plays only if advanceArenaWave raised DB.arenaRecord during this run.
		if(weSetArenaRecord) {
		globalSounds.Play(6);
		newRecordEffect.Play(new Vector3(0,-0.17f,-1.22050f));
		}
		victoryStep = 9;
	}
	else if(victoryStep == 9 && victorySequenceTime >= 11) {
		victoryStep++;
		fadeCurrencyDisplay = true;
		hideXPBar = true;
	}
	else if(victoryStep == 10 && victorySequenceTime >= 12.45f) {
		victoryStep++;
		// Non-arena heroes walk 30 units right, off the field, before the fade.
		if(!DB.arenaMode) {
		for(int i=0;i<actorList.Length;i++) {
			if(actorList[i] != null && actorList[i].controllable && actorList[i].isHero && i<4) {
				actorList[i].moveCommand(victoryPositions[i]+new Vector3(30,0,0));
			}
		}
		}
	}
	else if(victoryStep == 11 && victorySequenceTime >= 13.2f) {
		victoryStep++;

		fade = true;

	}
	else if(victoryStep == 12 && victorySequenceTime >= 17f) {
		victoryStep++;
		// Networked objects are destroyed before the scene changes. Each client removes its own
		// controllable actors.
		clearNetObjects();
	}
	else if(victoryStep == 13 && victorySequenceTime >= 17.5f) {
// Progress 111 becomes 200 on a win and 201 on a loss. The save is written before the message
// queue pauses and "transfer" loads.
if(DB.tutorialProgress == 111) DB.tutorialProgress = 200;
if(thanksForPlayingScene) DB.transferLevel = "thanks";
else DB.transferLevel = "mainmenu";
		DB.writeSave("Slot" + DB.activeSave.ToString(), DB.generateSaveString(DB.playerName));
		PhotonNetwork.isMessageQueueRunning = false;
		UnityEngine.SceneManagement.SceneManager.LoadScene("transfer");
	}
}

/// <summary>
/// Defeat timeline: effect and sound at 1.5 seconds, fade at 4.5, cleanup at 7, then save and leave
/// at 8.
/// </summary>
void DefeatSequence() {
	defeatSequenceTime += Time.deltaTime;

	if(defeatStep == 1 && defeatSequenceTime >= 1.5f) {
		defeatStep++;
		DefeatEffect.Play(new Vector3(0,1.75f,0));
		globalSounds.Play(7);
	}
	else if(defeatStep == 2 && defeatSequenceTime >= 4.5f) {
		defeatStep++;
		fade = true;

	}
	else if(defeatStep == 3 && defeatSequenceTime >= 7f) {
		defeatStep++;
		clearNetObjects();
	}
	else if(defeatStep == 4 && defeatSequenceTime >= 8f) {
if(DB.tutorialProgress == 111) DB.tutorialProgress = 201;
		DB.transferLevel = "mainmenu";
		DB.writeSave("Slot" + DB.activeSave.ToString(), DB.generateSaveString(DB.playerName));
		PhotonNetwork.isMessageQueueRunning = false;
		UnityEngine.SceneManagement.SceneManager.LoadScene("transfer");
	}
}

/// <summary>
/// Any other player leaving ends the match for this client. Disconnecting leads PUN to call
/// OnDisconnectedFromPhoton below, which saves and leaves.
/// </summary>
public void OnPhotonPlayerDisconnected() {
		DB.transferLevel = "mainmenu";
		DB.announceDisconnect = true;
		DB.multiplayer = false;
		PhotonNetwork.Disconnect();

}

/// <summary>
/// Saves, switches PUN to offline mode with a local room, and returns to the main menu through
/// "transfer" with the disconnect notice flagged.
/// </summary>
public void OnDisconnectedFromPhoton(){
DB.writeSave("Slot" + DB.activeSave.ToString(), DB.generateSaveString(DB.playerName));
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("offline");

	DB.transferLevel = "mainmenu";
		DB.announceDisconnect = true;
		DB.multiplayer = false;
		UnityEngine.SceneManagement.SceneManager.LoadScene("transfer");
}


/// <summary>
/// The master client removes the shared map. Every client removes the controllable actors it owns.
/// </summary>
void clearNetObjects() {
	if(PhotonNetwork.isMasterClient) {
		if(activeBackground != null)
			activeBackground.netDestroy();
	}
	for(int i=0;i<actorList.Length;i++) {
		if(actorList[i] != null && actorList[i].controllable) {
			actorList[i].netDestroy();
		}
	}
}

/// <summary>
/// Queued specials are tried before input is read, and a dead selected hero is deselected.
/// </summary>
void playerInput() {
activateQueuedSpecials();
if(selectedHero && selectedHero.health <= 0) {
selectedHero = null;
}

int numFingers = 0;
int whichFinger = 0;
	Vector2 currentFingerPosition = new Vector2(0,0);

	if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
		// On Windows builds the left mouse button acts as finger 0. Holding the right button with
		// a hero selected keeps finger 0 down as well.
		if(Input.GetMouseButton(0) || (Input.GetMouseButton(1) && selectedHero != null)) {
			numFingers = 1;
			currentFingerPosition = Input.mousePosition;
			whichFinger = 0;
		}
		// Pressing the right button starts a drag right away from the selected hero (state 2)
		// toward the clamped ground point under the cursor. Releasing it issues the command, as a
		// finger lift would.
		if(Input.GetMouseButtonDown(1) && selectedHero != null) {
			numFingers = 1;
			currentFingerPosition = Input.mousePosition;
			whichFinger = 0;
			fingerInfo[0].contactActor = selectedHero;
			fingerInfo[0].state = 2;
			ray = cameraLens.ScreenPointToRay(currentFingerPosition);
			if(Physics.Raycast(ray, out hit, 60, groundMask)) {
				fingerInfo[0].releasePosition = new Vector3(hit.point.x,0,hit.point.z);
				// Clamping keeps targets inside the borders: a hit at x 20 with a right border at
				// 10 becomes x 10 with z unchanged.
				if(fingerInfo[0].releasePosition.z > borders[0].position.z) {
					fingerInfo[0].releasePosition = new Vector3(fingerInfo[0].releasePosition.x,0,borders[0].position.z);
				}
				else if(fingerInfo[0].releasePosition.z < borders[1].position.z) {
					fingerInfo[0].releasePosition = new Vector3(fingerInfo[0].releasePosition.x,0,borders[1].position.z);
				}

				if(fingerInfo[0].releasePosition.x > borders[2].position.x) {
					fingerInfo[0].releasePosition = new Vector3(borders[2].position.x,0,fingerInfo[0].releasePosition.z);
				}
				else if(fingerInfo[0].releasePosition.x < borders[3].position.x) {
					fingerInfo[0].releasePosition = new Vector3(borders[3].position.x,0,fingerInfo[0].releasePosition.z);
				}
			}

			fingerInfo[0].myDot.position = fingerInfo[0].releasePosition;
			fingerInfo[0].myDot.localScale = new Vector3(0.5f,0.5f,0.5f);
		}
	}
	else {
		// At most five touches are read. Each touch's fingerId picks its FingerInfo slot.
		numFingers = Input.touchCount;
		if(numFingers > 5) numFingers = 5;
	}

// Fingers not seen this frame keep activeThisFrame false, and the release loop below treats that
// as a lift.
for(int i=0;i<fingerInfo.Length;i++) {
	fingerInfo[i].activeThisFrame = false;
}

for(int i=0;i<numFingers;i++) {
	bool dragJustStarted = false;
	if(Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer) {
		whichFinger = Input.GetTouch(i).fingerId;
		currentFingerPosition = Input.GetTouch(i).position;
	}


	// On a new press, UI buttons are tested before heroes, so tapping a button over a hero does
	// not grab the hero. Ability buttons need a selected hero, and pause does not.
	if(fingerInfo[whichFinger].state == 0) {
		fingerInfo[whichFinger].state = 1;
		fingerInfo[whichFinger].contactPosition = currentFingerPosition;
		fingerInfo[whichFinger].currentPosition = currentFingerPosition;
		fingerInfo[whichFinger].activeThisFrame = true;

		ray = cameraLens.ScreenPointToRay(currentFingerPosition);
		if(Physics.Raycast(ray, out hit, 60, UImask)) {
			Transform button = hit.transform;
			if(selectedHero && button.name == "Ability1") {
				activateSpecial(0);
			}
			else if(selectedHero && button.name == "Ability2") {
				activateSpecial(1);
			}
			else if(selectedHero && button.name == "Ability3") {
				activateSpecial(2);
			}
			else if(button.name == "pause") {
				pauseMenu();
			}
		}
		else if(Physics.Raycast(ray, out hit, 60, controllableHeroes)) {
			// A hit on a party frame stands in for its linked hero.
			touchedActor = hit.transform.GetComponent<Actor>();
			if(touchedActor == null) {
				PartyFrame frame = hit.transform.GetComponent<PartyFrame>();
				if(frame != null) {
					touchedActor = frame.linkedActor;
				}
			}
			if(touchedActor != null) {
				fingerInfo[whichFinger].contactActor = touchedActor;
				touchedActor.flash();

				globalSounds.Play(0);
			}
		}
	}
	else if(fingerInfo[whichFinger].state == 1) {
		fingerInfo[whichFinger].currentPosition = currentFingerPosition;
		fingerInfo[whichFinger].activeThisFrame = true;
		if(Vector2.Distance(fingerInfo[whichFinger].currentPosition,fingerInfo[whichFinger].contactPosition) >= draggingThreshold) {
			fingerInfo[whichFinger].state = 2;
			dragJustStarted = true;
		}
	}

	// Not an else: a drag that started this frame is handled at once, and dragJustStarted puts the
	// dot on the dragged actor.
	if(fingerInfo[whichFinger].state == 2) {
		fingerInfo[whichFinger].currentPosition = currentFingerPosition;
		fingerInfo[whichFinger].activeThisFrame = true;

		if(fingerInfo[whichFinger].contactActor != null) {
			if(dragJustStarted) {
				fingerInfo[whichFinger].myDot.position = fingerInfo[whichFinger].contactActor.myTransform.position;
				fingerInfo[whichFinger].myDot.localScale = new Vector3(0.5f,0.5f,0.5f);
			}
			ray = cameraLens.ScreenPointToRay(currentFingerPosition);
			// Drop target priority: an enemy if this actor can target enemies, then an ally or
			// party frame if allowed, then a clamped ground point, which clears releaseActor. If
			// no ray hits, the previous target stays.
			if(fingerInfo[whichFinger].contactActor.canTargetEnemies && Physics.Raycast(ray, out hit, 60, enemyMask)) {
				touchedActor = hit.transform.GetComponent<Actor>();

				if(fingerInfo[whichFinger].releaseActor != touchedActor) {
					touchedActor.flash();
					fingerInfo[whichFinger].releaseActor = touchedActor;
				}
		}
		else if(fingerInfo[whichFinger].contactActor.canTargetAllies && !targetAlliesDisabled && Physics.Raycast(ray, out hit, 60, allyMask)) {
				touchedActor = hit.transform.GetComponent<Actor>();
				if(touchedActor == null) {
					PartyFrame frame = hit.transform.GetComponent<PartyFrame>();
					touchedActor = frame.linkedActor;
				}
				if(touchedActor != null && fingerInfo[whichFinger].releaseActor != touchedActor) {
					touchedActor.flash();
					fingerInfo[whichFinger].releaseActor = touchedActor;
				}
		}
			else if(Physics.Raycast(ray, out hit, 60, groundMask)) {
				fingerInfo[whichFinger].releasePosition = new Vector3(hit.point.x,0,hit.point.z);
				if(fingerInfo[whichFinger].releasePosition.z > borders[0].position.z) {
					fingerInfo[whichFinger].releasePosition = new Vector3(fingerInfo[whichFinger].releasePosition.x,0,borders[0].position.z);
				}
				else if(fingerInfo[whichFinger].releasePosition.z < borders[1].position.z) {
					fingerInfo[whichFinger].releasePosition = new Vector3(fingerInfo[whichFinger].releasePosition.x,0,borders[1].position.z);
				}

				if(fingerInfo[whichFinger].releasePosition.x > borders[2].position.x) {
					fingerInfo[whichFinger].releasePosition = new Vector3(borders[2].position.x,0,fingerInfo[whichFinger].releasePosition.z);
				}
				else if(fingerInfo[whichFinger].releasePosition.x < borders[3].position.x) {
					fingerInfo[whichFinger].releasePosition = new Vector3(borders[3].position.x,0,fingerInfo[whichFinger].releasePosition.z);
				}
				fingerInfo[whichFinger].releaseActor = null;

			}
		}
	}
}

// Lifting a finger in state 1 is a tap that selects its hero, unless selection is disabled.
for(int i=0;i<fingerInfo.Length;i++) {
	if(fingerInfo[i].activeThisFrame == false && fingerInfo[i].state == 1) {
		if(fingerInfo[i].contactActor != null && !selectionDisabled) {
			selectHero(fingerInfo[i].contactActor);
		}

		fingerInfo[i].state = 0;
		fingerInfo[i].contactActor = null;
	}
	else if(fingerInfo[i].activeThisFrame == false && fingerInfo[i].state == 2) {
		if(fingerInfo[i].contactActor != null) {
			if(fingerInfo[i].releaseActor == null) {
				fingerInfo[i].contactActor.moveCommand(fingerInfo[i].releasePosition);
				fingerInfo[i].myLine.localScale = new Vector3(3.4f,fingerInfo[i].myLine.localScale.y,fingerInfo[i].myLine.localScale.z);
				fingerInfo[i].myDot.localScale = new Vector3(1.7f,1.7f,1.7f);
				globalSounds.Play(1);
			}
			else {
				fingerInfo[i].contactActor.targetCommand(fingerInfo[i].releaseActor);
				if(fingerInfo[i].releaseActor.isHero) selectionEffectHeal.Play(fingerInfo[i].releaseActor.myTransform.position,fingerInfo[i].releaseActor.myTransform,1f);
				else selectionEffectAttack.Play(fingerInfo[i].releaseActor.myTransform.position,fingerInfo[i].releaseActor.myTransform,1f);
				globalSounds.Play(3);
			}
		}
		fingerInfo[i].state = 0;
		fingerInfo[i].contactActor = null;
	}

	// The line is anchored at the dragged actor and rotated by the unsigned angle from +z to the
	// dot, negated when the dot lies to the right. Its length scale is the distance. A dot at
	// (3,0,4) from an actor at the origin gives -36.87 degrees and length 5.
	if(fingerInfo[i].state == 2 && fingerInfo[i].contactActor != null && fingerInfo[i].releaseActor == null) {
		if(fingerInfo[i].myLineRend.sprite != lineSprite) {
			fingerInfo[i].myLineRend.sprite = lineSprite;
			fingerInfo[i].myDotRend.sprite = dotSprite;
		}
		fingerInfo[i].myDot.position = Vector3.Lerp(fingerInfo[i].myDot.position, fingerInfo[i].releasePosition,20f*Time.deltaTime/Time.timeScale);
		fingerInfo[i].myLine.position =  fingerInfo[i].contactActor.myTransform.position;
		Vector3 diff = fingerInfo[i].myDot.position - fingerInfo[i].myLine.position;
		Vector3 axis = new Vector3(0,0,1);
		float theAngle = Vector3.Angle(diff, axis);
		if(fingerInfo[i].myDot.position.x > fingerInfo[i].myLine.position.x)
			theAngle *= -1;
		fingerInfo[i].myLine.localEulerAngles = new Vector3(90,0,theAngle);
		float desiredLength = Vector3.Distance(fingerInfo[i].myLine.position,fingerInfo[i].myDot.position);
		fingerInfo[i].myLine.localScale = new Vector3(0.8f,desiredLength,1);

		fingerInfo[i].myDot.localScale = Vector3.Lerp(fingerInfo[i].myDot.localScale, new Vector3(0.5f,0.5f,0.5f), 14f*Time.deltaTime/Time.timeScale);
	}
	else if(fingerInfo[i].state == 2 && fingerInfo[i].contactActor != null && fingerInfo[i].releaseActor != null) {
	// Sprites are swapped only when the target kind changes, resetting the width to 5, which then
	// lerps to 2.
	if(fingerInfo[i].releaseActor.isHero) {
		if(fingerInfo[i].myLineRend.sprite != allyLineSprite) {
			fingerInfo[i].myLineRend.sprite = allyLineSprite;
			fingerInfo[i].myDotRend.sprite = dotSprite;
		fingerInfo[i].myLine.localScale = new Vector3(5f,fingerInfo[i].myLine.localScale.y,1f);
		}
		fingerInfo[i].myDot.position = Vector3.Lerp(fingerInfo[i].myDot.position, fingerInfo[i].releaseActor.myTransform.position,20f*Time.deltaTime/Time.timeScale);
		fingerInfo[i].myLine.position =  fingerInfo[i].contactActor.myTransform.position;
		Vector3 diff = fingerInfo[i].myDot.position - fingerInfo[i].myLine.position;
		Vector3 axis = new Vector3(0,0,1);
		float theAngle = Vector3.Angle(diff, axis);
		if(fingerInfo[i].myDot.position.x > fingerInfo[i].myLine.position.x)
			theAngle *= -1;
		fingerInfo[i].myLine.localEulerAngles = new Vector3(90,0,theAngle);
		float desiredLength = Vector3.Distance(fingerInfo[i].myLine.position,fingerInfo[i].myDot.position);
		fingerInfo[i].myLine.localScale = new Vector3(Mathf.Lerp(fingerInfo[i].myLine.localScale.x,2f,8f*Time.deltaTime/Time.timeScale),desiredLength,1f);

		fingerInfo[i].myDot.localScale = Vector3.Lerp(fingerInfo[i].myDot.localScale, new Vector3(1f,1f,1f), 14f*Time.deltaTime/Time.timeScale);
	}
	else {
	if(fingerInfo[i].myLineRend.sprite != enemyLineSprite) {
		fingerInfo[i].myLineRend.sprite = enemyLineSprite;
		fingerInfo[i].myDotRend.sprite = enemyDotSprite;
		fingerInfo[i].myLine.localScale = new Vector3(5f,fingerInfo[i].myLine.localScale.y,1f);
}
		fingerInfo[i].myDot.position = Vector3.Lerp(fingerInfo[i].myDot.position, fingerInfo[i].releaseActor.myTransform.position,20f*Time.deltaTime/Time.timeScale);
		fingerInfo[i].myLine.position =  fingerInfo[i].contactActor.myTransform.position;
		Vector3 diff = fingerInfo[i].myDot.position - fingerInfo[i].myLine.position;
		Vector3 axis = new Vector3(0,0,1);
		float theAngle = Vector3.Angle(diff, axis);
		if(fingerInfo[i].myDot.position.x > fingerInfo[i].myLine.position.x)
			theAngle *= -1;
		fingerInfo[i].myLine.localEulerAngles = new Vector3(90,0,theAngle);
		float desiredLength = Vector3.Distance(fingerInfo[i].myLine.position,fingerInfo[i].myDot.position);
		fingerInfo[i].myLine.localScale = new Vector3(Mathf.Lerp(fingerInfo[i].myLine.localScale.x,2f,8f*Time.deltaTime/Time.timeScale),desiredLength,1f);

		fingerInfo[i].myDot.localScale = Vector3.Lerp(fingerInfo[i].myDot.localScale, new Vector3(1f,1f,1f), 14f*Time.deltaTime/Time.timeScale);
	}
	}
	else {
		// Idle lines shrink until their width is 0.1 or less. The line and dot are then parked at
		// x = -100, the same spot hideLine uses.
		if(fingerInfo[i].state == 0 && fingerInfo[i].myLine.localScale.x > 0.1f) {
			float lineWidth = fingerInfo[i].myLine.localScale.x;
			lineWidth = Mathf.Lerp(lineWidth,0,15f*Time.deltaTime/Time.timeScale);

			fingerInfo[i].myLine.localScale = new Vector3(lineWidth,fingerInfo[i].myLine.localScale.y,fingerInfo[i].myLine.localScale.z);
			fingerInfo[i].myDot.localScale = Vector3.Lerp(fingerInfo[i].myDot.localScale, new Vector3(0,0,0), 15f*Time.deltaTime/Time.timeScale);
			continue;
		}
		else if(fingerInfo[i].myLine.position.x != -100) {
			fingerInfo[i].myLine.position = new Vector3(-100,0,0);
			fingerInfo[i].myDot.position = new Vector3(-100,0,0);
		}
	}
}

}

/// <summary>
/// Counts broadcasts from every client, this one included.
/// </summary>
[PunRPC] void ReadyUp() {
	readyPlayers++;
}

/// <summary>
/// The tutorial forces music track 0 whatever index was sent.
/// </summary>
[PunRPC] void selectMusicTrack(int whichTrack) {
	if(DB.tutorialMode) DB.activeMusicTrack = 0;
	else DB.activeMusicTrack = whichTrack;
}

/// <summary>
/// allPlayersReady latches true once ReadyUp messages match or exceed the room's player count.
/// </summary>
void waitForReadySignal() {
	if(readyPlayers >= PhotonNetwork.playerList.Length) {

		allPlayersReady = true;
	}
}

/// <summary>
/// Heroes go first, ordered by myPlayerID from 1 upward, to at least 4 or to the highest hero ID
/// found. Heroes with an ID below 1 are not placed. Hero minions follow, and highestHeroOrMinion
/// records the boundary, then other actors. Slots left over stay null.
/// </summary>
void buildHeroList() {
	GameObject[] pawns = GameObject.FindGameObjectsWithTag("Actor");
	actorList = new Actor[pawns.Length];
	int rebuiltIndex = 0;
	Actor pawnActor;
	int maxPlayerID = 4;
	for(int i=0;i<pawns.Length;i++) {
		pawnActor = pawns[i].GetComponent<Actor>();
		if(pawnActor.myPlayerID > maxPlayerID && pawnActor.isHero) maxPlayerID = pawnActor.myPlayerID;
	}
	for(int i=1;i<=maxPlayerID;i++) {
		for(int j=0;j<pawns.Length;j++) {
			pawnActor = pawns[j].GetComponent<Actor>();
			if(pawnActor.myPlayerID == i && pawnActor.isHero) {
				actorList[rebuiltIndex] = pawnActor;
				rebuiltIndex++;
			}
		}
	}

	for(int i=0;i<pawns.Length;i++) {
		pawnActor = pawns[i].GetComponent<Actor>();
		if(pawnActor != null && pawnActor.isHeroMinion) {
			actorList[rebuiltIndex] = pawnActor;
			rebuiltIndex++;
		}
	}

	highestHeroOrMinion = rebuiltIndex;

	for(int i=0;i<pawns.Length;i++) {
		pawnActor = pawns[i].GetComponent<Actor>();
		if(pawnActor != null && !pawnActor.isHero && !pawnActor.isHeroMinion) {
			actorList[rebuiltIndex] = pawnActor;
			rebuiltIndex++;
		}
	}
	// The first four list slots holding controllable heroes start 12 units left of their start
	// positions and walk in (2 units further in z during the tutorial). Others go to the origin.
	// Every controllable hero fills the next quick-select slot.
	int quickSelectCount = 0;
	for(int i=0;i<actorList.Length;i++) {
		if(actorList[i] != null && actorList[i].controllable && actorList[i].isHero) {
			Vector3	mods = new Vector3(0,0,0);
			if(DB.tutorialMode) mods += new Vector3(0,0,2);
			if(i < 4) {
				actorList[i].myTransform.position = startPositions[i].position - new Vector3(12,0,0) + mods;
				actorList[i].moveCommand(startPositions[i].position+mods);
			}
			else {
				actorList[i].myTransform.position = new Vector3(0,0,0);
			}
			heroQuickSelect[quickSelectCount] = actorList[i];
			quickSelectCount++;
		}
	}

	for(int i=0;i<actorList.Length;i++) {
		if(actorList[i] != null)
			actorList[i].findHealthLinks();
	}

	// With UI style 1 outside the tutorial, list slots 0 to 3 that hold heroes get a party frame,
	// and a controllable hero's frame moves to layer 8. Other frames are hidden.
	for(int i=0;i<4;i++) {
	if(actorList.Length > i && actorList[i] != null) {
		if(actorList[i].isHero && DB.UIstyle == 1 && !DB.tutorialMode) {
			partyFrames[i].portrait.sprite = actorList[i].myPartyFramePortrait;
			partyFrames[i].linkedActor = actorList[i];
			partyFrames[i].deselect();
			if(actorList[i].controllable) partyFrames[i].gameObject.layer = 8;
		}
		else {
			partyFrames[i].hide();
		}
	}
	}
}

/// <summary>
/// Fading to black takes two seconds at 0.5 alpha per second, and in the tutorial it also lowers
/// the music. Fading back out runs at 1 per second and disables the fader at zero.
/// </summary>
void faderAnimation() {
	if(fade) {
		if(!fader.enabled) fader.enabled = true;
		if(fader.material.color.a < 1) {
			float currentAlpha = fader.material.color.a;
			currentAlpha += Time.deltaTime*0.5f;
			fader.material.color = new Color(0,0,0,currentAlpha);
		}
		if(DB.tutorialMode) {
			music.volume -= Time.deltaTime*(DB.masterVolume*DB.musicVolume*DB.musicPool[DB.activeMusicTrack].volumeAdjust);
		}
	}
	else if(fader.material.color.a > 0) {
		float currentAlpha = fader.material.color.a;
		currentAlpha -= Time.deltaTime;
		fader.material.color = new Color(0,0,0,currentAlpha);
		if(fader.material.color.a <= 0) fader.enabled = false;
	}
}

void startMusic() {
	music.clip = (AudioClip)Resources.Load("Music/" + DB.musicPool[DB.activeMusicTrack].thePath);
	music.volume = (DB.masterVolume*DB.musicVolume*DB.musicPool[DB.activeMusicTrack].volumeAdjust);
	music.Play();
}

/// <summary>
/// Rotating through the speakers lets overlapping sounds keep their own pitch. With four speakers
/// the order is 0, 1, 2, 3, 0. Volume is scaled by master × SFX × 0.85.
/// </summary>
public void PlaySound(AudioClip whichClip, float Volume, float Pitch) {
	speakers[nextSpeaker].pitch = Pitch;
	speakers[nextSpeaker].PlayOneShot(whichClip,Volume*DB.masterVolume*DB.SFXVolume*0.85f);
	nextSpeaker++;
	if(nextSpeaker >= speakers.Length) nextSpeaker = 0;

}

/// <summary>
/// Re-selecting the current hero does nothing. A new selection loads icon set 0 or 1, collapses the
/// buttons so they grow back in, and enables colliders only for slots below coreSkillsAvailable.
/// </summary>
public void selectHero(Actor theHero) {
	if(selectedHero != theHero) {
		globalSounds.Play(5);
		selectedHero = theHero;
		selectionEffect.Play(selectedHero.myTransform.position,selectedHero.myTransform,1f);
		selectedHero.myHealthBar.show();
		for(int i=0;i<3;i++) {
			if(selectedHero.activeIconSet == 0) {
				abilityButtonRenderers[i].sprite = selectedHero.abilityIcons[i];
			}
			else if(selectedHero.activeIconSet == 1) {
				abilityButtonRenderers[i].sprite = selectedHero.abilityIcons2[i];
			}

			abilityButtons[i].localScale = new Vector3(0,0,0);
			if(selectedHero.coreSkillsAvailable > i) {
				abilityColliders[i].enabled = true;
			}
			else {
				abilityColliders[i].enabled = false;
			}
		}
	}
}

/// <summary>
/// Reloads the three icons from the selected hero's active set without touching scale or colliders.
/// </summary>
public void updateAbilityIcons() {
	if(selectedHero != null) {
		for(int i=0;i<3;i++) {
			if(selectedHero.activeIconSet == 0) {
				abilityButtonRenderers[i].sprite = selectedHero.abilityIcons[i];
			}
			else if(selectedHero.activeIconSet == 1) {
				abilityButtonRenderers[i].sprite = selectedHero.abilityIcons2[i];
			}
		}
	}
}


/// <summary>
/// These keys work only in the Windows editor: "-" and "=" toggle slow motion, and "l" jumps the
/// music to five seconds before its end.
/// </summary>
void DebugTools() {
	if(Application.platform == RuntimePlatform.WindowsEditor) {
		if(Input.GetKeyDown("-")) {
			slowmo = true;
		}
		if(Input.GetKeyDown("=")) {
			slowmo = false;
		}
		if(Input.GetKeyDown("l")) {
			music.time = music.clip.length-5f;
		}
	}
}

/// <summary>
/// Number keys select heroes from quick-select, and q, w and e fire ability slots 0 to 2. "s" saves
/// a screenshot at three times the screen size.
/// </summary>
void PCInput() {
	if(Input.GetKeyDown("1")) {
		selectHero(heroQuickSelect[0]);
	}
	if(Input.GetKeyDown("2") && heroQuickSelect[1] != null) {
		selectHero(heroQuickSelect[1]);
	}
	if(Input.GetKeyDown("3") && heroQuickSelect[2] != null) {
		selectHero(heroQuickSelect[2]);
	}
	if(Input.GetKeyDown("4") && heroQuickSelect[3] != null) {
		selectHero(heroQuickSelect[3]);
	}
	if(selectedHero != null) {
		if(Input.GetKeyDown("q")) {
			activateSpecial(0);
		}
		if(Input.GetKeyDown("w")) {
			activateSpecial(1);
		}
		if(Input.GetKeyDown("e")) {
			activateSpecial(2);
		}
	}
	if(Input.GetKeyDown("s")) {
		ScreenCapture.CaptureScreenshot("Screenshot.png",3);
	}
}


/// <summary>
/// Reuses the first pooled actor that is not in use and has the requested enemyType. The loop stops
/// by setting i to the array length. If no such actor is free, nothing spawns.
/// </summary>
void spawnEnemy(enemyID whichEnemy, bool rightSide, Vector3 forcePosition) {

	for(int i=0;i<actorList.Length;i++) {
		if(!actorList[i].inUse) {
			if(actorList[i].enemyType == whichEnemy) {
				int passViewID = actorList[i].photonView.viewID;
				int passTargetID = 0;
				float passPosX = 0;
				float passPosZ = 0;
				float passMovePosX = 0;
				float passMovePosZ = 0;
				if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.bat) {
					// A bat-type enemy gets a random x between 0 and 2 short of the right border,
					// and a z between the borders with a 2-unit margin at the bottom. The x is
					// mirrored when rightSide is false.
					passPosX = Random.Range(0,borders[2].position.x-2);
					passPosZ = Random.Range(borders[1].position.z+2,borders[0].position.z);
					if(!rightSide) passPosX *= -1f;

					// An initial target is picked only if some hero or hero minion below
					// highestHeroOrMinion is alive and in use. Otherwise -1 is sent. The integer
					// Random.Range excludes its upper bound, so indexes run from 0 to
					// highestHeroOrMinion - 1.
					bool anyonesAlive = false;
					for(int j=0;j<highestHeroOrMinion;j++) {
						if(actorList[j] != null && actorList[j].health > 0 && actorList[j].inUse) {
							if(actorList[j].isHero || actorList[j].isHeroMinion) {
								anyonesAlive = true;
								j = highestHeroOrMinion;
							}
						}
					}
					if(anyonesAlive) {
						bool foundTarget = false;
						while(!foundTarget) {
							int randomIndex = Random.Range(0,highestHeroOrMinion);
							if(actorList[randomIndex] != null && actorList[randomIndex].health > 0 && actorList[randomIndex].inUse) {
								passTargetID = actorList[randomIndex].photonView.viewID;
								foundTarget = true;
							}
						}
					}
					else {
						passTargetID = -1;
					}

					// In the tutorial the enemy appears 4 units left of the first hero and targets
					// it.
					if(DB.tutorialMode) {
						passPosX = actorList[0].myTransform.position.x - 4f;
						passPosZ = actorList[0].myTransform.position.z;
						passTargetID = actorList[0].photonView.viewID;
					}
				}
				else if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.ratmancer) {
					passPosX = 4.5f;
					passPosZ = -1;
					bool anyonesAlive = false;
					for(int j=0;j<highestHeroOrMinion;j++) {
						if(actorList[j] != null && actorList[j].health > 0 && actorList[j].inUse) {
							if(actorList[j].isHero || actorList[j].isHeroMinion) {
								anyonesAlive = true;
								j = highestHeroOrMinion;
							}
						}
					}
					if(anyonesAlive) {
						bool foundTarget = false;
						while(!foundTarget) {
							int randomIndex = Random.Range(0,highestHeroOrMinion);
							if(actorList[randomIndex] != null && actorList[randomIndex].health > 0 && actorList[randomIndex].inUse) {
								passTargetID = actorList[randomIndex].photonView.viewID;
								foundTarget = true;
							}
						}
					}
					else {
						passTargetID = -1;
					}
				}
				else if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.darkknight) {
					passPosX = 3.95f;
					passPosZ = -1.75f;
					bool anyonesAlive = false;
					for(int j=0;j<highestHeroOrMinion;j++) {
						if(actorList[j] != null && actorList[j].health > 0 && actorList[j].inUse) {
							if(actorList[j].isHero || actorList[j].isHeroMinion) {
								anyonesAlive = true;
								j = highestHeroOrMinion;
							}
						}
					}
					if(anyonesAlive) {
						bool foundTarget = false;
						while(!foundTarget) {
							int randomIndex = Random.Range(0,highestHeroOrMinion);
							if(actorList[randomIndex] != null && actorList[randomIndex].health > 0 && actorList[randomIndex].inUse) {
								passTargetID = actorList[randomIndex].photonView.viewID;
								foundTarget = true;
							}
						}
					}
					else {
						passTargetID = -1;
					}
				}
				else if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.darkmage) {
					passPosX = 7.28f;
					passPosZ = -4.82f;
					bool anyonesAlive = false;
					for(int j=0;j<highestHeroOrMinion;j++) {
						if(actorList[j] != null && actorList[j].health > 0 && actorList[j].inUse) {
							if(actorList[j].isHero || actorList[j].isHeroMinion) {
								anyonesAlive = true;
								j = highestHeroOrMinion;
							}
						}
					}
					if(anyonesAlive) {
						bool foundTarget = false;
						while(!foundTarget) {
							int randomIndex = Random.Range(0,highestHeroOrMinion);
							if(actorList[randomIndex] != null && actorList[randomIndex].health > 0 && actorList[randomIndex].inUse) {
								passTargetID = actorList[randomIndex].photonView.viewID;
								foundTarget = true;
							}
						}
					}
					else {
						passTargetID = -1;
					}
				}
				else if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.darkrogue) {
					passPosX = 7.9f;
					passPosZ = 1;
					bool anyonesAlive = false;
					for(int j=0;j<highestHeroOrMinion;j++) {
						if(actorList[j] != null && actorList[j].health > 0 && actorList[j].inUse) {
							if(actorList[j].isHero || actorList[j].isHeroMinion) {
								anyonesAlive = true;
								j = highestHeroOrMinion;
							}
						}
					}
					if(anyonesAlive) {
						bool foundTarget = false;
						while(!foundTarget) {
							int randomIndex = Random.Range(0,highestHeroOrMinion);
							if(actorList[randomIndex] != null && actorList[randomIndex].health > 0 && actorList[randomIndex].inUse) {
								passTargetID = actorList[randomIndex].photonView.viewID;
								foundTarget = true;
							}
						}
					}
					else {
						passTargetID = -1;
					}
				}
				else if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.dummy) {
					// The dummy type spawns at a fixed point and targets actorList slot 0.
					passPosX = -1;
					passPosZ = -1.5f;
					passTargetID = actorList[0].photonView.viewID;
				}
				else if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.spirit) {
					passPosX = Random.Range(0,borders[2].position.x-2);
					passPosZ = Random.Range(borders[1].position.z+2,borders[0].position.z);
					if(!rightSide) passPosX *= -1f;
					// The spirit type gets its own viewID as its target id.
					passTargetID = passViewID;

				}
				else if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.goblin) {
					// The goblin type enters 3 to 3.5 units past the right border, mirrored to the
					// left side when rightSide is false.
					passPosX = borders[2].position.x + Random.Range(3f,3.5f);
					passPosZ = Random.Range(borders[1].position.z,borders[0].position.z);
					if(!rightSide) passPosX *= -1f;

					bool anyonesAlive = false;
					for(int j=0;j<highestHeroOrMinion;j++) {
						if(actorList[j] != null && actorList[j].health > 0 && actorList[j].inUse) {
							if(actorList[j].isHero || actorList[j].isHeroMinion) {
								anyonesAlive = true;
								j = highestHeroOrMinion;
							}
						}
					}
					if(anyonesAlive) {
						bool foundTarget = false;
						while(!foundTarget) {
							int randomIndex = Random.Range(0,highestHeroOrMinion);
							if(actorList[randomIndex] != null && actorList[randomIndex].health > 0 && actorList[randomIndex].inUse) {
								passTargetID = actorList[randomIndex].photonView.viewID;
								foundTarget = true;
							}
						}
					}
					else {
						passTargetID = -1;
					}
				}
				else if(DB.enemies.enemies[(int)whichEnemy].spawnType == SpawnType.goblinshaman) {
					passPosX = borders[2].position.x + Random.Range(3f,3.5f);
					passPosZ = Random.Range(borders[1].position.z+2,borders[0].position.z);
					// The goblin shaman type also gets a destination 6 to 11.5 units inward from
					// its spawn point, mirrored along with it.
					passMovePosX = passPosX - Random.Range(6f,11.5f);
					passMovePosZ = passPosZ;
					if(!rightSide) {
						passPosX *= -1f;
						passMovePosX *= -1f;
					}

					bool anyonesAlive = false;
					for(int j=0;j<highestHeroOrMinion;j++) {
						if(actorList[j] != null && actorList[j].health > 0 && actorList[j].inUse) {
							if(actorList[j].isHero || actorList[j].isHeroMinion) {
								anyonesAlive = true;
								j = highestHeroOrMinion;
							}
						}
					}
					if(anyonesAlive) {
						bool foundTarget = false;
						while(!foundTarget) {
							int randomIndex = Random.Range(0,highestHeroOrMinion);
							if(actorList[randomIndex] != null && actorList[randomIndex].health > 0 && actorList[randomIndex].inUse) {
								passTargetID = actorList[randomIndex].photonView.viewID;
								foundTarget = true;
							}
						}
					}
					else {
						passTargetID = -1;
					}
				}

				// (-1,-1,-1) means no forced position. Any other value replaces x and z but leaves
				// the target choice as it is.
				if(forcePosition != new Vector3(-1,-1,-1)) {
					passPosX = forcePosition.x;
					passPosZ = forcePosition.z;
				}

				// Spawning a boss makes SpawnEnemies wait an extra 5.5 seconds after its pull
				// empties.
				if(DB.enemies.enemies[(int)whichEnemy].boss) delayedVictory = 5.5f;

				int spawnType = (int)DB.enemies.enemies[(int)whichEnemy].spawnType;
				photonView.RPC("executeSpawn",PhotonTargets.All,passViewID,passPosX,passPosZ,spawnType,passTargetID,passMovePosX,passMovePosZ);

				i = actorList.Length;
			}
		}
	}
}

/// <summary>
/// Entry point for other code to request a spawn. Non-master callers are ignored, since the master
/// client drives spawns.
/// </summary>
public void addSpawn(enemyID whichEnemy, bool rightSide, Vector3 forcePosition) {
	if(PhotonNetwork.isMasterClient) {
		spawnEnemy(whichEnemy, rightSide, forcePosition);
	}
}


/// <summary>
/// Sends a spawn for a known actor with no target (-1) and a destination equal to its spawn point.
/// </summary>
public void summonMinion(int actorID, float posX, float posZ, int spawnType) {
	photonView.RPC("executeSpawn",PhotonTargets.All,actorID,posX,posZ,spawnType,-1,posX,posZ);
}

/// <summary>
/// Every client finds the actor by viewID and runs its spawn locally. lastSpawnedEnemy records it,
/// which the tutorial relies on.
/// </summary>
[PunRPC] void executeSpawn(int whichActor, float posX, float posZ, int spawnType, int targetID, float movePosX, float movePosZ) {
	for(int i=0;i<actorList.Length;i++) {
		if(actorList[i] != null && actorList[i].photonView.viewID == whichActor) {
			lastSpawnedEnemy = actorList[i];
			actorList[i].spawnCommand(posX,posZ,movePosX,movePosZ,spawnType,targetID);
		}
	}
}

/// <summary>
/// If the ability cannot start now (no charges, a oneMoreSpell stack, already in a special action,
/// missing target, target out of 3.5 × melee range, or target carrying the blocking aura), pressing
/// it queues it, and pressing it again unqueues it.
/// </summary>
void activateSpecial(int whichSpecial) {
if(selectedHero.coreSkillsAvailable > whichSpecial) {
	if(selectedHero.actionList.actionList[selectedHero.specials[whichSpecial]].charges == 0
	|| selectedHero.auras[(int)auraID.oneMoreSpell].stacks > 0
	|| selectedHero.myState == ActorState.specialAction
	|| (selectedHero.actionList.actionList[selectedHero.specials[whichSpecial]].requiresTarget && selectedHero.myTarget == null)
	|| (selectedHero.actionList.actionList[selectedHero.specials[whichSpecial]].requiresMelee && selectedHero.myTarget == null)
	|| (selectedHero.actionList.actionList[selectedHero.specials[whichSpecial]].requiresMelee && selectedHero.myTarget != null && Vector3.Distance(selectedHero.myTarget.myTransform.position,selectedHero.myTransform.position) > 3.5*selectedHero.considerMeleeSize(selectedHero.myTarget))
	|| (selectedHero.actionList.actionList[selectedHero.specials[whichSpecial]].auraPreventsUsage != -1 && selectedHero.myTarget != null && selectedHero.myTarget.auras[selectedHero.actionList.actionList[selectedHero.specials[whichSpecial]].auraPreventsUsage].stacks > 0)) {

		globalSounds.Play(2);
		if(!DB.hideUI) abilityButtons[whichSpecial].localScale = new Vector3(1.55f,1.55f,1.55f);
		abilityFlash[whichSpecial].color = new Color(1,1,1,1);
		if(selectedHero.queuedSpecial != whichSpecial) {
			selectedHero.queuedSpecial = whichSpecial;
		}
		else {
			selectedHero.queuedSpecial = -1;
		}
	}
	else {
		// Otherwise it casts at once and clears any queue. With noCooldownChance 15, a roll under
		// 15 out of 100 keeps the charge, so about 15% of casts are free. DB.noCooldowns keeps
		// every charge.
		selectedHero.queuedSpecial = -1;
		globalSounds.Play(2);
		if(!DB.hideUI) abilityButtons[whichSpecial].localScale = new Vector3(1.55f,1.55f,1.55f);
		abilityFlash[whichSpecial].color = new Color(1,1,1,1);
		if((selectedHero.stats.noCooldownChance > 0 && Random.Range(0f,100f) < selectedHero.stats.noCooldownChance) || DB.noCooldowns) {
		}
		else {
			selectedHero.actionList.actionList[selectedHero.specials[whichSpecial]].charges--;
		}
		selectedHero.photonView.RPC("startAction",PhotonTargets.All,selectedHero.specials[whichSpecial]);
	}
}
else  {
	if(selectedHero.actionList.actionList[selectedHero.specials[whichSpecial]].charges <= 0 && selectedHero.coreSkillsAvailable > whichSpecial)
		abilityButtons[whichSpecial].localScale = new Vector3(0.6f,0.6f,0.6f);
}
}

/// <summary>
/// Tries the queued special of controllable heroes in slots 0 to 3 that have a charge and no
/// queuedTarget. It fires under the same conditions activateSpecial checks, consumes or keeps a
/// charge the same way, and clears the queue.
/// </summary>
void activateQueuedSpecials() {
	for(int i=0;i<4;i++) {
		if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].controllable && actorList[i].queuedSpecial != -1 && actorList[i].queuedTarget == null && actorList[i].actionList.actionList[actorList[i].specials[actorList[i].queuedSpecial]].charges > 0) {

			if(actorList[i].auras[(int)auraID.oneMoreSpell].stacks <= 0
			&& actorList[i].myState != ActorState.specialAction
			&& !(actorList[i].actionList.actionList[actorList[i].specials[actorList[i].queuedSpecial]].requiresTarget && actorList[i].myTarget == null)
			&& !(actorList[i].actionList.actionList[actorList[i].specials[actorList[i].queuedSpecial]].requiresMelee && actorList[i].myTarget == null)
			&& !(actorList[i].actionList.actionList[actorList[i].specials[actorList[i].queuedSpecial]].requiresMelee && actorList[i].myTarget != null && Vector3.Distance(actorList[i].myTarget.myTransform.position,actorList[i].myTransform.position) > 3.5*actorList[i].considerMeleeSize(actorList[i].myTarget))
			&& !(actorList[i].actionList.actionList[actorList[i].specials[actorList[i].queuedSpecial]].auraPreventsUsage != -1 && actorList[i].myTarget != null && actorList[i].myTarget.auras[actorList[i].actionList.actionList[actorList[i].specials[actorList[i].queuedSpecial]].auraPreventsUsage].stacks > 0)) {

				if(actorList[i] == selectedHero && !DB.hideUI) {
					abilityButtons[actorList[i].queuedSpecial].localScale = new Vector3(1.55f,1.55f,1.55f);
					abilityFlash[actorList[i].queuedSpecial].color = new Color(1,1,1,1);
				}
				if((actorList[i].stats.noCooldownChance > 0 && Random.Range(0f,100f) < actorList[i].stats.noCooldownChance) || DB.noCooldowns) {
				}
				else {
					actorList[i].actionList.actionList[actorList[i].specials[actorList[i].queuedSpecial]].charges--;
				}
				actorList[i].photonView.RPC("startAction",PhotonTargets.All,actorList[i].specials[actorList[i].queuedSpecial]);
				actorList[i].queuedSpecial = -1;
			}
		}
	}
}

/// <summary>
/// Pausing is ignored in the tutorial. Opening sets fingerAlreadyDown, so the press that opened the
/// menu cannot also hit a menu button. Closing parks the menu at y = 100.
/// </summary>
void pauseMenu() {
if(!DB.tutorialMode) {
	if(pauseActive == false) {
		pauseMenuGroup.position = new Vector3(0,11.3f,-19.57f);
		fingerAlreadyDown = true;
		pauseActive = true;
	}
	else if(pauseActive == true) {
		pauseMenuGroup.position = new Vector3(0,100,0);
		pauseActive = false;
	}
}
}


/// <summary>
/// Runs on every client after advanceArenaWave, so each client rolls and credits its own wave
/// reward. Step 1 fires at once, and step 2 fades the panel 2.2 seconds later.
/// </summary>
void WaveRewardSequence() {
	waveRewardSequenceTime += Time.deltaTime;

		if(waveRewardStep == 1 && waveRewardSequenceTime >= 0f) {
			waveRewardStep++;

			currencyGainGroup.position = new Vector3(0,100,-2.54f);
			fadeCurrencyDisplay = false;
			currencyTextCentering.position = new Vector3(0,currencyTextCentering.position.y,currencyTextCentering.position.z);
			currencyGainIcon[0].color = new Color(currencyGainIcon[0].color.r,currencyGainIcon[0].color.g,currencyGainIcon[0].color.b,1);
			currencyGainIcon[1].color = new Color(currencyGainIcon[1].color.r,currencyGainIcon[1].color.g,currencyGainIcon[1].color.b,1);
			currencyGainTitle[0].color = currencyGainIcon[0].color;
			currencyGainTitle[1].color = new Color(currencyGainTitle[1].color.r,currencyGainTitle[1].color.g,currencyGainTitle[1].color.b,1);
			currencyGainText[0].color = currencyGainIcon[0].color;
			currencyGainText[1].color = currencyGainTitle[1].color;

			itemText[0].color = new Color(itemText[0].color.r,itemText[0].color.g,itemText[0].color.b,1);
			itemText[1].color = new Color(itemText[1].color.r,itemText[1].color.g,itemText[1].color.b,1);
			itemTextTitle[0].color = itemText[0].color;
			itemTextTitle[1].color = itemText[1].color;

			itemIcon.color = new Color(itemIcon.color.r,itemIcon.color.g,itemIcon.color.b,itemText[0].color.a);
			itemBorder.color = new Color(itemBorder.color.r,itemBorder.color.g,itemBorder.color.b,itemText[0].color.a);
			itemBackground.color = new Color(itemBackground.color.r,itemBackground.color.g,itemBackground.color.b,itemText[1].color.a);


			int whichRewardType = Random.Range(0,4); // gold, item, skill points or crystals
			while(whichRewardType == (int)questReward.item) { // item excluded
				whichRewardType = Random.Range(0,4);
			}

			// Rewards grow once per level from 1 to arenaMobLevel - 2. Base 10, flat 2, multiplier
			// 1.1 at arenaMobLevel 4 gives 13.2 then 16.72. A random factor of 1 and the 0.16 cut
			// give 2.68, which rounds to 3. Past level 30 the growth is additive only.
			float totalReward = 1f;
			float randomness = 0;
			totalReward = DB.zones.rewards[whichRewardType].rewardBase;
			for(int i=1;i<arenaMobLevel-1;i++) {
				totalReward += DB.zones.rewards[whichRewardType].flatBonusPerLevel;
				if(i <= 30) totalReward *= DB.zones.rewards[whichRewardType].multiplierPerLevel;
				else totalReward += DB.zones.rewards[whichRewardType].flatBonusPerLevel*0.5f;
			}
			randomness = Random.Range(1f,DB.zones.rewards[whichRewardType].randomBonus);
			totalReward *= randomness;

			totalReward *= 0.16f;
			totalReward = Mathf.RoundToInt(totalReward);

			// Wave XP stops growing past level 30, is not rounded, and is scaled by the capped XP
			// multiplier. It accumulates into totalArenaXP for arenaVictoryStart.
			float totalRewardXP = DB.zones.rewards[(int)questReward.xp].rewardBase;
			for(int i=1;i<arenaMobLevel-1;i++) {
				if(i <= 30) {
					totalRewardXP += DB.zones.rewards[(int)questReward.xp].flatBonusPerLevel;
					totalRewardXP *= DB.zones.rewards[(int)questReward.xp].multiplierPerLevel;
				}
			}
			randomness = Random.Range(1f,DB.zones.rewards[(int)questReward.xp].randomBonus);
			totalRewardXP *= randomness;
			totalRewardXP *= 0.16f;

			float xpBonus = 1f;
			for(int i=0;i<4;i++) {
				if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusXP > 0) {
					xpBonus += actorList[i].stats.bonusXP;
				}
			}
			if(xpBonus > 3) xpBonus = 3;
			totalRewardXP *= xpBonus;
			totalArenaXP += totalRewardXP;


			if(whichRewardType == (int)questReward.gold) {
				currencyGainGroup.position = new Vector3(0,3.26f,1.87f);
				
				currencyGainIcon[0].sprite = currencyIcons[0];
				currencyGainIcon[1].sprite = currencyIcons[3];
				currencyGainTitle[0].text = "Wave Complete!";
				currencyGainTitle[1].text = currencyGainTitle[0].text;

				float goldBonus = 1f;
				for(int i=0;i<4;i++) {
					if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusGold > 0) {
						goldBonus += actorList[i].stats.bonusGold;
					}
				}
				if(goldBonus > 3) goldBonus = 3;

				// The capped gold multiplier applies: 3 gold with a 1.25 bonus becomes 3.75, which
				// rounds to 4. The amount is credited to DB and to the run total shown at the end.
				float gold = totalReward;
				gold *= goldBonus;
				totalReward = (int)Mathf.Round(gold);

				DB.gold += (int)totalReward;
				totalArenaGold += (int)totalReward;
				currencyGainText[0].text = totalReward.ToString();
				currencyGainText[1].text = currencyGainText[0].text;

				float adjustPosition = currencyGainTextBounds.bounds.max.x/2;
				currencyTextCentering.position = new Vector3(-adjustPosition,currencyTextCentering.position.y,currencyTextCentering.position.z);
				currencyGainGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
			}
			else if(whichRewardType == (int)questReward.skillpoints) {
				currencyGainGroup.position = new Vector3(0,3.26f,1.87f);
				currencyGainIcon[0].sprite = currencyIcons[1];
				currencyGainIcon[1].sprite = currencyIcons[4];
				currencyGainTitle[0].text = "Wave Complete!";
				currencyGainTitle[1].text = currencyGainTitle[0].text;

				xpBonus = 1f;
				for(int i=0;i<4;i++) {
					if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusXP > 0) {
						xpBonus += actorList[i].stats.bonusXP;
					}
				}
				if(xpBonus > 3) xpBonus = 3;
				float rewardAmount = totalReward;
				rewardAmount *= xpBonus;
				totalReward = (int)Mathf.Round(rewardAmount);
				DB.skillPoints += (int)totalReward;
				totalArenaSkills += (int)totalReward;
				currencyGainText[0].text = totalReward.ToString();
				currencyGainText[1].text = currencyGainText[0].text;
				float adjustPosition = currencyGainTextBounds.bounds.max.x/2;
				currencyTextCentering.position = new Vector3(-adjustPosition,currencyTextCentering.position.y,currencyTextCentering.position.z);
				currencyGainGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
			}
			else if(whichRewardType == (int)questReward.crystals) {
				currencyGainGroup.position = new Vector3(0,3.26f,1.87f);
				currencyGainIcon[0].sprite = currencyIcons[2];
				currencyGainIcon[1].sprite = currencyIcons[5];
				currencyGainTitle[0].text = "Wave Complete!";
				currencyGainTitle[1].text = currencyGainTitle[0].text;


				float goldBonus = 1f;
				for(int i=0;i<4;i++) {
					if(actorList.Length > i && actorList[i] != null && actorList[i].isHero && actorList[i].stats.bonusGold > 0) {
						goldBonus += actorList[i].stats.bonusGold;
					}
				}
				if(goldBonus > 3) goldBonus = 3;
				float crystalAmount = totalReward;
				crystalAmount *= goldBonus;
				totalReward = (int)Mathf.Round(crystalAmount);
				DB.crystals +=  (int)totalReward;
				totalArenaCrystals += (int)totalReward;
				currencyGainText[0].text = totalReward.ToString();
				currencyGainText[1].text = currencyGainText[0].text;
				float adjustPosition = currencyGainTextBounds.bounds.max.x/2;
				currencyTextCentering.position = new Vector3(-adjustPosition,currencyTextCentering.position.y,currencyTextCentering.position.z);
				currencyGainGroup.localScale = new Vector3(1.3f,1.3f,1.3f);
			}
		}
		else if(waveRewardStep == 2 && waveRewardSequenceTime >= 2.2f) {
			waveRewardStep = 0;
			waveRewardSequenceTime = 0;
			fadeCurrencyDisplay = true;
		}
}

/// <summary>
/// Per-finger drag state for playerInput. State 2 means dragging. contactActor is the actor the
/// drag started on, and releaseActor or releasePosition is where it will land. myLine and myDot
/// draw the drag.
/// </summary>
[System.Serializable] public class FingerInfo {
	public Vector2 currentPosition;
	public Vector2 contactPosition;
	public int state;
	//0 = finger not down.
	//1 = finger down, across detection check.
	public bool activeThisFrame;
	public Actor contactActor;
	public Actor releaseActor;
	public Vector3 releasePosition;
	public Transform myLine;
	public SpriteRenderer myLineRend;
	public Transform myDot;
	public SpriteRenderer myDotRend;

	public FingerInfo() {

	}

	/// <summary>
	/// Parks the line and dot at x = -100, the same off-field spot playerInput uses for idle
	/// fingers.
	/// </summary>
	public void hideLine() {
		myLine.position = new Vector3(-100,0,0);
		myDot.position = new Vector3(-100,0,0);
	}
}
}
