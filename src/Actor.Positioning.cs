/*
 * Part of the Actor class that places an actor around its melee target, runs its auras each frame,
 * resets a pooled actor when it spawns, and handles passive regeneration. findBestMeleePosition
 * reads every actor in motherBrain.actorList to see who else fights the same target and on which
 * side. It returns an offset whose x sign marks the side of the target. auraDecay walks this
 * actor's aura array in step with DB.auras.auras, where the same index names the same aura in
 * both, and drives health and tint from it. Regeneration healing goes out as an RPC to all clients
 * instead of changing health locally.
 */
using UnityEngine;

public partial class Actor : Photon.MonoBehaviour {


	[System.Serializable]
	public class StatusAnimation {
		public string whichStatusEffect;
		public int spriteGroup;
		public string clip;
		public float duration;
	}

	/// <summary>
	/// whichActor takes the same DoT damage this actor takes in auraDecay, but only when more than
	/// one link is listed.
	/// </summary>
	[System.Serializable]
	public class HealthLinkDef {
		public Actor whichActor;
		public enemyID enemyType;
	}

	[System.Serializable]
	public class AuraLinkDef {
		public Actor whichActor;
		public int whichAura;
		
	}
	/// <summary>
	/// Live state of one aura on this actor: auras[q] pairs with DB.auras.auras[q], stacks above
	/// zero marks it active, duration counts down each frame, and magnitude is the per-second
	/// amount a HoT or DoT applies.
	/// </summary>
	[System.Serializable]
	public class AuraApplication {
		public float duration;
		public float magnitude;
		public int stacks;
	}
	[System.Serializable]
	public class MinionDef {
		public string minionPrefab;
		public Actor[] pool;
		public float powerRatio;
		public float healthRatio;
		public int maxMinions;
	}

	/// <summary>
	/// Returns where this actor should stand relative to theTarget. It first picks a side (x of +2
	/// or -2 with a small z nudge). It then uses either a face-to-face spot or a slot in a
	/// formation of same-side attackers ordered by z. Finally x is scaled by the larger
	/// sizeModifier. ignorePriority skips the hero side preference and the no-flanking rule.
	/// </summary>
	Vector3 findBestMeleePosition (Actor theTarget, bool ignorePriority) {
		Vector3 newLocation = Vector3.zero;
		bool preferCenter = false;
		bool behindTarget = false;
		// Behind means on the side the target faces away from: the target faces +x (positive
		// scale) and this actor is further right, or it faces -x and this actor is at or left of
		// it.
		if (((theTarget.myTransform.localScale.x > 0f) && (myTransform.position.x > theTarget.myTransform.position.x))
			|| ((theTarget.myTransform.localScale.x < 0f) && (myTransform.position.x <= theTarget.myTransform.position.x))) {
			behindTarget = true;
		}
		if ((isHero == true) || (isHeroMinion == true)) {
			
			// Heroes only consider switching sides when the target is a melee actor fighting
			// someone else, this actor is behind it, and the target has settled within 1 unit of
			// its own targetLocation.
			if ((theTarget.myTarget!=this) && (behindTarget == true) && (theTarget.melee) 
				&& (Vector3.Distance(theTarget.myTransform.position,theTarget.targetLocation) <= 1f) && (ignorePriority == false)) {
				// This reduces to: the target's own target exists and is not fighting back, or
				// alwaysPreferBack is set.
				if (((theTarget.myTarget != null) && (theTarget.myTarget.myTarget != theTarget)
					&& (alwaysPreferBack == false)) || (alwaysPreferBack == true)) {
					preferCenter = true;
				}
			}
		}
		// By default the actor takes the side it already stands on, and preferCenter flips it.
		// Example: with the target at x 0 and this actor at x 3, no preference gives (2, 0, 0.05)
		// and a preference gives (-2, 0, -0.05).
		if (((theTarget.myTransform.position.x < myTransform.position.x) && (preferCenter == false)) 
			|| ((theTarget.myTransform.position.x >= myTransform.position.x) && (preferCenter == true))) {
			newLocation = new Vector3(2.0f, 0f, 0.05f);
		}
		else if (((theTarget.myTransform.position.x >= myTransform.position.x) && (preferCenter == false))
			|| ((theTarget.myTransform.position.x < myTransform.position.x) && (preferCenter == true))) {
			newLocation = new Vector3(-2.0f, 0f, -0.05f);
		}
		bool allowFlanking = true;
		// Flanking is only restricted when the target is a melee actor already fighting this one.
		if ((theTarget.myTarget == this) && (theTarget.melee)) {
			// A hero keeps flanking only if an allied melee actor on the same target stands on the
			// same side of the target as this actor. Otherwise the face-to-face spot below is
			// used, unless ignorePriority is set.
			if ((isHero) || (isHeroMinion)) {
				allowFlanking = false;
				for (int q = 0; q < motherBrain.actorList.Length; q++) {
					if ((motherBrain.actorList[q] != null) && (motherBrain.actorList[q] != this) && (isAlly(motherBrain.actorList[q])) 
						&& (motherBrain.actorList[q].melee == true) && (motherBrain.actorList[q].myTarget == theTarget)) {
						
						if (((motherBrain.actorList[q].myTransform.position.x >= theTarget.myTransform.position.x) 
						     && (myTransform.position.x >= theTarget.myTransform.position.x))
						    || ((motherBrain.actorList[q].myTransform.position.x <= theTarget.myTransform.position.x) 
						    	&& (myTransform.position.x <= theTarget.myTransform.position.x))) {
							allowFlanking = true;
						}
					}
				}
			}
			else {
				// A non-hero loses flanking once any hostile melee actor other than the target,
				// also fighting it, stands on the same side of it as the target does.
				int foundCount = 0;
				for (int q = 0; q < motherBrain.actorList.Length; q++) {
					if ((motherBrain.actorList[q] != null) && (motherBrain.actorList[q] != theTarget) && (isAlly(motherBrain.actorList[q]) == false) 
						&& (motherBrain.actorList[q].melee == true) && (motherBrain.actorList[q].myTarget == this)) {
						
						if (((motherBrain.actorList[q].myTransform.position.x >= myTransform.position.x) && (theTarget.myTransform.position.x >= myTransform.position.x))
						    || ((motherBrain.actorList[q].myTransform.position.x <= myTransform.position.x) && (theTarget.myTransform.position.x <= myTransform.position.x))) {
							foundCount++;
						}
					}
				}
				if (foundCount >= 1) {
					allowFlanking = false;
				}
			}

		}
		// Negating the target's own offset puts this actor opposite the target's spot. This branch
		// skips the size scaling below.
		if ((allowFlanking==false) && (ignorePriority==false)) {
			newLocation = -theTarget.meleeOffset;
		}
		else {

			// groupCount starts at 1 for this actor and adds the target's other melee attackers
			// whose current meleeOffset has the same x sign. Attackers with an x of zero fall in
			// neither count.
			int groupCount = 1;
			int oppositeCount = 0;
			for (int q = 0; q < motherBrain.actorList.Length; q++) {
				if ((motherBrain.actorList[q] != null) && (motherBrain.actorList[q] != theTarget) && (motherBrain.actorList[q] != this) 
					&& (motherBrain.actorList[q].melee == true) && (motherBrain.actorList[q].myTarget == theTarget)) {
					if (((newLocation.x < 0f) && (motherBrain.actorList[q].meleeOffset.x < 0f)) || ((newLocation.x > 0f) && (motherBrain.actorList[q].meleeOffset.x > 0f))) {
						groupCount++;
					}
					else if (((newLocation.x < 0f) && (motherBrain.actorList[q].meleeOffset.x > 0f)) || ((newLocation.x > 0f) && (motherBrain.actorList[q].meleeOffset.x < 0f))) {
						oppositeCount++;
					}
				}
			}

			// With more than three on this side, switch if the other side has fewer than three or
			// at least two fewer than this side. Example: 4 here and 2 there switches, while 4 and
			// 3 stays. After a switch both counts are redone once for the new side, and no second
			// switch follows.
			if (((groupCount > 3) && (oppositeCount < 3)) || ((groupCount > 3) && (groupCount > (oppositeCount+1)))) {
				newLocation = new Vector3(-newLocation.x, newLocation.y, -newLocation.z);
				groupCount = 1;
				oppositeCount = 0;
				for (int q = 0; q < motherBrain.actorList.Length; q++) {
					if ((motherBrain.actorList[q] != null) && (motherBrain.actorList[q] != theTarget) && (motherBrain.actorList[q] != this) 
						&& (motherBrain.actorList[q].melee == true) && (motherBrain.actorList[q].myTarget == theTarget)) {
						if (((newLocation.x < 0f) && (motherBrain.actorList[q].meleeOffset.x < 0f)) || ((newLocation.x > 0f) && (motherBrain.actorList[q].meleeOffset.x > 0f))) {
							groupCount++;
						}
						else if (((newLocation.x < 0f) && (motherBrain.actorList[q].meleeOffset.x > 0f)) || ((newLocation.x > 0f) && (motherBrain.actorList[q].meleeOffset.x < 0f))) {
							oppositeCount++;
						}
					}
				}
			}

			// sameSideOpponents holds this side's attackers sorted by z, lowest first. This actor
			// is included only if its own meleeOffset already has the chosen x sign, so slots can
			// stay null when fewer actors match than groupCount.
			Actor[] sameSideOpponents = new Actor[groupCount];
			Actor[] oppositeSideOpponents = new Actor[oppositeCount];
			int sameCounter = 0;
			int oppositeCounter = 0;
			// Selection sort: each pass fills one slot with the unused candidate of lowest z. Ties
			// keep the earlier entry in actorList.
			for (;sameCounter < sameSideOpponents.Length;sameCounter++) {
				for (int q = 0; q < motherBrain.actorList.Length; q++) {
					if ((motherBrain.actorList[q] != null) && (motherBrain.actorList[q] != theTarget)  
						&& (motherBrain.actorList[q].melee == true) && (motherBrain.actorList[q].myTarget == theTarget)) {
						if (((newLocation.x < 0f) && (motherBrain.actorList[q].meleeOffset.x < 0f)) || ((newLocation.x > 0f) && (motherBrain.actorList[q].meleeOffset.x > 0f))) {
							bool alreadyUsed = false;
							for (int r = 0; r < sameSideOpponents.Length; r++) {
								if (sameSideOpponents[r] == motherBrain.actorList[q]) {
									alreadyUsed = true;
								}
							}
							if (alreadyUsed == false) {
								if (sameSideOpponents[sameCounter] == null) {
									sameSideOpponents [sameCounter] = motherBrain.actorList [q];
								}
								else if (sameSideOpponents[sameCounter] != null) {
									if (motherBrain.actorList[q].myTransform.position.z < sameSideOpponents[sameCounter].myTransform.position.z) {
										sameSideOpponents [sameCounter] = motherBrain.actorList [q];
									}
								}	
							}
						}
					}
				}
			}

			// This actor's index in z order picks a formation tweak, and counts of 1 or above 8
			// get none. With 2 on the left side, index 1 moves from (-2, 0, -0.05) to (-1.5, 0,
			// 0.95) and index 0 moves to (-2.5, 0, -1.05).
			if (groupCount == 2) {
				if (sameSideOpponents[1] == this) {
					newLocation += new Vector3(0f,0f,1f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.5f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.5f, 0f, 0f);
					}
				}
				else {
					newLocation += new Vector3(0f,0f,-1f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.5f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(0.5f, 0f, 0f);
					}
				}


			}
			else if (groupCount == 3) {
				// With three, the highest-z slot moves up and inward and the lowest slot moves
				// down in z. Any other case steps outward by 1.1, including an actor found in no
				// slot.
				if (sameSideOpponents[2] == this) {
					newLocation += new Vector3(0f,0f,1.25f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.6f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.6f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[0] == this) {
					newLocation += new Vector3(0f,0f,-1.25f);
				}
				else if (newLocation.x < 0f) {
					newLocation += new Vector3(-1.1f, 0f, -0.05f);
				}
				else {
					newLocation += new Vector3(1.1f, 0f, 0.05f);
				}


			}
			else if (groupCount == 4) {
				// From four attackers up, the slots fan out in z and the highest-z slot is pulled
				// inward. An actor found in no slot keeps the plain side offset.
				if (sameSideOpponents[3] == this) {
					newLocation += new Vector3(0f,0f,1.25f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.6f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.6f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[0] == this) {
					newLocation += new Vector3(0f,0f,-1.25f);
				}
				else if (sameSideOpponents[1] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-1.1f, 0f, -0.6f);
					}
					else {
						newLocation += new Vector3(1.1f, 0f, -0.6f);
					}
				}
				else if (sameSideOpponents[2] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.8f, 0f, 0.6f);
					}
					else {
						newLocation += new Vector3(0.8f, 0f, 0.6f);
					}
				}
			}
			else if (groupCount == 5) {
				if (sameSideOpponents[4] == this) {
					newLocation += new Vector3(0f,0f,1.3f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.6f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.6f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[0] == this) {
					newLocation += new Vector3(0f,0f,-1.3f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.4f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.4f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[1] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.95f, 0f, -0.65f);
					}
					else {
						newLocation += new Vector3(0.95f, 0f, -0.65f);
					}
				}
				else if (sameSideOpponents[2] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-1.1f, 0f, -0.05f);
					}
					else {
						newLocation += new Vector3(1.1f, 0f, 0.05f);
					}
				}
				else if (sameSideOpponents[3] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.7f, 0f, 0.65f);
					}
					else {
						newLocation += new Vector3(0.7f, 0f, 0.65f);
					}
				}
			}
			else if (groupCount == 6) {
				if (sameSideOpponents[5] == this) {
					newLocation += new Vector3(0f,0f,1.6f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.75f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.75f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[0] == this) {
					newLocation += new Vector3(0f,0f,-1.6f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.6f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.6f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[1] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.5f, 0f, -1.1f);
					}
					else {
						newLocation += new Vector3(0.5f, 0f, -1.1f);
					}
				}
				else if (sameSideOpponents[2] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-1.1f, 0f, -0.5f);
					}
					else {
						newLocation += new Vector3(1.1f, 0f, -0.5f);
					}
				}
				else if (sameSideOpponents[3] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.85f, 0f, 0.5f);
					}
					else {
						newLocation += new Vector3(0.85f, 0f, 0.5f);
					}
				}
				else if (sameSideOpponents[4] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.1f, 0f, 1.1f);
					}
					else {
						newLocation += new Vector3(0.1f, 0f, 1.1f);
					}
				}
			}
			else if (groupCount == 7) {
				if (sameSideOpponents[6] == this) {
					newLocation += new Vector3(0f,0f,2.0f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.8f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.8f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[0] == this) {
					newLocation += new Vector3(0f,0f,-2.0f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.65f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.65f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[1] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.2f, 0f, -1.4f);
					}
					else {
						newLocation += new Vector3(0.2f, 0f, -1.4f);
					}
				}
				else if (sameSideOpponents[2] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.95f, 0f, -0.7f);
					}
					else {
						newLocation += new Vector3(0.95f, 0f, -0.7f);
					}
				}
				else if (sameSideOpponents[3] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-1.1f, 0f, -0.05f);
					}
					else {
						newLocation += new Vector3(1.1f, 0f, 0.05f);
					}
				}
				else if (sameSideOpponents[4] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.85f, 0f, 0.7f);
					}
					else {
						newLocation += new Vector3(0.85f, 0f, 0.7f);
					}
				}
				else if (sameSideOpponents[5] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.1f, 0f, 1.4f);
					}
					else {
						newLocation += new Vector3(0.1f, 0f, 1.4f);
					}
				}
			}
			else if (groupCount == 8) {
				if (sameSideOpponents[7] == this) {
					newLocation += new Vector3(0f,0f,2.5f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.9f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.9f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[0] == this) {
					newLocation += new Vector3(0f,0f,-2.5f);
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0.9f, 0f, 0f);
					}
					else {
						newLocation += new Vector3(-0.9f, 0f, 0f);
					}
				}
				else if (sameSideOpponents[1] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(0f, 0f, -1.8f);
					}
					else {
						newLocation += new Vector3(0f, 0f, -1.8f);
					}
				}
				else if (sameSideOpponents[2] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.85f, 0f, -1.1f);
					}
					else {
						newLocation += new Vector3(0.85f, 0f, -1.1f);
					}
				}
				else if (sameSideOpponents[3] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-1.1f, 0f, -0.4f);
					}
					else {
						newLocation += new Vector3(1.1f, 0f, -0.4f);
					}
				}
				else if (sameSideOpponents[4] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-1.0f, 0f, 0.4f);
					}
					else {
						newLocation += new Vector3(1.0f, 0f, 0.4f);
					}
				}
				else if (sameSideOpponents[5] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.8f, 0f, 1.1f);
					}
					else {
						newLocation += new Vector3(0.8f, 0f, 1.1f);
					}
				}
				else if (sameSideOpponents[6] == this) {
					if (newLocation.x < 0f) {
						newLocation += new Vector3(-0.2f, 0f, 1.8f);
					}
					else {
						newLocation += new Vector3(0.2f, 0f, 1.8f);
					}
				}
			}

			// Only x is scaled, by the larger of the two sizeModifiers, so bigger fighters stand
			// further apart. Example: a target of 1.5 and this actor at 1 turn an x of -2 into -3.
			if (theTarget.sizeModifier > sizeModifier) {
				newLocation = new Vector3(newLocation.x * theTarget.sizeModifier, newLocation.y, newLocation.z);
			}
			else if (sizeModifier >= theTarget.sizeModifier) {
				newLocation = new Vector3(newLocation.x * sizeModifier, newLocation.y, newLocation.z);
			}


		}

		return newLocation;
	}

	/// <summary>
	/// Advances each active aura by one frame. It picks the highest-priority flashing and solid
	/// auras for tinting, counts down each duration, applies HoT or DoT for the time actually used,
	/// then sets the tint colors.
	/// </summary>
	void auraDecay () {
		int topSolid = -1;
		int topFlash = -1;
		for (int q = 0; q < auras.Length; q++) {
			if (auras[q].stacks>0) {
				if (DB.auras.auras[q].colorMode == ColorMode.flashing) {
					// Strict greater-than keeps the lowest index when colorPriority is equal.
					// Selection happens before the countdown, so an aura that expires this frame
					// still tints this frame.
					if ((topFlash == -1)||((topFlash!=-1)&&(DB.auras.auras[q].colorPriority > DB.auras.auras[topFlash].colorPriority))) {
						topFlash = q;
					}
				}
				else if (DB.auras.auras[q].colorMode == ColorMode.solid) {
					if ((topSolid == -1)||((topSolid!=-1)&&(DB.auras.auras[q].colorPriority > DB.auras.auras[topSolid].colorPriority))) {
						topSolid = q;
					}
				}

				float oldDur = auras[q].duration;
				float oldMag = auras[q].magnitude;
				auras[q].duration -= Time.deltaTime;
				if (auras[q].duration < 0f) {
					auras[q].duration = 0f;
					auras[q].magnitude = 0f;
					auras[q].stacks = 0;
				}
				// deltaAura is the time actually used, capped by what remained. Example: 0.01 left
				// and a 0.016 frame gives 0.01. oldMag is used because expiry zeroes magnitude.
				float deltaAura = oldDur - auras[q].duration;
				// Healing is clamped to maxHealth. An actor at 0 health or below gets neither heal
				// nor damage.
				if ((DB.auras.auras[q].HoT==true)&&(health>0f)) {
					health += deltaAura * oldMag;
					if (health > stats.maxHealth) {
						health = stats.maxHealth;
					}
					myHealthBar.simpleUpdate();
				}
				if ((DB.auras.auras[q].DoT==true)&&(health>0f)) {
					// Damage is not clamped at zero here.
					health -= deltaAura * oldMag;
					myHealthBar.simpleUpdate();
					// Linked actors take the same damage only when more than one link is listed,
					// and null links are skipped.
					if (healthLinks.Length>1) {
						for (int w = 0; w < healthLinks.Length; w++) {
							if (healthLinks[w].whichActor != null) {
								healthLinks[w].whichActor.health-=deltaAura * oldMag;
								healthLinks[w].whichActor.myHealthBar.simpleUpdate();
							}
						}
					}
				}

			}
		}
		if (topSolid!=-1) {
			targetColor = DB.auras.auras[topSolid].color;
		}
		else {
			// With no solid aura the target tint is a neutral grey, and turnBlack then overrides
			// either choice.
			targetColor = new Color(0.25f,0.25f,0.25f);
		}
		if (turnBlack==true) {
			colorSpeed = 1.5f;
			targetColor = new Color(0f,0f,0f);
		}
		if (topFlash!=-1) {
			// The flash timer only runs while a flashing aura is active. Every 0.3 seconds,
			// actualColor jumps to the target color plus the flash color, added channel by
			// channel.
			colorFlashTimer-=Time.deltaTime;
			if (colorFlashTimer <= 0f) {
				colorFlashTimer = 0.3f;
				colorSpeed = 0.5f;
				actualColor = targetColor + DB.auras.auras[topFlash].color;
			}
		}
	}

	/// <summary>
	/// Resets a pooled actor for a new life at (posX, posZ). spawnType picks the entrance: the
	/// animated types start action 0 and face the target; a goblin only faces it; a goblinshaman
	/// also walks to (movePosX, movePosZ).
	/// </summary>
	public void spawnCommand(float posX, float posZ, float movePosX, float movePosZ, int spawnType, int targetID) {
		// Clears combat state from the previous life before the actor is placed.
		myTarget = null;
		myHealthBar.reset();
		health = stats.maxHealth;
		swingTimer = spawnSwingTimer;
		dead = false;
		enrageActionTriggered = false;

		gameObject.layer = defaultLayer;
		inUse = true;
		// Hero minions do not get activePull.
		if (isHeroMinion==false) {
			activePull = true;
		}
		myTransform.position = new Vector3(posX,0f,posZ);
		// Sync values are reset to the new position so network state from the previous life is
		// dropped.
		syncPosition = myTransform.position;
		syncVector = Vector3.zero;
		timeSinceStateSync = 0f;
		clampDelay = 4f;
		if (AI == true) {
			// Each special starts with no charges and a random recharge between initialCooldown.x
			// and initialCooldown.y.
			for (int q = 0; q < specials.Length; q++) {
				actionList.actionList[specials[q]].charges = 0;
				actionList.actionList[specials[q]].recharge = Random.Range(actionList.actionList[specials[q]].initialCooldown.x,actionList.actionList[specials[q]].initialCooldown.y);
			}
		}
		// targetLocation is set to the spawn point, so the actor stays put unless a goblinshaman
		// entrance changes it below.
		targetLocation = myTransform.position;
		if ((spawnType == (int)SpawnType.bat)||(spawnType == (int)SpawnType.spirit)||(spawnType == (int)SpawnType.ratmancer)||(spawnType == (int)SpawnType.dummy)||(spawnType == (int)SpawnType.darkrogue)||(spawnType == (int)SpawnType.darkknight)||(spawnType == (int)SpawnType.darkmage)) {
			startAction(0);
			myShadowRend.color = new Color(1f,1f,1f,0f);
			shadowFade = false;
				// blackSpawn starts the tint slightly below black and applies it at once.
				if (blackSpawn == true) {
					colorSpeed = 1f;
					actualColor = new Color(-0.1f,-0.1f,-0.1f);
					animateColor();
				}

			// The target is found by photon view ID, and setting q to Length ends the loop at the
			// first match. With no match, myTarget stays null and facing is unchanged.
			for (int q = 0; q < motherBrain.actorList.Length; q++) {
				if ((motherBrain.actorList[q] != null) && (motherBrain.actorList[q].photonView.viewID == targetID)) {
					myTarget = motherBrain.actorList[q];
					// Mirroring localScale.x turns the actor toward its target when it faces away.
					if (((myTarget.myTransform.position.x < myTransform.position.x) && (myTransform.localScale.x > 0f)) 
						|| ((myTarget.myTransform.position.x > myTransform.position.x) && (myTransform.localScale.x < 0f))) {
						myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
					}
					q = motherBrain.actorList.Length;

				}
			}
		}
		if (spawnType == (int)SpawnType.goblin) {
			for (int q = 0; q < motherBrain.actorList.Length; q++) {
				if ((motherBrain.actorList[q] != null) && (motherBrain.actorList[q].photonView.viewID == targetID)) {
					myTarget = motherBrain.actorList[q];
					if (((myTarget.myTransform.position.x < myTransform.position.x) && (myTransform.localScale.x > 0f)) 
						|| ((myTarget.myTransform.position.x > myTransform.position.x) && (myTransform.localScale.x < 0f))) {
						myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
					}
					q = motherBrain.actorList.Length;
				}
			}
		}
		if (spawnType == (int)SpawnType.goblinshaman) {
			for (int q = 0; q < motherBrain.actorList.Length; q++) {
				if ((motherBrain.actorList[q] != null) && (motherBrain.actorList[q].photonView.viewID == targetID)) {
					myTarget = motherBrain.actorList[q];
					if (((myTarget.myTransform.position.x < myTransform.position.x) && (myTransform.localScale.x > 0f)) 
						|| ((myTarget.myTransform.position.x > myTransform.position.x) && (myTransform.localScale.x < 0f))) {
						myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
					}
					q = motherBrain.actorList.Length;
				}
			}
			targetLocation = new Vector3(movePosX, 0f, movePosZ);
		}
	}

	/// <summary>
	/// Every 3 seconds, while the actor is controllable, has regen and is not in the ending
	/// sequence, sends a heal of this actor to all clients through the harmActors RPC.
	/// </summary>
	void passiveRegen() {
		if ((controllable==true)&&(stats.regen>0f)&&(endingSequence==false)) {
			if (regenTimer<=0f) {
				// Adding 3 instead of setting 3 carries frame overshoot into the next interval, so
				// -0.02 becomes 2.98. At full health the interval is still used up.
				regenTimer+=3f;
				if (health<stats.maxHealth) {
					float healVal = calculateHealPower(-1f,this,false,false);
					string healString = prepareHealString(photonView.viewID,healVal,false);	
					// The message is this actor's view ID, a pipe, then the prepared heal string.
					healString = photonView.viewID.ToString() + "|" + healString;
					photonView.RPC("harmActors",PhotonTargets.All,healString);
				}
			}
			else {
				regenTimer-=Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// Only the first three specials are touched, so specials must hold at least three entries.
	/// Each one below maxCharges and not marked cannotReset is set one charge short of full, with
	/// recharge set to 10000.
	/// </summary>
	void resetAllCooldowns () {
		for (int q = 0; q < 3; q++) {
			if ((actionList.actionList[specials[q]].charges < actionList.actionList[specials[q]].maxCharges)&&(actionList.actionList[specials[q]].cannotReset == false)) {
				actionList.actionList[specials[q]].charges = actionList.actionList[specials[q]].maxCharges-1;
				actionList.actionList[specials[q]].recharge = 10000;
			}
		}
	}

	/// <summary>
	/// Two camps: heroes and hero minions on one side, every other actor on the other. An actor
	/// counts as its own ally.
	/// </summary>
	public bool isAlly(Actor whichActor) {
		if ((isHero == false) && (isHeroMinion == false)) {
			if ((whichActor.isHeroMinion == true) || (whichActor.isHero == true)) {
				return false;
			}
			else {
				return true;
			}
		}
		else if ((isHero == true) || (isHeroMinion == true)) {
			if ((whichActor.isHeroMinion == false) && (whichActor.isHero == false)) {
				return false;
			}
			else {
				return true;
			}
		}
		return false;
	}
	public void netDestroy() {
		PhotonNetwork.Destroy(this.photonView);
	}
}
