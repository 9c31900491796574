/*
 * Runs one frame of an actor's behaviour. automation() ticks timers and handles death, then walks
 * an if/else chain that picks exactly one behaviour for a living actor: crowd control from auras,
 * charging, running the current action, random wandering, looking for a target, or ranged or melee
 * pursuit of myTarget. After that it recharges special-action charges. Every RPC here
 * (startAction, startActionWithRandomTarget, pulseCompletion) is sent only by the controllable
 * copy, to all clients. All copies move and animate locally from shared fields such as
 * targetLocation, swingTimer, currentAction and motherBrain.actorList. Smaller helpers compute
 * skill haste, pick the nearest enemy, decay slide and wiggle offsets, and build a pipe-separated
 * aura string.
 */
using System.Globalization;
using UnityEngine;

public partial class Actor : Photon.MonoBehaviour
{
    /// <summary>
    /// Advances this actor by Time.deltaTime. The death check, the dead branch and the living
    /// branch are mutually exclusive, but the charge recharge block at the end runs for every
    /// controllable actor, dead or alive.
    /// </summary>
    void automation()
    {
        handleAuraLinks();

        // Both timers only count down here and may end slightly below zero. The code elsewhere
        // treats anything at or below zero as expired, so the overshoot is harmless.
        if (counterCooldown > 0f)
        {
            counterCooldown -= Time.deltaTime;
        }
        if (suppressPositionSync > 0f)
        {
            suppressPositionSync -= Time.deltaTime;
        }

        // autosSilenced is set when silence (aura 40) should also stop auto attacks. It gates every
        // autoAttacks RPC below, but specials can still fire.
        bool autosSilenced = false;
        // Computed once per frame before any branch, so every auto-attack path below sees the same
        // value.
        if (silenceDisablesAutos && auras[(int)auraID.oneMoreSpell].stacks > 0)
        {
            autosSilenced = true;
        }

        // Only the controllable copy decides death, and only while endingSequence is false, so an
        // actor cannot die once the ending has begun. dead is set before the RPC so that this
        // branch fires once rather than every frame until the death action arrives.
        if (controllable && health <= 0f && dead == false)
        {
            if (endingSequence == false)
            {
                dead = true;

                photonView.RPC("startAction", PhotonTargets.All, deathAction);
            }
        }
        else if (dead == true)
        {
            // A dead actor keeps advancing and executing its current action, which lets the death
            // action play out. Nothing else in the living branch runs for it.
            currentActionTime += Time.deltaTime;

            executeAction();

            // Flicker hides and shows the actor by toggling its y between 0 and 1000 about every
            // 0.1 s. Adding 0.1 to flickerTimer, rather than setting it, keeps the rhythm steady
            // when a frame overshoots.
            if (flicker == true)
            {
                if (flickerTimer <= 0f)
                {
                    if (myTransform.position.y == 0f)
                    {
                        myTransform.position = new Vector3(myTransform.position.x, 1000f, myTransform.position.z);
                    }
                    else
                    {
                        myTransform.position = new Vector3(myTransform.position.x, 0f, myTransform.position.z);
                    }

                    flickerTimer += 0.1f;
                }
                else
                {
                    flickerTimer -= Time.deltaTime;
                }
            }
        }
        else
        {
            // When meleeToggleRange is positive, melee mode is chosen by distance and scaled by
            // the target's size. For example, a range of 3 against a target with sizeModifier 1.5
            // means melee within 4.5 units and ranged beyond that.
            if (meleeToggleRange > 0f)
            {
                if (myTarget != null && Vector3.Distance(myTransform.position, myTarget.myTransform.position) <= meleeToggleRange * myTarget.sizeModifier)
                {
                    melee = true;
                }
                else
                {
                    melee = false;
                }
            }

            passiveRegen();

            // Constant actions pulse on a timer that runs faster with haste. With
            // constantActionDelay 5 and calculateHaste() returning 1.25, it fires about every 4 s.
            // Adding the delay back, instead of resetting the timer, carries over any overshoot.
            if (controllable == true && constantAction != -1 && endingSequence == false)
            {
                constantActionTimer -= Time.deltaTime * calculateHaste();

                if (constantActionTimer <= 0f)
                {
                    constantActionTimer += constantActionDelay;

                    photonView.RPC("pulseCompletion", PhotonTargets.All, constantAction, myTransform.position);
                }
            }
            // The victory action is pulsed once. Clearing victoryAction to -1 stops it from
            // repeating on later frames of the ending sequence.
            if (controllable == true && endingSequence == true && victoryAction != -1)
            {
                photonView.RPC("pulseCompletion", PhotonTargets.All, victoryAction, myTransform.position);
                victoryAction = -1;
            }

            // The target is dropped when it has no health left. For AI actors it is also dropped
            // when it carries aura slot 68. An AI actor left without a target immediately queues a
            // random one.
            if (myTarget && myTarget.health <= 0f || (myTarget != null && myTarget.auras[68].stacks > 0 && AI == true))
            {
                myTarget = null;
            }

            if (myTarget == null && AI == true && controllable == true)
            {
                queueRandomTarget();
            }

            // Queued commands are handled before the crowd-control checks, so an aura that
            // disables the actor this frame can still override a command that was just applied.
            handleQueuedCommands();

            // isCCd is recomputed every frame. The recharge code and the turnBlack check near the
            // end read it after this chain.
            isCCd = false;
            // Each crowd-control branch resets the actor to idle with no action, no swing timer
            // and no motion. The branches are checked in priority order, so only the first
            // matching aura applies in a frame.
            if (auras[48].stacks > 0 && immuneToCC == false)       //  analgesic causes a targeted character to stagger
            {
                isCCd = true;

                myState = ActorState.idle;
                currentAction = -1;
                currentActionTime = 0f;
                swingTimer = 0f;
                currentVector = Vector3.zero;

                if (activeSpriteGroup != statusAnimations[2].spriteGroup)
                {
                    animate(statusAnimations[2].spriteGroup, statusAnimations[2].clip);

                    // An animator speed of zero freezes the stagger pose rather than playing it.
                    mySpriteGroups[statusAnimations[2].spriteGroup].myAnimator.speed = 0f;
                }

                if (myTarget != null && melee == true && controllable == true)
                {
                    // Even while disabled, a controllable melee actor keeps its melee offset
                    // around the target up to date, so it can resume at once when the aura ends.
                    reexamineMeleeOffset();
                }
            }
            else if (auras[68].stacks > 0)
            {
                isCCd = true;

                myState = ActorState.idle;
                currentAction = -1;
                currentActionTime = 0f;
                swingTimer = 0f;
                currentVector = Vector3.zero;

                animate(1, string.Empty);

                mySpriteGroups[1].myAnimator.speed = 0f;

                if (myTarget != null && melee == true && controllable == true)
                {
                    reexamineMeleeOffset();
                }
            }
            else if (auras[12].stacks > 0 && immuneToCC == false)
            {
                isCCd = true;

                myState = ActorState.idle;
                currentAction = -1;
                currentActionTime = 0f;
                swingTimer = 0f;
                currentVector = Vector3.zero;

                // Clip 1 plays when the aura's remaining duration fits within that clip's
                // duration, and clip 0 plays for longer durations. For example, with a clip
                // duration of 1, an aura with 0.8 s left plays clip 1 and one with 3 s left plays
                // clip 0.
                if (auras[12].duration <= statusAnimations[1].duration)
                {
                    if (activeSpriteGroup != statusAnimations[1].spriteGroup)
                    {
                        animate(statusAnimations[1].spriteGroup, statusAnimations[1].clip);
                    }
                }
                else
                {
                    if (activeSpriteGroup != statusAnimations[0].spriteGroup)
                    {
                        animate(statusAnimations[0].spriteGroup, statusAnimations[0].clip);
                    }
                }

                if (myTarget != null && melee == true && controllable == true)
                {
                    reexamineMeleeOffset();
                }
            }
            else if (((auras[15].stacks > 0 && immuneToCC == false) || (auras[26].stacks > 0 && immuneToCC == false) || (auras[31].stacks > 0 && immuneToCC == false)))      //  xp's fascination, vendi's bribe or elder god's defense causes a targeted character to stagger
            {
                isCCd = true;
                myState = ActorState.idle;
                currentAction = -1;
                currentActionTime = 0f;
                swingTimer = 0f;
                currentVector = Vector3.zero;

                if (activeSpriteGroup != statusAnimations[2].spriteGroup)
                {
                    animate(statusAnimations[2].spriteGroup, statusAnimations[2].clip);
                }

                // The speed is set back to 1 every frame because the earlier stagger branch leaves
                // the same animator frozen at speed 0.
                mySpriteGroups[statusAnimations[2].spriteGroup].myAnimator.speed = 1f;

                if (myTarget != null && melee == true && controllable == true)
                {
                    reexamineMeleeOffset();
                }
            }
            else if ((auras[19].stacks > 0 && immuneToCC == false) || (auras[25].stacks > 0 && immuneToCC == false))     //  fury spores and chronos rewind causes the targeted character to run a random direction 
            {
                isCCd = true;
                myState = ActorState.idle;
                currentAction = -1;
                currentActionTime = 0f;
                swingTimer = 0f;

                if (activeSpriteGroup != statusAnimations[3].spriteGroup)
                {
                    animate(statusAnimations[3].spriteGroup, statusAnimations[3].clip);
                }

                if (Vector3.Distance(myTransform.position, targetLocation) > 0.2f)
                {
                    if ((targetLocation.x < myTransform.position.x && myTransform.localScale.x > 0f) || (targetLocation.x > myTransform.position.x && myTransform.localScale.x < 0f))
                    {
                        myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                    }

                    Vector3 normalizedDirection = (targetLocation - myTransform.position).normalized;

                    normalizedDirection *= moveSpeed;

                    myTransform.position += normalizedDirection * Time.deltaTime;

                    currentVector = normalizedDirection;
                }
                else if (Vector3.Distance(myTransform.position, targetLocation) <= 0.2f && controllable == true)
                {
                    // The new point is within ±4 units on x and z, clamped to the arena.
                    // borders[3] and borders[2] bound x from below and above, and borders[1] and
                    // borders[0] bound z the same way. y is always 0.
                    Vector3 wanderPoint = new Vector3(myTransform.position.x + Random.Range(-4f, 4f), 0f, myTransform.position.z + Random.Range(-4f, 4f));

                    if (wanderPoint.x > motherBrain.borders[2].position.x)
                    {
                        wanderPoint = new Vector3(motherBrain.borders[2].position.x, 0f, wanderPoint.z);
                    }
                    else if (wanderPoint.x < motherBrain.borders[3].position.x)
                    {
                        wanderPoint = new Vector3(motherBrain.borders[3].position.x, 0f, wanderPoint.z);
                    }
                    if (wanderPoint.z > motherBrain.borders[0].position.z)
                    {
                        wanderPoint = new Vector3(wanderPoint.x, 0f, motherBrain.borders[0].position.z);
                    }
                    else if (wanderPoint.z < motherBrain.borders[1].position.z)
                    {
                        wanderPoint = new Vector3(wanderPoint.x, 0f, motherBrain.borders[1].position.z);
                    }

                    moveCommand(wanderPoint);
                }

                if (myTarget != null && melee == true && controllable == true)
                {
                    reexamineMeleeOffset();
                }
            }
            else if (myState == ActorState.autoAction || myState == ActorState.specialAction)
            {
                // The swing timer keeps running while an action plays, so the next auto attack can
                // be ready as soon as this one ends.
                advanceSwingTimer();

                // chargeAction above -1 means the actor is rushing its target before starting that
                // action. Each copy moves it locally, and only the controllable copy starts the
                // action.
                if (chargeAction != -1)
                {
                    if (myTarget != null && myTarget.health > 0f)
                    {
                        if (activeSpriteGroup != 1)
                        {
                            animate(1, string.Empty);
                        }

                        if ((myTarget.myTransform.position.x < myTransform.position.x && myTransform.localScale.x > 0f) || (myTarget.myTransform.position.x > myTransform.position.x && myTransform.localScale.x < 0f))
                        {
                            myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                        }

                        Vector3 normalizedDirection = (myTarget.myTransform.position - myTransform.position).normalized;

                        normalizedDirection *= moveSpeed;

                        myTransform.position += normalizedDirection * Time.deltaTime;

                        currentVector = normalizedDirection;

                        // The charge completes within 1.2 units of the target. wiggleRoot is
                        // nudged 0.05 along the charge direction, and chargeAction is cleared on
                        // every copy so the charge does not repeat.
                        if (Vector3.Distance(myTransform.position, myTarget.myTransform.position) <= 1.2f)
                        {
                            if (controllable == true)
                            {
                                photonView.RPC("startAction", PhotonTargets.All, chargeAction);
                            }

                            wiggleRoot.position = myTransform.position + (normalizedDirection * 0.05f);

                            chargeAction = -1;
                        }
                    }
                    else
                    {
                        // If the target is lost mid-charge, chargeAction + 1 is started instead,
                        // so the fallback action must sit right after the charge action in the
                        // list. As in the branch above, only the controllable copy sends it.
                        if (controllable == true)
                        {
                            photonView.RPC("startAction", PhotonTargets.All, chargeAction + 1);
                        }

                        chargeAction = -1;
                    }
                }
                else
                {
                    // This is the normal path for a playing action: time advances, then the
                    // auto-action rules below, any leap movement and executeAction() run in that
                    // order.
                    currentActionTime += Time.deltaTime;

                    if (myState == ActorState.autoAction)
                    {
                        // A melee auto action whose swing is ready drops back to idle with a fresh
                        // offset and target location. The actor then re-chases a moving target
                        // instead of swinging at the spot it left.
                        if (melee == true && controllable == true && myTarget != null && swingTimer <= 0f)   // to avoid stutters when the target is moving away
                        {
                            myState = ActorState.idle;
                            currentAction = -1;
                            offsetCheckTimer = 0f;

                            reexamineMeleeOffset();

                            targetLocation = myTarget.myTransform.position + meleeOffset;

                            clampTargetLocation();
                        }

                        // A new auto attack starts only when the swing is ready and the actor is
                        // within 0.3 of targetLocation. The swing timer and motion are reset even
                        // if no RPC is sent because autos are disabled or silenced.
                        if (controllable == true && swingTimer <= 0f && myTarget != null && Vector3.Distance(myTransform.position, targetLocation) <= 0.3f)
                        {
                            swingTimer = baseSwingTimer;

                            currentVector = Vector3.zero;

                            if (autoAttacks.Length > 0 && motherBrain.autoAttacksDisabled == false && autosSilenced == false)
                            {
                                photonView.RPC("startAction", PhotonTargets.All, autoAttacks[Random.Range(0, autoAttacks.Length)]);
                            }
                        }

                        // Within 0.3 units the actor eases onto targetLocation, closing 10 ×
                        // deltaTime of the remaining gap each frame.
                        if (Vector3.Distance(myTransform.position, targetLocation) <= 0.3f)
                        {
                            myTransform.position = Vector3.Lerp(myTransform.position, targetLocation, 10f * Time.deltaTime);
                        }
                    }

                    // A leap moves the actor by leapVector until leapTime runs out. Then the sync
                    // fields are reset to the landing point so that position sync starts from
                    // there with no leftover velocity.
                    if (leapTime > 0f)
                    {
                        myTransform.position += leapVector * Time.deltaTime;
                        leapTime -= Time.deltaTime;

                        if (leapTime <= 0f)
                        {
                            syncPosition = myTransform.position;
                            syncVector = Vector3.zero;
                            timeSinceStateSync = 0f;
                        }
                    }

                    executeAction();
                }
            }
            else if (movesRandomly == true)
            {
                advanceSwingTimer();

                if (Vector3.Distance(myTransform.position, targetLocation) > 0.2f)
                {
                    if ((targetLocation.x < myTransform.position.x && myTransform.localScale.x > 0f) || (targetLocation.x > myTransform.position.x && myTransform.localScale.x < 0f))
                    {
                        myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                    }

                    Vector3 normalizedDirection = (targetLocation - myTransform.position).normalized;

                    normalizedDirection *= moveSpeed;

                    myTransform.position += normalizedDirection * Time.deltaTime;

                    currentVector = normalizedDirection;
                }
                else if (Vector3.Distance(myTransform.position, targetLocation) <= 0.2f && controllable == true)
                {
                    // Random wanderers choose a point anywhere inside the arena borders, unlike
                    // the ±4 step used by the fleeing crowd-control branch.
                    Vector3 wanderPoint = new Vector3(Random.Range(motherBrain.borders[3].position.x, motherBrain.borders[2].position.x), 0f, Random.Range(motherBrain.borders[1].position.z, motherBrain.borders[0].position.z));

                    moveCommand(wanderPoint);
                }

                // Only controllable Spirit enemies that move randomly use this healing-style auto.
                // It always uses autoAttacks[0], aimed at the living ally, other than itself, with
                // the lowest health fraction.
                if (controllable == true && swingTimer <= 0f && enemyType == enemyID.Spirit)  // specifically for friendly spirits
                {
                    if (autosSilenced == false)
                    {
                        swingTimer = baseSwingTimer;

                        int lowestAlly = -1;

                        for (int i = 0; i < motherBrain.actorList.Length; i++)
                        {
                            if (motherBrain.actorList[i] != null && motherBrain.actorList[i].inUse == true && isAlly(motherBrain.actorList[i]) == true && motherBrain.actorList[i].health > 0 && motherBrain.actorList[i] != this)
                            {
                                // Allies are compared by health divided by maxHealth. For example,
                                // 30/100 = 0.3 loses to 50/200 = 0.25, so the second ally is
                                // chosen.
                                if (lowestAlly == -1 || motherBrain.actorList[i].health / motherBrain.actorList[i].stats.maxHealth < motherBrain.actorList[lowestAlly].health / motherBrain.actorList[lowestAlly].stats.maxHealth)
                                {
                                    lowestAlly = i;
                                }
                            }
                        }

                        if (lowestAlly != -1)
                        {
                            // lowestAlly is reused to hold the chosen ally's photon view ID, which
                            // startActionWithRandomTarget takes in place of an actor index.
                            lowestAlly = motherBrain.actorList[lowestAlly].photonView.viewID;

                            photonView.RPC("startActionWithRandomTarget", PhotonTargets.All, autoAttacks[0], lowestAlly);
                        }
                    }
                }
            }
            else if (myTarget == null)
            {
                // With no target, the actor walks to targetLocation. On arrival it settles and
                // looks for a nearby enemy, and during the ending sequence it turns to face
                // positive x.
                advanceSwingTimer();

                if (Vector3.Distance(myTransform.position, targetLocation) > 0.2f)
                {
                    if (activeSpriteGroup != 1)
                    {
                        animate(1, string.Empty);
                    }

                    if (doesNotFlip == false)
                    {
                        if ((targetLocation.x < myTransform.position.x && myTransform.localScale.x > 0f) || (targetLocation.x > myTransform.position.x && myTransform.localScale.x < 0f))
                        {
                            myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                        }
                    }

                    Vector3 normalizedDirection = (targetLocation - myTransform.position).normalized;

                    normalizedDirection *= moveSpeed;

                    myTransform.position += normalizedDirection * Time.deltaTime;

                    currentVector = normalizedDirection;
                }
                else if (Vector3.Distance(myTransform.position, targetLocation) <= 0.2f)
                {
                    if (activeSpriteGroup != 0)
                    {
                        animate(0, string.Empty);
                    }

                    if (endingSequence == true)
                    {
                        if (myTransform.localScale.x < 0f)
                        {
                            myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                        }
                    }

                    myTransform.position = Vector3.Lerp(myTransform.position, targetLocation, 10f * Time.deltaTime);

                    currentVector = Vector3.zero;

                    autoAcquireTarget();
                }
            }
            else if (myTarget != null)
            {
                if (melee == false)
                {
                    advanceSwingTimer();

                    // The special chosen is the last one in specials with a charge available,
                    // unless the enrage special qualifies first. In that case it is taken and the
                    // loop exits by setting i past the end.
                    int chosenAction = -1;
                    if (AI == true)
                    {
                        for (int i = 0; i < specials.Length; i++)
                        {
                            if (actionList.actionList[specials[i]].charges >= 1)
                            {
                                // The enrage special fires once, when the health fraction drops
                                // below enrageAction.y. For example, with y = 0.3 and 250/1000
                                // health (0.25), it triggers. Above the threshold it is skipped,
                                // and once enrageActionTriggered is set this loop never picks it
                                // again.
                                if (enrageAction.x == specials[i] && health / stats.maxHealth < enrageAction.y && enrageActionTriggered == false)
                                {
                                    enrageActionTriggered = true;
                                    chosenAction = i;
                                    i = specials.Length;
                                }
                                else if (enrageAction.x != specials[i])
                                {
                                    chosenAction = i;
                                }
                            }
                        }
                    }
                    if (controllable == true && chosenAction != -1)
                    {
                        // The charge is spent and a new random recharge between cooldown.x and
                        // cooldown.y is rolled before the RPC. The non-hero recharge code at the
                        // end counts that value down.
                        actionList.actionList[specials[chosenAction]].charges--;
                        actionList.actionList[specials[chosenAction]].recharge = Random.Range(actionList.actionList[specials[chosenAction]].cooldown.x, actionList.actionList[specials[chosenAction]].cooldown.y);
                        // multicast does not apply here, since this is a boss and doesn't have such an attribute, but if it did then we would have to use .randomTargetOnActivation and 'startActionWithRandomTarget'

                        photonView.RPC("startAction", PhotonTargets.All, specials[chosenAction]);
                    }
                    else if (Vector3.Distance(myTransform.position, targetLocation) > 0.2f && immobile == false)
                    {
                        // A ranged AI actor that is still out of position attacks as soon as its
                        // swing is ready, instead of walking. It walks only while the swing is
                        // still cooling down.
                        if (controllable == true && swingTimer <= 0f && AI == true)
                        {
                            swingTimer = baseSwingTimer;

                            currentVector = Vector3.zero;

                            if (autoAttacks.Length > 0 && autosSilenced == false)
                            {
                                int chosenAttack = Random.Range(0, autoAttacks.Length);

                                if (AI == true && actionList.actionList[autoAttacks[chosenAttack]].randomTargetOnActivation)
                                {
                                    bool heroExists = false;

                                    // A random-target attack goes ahead only if one of the first
                                    // four actor slots holds a living hero. This branch also skips
                                    // heroes carrying aura slot 68.
                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (motherBrain.actorList[i] != null && motherBrain.actorList[i].isHero == true && motherBrain.actorList[i].health > 0f && motherBrain.actorList[i].auras[68].stacks == 0)       //  do not randomly target fates
                                        {
                                            heroExists = true;
                                        }
                                    }

                                    if (heroExists == true)
                                    {
                                        bool legalTargetFound = false;

                                        int targetViewID = 0;

                                        // Random slots are drawn from [0, highestHeroOrMinion)
                                        // until one holds a living, in-use hero or hero minion.
                                        // The check above is what gates entry to this loop.
                                        while (legalTargetFound == false)
                                        {
                                            int randomTarget = Random.Range(0, motherBrain.highestHeroOrMinion);

                                            if (motherBrain.actorList[randomTarget] != null && motherBrain.actorList[randomTarget].health > 0f && motherBrain.actorList[randomTarget].inUse == true && motherBrain.actorList[randomTarget].auras[68].stacks == 0)     //  do not randomly target fates
                                            {
                                                if (motherBrain.actorList[randomTarget].isHero || motherBrain.actorList[randomTarget].isHeroMinion)
                                                {
                                                    targetViewID = motherBrain.actorList[randomTarget].photonView.viewID;
                                                    legalTargetFound = true;
                                                }
                                            }
                                        }

                                        photonView.RPC("startActionWithRandomTarget", PhotonTargets.All, autoAttacks[chosenAttack], targetViewID);
                                    }
                                }
                                else
                                {
                                    photonView.RPC("startAction", PhotonTargets.All, autoAttacks[chosenAttack]);
                                }
                            }
                        }
                        else
                        {
                            if (activeSpriteGroup != 1)
                            {
                                animate(1, string.Empty);
                            }

                            if (doesNotFlip == false)
                            {
                                if ((targetLocation.x < myTransform.position.x && myTransform.localScale.x > 0f) || (targetLocation.x > myTransform.position.x && myTransform.localScale.x < 0f))
                                {
                                    myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                                }
                            }

                            Vector3 normalizedDirection = (targetLocation - myTransform.position).normalized;

                            normalizedDirection *= moveSpeed;

                            myTransform.position += normalizedDirection * Time.deltaTime;

                            currentVector = normalizedDirection;
                        }
                    }
                    else if (Vector3.Distance(myTransform.position, targetLocation) <= 0.2f || immobile == true)
                    {
                        if (immobile == false)
                        {
                            myTransform.position = Vector3.Lerp(myTransform.position, targetLocation, 10f * Time.deltaTime);
                        }

                        currentVector = Vector3.zero;

                        if (doesNotFlip == false)
                        {
                            if ((myTarget.myTransform.position.x < myTransform.position.x && myTransform.localScale.x > 0f) || (myTarget.myTransform.position.x > myTransform.position.x && myTransform.localScale.x < 0f))
                            {
                                myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                            }
                        }

                        if (controllable == true && swingTimer <= 0f)
                        {
                            swingTimer = baseSwingTimer;

                            currentVector = Vector3.zero;

                            if (autoAttacks.Length > 0 && autosSilenced == false)
                            {
                                int chosenAttack = Random.Range(0, autoAttacks.Length);

                                if (AI == true && actionList.actionList[autoAttacks[chosenAttack]].randomTargetOnActivation)
                                {

                                    bool heroExists = false;

                                    // Unlike the out-of-position branch above, this hero check and
                                    // the draw below do not look at aura slot 68.
                                    for (int i = 0; i < 4; i++)
                                    {
                                        if (motherBrain.actorList[i] != null && motherBrain.actorList[i].isHero == true && motherBrain.actorList[i].health > 0f)
                                        {
                                            heroExists = true;
                                        }
                                    }

                                    if (heroExists == true)
                                    {
                                        bool legalTargetFound = false;

                                        int targetViewID = 0;

                                        while (legalTargetFound == false)
                                        {
                                            int randomTarget = Random.Range(0, motherBrain.highestHeroOrMinion);

                                            if (motherBrain.actorList[randomTarget] != null && motherBrain.actorList[randomTarget].health > 0f && motherBrain.actorList[randomTarget].inUse == true)
                                            {
                                                if (motherBrain.actorList[randomTarget].isHero || motherBrain.actorList[randomTarget].isHeroMinion)
                                                {
                                                    targetViewID = motherBrain.actorList[randomTarget].photonView.viewID;
                                                    legalTargetFound = true;
                                                }
                                            }
                                        }

                                        photonView.RPC("startActionWithRandomTarget", PhotonTargets.All, autoAttacks[chosenAttack], targetViewID);
                                    }
                                }
                                else
                                {
                                    photonView.RPC("startAction", PhotonTargets.All, autoAttacks[chosenAttack]);
                                }
                            }
                        }
                        else
                        {
                            currentVector = Vector3.zero;

                            if (activeSpriteGroup != 0)
                            {
                                animate(0, string.Empty);
                            }
                        }
                    }
                }
                else if (melee == true)
                {
                    int chosenAction = -1;
                    if (AI == true)
                    {
                        for (int i = 0; i < specials.Length; i++)
                        {
                            // While aura slot 68 has stacks, a melee actor picks no special.
                            // Selection otherwise matches the ranged case, including the one-time
                            // enrage rule.
                            if (actionList.actionList[specials[i]].charges >= 1 && auras[65].stacks == 0)
                            {
                                if (enrageAction.x == specials[i] && health / stats.maxHealth < enrageAction.y && enrageActionTriggered == false)
                                {
                                    enrageActionTriggered = true;
                                    chosenAction = i;
                                    i = specials.Length;
                                }
                                else if (enrageAction.x != specials[i])
                                {
                                    chosenAction = i;
                                }
                            }
                        }
                    }
                    if (controllable == true && chosenAction != -1)
                    {
                        actionList.actionList[specials[chosenAction]].charges--;
                        actionList.actionList[specials[chosenAction]].recharge = Random.Range(actionList.actionList[specials[chosenAction]].cooldown.x, actionList.actionList[specials[chosenAction]].cooldown.y);

                        // Melee specials can be aimed at a random hero or hero minion, using the
                        // same retry draw as the ranged auto attacks.
                        if (actionList.actionList[specials[chosenAction]].randomTargetOnActivation)
                        {
                            bool heroExists = false;

                            for (int i = 0; i < 4; i++)
                            {
                                if (motherBrain.actorList[i] != null && motherBrain.actorList[i].isHero == true && motherBrain.actorList[i].health > 0f)
                                {
                                    heroExists = true;
                                }
                            }

                            if (heroExists == true)
                            {
                                bool legalTargetFound = false;

                                int targetViewID = 0;

                                while (legalTargetFound == false)
                                {
                                    int randomTarget = Random.Range(0, motherBrain.highestHeroOrMinion);

                                    if (motherBrain.actorList[randomTarget] != null && motherBrain.actorList[randomTarget].health > 0f && motherBrain.actorList[randomTarget].inUse == true)
                                    {
                                        if (motherBrain.actorList[randomTarget].isHero || motherBrain.actorList[randomTarget].isHeroMinion)
                                        {
                                            targetViewID = motherBrain.actorList[randomTarget].photonView.viewID;
                                            legalTargetFound = true;
                                        }
                                    }
                                }

                                photonView.RPC("startActionWithRandomTarget", PhotonTargets.All, specials[chosenAction], targetViewID);
                            }
                        }
                        else
                        {
                            photonView.RPC("startAction", PhotonTargets.All, specials[chosenAction]);
                        }
                    }
                    else
                    {
                        // The controllable copy re-aims every frame at its melee offset around the
                        // target, clamped to the arena. Other copies keep whatever targetLocation
                        // was last set, since this method does not update it for them.
                        if (controllable == true)
                        {
                            reexamineMeleeOffset();
                        }

                        if (controllable == true)
                        {
                            targetLocation = myTarget.myTransform.position + meleeOffset;

                            clampTargetLocation();
                        }

                        if (Vector3.Distance(myTransform.position, targetLocation) > 0.3f)
                        {
                            advanceSwingTimer();

                            if (activeSpriteGroup != 1)
                            {
                                animate(1, string.Empty);
                            }

                            if (doesNotFlip == false)
                            {
                                if ((myTarget.myTransform.position.x < myTransform.position.x && myTransform.localScale.x > 0f) || (myTarget.myTransform.position.x > myTransform.position.x && myTransform.localScale.x < 0f))
                                {
                                    myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                                }
                            }

                            // An AI actor still walking to its offset swings early if the target
                            // is within 1.2 times considerMeleeSize(myTarget). A non-AI actor
                            // keeps walking until it reaches the offset.
                            if (AI && controllable == true && swingTimer <= 0f && Vector3.Distance(myTransform.position, myTarget.myTransform.position) < 1.2f * considerMeleeSize(myTarget))       //  had to have another layer to this check so dwarf wouldn't swing at nonhostiles standing in his way
                            {
                                swingTimer = baseSwingTimer;

                                currentVector = Vector3.zero;

                                if (autoAttacks.Length > 0 && motherBrain.autoAttacksDisabled == false && autosSilenced == false)
                                {
                                    photonView.RPC("startAction", PhotonTargets.All, autoAttacks[Random.Range(0, autoAttacks.Length)]);
                                }
                            }
                            else
                            {
                                Vector3 normalizedDirection = (targetLocation - myTransform.position).normalized;

                                normalizedDirection *= moveSpeed;

                                myTransform.position += normalizedDirection * Time.deltaTime;

                                currentVector = normalizedDirection;
                            }
                        }
                        else if (Vector3.Distance(myTransform.position, targetLocation) <= 0.3f)
                        {
                            if (doesNotFlip == false)
                            {
                                if ((myTarget.myTransform.position.x < myTransform.position.x && myTransform.localScale.x > 0f) || (myTarget.myTransform.position.x > myTransform.position.x && myTransform.localScale.x < 0f))
                                {
                                    myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
                                }
                            }

                            if (controllable == true && swingTimer <= 0f)
                            {
                                swingTimer = baseSwingTimer;

                                currentVector = Vector3.zero;

                                if (autoAttacks.Length > 0 && motherBrain.autoAttacksDisabled == false && autosSilenced == false)
                                {
                                    photonView.RPC("startAction", PhotonTargets.All, autoAttacks[Random.Range(0, autoAttacks.Length)]);
                                }
                            }
                            else
                            {
                                // Inside the 0.3 band the actor keeps closing in with a softer
                                // ease of 6 × deltaTime. It shows the walk animation beyond 0.14
                                // units and the idle animation nearer than that.
                                currentVector = Vector3.zero;

                                advanceSwingTimer();

                                if (Vector3.Distance(myTransform.position, targetLocation) >= 0.14)
                                {
                                    if (activeSpriteGroup != 1)
                                    {
                                        animate(1, string.Empty);
                                    }
                                }
                                else if (activeSpriteGroup != 0)
                                {
                                    animate(0, string.Empty);
                                }

                                myTransform.position = Vector3.Lerp(myTransform.position, targetLocation, 6f * Time.deltaTime);
                            }
                        }
                    }
                }
            }
        }
        // Charges recharge only on the controllable copy, whatever the actor's state. Heroes and
        // non-heroes use different schemes.
        if (controllable == true)
        {
            if (isHero == true)
            {
                for (int i = 0; i < specials.Length; i++)
                {
                    if (actionList.actionList[specials[i]].charges < actionList.actionList[specials[i]].maxCharges)
                    {
                        // Hero recharge counts up from 0 toward cooldown.x, scaled by skill haste.
                        // With cooldown.x 8 and skill haste 1.25, a charge takes 6.4 s. Each
                        // special gains at most one charge per frame.
                        actionList.actionList[specials[i]].recharge += Time.deltaTime * calculateSkillHaste();

                        if (actionList.actionList[specials[i]].recharge >= actionList.actionList[specials[i]].cooldown.x)
                        {
                            actionList.actionList[specials[i]].charges++;
                            actionList.actionList[specials[i]].recharge = 0f;

                            // For the selected hero, the matching ability button is enlarged and
                            // its flash made fully opaque when a charge comes back. The index i is
                            // assumed to match the button order.
                            if (motherBrain.selectedHero == this)
                            {
                                motherBrain.abilityButtons[i].localScale = new Vector3(1.3f, 1.3f, 1.3f);

                                motherBrain.abilityFlash[i].color = new Color(1f, 1f, 1f, 1f);
                            }
                        }
                    }
                }
            }
            else if (isHero == false)
            {
                for (int i = 0; i < specials.Length; i++)
                {
                    if (actionList.actionList[specials[i]].charges < actionList.actionList[specials[i]].maxCharges)
                    {
                        // Non-hero specials stop recharging while the oneMoreSpell aura has
                        // stacks, unless the actor is immune to crowd control.
                        if (auras[(int)auraID.oneMoreSpell].stacks <= 0 || immuneToCC == true)
                        {
                            bool usageBlocked = false;

                            // Recharge is also paused while any living, in-use actor has one of
                            // the enemy types listed in enemyPreventsUsage.
                            for (int j = 0; j < actionList.actionList[specials[i]].enemyPreventsUsage.Length; j++)
                            {
                                for (int k = 0; k < motherBrain.actorList.Length; k++)
                                {
                                    if (motherBrain.actorList[k] != null && motherBrain.actorList[k].enemyType == actionList.actionList[specials[i]].enemyPreventsUsage[j] && motherBrain.actorList[k].inUse == true && motherBrain.actorList[k].health > 0f)
                                    {
                                        usageBlocked = true;
                                    }
                                }
                            }

                            if (usageBlocked == false)
                            {
                                if (isCCd == false)
                                {
                                    actionList.actionList[specials[i]].recharge -= Time.deltaTime;
                                }
                                else
                                {
                                    // While crowd-controlled, the countdown is scaled by
                                    // CCrecharge. For example, 0.5 makes a 4 s recharge take 8 s,
                                    // and 0 freezes it.
                                    actionList.actionList[specials[i]].recharge -= Time.deltaTime * actionList.actionList[specials[i]].CCrecharge;
                                }

                                if (actionList.actionList[specials[i]].recharge <= 0f)
                                {
                                    actionList.actionList[specials[i]].charges++;

                                    // One finished recharge grants 1 + multicast charges at once,
                                    // then rolls a new random recharge within the cooldown range.
                                    if (actionList.actionList[specials[i]].multicast > 0)
                                    {
                                        actionList.actionList[specials[i]].charges += actionList.actionList[specials[i]].multicast;
                                    }

                                    actionList.actionList[specials[i]].recharge = Random.Range(actionList.actionList[specials[i]].cooldown.x, actionList.actionList[specials[i]].cooldown.y);
                                }
                            }
                        }
                    }
                }
            }
        }

        // turnBlack is cleared whenever the actor is crowd-controlled this frame, whatever set it.
        if (isCCd == true && turnBlack == true)     // just in case the enemy gets out of the aura but turnBlack is still true due to some additional source
        {
            turnBlack = false;
        }
    }
    /// <summary>
    /// Returns 1 plus stats.skillHaste. A skillHaste of 0.25 gives 1.25 and makes hero charges
    /// recharge 25% faster. A negative value slows them.
    /// </summary>
    float calculateSkillHaste()
    {
        float hasteMultiplier = 1f;

        hasteMultiplier += stats.skillHaste;

        return hasteMultiplier;
    }

    /// <summary>
    /// Only controllable heroes that can target enemies search, and only when proximity aggro is
    /// on. The search covers living, in-use non-allies within autoTargetRange, and never anything
    /// 100 units or more away.
    /// </summary>
    void autoAcquireTarget()
    {
        if (controllable == true && isHero == true && canTargetEnemies == true && motherBrain.proximityAggroDisabled == false)
        {
            float shortestDistance = 100f;

            for (int i = 0; i < motherBrain.actorList.Length; i++)
            {
                if (motherBrain.actorList[i] != null && isAlly(motherBrain.actorList[i]) == false && motherBrain.actorList[i].health > 0f && motherBrain.actorList[i].inUse == true && Vector3.Distance(myTransform.position, motherBrain.actorList[i].myTransform.position) <= motherBrain.autoTargetRange && shortestDistance > Vector3.Distance(myTransform.position, motherBrain.actorList[i].myTransform.position))
                {
                    shortestDistance = Vector3.Distance(myTransform.position, motherBrain.actorList[i].myTransform.position);

                    // targetCommand is called each time a closer candidate is found, so it may run
                    // several times in one scan. For example, enemies at 5 and then 3 units give
                    // two calls, ending on the one at 3.
                    targetCommand(motherBrain.actorList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Eases the wiggle offset back to zero and decays slide and wiggle velocities toward zero at
    /// frictionConstant per second. Components at or below 0.005 snap to zero so motion stops
    /// instead of shrinking forever.
    /// </summary>
    void slidingAnimation()
    {
        wiggleRoot.localPosition = Vector3.Lerp(wiggleRoot.localPosition, Vector3.zero, 12f * Time.deltaTime);

        if (Mathf.Abs(slideVector.x) > 0f || Mathf.Abs(slideVector.z) > 0f)
        {
            // slideMultiplier scales only how far the slide moves the actor, not how fast the
            // slide decays.
            myTransform.position += slideVector * Time.deltaTime * slideMultiplier;

            slideVector = Vector3.Lerp(slideVector, Vector3.zero, Time.deltaTime * frictionConstant);
        }
        if (Mathf.Abs(slideVector.x) <= 0.005f)
        {
            slideVector = new Vector3(0f, slideVector.y, slideVector.z);
        }
        if (Mathf.Abs(slideVector.z) <= 0.005f)
        {
            slideVector = new Vector3(slideVector.x, slideVector.y, 0f);
        }

        if (Mathf.Abs(wiggleVector.x) > 0f || Mathf.Abs(wiggleVector.z) > 0f)
        {
            wiggleRoot.position += wiggleVector * Time.deltaTime;

            wiggleVector = Vector3.Lerp(wiggleVector, Vector3.zero, Time.deltaTime * frictionConstant);
        }
        if (Mathf.Abs(wiggleVector.x) <= 0.005f)
        {
            wiggleVector = new Vector3(0f, wiggleVector.y, wiggleVector.z);
        }
        if (Mathf.Abs(wiggleVector.z) <= 0.005f)
        {
            wiggleVector = new Vector3(wiggleVector.x, wiggleVector.y, 0f);
        }
    }
    /// <summary>
    /// Builds a pipe-separated string from a fixed leading "1" plus the actor, aura, magnitude and
    /// duration. For example, 3, 12, 0.5 and 4 give "1|3|12|0.5|4".
    /// </summary>
    string prepareAuraString(int whichActor, int whichAura, float auraMagnitude, float auraDuration)
    {
        string auraString = string.Empty;

        // InvariantCulture keeps '.' as the decimal separator, so the floats read back the same on
        // any locale.
        auraString += "1" + "|" + whichActor + "|" + whichAura + "|" + auraMagnitude.ToString(CultureInfo.InvariantCulture) + "|" + auraDuration.ToString(CultureInfo.InvariantCulture);

        return auraString;
    }
}
