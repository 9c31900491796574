using UnityEngine;

public class HeroDB : MonoBehaviour 
{
    /// <summary>
    /// Price lists indexed by position, with meaning given by the code that reads them.
    /// </summary>
    public int[] hirePrices;
    public int[] skillPrices;

	public hero[] heroes;
	
	[System.Serializable] 
	public class hero
	{
        //basic host
		public string heroName;
        public string heroTitle;
		public string description;
        public HeroClass heroClass;

        //used to instantiate
		public string prefabPath;

        //dlc things
        public bool unlocked;					//false = add to shop, true = can buy
		
        //free leveling
        public int talentPoints;

        //loadouts
        public itemInstance[] equipment;         //0 = weapon, 1 = armor, 2-5 = trinkets
        /// <summary>
        /// Lists the item types allowed for equipping.
        /// </summary>
        public itemPermission[] itemPermissions;

		//growth
		public StatPack baseStats;
		public StatPack statsPerLevel;

        public Talent[] talents;

        //active skills
        public CoreSkill[] coreSkills;
	}

	[System.Serializable]
	public class CoreSkill
	{
		public string name;
		public string description;
		public int cooldown;
		public string icon;
	}

    [System.Serializable]
    public class itemPermission
    {
        public ItemType[] itemTypes;
    }

	[System.Serializable]
	public class Talent
	{
		public string name;
		public string description;
        public string[] descriptionLoc;
        public bool active;               //completely implemented
        public bool implemented;            //partially implemented
		
		//for additive stats, active anywhere
		public StatPack stats;

        //active in specific situations, but very easily coded in
        public float percentagePower;
        public float percentageArmor;
        public float percentageHealth;
        public float armorPowerConversion;
        public PermanentAura permanentAura;
	}
}
