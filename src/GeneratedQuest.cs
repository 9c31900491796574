/*
 * Serializable quest record that ZoneDB zones hold in their generatedQuests arrays.
 */
using UnityEngine;

[System.Serializable] 
public class generatedQuest{
	public int level;
	public bool boss;
	public bool arena;
	public int[] pulls;
	public int[] pullZones;
	public int map;
	public questReward reward;
	public int rewardAmount;
	public int xpGain;
	public int baseGold;
}
