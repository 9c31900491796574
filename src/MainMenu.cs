/*
 * Runs the main menu scene: Awake pins edge-anchored transforms to the camera's sides, and Start
 * loads the Database, spawns tutorial dialog objects for certain progress values, saves, fills the
 * currency readouts, enters a Photon room (an offline one when not connected) and activates quest
 * pins. Update clamps currencies and ticks the UI sliders each frame. It then waits until
 * MenuReadyUp has been counted once per room player, and after a further half-second countdown it
 * fades in, starts music and sends the party frame. Input reaches playerInput only while menuMode
 * is 0, which Start and Tutorial set to -1 while a dialog is showing. The same Update also runs
 * the timers that fade out, save and load the transfer scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public partial class MainMenu : Photon.MonoBehaviour {

	public string testRoomName;

	public TextMesh trinketDetailsField;
	/// <summary>
	/// Set to 3 in Update when a lost multiplayer connection is announced, alongside the error
	/// text.
	/// </summary>
	public float showError;
	public UISlider legendaryPriceDisplay;
	public TextMesh[] legendaryPriceText;
	public SpriteRenderer errorBackground;
	public TextMesh errorText;
	public Renderer errorTextRenderer;
	public Effect fightLogoEffect;

	public TextMesh rewardPlaqueTextTop;

	public TextMesh levelPlaqueText;
	public TextMesh rewardPlaqueText;
	public Transform levelPlaqueEdge;
	public MeshRenderer levelPlaqueTextBounds;
	public Transform rewardPlaqueEdge;
	public MeshRenderer rewardPlaqueTextBounds;
	public Transform plaqueRoot;

	public Sprite[] questIcons;
	public QuestPin[] questPins;
	public Transform mapSlider;
	public Transform mapTopBounds;
	public Transform mapBottomBounds;
	public Transform mapGroup;
	public Renderer mapFader;
	public LayerMask questMask;
	public LayerMask cycleMask;
	public int highlightedHero;

	public Transform partySlider;
	public LayerMask partySwipeMask;
	public Transform[] heroSelectSprites;

	public Transform upgradeParticleTran;
	public ParticleSystem upgradeParticle;
	public TextMesh crystalReadout;
	/// <summary>
	/// Starts equal to DB.crystals in Start and is forced to 999999 whenever capCurrencies clamps
	/// the stored value.
	/// </summary>
	private float displayedCrystals;
	public MeshRenderer enchantTextWidth;
	public Transform enchantTitleScale;
	public TextMesh[] currencyReadouts;
	public SpriteRenderer[] portraitGreyout;
	public SpriteRenderer[] conArrows;

    public Transform priceCenterPoint;
    public MeshRenderer priceEdges;
    public TextMesh priceDisplayText;
    public UISlider priceDisplay;

	private string menuState = "main";

	public SpriteRenderer[] merchantArrows;
	public LayerMask merchantMask;
	public SpriteRenderer merchantGlow;
	public TextMesh goldReadout;
	public TextMesh goldReadout2;
	public TextMesh skillReadout;
	private float displayedGold;
	private float displayedSkills;

	public Transform enchantLevel;
	public TextMesh enchantLevelText;
	public SpriteRenderer[] descriptionIcons;

	public Transform statSelectGlow;
	public Renderer statSelectGlowRend;
	public Transform statPanelTop;
	public Transform statPanelBottom;
	public StatSlot[] statSlots;
	public StatDefinition[] statDefinitions;
	public Transform statSlider;
	public LayerMask statSelectMask;
	public LayerMask statWindowMask;
	public SpriteRenderer[] arrowRends;
	public Transform draggedIcon;
	public SpriteRenderer draggedIconRend;
	public Database DB;
	public TextMesh descriptionTitle;
	public TextMesh descriptionBody;
	public MeshRenderer descriptionTitleRend;
	public MeshRenderer descriptionBodyRend;

	public Transform itemSelectGlow;
	public SpriteRenderer[] gearIcons;
	public SpriteRenderer[] gearBorders;
	public string[] gearSpriteNames;
	public TextMesh heroName;
	public Transform[] heroSprites;
	public Transform chaserLights;
	public Renderer[] chaserLightsRend;
	public Transform[] heroSlotPositions;

	public SpriteRenderer[] inventoryIconsRed;
	public SpriteRenderer[] inventoryIcons;
	public SpriteRenderer[] inventoryBorders;
	public string[] inventorySpriteNames;
	public SpriteRenderer[] subMenuLights;

	public UISlider[] UISliders;
	public Transform[] snapToLeft;
	public Transform[] snapToRight;

	private TutorialDialog tutorialDialog;
	private Finger tutorialFinger;
	/// <summary>
	/// Accumulates Time.deltaTime; opening dialogs wait until it reaches 1.2 seconds, and it is
	/// reset to 0 at tutorial step 110 so step 111 can time a 0.2 second wait.
	/// </summary>
	private float tutorialTimer;

	private bool mapJustOpened;

	public AudioSource music;
	public TextMesh noticeText;
	public Transform notice;

	/// <summary>
	/// Seconds until the next ping sample; Update refreshes latestPing and resets this to 1 each
	/// time it runs out.
	/// </summary>
	private float pingCheck;
	public TextMesh pingDisplay;
	private string levelToLoad;
	/// <summary>
	/// When this counts down through zero, Update saves, hands levelToLoad to the Database and
	/// loads the "transfer" scene.
	/// </summary>
	private float levelLoadTimer;
	private float timedFade;
	private int latestPing;
	private bool allPlayersLoaded;
	/// <summary>
	/// Half-second delay between every player reporting loaded and the first call to playerInput;
	/// music and the party frame start at the moment it expires.
	/// </summary>
	private float shortCountdown = 0.5f;
	/// <summary>
	/// Edge detector for presses: Tutorial advances at most one step per press and clears this only
	/// when no touch remains.
	/// </summary>
	private bool fingerAlreadyDown;
	/// <summary>
	/// After a dialog closes, menuMode returns to 0 only once this half-second timer runs out.
	/// </summary>
	private float timedInputUnlock;
	/// <summary>
	/// One second after the scene starts, MenuReadyUp is sent to every client; in offline mode it
	/// is sent on the first frame instead.
	/// </summary>
	private float readyBroadcastDelay = 1f;
	/// <summary>
	/// Raised by each MenuReadyUp RPC, including the local client's own, and compared against the
	/// room's player count.
	/// </summary>
	private int loadedPlayers;
	/// <summary>
	/// True fades the screen to black and lowers the music; false fades the black overlay back out.
	/// </summary>
	private bool fade;
	public Renderer fader;
	public SpriteRenderer[] mainButtonFlashers;

	private Vector3 partySliderSnapPosition;
	private bool allPlayersReady;
	private bool partySizeAppropriate;
	private bool squelchMapLockon;
	private QuestPin closestPin;
	private float deadenInput;
	private int TouchCount;
	private int previousFrameTouchCount;
	private Vector2 contactPosition;
	private Vector2 TouchPosition;
	private Ray ray;
	private RaycastHit hit;
	public LayerMask layerMask;
	public LayerMask itemMask;
	public Camera cameraLens;
	private int draggingStats = -1;
	private int draggingParty = -1;
	private int draggingMap;
	/// <summary>
	/// Update calls playerInput only when this is 0; it is set to -1 while tutorial dialogs own the
	/// screen.
	/// </summary>
	private int menuMode;
	private Vector3 statsStartPosition;
	private Vector3 partyStartPosition;
	private bool multiButtonOff;
	private Vector3 mapStartPosition;
	/// <summary>
	/// Cleared in Start when tutorial progress is 100, and set again when the press at step 105
	/// closes that dialog.
	/// </summary>
	private bool partyTutorialComplete = true;
	public bool topCurrencyAlwaysShown;
	/// <summary>
	/// Drag threshold in pixels, 2.5% of screen width; a 1920-pixel-wide screen gives 48.
	/// </summary>
	private float draggingThreshold;
	private bool dragMode;
	public int grabbedGear;
	public int grabbedInv;
	public int grabbedShop;
	private itemID grabbedItemID;
	private int grabbedItemRank;
	private int grabbedItemReturnPrice;
	public int selectedGearSlot;
	public int selectedBagSlot;
	private bool statWasSelected;
	private TouchScreenKeyboard keyboard;
	private bool joinedRoom;
	private bool partyChangesLocked;
	public PartyDisplay[] partyDisplays;
	public Sprite[] portraits;
	public AudioSource theSpeaker;
	public AudioClip[] audioClips;
	private int selectedHeroSlot = -1;
	private StatPack cachedStats;

	public SpriteRenderer[] merchantIcons;
	public SpriteRenderer[] merchantIconsRed;
	public SpriteRenderer[] merchantBorders;
	public string[] merchantSpriteNames;

	public TextMesh upgradeTitle;
	public TextMesh upgradePrice;
	public SpriteRenderer upgradeCrystal;
	public SpriteRenderer upgradeButton;
	public MeshRenderer upgradePriceWidth;
	public Transform upgradeCrystalTran;
	public Renderer notEnoughCrystals;

	private string descriptionBodyTarget = string.Empty;
	private int descriptionBodyHead;
	private float internalTimer;
	/// <summary>
	/// 100 or 10000 characters, chosen in Start from DB.textSpeed and passed on to the tutorial
	/// dialog.
	/// </summary>
	private float textSpeed;
	private float descriptionMaxWidth = 6f;
	private int mostRecentDescription;
	private int mostRecentDescriptionRank;

	private int trinketDetailsHead;
	private string trinketDetailsTarget = string.Empty;

	private int destinationGear;
	private int destinationInv;
	private int totalStatsShown;
	public StatPack statsAlreadyUsed;
	public SpriteRenderer learnTalentFlash;
	public SpriteRenderer unlearnTalentFlash;
	public SpriteRenderer learnActiveFlash;
	public TextMesh skillPriceText;
	public MeshRenderer skillPriceWidth;
	public Transform skillPriceRoot;
	public SpriteRenderer[] activeBlackout;
	public int selectedActive;
	public int selectedPassive;
	public TextMesh cooldownDisplay;
	public TextMesh heroClassDisplay;
	public SpriteRenderer[] activeSkillIcons;
	public SpriteRenderer[] talentIcons;
	public SpriteRenderer[] talentBlackout;
	public SpriteRenderer upgradeButtonFlash;
	public Sprite[] underGlowSprites;

	/// <summary>
	/// When set, the next new press is consumed only to clear this flag, and no tutorial step
	/// advances.
	/// </summary>
	private bool squelchTutorialInput;
	public bool ready;
	public Sprite[] readySprites;
	public SpriteRenderer multiButton;
	public Sprite[] multiButtons;

	void Awake () {
		// Loading the transfer scene in Update turns the Photon message queue off; turning it on
		// here lets queued RPCs dispatch in this scene.
		PhotonNetwork.isMessageQueueRunning = true;
		for(int i = 0; i < snapToLeft.Length; i++){
            // The viewport point (0, 1, 10) is the camera's left edge at depth 10, so each
            // transform takes that world x while keeping its own y and z, and is then limited to
            // -7.97.
            snapToLeft[i].position = new Vector3(cameraLens.ViewportToWorldPoint(new Vector3(0, 1, 10)).x, snapToLeft[i].position.y, snapToLeft[i].position.z);
            if(snapToLeft[i].position.x < -7.97f){
                snapToLeft[i].position = new Vector3(-7.97f, snapToLeft[i].position.y, snapToLeft[i].position.z);
            }
		}
		for(int i = 0; i < snapToRight.Length; i++){
			snapToRight[i].position = new Vector3(cameraLens.ViewportToWorldPoint(new Vector3(1, 1, 10)).x, snapToRight[i].position.y, snapToRight[i].position.z);
		}
        if(snapToRight[0].position.x > 7.97f){
            snapToRight[0].position = new Vector3(7.97f, snapToRight[0].position.y, snapToRight[0].position.z);
        }

		// Computed from the current screen width, so the threshold scales with resolution.
		draggingThreshold = Screen.width * 0.025f;
	}

	void Start () {
		// DB is looked up by the object name "DATABASE"; the rest of Start reads and writes
		// through it.
		GameObject database = GameObject.Find("DATABASE");
		if(database != null){
			DB = database.GetComponent<Database>();
		}

		if(DB.textSpeed == 0){
			textSpeed = 100;
		}else {
			textSpeed = 10000;
		}

		// Progress 100 and progress 200/201 each spawn a dialog and a pointing finger and lock
		// input (menuMode -1); Tutorial then shows the first text after 1.2 seconds.
		if(DB.tutorialProgress == 100){
			menuMode = -1;
			GameObject dialogObject = Instantiate(Resources.Load("Tutorial/TutorialDialog2", typeof(GameObject))) as GameObject;
			tutorialDialog = dialogObject.GetComponent<TutorialDialog> ();
			tutorialDialog.textSpeed = textSpeed;
			GameObject fingerObject = Instantiate(Resources.Load("Tutorial/Finger2", typeof(GameObject))) as GameObject;
			tutorialFinger = fingerObject.GetComponent<Finger> ();
			partyTutorialComplete = false;
		} else if(DB.tutorialProgress == 200 || DB.tutorialProgress == 201){
			menuMode = -1;
			GameObject dialogObject = Instantiate(Resources.Load("Tutorial/TutorialDialog2", typeof(GameObject))) as GameObject;
			tutorialDialog = dialogObject.GetComponent<TutorialDialog> ();
			tutorialDialog.textSpeed = textSpeed;
			GameObject fingerObject = Instantiate(Resources.Load("Tutorial/Finger2", typeof(GameObject))) as GameObject;
			tutorialFinger = fingerObject.GetComponent<Finger> ();
		} else if((DB.arenaTutorial == 0 && DB.level >= 12) || DB.thanksForPlaying == 1){
			GameObject dialogObject = Instantiate(Resources.Load("Tutorial/TutorialDialog2", typeof(GameObject))) as GameObject;
			tutorialDialog = dialogObject.GetComponent<TutorialDialog> ();
			tutorialDialog.textSpeed = textSpeed;
		}

		DB.clockRunning = true;
		// Saves to the active slot as soon as the menu opens.
		DB.writeSave("Slot"+DB.activeSave.ToString(),DB.generateSaveString(DB.playerName));
		goldReadout.text = DB.gold.ToString();
		goldReadout2.text = goldReadout.text;
		skillReadout.text = DB.skillPoints.ToString();
		crystalReadout.text = DB.crystals.ToString();
		currencyReadouts[0].text = DB.gold.ToString();
		currencyReadouts[1].text = DB.crystals.ToString();
		currencyReadouts[2].text = DB.skillPoints.ToString();
		displayedGold = DB.gold;
		displayedCrystals = DB.crystals;
		displayedSkills = DB.skillPoints;

		// Wider screens keep the top currency bar visible: 16:9 gives about 1.78 and sets the
		// flag, while 16:10 is exactly 1.6 and does not.
		if((float)Screen.width / (float)Screen.height > 1.6f){
			topCurrencyAlwaysShown = true;
		}

		// BEGIN MULTIPLAYER NEGOTIATION PROCESS
		if(!PhotonNetwork.connected){
			// Photon offline mode with a local room lets the same photonView.RPC calls used in
			// multiplayer run in single player.
			PhotonNetwork.offlineMode = true;
			PhotonNetwork.CreateRoom("offline");
		}else if(PhotonNetwork.connected && !PhotonNetwork.offlineMode){
			joinedRoom = true;
			// Slider 26 and the second multiplayer button sprite are shown only when a real online
			// room was joined.
			UISliders[26].show = true;
			multiButton.sprite = multiButtons[1];
			if(PhotonNetwork.isMasterClient){
				PhotonNetwork.room.IsOpen = true;
			}
		}
		// Slot 0 of the portraits always shows the local player's party.
		updatePortraits(0, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);
		// END MULTIPLAYER NEGOTIATION PROCESS

		//Reset return value of all items
		for(int i = 0; i < DB.merchant.Length; i++){
			// Every merchant, inventory and equipped item gets a return price of -1 on entering
			// the menu.
			DB.merchant[i].returnPrice = -1;
		}
		for(int i = 0; i < DB.inventory.Length; i++){
			DB.inventory[i].returnPrice = -1;
		}
		for(int i = 0; i < DB.heroes.heroes.Length; i++){
			for(int j = 0; j < DB.heroes.heroes[i].equipment.Length; j++){
				DB.heroes.heroes[i].equipment[j].returnPrice = -1;
			}
		}

		// Pins are initialised before generateQuests and linkQuests, so linkQuests only activates
		// pins for the quests generated this time.
		for(int i = 0; i < questPins.Length; i++){
			questPins[i].init();
		}
		DB.generateQuests();
		linkQuests();

		DB.randomizeMerchant();
	}

	[PunRPC]
	void MenuReadyUp(){
		loadedPlayers++;
	}

	/// <summary>
	/// For zones 0 to 5, each generated quest finds its pin through its map's questPin index. Arena
	/// quests always use icon 6, and other quests use the icon indexed by their reward value. Two
	/// quests whose maps share a pin both call activate on it, in loop order.
	/// </summary>
	void linkQuests(){
		for(int i = 0; i < 6; i++){
			for(int j = 0; j < DB.zones.zones[i].generatedQuests.Length; j++){
				int pinIndex = DB.zones.zones[i].maps[DB.zones.zones[i].generatedQuests[j].map].questPin;
				int level = DB.zones.zones[i].generatedQuests[j].level;
                if(DB.zones.zones[i].generatedQuests[j].arena){
				    questPins[pinIndex].activate(level, i, j, questIcons[6], DB.zones.zones[i].generatedQuests[j].boss, DB.zones.zones[i].generatedQuests[j].arena);
                }else {
                    questPins[pinIndex].activate(level, i, j, questIcons[(int)DB.zones.zones[i].generatedQuests[j].reward], DB.zones.zones[i].generatedQuests[j].boss, DB.zones.zones[i].generatedQuests[j].arena);
                }
			}
		}
	}

	void startMusic(){
		// Volume is master × music × 0.5; for example, 1 × 0.8 × 0.5 gives 0.4. faderAnimation
		// removes the same amount per second, so a fade-out silences the music in about one
		// second.
		music.volume = DB.masterVolume*DB.musicVolume*0.5f;
		music.Play();
	}

	/// <summary>
	/// Saves when the app is paused, but only when both grabbedGear and grabbedInv are -1.
	/// </summary>
	void OnApplicationPause(bool pause){
		if(DB != null){
			if(pause && grabbedGear == -1 && grabbedInv == -1){
				DB.writeSave("Slot"+DB.activeSave.ToString(),DB.generateSaveString(DB.playerName));
			}
		}
	}

	void Tutorial(){
		// Counts down the post-dialog delay and restores menu input when it expires.
		if(timedInputUnlock > 0){
			timedInputUnlock -= Time.deltaTime;
			if(timedInputUnlock <= 0){
				menuMode = 0;
			}
		}
		// Each opening progress value waits 1.2 seconds, then shows its text and moves to a value
		// that waits for a press. Progress 200 and 201 show different strings but both continue at
		// 202.
		if(DB.tutorialProgress == 100){
			tutorialTimer += Time.deltaTime;
			if(tutorialTimer >= 1.20f){
				tutorialDialog.changeString(DB.tutorialStrings[16]);
				tutorialDialog.show = true;
				DB.tutorialProgress = 101;
			}
		}else if(DB.tutorialProgress == 200){
			tutorialTimer += Time.deltaTime;
			if(tutorialTimer >= 1.20f){
				tutorialDialog.changeString(DB.tutorialStrings[23]);
				tutorialDialog.show = true;
				DB.tutorialProgress = 202;
			}
		} else if(DB.tutorialProgress == 201){
			tutorialTimer += Time.deltaTime;
			if(tutorialTimer >= 1.20f){
				tutorialDialog.changeString(DB.tutorialStrings[24]);
				tutorialDialog.show = true;
				DB.tutorialProgress = 202;
			}
		}

		// Holds input at -1 every frame while thanksForPlaying is 1, then shows its first string
		// after the same 1.2 second wait.
		if(DB.thanksForPlaying == 1){
            menuMode = -1;
			tutorialTimer += Time.deltaTime;
			if(tutorialTimer >= 1.20f){
                tutorialDialog.changeString(DB.tutorialStrings[34]);
                tutorialDialog.show = true;
                DB.thanksForPlaying = 2;
            }
        }

		// On the macOS editor and the Windows player, the left mouse button counts as a single
		// touch; elsewhere the real touch count is used.
		int touches;
		if(Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsPlayer){
			if((Input.GetMouseButton (0))){
				touches = 1;
			} else {
				touches = 0;
			}
		} else {
			touches = Input.touchCount;
		}

		if(touches > 0 && !fingerAlreadyDown){
			fingerAlreadyDown = true;
			// Branch order sets priority: a squelched press comes first, then the arena steps,
			// then the thanks steps, then the tutorialProgress steps. Progress values with no
			// branch here, such as 103 or 106, make a press do nothing in this method.
			if(squelchTutorialInput){
				squelchTutorialInput = false;
			}else if(DB.arenaTutorial == 1){
				DB.arenaTutorial = 2;
			} else if(DB.arenaTutorial == 2){
                tutorialDialog.changeString(DB.tutorialStrings[32]);
                DB.arenaTutorial = 3;
                PlaySound(8);
			} else if(DB.arenaTutorial == 3){
                tutorialDialog.changeString(DB.tutorialStrings[33]);
                DB.arenaTutorial = 4;
                PlaySound(8);
            } else if(DB.arenaTutorial == 4){
                DB.arenaTutorial = -1;
                PlaySound(8);
                tutorialDialog.show = false;
                // The final press of a sequence hides the dialog and starts the half-second timer,
                // instead of setting menuMode back to 0 directly.
                timedInputUnlock = 0.5f;
            } else if(DB.thanksForPlaying == 2){
                tutorialDialog.changeString(DB.tutorialStrings[35]);
                DB.thanksForPlaying = 3;
                PlaySound(8);
            } else if(DB.thanksForPlaying == 3){
                tutorialDialog.changeString(DB.tutorialStrings[36]);
                DB.thanksForPlaying = 4;
                PlaySound(8);
            } else if(DB.thanksForPlaying == 4){
                DB.thanksForPlaying = -1;
                PlaySound(8);
                tutorialDialog.show = false;
                timedInputUnlock = 0.5f;
			} else if(DB.tutorialProgress == 101){
				tutorialDialog.changeString(DB.tutorialStrings[17]);
				DB.tutorialProgress = 102;
				PlaySound(8);
				// Points the finger at hero slot 2, with no offset at either end.
				tutorialFinger.activate(heroSlotPositions[2],heroSlotPositions[2], new Vector3(0, 0, 0), new Vector3(0, 0, 0));
			} else if(DB.tutorialProgress == 102){
				DB.tutorialProgress = 103;
				PlaySound(8);
				tutorialDialog.show = false;
				menuMode = 0;
			} else if(DB.tutorialProgress == 104){
				tutorialDialog.changeString(DB.tutorialStrings[19]);
				DB.tutorialProgress = 105;
				PlaySound(8);
			} else if(DB.tutorialProgress == 105){
				DB.tutorialProgress = 106;
				PlaySound(8);
				tutorialDialog.show = false;
				menuMode = 0;
				partyTutorialComplete = true;
			} else if(DB.tutorialProgress == 107){
				DB.tutorialProgress = 108;
				PlaySound(8);
				tutorialDialog.show = false;
				menuMode = 0;
			} else if(DB.tutorialProgress == 109){
				tutorialDialog.changeString(DB.tutorialStrings[22]);
				DB.tutorialProgress = 110;
				PlaySound(8);
			} else if(DB.tutorialProgress == 110){
				// Resets the timer so the check for step 111 below restores input 0.2 seconds
				// after this press.
				DB.tutorialProgress = 111;
				tutorialTimer = 0;
				PlaySound(8);
				tutorialDialog.show = false;
			} else if(DB.tutorialProgress == 202){
				tutorialDialog.changeString(DB.tutorialStrings[25]);
				DB.tutorialProgress = 203;
				PlaySound(8);
				// Points at slider 11 with an offset of (0.8, -0.5, -1) on both ends.
				tutorialFinger.activate(UISliders[11].myTransform,UISliders[11].myTransform, new Vector3(0.8f, -0.5f, -1), new Vector3(0.8f, -0.5f, -1));
			} else if(DB.tutorialProgress == 203){
				tutorialDialog.changeString(DB.tutorialStrings[26]);
				DB.tutorialProgress = 204;
				PlaySound(8);
				tutorialFinger.activate(UISliders[3].myTransform,UISliders[3].myTransform, new Vector3(0, 0, 0), new Vector3(0, 0, 0));
			} else if(DB.tutorialProgress == 204){
				DB.tutorialProgress = 205;
				PlaySound(8);
				tutorialDialog.show = false;
				menuMode = 0;
			} else if(DB.tutorialProgress == 206){
				tutorialDialog.changeString(DB.tutorialStrings[28]);
				DB.tutorialProgress = 207;
				PlaySound(8);
				tutorialFinger.activate(UISliders[8].myTransform,UISliders[8].myTransform, new Vector3(0, 0, 0), new Vector3(0, 0, 0));
			} else if(DB.tutorialProgress == 207){
				tutorialDialog.changeString(DB.tutorialStrings[29]);
				DB.tutorialProgress = 208;
				PlaySound(8);
				tutorialFinger.active = false;
			} else if(DB.tutorialProgress == 208){
				tutorialDialog.changeString(DB.tutorialStrings[30]);
				DB.tutorialProgress = 209;
				PlaySound(8);
			} else if(DB.tutorialProgress == 209){
				// -1 ends the tutorial progress chain, so no later press matches a branch here.
				DB.tutorialProgress = -1;
				PlaySound(8);
				tutorialDialog.show = false;
				menuMode = 0;
			}
		} else if(touches == 0){
			fingerAlreadyDown = false;
		}

		// Keeps adding to tutorialTimer and forcing menuMode to 0 once 0.2 seconds have passed.
		if(DB.tutorialProgress == 111){
			tutorialTimer += Time.deltaTime;
			if(tutorialTimer >= 0.2f){
				menuMode = 0;
			}
		}
	}

	/// <summary>
	/// Runs every frame before anything else in Update.
	/// </summary>
	void capCurrencies(){
		if(DB != null){
			if(DB.gold > 1000000){
				DB.gold = 1000000;
				displayedGold = 999999;
			}
			if(DB.crystals > 1000000){
				DB.crystals = 1000000;
				displayedCrystals = 999999;
			}
			if(DB.skillPoints > 1000000){
				DB.skillPoints = 1000000;
				displayedSkills = 999999;
			}
			if(DB.gold < -100){
				DB.gold = 1000000;
				displayedGold = 999999;
			}
			if(DB.crystals < -100){
				DB.crystals = 1000000;
				displayedCrystals = 999999;
			}
			if(DB.skillPoints < -100){
				DB.skillPoints = 1000000;
				displayedSkills = 999999;
			}
			// XP is reset to 0 when it is negative or more than 1000 above the last table entry;
			// for example, a last entry of 50000 resets any value above 51000.
			if(DB.xp < 0 || DB.xp > DB.xpTable[DB.xpTable.Length-1]+1000){
				DB.xp = 0;
			}
		}
	}

	void Update () {

		capCurrencies();

		// A developer key, kept to the editor as the battle's debug keys are.
		if(Input.GetKeyDown("l") && Application.platform == RuntimePlatform.WindowsEditor){
					int zone = 6;
                    int quest = 0;
                    int pullNumber = 0;
					// Finds the first pull slot equal to -1; setting k to 10000 ends the loop
					// early. If no slot is -1, pullNumber stays 0.
					for(int k = 0; k < DB.zones.zones[zone].generatedQuests[quest].pulls.Length; k++){
						if(DB.zones.zones[zone].generatedQuests[quest].pulls[k] == -1){
							pullNumber = k;
							k = 10000;
						}
					}
					photonView.RPC("StartQuest", PhotonTargets.All, new object[] {zone,quest,DB.zones.zones[zone].generatedQuests[quest].level,false,pullNumber,false});
		}

		// The sliders, the price display and the legendary price display are advanced from here
		// through RemoteUpdate every frame, whatever state the menu is in.
		for(int i = 0; i < UISliders.Length; i++){
			UISliders[i].RemoteUpdate();
		}
		priceDisplay.RemoteUpdate();
		legendaryPriceDisplay.RemoteUpdate();


		// No input is handled until every player has reported loaded and the short countdown has
		// expired.
		if(allPlayersLoaded){
			if(shortCountdown <= 0){
				if(menuMode == 0){
					playerInput();
				}
			}else {
				shortCountdown -= Time.deltaTime;
				if(shortCountdown <= 0){
					fade = false;
					startMusic();
					// Sent only to other clients, with this player's party, name, level, player
					// ID, ready flag and master status; the local portraits are refreshed directly
					// on the next line.
					photonView.RPC("sendPartyFrame",PhotonTargets.Others,
						  (int)DB.activeParty[0],(int)DB.activeParty[1],(int)DB.activeParty[2],
						  (int)DB.activeParty[3],DB.playerName,DB.level,PhotonNetwork.player.ID,
						  ready,PhotonNetwork.isMasterClient);
					updatePortraits(0, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);
					// Checked once when the countdown ends, so the error appears as the menu fades
					// in.
					if(DB.announceDisconnect){
						DB.announceDisconnect = false;
						PlaySound(6);
						showError = 3;
						errorText.text = "Multiplayer connection lost, returned to menu...";
					}
				}
			}
		}else {
			waitForLoadedSignal();
		}

		// The region name is taken from the last DB.regions entry matching the Photon cloud
		// region; if none matches, the notice shows it empty.
		if(!PhotonNetwork.offlineMode && joinedRoom){
			string regionName = string.Empty;
			for(int i = 0; i < DB.regions.Length; i++){
				if(DB.regions[i].theRegion == PhotonNetwork.CloudRegion){
					regionName = DB.regions[i].theName;
				}
			}
			noticeText.text = "Connected: "+regionName+"\nRoom: "+DB.roomName+"\nPing: "+latestPing.ToString()+"ms";
		}

		pingCheck -= Time.deltaTime;
		if(pingCheck <= 0){
			latestPing = PhotonNetwork.GetPing();
			pingCheck = 1;
		}

		faderAnimation();
		UIAnimation();
		textPrint();


		if(levelLoadTimer > 0){
			levelLoadTimer -= Time.deltaTime;
			if(levelLoadTimer <= 0){
				DB.writeSave("Slot"+DB.activeSave.ToString(), DB.generateSaveString(DB.playerName));
				DB.transferLevel = levelToLoad;
				// Stops RPC dispatch while the transfer scene loads; Awake in this scene turns the
				// queue back on.
				PhotonNetwork.isMessageQueueRunning = false;
				SceneManager.LoadScene("transfer");
			}
		}
		if(timedFade > 0){
			timedFade -= Time.deltaTime;
			if(timedFade <= 0){
				fade = true;
			}
		}
		if(readyBroadcastDelay > 0){
			readyBroadcastDelay -= Time.deltaTime;
			// In offline mode the broadcast fires on the first frame. Online, each client
			// broadcasts to all; for example, with three players each client reaches loadedPlayers
			// 3, which matches playerList.Length.
			if(readyBroadcastDelay <= 0 || PhotonNetwork.offlineMode){
				readyBroadcastDelay = 0;
				photonView.RPC("MenuReadyUp", PhotonTargets.All, new object[]{});
			}
		}

		// Tutorial runs only when Start created a dialog.
		if(tutorialDialog != null){
			Tutorial();
		}
	}

	void waitForLoadedSignal(){
		// Uses >= so extra signals still count as loaded.
		if(loadedPlayers >= PhotonNetwork.playerList.Length){
			allPlayersLoaded = true;
		}
	}

	void faderAnimation(){
		if(fade){
			if(!fader.enabled){
				fader.enabled = true;
			}
			// Alpha rises by Time.deltaTime, so the screen reaches full black in about one second;
			// after 0.5 seconds the alpha is about 0.5.
			if(fader.material.color.a < 1){
				float alpha = fader.material.color.a;
				alpha += Time.deltaTime;
				fader.material.color = new Color(0f,0f,0f, alpha);
			}
			music.volume -= DB.masterVolume*DB.musicVolume*0.5f * Time.deltaTime;
		}else if(fader.material.color.a > 0){
			float alpha = fader.material.color.a;
			alpha -= Time.deltaTime;
			fader.material.color = new Color(0f,0f,0f, alpha);
			if(fader.material.color.a <= 0){
				fader.enabled = false;
			}
		}
		// The map fader runs independently of the fade flag: whenever its alpha is above zero it
		// fades out over about a second and then its renderer is disabled.
		if(mapFader.material.color.a > 0){
			mapFader.material.color = new Color(0f,0f,0f, mapFader.material.color.a-Time.deltaTime);
			if(mapFader.material.color.a <= 0){
				mapFader.enabled = false;
			}
		}
	}

}
