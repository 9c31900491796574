/*
 * Runs the title screen. An intro countdown reveals three save slots and a bottom menu. After
 * that, single taps are raycast against named colliders to load, create, copy or delete the slot
 * files in the persistent data path, and to change options. Each frame Update advances the intro,
 * then calls faderAnimation and updateOptions, then calls input once the timer is below 5, and
 * menuMode decides which mask and which object names a tap is checked against. Update and input
 * only set show flags, and faderAnimation eases positions and alphas toward them a frame at a
 * time. Settings live on the shared Database object and are written to PlayerPrefs when the
 * options screen is left.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class TitleSequence : MonoBehaviour
{
	/// <summary>
	/// Y position that bottomTextGroup and fileEditGroup ease up to when shown. Awake raises it to
	/// 0.4 for a narrow band of screen ratios.
	/// </summary>
	public float bottomDisplayPosition;
	/// <summary>
	/// Its x scale grows while a slot is held in deleting mode, and the file is deleted once it
	/// passes 10.
	/// </summary>
	public Transform progressBar;

	/// <summary>
	/// One flag per slot, faded in or out by faderAnimation. When copying or deleting starts, it is
	/// set only for slots that hold a save.
	/// </summary>
	public bool[] showArrows;
	public SpriteRenderer[] arrowSprites;

	public bool showPleaseEnterText;
	public TextMesh pleaseEnterText;

	/// <summary>
	/// Found by object name in Awake. Every method uses it without a null check.
	/// </summary>
	public Database DB;

	public AudioSource theSpeaker;
	/// <summary>
	/// Indices as used here: 0 for navigation taps, 1 for loading, copying and finished name entry,
	/// 2 for refused actions and misses, 3 after a deletion.
	/// </summary>
	public AudioClip[] audioClips;

	public SpriteRenderer bg;
	public Camera cameraLens;

	/// <summary>
	/// Index 0 to 2 matches Slot1.txt to Slot3.txt and the collider names SaveSlot1 to SaveSlot3.
	/// DB.activeSave and fileToDelete use the 1-based numbers instead.
	/// </summary>
	public SaveSlotDisplay[] saveSlots;

	public Renderer secondaryFader;
	/// <summary>
	/// Turns the dimming overlay on, and secondaryFaderDarker picks its target alpha: 0.88 when
	/// true, 0.5 when false.
	/// </summary>
	public bool secondaryFaderBool;
	public bool secondaryFaderDarker;

	public Transform optionsGroup;
	public SpriteRenderer[] optionsSprites;
	public TextMesh[] optionsText;

	/// <summary>
	/// Slider colliders are named after the value they set, and their parent's name picks the
	/// setting.
	/// </summary>
	public LayerMask sliderMask;

	public AudioSource music;

	/// <summary>
	/// Non-null only while an on-device name entry is open. input polls it each frame and clears it
	/// once it reports done.
	/// </summary>
	TouchScreenKeyboard keyboard;

	/// <summary>
	/// Once true, the full-screen fader rises to opaque. Nothing in this class sets it back to
	/// false.
	/// </summary>
	public bool fade;

	public Renderer fader;

	/// <summary>
	/// Intro countdown in seconds. At 8.4 the background starts brightening. A press before 5 jumps
	/// straight to 5. Slots appear at 5, 4.75 and 4.5. At 4.25 the bottom menu shows and the timer
	/// is zeroed, which ends the intro.
	/// </summary>
	private float timer = 9.0f;

	/// <summary>
	/// Edge detection: a press acts once when it starts, and only hold logic runs until every
	/// finger is lifted.
	/// </summary>
	public bool fingerAlreadyDown = false;
	private RaycastHit hit;
	private Ray ray;

	public LayerMask UImask;
	public LayerMask FileMenuMask;

	public bool showBottomGroup;
	public bool showFileEditGroup;
	public bool showOptions;

	public Transform bottomTextGroup;
	public Transform fileEditGroup;

	public TextMesh[] bottomText;
	public SpriteRenderer[] bottomIcons;

	/// <summary>
	/// creatingSlotN lasts while the touch keyboard is open, and saveChosen lasts during the fade
	/// before the scene change.
	/// </summary>
	public enum MenuMode {start, filemanage, creatingSlot1, creatingSlot2, creatingSlot3, copying, deleting, saveChosen, uploading, options};
	public MenuMode menuMode;

	/// <summary>
	/// Counts down from 1.1 seconds in saveChosen, and the next scene loads when it reaches 0.
	/// </summary>
	private float advanceTimer;

	public Transform[] optionHandles;

	public bool showNotice;
	public Transform noticeTextTran;
	public TextMesh noticeText;
	/// <summary>
	/// Seconds until the notice hides. Each notice sets it to 2.
	/// </summary>
	private float hideNotice;

	private bool hitForceDownload = false;

	/// <summary>
	/// Starts true so the background darkens. The intro clears it at 8.4 seconds, and the
	/// background then eases to white.
	/// </summary>
	public bool fadeBG = true;

	/// <summary>
	/// 1-based slot that the player is holding for deletion, or -1 when none is held.
	/// </summary>
	public int fileToDelete = -1;

	void startMusic()
	{
		// Same formula updateOptions applies every frame. For example, master 1 and music 0.8 give
		// a volume of 0.4.
		music.volume = DB.masterVolume * DB.musicVolume * 0.5f;
		music.Play();
	}

	void Awake()
	{
		// If no object is found, DB keeps whatever the inspector assigned, and the unguarded uses
		// below depend on it.
		GameObject databaseObject = GameObject.Find("DATABASE");
		if (databaseObject != null)
		{
			DB = databaseObject.GetComponent<Database>();
		}

		float w = Screen.width;
		float h = Screen.height;
		float ratio = w / h;
		// Only ratios strictly between 2.16 and 2.17 raise the bottom groups to 0.4.
		if (ratio > 2.16f && ratio < 2.17f)
		{
			//iPhone X
			bottomDisplayPosition = 0.4f;
		}

		//Camera
		float difference = (ratio - 1.778706f) * -1;
		// difference is how much narrower the screen is than 1.778706. Wider screens give a
		// negative value, and differences under 0.01 are treated as 0, so they keep the base field
		// of view.
		if (difference < 0.01f)
			difference = 0;
		// The field of view scales from 44 up to 64, reaching the cap when difference is 0.4446768
		// or more. For example, a ratio of 1.5 gives a difference of 0.2787, divided 0.6268 and a
		// field of view of about 56.5. A ratio of 1.333 clamps to 1 and gives 64.
		float divided = difference / 0.4446768f;
		if (divided > 1)
			divided = 1;
		cameraLens.fieldOfView = 44 + (20 * divided);


		//save slots
		updateSaveSlotDisplay();

		// Stays off on the title screen and is switched on only once a save has been chosen.
		DB.clockRunning = false;
		// When cleanSave holds text, it is passed to DB.loadString before any slot is picked.
		if (DB.cleanSave != string.Empty)
		{
			//loadCleanSave
			DB.loadString(DB.cleanSave);
		}

		// Each saved preference replaces the Database value only if its key exists. These keys
		// must match the ones saveOptions writes.
		if (PlayerPrefs.HasKey("MusicVol"))
		{
			DB.musicVolume = PlayerPrefs.GetFloat("MusicVol");
		}
		if (PlayerPrefs.HasKey("SFXVol"))
		{
			DB.SFXVolume = PlayerPrefs.GetFloat("SFXVol");
		}
		if (PlayerPrefs.HasKey("Diff"))
		{
			DB.difficulty = PlayerPrefs.GetInt("Diff");
		}
		if (PlayerPrefs.HasKey("Region"))
		{
			DB.region = PlayerPrefs.GetInt("Region");
		}
		if (PlayerPrefs.HasKey("TextSpeed"))
		{
			DB.textSpeed = PlayerPrefs.GetInt("TextSpeed");
		}
		if (PlayerPrefs.HasKey("UIstyle"))
		{
			DB.UIstyle = PlayerPrefs.GetInt("UIstyle");
		}
	}

	/// <summary>
	/// Runs when the options screen is left with Back. Awake reads these same keys back on the next
	/// load.
	/// </summary>
	void saveOptions()
	{
		PlayerPrefs.SetInt("Diff", DB.difficulty);
		PlayerPrefs.SetFloat("MusicVol", DB.musicVolume);
		PlayerPrefs.SetFloat("SFXVol", DB.SFXVolume);
		PlayerPrefs.SetInt("Region", DB.region);
		PlayerPrefs.SetInt("TextSpeed", DB.textSpeed);
		PlayerPrefs.SetInt("UIstyle", DB.UIstyle);
	}

	void Start ()
	{
		// Called in Start so the volume already reflects the MusicVol preference that Awake
		// loaded.
		startMusic();
	}

	/// <summary>
	/// Fills a slot's play time and name from its file. The file must exist, and its first '*'
	/// segment needs at least six '|' fields, or the indexing below throws.
	/// </summary>
	void applyFileName(int whichSlot)
	{
		string saveText = string.Empty;
		if (whichSlot == 0)
			saveText = System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot1.txt");
		else if (whichSlot == 1)
			saveText = System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot2.txt");
		else if (whichSlot == 2)
			saveText = System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot3.txt");

		// "*"[0] is the char '*', which Split takes as its separator.
		string[] segments = saveText.Split("*"[0]);
		
		//game statistics
		string[] stats = segments[0].Split("|"[0]);
		//stats[0] = totalHours
		//stats[1] = totalMinutes
		//stats[2] = enteredCount
		//stats[3] = progress (%)
		//stats[4] = difficulty
		//stats[5] = inn name
		saveSlots[whichSlot].textMeshes[2].text = stats[0] + "hr " + stats[1] + "m";
		// The name is rebuilt one character at a time and measured by nameField's bounds. The
		// first character that pushes the width past 4.75 is dropped along with the rest, so the
		// last prefix that fit stays. Setting i to the length ends the loop.
		string fullInnName = stats[5];

		saveSlots[whichSlot].textMeshes[1].text = string.Empty;
		string lastWorkingString = string.Empty;
		for (int i = 0; i < fullInnName.Length; i++)
		{
			saveSlots[whichSlot].textMeshes[1].text += fullInnName[i];
			if (saveSlots[whichSlot].nameField.bounds.size.x > 4.75f)
			{
				saveSlots[whichSlot].textMeshes[1].text = lastWorkingString;
				i = fullInnName.Length;
			}
			else
			{
				lastWorkingString = saveSlots[whichSlot].textMeshes[1].text;
			}
		}
	}

	/// <summary>
	/// savePresent is kept in step with the files on disk, and only slots that have a file get
	/// their texts refreshed. A missing file leaves the old texts and changes only the flag.
	/// </summary>
	void updateSaveSlotDisplay()
	{
		if (System.IO.File.Exists(Application.persistentDataPath + "/Slot1.txt"))
		{
			saveSlots[0].savePresent = true;
			applyFileName(0);
		}
		else
			saveSlots[0].savePresent = false;

		if (System.IO.File.Exists(Application.persistentDataPath + "/Slot2.txt"))
		{
			saveSlots[1].savePresent = true;
			applyFileName(1);
		}
		else
			saveSlots[1].savePresent = false;

		if (System.IO.File.Exists(Application.persistentDataPath + "/Slot3.txt"))
		{
			saveSlots[2].savePresent = true;
			applyFileName(2);
		}
		else
			saveSlots[2].savePresent = false;
	}

	/// <summary>
	/// The order matters. Fades and option handles update before input, so a mode change made by
	/// input shows up from the next frame.
	/// </summary>
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		if (timer > 0)
		{
			timer -= Time.deltaTime;
			// && binds tighter than ||, so either a touch or the held left mouse button skips
			// ahead. Marking the finger as down keeps that same press from also counting as a menu
			// tap.
			if (timer > 5.0f && Input.touchCount > 0 || timer > 5.0f && Input.GetMouseButton(0) == true) //skip ahead
			{
				timer = 5.0f;
				
				fingerAlreadyDown = true;
			}

			// All the thresholds are checked in the same frame. After a skip to 5, only the first
			// slot is shown at once, and the others follow as the timer keeps falling.
			if (timer <= 5.0f)
			{
				secondaryFaderBool = true;
				saveSlots[0].visible = true;
			}
            if (timer <= 4.75f)
			{
				saveSlots[1].visible = true;
			}
            if (timer <= 4.5f)
			{
				saveSlots[2].visible = true;
			}
            // Zeroing the timer stops this block from running again, and it keeps input enabled
            // from then on.
            if (timer <= 4.25f)
			{
				showBottomGroup = true;
				timer = 0;
			}
            // This is also reached after a skip, because 5 is below 8.4.
            if (timer <= 8.4f)
			{
				fadeBG = false;
			}
		}

		faderAnimation();
		updateOptions();

		// A skip sets the timer to exactly 5, so input waits at least one more frame.
		if (timer < 5.0f)
			input();

		// The fader rises at 1 per second, so it is opaque after about 1 second, before the 1.1
		// second advanceTimer loads the scene.
		if (menuMode == MenuMode.saveChosen)
		{
			DB.clockRunning = true;
			advanceTimer -= Time.deltaTime;

			if (advanceTimer <= 0)
			{
				// Any tutorialProgress other than -1 goes to the tutorialCheck scene.
				if (DB.tutorialProgress != -1)
				{
					Application.LoadLevel("tutorialCheck");
				}
				else
				{
					Application.LoadLevel("mainmenu");
				}
			}
		}

		if (hideNotice > 0)
		{
			hideNotice -= Time.deltaTime;
			if (hideNotice <= 0)
				showNotice = false;
		}
	}

	void PlaySound(int whichClip)
	{
		// Volume is master times SFX times 0.85. whichClip must be a valid index into audioClips.
		theSpeaker.PlayOneShot(audioClips[whichClip],(DB.masterVolume * DB.SFXVolume * 0.85f));
	}

	/// <summary>
	/// Only the Windows and macOS editors read the left mouse button. Every other platform reads
	/// the touch count and the first touch's position.
	/// </summary>
	void input()
	{
		int numberToCheck = 0;
		Vector2 touchPosition = new Vector2(0,0);
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			if (Input.GetMouseButton(0) == true)
			{
				numberToCheck = 1;
				touchPosition = (Vector2)Input.mousePosition;
			}
		}
		else
		{
			numberToCheck = Input.touchCount;
			if (numberToCheck > 0)
			{
				touchPosition = Input.GetTouch(0).position;
			}
		}

		// There are three cases. A new press acts once by mode. A held press drives the delete
		// progress and slider dragging. A release clears the press and cancels a delete in
		// progress.
		if (numberToCheck > 0 && !fingerAlreadyDown)
		{
			ray = cameraLens.ScreenPointToRay(touchPosition);
			
			fingerAlreadyDown = true;

			if (menuMode == MenuMode.start)
			{
				// Casts up to 60 units and hits only objects on UImask. The collider's object name
				// picks the action.
				if (Physics.Raycast(ray, out hit, 60.0f, UImask))
				{
					if (hit.transform.name == "FileManage")
					{
						PlaySound(0);

						showBottomGroup = false;
						showFileEditGroup = true;

						// Shows the file-edit group with its copy and delete entries, and the next
						// press is handled by the filemanage branch.
						menuMode = MenuMode.filemanage;
					}
					else if (hit.transform.name == "Options")
					{
						PlaySound(0);

						showBottomGroup = false;
						showFileEditGroup = true;
						// The darker dimming, along with hiding the slots, leaves the options
						// panel alone on screen.
						secondaryFaderDarker = true;
						showOptions = true;

						menuMode = MenuMode.options;

						saveSlots[0].visible = false;
						saveSlots[1].visible = false;
						saveSlots[2].visible = false;
					}
					else if (hit.transform.name == "SaveSlot1")
					{
						// An empty slot is created. On Android and iPhone the touch keyboard opens
						// and the mode stays creatingSlot1 until the keyboard reports done.
						// Everywhere else the slot is written at once as "Untitled 1" and the menu
						// returns to start.
						if (!System.IO.File.Exists(Application.persistentDataPath + "/Slot1.txt"))
						{
							PlaySound(0);
							saveSlots[0].flashMe();
							showPleaseEnterText = true;
							pleaseEnterText.text = "Please enter a name";
							
							menuMode = MenuMode.creatingSlot1;
							
							//If on mobile, show keyboard
							if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
							{
								keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false,false,false,false, "Enter Name");
							}
							else //pc
							{
                                DB.writeSave("Slot1", DB.generateSaveString("Untitled 1"));
								saveSlots[0].savePresent = true;
								showPleaseEnterText = false;
								menuMode = MenuMode.start;
								
								// This re-reads the new file from disk, so the slot shows the
								// saved name and time.
								updateSaveSlotDisplay();
							}
						}
						else
						{
							// An existing slot is loaded into the Database and the fade-out
							// starts. activeSave uses 1-based numbers.
							DB.loadString(System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot1.txt"));
							PlaySound(1);
							saveSlots[0].flashMe();
							menuMode = MenuMode.saveChosen;
							fade = true;
							advanceTimer = 1.1f;
							DB.activeSave = 1;
							// The player name comes from the displayed text, so a long name is
							// already cut to what fit in the slot.
							DB.playerName = saveSlots[0].textMeshes[1].text;
						}
					}
					else if (hit.transform.name == "SaveSlot2")
					{
						// Same flow as the first slot, using Slot2.txt, index 1 and the default
						// name "Untitled 2".
						if (!System.IO.File.Exists(Application.persistentDataPath + "/Slot2.txt"))
						{
							PlaySound(0);
							saveSlots[1].flashMe();
							showPleaseEnterText = true;
							pleaseEnterText.text = "Please enter a name";
							menuMode = MenuMode.creatingSlot2;
							
							if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
							{
								keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false,false,false,false, "Enter Name");
							}
							else
							{
                                DB.writeSave("Slot2", DB.generateSaveString("Untitled 2"));
								saveSlots[1].savePresent = true;
								showPleaseEnterText = false;
								menuMode = MenuMode.start;
								
								updateSaveSlotDisplay();
							}
						}
						else
						{
							DB.loadString(System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot2.txt"));
							PlaySound(1);
							saveSlots[1].flashMe();
							menuMode = MenuMode.saveChosen;
							fade = true;
							advanceTimer = 1.1f;
							DB.activeSave = 2;
							DB.playerName = saveSlots[1].textMeshes[1].text;
						}
					}
					else if (hit.transform.name == "SaveSlot3")
					{
						// Same flow as the first slot, using Slot3.txt, index 2 and the default
						// name "Untitled 3".
						if (!System.IO.File.Exists(Application.persistentDataPath + "/Slot3.txt"))
						{
							PlaySound(0);
							saveSlots[2].flashMe();
							showPleaseEnterText = true;
							pleaseEnterText.text = "Please enter a name";
							menuMode = MenuMode.creatingSlot3;
							
							if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
							{
								keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false,false,false,false, "Enter Name");
							}
							else
							{
                                DB.writeSave("Slot3", DB.generateSaveString("Untitled 3"));
								saveSlots[2].savePresent = true;
								showPleaseEnterText = false;
								menuMode = MenuMode.start;
								
								updateSaveSlotDisplay();
							}
						}
						else
						{
							DB.loadString(System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot3.txt"));
							PlaySound(1);
							saveSlots[2].flashMe();
							menuMode = MenuMode.saveChosen;
							fade = true;
							advanceTimer = 1.1f;
							DB.activeSave = 3;
							DB.playerName = saveSlots[2].textMeshes[1].text;
						}
					}
				}
				else
				{
                 	//nothing
				}
			}
			else if (menuMode == MenuMode.options)
			{
				// In options, buttons sit on FileMenuMask, and a tap that misses them leaves the
				// mode unchanged.
				if (Physics.Raycast(ray, out hit, 60.0f, FileMenuMask))
				{
					if (hit.transform.name == "Back")
					{
						PlaySound(0);
						
						saveSlots[0].visible = true;
						saveSlots[1].visible = true;
						saveSlots[2].visible = true;
						secondaryFaderDarker = false;
						showBottomGroup = true;
						showFileEditGroup = false;
						showOptions = false;
						
						menuMode = MenuMode.start;
						
						// Saving on Back is the only place options reach PlayerPrefs in this
						// class.
						saveOptions();
					}

					if (hit.transform.name == "regionButton")
					{
						// Cycles through the regions and wraps at the array length. With three
						// regions, the value goes 0, 1, 2, 0.
						DB.region++;
						if (DB.region == DB.regions.Length)
						{
							DB.region = 0;
						}
						PlaySound(0);
					}
                    if (hit.transform.name == "textSpeedButton")
                    {
						// Toggles between 0 and 1. Any other value stays unchanged, but the click
						// sound still plays.
						if (DB.textSpeed == 0)
                        {
							DB.textSpeed = 1;
						}
						else if (DB.textSpeed == 1)
						{
							DB.textSpeed = 0;
						}
						PlaySound(0);
                    }

					if (hit.transform.name == "UIbutton")
                    {
						if (DB.UIstyle == 0)
						{
							DB.UIstyle = 1;
						}
						else if (DB.UIstyle == 1)
						{
							DB.UIstyle = 0;
						}
						PlaySound(0);
                    }
				}

				// On the first press only the music slider responds. SFX and difficulty are picked
				// up by the hold branch from the next frame. The object name is parsed with the
				// invariant culture, so an object named "0.7" sets 0.7.
				if (Physics.Raycast(ray, out hit, 60.0f, sliderMask) && hit.transform.parent.name == "Music")
				{
					DB.musicVolume = float.Parse(hit.transform.name, System.Globalization.CultureInfo.InvariantCulture);
				}
			}
			else if (menuMode == MenuMode.filemanage)
			{
				if (Physics.Raycast(ray, out hit, 60.0f, FileMenuMask))
				{
					if (hit.transform.name == "Copy")
					{
						// Copying needs at least one saved file and at least one empty slot.
						// Arrows mark the slots that can act as the source.
						if((!saveSlots[0].savePresent) && (!saveSlots[1].savePresent) && (!saveSlots[2].savePresent))
						{
							PlaySound(2);
							showNotice = true;
							noticeText.text = "No files to copy";
							hideNotice = 2.0f;
						}
						else if ((!saveSlots[0].savePresent) || (!saveSlots[1].savePresent) || (!saveSlots[2].savePresent))
						{
							PlaySound(0);
							showPleaseEnterText = true;
							showFileEditGroup = false;
							pleaseEnterText.text = "Select a file to duplicate";
							
							menuMode = MenuMode.copying;
							
							if (saveSlots[0].savePresent == true)
								showArrows[0] = true;
								
							if (saveSlots[1].savePresent == true)
								showArrows[1] = true;
								
							if (saveSlots[2].savePresent == true)
								showArrows[2] = true;
						}
						else
						{
							PlaySound(2);
							showNotice = true;
							noticeText.text = "No empty save slots available";
							hideNotice = 2.0f;
						}
					}
					else if (hit.transform.name == "Upload" || hit.transform.name == "Download") 
					{
					}
					else if (hit.transform.name == "Delete") 
					{
						// At least one slot must hold a save before delete mode starts.
						if((saveSlots[0].savePresent) || (saveSlots[1].savePresent) || (saveSlots[2].savePresent))
						{
							PlaySound(0);
							showPleaseEnterText = true;
							showFileEditGroup = false;
							pleaseEnterText.text = "Tap and HOLD a file to delete";
							
							menuMode = MenuMode.deleting;
							
							if (saveSlots[0].savePresent == true)
								showArrows[0] = true;
								
							if (saveSlots[1].savePresent == true)
								showArrows[1] = true;
								
							if (saveSlots[2].savePresent == true)
								showArrows[2] = true;
						}
						else
						{
							PlaySound(2);
							showNotice = true;
							noticeText.text = "No files to delete";
							hideNotice = 2.0f;
						}
					}
					else if (hit.transform.name == "Back") 
					{
						PlaySound(0);
						showBottomGroup = true;
						showFileEditGroup = false;
						
						menuMode = MenuMode.start;
					}
				}
				else
				{
					// A tap that hits none of the file-menu buttons closes the menu and returns to
					// start.
					PlaySound(0);
					showBottomGroup = true;
					showFileEditGroup = false;
					
					menuMode = MenuMode.start;
				}
			}
			else if (menuMode == MenuMode.deleting)
			{
				// The arrows hide while a slot is pressed. Pressing a slot that holds a save arms
				// the hold with an empty progress bar. Any other press returns to the file menu.
				showArrows[0] = false;
				showArrows[1] = false;
				showArrows[2] = false;
				if (Physics.Raycast(ray, out hit, 60.0f, UImask))
				{
					if (hit.transform.name == "SaveSlot1" && saveSlots[0].savePresent)
					{
						saveSlots[0].flashMe();
						progressBar.localScale = new Vector3(0,progressBar.localScale.y, progressBar.localScale.z);
						fileToDelete = 1;
					}
					else if (hit.transform.name == "SaveSlot2" && saveSlots[1].savePresent)
					{
						saveSlots[1].flashMe();
						progressBar.localScale = new Vector3(0,progressBar.localScale.y, progressBar.localScale.z);
						fileToDelete = 2;
					}
					else if (hit.transform.name == "SaveSlot3" && saveSlots[2].savePresent)
					{
						saveSlots[2].flashMe();
						progressBar.localScale = new Vector3(0,progressBar.localScale.y, progressBar.localScale.z);
						fileToDelete = 3;
					}
					else //miss
					{
						PlaySound(2);
						showFileEditGroup = true;
						showPleaseEnterText = false;
						menuMode = MenuMode.filemanage;
					}
				}
				else
				{
					PlaySound(2);
					showFileEditGroup = true;
					showPleaseEnterText = false;
					menuMode = MenuMode.filemanage;
				}
			}
			else if (menuMode == MenuMode.uploading)
			{
				showArrows[0] = false;
				showArrows[1] = false;
				showArrows[2] = false;
				if (Physics.Raycast(ray, out hit, 60.0f, UImask))
				{
					//nothing
				}
				else //miss
				{
					PlaySound(2);
					showFileEditGroup = true;
					showPleaseEnterText = false;
					menuMode = MenuMode.filemanage;
				}
			}
			else if (menuMode == MenuMode.copying)
			{
				// The Copy branch only enters this mode when some slot is empty, and the tapped
				// source slot is full. So one of its two copy targets is always empty.
				showArrows[0] = false;
				showArrows[1] = false;
				showArrows[2] = false;
				if (Physics.Raycast(ray, out hit, 60.0f, UImask))
				{
					if (hit.transform.name == "SaveSlot1" && saveSlots[0].savePresent)
					{
						saveSlots[0].flashMe();
						
						// The copy goes into the first empty slot in order. For example, with
						// slots 1 and 3 full, tapping slot 1 copies into slot 2. The raw file text
						// is copied unchanged.
						if (!saveSlots[1].savePresent)
						{
							DB.writeSave("Slot2", System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot1.txt"));
							saveSlots[1].savePresent = true;
							saveSlots[1].flashMe();
							
							PlayerPrefs.Save();
						}
						else if (!saveSlots[2].savePresent)
						{
							DB.writeSave("Slot3", System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot1.txt"));
							saveSlots[2].savePresent = true;
							saveSlots[2].flashMe();
							
							PlayerPrefs.Save();
						}
						
						// This refreshes the target slot's name and time from the copied file.
						updateSaveSlotDisplay();
							
						PlaySound(1);
						showFileEditGroup = true;
						showPleaseEnterText = false;
						menuMode = MenuMode.filemanage;
					}
					else if (hit.transform.name == "SaveSlot2" && saveSlots[1].savePresent)
					{
						// Same as the first source, checking slot 1 before slot 3 for the target.
						saveSlots[1].flashMe();
						
						if (!saveSlots[0].savePresent)
						{
							DB.writeSave("Slot1", System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot2.txt"));
							saveSlots[0].savePresent = true;
							saveSlots[0].flashMe();
							
							PlayerPrefs.Save();
						}
						else if (!saveSlots[2].savePresent)
						{
							DB.writeSave("Slot3", System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot2.txt"));
							saveSlots[2].savePresent = true;
							saveSlots[2].flashMe();
							
							PlayerPrefs.Save();
						}
						
						updateSaveSlotDisplay();
							
						PlaySound(1);
						showFileEditGroup = true;
						showPleaseEnterText = false;
						menuMode = MenuMode.filemanage;
					}
					else if (hit.transform.name == "SaveSlot3" && saveSlots[2].savePresent)
					{
						// Same as the first source, checking slot 1 before slot 2 for the target.
						saveSlots[2].flashMe();
						
						if (!saveSlots[0].savePresent)
						{
							DB.writeSave("Slot1", System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot3.txt"));
							saveSlots[0].savePresent = true;
							saveSlots[0].flashMe();
							
							PlayerPrefs.Save();
						}
						else if (!saveSlots[1].savePresent)
						{
							DB.writeSave("Slot2", System.IO.File.ReadAllText(Application.persistentDataPath + "/Slot3.txt"));
							saveSlots[1].savePresent = true;
							saveSlots[1].flashMe();
							
							PlayerPrefs.Save();
						}
						
						updateSaveSlotDisplay();
							
						PlaySound(1);
						showFileEditGroup = true;
						showPleaseEnterText = false;
						menuMode = MenuMode.filemanage;
					}
					else //miss
					{
						PlaySound(2);
						showFileEditGroup = true;
						showPleaseEnterText = false;
						menuMode = MenuMode.filemanage;
					}
				}
				else
				{
					PlaySound(2);
					showFileEditGroup = true;
					showPleaseEnterText = false;
					menuMode = MenuMode.filemanage;
				}
			}
		}
		else if (numberToCheck > 0 && fingerAlreadyDown)
		{
			// The hold keeps growing without another raycast, so sliding off the slot does not
			// cancel it. At 3.3 per second the bar passes 10 after about 3 seconds, and then the
			// file is deleted.
			if (menuMode == MenuMode.deleting && fileToDelete > 0)
			{
				progressBar.localScale = new Vector3((progressBar.localScale.x + (Time.deltaTime * 3.3f)),progressBar.localScale.y, progressBar.localScale.z);
				if (progressBar.localScale.x > 10)
				{
					if (fileToDelete == 1)
					{
						File.Delete(Application.persistentDataPath + "/Slot1.txt");
						saveSlots[0].savePresent = false;
					}
					else if (fileToDelete == 2)
					{
						File.Delete(Application.persistentDataPath + "/Slot2.txt");
						saveSlots[1].savePresent = false;
					}
					else if (fileToDelete == 3)
					{
						File.Delete(Application.persistentDataPath + "/Slot3.txt");
						saveSlots[2].savePresent = false;
					}

					updateSaveSlotDisplay();
					
					PlaySound(3);
					showFileEditGroup = true;
					showPleaseEnterText = false;
					menuMode = MenuMode.filemanage;
					// Resetting to -1 here stops the release branch from treating this as a
					// cancelled hold.
					fileToDelete = -1;
					progressBar.localScale = new Vector3(0,progressBar.localScale.y, progressBar.localScale.z);
				}
			}

			if (menuMode == MenuMode.options)
			{
				// While a slider is held, it is re-cast every frame so dragging updates the value.
				// The parent's name tells music, SFX and difficulty apart.
				ray = cameraLens.ScreenPointToRay(touchPosition);

				if (Physics.Raycast(ray, out hit, 60.0f, sliderMask) && hit.transform.parent.name == "Music")
				{
					DB.musicVolume = float.Parse(hit.transform.name, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (Physics.Raycast(ray, out hit, 60.0f, sliderMask) && hit.transform.parent.name == "SFX")
				{
					DB.SFXVolume = float.Parse(hit.transform.name, System.Globalization.CultureInfo.InvariantCulture);
				}
				if (Physics.Raycast(ray, out hit, 60.0f, sliderMask) && hit.transform.parent.name == "Difficulty")
				{
					// Difficulty slider objects are named with the integer level they set.
					DB.difficulty = int.Parse(hit.transform.name);
				}
			}
		}
		else if (numberToCheck == 0)
		{
			// Letting go before the bar fills cancels the delete. The mode stays deleting and the
			// arrows return for slots that still hold a save.
			fingerAlreadyDown = false;
			if(fileToDelete != -1)
			{
				PlaySound(2);
				fileToDelete = -1;
				progressBar.localScale = new Vector3(0,progressBar.localScale.y, progressBar.localScale.z);
				if (saveSlots[0].savePresent == true)
					showArrows[0] = true;
					
				if (saveSlots[1].savePresent == true)
					showArrows[1] = true;
					
				if (saveSlots[2].savePresent == true)
					showArrows[2] = true;
			}
		}

		// A cancelled entry writes nothing, but either way the mode returns to start and the slots
		// refresh. An empty entry is saved as "Untitled", without a number.
		if (keyboard != null && keyboard.done == true)
		{
			if (keyboard.wasCanceled == true)
			{
				//do nothing
			}
			else
			{
				PlaySound(1);
				if(menuMode == MenuMode.creatingSlot1)
				{
					if (keyboard.text != string.Empty)
					{
						DB.writeSave("Slot1", DB.generateSaveString(keyboard.text));
					}
					else
					{
						DB.writeSave("Slot1", DB.generateSaveString("Untitled"));
					}
					saveSlots[0].savePresent = true;
					saveSlots[0].flashMe();
				}
				else if (menuMode == MenuMode.creatingSlot2)
				{
					if (keyboard.text != string.Empty)
					{
						DB.writeSave("Slot2", DB.generateSaveString(keyboard.text));
					}
					else
					{
						DB.writeSave("Slot2", DB.generateSaveString("Untitled"));
					}
					saveSlots[1].savePresent = true;
					saveSlots[1].flashMe();
				}
				else if (menuMode == MenuMode.creatingSlot3)
				{
					if (keyboard.text != string.Empty)
					{
						DB.writeSave("Slot3", DB.generateSaveString(keyboard.text));
					}
					else
					{
						DB.writeSave("Slot3", DB.generateSaveString("Untitled"));
					}
					saveSlots[2].savePresent = true;
					saveSlots[2].flashMe();
				}
			}

			showPleaseEnterText = false;
			menuMode = MenuMode.start;
			
			updateSaveSlotDisplay();
			keyboard = null;
		}
	}

	void updateOptions()
	{
		//MUSIC
		float musicPosition = (-1.56f + (DB.musicVolume * 10 * 0.312f));
		// The playing music follows the setting, at the level startMusic gives it.
		music.volume = DB.masterVolume * DB.musicVolume * 0.5f;

		// Each handle's target x starts from -1.56. Music scales by 3.12 and SFX by 3.9, so music
		// 0.5 and SFX 0.4 both put their handles at 0. Difficulty steps by 0.52, so level 2 sits
		// at 1.04.
		float sfxPosition = (-1.56f + (DB.SFXVolume * 12.5f * 0.312f));
		
		float diffPosition = (DB.difficulty * 0.52f);
		
		// Each frame covers a fraction of the remaining gap, about 13% at 60 fps, so handles glide
		// to their targets.
		optionHandles[0].localPosition = new Vector3(Mathf.Lerp(optionHandles[0].localPosition.x, musicPosition, Time.deltaTime * 8), optionHandles[0].localPosition.y, optionHandles[0].localPosition.z);
		optionHandles[1].localPosition = new Vector3(Mathf.Lerp(optionHandles[1].localPosition.x, sfxPosition, Time.deltaTime * 8), optionHandles[1].localPosition.y, optionHandles[1].localPosition.z);
		optionHandles[2].localPosition = new Vector3(Mathf.Lerp(optionHandles[2].localPosition.x, diffPosition, Time.deltaTime * 8), optionHandles[2].localPosition.y, optionHandles[2].localPosition.z);
		
		// DB.region must be a valid index into DB.regions. Labels are only rewritten when their
		// text differs.
		if (optionsText[4].text != DB.regions[DB.region].theName)
		{
			optionsText[4].text = DB.regions[DB.region].theName;
		}

		if (DB.UIstyle == 0 && optionsText[8].text != "Default")
		{
			optionsText[8].text = "Default";
		}
		else if (DB.UIstyle == 1 && optionsText[8].text != "Extended")
		{
			optionsText[8].text = "Extended";
		}

		if (DB.textSpeed == 0 && optionsText[6].text != "Default")
		{
			optionsText[6].text = "Default";
		}
		else if (DB.textSpeed == 1 && optionsText[6].text != "Instant")
		{
			optionsText[6].text = "Instant";
		}
	}

	/// <summary>
	/// Each element moves toward the state given by its show flag. Alphas change by a fixed rate
	/// per second and stop once past 0 or 1.
	/// </summary>
	void faderAnimation()
	{
		if (showOptions)
		{
			// The panel slides down to 2.16 when shown and back up to 3.2 when hidden.
			if (optionsGroup.position.y > 2.16f)
			{
				optionsGroup.position = new Vector3(optionsGroup.position.x, Mathf.Lerp(optionsGroup.position.y, 2.16f, Time.deltaTime * 8), optionsGroup.position.z);
			}
			
			// Only the first sprite's alpha gates the loops, so every options sprite and text
			// fades in step with it.
			if (optionsSprites[0].color.a < 1)
			{
				for (int i = 0; i < optionsSprites.Length; i++)
				{
					optionsSprites[i].color = new Color(optionsSprites[i].color.r, optionsSprites[i].color.g, optionsSprites[i].color.b, (optionsSprites[i].color.a + (Time.deltaTime * 3)));
				}
				for (int i = 0; i < optionsText.Length; i++)
				{
					optionsText[i].color = new Color(optionsText[i].color.r, optionsText[i].color.g, optionsText[i].color.b, (optionsText[i].color.a + (Time.deltaTime * 3)));
				}
			}
		}
		else
		{
			if (optionsGroup.position.y < 3.2f)
			{
				optionsGroup.position = new Vector3(optionsGroup.position.x, Mathf.Lerp(optionsGroup.position.y, 3.2f, Time.deltaTime * 8), optionsGroup.position.z);
			}
			
			if (optionsSprites[0].color.a > 0)
			{
				for (int i = 0; i < optionsSprites.Length; i++)
				{
					optionsSprites[i].color = new Color(optionsSprites[i].color.r, optionsSprites[i].color.g, optionsSprites[i].color.b, (optionsSprites[i].color.a - (Time.deltaTime * 4)));
				}
				for (int i = 0; i < optionsText.Length; i++)
				{
					optionsText[i].color = new Color(optionsText[i].color.r, optionsText[i].color.g, optionsText[i].color.b, (optionsText[i].color.a - (Time.deltaTime * 4)));
				}
			}
		}

		if (showNotice)
		{
			// The notice slides to 5.6 when shown and back to 6.4 when hidden.
			if (noticeTextTran.position.y != 5.6f)
			{
				noticeTextTran.position = new Vector3(noticeTextTran.position.x, Mathf.Lerp(noticeTextTran.position.y, 5.6f, Time.deltaTime * 8), noticeTextTran.position.z);
			}
			if (noticeText.color.a < 1)
			{
				noticeText.color = new Color(noticeText.color.r, noticeText.color.g, noticeText.color.b, (noticeText.color.a + (Time.deltaTime * 3)));
			}
		}
		else
		{
			if (noticeTextTran.position.y != 6.4f)
			{
				noticeTextTran.position = new Vector3(noticeTextTran.position.x, Mathf.Lerp(noticeTextTran.position.y, 6.4f, Time.deltaTime * 8), noticeTextTran.position.z);
			}
			if (noticeText.color.a > 0)
			{
				noticeText.color = new Color(noticeText.color.r, noticeText.color.g, noticeText.color.b, (noticeText.color.a - (Time.deltaTime * 3)));
			}
		}

		// Assumes showArrows and arrowSprites each have at least three entries.
		for (int i = 0; i < 3; i++)
		{
			if (showArrows[i] == true)
			{
				if (arrowSprites[i].color.a < 1)
				{
					arrowSprites[i].color = new Color(arrowSprites[i].color.r, arrowSprites[i].color.g, arrowSprites[i].color.b, (arrowSprites[i].color.a + (Time.deltaTime * 3)));
				}
			}
			else if (showArrows[i] == false)
			{
				if (arrowSprites[i].color.a > 0)
				{
					arrowSprites[i].color = new Color(arrowSprites[i].color.r, arrowSprites[i].color.g, arrowSprites[i].color.b, (arrowSprites[i].color.a - (Time.deltaTime * 3)));
				}
			}
		}

		if (showPleaseEnterText)
		{
			if (pleaseEnterText.color.a < 1)
			{
				pleaseEnterText.color = new Color(pleaseEnterText.color.r, pleaseEnterText.color.g, pleaseEnterText.color.b, (pleaseEnterText.color.a + (Time.deltaTime * 2)));
			}
		}
		else
		{
			if (pleaseEnterText.color.a > 0)
			{
				pleaseEnterText.color = new Color(pleaseEnterText.color.r, pleaseEnterText.color.g, pleaseEnterText.color.b, (pleaseEnterText.color.a - (Time.deltaTime * 2)));
			}
		}
				
		// Entries 0 and 1 of bottomText and bottomIcons belong to the bottom group. Moving either
		// group sets its x and z to 0.
		if (showBottomGroup)
		{
			if (bottomTextGroup.position.y < bottomDisplayPosition)
			{
				bottomTextGroup.position = new Vector3(0,Mathf.Lerp(bottomTextGroup.position.y, bottomDisplayPosition, Time.deltaTime * 8),0);
			}
			if (bottomText[0].color.a < 1)
			{
				bottomText[0].color = new Color(bottomText[0].color.r, bottomText[0].color.g, bottomText[0].color.b, (bottomText[0].color.a + (Time.deltaTime * 2)));
			}
			if (bottomText[1].color.a < 1)
			{
				bottomText[1].color = new Color(bottomText[1].color.r, bottomText[1].color.g, bottomText[1].color.b, (bottomText[1].color.a + (Time.deltaTime * 2)));
			}
			if (bottomIcons[0].color.a < 1)
			{
				bottomIcons[0].color = new Color(1,1,1, (bottomIcons[0].color.a + (Time.deltaTime * 2)));
			}
			if (bottomIcons[1].color.a < 1)
			{
				bottomIcons[1].color = new Color(1,1,1, (bottomIcons[1].color.a + (Time.deltaTime * 2)));
			}
		}
		else if (!showBottomGroup)
		{
			if (bottomTextGroup.position.y > -1.5)
			{
				bottomTextGroup.position = new Vector3(0,Mathf.Lerp(bottomTextGroup.position.y, -1.5f, Time.deltaTime * 8),0);
			}
			if (bottomText[0].color.a > 0)
			{
				bottomText[0].color = new Color(bottomText[0].color.r, bottomText[0].color.g, bottomText[0].color.b, (bottomText[0].color.a - (Time.deltaTime * 2)));
			}
			if (bottomText[1].color.a > 0)
			{
				bottomText[1].color = new Color(bottomText[1].color.r, bottomText[1].color.g, bottomText[1].color.b, (bottomText[1].color.a - (Time.deltaTime * 2)));
			}
			if (bottomIcons[0].color.a > 0)
			{
				bottomIcons[0].color = new Color(1,1,1, (bottomIcons[0].color.a - (Time.deltaTime * 2)));
			}
			if (bottomIcons[1].color.a > 0)
			{
				bottomIcons[1].color = new Color(1,1,1, (bottomIcons[1].color.a - (Time.deltaTime * 2)));
			}
		}
				
		if (showFileEditGroup)
		{
			if (fileEditGroup.position.y < bottomDisplayPosition)
			{
				fileEditGroup.position = new Vector3(0,Mathf.Lerp(fileEditGroup.position.y, bottomDisplayPosition, Time.deltaTime * 8),0);
			}
			// While options are shown, entries 2 and 3 are not faded in, so only entry 6 appears.
			if (!showOptions)
			{
				if (bottomText[2].color.a < 1)
				{
					bottomText[2].color = new Color(bottomText[2].color.r, bottomText[2].color.g, bottomText[2].color.b, (bottomText[2].color.a + (Time.deltaTime * 2)));
				}
				if (bottomIcons[2].color.a < 1)
				{
					bottomIcons[2].color = new Color(1,1,1, (bottomIcons[2].color.a + (Time.deltaTime * 2)));
				}
				if (bottomText[3].color.a < 1)
				{
					bottomText[3].color = new Color(bottomText[3].color.r, bottomText[3].color.g, bottomText[3].color.b, (bottomText[3].color.a + (Time.deltaTime * 2)));
				}
				if (bottomIcons[3].color.a < 1)
				{
					bottomIcons[3].color = new Color(1,1,1, (bottomIcons[3].color.a + (Time.deltaTime * 2)));
				}
			}
			if (bottomText[6].color.a < 1)
			{
				bottomText[6].color = new Color(bottomText[6].color.r, bottomText[6].color.g, bottomText[6].color.b, (bottomText[6].color.a + (Time.deltaTime * 2)));
			}
			if (bottomIcons[6].color.a < 1)
			{
				bottomIcons[6].color = new Color(1,1,1, (bottomIcons[6].color.a + (Time.deltaTime * 2)));
			}
		}
		else if (!showFileEditGroup)
		{
			if (fileEditGroup.position.y > -1.5)
			{
				fileEditGroup.position = new Vector3(0,Mathf.Lerp(fileEditGroup.position.y, -1.5f, Time.deltaTime * 8),0);
			}
			if (bottomText[2].color.a > 0)
			{
				bottomText[2].color = new Color(bottomText[2].color.r, bottomText[2].color.g, bottomText[2].color.b, (bottomText[2].color.a - (Time.deltaTime * 2)));
			}
			if (bottomIcons[2].color.a > 0)
			{
				bottomIcons[2].color = new Color(1,1,1, (bottomIcons[2].color.a - (Time.deltaTime * 2)));
			}
			if (bottomText[3].color.a > 0)
			{
				bottomText[3].color = new Color(bottomText[3].color.r, bottomText[3].color.g, bottomText[3].color.b, (bottomText[3].color.a - (Time.deltaTime * 2)));
			}
			if (bottomIcons[3].color.a > 0)
			{
				bottomIcons[3].color = new Color(1,1,1, (bottomIcons[3].color.a - (Time.deltaTime * 2)));
			}
			if (bottomText[6].color.a > 0)
			{
				bottomText[6].color = new Color(bottomText[6].color.r, bottomText[6].color.g, bottomText[6].color.b, (bottomText[6].color.a - (Time.deltaTime * 2)));
			}
			if (bottomIcons[6].color.a > 0)
			{
				bottomIcons[6].color = new Color(1,1,1, (bottomIcons[6].color.a - (Time.deltaTime * 2)));
			}
		}

		// Rises at 1 per second, so it is opaque after about a second. When clearing, the renderer
		// is disabled once the alpha reaches 0.
		if (fade == true)
		{
			if (fader.enabled == false)
			{
				fader.enabled = true;
			}

			if(fader.material.color.a < 1)
			{
				float alpha = fader.material.color.a;
				alpha += Time.deltaTime * 1;
				
				fader.material.color = new Color(0,0,0,alpha);
			}
		}
		else
		{
			if(fader.material.color.a > 0)
			{
				float alpha = fader.material.color.a;
				alpha -= Time.deltaTime * 1;
				
				fader.material.color = new Color(0,0,0,alpha);
				
				if (fader.material.color.a <= 0)
				{
					fader.enabled = false;
				}
			}
		}

		//BG FADER
		if (!fadeBG)
		{
			if (bg.color.r < 1)
			{
				bg.color = Color.Lerp(bg.color, Color.white, 1.2f * Time.deltaTime);
			}
		}
		else
		{
			//fade out
			if (bg.color.r > 0)
			{
				float brightness = bg.color.r;
				brightness -= Time.deltaTime;
				
				bg.color = new Color(brightness,brightness,brightness,1);
			}
		}

		// The overlay climbs to 0.88 in darker mode. In normal mode it is held at 0.5 from either
		// side, so it eases back down after the options screen closes.
		if (secondaryFaderBool == true)
		{
			if (secondaryFader.enabled == false)
			{
				secondaryFader.enabled = true;
			}

			if (secondaryFaderDarker == true)
			{
				if (secondaryFader.material.color.a < 0.88)
				{
					float alpha = secondaryFader.material.color.a;
					alpha += Time.deltaTime;
					if (alpha > 0.88)
						alpha = 0.88f;
				
					secondaryFader.material.color = new Color(0,0,0,alpha);
				}
			}
			else
			{
				if (secondaryFader.material.color.a < 0.50)
				{
					float alpha = secondaryFader.material.color.a;
					alpha += Time.deltaTime;
					if (alpha > 0.50)
						alpha = 0.50f;
				
					secondaryFader.material.color = new Color(0,0,0,alpha);
				}
				if (secondaryFader.material.color.a > 0.50)
				{
					float alpha = secondaryFader.material.color.a;
					alpha -= Time.deltaTime;
					if (alpha < 0.50)
						alpha = 0.50f;
				
					secondaryFader.material.color = new Color(0,0,0,alpha);
				}
			}
		}
		else
		{
			// When switched off, the overlay fades out at 1 per second and is disabled once its
			// alpha reaches 0.
			if(secondaryFader.material.color.a > 0)
			{
				float alpha = secondaryFader.material.color.a;
				alpha -= Time.deltaTime * 1;
				
				secondaryFader.material.color = new Color(0,0,0,alpha);
				
				if (secondaryFader.material.color.a <= 0)
				{
					secondaryFader.enabled = false;
				}
			}
		}
	}
}
