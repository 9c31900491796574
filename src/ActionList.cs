using UnityEngine;

/// <summary>
/// Holds every action an actor can perform (auto attacks, specials, death, constant and victory
/// actions), indexed by the numbers in Actor.autoAttacks, Actor.specials and the other action
/// fields. Each action is a timed list of steps that Actor.executeAction runs, plus its pooled
/// effects and sounds, its charges and cooldowns, its usage rules and its talent changes.
/// </summary>
public class ActionList : MonoBehaviour {

	public Action[] actionList = new Action[0];

	[System.Serializable]
	public class Action {
		//usage
		public bool special;						//a skill rather than an auto attack: starts as specialAction, and its hits count as skill hits
		public bool requiresTarget;					//a hero can't fire it without a target; it stays queued instead
		public bool requiresMelee;					//a hero needs a target within melee range; a talent may remove this
		public int auraPreventsUsage = -1;			//an aura index on the target that blocks a hero from firing it, -1 for none
		public enemyID[] enemyPreventsUsage = new enemyID[0];	//an enemy special doesn't recharge while a living enemy of these types is out
		public bool randomTargetOnActivation;		//AI only: the action starts on a random hero instead of the current target
		public bool cannotReset;					//cooldown resets (inspire) leave it alone

		//charges and cooldown
		public int charges;
		public int maxCharges;
		public float recharge;						//heroes count up to cooldown.x; enemies count down from a roll within cooldown
		public Vector2 cooldown;					//x is a hero's cooldown; an enemy rolls between x and y
		public Vector2 initialCooldown;				//an AI's first recharge on spawn is rolled between x and y
		public float CCrecharge;					//an enemy's recharge rate while crowd controlled
		public int multicast;						//extra charges an enemy gains with each recharge

		//sounds and effects, loaded by Actor.InitializeRPC
		public string soundPrefabPath = string.Empty;	//empty for no sounds
		public SoundMachine mySounds;
		public string[] effectPrefabPaths = new string[0];	//one prefab per effect group
		public EffectGroup[] myEffects = new EffectGroup[0];	//one group per prefab path, each pool sized in the editor

		public TalentMod[] talentMods = new TalentMod[0];
		public Step[] steps = new Step[0];
	}

	/// <summary>
	/// A pool of copies of one effect prefab, so an action can play it several times at once.
	/// </summary>
	[System.Serializable]
	public class EffectGroup {
		public Effect[] effects = new Effect[0];

		/// <summary>
		/// Returns the index of the first effect that is not playing (Play enables an effect and
		/// endEffect disables it). When every effect is busy, the first one is reused.
		/// </summary>
		public int queryNextAvailable(){
			for(int i = 0; i < effects.Length; i++){
				if(effects[i] != null && !effects[i].enabled){
					return i;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// Applied once at initialization when the actor has requiredTalent.
	/// </summary>
	[System.Serializable]
	public class TalentMod {
		public int requiredTalent;
		public float cooldownReduction;				//taken off cooldown.x
		public int bonusCharges;					//added to charges and maxCharges
		public bool removeMeleeRequirement;
	}

	/// <summary>
	/// One timed instruction of an action; stepArgument and stringArgument mean what its stepType
	/// gives them.
	/// </summary>
	[System.Serializable]
	public class Step {
		public float stepTime;						//seconds into the action when the step runs
		public StepType stepType;
		public Vector3 stepArgument;
		public string stringArgument = string.Empty;
		public bool requiresTalent;					//runs only with whichTalent
		public bool skippedByTalent;				//runs only without whichTalent
		public int whichTalent;
		public SubAction[] subActions = new SubAction[0];
		public StepTalentMod[] talentMods = new StepTalentMod[0];
	}

	/// <summary>
	/// An extra effect of a step, such as an aura or splash added to its hit.
	/// </summary>
	[System.Serializable]
	public class SubAction {
		public int requiredTalent = -1;				//-1 (any negative) for no talent needed
		public StepType stepType;
		public Vector3 stepArgument;
	}

	/// <summary>
	/// Applied once at initialization when the actor has requiredTalent.
	/// </summary>
	[System.Serializable]
	public class StepTalentMod {
		public int requiredTalent;
		public Vector3 argumentChange;				//added to the step's stepArgument
	}
}
