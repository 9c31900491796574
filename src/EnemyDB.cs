using UnityEngine;

public class EnemyDB : MonoBehaviour 
{
	public enemy[] enemies;
	
	[System.Serializable]
	public class enemy
	{
		public enemyID enemyType;			//training, outlaw, etc.
		public SpawnType spawnType;

		//basic identification and display
		public bool boss;
		/// <summary>
		/// Resource path used to load the enemy prefab.
		/// </summary>
		public string prefabPath;			//path to the prefab for instantiation when needed
		public float challengeRating;		//used by QuestMaker to sum up party or opponent threat
		
		//scaling
		public StatPack baseStats;
        public StatPack statsPerLevel;

		//only for questmaker
		public bool inCurrentQuest;
		
		//AI
		public enemyID[] adds;			//which enemies to summon when 'host' boss is called (valid only for major enemies, obviously)
	}
}
