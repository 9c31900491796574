/*
 * Runs actor actions on every networked copy of an actor and computes a few combat values. The
 * start RPCs reset movement, pick the normal or special action state, turn the actor toward its
 * target and call executeAction. The projectile and pulse helpers broadcast an RPC to all clients.
 * Those handlers then swap in a different action (and a target or point), run executeAction, and
 * put back the saved action, step and time. An actor's current action can therefore trigger a
 * hit's follow-up action and still carry on afterwards.
 */
using UnityEngine;

public partial class Actor : Photon.MonoBehaviour
{
    /// <summary>
    /// Returns early on a bad index, so a stale or out-of-range action number sent over the network
    /// changes nothing.
    /// </summary>
    [PunRPC]
    void startAction(int whichAction)
    {
        if (!withinBounds(actionList.actionList, whichAction))
        {
            return;
        }
        currentVector = Vector3.zero;
        syncVector = Vector3.zero;
        if (actionList.actionList[whichAction].special)
        {
            swingTimer = 0;
            myState = ActorState.specialAction;
        }
        else
        {
            myState = ActorState.autoAction;
        }
        currentAction = whichAction;
        currentActionStep = 0;
        currentActionTime = 0;
        // Flips the actor on x so it faces its target: if the target is to the left (smaller x)
        // while scale.x is positive, or to the right while it is negative, scale.x is negated.
        // With no target, facing is left as is.
        if (myTarget)
        {
            if (myTarget.myTransform.position.x < myTransform.position.x && myTransform.localScale.x > 0 || myTarget.myTransform.position.x > myTransform.position.x && myTransform.localScale.x < 0)
            {
                myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
            }
        }
        executeAction();
    }
    /// <summary>
    /// Same flow as startAction, but it first sets myTarget to the listed actor whose view ID
    /// matches actorID. If none matches, the previous target stays.
    /// </summary>
    [PunRPC]
    void startActionWithRandomTarget(int whichAction, int actorID)
    {
        if (!withinBounds(actionList.actionList, whichAction))
        {
            return;
        }
        for (int q = 0; q < motherBrain.actorList.Length; q++)
        {
            if (motherBrain.actorList[q] != null)
            {
                if (motherBrain.actorList[q].photonView.viewID == actorID)
                {
                    myTarget = motherBrain.actorList[q];
                    // Setting q to Length ends the loop after the first match.
                    q = motherBrain.actorList.Length;
                }
            }
        }
        currentVector = Vector3.zero;
        syncVector = Vector3.zero;
        if (actionList.actionList[whichAction].special)
        {
            swingTimer = 0;
            myState = ActorState.specialAction;
        }
        else
        {
            myState = ActorState.autoAction;
        }
        currentAction = whichAction;
        currentActionStep = 0;
        currentActionTime = 0;
        if (myTarget)
        {
            if (myTarget.myTransform.position.x < myTransform.position.x && myTransform.localScale.x > 0 || myTarget.myTransform.position.x > myTransform.position.x && myTransform.localScale.x < 0)
            {
                myTransform.localScale = new Vector3(-myTransform.localScale.x, myTransform.localScale.y, myTransform.localScale.z);
            }
        }
        executeAction();
    }
    /// <summary>
    /// These three helpers only broadcast. The matching handlers run on every client, including
    /// this one, and each receives the effect's action number rather than the Effect object.
    /// </summary>
    public void projectileAction(Effect sourceEffect)
    {
        photonView.RPC("projectileCompletion", PhotonTargets.All, sourceEffect.actionOnContact, sourceEffect.projectileTarget.photonView.viewID, sourceEffect.ID);
    }
    public void projectilePathAction(Effect sourceEffect, Actor theVictim)
    {
        photonView.RPC("projectilePathHit", PhotonTargets.All, sourceEffect.actionAlongPath, theVictim.photonView.viewID, sourceEffect.ID);
    }
    public void pulseAction(Effect sourceEffect, Vector3 effectPosition)
    {
        photonView.RPC("pulseCompletion", PhotonTargets.All, sourceEffect.actionOnContact, effectPosition);
    }
    /// <summary>
    /// Runs newAction once at effectPosition, in place of whatever action is current. savedPoint
    /// stands in for the position during the run and is restored afterwards, along with the action,
    /// step and time.
    /// </summary>
    [PunRPC]
    public void pulseCompletion(int newAction, Vector3 effectPosition)
    {
        if (!withinBounds(actionList.actionList, newAction))
        {
            return;
        }
        Vector3 previousPoint = savedPoint;
        int savedAction = currentAction;
        int savedStep = currentActionStep;
        float savedTime = currentActionTime;
        currentAction = newAction;
        savedPoint = effectPosition;
        currentActionStep = 0;
        // Each follow-up run starts from step 0 with the time set to 100.
        currentActionTime = 100;
        executeAction();
        savedPoint = previousPoint;
        currentAction = savedAction;
        currentActionStep = savedStep;
        currentActionTime = savedTime;
    }
    /// <summary>
    /// Looks up the actor by view ID on this client, leaves a silhouette at its old spot, then
    /// moves it. The target location and sync position are set to the new spot, and the sync vector
    /// and timer are cleared, so the stored sync state matches the teleport.
    /// </summary>
    [PunRPC]
    public void forceTeleport(int whichActor, Vector3 forcePosition)
    {
        for (int k = 0; k < motherBrain.actorList.Length; k++)
        {
            if (motherBrain.actorList[k] != null)
            {
                if (motherBrain.actorList[k].photonView.viewID == whichActor)
                {
                    motherBrain.actorList[k].createSilhouette();
                    motherBrain.actorList[k].myTransform.position = forcePosition;
                    motherBrain.actorList[k].targetLocation = motherBrain.actorList[k].myTransform.position;
                    motherBrain.actorList[k].syncPosition = motherBrain.actorList[k].myTransform.position;
                    motherBrain.actorList[k].syncVector = Vector3.zero;
                    motherBrain.actorList[k].timeSinceStateSync = 0;
                    motherBrain.actorList[k].suppressPositionSync = 0.5f;
                }
            }
        }
    }
    /// <summary>
    /// Keeps at most one silhouette: the previous one is destroyed before the active sprite group
    /// is cloned at its world position and rotation.
    /// </summary>
    public void createSilhouette()
    {
        if (silhouetteSpriteGroup != null)
        {
            Destroy(silhouetteSpriteGroup.gameObject);
        }
        GameObject silhouette = Instantiate(mySpriteGroups[activeSpriteGroup].gameObject, mySpriteGroups[activeSpriteGroup].myTransform.position, mySpriteGroups[activeSpriteGroup].myTransform.rotation);
        // The clone is created without a parent, so it does not inherit the actor's mirroring.
        // When the actor's scale.x is negative, the clone's own x scale is negated to match.
        if (myTransform.localScale.x < 0)
        {
            silhouette.transform.localScale = new Vector3(-silhouette.transform.localScale.x, silhouette.transform.localScale.y, silhouette.transform.localScale.z);
        }
        silhouetteSpriteGroup = silhouette.GetComponent<SpriteGroup>();
        silhouetteSpriteGroup.setSpeed(0);
        silhouetteSpriteGroup.assumeColor(new Color(1, 1, 1, 1));
        silhouetteFade = 1f;
    }
    /// <summary>
    /// Like projectileCompletion but for targets struck along the path. It swaps myTarget to the
    /// actor with newTargetID for the run and restores it afterwards. If no actor matches, the
    /// current target is used.
    /// </summary>
    [PunRPC]
    public void projectilePathHit(int newAction, int newTargetID, Vector3 effectID)
    {
        if (!withinBounds(actionList.actionList, newAction))
        {
            return;
        }
        Actor savedTarget = myTarget;
        int savedAction = currentAction;
        int savedStep = currentActionStep;
        float savedTime = currentActionTime;
        currentAction = newAction;
        for (int l = 0; l < motherBrain.actorList.Length; l++)
        {
            if (motherBrain.actorList[l] && motherBrain.actorList[l].photonView.viewID == newTargetID)
            {
                myTarget = motherBrain.actorList[l];
                l = motherBrain.actorList.Length;
            }
        }
        currentActionStep = 0;
        currentActionTime = 100;
        executeAction();
        myTarget = savedTarget;
        currentAction = savedAction;
        currentActionStep = savedStep;
        currentActionTime = savedTime;
    }
    /// <summary>
    /// effectID packs three indices as floats: x is the action, y the effect group within it, z the
    /// effect within that group. For example, (3,1,0) ends effect 0 of group 1 of action 3. All
    /// four indices are bounds-checked before anything changes.
    /// </summary>
    [PunRPC]
    public void projectileCompletion(int newAction, int newTargetID, Vector3 effectID)
    {
        int effectAction = (int)effectID.x;
        int effectGroup = (int)effectID.y;
        int effectIndex = (int)effectID.z;
        if (!withinBounds(actionList.actionList, newAction)
            || !withinBounds(actionList.actionList, effectAction)
            || !withinBounds(actionList.actionList[effectAction].myEffects, effectGroup)
            || !withinBounds(actionList.actionList[effectAction].myEffects[effectGroup].effects, effectIndex))
        {
            return;
        }
        Actor savedTarget = myTarget;
        int savedAction = currentAction;
        int savedStep = currentActionStep;
        float savedTime = currentActionTime;
        currentAction = newAction;
        for (int l = 0; l < motherBrain.actorList.Length; l++)
        {
            if (motherBrain.actorList[l] && motherBrain.actorList[l].photonView.viewID == newTargetID)
            {
                myTarget = motherBrain.actorList[l];
                l = motherBrain.actorList.Length;
            }
        }
        currentActionStep = 0;
        currentActionTime = 100;
        // The projectile effect is soft-ended before the contact action runs.
        actionList.actionList[effectAction].myEffects[effectGroup].effects[effectIndex].softEndEffect();
        executeAction();
        myTarget = savedTarget;
        currentAction = savedAction;
        currentActionStep = savedStep;
        currentActionTime = savedTime;
    }
    /// <summary>
    /// Adds the target's base deflection to its aura and talent bonuses. Auras 68 and 52 each add
    /// 1000.
    /// </summary>
    float calculateDeflection(Actor whichTarget)
    {
        float deflection = whichTarget.stats.deflection;
        if (whichTarget.auras[6].stacks > 0)
        {
            deflection += whichTarget.auras[6].magnitude;//conservation mode
        }
        if (whichTarget.auras[9].stacks > 0)
        {
            deflection += whichTarget.auras[9].magnitude;//mobile platform
        }
        if (whichTarget.auras[68].stacks > 0)
        {
            deflection += 1000;
        }
        if (whichTarget.auras[52].stacks > 0)
        {
            deflection += 1000;
        }
        if (whichTarget.isHero && whichTarget.heroType == heroID.Odette)
        {
            // The Odette bonus of 30 needs talent 15 and health at or below 0.4 of max health.
            if (whichTarget.myTalents[15] && whichTarget.health / whichTarget.stats.maxHealth <= 0.4f)
            {
                deflection += 30;
            }
        }
        // Only the first four slots of actorList are checked. Each hero in them with the november
        // permanent aura adds 5, so two such heroes give +10. The target's own aura counts too.
        if (whichTarget.isHero)
        {
            for (int q = 0; q < 4; q++)
            {
                if (motherBrain.actorList.Length > q)
                {
                    if (motherBrain.actorList[q] != null)
                    {
                        if (motherBrain.actorList[q].isHero)
                        {
                            if (motherBrain.actorList[q].permanentAura == PermanentAura.november)
                            {
                                deflection += 5;
                            }
                        }
                    }
                }
            }
        }
        return deflection;
    }
    /// <summary>
    /// Returns false for a null collection, a negative index or an index at or past Count. This
    /// guards every array lookup above.
    /// </summary>
    private static bool withinBounds(System.Collections.ICollection items, int index)
    {
        return items != null && index >= 0 && index < items.Count;
    }
    /// <summary>
    /// Returns the larger of the two size modifiers. A tie returns this actor's own value.
    /// </summary>
    public float considerMeleeSize(Actor theTarget)
    {
        if (theTarget.sizeModifier > sizeModifier)
        {
            return theTarget.sizeModifier;
        }
        return sizeModifier;
    }
}
