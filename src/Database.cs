/*
 * Keeps the player's progress, settings and references to the item, hero, aura, enemy and zone
 * databases on one object that survives scene loads. generateSaveString flattens that state into
 * one text string, with '*' between sections and '|' between fields, and loadString parses the
 * same layout back into the same fields and arrays, so the two must keep their section order in
 * step. compileStats and compileEnemyStats build a StatPack from base stats, level, gear and
 * talents. generateQuests, generateTutorial, randomizeMerchant and generateItem fill the zone
 * quest arrays and the merchant stock from the databases, reading the shared level, activeParty
 * and inventory fields.
 */
using UnityEngine;
using System.IO;

public class Database : MonoBehaviour {
	
	/// <summary>
	/// -1 is the starting value; nothing in this class reads or writes it afterwards.
	/// </summary>
	public int activeSave = -1;
	public int textSpeed;
	public int UIstyle;
	public bool tutorialMode = false;
	public bool arenaMode = false;
	public string[] tutorialStrings;
	/// <summary>
	/// Played time as hours in x, minutes in y and seconds in z, advanced by Update while
	/// clockRunning is set and saved as the first three header fields.
	/// </summary>
	public Vector3 timePlayed;
	public int arenaRecord = 0;
	public int tutorialProgress;
	public int arenaTutorial;
	public int thanksForPlaying;
	public bool clockRunning;

	public string roomName;
	public string playerName;

	public int level;
	public int xp;
	public int[] xpTable;
	public int[] skillPointGainTable;
	public int gold;
	public int crystals;
	public int skillPoints;
	public int talentRefundPrice = 100;

	public bool spawningDisabled;
	public bool noCooldowns;

	public bool hideUI;

	public int pullCount = 0;
	/// <summary>
	/// Starts at -1; this class only reads and writes it through its initializer.
	/// </summary>
	public int activeZone = -1;
	public int activeQuest = -1;
	public string transferLevel = string.Empty;
	/// <summary>
	/// Level used by compileEnemyStats; a value of 1 adds no per-level growth.
	/// </summary>
	public int monsterLevel = 1;
	public bool bossQuest = false;

	/// <summary>
	/// Read by compileEnemyStats: 1, 2 and 3 scale enemy max health, and any other value leaves it
	/// unscaled.
	/// </summary>
	public int difficulty;

	public float masterVolume = 1f;
	public float SFXVolume = 1f;
	public float musicVolume = 1f;

	public int region;
	public RegionClass[] regions;

	/// <summary>
	/// Pairs a display name with a Photon cloud region code for the regions list.
	/// </summary>
	[System.Serializable]
	public class RegionClass
	{
		public string theName;
		public CloudRegionCode theRegion;
	}

	public int activeMusicTrack;

	public bool multiplayer;
	/// <summary>
	/// Four party slots, read and written by fixed index in the save, so the array must have at
	/// least four entries; heroID.empty marks a free slot, and randomizeMerchant counts party size
	/// from which slots are empty.
	/// </summary>
	public heroID[] activeParty;

	/// <summary>
	/// Saved as id and rank pairs; loadString fills slots from index 0 and leaves any slot past the
	/// saved pairs as it was.
	/// </summary>
	public itemInstance[] inventory;
	/// <summary>
	/// Restocked by randomizeMerchant, which writes up to twelve picks from slot 0 and may put a
	/// legendary box in slot 14, so it needs at least fifteen slots.
	/// </summary>
	public itemInstance[] merchant;

	public ItemDB items;
	public HeroDB heroes;
	public AuraDB auras;
	public EnemyDB enemies;
	public ZoneDB zones;

	/// <summary>
	/// Save string built in Awake from the field values present at that moment, under the name
	/// "Untitled".
	/// </summary>
	public string cleanSave;

	public Texture2D cursorTexture;

	[System.Serializable]
	public class MusicClass
	{
		public string description;
		public string thePath;
		public float volumeAdjust = 1f;
	}

	/// <summary>
	/// Music entries, each with a path and a volume factor that defaults to 1.
	/// </summary>
	public MusicClass[] musicPool;

	public bool announceDisconnect;

	/// <summary>
	/// Runs once when the object is created and prepares the object and screen for the rest of the
	/// game.
	/// </summary>
	void Awake()
	{
		Application.targetFrameRate = 60;
		// Keeps this object, and all state it holds, alive when a new scene loads.
		DontDestroyOnLoad(transform.gameObject);
		// Built before any save is loaded, so heroes, zones, inventory and activeParty must
		// already be assigned, or the serializer indexes into null arrays.
		cleanSave = generateSaveString("Untitled");
		// Vector2.zero puts the cursor hotspot at the texture's top-left corner.
		Cursor.SetCursor(cursorTexture,Vector2.zero,CursorMode.Auto);
		// Stops the device screen from dimming or sleeping during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// Advances timePlayed by the frame time while clockRunning is set.
	/// </summary>
	void Update()
	{
		if (clockRunning)
		{
			// Seconds are added first; on reaching 60 they wrap and carry one minute, and a carry
			// that would make 60 minutes carries one hour instead. For example 0h 59m 59.9s plus
			// 0.2s becomes 1h 0m 0.1s.
			float tempSec = timePlayed.z;
			tempSec += Time.deltaTime;
			if (tempSec < 60f)
			{
				timePlayed = new Vector3(timePlayed.x,timePlayed.y,tempSec);
			}
			else
			{
				// Only the carry case resets minutes to 0, so minutes stay in 0 to 59.
				if (timePlayed.y+1 == 60)
				{
					timePlayed = new Vector3(timePlayed.x+1,0,tempSec-60);
				}
				else
				{
					timePlayed = new Vector3(timePlayed.x,timePlayed.y+1,tempSec-60);
				}
			}
		}

	}

	/// <summary>
	/// Writes theData to slotName plus ".txt" under Unity's persistent data folder, replacing any
	/// file with that name.
	/// </summary>
	public void writeSave(string slotName, string theData)
	{
		File.WriteAllText(Application.persistentDataPath + "/" + slotName + ".txt",theData);
	}

	/// <summary>
	/// Builds the save text in seven '*' sections: the header, talent points and unlocked flag per
	/// hero, four equipment id and rank pairs per hero, talent flag strings per hero, the four
	/// party ids, inventory pairs and one boss flag digit per zone.
	/// </summary>
	public string generateSaveString(string fileName)
	{

		string cleanFilename = string.Empty;


		// Drops '|' and '*' from the save name, since those two characters split fields and
		// sections when loadString reads the text back.
		for (int i = 0; i < fileName.Length; i++)
		{
			if (fileName [i].ToString () != "|")
			{
				if (fileName [i].ToString () != "*")
				{
					cleanFilename += fileName [i].ToString ();
				}
			}
		}

		string tempString = string.Empty;

		// Thirteen header fields in a fixed order; loadString reads them by index, with the
		// cleaned name in position 5. For example "0|12|30.5|100|5|Untitled|0|1|0|0|0|0|0".
		string tempDataString = timePlayed.x.ToString() + "|" + timePlayed.y.ToString() + "|" +  timePlayed.z.ToString() + "|" + gold.ToString() + "|" + crystals.ToString() + "|" + cleanFilename + "|" + skillPoints.ToString() + "|" + level.ToString() + "|" + xp.ToString() + "|" + tutorialProgress.ToString() + "|" + thanksForPlaying.ToString() + "|" + arenaRecord.ToString() + "|" + arenaTutorial.ToString();
		tempString = tempDataString;

		tempDataString = string.Empty;
		// Each hero adds talent points then a 1 or 0 unlocked flag, so hero i sits at fields 2i
		// and 2i+1; a '|' goes between heroes only, never at the start.
		for (int i = 0; i < heroes.heroes.Length; i++)
		{
			string unlockedFlag = "0";
			if (heroes.heroes [i].unlocked)
			{
				unlockedFlag = "1";
			}
			if (tempDataString != string.Empty)
			{
				tempDataString += "|";
			}
			// Talent points and the unlocked flag for one hero, read back in pairs by loadString.
			tempDataString += heroes.heroes [i].talentPoints.ToString () + "|" + unlockedFlag;
		}

		// Each new section starts with '*', so the header is section 0 and this hero section is
		// section 1.
		tempString += "*" + tempDataString;

		tempDataString = string.Empty;
		for (int i = 0; i < heroes.heroes.Length; i++)
		{
			if (tempDataString != string.Empty)
			{
				tempDataString += "|";
			}
			// Exactly four equipment slots per hero are written, eight fields each, so every
			// hero's equipment array needs at least four entries.
			tempDataString += ((int)(heroes.heroes [i].equipment [0].id)).ToString () + "|" + heroes.heroes [i].equipment [0].rank.ToString () + "|" + ((int)(heroes.heroes [i].equipment [1].id)).ToString () + "|" + heroes.heroes [i].equipment [1].rank.ToString () + "|" + ((int)(heroes.heroes [i].equipment [2].id)).ToString () + "|" + heroes.heroes [i].equipment [2].rank.ToString () + "|" + ((int)(heroes.heroes [i].equipment [3].id)).ToString () + "|" + heroes.heroes [i].equipment [3].rank.ToString ();
		}

		tempString += "*" + tempDataString;

		tempDataString = string.Empty;
		for (int i = 0; i < heroes.heroes.Length; i++)
		{
			string talentFlags = string.Empty;
			// One character per talent, '1' for active and '0' for inactive, with no separator
			// inside a hero's string; heroes are split by '|'.
			for (int j = 0; j < heroes.heroes [i].talents.Length; j++)
			{
				if (heroes.heroes [i].talents [j].active)
				{
					talentFlags += "1";
				}
				else
				{
					talentFlags += "0";
				}
			}
			if (tempDataString != string.Empty)
			{
				tempDataString += "|";
			}
			tempDataString += talentFlags;
		}
		tempString += "*" + tempDataString;

		// The four party slots are written as their integer enum values, in slot order.
		tempDataString = ((int)activeParty [0]).ToString() + "|" + ((int)activeParty [1]).ToString() + "|" + ((int)activeParty [2]).ToString() + "|" + ((int)activeParty [3]).ToString();
		tempString += "*" + tempDataString;

		tempDataString = string.Empty;
		// Every inventory slot is written, empty ones included, as an item id and rank pair.
		for (int i = 0; i < inventory.Length; i++)
		{
			if (tempDataString != string.Empty)
			{
				tempDataString += "|";
			}
			tempDataString += ((int)(inventory [i].id)).ToString () + "|" + inventory [i].rank.ToString ();
		}
		tempString += "*" + tempDataString;

		tempDataString = string.Empty;
		// One digit per zone with no separators, so zone i's flag is character i of the last
		// section.
		for (int i = 0; i < zones.zones.Length; i++)
		{
			if (zones.zones [i].bossDefeated)
			{
				tempDataString += "1";
			}
			else
			{
				tempDataString += "0";
			}
		}
		tempString += "*" + tempDataString;

		return tempString;
	}
	
	/// <summary>
	/// Parses a string made by generateSaveString and overwrites the matching fields and database
	/// entries; a malformed number makes int.Parse or float.Parse throw partway through, after
	/// earlier fields have already been set.
	/// </summary>
	public void loadString(string theString)
	{
		// The indexer on a one-character string gives the char that Split needs.
		string[] sections = theString.Split ("*" [0]);
		string[] fields = sections [0].Split ("|" [0]);

		// The first three header fields hold hours, minutes and seconds.
		timePlayed = new Vector3(float.Parse(fields[0]),float.Parse(fields[1]),float.Parse(fields[2]));
		gold = int.Parse (fields [3]);
		crystals = int.Parse (fields [4]);
		// fields[5] is the save name and is not read back here.
		skillPoints = int.Parse (fields [6]);
		level = int.Parse (fields [7]);
		xp = int.Parse (fields [8]);

		// Set from the header length and used again below to skip the zone section.
		bool altSave = false;
		// A header of nine fields is the older save layout. That layout has no tutorial or arena
		// fields and no zone section, so those fields are zeroed and bossDefeated is left as it was.
		if (fields.Length == 9)
		{
			altSave = true;
		}

		if (!altSave)
		{
			tutorialProgress = int.Parse (fields [9]);
			thanksForPlaying = int.Parse (fields [10]);

			arenaRecord = int.Parse (fields [11]);
			arenaTutorial = int.Parse (fields [12]);
		}
		else
		{
			tutorialProgress = 0;
			thanksForPlaying = 0;
			arenaRecord = 0;
			arenaTutorial = 0;
		}

		// Fields come in pairs, so hero counter takes fields 2·counter and 2·counter+1; heroes
		// beyond the saved pairs keep their current values.
		fields = sections [1].Split ("|" [0]);
		int counter = 0;
		for (int i = 0; i < fields.Length; i += 2)
		{
			heroes.heroes [counter].talentPoints = int.Parse (fields [i]);
			if (fields [i + 1] == "1")
			{
				heroes.heroes [counter].unlocked = true;
			}
			else
			{
				heroes.heroes [counter].unlocked = false;
			}
			counter++;
		}

		fields = sections [2].Split ("|" [0]);
		counter = 0;
		// Eight fields per hero, an id and a rank for each of four equipment slots, in the same
		// order generateSaveString writes them.
		for (int i = 0; i < fields.Length; i += 8)
		{
			heroes.heroes [counter].equipment [0].id = (itemID)int.Parse (fields [i]);
			heroes.heroes [counter].equipment [0].rank = int.Parse (fields [i + 1]);

			heroes.heroes [counter].equipment [1].id = (itemID)int.Parse (fields [i + 2]);
			heroes.heroes [counter].equipment [1].rank = int.Parse (fields [i + 3]);

			heroes.heroes [counter].equipment [2].id = (itemID)int.Parse (fields [i + 4]);
			heroes.heroes [counter].equipment [2].rank = int.Parse (fields [i + 5]);

			heroes.heroes [counter].equipment [3].id = (itemID)int.Parse (fields [i + 6]);
			heroes.heroes [counter].equipment [3].rank = int.Parse (fields [i + 7]);

			counter++;
		}

		fields = sections [3].Split ("|" [0]);
		for (int i = 0; i < fields.Length; i++)
		{
			// Reads exactly 20 flag characters per hero, so each saved talent string needs at
			// least 20 characters and each hero at least 20 talents.
			for (int j = 0; j < 20; j++)
			{
				if (fields [i] [j].ToString () == "1")
				{
					heroes.heroes [i].talents [j].active = true;
				}
				else
				{
					heroes.heroes [i].talents [j].active = false;
				}
			}
		}

		fields = sections [4].Split ("|" [0]);
		// The party section always holds four ids, read by fixed position.
		activeParty[0] = (heroID)int.Parse(fields[0]);
		activeParty[1] = (heroID)int.Parse(fields[1]);
		activeParty[2] = (heroID)int.Parse(fields[2]);
		activeParty[3] = (heroID)int.Parse(fields[3]);
		fields = sections [5].Split ("|" [0]);
		counter = 0;
		// Inventory is refilled from slot 0 in id and rank pairs, the same order it was written.
		for (int i = 0; i < fields.Length; i+= 2)
		{
			inventory [counter].id = (itemID)int.Parse (fields [i]);
			inventory [counter].rank = int.Parse (fields [i + 1]);
			counter++;
		}

		if (!altSave)
		{
			// Character i of the zone section sets zone i's boss flag; any character other than
			// '1' clears it.
			for (int i = 0; i < sections [6].Length; i++)
			{
				if (sections [6] [i].ToString () == "1")
				{
					zones.zones [i].bossDefeated = true;
				}
				else
				{
					zones.zones [i].bossDefeated = false;
				}
			}
		}
	}

	/// <summary>
	/// Builds a hero's StatPack in a fixed order: base stats, per-level growth, equipment, flat
	/// talent bonuses, percentage talent bonuses and finally the caps.
	/// </summary>
	public StatPack compileStats(heroID whichHeroID)
	{
		int whichHero = (int)whichHeroID;
		StatPack tempPack = new StatPack ();

		tempPack.weaponPower = heroes.heroes [whichHero].baseStats.weaponPower;
		tempPack.abilityPower = heroes.heroes [whichHero].baseStats.abilityPower;
		tempPack.armor = heroes.heroes [whichHero].baseStats.armor;
		tempPack.deflection = heroes.heroes [whichHero].baseStats.deflection;
		tempPack.critChance = heroes.heroes [whichHero].baseStats.critChance;
		tempPack.critPower = heroes.heroes [whichHero].baseStats.critPower;
		tempPack.haste = heroes.heroes [whichHero].baseStats.haste;
		tempPack.skillHaste = heroes.heroes [whichHero].baseStats.skillHaste;
		tempPack.regen = heroes.heroes [whichHero].baseStats.regen;
		tempPack.bonusHealing = heroes.heroes [whichHero].baseStats.bonusHealing;
		tempPack.noCooldownChance = heroes.heroes [whichHero].baseStats.noCooldownChance;
		tempPack.lifeDrain = heroes.heroes [whichHero].baseStats.lifeDrain;
		tempPack.moveSpeed = heroes.heroes [whichHero].baseStats.moveSpeed;
		tempPack.bonusXP = heroes.heroes [whichHero].baseStats.bonusXP;
		tempPack.bonusGold = heroes.heroes [whichHero].baseStats.bonusGold;
		tempPack.maxHealth = heroes.heroes [whichHero].baseStats.maxHealth;

		// Level 1 adds no growth; at level 5 a hero with 10 base weapon power and 2 per level gets
		// 10 + 2·4 = 18.
		int tempLevel = level - 1;

		tempPack.weaponPower += heroes.heroes [whichHero].statsPerLevel.weaponPower * tempLevel;
		tempPack.abilityPower += heroes.heroes [whichHero].statsPerLevel.abilityPower * tempLevel;
		tempPack.armor += heroes.heroes [whichHero].statsPerLevel.armor * tempLevel;
		tempPack.deflection += heroes.heroes [whichHero].statsPerLevel.deflection * tempLevel;
		tempPack.critChance += heroes.heroes [whichHero].statsPerLevel.critChance * tempLevel;
		tempPack.critPower += heroes.heroes [whichHero].statsPerLevel.critPower * tempLevel;
		tempPack.haste += heroes.heroes [whichHero].statsPerLevel.haste * tempLevel;
		tempPack.skillHaste += heroes.heroes [whichHero].statsPerLevel.skillHaste * tempLevel;
		tempPack.regen += heroes.heroes [whichHero].statsPerLevel.regen * tempLevel;
		tempPack.bonusHealing += heroes.heroes [whichHero].statsPerLevel.bonusHealing * tempLevel;
		tempPack.noCooldownChance += heroes.heroes [whichHero].statsPerLevel.noCooldownChance * tempLevel;
		tempPack.lifeDrain += heroes.heroes [whichHero].statsPerLevel.lifeDrain * tempLevel;
		tempPack.moveSpeed += heroes.heroes [whichHero].statsPerLevel.moveSpeed * tempLevel;
		tempPack.bonusXP += heroes.heroes [whichHero].statsPerLevel.bonusXP * tempLevel;
		tempPack.bonusGold += heroes.heroes [whichHero].statsPerLevel.bonusGold * tempLevel;
		tempPack.maxHealth += heroes.heroes [whichHero].statsPerLevel.maxHealth * tempLevel;

		// Slots holding itemID.empty are skipped, and each other item adds its base stats plus
		// rank times its per-rank bonus.
		for (int i = 0; i < heroes.heroes[whichHero].equipment.Length; i++) {
			if (heroes.heroes [whichHero].equipment [i].id != itemID.empty)
			{
				int itemIndex = (int)heroes.heroes [whichHero].equipment [i].id;
				int itemRank = heroes.heroes [whichHero].equipment [i].rank;
				// For example an item with base weapon power 5, a bonus of 1.5 per rank and rank 2
				// adds 5 + 2·1.5 = 8.
				tempPack.weaponPower += items.items [itemIndex].baseStats.weaponPower + (itemRank * items.items [itemIndex].bonusPerRank.weaponPower);
				tempPack.abilityPower += items.items [itemIndex].baseStats.abilityPower + (itemRank * items.items [itemIndex].bonusPerRank.abilityPower);
				tempPack.armor += items.items [itemIndex].baseStats.armor + (itemRank * items.items [itemIndex].bonusPerRank.armor);
				tempPack.deflection += items.items [itemIndex].baseStats.deflection + (itemRank * items.items [itemIndex].bonusPerRank.deflection);
				tempPack.critChance += items.items [itemIndex].baseStats.critChance + (itemRank * items.items [itemIndex].bonusPerRank.critChance);
				tempPack.critPower += items.items [itemIndex].baseStats.critPower + (itemRank * items.items [itemIndex].bonusPerRank.critPower);
				tempPack.haste += items.items [itemIndex].baseStats.haste + (itemRank * items.items [itemIndex].bonusPerRank.haste);
				tempPack.skillHaste += items.items [itemIndex].baseStats.skillHaste + (itemRank * items.items [itemIndex].bonusPerRank.skillHaste);
				tempPack.regen += items.items [itemIndex].baseStats.regen + (itemRank * items.items [itemIndex].bonusPerRank.regen);
				tempPack.bonusHealing += items.items [itemIndex].baseStats.bonusHealing + (itemRank * items.items [itemIndex].bonusPerRank.bonusHealing);
				tempPack.noCooldownChance += items.items [itemIndex].baseStats.noCooldownChance + (itemRank * items.items [itemIndex].bonusPerRank.noCooldownChance);
				tempPack.lifeDrain += items.items [itemIndex].baseStats.lifeDrain + (itemRank * items.items [itemIndex].bonusPerRank.lifeDrain);
				tempPack.moveSpeed += items.items [itemIndex].baseStats.moveSpeed + (itemRank * items.items [itemIndex].bonusPerRank.moveSpeed);
				tempPack.bonusXP += items.items [itemIndex].baseStats.bonusXP + (itemRank * items.items [itemIndex].bonusPerRank.bonusXP);
				tempPack.bonusGold += items.items [itemIndex].baseStats.bonusGold + (itemRank * items.items [itemIndex].bonusPerRank.bonusGold);
				tempPack.maxHealth += items.items[itemIndex].baseStats.maxHealth + (itemRank * items.items [itemIndex].bonusPerRank.maxHealth);
			}
		}

		// Flat talent stats are all added before any percentage is applied, so the percentages
		// below also scale these bonuses.
		for (int i = 0; i < heroes.heroes [whichHero].talents.Length; i++)
		{
			if (heroes.heroes [whichHero].talents [i].active)
			{
				tempPack.weaponPower += heroes.heroes [whichHero].talents [i].stats.weaponPower;
				tempPack.abilityPower += heroes.heroes [whichHero].talents [i].stats.abilityPower;
				tempPack.armor += heroes.heroes [whichHero].talents [i].stats.armor;
				tempPack.deflection += heroes.heroes [whichHero].talents [i].stats.deflection;
				tempPack.critChance += heroes.heroes [whichHero].talents [i].stats.critChance;
				tempPack.critPower += heroes.heroes [whichHero].talents [i].stats.critPower;
				tempPack.haste += heroes.heroes [whichHero].talents [i].stats.haste;
				tempPack.skillHaste += heroes.heroes [whichHero].talents [i].stats.skillHaste;
				tempPack.regen += heroes.heroes [whichHero].talents [i].stats.regen;
				tempPack.bonusHealing += heroes.heroes [whichHero].talents [i].stats.bonusHealing;
				tempPack.noCooldownChance += heroes.heroes [whichHero].talents [i].stats.noCooldownChance;
				tempPack.lifeDrain += heroes.heroes [whichHero].talents [i].stats.lifeDrain;
				tempPack.moveSpeed += heroes.heroes [whichHero].talents [i].stats.moveSpeed;
				tempPack.bonusXP += heroes.heroes [whichHero].talents [i].stats.bonusXP;
				tempPack.bonusGold += heroes.heroes [whichHero].talents [i].stats.bonusGold;
				tempPack.maxHealth += heroes.heroes [whichHero].talents [i].stats.maxHealth;
			}
		}

		// Talents are applied one at a time in array order, so each percentage multiplies the
		// result of the ones before it; weapon power 26 with two active talents of 0.1
		// percentagePower becomes 26·1.1·1.1 = 31.46.
		for (int i = 0; i < heroes.heroes [whichHero].talents.Length; i++)
		{
			if (heroes.heroes [whichHero].talents [i].active)
			{
				// The multiplier is 1 plus the talent value, so 0.1 means a 10% increase and 0
				// leaves the stat as it was.
				tempPack.weaponPower *= 1+heroes.heroes [whichHero].talents [i].percentagePower;
				tempPack.armor *= 1+heroes.heroes [whichHero].talents [i].percentageArmor;
				tempPack.maxHealth *= 1+heroes.heroes [whichHero].talents [i].percentageHealth;

				// Converts armor after this talent's own armor percentage has been applied, and a
				// later talent's percentagePower then scales the converted amount as well.
				tempPack.weaponPower += heroes.heroes [whichHero].talents [i].armorPowerConversion * tempPack.armor;

			}
		}

		// Caps are applied last so no source can push these stats past them: 50 for
		// noCooldownChance and deflection, 2 for bonusXP and bonusGold. Values below a cap pass
		// through unchanged.
		if (tempPack.noCooldownChance > 50)
		{
			tempPack.noCooldownChance = 50;
		}

		if (tempPack.deflection > 50)
		{
			tempPack.deflection = 50;
		}

		if (tempPack.bonusXP > 2)
		{
			tempPack.bonusXP = 2;
		}

		if (tempPack.bonusGold > 2)
		{
			tempPack.bonusGold = 2;
		}

		return tempPack;

	}

	/// <summary>
	/// Builds an enemy StatPack from base stats and per-level growth at monsterLevel, then scales
	/// only max health by difficulty; no items, talents or caps apply.
	/// </summary>
	public StatPack compileEnemyStats(int whichEnemy)
	{
		StatPack tempPack = new StatPack ();

		tempPack.weaponPower = enemies.enemies [whichEnemy].baseStats.weaponPower;
		tempPack.abilityPower = enemies.enemies [whichEnemy].baseStats.abilityPower;
		tempPack.armor = enemies.enemies [whichEnemy].baseStats.armor;
		tempPack.deflection = enemies.enemies [whichEnemy].baseStats.deflection;
		tempPack.critChance = enemies.enemies [whichEnemy].baseStats.critChance;
		tempPack.critPower = enemies.enemies [whichEnemy].baseStats.critPower;
		tempPack.haste = enemies.enemies [whichEnemy].baseStats.haste;
		tempPack.skillHaste = enemies.enemies [whichEnemy].baseStats.skillHaste;
		tempPack.regen = enemies.enemies [whichEnemy].baseStats.regen;
		tempPack.bonusHealing = enemies.enemies [whichEnemy].baseStats.bonusHealing;
		tempPack.noCooldownChance = enemies.enemies [whichEnemy].baseStats.noCooldownChance;
		tempPack.lifeDrain = enemies.enemies [whichEnemy].baseStats.lifeDrain;
		tempPack.moveSpeed = enemies.enemies [whichEnemy].baseStats.moveSpeed;
		tempPack.bonusXP = enemies.enemies [whichEnemy].baseStats.bonusXP;
		tempPack.bonusGold = enemies.enemies [whichEnemy].baseStats.bonusGold;
		tempPack.maxHealth = enemies.enemies [whichEnemy].baseStats.maxHealth;

		// For example base max health 100 with 20 per level at monsterLevel 3 gives 100 + 20·2 =
		// 140.
		int tempLevel = monsterLevel - 1;

		tempPack.weaponPower += enemies.enemies [whichEnemy].statsPerLevel.weaponPower * tempLevel;
		tempPack.abilityPower += enemies.enemies [whichEnemy].statsPerLevel.abilityPower * tempLevel;
		tempPack.armor += enemies.enemies [whichEnemy].statsPerLevel.armor * tempLevel;
		tempPack.deflection += enemies.enemies [whichEnemy].statsPerLevel.deflection * tempLevel;
		tempPack.critChance += enemies.enemies [whichEnemy].statsPerLevel.critChance * tempLevel;
		tempPack.critPower += enemies.enemies [whichEnemy].statsPerLevel.critPower * tempLevel;
		tempPack.haste += enemies.enemies [whichEnemy].statsPerLevel.haste * tempLevel;
		tempPack.skillHaste += enemies.enemies [whichEnemy].statsPerLevel.skillHaste * tempLevel;
		tempPack.regen += enemies.enemies [whichEnemy].statsPerLevel.regen * tempLevel;
		tempPack.bonusHealing += enemies.enemies [whichEnemy].statsPerLevel.bonusHealing * tempLevel;
		tempPack.noCooldownChance += enemies.enemies [whichEnemy].statsPerLevel.noCooldownChance * tempLevel;
		tempPack.lifeDrain += enemies.enemies [whichEnemy].statsPerLevel.lifeDrain * tempLevel;
		tempPack.moveSpeed += enemies.enemies [whichEnemy].statsPerLevel.moveSpeed * tempLevel;
		tempPack.bonusXP += enemies.enemies [whichEnemy].statsPerLevel.bonusXP * tempLevel;
		tempPack.bonusGold += enemies.enemies [whichEnemy].statsPerLevel.bonusGold * tempLevel;
		tempPack.maxHealth += enemies.enemies [whichEnemy].statsPerLevel.maxHealth * tempLevel;

		// Difficulty 2 turns that 140 into 280; difficulty 0 or any value above 3 leaves it at
		// 140.
		if (difficulty == 1)
		{
			tempPack.maxHealth *= 1.4f;
		}
		else if (difficulty == 2)
		{
			tempPack.maxHealth *= 2.0f;
		}
		else if (difficulty == 3)
		{
			tempPack.maxHealth *= 3.0f;
		}

		return tempPack;

	}

	/// <summary>
	/// Rebuilds the quest list of each of the six zones. Each quest gets a level, a list of pulls
	/// that reaches the zone's challenge target, a map and its rewards; locked zones get an empty
	/// list.
	/// </summary>
	public void generateQuests()
	{

		int tempArenaOne = -1;
		int tempArenaTwo = -1;

		// Once zone 4's boss is beaten, two different zones among 0 to 4 are picked at random; in
		// those zones the fourth quest is a level 30 boss quest even after the boss is beaten.
		if (zones.zones[4].bossDefeated)
		{
			tempArenaOne = Random.Range (0, 5);
			tempArenaTwo = Random.Range (0, 5);
			while (tempArenaOne == tempArenaTwo)
			{
				tempArenaTwo = Random.Range (0, 5);
			}
		}

		// Assumes the zone database has at least six zones, with index 5 used as the arena.
		for (int i = 0; i < 6; i++)
		{

			// Zone 0 is always open, and any other zone opens once the zone before it has its boss
			// beaten; i equal to 0 short-circuits before zones[i-1] is read. The level 12 test
			// only applies to zone 5.
			if (i == 0 || (i >= 0 && zones.zones[i-1].bossDefeated) || (i == 5 && level >= 12))
			{

				for (int j = 0; j < zones.zones[i].maps.Length; j++)
				{
					zones.zones[i].maps[j].taken = false;
				}

				// The zone's level range, truncated to whole numbers, bounds quest levels and the
				// challenge interpolation below.
				int theLowerBound = (int)(zones.zones [i].levelRange.x);
				int theUpperBound = (int)(zones.zones [i].levelRange.y);

				// Index 3 is always the boss slot, so a zone with four quests has one boss quest
				// and one with three has none; the arena zone gets a single quest at index 0.
				if (i == 5)
				{ // arena
					zones.zones [i].generatedQuests = new generatedQuest[1];
				}
				else if ((zones.zones[i].bossDefeated) || (zones.zones[i].bossPull == -1)) 
				{ // if we've defeated the boss or it's not available, don't generate a quest for it
					// A beaten or unavailable boss still gets a fourth quest when this zone was
					// picked as one of the two arena zones.
					if ((i == tempArenaOne) || (i == tempArenaTwo))
					{ // but since this is a boss arena...
						zones.zones [i].generatedQuests = new generatedQuest[4]; // make one for arena
					}
					else
					{ // otherwise, make it for a normal zone
						zones.zones [i].generatedQuests = new generatedQuest[3];
					}
				}
				else // if we've not defeated the boss, then generate one for it
				{
					zones.zones [i].generatedQuests = new generatedQuest[4];
				}


				// Each quest is built in four steps below: level, pulls, map and rewards.
				for (int j = 0; j < zones.zones[i].generatedQuests.Length; j++) // generate the quests
				{
					zones.zones [i].generatedQuests [j] = new generatedQuest ();

					if (i == 5)
					{ // arena is handled separately
						zones.zones [i].generatedQuests [j].level = 15;
						zones.zones [i].generatedQuests [j].arena = true;
					}
					else if (theUpperBound <= level)
					{
						// The player is at or above the zone's top level: quest 1 sits at the top
						// level, quest 0 is 1 to 4 levels below it and quest 2 is 1 to 2 below,
						// with no clamp to the lower bound.
						if (j == 1)
						{
							zones.zones [i].generatedQuests [j].level = theUpperBound; // top level
						}
						else if (j == 0)
						{
							zones.zones [i].generatedQuests [j].level = theUpperBound - Random.Range (1, 5); // not quite top level
						}
						else if (j == 2)
						{
							zones.zones [i].generatedQuests [j].level = theUpperBound - (Random.Range(1, 3)); // also near the top level, but with a bit of variance
						}
						else if (j == 3)
						{ // boss
							// In a zone picked as an arena the boss quest is fixed at level 30,
							// otherwise at the zone's top level.
							if ((i == tempArenaOne) || (i == tempArenaTwo))
							{
								zones.zones [i].generatedQuests [j].level = 30;
							}
							else
							{
								zones.zones [i].generatedQuests [j].level = theUpperBound;
							}
							zones.zones [i].generatedQuests [j].boss = true;
						}
					}
					else
					{ // the player is below this zone's top level
						// Below the top level, quests 0, 1 and 2 aim 1 to 3 levels below, at, and
						// 1 to 3 levels above the player. With range 5 to 10 and player level 6,
						// quest 1 is 6, quest 0 is 3 to 5 clamped up to 5, and quest 2 is 7 to 9.
						if (j == 1)
						{
							zones.zones [i].generatedQuests [j].level = Mathf.Clamp (level, theLowerBound, theUpperBound); // player level, kept within the zone's level range
						}
						else if (j == 0)
						{
							// Random.Range with integers excludes the upper value, so this
							// subtracts 1, 2 or 3.
							int nearLevel = level - (Random.Range (1, 4));
							zones.zones [i].generatedQuests [j].level = Mathf.Clamp (nearLevel, theLowerBound, theUpperBound); // somewhere around player level, probably a bit below
						}
						else if (j == 2)
						{
							int nearLevel = level + (Random.Range (1, 4));
							zones.zones [i].generatedQuests [j].level = Mathf.Clamp (nearLevel, theLowerBound, theUpperBound); // somewhere around player level, probably a bit above
						}
						else if (j == 3)
						{ // boss
							if ((i == tempArenaOne) || (i == tempArenaTwo))
							{
								zones.zones [i].generatedQuests [j].level = 30;
							}
							else
							{
								zones.zones [i].generatedQuests [j].level = theUpperBound;
							}
							zones.zones [i].generatedQuests [j].boss = true;
						}
					}

					// now that we've determined the level, decide on the pulls
					if (j == 3)
					{ // boss pull
						zones.zones [i].generatedQuests [j].pulls = new int[1];
						zones.zones [i].generatedQuests [j].pullZones = new int[1];
						// The boss quest has exactly one pull, the zone's bossPull, so no
						// challenge target is computed for it.
						zones.zones [i].generatedQuests [j].pulls [0] = zones.zones [i].bossPull; // we can just set this one manually because it will always be the same
						zones.zones [i].generatedQuests [j].pullZones [0] = i;
					}
					else
					{ // normal pulls

						// the following formula is very important, because it determines how many enemies (and very hard enemies) the player will see
						// accumulated CR so far
						float tempChallengeTarget = 0;
						// The target challenge rating is interpolated linearly between the zone's
						// permitted minimum and maximum by how far the quest level sits in the
						// zone's level range.
						float tempTargetCR = 20;
						// this is the actual quest level minus the beginning level
						float tempLevelMod = zones.zones [i].generatedQuests [j].level - theLowerBound;
						// the following math sets a target for the challenge rating of the quest
						float tempLevelRangeMax = theUpperBound - theLowerBound;
						// For example range 5 to 10 and quest level 8 give (8 - 5) / (10 - 5) =
						// 0.6; with permitted ratings 10 to 30 the target becomes 10 + 20·0.6 =
						// 22.
						tempLevelMod /= tempLevelRangeMax;
						float tempCrRange = zones.zones [i].permittedChallengeRating.y - zones.zones [i].permittedChallengeRating.x;
						tempTargetCR = zones.zones [i].permittedChallengeRating.x + (tempCrRange * tempLevelMod);



						// Arena quests get 75 pull slots and others 15; slots left after the
						// target is reached hold -1.
						if (zones.zones [i].generatedQuests [j].arena)
						{
							zones.zones [i].generatedQuests [j].pulls = new int[75];
							zones.zones [i].generatedQuests [j].pullZones = new int[75];
						}
						else
						{
							// we want a bunch to work with, so that we can build the quest until it passes the challenge threshold
							zones.zones [i].generatedQuests [j].pulls = new int[15];
							zones.zones [i].generatedQuests [j].pullZones = new int[15];
						}

						int lastChoice = -1;
						int lastChoiceZone = -1;
						// Pulls are added while the summed challenge rating is below the target,
						// so the last pull can push the total past it; if all slots fill first,
						// the quest ends below target.
						for (int k = 0; k < zones.zones[i].generatedQuests[j].pulls.Length; k++) // once the target is hit, the remaining slots are left unused
						{
							if (tempChallengeTarget < tempTargetCR)
							{
								
								bool pullChosen = false;
								int tempPullChoice = -1;
								int pullZone = i;
								while (!pullChosen)
								{
									// Each attempt starts from this zone and may switch to another
									// zone below.
									pullZone = i;
									if (zones.zones [i].otherZoneChances.Length > 0)
									{
										// The roll is 0 to 100; the first otherZoneChances entry
										// whose chance is at least the roll wins, so the entries
										// behave as rising thresholds in order. With chances 10
										// and 30, rolls 0 to 10 pick the first zone, 11 to 30 the
										// second and higher rolls stay in this zone.
										int tempZoneRoll = Random.Range (0, 101);
										for (int zChance = 0; zChance < zones.zones [i].otherZoneChances.Length; zChance++)
										{
											if (tempZoneRoll <= zones.zones [i].otherZoneChances [zChance].chance)
											{
												pullZone = zones.zones [i].otherZoneChances [zChance].zone;
												// Setting zChance past the array length ends the
												// scan at the first match.
												zChance = 99999;
											}
										}
									}
									// A pull is drawn from the chosen zone's own pull list, and
									// the loop only ends once one fits the quest level, so each
									// source zone needs at least one pull whose level range holds
									// that level.
									tempPullChoice = Random.Range (0, zones.zones[pullZone].pulls.Length); // back to the pulls
									// The pull's own level range must contain the quest level,
									// both ends inclusive.
									if (zones.zones [i].generatedQuests [j].level >= zones.zones [pullZone].pulls [tempPullChoice].levelRange.x && zones.zones [i].generatedQuests [j].level <= zones.zones [pullZone].pulls [tempPullChoice].levelRange.y)
									{ // if the pull is within the right level range (additional range from quest generation, as opposed to zone bounds)
										// The same pull from the same zone cannot appear twice in
										// a row; a repeat re-rolls the zone and pull, while the
										// same pull from a different zone is accepted.
										if (lastChoice != -1) // a previous pull exists
										{
											if (lastChoice == tempPullChoice && lastChoiceZone == pullZone)
											{ // if the pull selected is the ditto of last pull and the zone is the same
											} // that doesn't really work, so re-roll
											else
											{
												pullChosen = true;
											}
										}
										else
										{ // this is the first pull
											pullChosen = true;
										}
									}
								}
								// Remembered so the next slot can reject a back-to-back repeat.
								lastChoice = tempPullChoice;
								lastChoiceZone = pullZone;
								zones.zones [i].generatedQuests [j].pulls [k] = tempPullChoice;
								zones.zones [i].generatedQuests [j].pullZones [k] = pullZone;

								// A pull adds the challenge rating of every enemy in every spawn
								// group, looked up by the enemy id cast to an index.
								for (int groupID = 0; groupID < zones.zones [pullZone].pulls [tempPullChoice].spawnGroups.Length; groupID++)
								{
									for (int enemySlot = 0; enemySlot < zones.zones [pullZone].pulls [tempPullChoice].spawnGroups [groupID].enemies.Length; enemySlot++)
									{
										int tempEnemyID = (int)(zones.zones [pullZone].pulls [tempPullChoice].spawnGroups [groupID].enemies [enemySlot]);
										tempChallengeTarget += enemies.enemies [tempEnemyID].challengeRating; // add up the final target's CR
									}
								}
							}
							else
							{ // the target has been reached, so the remaining pulls are unused and set to -1
								zones.zones [i].generatedQuests [j].pulls [k] = -1;
								zones.zones [i].generatedQuests [j].pullZones [k] = -1;
							}
						}
					}

					if (j == 3)
					{ // if it's the boss quest, use the boss map (always the last one)
						// The boss quest always takes the zone's last map without marking it
						// taken.
						zones.zones [i].generatedQuests [j].map = (zones.zones[i].maps.Length - 1);
					}
					else
					{
						// The integer Range excludes its upper value, so other quests draw only
						// from maps before the last one.
						zones.zones [i].generatedQuests [j].map = Random.Range (0, zones.zones [i].maps.Length-1);
						if (zones.zones [i].maps [zones.zones [i].generatedQuests [j].map].taken)
						{ // if the map is already taken, reroll until it isn't
							// Re-rolls until a free map is found, so each zone needs at least as
							// many maps before the last one as it has non-boss quests, which is
							// three.
							while (zones.zones [i].maps [zones.zones [i].generatedQuests [j].map].taken)
							{
								zones.zones [i].generatedQuests [j].map = Random.Range (0, zones.zones[i].maps.Length-1);
							}
							zones.zones [i].maps [zones.zones [i].generatedQuests [j].map].taken = true;
						}
						else
						{
							zones.zones [i].maps [zones.zones [i].generatedQuests [j].map].taken = true;
						}
					}

					// now that we've decided on a level and pulls and a map, decide on the rewards for the quest required
					if (j == 3)
					{ // boss
						// Boss quests carry no rewardAmount, only XP and gold.
						zones.zones [i].generatedQuests [j].reward = questReward.boss;

						// Boss quests use the XP and gold reward entries. The value grows
						// from the base by adding the flat bonus and then multiplying, once for
						// each level above 1.
						float tempOverall = zones.rewards [(int)questReward.xp].rewardBase;
						for (int rewardLevel = 1; rewardLevel < zones.zones [i].generatedQuests [j].level; rewardLevel++)
						{
							tempOverall += zones.rewards [(int)questReward.xp].flatBonusPerLevel;
							tempOverall *= zones.rewards [(int)questReward.xp].multiplierPerLevel;
						}
						// With base 100, flat bonus 10, multiplier 1.1 and quest level 3, the two
						// loop passes give (100 + 10)·1.1 = 121 and then (121 + 10)·1.1 = 144.1,
						// which rounds to 144.
						tempOverall = Mathf.RoundToInt (tempOverall);
						zones.zones [i].generatedQuests [j].xpGain = (int)tempOverall;

						tempOverall = zones.rewards [(int)questReward.gold].rewardBase;
						for (int rewardLevel = 1; rewardLevel < zones.zones [i].generatedQuests [j].level; rewardLevel++)
						{
							tempOverall += zones.rewards [(int)questReward.gold].flatBonusPerLevel;
							tempOverall *= zones.rewards [(int)questReward.gold].multiplierPerLevel;
						}
						// The float Range gives a factor from 1 up to randomBonus, so boss gold is
						// at least the formula value.
						float tempRandomGoldBonus = Random.Range (1f, zones.rewards [(int)questReward.gold].randomBonus);
						tempOverall *= tempRandomGoldBonus;
						tempOverall = Mathf.RoundToInt (tempOverall);
						zones.zones [i].generatedQuests [j].baseGold = (int)tempOverall;
					}
					else
					{ // non-boss
						// The reward type is drawn from the first five enum values, read as
						// indexes into zones.rewards.
						int rewardRange = Random.Range (0, 5);
						// here we choose a reward from the reward list
						if (j == 1)
						{ // if this is the second quest, make sure it's not the reward of the first quest
							// Quest 1 re-rolls until its type differs from quest 0's, and quest 2
							// until it differs from both, so the three non-boss quests of a zone
							// never share a reward type.
							while (rewardRange == (int)(zones.zones [i].generatedQuests [0].reward))
							{
								rewardRange = Random.Range (0, 5);
							}
						}
						else if (j == 2)
						{ // if this is the third quest, make sure it's not the reward of the first two quests
							while ((rewardRange == (int)(zones.zones [i].generatedQuests [0].reward) || (rewardRange == (int)(zones.zones [i].generatedQuests [1].reward))))
							{
								rewardRange = Random.Range (0, 5);
							}
						}
						zones.zones [i].generatedQuests [j].reward = (questReward)rewardRange;


						// if we've not picked an item, calculate the value of the reward
						float tempRewardGenerator = 0f;
						float tempRandom = 0f;
						// Item rewards skip this amount; the other types grow from their own
						// rewards entry with the same add-then-multiply steps as XP, then take a
						// random factor.
						if (zones.zones [i].generatedQuests [j].reward != questReward.item)
						{
							tempRewardGenerator = zones.rewards [rewardRange].rewardBase;

							for (int rewardLevel = 1; rewardLevel < zones.zones [i].generatedQuests [j].level; rewardLevel++)
							{
								tempRewardGenerator += zones.rewards [rewardRange].flatBonusPerLevel;
								tempRewardGenerator *= zones.rewards [rewardRange].multiplierPerLevel;
							}
							tempRandom = Random.Range (1f, zones.rewards [rewardRange].randomBonus);
							tempRewardGenerator *= tempRandom;

							tempRewardGenerator = Mathf.RoundToInt (tempRewardGenerator);

							zones.zones [i].generatedQuests [j].rewardAmount = (int)tempRewardGenerator;

						}

						// Every non-boss quest also gives XP and gold, computed as for boss
						// quests, whatever its reward type.
						tempRewardGenerator = zones.rewards [(int)questReward.xp].rewardBase;

						for (int rewardLevel = 1; rewardLevel < zones.zones [i].generatedQuests [j].level; rewardLevel++)
						{
							tempRewardGenerator += zones.rewards [(int)questReward.xp].flatBonusPerLevel;
							tempRewardGenerator *= zones.rewards [(int)questReward.xp].multiplierPerLevel;
						}
						tempRewardGenerator = Mathf.RoundToInt (tempRewardGenerator);
						zones.zones [i].generatedQuests [j].xpGain = (int)tempRewardGenerator;

						tempRewardGenerator = zones.rewards [(int)questReward.gold].rewardBase;

						for (int rewardLevel = 1; rewardLevel < zones.zones [i].generatedQuests [j].level; rewardLevel++)
						{
							tempRewardGenerator += zones.rewards [(int)questReward.gold].flatBonusPerLevel;
							tempRewardGenerator *= zones.rewards [(int)questReward.gold].multiplierPerLevel;
						}
						tempRandom = Random.Range (1f, zones.rewards [(int)questReward.gold].randomBonus);
						tempRewardGenerator *= tempRandom;
						// Non-boss gold is cut to 30% of the formula value before rounding; 144
						// would become 43.
						tempRewardGenerator = Mathf.RoundToInt (tempRewardGenerator * 0.3f); // reduced gold gained from quests

						zones.zones [i].generatedQuests [j].baseGold = (int)tempRewardGenerator;
					}


				}

			}
			else
			{
				// A locked zone gets an empty quest array rather than null.
				zones.zones [i].generatedQuests = new generatedQuest[0];

			}

		}


	}

	/// <summary>
	/// Clears every merchant slot, fills slots from 0 with random items and then items one of the
	/// party can use, and may put a legendary box in slot 14.
	/// </summary>
	public void randomizeMerchant()
	{

		// Gives 6–8 random picks. With weaponChance 25 and armorChance 40, a roll of 0–25 gives
		// a weapon, 26–40 gives armor and the rest gives a trinket.
		// Extra useful items follow, with more for a larger party.
		int randomPicks = Random.Range(6, 9);
		// Every slot is reset first, so no stock from an earlier call survives.
		for (int i = 0; i < merchant.Length; i++)
		{
			merchant [i].id = itemID.empty;
			merchant [i].rank = 0;
		}

		itemInstance newItem;
		int counter = 0;
		while (randomPicks > 0)
		{
			newItem = generateItem (level, false, false, 25, 40);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;
			randomPicks--;
		}

		// Party size is read from the first empty slot: slot 1 empty means one hero, slot 2 two,
		// slot 3 three and none empty four.
		if (activeParty [1] == heroID.empty)
		{
			// A weaponChance of 50 with armorChance 101 gives a weapon on rolls 0 to 50 and armor
			// otherwise, never a trinket.
			newItem = generateItem (level, false, true, 50, 101);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

		}
		else if (activeParty [2] == heroID.empty)
		{
			// weaponChance 101 always gives a weapon, since the roll is at most 100.
			newItem = generateItem (level, false, true, 101, 0);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

			// weaponChance -1 never gives a weapon and armorChance 101 always gives armor.
			newItem = generateItem (level, false, true, -1, 101);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

		}
		else if (activeParty [3] == heroID.empty)
		{
			newItem = generateItem (level, false, true, 101, 0);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

			newItem = generateItem (level, false, true, -1, 101);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

			newItem = generateItem (level, false, true, 50, 101);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;
		}
		else
		{
			// A full party gets two weapons and two armor pieces, so at most 8 + 4 = 12 slots are
			// used and slot 14 stays free.
			newItem = generateItem (level, false, true, 101, 0);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

			newItem = generateItem (level, false, true, -1, 101);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

			newItem = generateItem (level, false, true, 101, 0);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

			newItem = generateItem (level, false, true, -1, 101);
			merchant [counter].id = newItem.id;
			merchant [counter].rank = newItem.rank;
			counter++;

		}

		// Counts items of tier 8 held in inventory or equipped by any hero, duplicates included.
		int tierEightOwned = 0;
		for (int i = 0; i < inventory.Length; i++)
		{
			if (inventory [i].id != itemID.empty)
			{
				if (items.items [(int)inventory [i].id].tier == 8)
				{
					tierEightOwned++;
				}
			}
		}
		for (int i = 0; i < heroes.heroes.Length; i++)
		{
			for (int j = 0; j < heroes.heroes [i].equipment.Length; j++)
			{
				if (heroes.heroes [i].equipment [j].id != itemID.empty)
				{
					if (items.items [(int)heroes.heroes [i].equipment [j].id].tier == 8)
					{
						tierEightOwned++;
					}
				}
			}
		}

		// The box is offered only while fewer tier-8 items are owned than there are weapons in
		// loot table 7.
		if (tierEightOwned < items.lootTables [7].weapons.Length)
		{
			merchant [14].id = itemID.legendaryBox;
			merchant [14].rank = 0;
		}
	}

	/// <summary>
	/// Picks one random weapon from loot table 7 and returns it, or itemID.empty when that item is
	/// already in the inventory or equipped by any hero; there is no second pick.
	/// </summary>
	public itemID generateLegendaryItem()
	{
		int theLegendary = Random.Range (0, items.lootTables [7].weapons.Length);
		itemID tempID = items.lootTables [7].weapons [theLegendary];
	
		bool notOwned = true;
		for (int i = 0; i < inventory.Length; i++)
		{
			if (inventory [i].id == tempID)
			{
				notOwned = false;
			}
		}

		for (int i = 0; i < heroes.heroes.Length; i++)
		{
			for (int j = 0; j < heroes.heroes [i].equipment.Length; j++)
			{
				if (heroes.heroes [i].equipment [j].id == tempID)
				{
					notOwned = false;
				}
			}
		}

		if (!notOwned)
		{
			return itemID.empty;
		}
		else
		{
			return tempID;
		}
	}

	/// <summary>
	/// Rolls one item: a loot table for the level, then a weapon, armor or trinket by chance, then
	/// a rank. With forceUsefulItem set, the whole roll repeats until the item is a trinket or a
	/// party hero may use it.
	/// </summary>
	public itemInstance generateItem(int providedLevel, bool preferHigherTier, bool forceUsefulItem, int weaponChance, int armorChance)
	{
		bool foundItem = false;
		itemInstance tempInstance = new itemInstance ();
		while (!foundItem)
		{

			bool tableFound = false;
			int tableIndex = 0;
			// Every loot table whose level range holds providedLevel is considered; if none does,
			// table 0 is used.
			for (int i = 0; i < items.lootTables.Length; i++)
			{
				// The first matching table is taken at once, and each later match replaces it on a
				// coin flip, or always when preferHigherTier is set, which makes it the last
				// match.
				if ((providedLevel >= items.lootTables [i].minLevel) && (providedLevel <= items.lootTables [i].maxLevel))
				{
					if (!tableFound)
					{
						tableIndex = i;
						tableFound = true;
					}
					else if ((Random.Range (0, 2) == 0) || preferHigherTier)
					{
						tableIndex = i;
					}
				}
			}

			// The roll is 0 to 100: up to weaponChance gives a weapon, up to armorChance armor and
			// anything higher a trinket. Values of 101 and -1 force or rule out a branch.
			int theChoice = Random.Range(0,101);
			if (theChoice <= weaponChance)
			{
				int theItemNumber = Random.Range (0, items.lootTables [tableIndex].weapons.Length);
				tempInstance.id = items.lootTables [tableIndex].weapons [theItemNumber];
				theChoice = Random.Range (0, 101);
				// Rank odds over the 101 roll values: 0 to 50 give rank 0, 51 to 80 rank 1, 81 to
				// 95 rank 2 and 96 to 100 rank 3.
				if (theChoice <= 50) // common
				{
					tempInstance.rank = 0;
				}
				else if (theChoice <= 80) // uncommon
				{
					tempInstance.rank = 1;
				}
				else if (theChoice <= 95) // rare
				{
					tempInstance.rank = 2;
				}
				else // epic
				{
					tempInstance.rank = 3;
				}
				// Items from table 0 never come out at rank 0.
				if ((tableIndex == 0) && (tempInstance.rank == 0))
				{
					tempInstance.rank = 1;
				}
			}
			else if (theChoice <= armorChance)
			{
				int theItemNumber = Random.Range (0, items.lootTables [tableIndex].armor.Length);
				tempInstance.id = items.lootTables [tableIndex].armor [theItemNumber];
				theChoice = Random.Range (0, 101);
				if (theChoice <= 50) // common
				{
					tempInstance.rank = 0;
				}
				else if (theChoice <= 80) // uncommon
				{
					tempInstance.rank = 1;
				}
				else if (theChoice <= 95) // rare
				{
					tempInstance.rank = 2;
				}
				else // epic
				{
					tempInstance.rank = 3;
				}
				if ((tableIndex == 0) && (tempInstance.rank == 0))
				{
					tempInstance.rank = 1;
				}
			}
			else
			{
				int theItemNumber = Random.Range (0, items.lootTables [tableIndex].trinkets.Length);
				tempInstance.id = items.lootTables [tableIndex].trinkets [theItemNumber];
				// A trinket's rank starts at its table index, then stays on rolls 0 to 65, rises
				// by one on 66 to 95 and by two on 96 to 100; a trinket from table 3 ends at rank
				// 3, 4 or 5.
				tempInstance.rank = tableIndex;
				theChoice = Random.Range (0, 101);
				if (theChoice <= 65)
				{ // stay where we are
				}
				else if (theChoice <= 95)
				{ // rank up once
					tempInstance.rank++;
				}
				else
				{ // rank up twice
					tempInstance.rank += 2;
				}
			}
			// The usefulness test reads the item's own itemType from the item database, not which
			// table list it came from.
			if (!forceUsefulItem)
			{ // done
				foundItem = true;
			}
			else if (items.items [(int)tempInstance.id].itemType == ItemType.trinket) // trinkets are always useful
			{ // done
				foundItem = true; 
			}
			else
			{ // we need to check our heroes to make sure one of them can use this item
				// The item is accepted when its type appears in either of the first two
				// itemPermissions lists of any hero in a non-empty party slot; each hero needs at
				// least two such lists.
				for (int whichHero = 0; whichHero < activeParty.Length; whichHero++)
				{
					if (activeParty[whichHero] != heroID.empty)
					{
						for (int y = 0; y < heroes.heroes [(int)activeParty [whichHero]].itemPermissions [0].itemTypes.Length; y++)
						{
							if (heroes.heroes [(int)activeParty [whichHero]].itemPermissions [0].itemTypes [y] == items.items [(int)tempInstance.id].itemType)
							{
								foundItem = true;
							}
						}
						for (int y = 0; y < heroes.heroes [(int)activeParty [whichHero]].itemPermissions [1].itemTypes.Length; y++)
						{
							if (heroes.heroes [(int)activeParty [whichHero]].itemPermissions [1].itemTypes [y] == items.items [(int)tempInstance.id].itemType)
							{
								foundItem = true;
							}
						}
					}
				}
			}


		}
		return tempInstance;
	}

	/// <summary>
	/// Sets up zone 0 with a single level 1 quest made of two fixed pulls on map 0; rewards are
	/// left at the new quest's default values.
	/// </summary>
	public void generateTutorial()
	{

		int i = 0;

		// Map flags are cleared as in generateQuests, though only map 0 is used here and it is not
		// marked taken.
		for (int j = 0; j < zones.zones[i].maps.Length; j++)
		{
			zones.zones[i].maps[j].taken = false;
		}

		zones.zones [i].generatedQuests = new generatedQuest[1];

		int quest = 0;
		zones.zones [i].generatedQuests [quest] = new generatedQuest ();
		zones.zones [i].generatedQuests [quest].level = 1;

		// Thirty slots are made, but only the first two hold pulls and the rest are -1.
		zones.zones [i].generatedQuests [quest].pulls = new int[30];
		zones.zones [i].generatedQuests [quest].pullZones = new int[30];

		for (int k = 0; k < zones.zones[i].generatedQuests[quest].pulls.Length; k++)
		{
			if (k == 0)
			{
				// Both pulls come from zone 0, by fixed index into its pull list, which must
				// therefore have at least 39 entries.
				zones.zones[i].generatedQuests[quest].pulls[k] = 37;
				zones.zones[i].generatedQuests[quest].pullZones[k] = 0;

			}
			else if (k == 1)
			{
				zones.zones[i].generatedQuests[quest].pulls[k] = 38;
				zones.zones[i].generatedQuests[quest].pullZones[k] = 0;

			}
			else
			{
				zones.zones[i].generatedQuests[quest].pulls[k] = -1;
				zones.zones[i].generatedQuests[quest].pullZones[k] = -1;

			}
		}
		// The quest always uses zone 0's first map.
		zones.zones [i].generatedQuests [quest].map = 0;

	}

}
