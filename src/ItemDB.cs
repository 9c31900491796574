/*
 * Holds item data set in the editor: price tier arrays, legendary gold, skill and crystal prices,
 * loot tables listing weapon, armor and trinket ids for a minimum to maximum level range, and item
 * definitions with base stats and a per-rank bonus.
 */
using UnityEngine;

public class ItemDB : MonoBehaviour 
{
    public int[] priceTiers;

    public int[] upgradePriceTiers;
    public int[] trinketUpgradePriceTiers;

    public lootTable[] lootTables;

    public int legendaryGoldPrice;
    public int legendarySkillPrice;
    public int legendaryCrystalPrice;

    public item[] items;
	
	[System.Serializable] 
	public class item
	{
		public string itemName;
        public itemID id;			//nearly as important as name
        public ItemType itemType;
        public int tier;
		public string description;
		public string prefab;
		public string icon;

		//growth
		public StatPack baseStats;
        public StatPack bonusPerRank;

        //gold stats
        public bool hasHandle;
	}

    [System.Serializable]
    public class lootTable
    {
        public string tableName;
        public int minLevel;
        public int maxLevel;
        public itemID[] weapons;
        public itemID[] armor;
        public itemID[] trinkets;
    }
}
