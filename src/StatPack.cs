using UnityEngine;

[System.Serializable]
public class StatPack
{
	//Stats
	public float weaponPower;
    public float abilityPower;
    public float armor;
	public float deflection;
    public float critChance;
    public float critPower;
    public float haste;
    public float skillHaste;
    public float regen;
    public float bonusHealing;
    public float noCooldownChance;
    public float lifeDrain;
    public float moveSpeed;


    //Loot & Exp
    public float bonusXP;
    public float bonusGold;

    //strictly hit point related now, for display clarity
    public float maxHealth;
}
