/// <summary>
/// Unity saves enum fields as numbers, so add new entries at the end of any enum here; inserting
/// one earlier shifts every later value.
/// </summary>
public enum ActorState
{
    /// <summary>
    /// idle is 0, the value of an unset field.
    /// </summary>
    idle,
    autoAction,
    specialAction,
    charging
}

public enum ColorMode
{
    none,
    solid,
    flashing,
    singleFlash
}

public enum HeroClass
{
    tank,
    support,
    damage
}

public enum ItemType
{
    sword,
    axe,
    club,
    staff,
    rod,
    strings,
    dagger,
    katana,
    fist,
    greatweapon,
    bow,
    gun,
    heavyarmor,
    mediumarmor,
    lightarmor,
    trinket,
    twinweapon,
    cache
}

public enum PermanentAura
{
    none,
    leech,
    november,
    disease
}

public enum SpawnType
{
    normal,
    bat,
    goblin,
    spirit,
    goblinshaman,
    ratmancer,
    darkknight,
    darkmage,
    darkrogue,
    dummy
}

public enum StepType
{
    /// <summary>
    /// end is 0, so a zero-initialized step reads as end.
    /// </summary>
    end,
    playAnimation,
    playSound,
    playEffectOnSelf,
    playEffectOnTarget,
    dealAutoAttackDamage,
    applyAuraToTarget,
    autoHeal,
    despawn,
    die,
    flicker,
    projectileEffect,
    groupHeal,
    applyAuraToSelf,
    flash,
    aoeHeal,
    groupAura,
    aoeDamage,
    playEffectOnPoint,
    warcry,
    resetCooldown,
    charge,
    slowTime,
    reduceCooldownOnCrit,
    cameraShake,
    setActionTime,
    turnBlack,
    shadowstep,
    dimBackground,
    generateRandomPoints,
    loadRandomPoint,
    consumeHealth,
    drainHealProjectile,
    healPerTargetHit,
    ghostHand,
    bardBuff,
    setConstantAction,
    setSpecial,
    inspire,
    groupEffect,
    changeIconSet,
    flip,
    leap,
    aoeDamageOnCrit,
    randomTeleport,
    clearAuraOnTarget,
    bloom,
    reduceAllCooldowns,
    bladeRush,
    auraOfLight,
    auraOnCrit,
    cooldownReductionPerTargetHit,
    summonMinion,
    reduceCooldown,
    forceActionOnMinions,
    applyAuraOnCrit,
    healPerMinionSac,
    spawnEnemy,
    nuclearPoof,
    despawnEnemiesByType,
    aoeSound
}

public enum enemyID
{
    Bat,
    Goblin,
    Cyclops,
    Ooze,
    SkeletonArcher,
    Skeleton,
    Spirit,
    GoblinShaman,
    SkeletonMage,
    Spider,
    Rat,
    Mummy,
    Lizard,
    CyrusMinion,
    VampireBat,
    GreaterOoze,
    OozeSplit,
    GreaterGoblin,
    GreaterShaman,
    CyclopsLord,
    Ratmancer,
    GiantRat,
    FrostKnight,
    NagaQueen,
    Dummy,
    DarkKnight,
    DarkMage,
    DarkRogue,
    IceBlock,
    /// <summary>
    /// empty is pinned at 999 so it stays clear of real ids as the list grows.
    /// </summary>
    empty = 999
}

public enum heroID
{
    Cedric,
    Mint,
    Roman,
    Kaimani,
    Odette,
    Rynn,
    Costello,
    Erick,
    November,
    Natsuko,
    Samuel,
    Cyrus,
    /// <summary>
    /// TutorialCheck fills unused party slots with heroID.empty.
    /// </summary>
    empty = 999
}

public enum itemID
{
    /// <summary>
    /// Ten tiers per gear line: sword1 = 0, heavyarmor1 = 10, mediumarmor10 = 49. After that,
    /// weaponPower = 50 and dagger1 = 80.
    /// </summary>
    sword1, sword2, sword3, sword4, sword5, sword6, sword7, sword8, sword9, sword10,
    heavyarmor1, heavyarmor2, heavyarmor3, heavyarmor4, heavyarmor5, heavyarmor6, heavyarmor7, heavyarmor8, heavyarmor9, heavyarmor10,
    clericrod1, clericrod2, clericrod3, clericrod4, clericrod5, clericrod6, clericrod7, clericrod8, clericrod9, clericrod10,
    clotharmor1, clotharmor2, clotharmor3, clotharmor4, clotharmor5, clotharmor6, clotharmor7, clotharmor8, clotharmor9, clotharmor10,
    mediumarmor1, mediumarmor2, mediumarmor3, mediumarmor4, mediumarmor5, mediumarmor6, mediumarmor7, mediumarmor8, mediumarmor9, mediumarmor10,
    weaponPower,
    abilityPower,
    haste,
    skillHaste,
    noCooldownChance,
    critChance,
    critPower,
    lifeDrain,
    regen,
    bonusHealing,
    armor,
    deflection,
    maxHealth,
    hasteAndPower,
    bonusXP,
    bonusGold,
    skillPowerAndSkillHaste,
    skillPowerAndNoCooldown,
    deflectionAndArmor,
    weaponPowerAndLeech,
    hasteAndSkillHaste,
    skillHasteAndCritPower,
    weaponPowerAndCrit,
    skillPowerAndCrit,
    hasteAndCrit,
    bonusXPandGold,
    hasteAndNoCooldown,
    skillPowerAndArmor,
    weaponPowerAndArmor,
    deflectionAndCrit,
    dagger1, dagger2, dagger3, dagger4, dagger5, dagger6, dagger7, dagger8, dagger9, dagger10,
    staff1, staff2, staff3, staff4, staff5, staff6, staff7, staff8, staff9, staff10,
    strings1, strings2, strings3, strings4, strings5, strings6, strings7, strings8, strings9, strings10,
    twin1, twin2, twin3, twin4, twin5, twin6, twin7, twin8, twin9, twin10,
    katana1, katana2, katana3, katana4, katana5, katana6, katana7, katana8, katana9, katana10,
    mace1, mace2, mace3, mace4, mace5, mace6, mace7, mace8, mace9, mace10,
    /// <summary>
    /// legendaryBox is 140, still well below empty at 999.
    /// </summary>
    legendaryBox,
    empty = 999
}

public enum questReward
{
    gold,
    item,
    skillpoints,
    crystals,
    xp,
    boss
}

/// <summary>
/// Indices into a hero's equipment, as HeroDB's comment on it gives them.
/// </summary>
public enum ItemSlot
{
    weapon
}

/// <summary>
/// Indices into Actor.auras and AuraDB.auras for the auras the code names. The index is fixed by
/// the aura table's order, not by this enum.
/// </summary>
public enum auraID
{
    /// <summary>
    /// While a hero has this aura, mbrain's activateSpecial only queues a special and
    /// activateQueuedSpecials holds it until the aura is gone: the aura stops a hero casting. The
    /// only aura the scripts show with that role is 40, silence: Actor.Automation.cs names it ("Silence
    /// (aura 40) stops enemy recharge", "autosSilenced is set when silence (aura 40) should also stop auto
    /// attacks"), and hero recharge ignores it, so this check is where silence stops a hero's
    /// specials. No other file names an aura for this.
    /// </summary>
    oneMoreSpell = 40
}
