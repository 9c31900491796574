/*
 * Runs the timed steps of the actor's current action, one call at a time. Each call carries out
 * every step whose stepTime has been reached, in array order. A step is skipped or kept by its
 * talent flags, then handled according to its StepType, reading its parameters from stepArgument
 * (x, y, z), stringArgument and an optional subActions list. Steps pass state to later steps
 * through fields such as savedPoint, randomPoints, totalTargetsHit, totalMinionSac, freshKill and
 * storedDamage. Damage, heal and aura entries are packed into one '|'-joined string that begins
 * with this actor's view ID, then sent to every client with the harmActors RPC. The end and
 * despawn steps set currentAction to -1, which stops the loop.
 */
using System.Globalization;
using UnityEngine;

public partial class Actor : Photon.MonoBehaviour
{
    /// <summary>
    /// Has no return value and works only through Actor fields. currentAction, currentActionStep
    /// and currentActionTime say which step comes next. The case bodies change position, timers,
    /// cooldown data and the shared fields that later steps read, and they send Photon RPCs for
    /// anything every client must see.
    /// </summary>
    private void executeAction ()
    {
        // Looks only at the step at currentActionStep, so steps run strictly in array order and
        // each runs no earlier than its stepTime. For example, with currentActionTime 0.5 and
        // steps timed 0.2, 0.4 and 0.6, this call runs the first two and the third waits for a
        // later call. The currentAction != -1 test comes first, so once a step ends the action,
        // the array is never indexed with -1.
        while (currentAction != -1 && currentActionStep < actionList.actionList[currentAction].steps.Length && actionList.actionList[currentAction].steps[currentActionStep].stepTime <= currentActionTime)
        {
            // Since && binds tighter than ||, a step runs when it has neither talent flag, when it
            // requires a talent the actor has, or when it is skipped by a talent the actor lacks.
            // A step that has both flags passes whichever way the talent is set. A step that fails
            // this test still advances currentActionStep at the bottom of the loop.
            if (!actionList.actionList[currentAction].steps[currentActionStep].requiresTalent && !actionList.actionList[currentAction].steps[currentActionStep].skippedByTalent || (actionList.actionList[currentAction].steps[currentActionStep].requiresTalent && myTalents[actionList.actionList[currentAction].steps[currentActionStep].whichTalent]) ||
                (actionList.actionList[currentAction].steps[currentActionStep].skippedByTalent && !myTalents[actionList.actionList[currentAction].steps[currentActionStep].whichTalent]))
            {
                // These three locals are declared outside the switch because many cases reuse
                // them: healString collects heal and aura entries, and whichEffectNum with
                // freeSlot pick an effect group and the next free effect in it.
                string healString = string.Empty;
                int freeSlot = 0;
                int whichEffectNum = 0;
            	// Each case reads its numbers from stepArgument, which is a vector, and casts x to
            	// an int when the value is an index. Cases declared under one switch share a
            	// single scope, so a local such as savedTransform can be declared in one case and
            	// assigned in another.
            	switch(actionList.actionList[currentAction].steps[currentActionStep].stepType)
                {
                    case StepType.end:
                        // Clearing freshKill here means a kill flagged by a slay step only counts
                        // for the action it happened in. Setting currentAction to -1 also skips
                        // the step increment below and ends the while loop.
                        freshKill = false;
                        myState = ActorState.idle;
        				currentAction = -1;
                        // Only a melee, controllable actor that still has a target gets this.
                        // offsetCheckTimer is zeroed before reexamineMeleeOffset is called, so
                        // that call starts from a fresh timer.
                        if (melee && controllable && myTarget != null)
                        {
                            offsetCheckTimer = 0f;
                            reexamineMeleeOffset();
                        }
                    break;
                case StepType.flip:
                        // Negating localScale.x mirrors the actor horizontally and leaves y and z
                        // as they were. Other cases read the sign of localScale.x as the facing
                        // direction.
                        myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                    break;
                case StepType.changeIconSet:
                        // The icon set index comes from stepArgument.x. Only a controllable actor
                        // asks motherBrain to redraw the ability icons.
                        activeIconSet = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;

                        if (controllable)
                        {
                            motherBrain.updateAbilityIcons();
                        }
                    break;
                case StepType.setConstantAction:
                        constantAction = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                    break;
                case StepType.setSpecial:
                        // Moves a special slot to a different action and carries its charge state
                        // along. Example: stepArgument (1, 9) with specials[1] = 7 copies action
                        // 7's charges and recharge into action 9, then sets specials[1] to 9.
                        // Action 7 keeps its own values.
                        int savedSpecial = specials[(int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x];
                        int newSpecial = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                        actionList.actionList[newSpecial].charges = actionList.actionList[savedSpecial].charges;
                        actionList.actionList[newSpecial].recharge = actionList.actionList[savedSpecial].recharge;

                        specials[(int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x] = newSpecial;
                    break;
                case StepType.slowTime:
                        // Stores stepArgument.x in suppressTime and pins currentActionTime to this
                        // step's own stepTime, so time spent past that point in this frame is
                        // dropped before the next step is tested.
                        suppressTime = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                        currentActionTime = actionList.actionList[currentAction].steps[currentActionStep].stepTime;
                    break;
                case StepType.charge:
                        chargeAction = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
        			break;
                case StepType.leap:
                        // In "point" mode the leap heads for savedPoint, which a loadRandomPoint
                        // step or a slay hit will have set earlier. Any other string leaps at
                        // myTarget, and with no target nothing changes.
                        if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "point")
                        {
                            leapTime = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            // leapVector is the full displacement divided by the leap time.
                            // Example: savedPoint 4 units to the right with stepArgument.x = 0.5
                            // gives a vector of length 8, so applying it for 0.5 s covers the 4
                            // units.
                            leapVector = (savedPoint - myTransform.position) / leapTime;
                            // Position sync stays suppressed for the leap time plus 0.45, e.g.
                            // 0.95 for a 0.5 leap.
                            suppressPositionSync = leapTime + 0.45f;
                        }
                        else
                        {
                    		// Same formula as the point leap, but aimed at the target's position
                    		// at the moment this step runs. The vector is not updated if the
                    		// target moves afterwards.
                    		if (myTarget != null)
                    		{
                                leapTime = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                                leapVector = (myTarget.myTransform.position - myTransform.position) / leapTime;
                                suppressPositionSync = leapTime + 0.45f;
                            }
                        }
        			break;
                case StepType.resetCooldown:
                        // Only a controllable actor changes its own cooldown data. stepArgument.x
                        // names a special slot, and specials maps that slot to an action index.
                        if (controllable)
                        {
                            int resetSpecial = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;

                            // A special that is already at maxCharges is left alone. Otherwise its
                            // charges become maxCharges - 1 and recharge is set to 10000. Example:
                            // maxCharges 2 and charges 0 gives charges 1.
                            if (actionList.actionList[specials[resetSpecial]].charges < actionList.actionList[specials[resetSpecial]].maxCharges)
                            {
                                actionList.actionList[specials[resetSpecial]].charges = actionList.actionList[specials[resetSpecial]].maxCharges - 1;
                                actionList.actionList[specials[resetSpecial]].recharge = 10000f;
                            }
                        }
        			break;
                case StepType.flicker:
                	// Turns the flicker on and restarts its timer from zero. The despawn case
                	// turns it back off.
                	flicker = true;
                	flickerTimer = 0f;
                break;
                case StepType.despawn:
                    // Returns the actor to an unused state. inUse false frees its pool slot, which
                    // summonMinion looks for, and currentAction -1 ends this loop without the step
                    // increment.
                    flicker = false;
                    myState = ActorState.idle;
                    currentAction = -1;
                    inUse = false;
                    // The actor is parked at (-100, 0, 0) rather than destroyed. Every sprite
                    // group then gets setStatus(false, string.Empty).
                    myTransform.position = new Vector3(-100f, 0f, 0f);
                    for (int findS = 0; findS < mySpriteGroups.Length; findS++)
                    {
                        mySpriteGroups[findS].setStatus(false, string.Empty);
                    }
                break;
                    case StepType.shadowstep:
                        // Needs a target; without one the whole step does nothing.
                        if (myTarget != null)
                        {
                            // Places the actor 3 units on the side opposite the target's facing:
                            // -3 on x when the target's scale.x is positive, +3 when it is
                            // negative.
                            float direction = -3f;
                            if (myTarget.myTransform.localScale.x < 0)
                            {
                                direction = 3f;
                            }
            				myTransform.position = myTarget.myTransform.position + new Vector3(direction,0f,0f);

                            // The provisional spot behind the target is set first, so
                            // findBestMeleePosition is called with the actor already beside the
                            // target. The offset it returns, added to the target's position, gives
                            // the final spot.
                            Vector3 newOffset = findBestMeleePosition(myTarget, true);
                            myTransform.position = myTarget.myTransform.position + newOffset;

                            // Flips the actor when it faces away from the target. Example: target
                            // at x = 2, actor at x = 5 with scale.x > 0 means it faces right while
                            // the target is on the left, so scale.x is negated.
                            if (myTarget.myTransform.position.x < myTransform.position.x && myTransform.localScale.x > 0f || myTarget.myTransform.position.x > myTransform.position.x && myTransform.localScale.x < 0f)
                            {
                                myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                            }
                            // After a teleport, targetLocation, syncPosition, syncVector and
                            // timeSinceStateSync are all reset to the new spot, and sync is
                            // suppressed for 0.5. randomTeleport and bladeRush repeat this same
                            // block.
                            targetLocation = myTransform.position;

                    		syncPosition = myTransform.position;
                    		syncVector = Vector3.zero;
                    		timeSinceStateSync = 0f;
                    		suppressPositionSync = 0.5f;
                        }
                    break;
                case StepType.bladeRush:
                        // Needs a target. The movement, silhouette and trail effect run on every
                        // instance; only the hit scan below is limited to a controllable actor.
                        if (myTarget != null)
                        {
                            Vector3 oldPoint = myTransform.position;
                            createSilhouette();

                            // The landing point is past the target on the far side: target
                            // position plus the unit direction times 2.4 times the target's
                            // sizeModifier. Example: actor at (0,0,0), target at (5,0,0),
                            // sizeModifier 1 gives (7.4,0,0).
                            Vector3 rushDirection = (myTarget.myTransform.position - myTransform.position).normalized;
                            myTransform.position = myTarget.myTransform.position + (rushDirection * 2.4f * myTarget.sizeModifier);
                            targetLocation = myTransform.position;

                            syncPosition = myTransform.position;
                    		syncVector = Vector3.zero;
                    		timeSinceStateSync = 0f;
                    		suppressPositionSync = 0.5f;

                            // Both effect calls run before the hit loop, which moves oldPoint
                            // forward, so the trail is drawn from the real starting point to the
                            // landing point. Effect group 2 of the current action is used.
                            actionList.actionList[currentAction].myEffects[2].effects[0].Play(oldPoint, null, 1f);
                            actionList.actionList[currentAction].myEffects[2].effects[0].stretchBetweenPoints(oldPoint, myTransform.position, 3.4f);
                            if (controllable)
                            {
                                float distance = Vector3.Distance(myTransform.position, oldPoint);
                                // Zeroing totalTargetsHit here lets a later healPerTargetHit or
                                // cooldownReductionPerTargetHit step in the same action use the
                                // count from this rush.
                                totalTargetsHit = 0;
                                float hitRadius = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                                string savedHarmString = string.Empty;
                                // Walks the path in steps of one unit, because rushDirection is
                                // normalized and distance drops by 1 each pass. A path of 5.3
                                // units samples the points at 0, 1, 2, 3, 4 and 5 units from the
                                // start. Each sample hits enemies within hitRadius
                                // (stepArgument.y).
                                while (distance > 0f)
                                {
                                    for (int x = 0; x < motherBrain.actorList.Length; x++)
                                    {
                                        // Stacks on aura slot 54 mark an enemy that has already
                                        // been hit by this rush. An enemy is set to 1 on its first
                                        // hit, so the later one-unit samples skip it, and the loop
                                        // after the walk resets the slot on every actor.
                                        if (motherBrain.actorList[x] != null && !isAlly(motherBrain.actorList[x]) && motherBrain.actorList[x].health > 0f && Vector3.Distance(oldPoint, motherBrain.actorList[x].myTransform.position) <= hitRadius && motherBrain.actorList[x].auras[54].stacks == 0)
                                        {
                                            motherBrain.actorList[x].auras[54].stacks = 1;

                                            float reflectChance = calculateDeflection(motherBrain.actorList[x]);

                                            // Deflection is only rolled when the step deals damage
                                            // (stepArgument.x != 0). reflectChance is a
                                            // percentage, so a value of 20 deflects when the 0–100
                                            // roll is below 20.
                                            if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x != 0f && reflectChance > 0f && Random.Range(0f, 100f) < reflectChance)
                                            {
                                                  // direction is -1 when the enemy is at or to the
                                                  // right of the current sample point, and +1
                                                  // otherwise. It is sent with the enemy's and this
                                                  // actor's view IDs in deflectCommand to all clients.
                                                  float direction = 1f;
                                                  if (motherBrain.actorList[x].myTransform.position.x >= oldPoint.x)
                                                  {
                                                      direction = -1f;
                                                  }

                                                  photonView.RPC("deflectCommand", PhotonTargets.All, new object[] { motherBrain.actorList[x].photonView.viewID, direction, photonView.viewID});
                                            }
                                            else
                                            {
                                                // Counts every enemy that is not deflected, even
                                                // when stepArgument.x is 0 and no damage entry is
                                                // built. The talent heal below and later per-hit
                                                // steps rely on this count.
                                                totalTargetsHit++;

                                                bool isSpecial = false;
                                                if (actionList.actionList[currentAction].special)
                                                {
                                                    isSpecial = true;
                                                }

                                                int identification = motherBrain.actorList[x].photonView.viewID;
                                                // A stepArgument.x of 0 means no damage entry. The
                                                // enemy is still counted, and aura subActions still
                                                // apply to it.
                                                if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x != 0f)
                                                {
                                                    bool crit = calculateCrit(motherBrain.actorList[x]);
                                                    float damage = calculateWeaponDamage(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x, motherBrain.actorList[x], crit, false, isSpecial);
                                                    float lifedrain = calculateLifedrain(damage, motherBrain.actorList[x]);
                                                    // The offset passed to prepareHarmString points from
                                                    // the current sample point to the enemy and has
                                                    // length stepArgument.z.
                                                    Vector3 dmgOffset = (motherBrain.actorList[x].myTransform.position - oldPoint).normalized * actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;
                                                    string preppedString = prepareHarmString(identification, damage, dmgOffset, crit, lifedrain);

                                                    // The shared string begins with this actor's view ID
                                                    // followed by "|" only once; every later entry is
                                                    // added with a leading "|". Example result:
                                                    // "12|<harm>|<aura>|<harm>".
                                                    if (savedHarmString == string.Empty)
                                                    {
                                                        savedHarmString = photonView.viewID.ToString() + "|" + preppedString;
                                                    }
                                                    else
                                                    {
                                                        savedHarmString += "|" + preppedString;
                                                    }
                                                }


                                                // A subAction is used when its requiredTalent is
                                                // negative or the actor has that talent. Only
                                                // applyAuraToTarget subActions do anything in this
                                                // step.
                                                for (int y = 0; y < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; y++)
                                                {
                                                    if (actionList.actionList[currentAction].steps[currentActionStep].subActions[y].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[y].requiredTalent])
                                                    {
                                                        if (actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepType == StepType.applyAuraToTarget)
                                                        {
                                                            int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.x;
                                                            // An aura's magnitude is its base value from DB plus
                                                            // subAction stepArgument.y, and its duration is the
                                                            // base duration plus stepArgument.z. A DoT aura's
                                                            // magnitude is also multiplied by
                                                            // calculateWeaponDamage at base 1. Example: base 2 +
                                                            // 1 = 3, and a weapon-damage result of 40 gives 120.
                                                            float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.y;
                                                            if (DB.auras.auras[whichAura].DoT)
                                                            {
                                                                magnitude *= calculateWeaponDamage(1f, motherBrain.actorList[x], false, true, isSpecial);
                                                            }
                                                            float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.z;

                                                            string preppedString = prepareAuraString(identification, whichAura, magnitude, duration);
                                                            if (savedHarmString == string.Empty)
                                                            {
                                                                savedHarmString = photonView.viewID.ToString() + "|" + preppedString;
                                                            }
                                                            else
                                                            {
                                                                savedHarmString += "|" + preppedString;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    oldPoint = oldPoint + rushDirection;
                                    distance--;
                                }

                                // Clears the slot-54 hit marks on every non-null actor, so the
                                // next blade rush can hit the same enemies again.
                                for (int y = 0; y < motherBrain.actorList.Length; y++)
                                {
                                    if (motherBrain.actorList[y] != null)
                                    {
                                        motherBrain.actorList[y].auras[54].stacks = 0;
                                    }
                                }

                                // With talent 13 and at least one hit, the heal base is the hit
                                // count, e.g. 3 hits gives calculateHealPower(3, ...). The heal
                                // targets this actor itself.
                                if (myTalents[13] && totalTargetsHit > 0)
                                {
                                  float totalHeal = calculateHealPower(1f * totalTargetsHit, this, false, true);

                                  healString = prepareHealString(photonView.viewID, totalHeal, false);
                                  if (savedHarmString == string.Empty)
                                  {
                                      // When nothing else was queued, the string gets just the
                                      // view ID header, and the heal entry is appended after it.
                                      // This lets a heal be sent on its own.
                                      savedHarmString = photonView.viewID.ToString();
                                  }
                                  savedHarmString += "|" + healString;
                                }

                                // One harmActors RPC carries every damage, aura and heal entry
                                // from the rush; if nothing was collected, no RPC is sent.
                                if (savedHarmString != string.Empty)
                                {
                                      photonView.RPC("harmActors", PhotonTargets.All, new object[] { savedHarmString });
                                }
                            }
                        }
                    break;
                case StepType.randomTeleport:
            			// Always uses the first entry of randomPoints, whatever value
            			// currentRandomPoint has. The following facing check needs a target; the
            			// sync reset below runs either way.
            			myTransform.position = randomPoints[0];

                        if (myTarget != null && (myTarget.myTransform.position.x < myTransform.position.x && myTransform.localScale.x > 0f || myTarget.myTransform.position.x > myTransform.position.x && myTransform.localScale.x < 0f))
                        {
                            myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                        }
            			targetLocation = myTransform.position;

                		syncPosition = myTransform.position;
                		syncVector = Vector3.zero;
                		timeSinceStateSync = 0f;
                		suppressPositionSync = 0.5f;
                    break;
                case StepType.setActionTime:
                        // Sets the action clock to stepArgument.x directly. Steps are still only
                        // read forward from currentActionStep, so a smaller value only delays
                        // later steps and does not replay earlier ones.
                        currentActionTime = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                    break;
                case StepType.turnBlack:
                        // Toggles turnBlack; the die step forces it back to false.
                        if (turnBlack)
                        {
                            turnBlack = false;
                        }
                        else
                        {
                            turnBlack = true;
                        }
                    break;
                case StepType.dimBackground:
                        // Assigns stepArgument.x to dimBackground.
                        dimBackground = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                    break;
                case StepType.generateRandomPoints:
                    // Only a controllable actor rolls the points. It sends them to every client in
                    // one learnRandomPoints RPC, so all instances receive the same rolled values.
                    if (controllable)
                    {
                        string pointsToGenerate = string.Empty;
                        // stepArgument.z is the number of points to roll. arcX and arcY are the ±
                        // jitter ranges on x and z used by the modes that pick a point around an
                        // actor.
                        int numberOfPoints = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;

                        float arcX = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                        float arcY = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;

                        for (int x = 0; x < numberOfPoints; x++)
                        {
                            // Points are written as "x|z" pairs joined by "|". Two points come out
                            // as, e.g., "1.5|3|-2|4".
                            if (pointsToGenerate != string.Empty)
                            {
                                pointsToGenerate += "|";
                            }

                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "anywhere")
                            {
                                // Picks a point anywhere in the area, 2.5 units inside the side
                                // borders on x and 2 units inside the near and far borders on z.
                                // Example: borders[2].x = 10 gives x between -7.5 and 7.5.
                                // InvariantCulture keeps '.' as the decimal mark on every locale.
                                pointsToGenerate += Random.Range(-motherBrain.borders[2].position.x + 2.5f, motherBrain.borders[2].position.x - 2.5f).ToString(CultureInfo.InvariantCulture) + "|" + Random.Range(motherBrain.borders[1].position.z + 2f, motherBrain.borders[0].position.z - 2f).ToString(CultureInfo.InvariantCulture);
                            }
                            else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "nearme")
                            {
                                // Rolls points in the same inner area as "anywhere" until one
                                // lands within 8 units of this actor. The distance includes y,
                                // because the rolled point has y = 0.
                                Vector3 pickedPos = new Vector3(Random.Range(-motherBrain.borders[2].position.x + 2.5f, motherBrain.borders[2].position.x - 2.5f), 0f, Random.Range(motherBrain.borders[1].position.z + 2f, motherBrain.borders[0].position.z - 2f));
                                // The loop only ends once a roll lands within 8 units.
                                while (Vector3.Distance(myTransform.position, pickedPos) > 8f)
                                {
                                    pickedPos = new Vector3(Random.Range(-motherBrain.borders[2].position.x + 2.5f, motherBrain.borders[2].position.x - 2.5f), 0f, Random.Range(motherBrain.borders[1].position.z + 2f, motherBrain.borders[0].position.z - 2f));
                                }

                                pointsToGenerate += pickedPos.x.ToString(CultureInfo.InvariantCulture) + "|" + pickedPos.z.ToString(CultureInfo.InvariantCulture);
                            }
                            else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "targetrandomplayer")
                            {
                                bool foundPlayer = false;
                                bool foundLivingPlayer = false;
                                // First checks slots 0 to 3 for a living hero. The random search
                                // below only starts when one exists, so it always has something to
                                // find.
                                for (int z = 0; z<4; z++)
                                {
                                    if (motherBrain.actorList[z] != null && motherBrain.actorList[z].isHero && motherBrain.actorList[z].health > 0f)
                                    {
                                        foundLivingPlayer = true;
                                    }
                                }

                                if (foundLivingPlayer)
                                {
                                    // Rolls a slot from 0 to 3, since Random.Range with ints
                                    // excludes the upper bound, until it hits a living hero.
                                    while (!foundPlayer)
                                    {
                                        int heroSlot = Random.Range(0,4);
                                        if (motherBrain.actorList[heroSlot] != null && motherBrain.actorList[heroSlot].isHero && motherBrain.actorList[heroSlot].health > 0)
                                        {
                                            foundPlayer = true;

                                            // The point is the chosen hero's position with x
                                            // shifted by up to ±arcX and z by up to ±arcY, at y =
                                            // 0.
                                            Vector3 pickedPos = new Vector3(motherBrain.actorList[heroSlot].myTransform.position.x + Random.Range(-arcX, arcX), 0f, motherBrain.actorList[heroSlot].myTransform.position.z + Random.Range(-arcY, arcY));
                                            pointsToGenerate += pickedPos.x.ToString(CultureInfo.InvariantCulture) + "|" + pickedPos.z.ToString(CultureInfo.InvariantCulture);
                                        }
                                    }
                                }
                                else
                                {
                                    // With no living hero, the point is taken around this actor
                                    // using the same ± jitter.
                                    pointsToGenerate += (myTransform.position.x + Random.Range(-arcX, arcX)).ToString(CultureInfo.InvariantCulture) + "|" + (myTransform.position.z + Random.Range(-arcY, arcY)).ToString(CultureInfo.InvariantCulture);
                                }
                            }
                            else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "screenedge")
                            {
                                // Picks a point just past the side border: borders[2].x plus 3 to
                                // 3.5, mirrored to the other side on a coin flip. z can be
                                // anywhere between borders[1] and borders[0], with no inner
                                // margin. Example: borders[2].x = 10 gives x in 13–13.5 or -13.5
                                // to -13.
                                float pickedX = motherBrain.borders[2].position.x + Random.Range(3f, 3.5f);
                                float pickedZ = Random.Range(motherBrain.borders[1].position.z, motherBrain.borders[0].position.z);

                                if (Random.Range(0, 2) == 1)
                                {
                                    pickedX *= -1f;
                                }

                                pointsToGenerate += pickedX.ToString(CultureInfo.InvariantCulture) + "|" + pickedZ.ToString(CultureInfo.InvariantCulture);
                            }
                            else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "lightningline")
                            {
                                // Uses the same x past the side border as screenedge, but z comes
                                // from a random living hero ± arcY, so the point lines up with
                                // that hero's depth.
                                float pickedX = motherBrain.borders[2].position.x + Random.Range(3f, 3.5f);
                                if (Random.Range(0, 2) == 1)
                                {
                                    pickedX *= -1f;
                                }

                                bool foundPlayer = false;
                                bool foundLivingPlayer = false;
                                for (int z = 0; z<4; z++)
                                {
                                    if (motherBrain.actorList[z] != null && motherBrain.actorList[z].isHero && motherBrain.actorList[z].health > 0f)
                                    {
                                        foundLivingPlayer = true;
                                    }
                                }

                                if (foundLivingPlayer)
                                {
                                    while (!foundPlayer)
                                    {
                                        int heroSlot = Random.Range(0,4);
                                        if (motherBrain.actorList[heroSlot] != null && motherBrain.actorList[heroSlot].isHero && motherBrain.actorList[heroSlot].health > 0)
                                        {
                                            foundPlayer = true;

                                            pointsToGenerate += pickedX.ToString(CultureInfo.InvariantCulture) + "|" + (motherBrain.actorList[heroSlot].myTransform.position.z + Random.Range(-arcY, arcY)).ToString(CultureInfo.InvariantCulture);
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a living hero, both x and z fall back to this actor
                                    // ± jitter, so the x past the side border is not used.
                                    pointsToGenerate += (myTransform.position.x + Random.Range(-arcX, arcX)).ToString(CultureInfo.InvariantCulture) + "|" + (myTransform.position.z + Random.Range(-arcY, arcY)).ToString(CultureInfo.InvariantCulture);
                                }
                            }
                            else
                            {
                                // Any other stringArgument rolls around the current target. With
                                // no target nothing is appended, so when no target exists at all
                                // the string stays empty and no RPC is sent.
                                if (myTarget != null)
                                {
                                    pointsToGenerate += (myTarget.myTransform.position.x + Random.Range(-arcX, arcX)).ToString(CultureInfo.InvariantCulture) + "|" + (myTarget.myTransform.position.z + Random.Range(-arcY, arcY)).ToString(CultureInfo.InvariantCulture);
                                }
                            }
                        }

                        if (pointsToGenerate != string.Empty)
                        {
                            photonView.RPC("learnRandomPoints", PhotonTargets.All, new object[] { pointsToGenerate });
                        }
                    }
                    break;
                case StepType.loadRandomPoint:
                        // Each loadRandomPoint step uses up the next entry, so an action with
                        // three such steps reads randomPoints 0, 1 and 2 in turn. savedPoint then
                        // feeds point-mode leap, aoeDamage, groupHeal, aoeSound and
                        // playEffectOnPoint.
                        savedPoint = randomPoints[currentRandomPoint];
                        currentRandomPoint++;
                    break;
                case StepType.die:
                        // Puts the actor in its dead state on this instance. Its aura stacks and
                        // magnitudes are cleared, its aura links are detached, and its color
                        // target dims to 0.25 grey.
                        turnBlack = false;

                        for (int x = 0; x < auras.Length; x++)
                        {
                            auras[x].stacks = 0;
                            auras[x].magnitude = 0f;
                        }
                        if (actorAuraLinks.Length != 0)
                        {
                            // Sets whichActor to null on every aura link.
                            for (int y = 0; y < actorAuraLinks.Length; y++)
                            {
                                actorAuraLinks[y].whichActor = null;
                            }
                        }
                        targetColor = new Color(0.25f, 0.25f, 0.25f);

                        suppressTime = 0f;
                        // Besides setting dead, the actor moves to layer 13 and drops both
                        // myTarget and queuedTarget, so no later step of this action can act on a
                        // former target.
                        dead = true;
                        gameObject.layer = 13;
                        myTarget = null;
                        queuedTarget = null;

                        motherBrain.globalSounds.Play(4);

                        // Plays the first death effect that is not enabled. Setting x to Length
                        // ends the loop, so only one plays. If every effect is enabled, none is
                        // played.
                        for (int x = 0; x < motherBrain.deathEffects.Length; x++)
                        {
                            if (!motherBrain.deathEffects[x].enabled)
                            {
                                motherBrain.deathEffects[x].Play(myTransform.position, null, 1f);
                                x = motherBrain.deathEffects.Length;
                            }
                        }
                    break;
                case StepType.cameraShake:
                        motherBrain.cameraShaker.Play("shake", 0, 0f);
                    break;
                case StepType.playAnimation:
                        int whichLayer = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                        // stepArgument.x is the animation layer and stringArgument is the name
                        // passed to animate.
                        animate(whichLayer, actionList.actionList[currentAction].steps[currentActionStep].stringArgument);
                break;
                case StepType.playSound:
                    int whichSound = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;

                        // An empty stringArgument always plays the sound. "melee" plays it only
                        // when a target is within 4 times considerMeleeSize(target). Any other
                        // string never plays it. Example: a size result of 1.5 gives a 6-unit
                        // range.
                        if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == string.Empty || (myTarget != null && actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "melee" && Vector3.Distance(myTransform.position, myTarget.myTransform.position) <= 4 * considerMeleeSize(myTarget)))
                        {
                            actionList.actionList[currentAction].mySounds.Play(whichSound);
                        }
                    break;
                case StepType.applyAuraToTarget:     
                    // Only a controllable actor with a target sends the aura. isSpecial records
                    // whether the current action is marked special and is passed on to the damage
                    // and heal formulas.
                    if (controllable && myTarget != null)
                    {
                        bool isSpecial = false;
                        if (actionList.actionList[currentAction].special)
                        {
                            isSpecial = true;
                        }

                          int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;

                          // Magnitude is the DB base plus stepArgument.y, scaled by
                          // calculateWeaponDamage at base 1 when the aura is a DoT. Duration is
                          // the base plus stepArgument.z.
                          float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                          int identification = myTarget.photonView.viewID;
                          if (DB.auras.auras[whichAura].DoT)
                          {
                              magnitude *= calculateWeaponDamage(1f, myTarget, false, true, isSpecial);
                        }
                          float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;
                          string preppedString = prepareAuraString(identification, whichAura, magnitude, duration);
                          // The header with this actor's view ID is added before the subAction
                          // loop, so every appended entry already follows a valid header.
                          preppedString = photonView.viewID.ToString() + "|" + preppedString;

                          // Only applyAuraToTarget subActions that pass the talent check add
                          // entries here, each for the same target. whichAura, magnitude and
                          // duration are reused for each one.
                          for (int x = 0; x < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; x++)
                          {
                            if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent])
                            {
                                if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.applyAuraToTarget)
                                {
                                  whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;
                                  magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                  if (DB.auras.auras[whichAura].DoT)
                                  {
                                      magnitude *= calculateWeaponDamage(1f, myTarget, false, true, isSpecial);
                                  }
                                  duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.z;
                                  preppedString = preppedString + "|" + prepareAuraString(identification, whichAura, magnitude, duration);
                                }
                            }
                          }

                        // This RPC always goes out when the case runs, because the main aura entry
                        // is always present.
                        photonView.RPC("harmActors", PhotonTargets.All, new object[] { preppedString });
                    }
                break;
                case StepType.flash:
                	        // Brightens the color by 0.5 on each channel above targetColor and
                	        // sets colorSpeed to 1.8. nuclearPoof opens with the same two lines.
                	        actualColor = targetColor + new Color(0.5f, 0.5f, 0.5f);
                	        colorSpeed = 1.8f;
        			        break;
                case StepType.nuclearPoof:
                            actualColor = targetColor + new Color(0.5f, 0.5f, 0.5f);
                            colorSpeed = 1.8f;

                            // Sound 0 of the action plays unless stringArgument is "quiet". The
                            // effect always comes from effect group 1.
                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument != "quiet")
                            {
                                actionList.actionList[currentAction].mySounds.Play(0);
                            }
                            whichEffectNum = 1;
                            freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();

                            float poofX = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            // Both offsets are rolled symmetrically: x within ±stepArgument.x and
                            // y within ±stepArgument.y.
                            poofX = Random.Range(-poofX, poofX);

                            float poofY = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                            poofY = Random.Range(-poofY, poofY);

                            // The y roll also moves z by poofY × 0.578, and stepArgument.z then
                            // lifts y. Example: stepArgument (2, 1, 0.5) with rolls 1.2 and -0.5
                            // gives an offset of (1.2, 0, -0.289).
                            Vector3 poofPoint = new Vector3(myTransform.position.x + poofX, myTransform.position.y + poofY, myTransform.position.z + poofY * 0.578f);

                            poofPoint += new Vector3(0f, actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z, 0f);

                            actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(poofPoint, null, 1f);
                        break;
                case StepType.applyAuraToSelf:
                      if (controllable)
                      {
                          // Works like applyAuraToTarget but addresses this actor's own view ID,
                          // and only needs controllable, not a target.
                          int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                          float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                          int identification = photonView.viewID;

                        bool isSpecial = false;
                        if (actionList.actionList[currentAction].special)
                        {
                            isSpecial = true;
                        }

                          if (DB.auras.auras[whichAura].DoT)
                          {
                              magnitude *= calculateWeaponDamage(1f, myTarget, false, true, isSpecial);
                        }
                          float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;
                          string preppedString = prepareAuraString(identification, whichAura, magnitude, duration);
                          preppedString = photonView.viewID.ToString() + "|" + preppedString;

                        for (int x = 0; x < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; x++)
                        {
                            if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent])
                            {
                                // Only applyAuraToSelf subActions count here. Each one sets
                                // identification back to this actor, then scales its magnitude by
                                // weapon damage for a DoT or heal power for a HoT, both computed
                                // against this actor.
                                if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.applyAuraToSelf)
                                {
                                    identification = photonView.viewID;

                                  whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;
                                  magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                  if (DB.auras.auras[whichAura].DoT)
                                  {
                                      magnitude *= calculateWeaponDamage(1f, this, false, true, isSpecial);
                                  }
                                  else if (DB.auras.auras[whichAura].HoT)
                                  {
                                      magnitude *= calculateHealPower(1f, this, false, isSpecial);
                                  }
                                  duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.z;
                                  preppedString = preppedString + "|" + prepareAuraString(identification, whichAura, magnitude, duration);
                                }
                            }
                        }

                          photonView.RPC("harmActors", PhotonTargets.All, new object[] { preppedString });
                      }
                    break;
                case StepType.summonMinion:
                    if (controllable)
                    {
                        // With stepArgument.z = 1, a minion is summoned only after a slay kill set
                        // freshKill. Any other z value summons unconditionally. freshKill is
                        // cleared either way once the test passes.
                        if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z == 1f && freshKill || actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z != 1f)
                        {
                            freshKill = false;
                      int whichMinion = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                      int whichMinionAction = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;

                      freeSlot = -1;
                      // The loop does not break, so freeSlot ends up as the highest index that is
                      // not in use. If every pool slot is in use, nothing is summoned.
                      for (int x = 0; x < myMinions[whichMinion].pool.Length; x++)
                      {
                          if (!myMinions[whichMinion].pool[x].inUse)
                          {
                              freeSlot = x;
                          }
                      }

                      if (freeSlot != -1)
                      {
                          int livingMinions = 0;
                          Actor weakestMinion = null;
                            // Counts living in-use minions and finds the one with the lowest
                            // health; on a tie the earlier slot is kept.
                            for (int z = 0; z < myMinions[whichMinion].pool.Length; z++)
                            {
                                if (myMinions[whichMinion].pool[z].inUse && myMinions[whichMinion].pool[z].health > 0)
                                {
                                    livingMinions++;
                                    if (weakestMinion == null || weakestMinion != null && weakestMinion.health > myMinions[whichMinion].pool[z].health)
                                    {
                                        weakestMinion = myMinions[whichMinion].pool[z];
                                    }
                                }
                            }
                          // When the living count has reached maxMinions, the weakest minion is
                          // sent a harm entry large enough to kill it, and the new minion is still
                          // spawned in the free slot.
                          if (livingMinions >= myMinions[whichMinion].maxMinions)
                          {
                                int identification = weakestMinion.photonView.viewID;
                            // Damage is the minion's current health plus 10000, e.g. 80 health
                            // gives 10080.
                            float damage = weakestMinion.health + 10000f;
                              string preppedString = prepareHarmString(identification, damage, Vector3.zero, false, 0f);
                              preppedString = photonView.viewID.ToString() + "|" + preppedString;
                                photonView.RPC("harmActors",PhotonTargets.All, new object[]{preppedString});
                          }

                                // Spawns 1.8 × scale.x units along x, so the sign of the scale
                                // picks the side: scale.x = -1 puts the minion 1.8 units to the
                                // left. A freshKill summon uses savedPoint, the slain target's
                                // position, instead.
                                Vector3 spawnPosition = myTransform.position + new Vector3(1.8f * myTransform.localScale.x, 0f, 0f);
                          if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z == 1f)
                          {
                              spawnPosition = savedPoint;
                          }

                                // Passes the pooled minion's view ID, the spawn x and z, and
                                // stepArgument.y as the minion's starting action.
                                motherBrain.summonMinion(myMinions[whichMinion].pool[freeSlot].photonView.viewID, spawnPosition.x, spawnPosition.z, whichMinionAction);
                            }
                        }
                    }
                    break;
                case StepType.consumeHealth:
                    if (controllable)
                    {
                      int identification = photonView.viewID;
                            // Self damage is maxHealth × stepArgument.x; 500 max health with x =
                            // 0.1 costs 50. It goes out through the same harmActors path as other
                            // damage.
                            float damage = stats.maxHealth * actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                      string preppedString = prepareHarmString(identification, damage, Vector3.zero, false, 0f);
                      preppedString = photonView.viewID.ToString() + "|" + preppedString;
                        photonView.RPC("harmActors",PhotonTargets.All, new object[]{preppedString});
                    }
                    break;
                case StepType.bloom:
                    // Only raises bloomPercentage: a lower stepArgument.x leaves a higher current
                    // value as it is.
                    if (motherBrain.bloomPercentage < actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x)
                    {
                        motherBrain.bloomPercentage = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                    }
                    break;
                case StepType.ghostHand:
                      if (myTarget != null && controllable)
                      {
                          // Pulls the target to a point 2 units from this actor along the line
                          // toward the target. Example: actor at origin, target at (6,0,0) gives
                          // (2,0,0).
                          Vector3 pullDirection = (myTarget.myTransform.position - myTransform.position).normalized;
                          Vector3 targetPullPoint = myTransform.position + pullDirection * 2f;

                        // With stepArgument.x = 1, every other living enemy within stepArgument.y
                        // of the target is also pulled, each to 2 units from this actor along its
                        // own direction. Each pull is its own forceTeleport RPC.
                        if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x == 1f)
                        {
                          for (int x = 0; x < motherBrain.actorList.Length; x++)
                          {
                              if (motherBrain.actorList[x] != null && motherBrain.actorList[x] != myTarget && !isAlly(motherBrain.actorList[x]) && motherBrain.actorList[x].health > 0f && Vector3.Distance(myTarget.myTransform.position, motherBrain.actorList[x].myTransform.position) <= actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y)
                              {
                                  pullDirection = (motherBrain.actorList[x].myTransform.position - myTransform.position).normalized;

                                  Vector3 pullPoint = myTransform.position + pullDirection * 2f;

                                  photonView.RPC("forceTeleport", PhotonTargets.All, new object[] { motherBrain.actorList[x].photonView.viewID, pullPoint });
                              }
                          }
                        }

                          // The main target's pull is sent after the extra pulls, using the point
                          // computed before the loop.
                          photonView.RPC("forceTeleport", PhotonTargets.All, new object[] { myTarget.photonView.viewID, targetPullPoint });
                      }
                    break;
                case StepType.dealAutoAttackDamage:
                        // Since && binds tighter than ||, damage is dealt when controllable with a
                        // target and either the step is "melee" and the target is within 4 ×
                        // considerMeleeSize, or the step is not "melee", which has no range check.
                        if (controllable && myTarget != null && Vector3.Distance(myTransform.position, myTarget.myTransform.position) <= 4  * considerMeleeSize(myTarget) && actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "melee" ||
                            controllable && myTarget != null && actionList.actionList[currentAction].steps[currentActionStep].stringArgument != "melee")
                        {
                            float reflectChance = calculateDeflection(myTarget);

                            bool bonusDamage = false;
                            // shatterSpike uses up aura 48 on the target locally, setting its
                            // stacks and duration to 0 before the deflection roll. It is therefore
                            // spent even when this hit is then deflected, and bonusDamage records
                            // it for the ×1.75 below.
                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "shatterSpike" && myTarget.auras[48].stacks > 0)
                            {
                                myTarget.auras[48].stacks = 0;
                                myTarget.auras[48].duration = 0f;

                                bonusDamage = true;
                            }

                            // A deflected hit sends only deflectCommand: no damage, no subActions
                            // and no harmActors. direction is -1 when the target is at or right of
                            // this actor.
                            if (reflectChance > 0f && Random.Range(0f, 100f) < reflectChance)
                            {
                                  float direction = 1f;
                                  if (myTarget.myTransform.position.x >= myTransform.position.x)
                                  {
                                      direction = -1f;
                                  }

                                  photonView.RPC("deflectCommand", PhotonTargets.All, new object[] { myTarget.photonView.viewID, direction, photonView.viewID});
                            }
                            else
                            {
                                bool unblockable = false;
                                // Random.Range(0, 101) yields 0–100, so a result above 25 happens
                                // for 75 of the 101 values and sets unblockable.
                                if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "horrorProc")
                                {
                                    if (Random.Range(0, 101) > 25)
                                    {
                                        unblockable = true;
                                    }
                                }
                                else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "doomProc")
                                {
                                    print ("ding");
                                    // Same roll with a threshold of 10, so unblockable is set for
                                    // 90 of the 101 values.
                                    if (Random.Range(0, 101) > 10)
                                    {
                                        print ("roll failed");
                                        unblockable = true;
                                    }
                                }


                                bool isSpecial = false;
                                if (actionList.actionList[currentAction].special)
                                {
                                    isSpecial = true;
                                }

						                    int identification = myTarget.photonView.viewID;
                            bool crit = calculateCrit(myTarget);

                            float baseDmg = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            // A critical slay triples the base before weapon scaling, e.g. 2
                            // becomes 6.
                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "slay" && crit)
                            {
                                baseDmg *= 3f;
                            }
                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "shatterSpike" && bonusDamage)
                            {
                                baseDmg *= 1.75f;
                            }
                            // flamelash adds stacks × magnitude of the target's aura 24 to the
                            // base. Example: 3 stacks of 0.2 add 0.6.
                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "flamelash" && myTarget.auras[24].stacks > 0)
                            {
                                baseDmg += myTarget.auras[24].stacks * myTarget.auras[24].magnitude;
                            }
                            float damage = calculateWeaponDamage(baseDmg, myTarget, crit, false, isSpecial);

                            // When the computed damage exceeds the target's health as seen here,
                            // freshKill is set and the target's position is stored in savedPoint,
                            // which a later summonMinion step with z = 1 reads.
                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "slay" && damage > myTarget.health)
                            {
                                freshKill = true;
                                savedPoint = myTarget.myTransform.position;
                            }

                            // storedDamage keeps this hit's damage for a later autoHeal step with
                            // stringArgument "storedDamage".
                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "odetteDrain")
                            {
                                storedDamage = damage;
                            }
                            float lifedrain = calculateLifedrain(damage, myTarget);
					                  // The offset points from this actor to the target and has
					                  // length stepArgument.y.
					                  Vector3 offset = (myTarget.myTransform.position - myTransform.position).normalized * actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                            string preppedString = string.Empty;
                            // With unblockable set, the main damage entry is left out and
                            // preppedString stays empty, so the first subAction entry supplies the
                            // header instead.
                            if (!unblockable)
                            {
                                preppedString = prepareHarmString(identification, damage, offset, crit, lifedrain);
                                preppedString = photonView.viewID.ToString() + "|" + preppedString;
                            }

						// One pass over the subActions handles every kind. Each branch appends to
						// preppedString, adding the view ID header when the string is still empty.
						for (int x = 0; x < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; x++)
						{
							if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent])
							{
								// Reads as applyAuraToTarget, or applyAuraOnCrit when this hit
								// crit. The same grouping is used for the aoeDamage and
								// aoeDamageOnCrit pair below.
								if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.applyAuraToTarget ||
									actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.applyAuraOnCrit && crit)
								{
									int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;
									float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
									if (DB.auras.auras[whichAura].DoT)
									{
										magnitude *= calculateWeaponDamage(1f, myTarget, false, true, isSpecial);
									}
									float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.z;
									  string savedString = prepareAuraString(identification, whichAura, magnitude, duration);
									if (preppedString == string.Empty)
									{
										  preppedString = photonView.viewID.ToString() + "|" + savedString;
									}
									else
									{
										  preppedString = preppedString + "|" + savedString;
									}
								}
                                else if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.clearAuraOnTarget)
                                {
                                  int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;
                                  // Clearing an aura is sent as an aura entry with magnitude 0 and
                                  // duration 0.
                                  string savedString = prepareAuraString(identification, whichAura, 0f, 0f);
                                  if (preppedString == string.Empty)
                                  {
                                      preppedString = photonView.viewID.ToString() + "|" + savedString;
                                  }
                                  else
                                  {
                                      preppedString = preppedString + "|" + savedString;
                                  }
                                }
								else if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.aoeDamage ||
									actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.aoeDamageOnCrit && crit)
								{
									// The splash deals stepArgument.x as base damage to enemies
									// within stepArgument.y of the main target, not of this actor.
									// stepArgument.z is the length of each splash offset.
									float magnitude = actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;
									float radius = actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
									float force = actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.z;
									for (int y = 0; y < motherBrain.actorList.Length; y++)
									{
										// The main target is excluded, so it is not hit twice.
										// Each splashed enemy gets its own deflection roll.
										if (motherBrain.actorList[y] != null && motherBrain.actorList[y] != myTarget && !isAlly(motherBrain.actorList[y]) && motherBrain.actorList[y].health > 0f && 
										    Vector3.Distance(motherBrain.actorList[y].myTransform.position, myTarget.myTransform.position) <= radius)
										{
											       reflectChance = calculateDeflection(motherBrain.actorList[y]);
											 if (reflectChance > 0f && Random.Range(0f, 100f) < reflectChance)
											 {
												  float direction = 1f;
												  if (motherBrain.actorList[y].myTransform.position.x >= myTransform.position.x)
												  {
													  direction = -1f;
												  }
												  photonView.RPC("deflectCommand", PhotonTargets.All, new object[] { motherBrain.actorList[y].photonView.viewID, direction, photonView.viewID});
											 }
											 else
											 {
												// The splash keeps its own crit and view ID, so any
												// subAction after this one in the list still sees the
												// main target's.
												bool splashCrit = calculateCrit(motherBrain.actorList[y]);
												damage = calculateWeaponDamage(magnitude, motherBrain.actorList[y], splashCrit, false, isSpecial);
												      lifedrain = calculateLifedrain(damage, motherBrain.actorList[y]);
												offset = (motherBrain.actorList[y].myTransform.position - myTarget.myTransform.position).normalized * force;

												     int splashID = motherBrain.actorList[y].photonView.viewID;
												string savedString = prepareHarmString(splashID, damage, offset, splashCrit, lifedrain);
												if (preppedString == string.Empty)
												{
													  preppedString = photonView.viewID.ToString() + "|" + savedString;
												}
												else
												{
													  preppedString = preppedString + "|" + savedString;
												}
											}
										}
									}
								}
								else if (controllable && actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.reduceCooldownOnCrit && crit)
								{
									// Adds stepArgument.y to the recharge of the special in slot
									// stepArgument.x. The value 99 applies it to every entry of
									// specials instead.
									int whichSpecial = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;

                                    if (whichSpecial != 99)
                                    {
                                        actionList.actionList[specials[whichSpecial]].recharge += actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                    }
                                    else
                                    {
                                        for (int findS = 0; findS < specials.Length; findS++)
                                        {
                                            actionList.actionList[specials[findS]].recharge += actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                        }
                                    }
								}
                              else if (controllable && actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.reduceCooldown)
                                {
                                  int whichSpecial = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;

                                        // Plain reduceCooldown only applies while that special is
                                        // below maxCharges.
                                        if (actionList.actionList[specials[whichSpecial]].charges < actionList.actionList[specials[whichSpecial]].maxCharges)
                                        {
                                            actionList.actionList[specials[whichSpecial]].recharge += actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                        }
                                }
							}
						}
                                // Sent only when something was collected, since an unblockable hit
                                // with no subAction entries leaves the string empty.
                                if (preppedString != string.Empty)
                                {
                            	photonView.RPC("harmActors",PhotonTargets.All, new object[]{preppedString});
                        }
                          }
                      }
                    break;
                case StepType.reduceAllCooldowns:
                    if (controllable)
                    {
                        // Adds stepArgument.x to the recharge of specials 0, 1 and 2.
                        actionList.actionList[specials[0]].recharge += actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;

                        actionList.actionList[specials[1]].recharge += actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;

                        actionList.actionList[specials[2]].recharge += actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                    }
                    break;
                case StepType.auraOfLight:
                      // Does nothing unless coreSkillsAvailable is at least 2.
                      if (coreSkillsAvailable >= 2)
                    {
                          int lowest = -1;
                        for (int x = 0; x < 4; x++)
                        {
                            if (motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero && motherBrain.actorList[x].health > 0f)
                            {
                                // Picks the living hero in slots 0–3 with the lowest health
                                // fraction. Example: 300/500 = 0.6 against 100/400 = 0.25 chooses
                                // the second.
                                if (lowest == -1 || motherBrain.actorList[x].health / motherBrain.actorList[x].stats.maxHealth < motherBrain.actorList[lowest].health / motherBrain.actorList[lowest].stats.maxHealth)
                                {
							            lowest = x;
							          }
						        }
					        }
                          Actor currentTarget = null;
					    Actor secondTarget = null;
					    if (lowest != -1)
					    {
						    currentTarget = motherBrain.actorList[lowest];
					    }
					    // A second target is sought only with talent 12 while this actor has
					    // stacks of aura 57. It is the next lowest fraction, excluding the first.
					    if (myTalents[12] && auras[57].stacks > 0)
					    {
						    int secondLowest = -1;
						    for (int x = 0; x < 4; x++)
						    {
							    if (motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero && motherBrain.actorList[x].health > 0f && x != lowest)
							    {
								    if (secondLowest == -1 || motherBrain.actorList[x].health / motherBrain.actorList[x].stats.maxHealth < motherBrain.actorList[secondLowest].health / motherBrain.actorList[secondLowest].stats.maxHealth)
								    {
									    secondLowest = x;
								    }
							    }
						    }
						    if (secondLowest != -1)
						    {
							    secondTarget = motherBrain.actorList[secondLowest];
						    }
					    }
					
					    if (currentTarget != null)
					    {
						    // The effect from group stepArgument.y and sound 2 play on every
						    // instance; only the controllable one builds and sends the heal.
						    whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                            freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
						    actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(currentTarget.myTransform.position, null, 0f);
						    actionList.actionList[currentAction].mySounds.Play(2);
						    if (controllable)
						    {
							    bool crit = calculateCrit(currentTarget);
							    float multiplyModifier = 1f;
							    // Stacks of aura 57 triple the heal base. Example: stepArgument.x
							    // = 2 becomes 6 before calculateHealPower.
							    if (auras[57].stacks > 0)
							    {
								    multiplyModifier = 3f;
							    }
                                float healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x * multiplyModifier, currentTarget, crit, true);
							    int identification = currentTarget.photonView.viewID;
                                healString = prepareHealString(identification, healing, crit);
                                healString = photonView.viewID.ToString() + "|" + healString;
                            // With no second target the RPC goes out here; otherwise the send
                            // waits so both heals travel in one string.
                            if (secondTarget == null)
                            {
                              photonView.RPC("harmActors",PhotonTargets.All, new object[]{healString});
                            }
                          }
                    }
                      // A second target only exists when a first one did, since both searches use
                      // the same living heroes. healString therefore already has its header when
                      // the second entry is appended.
                      if (secondTarget != null)
                      {
                            whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                        freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                          actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(secondTarget.myTransform.position, null, 0f);
                          if (controllable)
                          {
                              bool crit = calculateCrit(secondTarget);
                              float multiplyModifier = 1f;
                              if (auras[57].stacks > 0)
                              {
                                  multiplyModifier = 3f;
                              }
                              // The second target gets half the base, with the same ×3 from aura
                              // 57, e.g. 2 × 0.5 × 3 = 3.
                              float healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x * 0.5f * multiplyModifier, secondTarget, crit, true);
                              int identification = secondTarget.photonView.viewID;
                              string savedString = prepareHealString(identification, healing, crit);
                              healString += "|" + savedString;

                          photonView.RPC("harmActors",PhotonTargets.All, new object[]{healString});
                        }
                      }
                    }
                    break;
                case StepType.autoHeal:
                    // Heals myTarget with base stepArgument.x, rolling crit against the target.
                    // Subactions can add a self heal, auras or splash heals to the same RPC.
                    if (controllable && myTarget != null)
                    {
                          bool crit = calculateCrit(myTarget);
                        bool isSpecial = false;
                        if (actionList.actionList[currentAction].special)
                        {
                            isSpecial = true;
                        }
                          float healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x, myTarget, crit, isSpecial);
                        // "storedDamage" replaces the computed heal with the last stored
                        // odetteDrain damage times stepArgument.x, e.g. 80 × 0.5 = 40, and forces
                        // a non-crit.
                        if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "storedDamage")
                        {
                            crit = false;
                            healing = storedDamage * actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                        }
                          int identification = myTarget.photonView.viewID;
                          healString = prepareHealString(identification, healing, crit);
                        healString = photonView.viewID.ToString() + "|" + healString;

                          for (int x = 0; x < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; x++)
                          {
                            if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent])
                            {
                                // An autoHeal subAction heals this actor as well, but only when
                                // the main target is someone else, and it reuses the main heal's
                                // crit.
                                if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.autoHeal && myTarget != this)
                                {
                                  healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x, this, crit, isSpecial);
                                  healString = healString + "|" + prepareHealString(photonView.viewID, healing, crit);
                                }
                                else if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.applyAuraToTarget)
                                {
                                  int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;
                                  float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                  // Aura subActions here scale HoT auras by heal power against the
                                  // target. DoT auras get no weapon scaling in this case.
                                  if (DB.auras.auras[whichAura].HoT)
                                  {
                                      magnitude *= calculateHealPower(1f, myTarget, false, isSpecial);
                                  }
                                  float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.z;
                                      string savedString = prepareAuraString(identification, whichAura, magnitude, duration);
                                  healString = healString + "|" + savedString;
                                }
                                else if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.aoeHeal)
                                {
                                  // Heals every other living hero in slots 0–3 within
                                  // stepArgument.y of the main target, using subAction
                                  // stepArgument.x as base and the main heal's crit.
                                  float radius = actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                  for (int y = 0; y < 4; y++)
                                  {
                                      if (motherBrain.actorList[y] != null && motherBrain.actorList[y].isHero && motherBrain.actorList[y].health > 0f && motherBrain.actorList[y] != myTarget && Vector3.Distance(myTarget.myTransform.position, motherBrain.actorList[y].myTransform.position) <= radius)
                                      {
                                          // identification is reused here, so an applyAuraToTarget
                                          // subAction listed after this one addresses the last
                                          // hero healed in this loop.
                                          identification = motherBrain.actorList[y].photonView.viewID;
                                          healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x, motherBrain.actorList[y], crit, isSpecial);
                                          healString = healString + "|" + prepareHealString(identification, healing, crit);
                                    }
                                }
                              }
							}
						}

                          photonView.RPC("harmActors",PhotonTargets.All, new object[]{healString});
                          }
                      break;
                case StepType.warcry:
                    // What this step does depends on its subActions. An aura subAction goes to
                    // every taunt-eligible enemy, a damage subAction hits each one, and with
                    // neither kind it sends a plain taunt.
                    if (controllable)
                    {
                        bool noEnemy = true;
                        bool foundEnemy = false;
                        string savedHarmString = string.Empty;
                        for (int x = 0; x < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; x++)
						{
							if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent])
							{
								// Eligible enemies are tauntable, alive, not allied and have no
								// stacks of aura 65.
								if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.applyAuraToTarget)
								{
                                    noEnemy = false;
                                    foundEnemy = true;
                                    for (int y = 0; y < motherBrain.actorList.Length; y++)
                                    {
                                        if (motherBrain.actorList[y] != null && !isAlly(motherBrain.actorList[y]) &&
                                            motherBrain.actorList[y].tauntable && motherBrain.actorList[y].health > 0f &&
                                            motherBrain.actorList[y].auras[65].stacks <= 0)
                                        {
                                            int identification = motherBrain.actorList[y].photonView.viewID;
                                            int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;
                                            float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                            float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.z;
                                            string preppedString = prepareAuraString(identification, whichAura, magnitude, duration);
                                            if (savedHarmString == string.Empty)
                                            {
                                                savedHarmString = photonView.viewID.ToString() + "|" + preppedString;
                                            }
                                            else
                                            {
                                                savedHarmString += "|" + preppedString;
                                            }
                                    }
                                  }
                                }
                                else if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.dealAutoAttackDamage)
                                {
                                    noEnemy = false;
                                    for (int y = 0; y < motherBrain.actorList.Length; y++)
                                    {
                                        if (motherBrain.actorList[y] != null && !isAlly(motherBrain.actorList[y]) && motherBrain.actorList[y].tauntable && 
                                            motherBrain.actorList[y].health > 0f && motherBrain.actorList[y].auras[65].stacks <= 0)
                                        {
                                            int identification = motherBrain.actorList[y].photonView.viewID;
                                            float reflectChance = calculateDeflection(motherBrain.actorList[y]);

                                            if (reflectChance > 0f && Random.Range(0f, 100f) < reflectChance)
                                            {
                                                  float direction = 1f;
                                                  if (motherBrain.actorList[y].myTransform.position.x >= myTransform.position.x)
                                                  {
                                                      direction = -1f;
                                                  }
                                                  photonView.RPC("deflectCommand", PhotonTargets.All, new object[] { motherBrain.actorList[y].photonView.viewID, direction, photonView.viewID});
                                            }
                                            else
                                            {
                                                bool crit = calculateCrit(motherBrain.actorList[y]);
                                                // foundEnemy is only true when an applyAuraToTarget
                                                // subAction came earlier in the list, so the local
                                                // aura 11 mark is set only in that order.
                                                if (foundEnemy)
                                                {
                                                    motherBrain.actorList[y].auras[11].stacks = 1;
                                                    motherBrain.actorList[y].auras[11].magnitude = DB.auras.auras[11].magnitude;
                                                }
                                                // Damage here always passes true for isSpecial,
                                                // whatever the action's own special flag is, and the
                                                // offset length comes from subAction stepArgument.y.
                                                float damage = calculateWeaponDamage(actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x, motherBrain.actorList[y], crit, false, true);
                                                float lifedrain = calculateLifedrain(damage, motherBrain.actorList[y]);
                                                Vector3 offset = (motherBrain.actorList[y].myTransform.position - myTransform.position).normalized * actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y;
                                                string preppedString = prepareHarmString(identification, damage, offset, crit, lifedrain);
                                                if (savedHarmString == string.Empty)
                                                {
                                                    savedHarmString = photonView.viewID.ToString() + "|" + preppedString;
                                                }
                                                else
                                                {
                                                    savedHarmString += "|" + preppedString;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (savedHarmString != string.Empty)
                        {
                            photonView.RPC("harmActors", PhotonTargets.All, new object[] { savedHarmString });
                        }

                        // noEnemy stays true only when no subAction of the two handled kinds
                        // passed its talent check. It is cleared by such a subAction even if no
                        // enemy qualified.
                        if (noEnemy)
                        {
                            string savedString = string.Empty;
                            for (int y = 0; y < motherBrain.actorList.Length; y++)
                            {
                                if (motherBrain.actorList[y] != null && !isAlly(motherBrain.actorList[y]) && 
                                    motherBrain.actorList[y].tauntable && motherBrain.actorList[y].health > 0f && motherBrain.actorList[y].auras[65].stacks <= 0)
                                {
                                    if (savedString == string.Empty)
                                    {
                                        // The taunt string is this actor's view ID followed by
                                        // each eligible enemy's view ID, e.g. "12|40|41".
                                        savedString = photonView.viewID.ToString() + "|" + motherBrain.actorList[y].photonView.viewID.ToString();
                                    }
                                    else
                                    {
                                        savedString = savedString + "|" + motherBrain.actorList[y].photonView.viewID.ToString();
                                    }
                                }
                            }

                            if (savedString != string.Empty)
                            {
                                photonView.RPC("tauntActors", PhotonTargets.All, new object[] { savedString });
                            }
                        }
                    }
                    break;
                case StepType.healPerTargetHit:
                      // Converts the hit count from an earlier step in this action into a self
                      // heal; nothing happens at zero hits.
                      if (controllable && totalTargetsHit > 0)
                      {
                          float healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x, this, false, true);
                          // Heal power is computed once at base stepArgument.x and then multiplied
                          // by the hit count. The blade rush talent heal instead puts the count
                          // into the base.
                          healing *= totalTargetsHit;
                          int identification = photonView.viewID;
                          healString = prepareHealString(identification, healing, false);
                        healString = photonView.viewID.ToString() + "|" + healString;

                        for (int x = 0; x < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; x++)
						{
							if (actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[x].requiredTalent])
							{
								// Here reduceCooldownOnCrit does not look at crit. It adds
								// stepArgument.y per target hit, e.g. 0.5 × 4 hits = 2.
								if (controllable && actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepType == StepType.reduceCooldownOnCrit)
								{
									int whichSpecial = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.x;
									actionList.actionList[specials[whichSpecial]].recharge += actionList.actionList[currentAction].steps[currentActionStep].subActions[x].stepArgument.y * totalTargetsHit;
								}
							}
						}

                          photonView.RPC("harmActors",PhotonTargets.All, new object[]{healString});

                        // Resetting the count means a second per-hit step in the same action finds
                        // zero and does nothing.
                        totalTargetsHit = 0;
                      }
                  break;
                case StepType.healPerMinionSac:
                    // Heals per minion counted by a forceActionOnMinions step earlier in the
                    // action, then resets that count.
                    if (controllable && totalMinionSac > 0)
                    {
                        float healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x, this, false, true);
                        healing *= totalMinionSac;
                        int identification = photonView.viewID;
                        healString = prepareHealString(identification, healing, false);
                        healString = photonView.viewID.ToString() + "|" + healString;

                        photonView.RPC("harmActors",PhotonTargets.All, new object[]{healString});

                        totalMinionSac = 0;
                    } 
                break;
                case StepType.cooldownReductionPerTargetHit:
                      // Adds stepArgument.y × hits to the recharge of special stepArgument.x, then
                      // resets the count like healPerTargetHit does.
                      if (controllable && totalTargetsHit > 0)
                      {
                            int whichSpecial = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            actionList.actionList[specials[whichSpecial]].recharge += actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y * totalTargetsHit;

                        totalTargetsHit = 0;
                      }
                  break;
                case StepType.spawnEnemy:
                    if (controllable)
                    {
                        // stepArgument.x is cast to the enemy type. onme and ontarget spawn at a
                        // position; ontarget does nothing when there is no target.
                        enemyID whichEnemy = (enemyID)(int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                        if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "onme")
                        {
                            motherBrain.addSpawn(whichEnemy, true, myTransform.position);
                        }
                        else if (myTarget != null && actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "ontarget")
                        {
                            motherBrain.addSpawn(whichEnemy, true, myTarget.myTransform.position);
                        }
                        else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "infront")
                        {
                            // Front is +3 when scale.x is positive (facing right), else -3.
                            if (myTransform.localScale.x > 0f)
                            {
                                motherBrain.addSpawn(whichEnemy, true, myTransform.position + new Vector3(3f, 0f, 0f));
                            }
                            else
                            {
                                motherBrain.addSpawn(whichEnemy, true, myTransform.position + new Vector3(-3f, 0f, 0f));
                            }
                        }
                        else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "right")
                        {
                            // right, left and random all pass (-1, -1, -1) as the position and
                            // differ only in the bool: right passes true, left false.
                            motherBrain.addSpawn(whichEnemy, true, new Vector3(-1f, -1f, -1f));
                        }
                        else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "left")
                        {
                            motherBrain.addSpawn(whichEnemy, false, new Vector3(-1f, -1f, -1f));
                        }
                        else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "random")
                        {
                            // random passes true or false with equal odds.
                            if (Random.Range(0, 2) == 0)
                            {
                                motherBrain.addSpawn(whichEnemy, false, new Vector3(-1f, -1f, -1f));
                            }
                            else
                            {
                                motherBrain.addSpawn(whichEnemy, true, new Vector3(-1f, -1f, -1f));
                            }
                        }
                    }
                    break;
                    case StepType.forceActionOnMinions:
                        if (controllable)
                        {
                            // Resets totalMinionSac and then counts each in-use, not dead minion
                            // of pool stepArgument.x as it is told to start action stepArgument.y.
                            // The count feeds healPerMinionSac.
                            totalMinionSac = 0;

                            int whichMinion = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            int whichMinionAction = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                            for (int x = 0; x < myMinions[whichMinion].pool.Length; x++)
                            {
                                if (myMinions[whichMinion].pool[x].inUse && !myMinions[whichMinion].pool[x].dead)
                                {
                                    totalMinionSac++;
                                    myMinions[whichMinion].pool[x].photonView.RPC ("startAction", PhotonTargets.All, new object[]{whichMinionAction});
                                }
                            }
                        }
                    break;
                case StepType.despawnEnemiesByType:
                    if (controllable)
                    {
                        // Matches non-hero actors whose enemyType cast to int equals
                        // stepArgument.x and that are alive and in use.
                        int whichType = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                        for (int x = 0; x < motherBrain.actorList.Length; x++)
                        {
                            if (motherBrain.actorList[x] != null && !motherBrain.actorList[x].isHero && (int)motherBrain.actorList[x].enemyType == whichType && motherBrain.actorList[x].health > 0 && motherBrain.actorList[x].inUse)
                            {
                                // Health is written directly on this instance; no RPC is sent from
                                // this case.
                                motherBrain.actorList[x].health = 0f;
                            }
                        }
                    }
                    break;
                    case StepType.aoeSound:
                    // Runs on every instance, not just the controllable one. It counts living
                    // enemies within stepArgument.y of savedPoint and plays sound stepArgument.x
                    // once if there is at least one.
                    totalTargetsHit = 0;
                    for (int x = 0; x < motherBrain.actorList.Length; x++)
                    {
                        if (motherBrain.actorList[x] != null && !isAlly(motherBrain.actorList[x]) && motherBrain.actorList[x].health > 0f && Vector3.Distance(savedPoint, motherBrain.actorList[x].myTransform.position) <= actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y)
						    {
						    	totalTargetsHit++;
						    }
					  }
					  if (totalTargetsHit > 0)
					  {
						    actionList.actionList[currentAction].mySounds.Play((int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x);
					  }
                    break;
                case StepType.aoeDamage:
					  if (controllable)
					  {
						    // Only a controllable actor applies the area hit. The count of enemies
						    // not deflected is left in totalTargetsHit for later per-hit steps.
						    totalTargetsHit = 0;
						    Vector3 savedPos = Vector3.zero;
						    float radius = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
						    // The center is savedPoint for "point", this actor for "self", and
						    // otherwise the target. With no target it stays at the origin.
						    if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "point")
						    {
							    savedPos = savedPoint;
						    }
                        else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "self")
                        {
                            savedPos = myTransform.position;
                        }
						    else if (myTarget != null)
						    {
							    savedPos = myTarget.myTransform.position;
						    }
						    string savedHarmString = string.Empty;
						    for (int x = 0; x < motherBrain.actorList.Length; x++)
						    {
							    if (motherBrain.actorList[x] != null && !isAlly(motherBrain.actorList[x]) && motherBrain.actorList[x].health > 0f && 
							        Vector3.Distance(savedPos, motherBrain.actorList[x].myTransform.position) <= radius)
							    {
									float reflectChance = calculateDeflection(motherBrain.actorList[x]);
								// Deflection is rolled only when the step deals damage; direction
								// is measured from the blast center.
								if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x != 0f && reflectChance > 0f && Random.Range(0f, 100f) < reflectChance)
								{
									  float direction = 1f;
									  if (motherBrain.actorList[x].myTransform.position.x >= savedPos.x)
									  {
										  direction = -1f;
									  }
									  photonView.RPC("deflectCommand", PhotonTargets.All, new object[] { motherBrain.actorList[x].photonView.viewID, direction, photonView.viewID});
								}
							    else
                                    {
                                        totalTargetsHit++;
                                        bool isSpecial = false;
                                        // crit stays false when stepArgument.x is 0, so auraOnCrit
                                        // subActions can only fire on a damaging blast.
                                        bool crit = false;
									    if (actionList.actionList[currentAction].special)
									    {
										    isSpecial = true;
									    }
									    int identification = motherBrain.actorList[x].photonView.viewID;
									    if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x != 0f)
									    {
										    crit = calculateCrit(motherBrain.actorList[x]);
										    float damage = calculateWeaponDamage(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x, motherBrain.actorList[x], crit, false, isSpecial);
										    float lifedrain = calculateLifedrain(damage, motherBrain.actorList[x]);
										    Vector3 offset = (motherBrain.actorList[x].myTransform.position - savedPos).normalized * actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;
										    string preppedString = prepareHarmString(identification, damage, offset, crit, lifedrain);
										
										    if (savedHarmString == string.Empty)
										    {
											    savedHarmString = photonView.viewID.ToString() + "|" + preppedString;
										    }
										    else
										    {
											    savedHarmString += "|" + preppedString;
										    }
									    }

									    for (int y = 0; y < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; y++)
									    {
										    if (actionList.actionList[currentAction].steps[currentActionStep].subActions[y].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[y].requiredTalent])
										    {
											    if (actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepType == StepType.applyAuraToTarget)
											    {
												    int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.x;
												    float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.y;
												    if (DB.auras.auras[whichAura].DoT)
												    {
													    magnitude *= calculateWeaponDamage(1f, motherBrain.actorList[x], false, true, isSpecial);
												    }
												    float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.z;
												
												    string preppedString = prepareAuraString(identification, whichAura, magnitude, duration);
												    if (savedHarmString == string.Empty)
												    {
													    savedHarmString = photonView.viewID.ToString() + "|" + preppedString;
												    }
												    else
												    {
													    savedHarmString += "|" + preppedString;
												    }
											    }
											    else if (actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepType == StepType.auraOnCrit && crit)
											    {
												    // auraOnCrit builds its entry the same way as
												    // applyAuraToTarget, but only when this enemy's
												    // damage crit.
												    int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.x;
												    float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.y;
												    if (DB.auras.auras[whichAura].DoT)
												    {
													    magnitude *= calculateWeaponDamage(1f, motherBrain.actorList[x], false, true, isSpecial);
												    }
												    float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.z;
												
												    string preppedString = prepareAuraString(identification, whichAura, magnitude, duration);
												    if (savedHarmString == string.Empty)
												    {
													    savedHarmString = photonView.viewID.ToString() + "|" + preppedString;
												    }
												    else
												    {
													    savedHarmString += "|" + preppedString;
												    }
											    }
											    else if (actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepType == StepType.playSound && totalTargetsHit > 0)
                                                {
                                                    // totalTargetsHit has already been raised for this
                                                    // enemy, so the test always passes here and the
                                                    // sound plays once for each enemy hit.
                                                    actionList.actionList[currentAction].mySounds.Play((int)actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.x);
                                                }
                                            }
									    }
                                    }
							    }
						    }

						    if (savedHarmString != string.Empty)
						    {
							    photonView.RPC("harmActors",PhotonTargets.All, new object[]{savedHarmString});
						    }
					    }
				    break;
                case StepType.groupHeal:
					  // healString is reset because it is declared outside the switch and may hold
					  // text from an earlier step in this loop.
					  healString = string.Empty;
                    float healRadius = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;
                    // A hero caster heals heroes in slots 0–3 within stepArgument.z of itself. A
                    // non-hero caster with AI set heals allied non-hero AI actors around itself or
                    // savedPoint.
                    if (isHero)
                    {
                        for (int x = 0; x < 4; x++)
                        {
                            // The Length check stops the loop at the end of a shorter actor list.
                            if (motherBrain.actorList.Length > x && motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero &&
                                motherBrain.actorList[x].health > 0f &&
                                Vector3.Distance(myTransform.position, motherBrain.actorList[x].myTransform.position) <= healRadius)
                            {
                                // An effect index of -1 plays no effect. Effects run on every
                                // instance and follow the healed actor's transform.
                                if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y != -1f)
                                {
                                    whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                                    freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                                    actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(motherBrain.actorList[x].myTransform.position, motherBrain.actorList[x].myTransform, 1f);
                                }
                                // Only the controllable instance rolls crit, computes heal power
                                // and builds entries. The aura subActions here add no DoT or HoT
                                // scaling.
                                if (controllable)
                                {
                                    bool crit = calculateCrit(motherBrain.actorList[x]);
                                    bool isSpecial = false;
                                    if (actionList.actionList[currentAction].special)
                                    {
                                        isSpecial = true;
                                    }
                                    float healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x, motherBrain.actorList[x], crit, isSpecial);
                                    int identification = motherBrain.actorList[x].photonView.viewID;
                                    if (healString == string.Empty)
                                    {
                                        healString = prepareHealString(identification, healing, crit);
                                        healString = photonView.viewID.ToString() + "|" + healString;
                                    }
                                    else
                                    {
                                        healString += "|" + prepareHealString(identification, healing, crit);
                                    }

                                    for (int y = 0; y < actionList.actionList[currentAction].steps[currentActionStep].subActions.Length; y++)
                                    {
                                        if (actionList.actionList[currentAction].steps[currentActionStep].subActions[y].requiredTalent < 0 || myTalents[actionList.actionList[currentAction].steps[currentActionStep].subActions[y].requiredTalent])
                                        {
                                            if (actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepType == StepType.applyAuraToTarget)
                                            {
                                                int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.x;
                                                float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.y;
                                                float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].subActions[y].stepArgument.z;
                                                string savedString = prepareAuraString(identification, whichAura, magnitude, duration);
                                                if (healString == string.Empty)
                                                {
                                                    healString = photonView.viewID.ToString() + "|" + savedString;
                                                }
                                                else
                                                {
                                                    healString = healString + "|" + savedString;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (!isHero && AI)
                    {
                        // "point" centers the search on savedPoint; anything else uses this
                        // actor's position.
                        Vector3 checkPos = Vector3.zero;
                        if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "point")
                        {
                            checkPos = savedPoint;
                        }
                        else
                        {
                            checkPos = myTransform.position;
                        }
                        for (int x = 0; x < motherBrain.actorList.Length; x++)
                        {
							// Only in-use allied non-hero actors with AI set are healed; there is
							// no aura subAction handling on this branch.
							if (motherBrain.actorList[x] != null && !motherBrain.actorList[x].isHero && isAlly(motherBrain.actorList[x]) &&
								motherBrain.actorList[x].AI && motherBrain.actorList[x].inUse && motherBrain.actorList[x].health > 0f &&
								Vector3.Distance(checkPos, motherBrain.actorList[x].myTransform.position) <= healRadius)
							{
									if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y != -1f)
									{
                                        whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                                            freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                                            actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(motherBrain.actorList[x].myTransform.position, motherBrain.actorList[x].myTransform, 1f);
									}
									if (controllable)
									{
										  bool crit = calculateCrit(motherBrain.actorList[x]);
                                        bool isSpecial = false;
                                        if (actionList.actionList[currentAction].special)
                                        {
                                            isSpecial = true;
                                        }
											   float healing = calculateHealPower(actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x, motherBrain.actorList[x], crit, isSpecial);
										  int identification = motherBrain.actorList[x].photonView.viewID;
										  if (healString == string.Empty)
										  {
											  healString = prepareHealString(identification, healing, crit);
											    healString = photonView.viewID.ToString() + "|" + healString;
										  }
										  else
										  {
											    healString = healString + "|" + prepareHealString(identification, healing, crit);
									      }
								    }
							    }
						    }
                    }
                    // Both branches share this single send, which needs controllable and at least
                    // one entry.
                    if (controllable && healString != string.Empty)
                    {
                        photonView.RPC("harmActors", PhotonTargets.All, new object[] { healString });
                    }
                    break;
                case StepType.groupEffect:
                    // Plays effect stepArgument.x on each living hero in slots 0–3, attached to
                    // that hero. It runs on every instance and sends nothing.
                    for (int x = 0; x < 4; x++)
                    {
                        if (motherBrain.actorList.Length > x && motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero &&
                            motherBrain.actorList[x].health > 0f)
                        {
                            whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                            actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(motherBrain.actorList[x].myTransform.position, motherBrain.actorList[x].myTransform, 1f);
                        }
                    }
                    break;
                case StepType.inspire:
                    // Runs on every instance: each living hero in slots 0–3 gets effect
                    // stepArgument.x, skipped when it is -1, and resetAllCooldowns. healString is
                    // cleared but not used.
                    healString = string.Empty;
						  for (int x = 0; x < 4; x++)
						  {
                        if (motherBrain.actorList.Length > x && motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero &&
                            motherBrain.actorList[x].health > 0f)
                        {
							      if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x != -1f)
							      {
                            whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                            actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(motherBrain.actorList[x].myTransform.position, motherBrain.actorList[x].myTransform, 1f);
								}
								// The cooldown reset is called directly rather than through an
								// RPC.
								motherBrain.actorList[x].resetAllCooldowns();
							}
						}
                break;
                case StepType.groupAura:
                    if (controllable)
                    {
                          bool isSpecial = false;
                        if (actionList.actionList[currentAction].special)
                        {
                            isSpecial = true;
                        }
						    // The header is set first, so the RPC below is sent even when no hero
						    // qualifies, and then carries only the view ID.
						    healString = photonView.viewID.ToString();
                        for (int x = 0; x < 4; x++)
                        {
                            if (motherBrain.actorList.Length > x && motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero &&
                                motherBrain.actorList[x].health > 0f)
                            {
                                int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                                float magnitude = DB.auras.auras[whichAura].magnitude + actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                                int identification = motherBrain.actorList[x].photonView.viewID;
                                if (DB.auras.auras[whichAura].DoT)
                                {
                                    magnitude *= calculateWeaponDamage(1f, motherBrain.actorList[x], false, true, isSpecial);
                                }
                                else if (DB.auras.auras[whichAura].HoT)
                                {
                                    magnitude *= calculateHealPower(1f, motherBrain.actorList[x], false, isSpecial);
                                }
                                float duration = DB.auras.auras[whichAura].duration + actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;

                                string savedString = prepareAuraString(identification, whichAura, magnitude, duration);
                                healString = healString + "|" + savedString;
                            }
                        }
                        // Every living hero in slots 0–3 gets the same aura, each with its own DoT
                        // or HoT scaling against that hero.
                        photonView.RPC("harmActors", PhotonTargets.All, new object[] { healString });
                    }
                    break;
                case StepType.bardBuff:
                    if (controllable)
                    {
                        bool isSpecial = false;
                        if (actionList.actionList[currentAction].special)
                        {
                            isSpecial = true;
                        }
					    // Buffs living heroes in slots 0–3 within stepArgument.z of this actor,
					    // with a magnitude taken from the caster's own stats.
					    healString = photonView.viewID.ToString ();
				        float arcRange = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;
						for (int x = 0; x < 4; x++)
						{
							if (motherBrain.actorList.Length > x && motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero &&
								motherBrain.actorList[x].health > 0f && Vector3.Distance (myTransform.position, motherBrain.actorList[x].myTransform.position) <= arcRange)
							{
                                int whichAura = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                                float magnitude = 0f;
                                // "crit" uses critChance, "skillpower" uses abilityPower, and
                                // anything else uses weaponPower, each times stepArgument.y.
                                // Example: weaponPower 50 × 0.2 = 10.
                                if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "crit")
                                {
                                    magnitude = stats.critChance * actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                                }
                                else if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "skillpower")
                                {
                                    magnitude = stats.abilityPower * actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                                }
                                else
                                {
                                    magnitude = stats.weaponPower * actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                                }
                                int identification = motherBrain.actorList[x].photonView.viewID;
                                // Duration is the DB base only, since stepArgument.z is already
                                // used as the range.
                                float duration = DB.auras.auras[whichAura].duration;

                                string savedString = prepareAuraString(identification, whichAura, magnitude, duration);
                                healString = healString + "|" + savedString;
                            }
                        }
                        photonView.RPC("harmActors", PhotonTargets.All, new object[] { healString });
                    }
                    break;
                case StepType.playEffectOnSelf:
                    whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                    freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                    // stepArgument.z = 1 attaches the effect to this actor's transform.
                    // stepArgument.y = 1 passes scale.x as the size, which is negative while the
                    // actor is flipped.
                    Transform savedTransform = null;
                    float savedSize = 1f;
                    if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z == 1f)
                    {
                        savedTransform = myTransform;
                    }
                    if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y == 1f)
                    {
                        savedSize = myTransform.localScale.x;
                    }
                    actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(myTransform.position, savedTransform, savedSize);
                    break;
                case StepType.playEffectOnPoint:
                        whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                        freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();

                          // "stampede" passes size 1 when savedPoint is left of x = 0 and -1
                          // otherwise. Every other string plays at savedPoint with size 1.
                          if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "stampede")
                          {
                              if (savedPoint.x < 0f)
                              {
                                  actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(savedPoint, null, 1f);
                              }
                              else
                              {
                                  actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(savedPoint, null, -1f);
                              }
                          }
                          else
                          {
                                actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(savedPoint, null, 1f);
                            }
                    break;
                case StepType.projectileEffect:
                        if (myTarget != null && controllable)
                        {
                            whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            // The free slot is chosen here, before the RPC, so every client is
                            // told the same slot index.
                            freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                            
                          float distance = actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y;
                          int actionOnContact = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;
                          // deployProjectile carries the action, effect group, slot,
                          // stepArgument.y as distance and the target's current position.
                          photonView.RPC("deployProjectile",PhotonTargets.All, new object[]{currentAction, whichEffectNum, freeSlot, distance, myTarget.myTransform.position});
                          // projectileTarget and actionOnContact (stepArgument.z) are only written
                          // on this instance's copy of the effect; they are not in the RPC.
                          actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].projectileTarget = myTarget;
                          actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].actionOnContact = actionOnContact;
                        }
                    break;
                case StepType.drainHealProjectile:
                        if (myTarget != null && controllable)
                        {
						    // Picks the living hero in slots 0–3 with the lowest health fraction
						    // as the projectile's receiver; a target is still required and its
						    // position is sent as the second point.
						    Actor lowestHeroActor = null;
						    for (int x = 0; x < 4; x++)
						    {
                                if (motherBrain.actorList.Length > x && motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero &&
                                    motherBrain.actorList[x].health > 0f)
                                {
							        // A strictly greater test means ties keep the earlier slot.
							        if (lowestHeroActor == null || (lowestHeroActor != null && lowestHeroActor.health / lowestHeroActor.stats.maxHealth > motherBrain.actorList[x].health / motherBrain.actorList[x].stats.maxHealth))
							        {
								        lowestHeroActor = motherBrain.actorList[x];
							        }
                                }
						    }
						    if (lowestHeroActor != null)
						    {
                                whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                                freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                                
                            	int actionOnContact = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z;
                            photonView.RPC("deployDrainProjectile",PhotonTargets.All, new object[]{currentAction, whichEffectNum, freeSlot, lowestHeroActor.myTransform.position, myTarget.myTransform.position});
                            actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].projectileTarget = lowestHeroActor;
                            actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].actionOnContact = actionOnContact;
							    // A positive stepArgument.y adds a second projectile to the next
							    // lowest hero, using a freshly queried slot and the same
							    // actionOnContact.
							    if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y > 0f)
							    {
								    Actor secondHeroActor = null;
								    for (int x = 0; x < 4; x++)
								    {
                                        if (motherBrain.actorList.Length > x && motherBrain.actorList[x] != null && motherBrain.actorList[x].isHero &&
                                            motherBrain.actorList[x].health > 0f && motherBrain.actorList[x] != lowestHeroActor)
                                        {
									        if (secondHeroActor == null || (secondHeroActor != null && secondHeroActor.health / secondHeroActor.stats.maxHealth > motherBrain.actorList[x].health / motherBrain.actorList[x].stats.maxHealth))
									        {
										        secondHeroActor = motherBrain.actorList[x];
									        }
                                        }
								    }
								    if (secondHeroActor != null)
								    {
									    freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
									    photonView.RPC("deployDrainProjectile",PhotonTargets.All, new object[]{currentAction, whichEffectNum, freeSlot, secondHeroActor.myTransform.position, myTarget.myTransform.position});
									    actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].projectileTarget = secondHeroActor;
									    actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].actionOnContact = actionOnContact;
								    }
							    }
							  }
						  }
                    break;
                case StepType.playEffectOnTarget:
                        if (myTarget != null)
                        {
                            whichEffectNum = (int)actionList.actionList[currentAction].steps[currentActionStep].stepArgument.x;
                            freeSlot = actionList.actionList[currentAction].myEffects[whichEffectNum].queryNextAvailable();
                          // savedTransform and savedSize are the locals declared in
                          // playEffectOnSelf; switch sections share one scope, so here they are
                          // only reassigned.
                          savedTransform = null;
                          savedSize = 1f;
                          if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.z == 1f)
                          {
                              savedTransform = myTarget.myTransform;
                          }
                          // stepArgument.y = 1 sizes the effect by the target's scale.x, 2 by this
                          // actor's, and any other value uses 1.
                          if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y == 1f)
                          {
                              savedSize = myTarget.myTransform.localScale.x;
                          }
                          else if (actionList.actionList[currentAction].steps[currentActionStep].stepArgument.y == 2f)
                          {
                              savedSize = myTransform.localScale.x;
                          }
                            // Empty stringArgument always plays, "melee" needs the target within 4
                            // × considerMeleeSize, and any other string plays nothing.
                            if (actionList.actionList[currentAction].steps[currentActionStep].stringArgument == string.Empty ||
                                actionList.actionList[currentAction].steps[currentActionStep].stringArgument == "melee" && Vector3.Distance(myTransform.position, myTarget.myTransform.position) <= 4 * considerMeleeSize(myTarget))
                            {
                                actionList.actionList[currentAction].myEffects[whichEffectNum].effects[freeSlot].Play(myTarget.myTransform.position, savedTransform, savedSize);
                            }
                        }
                    break;
                }
            }

    	    // Advances to the next step unless a case ended the action; a step skipped by the
    	    // talent test also advances here.
    	    if (currentAction != -1)
            {
            	currentActionStep++;
            }
        }
    }
}
