/*
 * Holds zone and reward tables as nested serializable classes so Unity can store and edit them on
 * one component. Each zone groups its enemy pulls, maps, other-zone chances and generated quests,
 * and each pull splits into spawn groups that list enemy ids with a delay and a side.
 */
using UnityEngine;



public class ZoneDB : MonoBehaviour {

	public zone[] zones;


	public rewardDefinition[] rewards;
	
	/// <summary>
	/// Being nested, these classes are named ZoneDB.zone, ZoneDB.pull and so on outside this class.
	/// </summary>
	[System.Serializable]
	public class zone{
		public string zoneName;
		public bool bossDefeated;
		public string bossName;
		public int bossPull;
		public Vector2 levelRange;
		public Vector2 permittedChallengeRating;
		public pull[] pulls;
		public OtherZoneChance[] otherZoneChances;
		public map[] maps;
		public generatedQuest[] generatedQuests;
	}
	
	[System.Serializable]
	public class OtherZoneChance{
		public int zone;
		public int chance;
	}
	
	[System.Serializable]
	public class map{
		public string mapPath;
		public int questPin;
		public bool taken;
		public int musicTrack;
	}
	
	[System.Serializable]
	public class pull{
		public string pullName;
		public Vector2 levelRange;
		public spawnGroup[] spawnGroups;
	}
	
	[System.Serializable]
	public class spawnGroup{
		public float timeDelay;
		public enemyID[] enemies;
		public bool rightSide;
	}
	
	[System.Serializable]
	public class rewardDefinition{
		public string rewardName;
		public float rewardBase;
		public float flatBonusPerLevel;
		public float multiplierPerLevel;
		public float randomBonus;
	}
}
