/*
 * Computes and applies combat outcomes for an actor in a networked Unity match. Crit rolls, weapon
 * damage, healing and life drain are derived from stats, numbered aura slots and hero talents,
 * then packed into pipe-delimited strings and broadcast through Photon RPCs so every client
 * applies the same numbers. harmActors decodes those strings into takeDamage, gainAura and heal
 * calls on actors found by view ID in motherBrain.actorList, which can in turn set off deflects,
 * counterattacks and AI retargeting through queuedTarget. Move and target commands are also
 * broadcast as RPCs, while OnPhotonSerializeView and positionCorrection pull remote positions
 * toward the owner's, and the color, blink and shadow helpers run per frame.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class Actor : Photon.MonoBehaviour
{
	/// <summary>
	/// Mirrors the spawn offset when the actor faces left (negative x scale), so an offset of 0.5
	/// spawns at x - 0.5. It then aims the pooled effect from that spawn point toward targetPos and
	/// plays it there.
	/// </summary>
	[PunRPC]
	private void deployProjectile(int theAction, int theEffect, int availableEffect, float spawnOffset, Vector3 targetPos)
	{
		if (myTransform.localScale.x < 0f)
		{
			spawnOffset *= -1f;
		}
		// The direction is set before Play, so the effect starts with the correct heading.
		actionList.actionList[theAction].myEffects[theEffect].effects[availableEffect].projectileVector = (targetPos - (myTransform.position + new Vector3(spawnOffset, 0f, 0f))).normalized;
		actionList.actionList[theAction].myEffects[theEffect].effects[availableEffect].Play(myTransform.position + new Vector3(spawnOffset, 0f, 0f), null, 1f);
	}

	/// <summary>
	/// Unlike deployProjectile, there is no facing flip. The effect starts at the given position
	/// and flies toward targetPos.
	/// </summary>
	[PunRPC]
	private void deployDrainProjectile(int theAction, int theEffect, int availableEffect, Vector3 targetPos, Vector3 myTargetPosition)
	{
		actionList.actionList[theAction].myEffects[theEffect].effects[availableEffect].projectileVector = (targetPos - myTargetPosition).normalized;
		actionList.actionList[theAction].myEffects[theEffect].effects[availableEffect].Play(myTargetPosition, null, 1f);
	}

	/// <summary>
	/// Builds a drain rate from stats.lifeDrain, the magnitudes of auras 7 and 42 when stacked,
	/// half the lifeDrain of each other hero with the leech permanent aura, and 0.2 for Erick's
	/// talent 8 on action 5. The result is damage times that rate. Example: damage 100, lifeDrain
	/// 0.1 and one leech ally with 0.2 give a rate of 0.2, so the result is 20.
	/// </summary>
	private float calculateLifedrain(float damageDealt, Actor theTarget)
	{
		float result = 0f;
		float drainRate = stats.lifeDrain;
		if (auras[7].stacks > 0)
		{
			drainRate += auras[7].magnitude;
		}
		if (auras[42].stacks > 0)
		{
			drainRate += auras[42].magnitude;
		}
		if (isHero)
		{
			// Only the first four actorList slots are scanned, and the Length check guards arrays
			// shorter than four.
			for (int i = 0; i < 4; i++)
			{
				if (motherBrain.actorList.Length > i && motherBrain.actorList[i] != null && motherBrain.actorList[i].isHero && motherBrain.actorList[i] != this && motherBrain.actorList[i].permanentAura == PermanentAura.leech)
				{
					drainRate += motherBrain.actorList[i].stats.lifeDrain * 0.5f;
				}
			}
			if (heroType == heroID.Erick && myTalents[8] && currentAction == 5)
			{
				drainRate += 0.2f;
			}
		}
		// A rate of zero or below yields 0, never a negative drain.
		if (drainRate > 0f)
		{
			result = damageDealt * drainRate;
		}
		return result;
	}

	/// <summary>
	/// Chance is in percent and is compared against a 0 to 100 roll. Auras, ally auras and hero
	/// talents add to it before the roll.
	/// </summary>
	private bool calculateCrit(Actor theTarget)
	{
		float critChance = stats.critChance;
		if (this.auras[35].stacks > 0)
		{
			critChance += this.auras[35].magnitude;
		}
		if (this.auras[43].stacks > 0)
		{
			critChance += this.auras[43].magnitude;
		}
		if (this.auras[44].stacks > 0)
		{
			critChance += this.auras[44].magnitude;
		}
		if (this.auras[18].stacks > 0)
		{
			// The magnitude of aura 18 is used as an index into specials. When the current action
			// is that special, the chance becomes 1000, a guaranteed crit, and the aura's duration
			// is cut to 0.1 so it lapses.
			int boostedSpecial = specials[(int)auras[18].magnitude];
			if (this.currentAction == boostedSpecial)
			{
				critChance = 1000f;
				auras[18].duration = 0.1f;
			}
		}
		if (this.isHero)
		{
			// Every hero in the first four slots counts, this actor included, because this loop
			// has no != this check.
			for (int i = 0; i < 4; i++)
			{
				if (motherBrain.actorList.Length > i && motherBrain.actorList[i] != null && motherBrain.actorList[i].isHero && motherBrain.actorList[i].auras[8].stacks > 0)
				{
					critChance += motherBrain.actorList[i].auras[8].magnitude;
				}
			}
			if (heroType == heroID.Odette && myTalents[5] && currentAction == 6)
			{
				critChance += 10f;
			}
			if (heroType == heroID.Roman && myTalents[4] && theTarget.auras[13].stacks > 0)
			{
				critChance += 25f;
			}
			if (heroType == heroID.Samuel && myTalents[19] && currentAction == 5)
			{
				critChance += 30f;
			}
			// Both halves differ only in the action number, so November's talent 2 adds 200 on
			// action 7 or 8 against a target with aura 45.
			if ((heroType == heroID.November && myTalents[2] && currentAction == 7 && theTarget.auras[45].stacks > 0) || (heroType == heroID.November && myTalents[2] && currentAction == 8 && theTarget.auras[45].stacks > 0))
			{
				critChance += 200f;
			}
			if (heroType == heroID.Cyrus && currentAction == 6)
			{
				critChance += 20f;
				if (myTalents[3])
				{
					critChance += 10f;
				}
			}
		}
		float roll = UnityEngine.Random.Range(0f, 100f);
		// A chance of 100 or more always crits. The > 0 check stops a zero chance from critting on
		// a roll of exactly 0.
		if (critChance > 0f && roll <= critChance)
		{
			return true;
		}
		// This runs only on a non-crit. On the owning client, it sets Cyrus's action 6 recharge to
		// half of cooldown.x, so callers get this side effect from a crit roll.
		if (heroType == heroID.Cyrus && currentAction == 6 && controllable && myTalents[4])
		{
			actionList.actionList[6].recharge = actionList.actionList[6].cooldown.x * 0.5f;
		}
		return false;
	}

	/// <summary>
	/// Order: power (plus aura 32) times multiplier, then crit, then skill scaling, then armor,
	/// then the clamped multiplier, difficulty scaling, a floor of 1 and the aura 48 zeroing.
	/// Example: power 20 × 1.5 = 30. A crit with critPower 0.5 gives 60. Armor 10 gives 50. Target
	/// aura 0 with 2 stacks × 0.1 gives a multiplier of 1.2, so 60. An AI attacker at difficulty 2
	/// gives 75.
	/// </summary>
	private float calculateWeaponDamage(float multiplier, Actor theTarget, bool critRoll, bool ignoreArmor, bool skill)
	{
		float weaponPower = stats.weaponPower;
		if (auras[32].stacks > 0)
		{
			weaponPower += auras[32].magnitude;
		}
		float damage = weaponPower * multiplier;
		if (critRoll)
		{
			damage *= 1.5f + stats.critPower;
		}
		if (skill)
		{
			float abilityMultiplier = 1f + stats.abilityPower;
			if (auras[34].stacks > 0)
			{
				abilityMultiplier += auras[34].magnitude;
			}
			if (auras[36].stacks > 0)
			{
				abilityMultiplier += auras[36].magnitude;
			}
			if (auras[58].stacks > 0)
			{
				abilityMultiplier += auras[58].magnitude;
			}
			damage *= abilityMultiplier;
		}
		float damageMultiplier = 1f;
		if (theTarget)
		{
			if (!ignoreArmor)
			{
				// Armor is subtracted before the multiplier is applied, so damage can go negative
				// here. The floor of 1 later catches that.
				damage -= theTarget.stats.armor;
				if (theTarget.auras[33].stacks > 0)
				{
					damage -= theTarget.auras[33].magnitude;
				}
			}
			if (theTarget.auras[0].stacks > 0)
			{
				// Aura 0 on the target and aura 1 on the attacker scale with stack count. Every
				// other aura here adds or subtracts its magnitude once.
				damageMultiplier += theTarget.auras[0].stacks * theTarget.auras[0].magnitude;
			}
			if (theTarget.auras[11].stacks > 0)
			{
				damageMultiplier += theTarget.auras[11].magnitude;
			}
			if (theTarget.auras[14].stacks > 0)
			{
				damageMultiplier += theTarget.auras[14].magnitude;
			}
			if (theTarget.auras[16].stacks > 0 && skill)
			{
				damageMultiplier += theTarget.auras[16].magnitude;
			}
			if (theTarget.auras[62].stacks > 0)
			{
				damageMultiplier += theTarget.auras[62].magnitude;
			}
			if (theTarget.auras[21].stacks > 0 && skill)
			{
				damageMultiplier += theTarget.auras[21].magnitude;
			}
			if (theTarget.auras[2].stacks > 0)
			{
				damageMultiplier -= theTarget.auras[2].magnitude;
			}
			if (theTarget.auras[4].stacks > 0)
			{
				damageMultiplier -= theTarget.auras[4].magnitude;
			}
			if (theTarget.auras[56].stacks > 0)
			{
				damageMultiplier -= theTarget.auras[56].magnitude;
			}
			if (heroType == heroID.Roman && !skill && theTarget.auras[13].stacks > 0 && myTalents[17])
			{
				damageMultiplier += 0.4f;
			}
			if (heroType == heroID.Odette && myTalents[18] && theTarget.isCCd)
			{
				damageMultiplier += 0.3f;
			}
		}
		if (auras[43].stacks > 0 && !skill)
		{
			damageMultiplier += 0.25f;
		}
		if (auras[1].stacks > 0)
		{
			damageMultiplier -= auras[1].stacks * auras[1].magnitude;
		}
		if (auras[50].stacks > 0)
		{
			damageMultiplier -= auras[50].magnitude;
		}
		if (auras[55].stacks > 0)
		{
			damageMultiplier -= auras[55].magnitude;
		}
		if (auras[27].stacks > 0)
		{
			damageMultiplier -= auras[27].magnitude;
		}
		if (auras[38].stacks > 0)
		{
			damageMultiplier += auras[38].magnitude;
		}
		if (auras[63].stacks > 0)
		{
			damageMultiplier += auras[63].magnitude;
		}
		if (auras[67].stacks > 0)
		{
			damageMultiplier += 0.25f;
		}
		// The floor of 0.05 keeps stacked reductions from zeroing or inverting damage.
		if ((double)damageMultiplier < 0.05)
		{
			damageMultiplier = 0.05f;
		}
		damage *= damageMultiplier;
		// Scaling applies only when this attacker is AI. A difficulty of 0, or any value outside
		// -3 to 3, leaves damage unchanged.
		if (AI && DB.difficulty == -1)
		{
			damage *= 0.9f;
		}
		else if (AI && DB.difficulty == -2)
		{
			damage *= 0.75f;
		}
		else if (AI && DB.difficulty == -3)
		{
			damage *= 0.5f;
		}
		else if (AI && DB.difficulty == 1)
		{
			damage *= 1.1f;
		}
		else if (AI && DB.difficulty == 2)
		{
			damage *= 1.25f;
		}
		else if (AI && DB.difficulty == 3)
		{
			damage *= 1.5f;
		}
		if (damage < 1f)
		{
			damage = 1f;
		}
		// Even after the floor of 1, a target with time left on aura 48 takes exactly 0.
		if (theTarget && theTarget.auras[48].duration > 0f)
		{
			damage = 0f;
		}
		return damage;
	}

	/// <summary>
	/// A multiplier of -1 means the base is stats.regen, not weapon power. Crit scales as in
	/// damage, but skill scaling uses abilityPower alone, with no auras. Example: power 20 × 0.5 =
	/// 10, and a target with bonusHealing 0.2 gives 12.
	/// </summary>
	private float calculateHealPower(float multiplier, Actor theTarget, bool critRoll, bool skill)
	{
		float healing = 0f;
		if (multiplier == -1f)
		{
			healing = stats.regen;
		}
		else
		{
			healing = stats.weaponPower * multiplier;
		}
		if (critRoll)
		{
			healing *= 1.5f + stats.critPower;
		}
		if (skill)
		{
			healing *= 1f + stats.abilityPower;
		}
		float healMultiplier = 1f;
		if (theTarget)
		{
			healMultiplier += theTarget.stats.bonusHealing;
			if (theTarget.auras[29].stacks > 0)
			{
				healMultiplier -= theTarget.auras[29].magnitude;
			}
		}
		if (auras[3].stacks > 0)
		{
			healMultiplier += auras[3].magnitude;
		}
		// The same 0.05 floor and minimum of 1 as for damage apply.
		if ((double)healMultiplier < 0.05)
		{
			healMultiplier = 0.05f;
		}
		healing *= healMultiplier;
		if (healing < 1f)
		{
			healing = 1f;
		}
		return healing;
	}

	/// <summary>
	/// Builds a type "0" record with six more fields: target view ID, amount, push x, push z, crit
	/// flag and drain. The invariant culture keeps '.' as the decimal point, matching the
	/// float.Parse calls in harmActors. The push y value is dropped and rebuilt as 0 on receipt.
	/// Callers prefix the attacker's view ID.
	/// </summary>
	private string prepareHarmString(int whichActor, float howMuch, Vector3 pushVector, bool critRoll, float lifeDrain)
	{
		string critField = "0";
		if (critRoll)
		{
			critField = "1";
		}
		return "0|" + whichActor.ToString() + "|" + howMuch.ToString(CultureInfo.InvariantCulture) + "|" + pushVector.x.ToString(CultureInfo.InvariantCulture) + "|" + pushVector.z.ToString(CultureInfo.InvariantCulture) + "|" + critField + "|" + lifeDrain.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Builds a type "2" record of four fields, matching the i += 4 step in harmActors.
	/// </summary>
	private string prepareHealString(int whichActor, float howMuch, bool critRoll)
	{
		string critField = "0";
		if (critRoll)
		{
			critField = "1";
		}
		return "2|" + whichActor.ToString() + "|" + howMuch.ToString(CultureInfo.InvariantCulture) + "|" + critField;
	}

	/// <summary>
	/// Runs deflect on every actor whose view ID matches. From takeDamage, whichActor is the one
	/// who struck, and attacker is the actor whose counterattack was deflected.
	/// </summary>
	[PunRPC]
	private void deflectCommand(int whichActor, float whichFacing, int attacker)
	{
		for (int i = 0; i < motherBrain.actorList.Length; i++)
		{
			if (motherBrain.actorList[i] != null && motherBrain.actorList[i].photonView.viewID == whichActor)
			{
				motherBrain.actorList[i].deflect(whichFacing, attacker);
			}
		}
	}

	/// <summary>
	/// Flashes lighter, shows the health bar's deflect and plays the next pooled deflect effect. On
	/// the owning client, aura 52 may then launch a counterattack, and Natsuko's talent 0 heals.
	/// </summary>
	private void deflect(float whichFacing, int attacker)
	{
		this.colorSpeed = 1.5f;
		this.actualColor = targetColor + new Color(0.15f, 0.15f, 0.15f);
		this.myHealthBar.deflect();
		motherBrain.deflectEffects[motherBrain.nextDeflectEffect].Play(this.myTransform.position, myTransform, whichFacing);
		// The effect pool is used round-robin: with four effects, index 3 wraps to 0.
		motherBrain.nextDeflectEffect++;
		if (motherBrain.nextDeflectEffect >= motherBrain.deflectEffects.Length)
		{
			motherBrain.nextDeflectEffect = 0;
		}
		// Counters require the owner, aura 52, an expired counterCooldown and no special action in
		// progress. The cooldown of 0.2 then blocks repeats.
		if (this.controllable && this.auras[52].stacks > 0 && this.counterCooldown <= 0f && this.myState != ActorState.specialAction)
		{
			for (int i = 0; i < motherBrain.actorList.Length; i++)
			{
				if (motherBrain.actorList[i] != null && motherBrain.actorList[i].photonView.viewID == attacker && Vector3.Distance(this.myTransform.position, motherBrain.actorList[i].myTransform.position) <= 4.0 * this.considerMeleeSize(motherBrain.actorList[i]))
				{
					this.cachedTarget = this.myTarget;
					// Makes sure swingTimer is at least 0.35 before the counter action starts.
					if (this.swingTimer < 0.35f)
					{
						this.swingTimer = 0.35f;
					}
					// The integer form of Random.Range excludes the upper bound, so the action is
					// 1 or 2.
					base.photonView.RPC("startActionWithRandomTarget", PhotonTargets.All, new object[]
					{
						UnityEngine.Random.Range(1, 3),
						attacker
					});
					this.counterCooldown = 0.2f;
				}
			}
		}
		if (this.controllable && this.heroType == heroID.Natsuko && myTalents[0])
		{
			float healing = calculateHealPower(0.5f, this, false, false);
			string healString = this.prepareHealString(this.photonView.viewID, healing, false);
			// Prefixes this actor's own ID so the string matches harmActors' layout. This actor
			// then counts as both attacker and target.
			healString = this.photonView.viewID.ToString() + "|" + healString;
			base.photonView.RPC("harmActors", PhotonTargets.All, new object[]
			{
				healString
			});
		}
	}

	/// <summary>
	/// The first field is the taunter's view ID, and each remaining field is a target view ID that
	/// gets beTaunted.
	/// </summary>
	[PunRPC]
	private void tauntActors(string harmString)
	{
		string[] fields = harmString.Split("|"[0]);
		int taunterID = int.Parse(fields[0]);
		for (int i = 1; i < fields.Length; i++)
		{
			int targetID = int.Parse(fields[i]);
			for (int j = 0; j < motherBrain.actorList.Length; j++)
			{
				if (motherBrain.actorList[j] != null && motherBrain.actorList[j].photonView.viewID == targetID)
				{
					motherBrain.actorList[j].beTaunted(taunterID);
				}
			}
		}
	}

	/// <summary>
	/// Reads x,z pairs into randomPoints in order and leaves y untouched. Example: "1.5|2|3|4" sets
	/// the x and z of points 0 and 1 to (1.5, 2) and (3, 4). The index is reset afterwards so
	/// consumers start from the first point.
	/// </summary>
	[PunRPC]
	private void learnRandomPoints(string theString)
	{
		currentRandomPoint = 0;
		string[] coordinates = theString.Split("|"[0]);
		for (int i = 0; i < coordinates.Length; i += 2)
		{
			randomPoints[currentRandomPoint].x = float.Parse(coordinates[i], CultureInfo.InvariantCulture);
			randomPoints[currentRandomPoint].z = float.Parse(coordinates[i + 1], CultureInfo.InvariantCulture);
			currentRandomPoint++;
		}
		currentRandomPoint = 0;
	}

	/// <summary>
	/// The attacker ID comes first, followed by records: "0" damage (7 fields), "1" aura (5) and
	/// "2" heal (4). Example: "12|0|34|25.5|1|0|0|5|2|12|10|1" hits actor 34 for 25.5 with push
	/// (1,0,0) and no crit, drains 5, then heals actor 12 for 10 as a crit.
	/// </summary>
	[PunRPC]
	private void harmActors(string harmString)
	{
		string[] fields = harmString.Split("|"[0]);
		int attackerID = int.Parse(fields[0]);
		int i = 1;
		while (i < fields.Length)
		{
			if (fields[i] == "0")
			{
				int targetID = int.Parse(fields[i + 1]);
				float damage = float.Parse(fields[i + 2], CultureInfo.InvariantCulture);
				Vector3 pushVector = new Vector3(float.Parse(fields[i + 3], CultureInfo.InvariantCulture), 0f, float.Parse(fields[i + 4], CultureInfo.InvariantCulture));
				bool critRoll = false;
				if (fields[i + 5] == "1")
				{
					critRoll = true;
				}
				float lifeDrain = float.Parse(fields[i + 6], CultureInfo.InvariantCulture);
				for (int j = 0; j < motherBrain.actorList.Length; j++)
				{
					if (motherBrain.actorList[j] != null && motherBrain.actorList[j].photonView.viewID == targetID)
					{
						motherBrain.actorList[j].takeDamage(damage, pushVector, critRoll, attackerID, false);
						// When the target has more than one health link, each linked actor also
						// takes the full damage. They get zero push and split = true, which skips
						// the flash and retargeting.
						if (motherBrain.actorList[j].healthLinks.Length > 1)
						{
							for (int k = 0; k < motherBrain.actorList[j].healthLinks.Length; k++)
							{
								if (motherBrain.actorList[j].healthLinks[k].whichActor != null)
								{
									motherBrain.actorList[j].healthLinks[k].whichActor.takeDamage(damage, new Vector3(0f, 0f, 0f), critRoll, attackerID, true);
								}
							}
						}
					}
				}
				// Drain heals this actor, the one whose photonView received the RPC, and not the
				// actor named by attackerID. Callers here send on their own view, so the two
				// match. bonusHealing boosts the amount, and noGlow suppresses the green flash.
				if (lifeDrain > 0f)
				{
					this.heal(lifeDrain * (1f + this.stats.bonusHealing), false, true);
				}
				i += 7;
			}
			else if (fields[i] == "1")
			{
				int targetID = int.Parse(fields[i + 1]);
				int whichAura = int.Parse(fields[i + 2]);
				float auraMagnitude = float.Parse(fields[i + 3], CultureInfo.InvariantCulture);
				float auraDuration = float.Parse(fields[i + 4], CultureInfo.InvariantCulture);
				for (int j = 0; j < motherBrain.actorList.Length; j++)
				{
					if (motherBrain.actorList[j] != null && motherBrain.actorList[j].photonView.viewID == targetID)
					{
						motherBrain.actorList[j].gainAura(whichAura, auraMagnitude, auraDuration, attackerID);
					}
				}
				i += 5;
			}
			else if (fields[i] == "2")
			{
				int targetID = int.Parse(fields[i + 1]);
				float healing = float.Parse(fields[i + 2], CultureInfo.InvariantCulture);
				bool critRoll = false;
				if (fields[i + 3] == "1")
				{
					critRoll = true;
				}
				for (int l = 0; l < motherBrain.actorList.Length; l++)
				{
					if (motherBrain.actorList[l] != null && motherBrain.actorList[l].photonView.viewID == targetID)
					{
						motherBrain.actorList[l].heal(healing, critRoll, false);
					}
				}
				i += 4;
			}
		}
	}

	/// <summary>
	/// Both magnitude and duration at 0 means removal: stacks drop to 0. Otherwise stacks rise by
	/// one up to DB's maxStacks. Duration and magnitude are overwritten in either case.
	/// </summary>
	public void gainAura(int whichAura, float auraMagnitude, float auraDuration, int whoHitMe)
	{
		// For an actor with immuneToCC, the durations of auras 48 and 50 are replaced with fixed
		// values.
		if (whichAura == 48 && this.immuneToCC)
		{
			auraDuration = 0.15f;
		}
		if (whichAura == 50 && this.immuneToCC)
		{
			auraDuration = 8.15f;
		}
		this.auras[whichAura].duration = auraDuration;
		bool cleared = false;
		if (auraMagnitude == 0f && auraDuration == 0f)
		{
			this.auras[whichAura].stacks = 0;
			cleared = true;
			// Removing aura 48 clamps an active aura 50 down to 8 seconds.
			if (whichAura == 48 && this.auras[50].stacks > 0 && this.auras[50].duration > 8f)
			{
				this.auras[50].duration = 8f;
			}
		}
		else if (this.auras[whichAura].stacks < DB.auras.auras[whichAura].maxStacks)
		{
			auras[whichAura].stacks++;
		}
		this.auras[whichAura].magnitude = auraMagnitude;
		if (DB.auras.auras[whichAura].colorMode == ColorMode.singleFlash && !cleared)
		{
			this.actualColor = this.targetColor + DB.auras.auras[whichAura].color;
		}
		// Auras 19 and 25 stop the owner's movement by pinning targetLocation to the current
		// position.
		if (whichAura == 19 || whichAura == 25)
		{
			if (controllable)
			{
				targetLocation = myTransform.position;
			}
		}
		// AI retargeting is skipped for dead, untauntable or aura 65 actors and on non-owning
		// clients.
		if (this.controllable && this.AI && this.tauntable && this.health > 0f && this.auras[65].stacks <= 0)
		{
			for (int i = 0; i < motherBrain.actorList.Length; i++)
			{
				if (motherBrain.actorList[i] != null && motherBrain.actorList[i].photonView.viewID == whoHitMe)
				{
					// Threat is armor × threatModifier. The hitter is queued only if it outranks
					// the current target and any already-queued actor. Example: current target 10
					// × 1 = 10 versus hitter 5 × 3 = 15 queues the hitter.
					if (this.myTarget == null || (this.myTarget != null && this.myTarget != motherBrain.actorList[i] && this.myTarget.stats.armor * this.myTarget.threatModifier < motherBrain.actorList[i].stats.armor * motherBrain.actorList[i].threatModifier))
					{
						if (this.queuedTarget == null)
						{
							this.queuedTarget = motherBrain.actorList[i];
						}
						else if (this.queuedTarget != null && this.queuedTarget.stats.armor * this.queuedTarget.threatModifier < motherBrain.actorList[i].stats.armor * motherBrain.actorList[i].threatModifier)
						{
							this.queuedTarget = motherBrain.actorList[i];
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Flashes a taunt tint. Under the same guards as gainAura, it queues the taunter
	/// unconditionally, with no threat comparison.
	/// </summary>
	public void beTaunted(int whoHitMe)
	{
		this.colorSpeed = 1.2f;
		this.actualColor = targetColor + new Color(0.4f, 0.1f, 0.3f);
		if (controllable && AI && tauntable && health > 0f && auras[65].stacks <= 0)
		{
			for (int i = 0; i < motherBrain.actorList.Length; i++)
			{
				if (motherBrain.actorList[i] != null && motherBrain.actorList[i].photonView.viewID == whoHitMe)
				{
					queuedTarget = motherBrain.actorList[i];
				}
			}
		}
	}

	public void takeDamage(float howMuch, Vector3 pushVector, bool critRoll, int whoHitMe, bool split)
	{
		// While aura 48 has time left, each hit removes 1.5 seconds from it and from aura 50. When
		// aura 48 reaches zero, its stacks are cleared.
		if (this.auras[48].duration > 0f)
		{
			this.auras[48].duration -= 1.5f;
			if (this.auras[48].duration <= 0f)
			{
				this.auras[48].duration = 0f;
				this.auras[48].stacks = 0;
			}
			if (this.auras[50].duration > 0f)
			{
				this.auras[50].duration -= 1.5f;
			}
		}
		if (!split && howMuch != 0f)
		{
			this.colorSpeed = 1.5f;
			this.actualColor = targetColor + new Color(0.32f, 0.22f, 0f);
		}
		// Health is not reduced for a hero in tutorial mode at 30 or below, or for a hero during
		// the ending sequence.
		if (!(DB.tutorialMode && this.isHero && this.health <= 30f) && !(this.endingSequence && this.isHero))
		{
			this.health -= howMuch;
		}
		// A dead actor slides with four times the push. A push with sqrMagnitude under 20 (length
		// about 4.47) only wiggles, so the counter push of length 4 (16) wiggles. Larger pushes
		// slide.
		if (this.health <= 0f)
		{
			this.slideVector += pushVector * 4f;
		}
		else if (pushVector.sqrMagnitude < 20f)
		{
			this.wiggleVector += pushVector;
		}
		else
		{
			this.slideVector += pushVector;
		}
		// A zero-damage hit shows the health bar's deflect instead of damage.
		if (howMuch != 0f)
		{
			this.myHealthBar.takeDamage(critRoll);
		}
		else
		{
			this.myHealthBar.deflect();
		}
		// Split and zero hits never cause retargeting. The threat rule matches gainAura.
		if (this.controllable && this.AI && this.tauntable && this.health > 0f && this.auras[65].stacks <= 0 && !split && howMuch != 0f)
		{
			for (int i = 0; i < motherBrain.actorList.Length; i++)
			{
				if (motherBrain.actorList[i] != null && motherBrain.actorList[i].photonView.viewID == whoHitMe)
				{
					if (this.myTarget == null || (this.myTarget != null && this.myTarget != motherBrain.actorList[i] && this.myTarget.stats.armor * this.myTarget.threatModifier < motherBrain.actorList[i].stats.armor * motherBrain.actorList[i].threatModifier))
					{
						if (this.queuedTarget == null)
						{
							this.queuedTarget = motherBrain.actorList[i];
						}
						else if (this.queuedTarget != null && this.queuedTarget.stats.armor * this.queuedTarget.threatModifier < motherBrain.actorList[i].stats.armor * motherBrain.actorList[i].threatModifier)
						{
							this.queuedTarget = motherBrain.actorList[i];
						}
					}
				}
			}
		}
		// On the owning client, aura 10 answers a hitter within 4 × considerMeleeSize. After a
		// deflection roll, it either sends deflectCommand or counterattacks with aura 10's
		// magnitude as the damage multiplier.
		if (this.controllable && this.auras[10].stacks > 0)
		{
			Actor attacker = null;
			for (int j = 0; j < motherBrain.actorList.Length; j++)
			{
				if (motherBrain.actorList[j] != null && motherBrain.actorList[j].photonView.viewID == whoHitMe)
				{
					attacker = motherBrain.actorList[j];
				}
			}
			if (attacker != null && Vector3.Distance(this.myTransform.position, attacker.myTransform.position) <= 4f * this.considerMeleeSize(attacker))
			{
				float deflectChance = this.calculateDeflection(attacker);
				if (deflectChance > 0f && UnityEngine.Random.Range(0f, 100f) < deflectChance)
				{
					// Facing is -1 when the attacker stands at or right of this actor.
					float facing = 1f;
					if (attacker.myTransform.position.x >= this.myTransform.position.x)
					{
						facing = -1f;
					}
					base.photonView.RPC("deflectCommand", PhotonTargets.All, new object[]
					{
						attacker.photonView.viewID,
						facing,
						this.photonView.viewID
					});
				}
				else
				{
					bool counterCrit = this.calculateCrit(attacker);
					float counterDamage = this.calculateWeaponDamage(this.auras[10].magnitude, attacker, counterCrit, false, false);
					float lifeDrain = this.calculateLifedrain(counterDamage, attacker);
					Vector3 counterPush = (attacker.myTransform.position - this.myTransform.position).normalized * 4f;
					string harmString = this.prepareHarmString(attacker.photonView.viewID, counterDamage, counterPush, counterCrit, lifeDrain);
					harmString = this.photonView.viewID.ToString() + "|" + harmString;
					base.photonView.RPC("harmActors", PhotonTargets.All, new object[]
					{
						harmString
					});
				}
			}
		}
		// The integer range 0 to 100 is inclusive of 0 and exclusive of 101. Values up to 20 pass,
		// a 21 in 101 chance.
		if (this.controllable && this.heroType == heroID.Odette && this.myTalents[17] && UnityEngine.Random.Range(0, 101) <= 20)
		{
			this.actionList.actionList[this.specials[0]].charges = this.actionList.actionList[this.specials[0]].maxCharges - 1;
			this.actionList.actionList[this.specials[0]].recharge = 10000f;
		}
	}

	/// <summary>
	/// The heal is ignored when dead or while aura 68 has stacks. Health is capped at maxHealth,
	/// and the health bar still shows the heal when health was already full.
	/// </summary>
	public void heal(float howMuch, bool critRoll, bool noGlow)
	{
		if (this.health > 0f && this.auras[68].stacks == 0)
		{
			this.colorSpeed = 1.5f;
			if (!noGlow)
			{
				this.actualColor = targetColor + new Color(0f, 0.24f, 0f);
			}
			this.health += howMuch;
			if (this.health > this.stats.maxHealth)
			{
				this.health = this.stats.maxHealth;
			}
			this.myHealthBar.heal(critRoll);
		}
	}

	/// <summary>
	/// Recomputes the melee slot at most every 0.2 seconds. It must be called every frame for the
	/// timer to count down.
	/// </summary>
	private void reexamineMeleeOffset()
	{
		if (this.offsetCheckTimer <= 0f)
		{
			this.offsetCheckTimer = 0.2f;
			this.meleeOffset = this.findBestMeleePosition(this.myTarget, false);
		}
		else
		{
			this.offsetCheckTimer -= Time.deltaTime;
		}
	}

	private void shadowAnimation()
	{
		// During autoAction with a special shadow, the shadow's x follows myShadowSpecial, shifted
		// by shadowOffsetSpecial on a side set by facing. y is 0 and z comes from the wiggleRoot
		// position.
		if (this.myShadowSpecial && this.myState == ActorState.autoAction)
		{
			this.myShadow.position = this.wiggleRoot.position + this.shadowOffset;
			if (this.myTransform.localScale.x < 0f)
			{
				this.myShadow.position = new Vector3(this.myShadowSpecial.position.x + this.shadowOffset.x + this.shadowOffsetSpecial, 0f, this.myShadow.position.z);
			}
			else
			{
				this.myShadow.position = new Vector3(this.myShadowSpecial.position.x + this.shadowOffset.x - this.shadowOffsetSpecial, 0f, this.myShadow.position.z);
			}
		}
		else
		{
			this.myShadow.position = this.wiggleRoot.position + this.shadowOffset;
		}
		// Fades the shadow in at 0.8 alpha per second up to defaultShadowAlpha, unless shadowFade
		// is set. The color is forced to white.
		if (this.myShadowRend && this.myShadowRend.color.a < this.defaultShadowAlpha && !this.shadowFade)
		{
			float alpha = this.myShadowRend.color.a;
			alpha += Time.deltaTime * 0.8f;
			if (alpha > this.defaultShadowAlpha)
			{
				alpha = this.defaultShadowAlpha;
			}
			this.myShadowRend.color = new Color(1f, 1f, 1f, alpha);
		}
	}

	public void animate(int newSpriteGroup, string startingClip)
	{
		// Returns early when both the current and the new group are in slots 0 to 1 and those
		// slots hold the same object, so the group is not disabled and re-enabled.
		if (this.activeSpriteGroup >= 0 && this.activeSpriteGroup <= 1 && newSpriteGroup <= 1 && this.mySpriteGroups.Length >= 2 && this.mySpriteGroups[0] == this.mySpriteGroups[1])
		{
			return;
		}
		this.mySpriteGroups[this.activeSpriteGroup].setStatus(false, string.Empty);
		this.mySpriteGroups[newSpriteGroup].setStatus(true, startingClip);
		this.activeSpriteGroup = newSpriteGroup;
		this.mySpriteGroups[this.activeSpriteGroup].assumeColor(this.actualColor);
	}

	/// <summary>
	/// Counts down a random 1.3 to 4.5 second interval, then plays "close" from the start on
	/// animator layer 1.
	/// </summary>
	private void blink()
	{
		if (this.mySpriteGroups[this.activeSpriteGroup].canBlink)
		{
			this.blinkCounter -= Time.deltaTime;
			if (this.blinkCounter <= 0f)
			{
				this.blinkCounter = UnityEngine.Random.Range(1.3f, 4.5f);
				this.mySpriteGroups[this.activeSpriteGroup].myAnimator.Play("close", 1, 0f);
			}
		}
	}

	/// <summary>
	/// Brightens by 0.22 and eases back at 0.8 per second, slower than hit flashes.
	/// </summary>
	public void flash()
	{
		this.actualColor = this.targetColor + new Color(0.22f, 0.22f, 0.22f);
		this.colorSpeed = 0.8f;
	}

	private void animateColor()
	{
		// Only the first sprite's color is compared before pushing actualColor to the whole group.
		if (this.mySpriteGroups[this.activeSpriteGroup].sprites[0].color != this.actualColor)
		{
			this.mySpriteGroups[this.activeSpriteGroup].assumeColor(this.actualColor);
		}
		float red = this.actualColor.r;
		float green = this.actualColor.g;
		float blue = this.actualColor.b;
		// Each RGB channel moves toward targetColor by deltaTime × colorSpeed without
		// overshooting. Example: r 0.5, target 1, speed 1.5 and a 0.1 second frame give 0.65.
		// Alpha is left unchanged.
		if (red < this.targetColor.r)
		{
			red += Time.deltaTime * this.colorSpeed;
			if (red > this.targetColor.r)
			{
				red = this.targetColor.r;
			}
		}
		else if (red > this.targetColor.r)
		{
			red -= Time.deltaTime * this.colorSpeed;
			if (red < this.targetColor.r)
			{
				red = this.targetColor.r;
			}
		}
		if (green < this.targetColor.g)
		{
			green += Time.deltaTime * this.colorSpeed;
			if (green > this.targetColor.g)
			{
				green = this.targetColor.g;
			}
		}
		else if (green > this.targetColor.g)
		{
			green -= Time.deltaTime * this.colorSpeed;
			if (green < this.targetColor.g)
			{
				green = this.targetColor.g;
			}
		}
		if (blue < this.targetColor.b)
		{
			blue += Time.deltaTime * this.colorSpeed;
			if (blue > this.targetColor.b)
			{
				blue = this.targetColor.b;
			}
		}
		else if (blue > this.targetColor.b)
		{
			blue -= Time.deltaTime * this.colorSpeed;
			if (blue < this.targetColor.b)
			{
				blue = this.targetColor.b;
			}
		}
		this.actualColor.r = red;
		this.actualColor.g = green;
		this.actualColor.b = blue;
		// The silhouette fades at 3 per second, so it takes about a third of a second from full
		// alpha. It is destroyed once its fade reaches 0 or below.
		if (this.silhouetteSpriteGroup != null)
		{
			this.silhouetteFade -= Time.deltaTime * 3f;
			this.silhouetteSpriteGroup.assumeColor(new Color(1f, 1f, 1f, this.silhouetteFade));
			if (this.silhouetteFade <= 0f)
			{
				UnityEngine.Object.Destroy(this.silhouetteSpriteGroup.gameObject);
			}
		}
	}

	/// <summary>
	/// Broadcasts to every client, the sender included, so all apply the move through the RPC.
	/// </summary>
	public void moveCommand(Vector3 newTargetLocation)
	{
		base.photonView.RPC("moveCommandRPC", PhotonTargets.All, new object[]
		{
			newTargetLocation
		});
	}

	[PunRPC]
	private void moveCommandRPC(Vector3 newTargetLocation)
	{
		// From idle or autoAction, the actor switches to idle and heads for the location, which is
		// clamped outside the ending sequence. Melee actors drop their target. During
		// specialAction the move is queued. Other states ignore it.
		if (this.myState == ActorState.autoAction || this.myState == ActorState.idle)
		{
			this.myState = ActorState.idle;
			this.targetLocation = newTargetLocation;
			if (!this.endingSequence)
			{
				this.clampTargetLocation();
			}
			if (this.melee)
			{
				this.myTarget = null;
			}
		}
		else if (myState == ActorState.specialAction)
		{
			queuedMoveCommand = newTargetLocation;
		}
	}

	/// <summary>
	/// Melee actors compute their slot on the sender, so every client receives the same
	/// meleeOffset. During a special action the target is only queued locally, with no RPC.
	/// </summary>
	public void targetCommand(Actor newTarget)
	{
		if (myState != ActorState.specialAction)
		{
			Vector3 preferredPosition = Vector3.zero;
			if (melee)
			{
				preferredPosition = findBestMeleePosition(newTarget, false);
			}
			base.photonView.RPC("targetCommandRPC", PhotonTargets.All, new object[]
			{
				newTarget.photonView.viewID,
				preferredPosition
			});
		}
		else
		{
			queuedTarget = newTarget;
		}
	}

	[PunRPC]
	private void targetCommandRPC(int actorID, Vector3 preferredPosition)
	{
		// Takes the first actor whose view ID matches. Setting i to Length ends the loop, and an
		// unknown ID leaves the target null.
		Actor previousTarget = this.myTarget;
		this.myTarget = null;
		for (int i = 0; i < motherBrain.actorList.Length; i++)
		{
			if (motherBrain.actorList[i] != null && motherBrain.actorList[i].photonView.viewID == actorID)
			{
				this.myTarget = motherBrain.actorList[i];
				i = motherBrain.actorList.Length;
			}
		}
		if (melee)
		{
			meleeOffset = preferredPosition;
		}
		else
		{
			// A ranged actor stops where it stands.
			targetLocation = myTransform.position;
		}
		// autoAction is left only when the target actually changed.
		if (myState == ActorState.autoAction && previousTarget != this.myTarget)
		{
			myState = ActorState.idle;
		}
	}

	/// <summary>
	/// The writer sends four vectors, and the reader must take them in the same order. Each side
	/// checks its own suppressPositionSync. The received position goes to syncPosition and is not
	/// applied directly, and timeSinceStateSync is reset for extrapolation.
	/// </summary>
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			if (this.suppressPositionSync <= 0f)
			{
				stream.SendNext(this.myTransform.position);
				stream.SendNext(this.currentVector);
				stream.SendNext(this.meleeOffset);
				stream.SendNext(this.targetLocation);
			}
		}
		else if (this.suppressPositionSync <= 0f)
		{
			this.syncPosition = (Vector3)stream.ReceiveNext();
			this.syncVector = (Vector3)stream.ReceiveNext();
			this.meleeOffset = (Vector3)stream.ReceiveNext();
			this.targetLocation = (Vector3)stream.ReceiveNext();
			this.timeSinceStateSync = 0f;
		}
	}

	/// <summary>
	/// Extrapolates the received position by syncVector over timeSinceStateSync, then lerps toward
	/// it with a factor of deltaTime × 10. At 60 fps, that closes about a sixth of the gap each
	/// frame.
	/// </summary>
	private void positionCorrection()
	{
		if (this.inUse && !this.dead)
		{
			Vector3 predictedPosition = this.syncPosition + this.syncVector * this.timeSinceStateSync;
			this.myTransform.position = Vector3.Lerp(this.myTransform.position, predictedPosition, Time.deltaTime * 10f);
		}
	}
}
