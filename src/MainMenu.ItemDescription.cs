/*
 * Fills the main menu's item panel for one hovered or selected item and its rank.
 * updateDescription first clears the stat selection glow, the comparison arrows and the portrait
 * greyouts. It then either blanks the whole panel for the empty item ID, or shows shop prices, the
 * enchant upgrade panel, up or down arrows against each party hero's equipped gear, and the item's
 * description and stat icons. The description part is redrawn only when the item or rank differs
 * from the last call, which the fields mostRecentDescription and mostRecentDescriptionRank track.
 * trinketDetailString supplies the bracketed line of ranked stat bonuses shown under the
 * description.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Security;
using System.Security.Cryptography;

public partial class MainMenu : Photon.MonoBehaviour {





    /// <summary>
    /// Takes an item ID, its enchant rank, and a price override in returnPrice that is used only
    /// when it is -1 or greater. It must run after any change of hover or selection, because the
    /// reset at the top turns off arrows and greyouts that only the later branches turn back on.
    /// The item and rank are recorded on every path, including the empty one, so a later call for
    /// the same item can skip the text and icon rebuild.
    /// </summary>
    void updateDescription(int theItemID, int itemRank, int returnPrice)
    {
        // Dropping the stat selection happens on every call, before the item is even checked, so a
        // stat highlight never survives a change of shown item.
        statWasSelected = false;
        // Parks the selection glow at local x = -100 instead of disabling it; its y and z are
        // zeroed as well.
        statSelectGlow.localPosition = new Vector3(-100, 0, 0);
        for(int i=0; i<statSlots.Length; i++)
            statSlots[i].underGlowActive = false;
        //if mouse is over non-techspace object and not grabbing anything, show blank.
        for (int i = 0; i < conArrows.Length; i++)
        {
            // Every comparison arrow starts hidden. Only the arrow block below turns them on, and
            // only when no equipped gear is grabbed or selected.
            conArrows[i].enabled = false;
            // portraitGreyout is indexed by party slot, so only its first four entries are cleared
            // while conArrows holds two arrows per slot.
            if (i < 4)
            {
                portraitGreyout[i].enabled = false;
            }
        }
        // itemID.empty is the "nothing here" value: the whole panel is cleared and both selections
        // are dropped. The same value in a hero's equipment slot is treated as an empty slot
        // further down.
        if (theItemID == (int)itemID.empty)
        {
            // Clearing both selections here also opens the arrow comparison guard again for later
            // calls, since that guard needs selectedGearSlot to be -1.
            selectedGearSlot = -1;
            selectedBagSlot = -1;
            // The same brown title color is used for rank-0 items in the description branch, so an
            // empty title and an unenchanted title share one color.
            descriptionTitle.color = new Color(0.324f, 0.261f, 0.152f);
            priceDisplay.show = false;
            legendaryPriceDisplay.show = false;
            descriptionTitle.text = "";
            cooldownDisplay.text = "";
            heroClassDisplay.text = "";
            descriptionBody.text = "";
            // Resetting the head to 0 together with an empty target leaves the body field with
            // nothing to show.
            descriptionBodyHead = 0;
            descriptionBodyTarget = "";

            enchantLevelText.text = "";
            trinketDetailsField.text = "";
            trinketDetailsTarget = "";

            // Every icon is hidden, not just the ones the previous item used, because nothing
            // records how many were enabled last time.
            for (int i = 0; i < descriptionIcons.Length; i++)
                descriptionIcons[i].enabled = false;

            upgradeTitle.text = "";
            upgradePrice.text = "";
            upgradeCrystal.enabled = false;
            upgradeButton.enabled = false;
            notEnoughCrystals.enabled = false;

            // These four slider entries are hidden only on the empty path; the item path below
            // never shows or hides them.
            UISliders[18].show = false;
            UISliders[19].show = false;
            UISliders[20].show = false;
            UISliders[21].show = false;
        }
        //if mouse is over non grabbed shop gear, show the shop gear's prices, if mouse is hovered over shop/inv with different gear grabbed, show red/green arrows for equip gear.
        else
        {
            if (menuState == "shop")
            {
                // The price box is shown in the shop whenever an item is given. If neither a shop
                // item nor an inventory item is grabbed, it keeps whatever text the last call left
                // in it.
                priceDisplay.show = true;
                legendaryPriceDisplay.show = false;
                if (grabbedShop > -1)
                {
                    // A grabbed shop item shows its buy price; the false argument selects buying,
                    // while the inventory branch passes true for selling.
                    int buyPrice = calculatePrice(theItemID, itemRank, false);
                    // A caller can pass a precomputed price, for example a discounted one, and any
                    // value of -1 or greater replaces the calculated price, 0 included.
                    if (returnPrice > -1)
                        buyPrice = returnPrice;
                    priceDisplayText.text = buyPrice.ToString();
                    // The price turns red only when it is strictly above the player's gold, so a
                    // price equal to the gold shown stays white.
                    if (buyPrice > DB.gold)
                        priceDisplayText.color = new Color(1, 0.2f, 0.2f);
                    else
                        priceDisplayText.color = new Color(1, 1, 1);

                    // Only the legendary box also shows the second price pair, in skill points and
                    // crystals. Each part turns red on its own when the player is short.
                    if (theItemID == (int)itemID.legendaryBox)
                    {
                        legendaryPriceDisplay.show = true;
                        // The legendary prices come from the item database's fixed legendary
                        // costs, not from calculatePrice, so returnPrice has no effect on them.
                        legendaryPriceText[0].text = DB.items.legendarySkillPrice.ToString();
                        legendaryPriceText[1].text = DB.items.legendaryCrystalPrice.ToString();
                        if (DB.skillPoints < DB.items.legendarySkillPrice)
                            legendaryPriceText[0].color = new Color(1, 0.2f, 0.2f);
                        else
                            legendaryPriceText[0].color = new Color(1, 1, 1);
                        if (DB.crystals < DB.items.legendaryCrystalPrice)
                            legendaryPriceText[1].color = new Color(1, 0.2f, 0.2f);
                        else
                            legendaryPriceText[1].color = new Color(1, 1, 1);
                    }
                }
                else if (grabbedInv > -1)
                {
                    // Selling never turns the price red, since no resource check applies; the
                    // color is reset to white because a previous buy price may have left it red.
                    int sellPrice = calculatePrice(theItemID, itemRank, true);
                    if (returnPrice > -1)
                        sellPrice = returnPrice;
                    priceDisplayText.text = sellPrice.ToString();
                    priceDisplayText.color = new Color(1, 1, 1);
                }
                // Centers the price group by moving its anchor left by half the price's rendered
                // width plus 0.07. For example, a width of 0.6 puts the anchor at x = -0.37,
                // keeping its y and z.
                priceCenterPoint.localPosition = new Vector3(-0.07f - priceEdges.bounds.size.x * 0.5f, priceCenterPoint.localPosition.y, priceCenterPoint.localPosition.z);
            }
            else
            {
                priceDisplay.show = false;
                legendaryPriceDisplay.show = false;
            }

            if (menuState == "enchant")
            {
                // The enchant panel shows what upgrading the item from its current rank would
                // cost, in crystals.
                upgradeCrystal.enabled = true;
                int upgradeCost = calculateUpgradePrice(theItemID, itemRank);
                upgradePrice.text = upgradeCost.ToString();
                upgradeTitle.text = DB.items.items[theItemID].itemName;
                // Rank 0 shows the plain name; any higher rank appends it, so rank 3 reads as the
                // name followed by " +3".
                if (itemRank > 0)
                    upgradeTitle.text += " +" + itemRank;
                // Same centering rule as the shop price: the crystal icon sits 0.1 plus half the
                // price text's width to the left of the group's center.
                upgradeCrystalTran.localPosition = new Vector3(-0.1f - upgradePriceWidth.bounds.size.x * 0.5f, upgradeCrystalTran.localPosition.y, upgradeCrystalTran.localPosition.z);

                // The scale is reset to 1 before measuring, so repeated calls do not multiply a
                // new shrink onto an already shrunken title.
                enchantTitleScale.localScale = new Vector3(1, 1, 1);
                if (enchantTextWidth.bounds.size.x > 4.6)
                {
                    // A title wider than 4.6 units shrinks by 0.75 of its excess ratio. For
                    // example, a width of 6.9 gives an excess of 2.3 / 4.6 = 0.5, so the scale
                    // becomes 1 - 0.375 = 0.625.
                    float titleScale = (enchantTextWidth.bounds.size.x - 4.6f)/ 4.6f;
                    titleScale = 1 - (titleScale * 0.75f);
                    enchantTitleScale.localScale = enchantTitleScale.localScale * titleScale;
                }

                // An upgrade is blocked only when it costs more than the crystals held; an exact
                // match leaves the button enabled.
                if (upgradeCost > DB.crystals)
                {
                    notEnoughCrystals.enabled = true;
                    upgradeButton.enabled = false;
                    upgradePrice.color = new Color(1, 0.2f, 0.2f);
                }
                else
                {
                    notEnoughCrystals.enabled = false;
                    upgradeButton.enabled = true;
                    upgradePrice.color = new Color(1, 1, 1);
                }
                // Rank picks a color tier. Non-trinkets move up one tier per rank (1, 2, 3, 4,
                // then 5 and above), while trinkets move up one tier per two ranks (1-2, 3-4, 5-6,
                // 7-8, then 9 and above). A trinket at rank 4 therefore shares the color of
                // another item at rank 2. A negative rank matches no branch and leaves the color
                // unchanged.
                if (itemRank == 0)
                    upgradeTitle.color = new Color(1f, 1f, 1f);
                else if (itemRank == 1 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 1 && itemRank <= 2 && DB.items.items[theItemID].itemType == ItemType.trinket)
                    upgradeTitle.color = new Color(0.164f, 0.929f, 0.144f);
                else if (itemRank == 2 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 3 && itemRank <= 4 && DB.items.items[theItemID].itemType == ItemType.trinket)
                    upgradeTitle.color = new Color(0.074f, 0.687f, 1f);
                else if (itemRank == 3 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 5 && itemRank <= 6 && DB.items.items[theItemID].itemType == ItemType.trinket)
                    upgradeTitle.color = new Color(0.722f, 0.308f, 1f);
                else if (itemRank == 4 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 7 && itemRank <= 8 && DB.items.items[theItemID].itemType == ItemType.trinket)
                    upgradeTitle.color = new Color(1f, 0.64f, 0f);
                else if (itemRank >= 5 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 9 && DB.items.items[theItemID].itemType == ItemType.trinket)
                    upgradeTitle.color = new Color(1, 0.2f, 0.2f);
            }

            //show green/red arrows when no equipped gear is grabbed or selected
            if (grabbedGear == -1 && selectedGearSlot == -1)
            {
                // Compares the item against each of the four party slots. conArrows[i * 2] is that
                // slot's up arrow and conArrows[i * 2 + 1] its down arrow; both may show at once.
                for(int i=0; i<4; i++)
                {
                    bool showDown = false;
                    bool showUp = false;
                    bool grayedOut = false;
                    // An empty party slot gets no arrows and no greyout. A filled slot starts
                    // greyed out and stays that way only if none of the hero's four equipment
                    // slots accepts this item's type.
                    if(DB.activeParty[i] != heroID.empty)
                    {
                        grayedOut = true;
                        for (int j=0; j<4; j++)
                        {
                            bool slotPermitsItem = false;
                            // A slot accepts the item when any entry of that slot's permitted type
                            // list equals the item's type. Duplicate entries change nothing, since
                            // the flag only becomes true.
                            for (int k=0; k<DB.heroes.heroes[(int)DB.activeParty[i]].itemPermissions[j].itemTypes.Length; k++)
                            {
                                if ( DB.heroes.heroes[(int)DB.activeParty[i]].itemPermissions[j].itemTypes[k] == DB.items.items[theItemID].itemType)
                                {
                                    slotPermitsItem = true;
                                    grayedOut = false;
                                }
                            }
                            if (slotPermitsItem)
                            {
                                int equippedID = (int)DB.heroes.heroes[(int)DB.activeParty[i]].equipment[j].id;
                                int equippedRank = DB.heroes.heroes[(int)DB.activeParty[i]].equipment[j].rank;
                                // An empty permitted slot counts as a pure upgrade. It sets up and
                                // clears down, which also erases a down arrow that an earlier slot
                                // of the same hero set.
                                if (equippedID == (int)itemID.empty)
                                {
                                    showUp = true;
                                    showDown = false;
                                }
                                else
                                {
                                    // Each stat is compared at its ranked value, base plus
                                    // per-rank bonus times rank. For example, an equipped
                                    // weaponPower of 10 + 2 * 3 = 16 against a candidate's 12 + 1
                                    // * 2 = 14 raises the down arrow. Every stat is checked
                                    // separately, so an item that is better in one stat and worse
                                    // in another shows both arrows. Equal values set neither.
                                    if (DB.items.items[equippedID].baseStats.weaponPower + DB.items.items[equippedID].bonusPerRank.weaponPower * equippedRank > DB.items.items[theItemID].baseStats.weaponPower + DB.items.items[theItemID].bonusPerRank.weaponPower * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.weaponPower + DB.items.items[equippedID].bonusPerRank.weaponPower * equippedRank < DB.items.items[theItemID].baseStats.weaponPower + DB.items.items[theItemID].bonusPerRank.weaponPower * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.abilityPower + DB.items.items[equippedID].bonusPerRank.abilityPower * equippedRank > DB.items.items[theItemID].baseStats.abilityPower + DB.items.items[theItemID].bonusPerRank.abilityPower * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.abilityPower + DB.items.items[equippedID].bonusPerRank.abilityPower * equippedRank < DB.items.items[theItemID].baseStats.abilityPower + DB.items.items[theItemID].bonusPerRank.abilityPower * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.armor + DB.items.items[equippedID].bonusPerRank.armor * equippedRank > DB.items.items[theItemID].baseStats.armor + DB.items.items[theItemID].bonusPerRank.armor * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.armor + DB.items.items[equippedID].bonusPerRank.armor * equippedRank < DB.items.items[theItemID].baseStats.armor + DB.items.items[theItemID].bonusPerRank.armor * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.deflection + DB.items.items[equippedID].bonusPerRank.deflection * equippedRank > DB.items.items[theItemID].baseStats.deflection + DB.items.items[theItemID].bonusPerRank.deflection * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.deflection + DB.items.items[equippedID].bonusPerRank.deflection * equippedRank < DB.items.items[theItemID].baseStats.deflection + DB.items.items[theItemID].bonusPerRank.deflection * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.critChance + DB.items.items[equippedID].bonusPerRank.critChance * equippedRank > DB.items.items[theItemID].baseStats.critChance + DB.items.items[theItemID].bonusPerRank.critChance * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.critChance + DB.items.items[equippedID].bonusPerRank.critChance * equippedRank < DB.items.items[theItemID].baseStats.critChance + DB.items.items[theItemID].bonusPerRank.critChance * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.critPower + DB.items.items[equippedID].bonusPerRank.critPower * equippedRank > DB.items.items[theItemID].baseStats.critPower + DB.items.items[theItemID].bonusPerRank.critPower * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.critPower + DB.items.items[equippedID].bonusPerRank.critPower * equippedRank < DB.items.items[theItemID].baseStats.critPower + DB.items.items[theItemID].bonusPerRank.critPower * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.haste + DB.items.items[equippedID].bonusPerRank.haste * equippedRank > DB.items.items[theItemID].baseStats.haste + DB.items.items[theItemID].bonusPerRank.haste * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.haste + DB.items.items[equippedID].bonusPerRank.haste * equippedRank < DB.items.items[theItemID].baseStats.haste + DB.items.items[theItemID].bonusPerRank.haste * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.skillHaste + DB.items.items[equippedID].bonusPerRank.skillHaste * equippedRank > DB.items.items[theItemID].baseStats.skillHaste + DB.items.items[theItemID].bonusPerRank.skillHaste * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.skillHaste + DB.items.items[equippedID].bonusPerRank.skillHaste * equippedRank < DB.items.items[theItemID].baseStats.skillHaste + DB.items.items[theItemID].bonusPerRank.skillHaste * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.regen + DB.items.items[equippedID].bonusPerRank.regen * equippedRank > DB.items.items[theItemID].baseStats.regen + DB.items.items[theItemID].bonusPerRank.regen * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.regen + DB.items.items[equippedID].bonusPerRank.regen * equippedRank < DB.items.items[theItemID].baseStats.regen + DB.items.items[theItemID].bonusPerRank.regen * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.bonusHealing + DB.items.items[equippedID].bonusPerRank.bonusHealing * equippedRank > DB.items.items[theItemID].baseStats.bonusHealing + DB.items.items[theItemID].bonusPerRank.bonusHealing * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.bonusHealing + DB.items.items[equippedID].bonusPerRank.bonusHealing * equippedRank < DB.items.items[theItemID].baseStats.bonusHealing + DB.items.items[theItemID].bonusPerRank.bonusHealing * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.noCooldownChance + DB.items.items[equippedID].bonusPerRank.noCooldownChance * equippedRank > DB.items.items[theItemID].baseStats.noCooldownChance + DB.items.items[theItemID].bonusPerRank.noCooldownChance * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.noCooldownChance + DB.items.items[equippedID].bonusPerRank.noCooldownChance * equippedRank < DB.items.items[theItemID].baseStats.noCooldownChance + DB.items.items[theItemID].bonusPerRank.noCooldownChance * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.lifeDrain + DB.items.items[equippedID].bonusPerRank.lifeDrain * equippedRank > DB.items.items[theItemID].baseStats.lifeDrain + DB.items.items[theItemID].bonusPerRank.lifeDrain * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.lifeDrain + DB.items.items[equippedID].bonusPerRank.lifeDrain * equippedRank < DB.items.items[theItemID].baseStats.lifeDrain + DB.items.items[theItemID].bonusPerRank.lifeDrain * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.moveSpeed + DB.items.items[equippedID].bonusPerRank.moveSpeed * equippedRank > DB.items.items[theItemID].baseStats.moveSpeed + DB.items.items[theItemID].bonusPerRank.moveSpeed * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.moveSpeed + DB.items.items[equippedID].bonusPerRank.moveSpeed * equippedRank < DB.items.items[theItemID].baseStats.moveSpeed + DB.items.items[theItemID].bonusPerRank.moveSpeed * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.bonusXP + DB.items.items[equippedID].bonusPerRank.bonusXP * equippedRank > DB.items.items[theItemID].baseStats.bonusXP + DB.items.items[theItemID].bonusPerRank.bonusXP * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.bonusXP + DB.items.items[equippedID].bonusPerRank.bonusXP * equippedRank < DB.items.items[theItemID].baseStats.bonusXP + DB.items.items[theItemID].bonusPerRank.bonusXP * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.bonusGold + DB.items.items[equippedID].bonusPerRank.bonusGold * equippedRank > DB.items.items[theItemID].baseStats.bonusGold + DB.items.items[theItemID].bonusPerRank.bonusGold * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.bonusGold + DB.items.items[equippedID].bonusPerRank.bonusGold * equippedRank < DB.items.items[theItemID].baseStats.bonusGold + DB.items.items[theItemID].bonusPerRank.bonusGold * itemRank)
                                        showUp = true;
                                    if (DB.items.items[equippedID].baseStats.maxHealth + DB.items.items[equippedID].bonusPerRank.maxHealth * equippedRank > DB.items.items[theItemID].baseStats.maxHealth + DB.items.items[theItemID].bonusPerRank.maxHealth * itemRank)
                                        showDown = true;
                                    else if (DB.items.items[equippedID].baseStats.maxHealth + DB.items.items[equippedID].bonusPerRank.maxHealth * equippedRank < DB.items.items[theItemID].baseStats.maxHealth + DB.items.items[theItemID].bonusPerRank.maxHealth * itemRank)
                                        showUp = true;
                                }
                            }
                        }
                    }
                    // The flags are written for every party slot, so a slot where nothing was set
                    // ends with both arrows off.
                    if (showUp)
                        conArrows[i * 2].enabled = true;
                    else
                        conArrows[i * 2].enabled = false;
                    if (showDown)
                        conArrows[i * 2 + 1].enabled = true;
                    else
                        conArrows[i * 2 + 1].enabled = false;

                    // The greyout follows the permission scan alone, whether or not any arrow is
                    // shown.
                    if (grayedOut)
                        portraitGreyout[i].enabled = true;
                    else
                        portraitGreyout[i].enabled = false;
                }
            }


            //if not currently displaying this thing, update description window.
            if (theItemID != mostRecentDescription || itemRank != mostRecentDescriptionRank)
            {
                //hide all description stat icons
                for (int i = 0; i < descriptionIcons.Length; i++)
                    descriptionIcons[i].enabled = false;
                // The title is set before the enchant level is positioned, since the level text is
                // placed from the title renderer's right edge.
                descriptionTitle.text = DB.items.items[theItemID].itemName;
                if (itemRank > 0)
                {
                    enchantLevelText.text = "+" + itemRank.ToString();
                    // Places the "+rank" text 0.12 units to the right of the title's bounds,
                    // keeping its own y and z.
                    enchantLevel.position = new Vector3(descriptionTitleRend.bounds.max.x + 0.12f, enchantLevel.position.y, enchantLevel.position.z);
                    // The same tier rules as the enchant panel title, but with a separate, darker
                    // palette; the title then copies whichever color was picked.
                    if (itemRank == 1 && DB.items.items[theItemID].itemType != ItemType.trinket|| itemRank >= 1 && itemRank <= 2 && DB.items.items[theItemID].itemType == ItemType.trinket)
                        enchantLevelText.color = new Color(0.125f, 0.718f, 0.109f);
                    else if (itemRank == 2 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 3 && itemRank <= 4 && DB.items.items[theItemID].itemType == ItemType.trinket)
                        enchantLevelText.color = new Color(0f, 0.59f, 0.887f);
                    else if (itemRank == 3 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 5 && itemRank <= 6 && DB.items.items[theItemID].itemType == ItemType.trinket)
                        enchantLevelText.color = new Color(0.593f, 0.23f, 0.914f);
                    else if (itemRank == 4 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 7 && itemRank <= 8 && DB.items.items[theItemID].itemType == ItemType.trinket)
                        enchantLevelText.color = new Color(0.746f, 0.48f, 0);
                    else if (itemRank >= 5 && DB.items.items[theItemID].itemType != ItemType.trinket || itemRank >= 9 && DB.items.items[theItemID].itemType == ItemType.trinket)
                        enchantLevelText.color = new Color(0.886f, 0.05f, 0.05f);
                    descriptionTitle.color = enchantLevelText.color;
                }
                else
                {
                    // Rank 0 hides the level text and restores the default brown title.
                    // enchantLevelText keeps its old color, which does not matter because its text
                    // is empty.
                    enchantLevelText.text = "";
                    descriptionTitle.color = new Color(0.324f, 0.261f, 0.152f);
                }
                descriptionBody.text = "";
                trinketDetailsField.text = "";
                trinketDetailsTarget = "";

                // The body and trinket detail fields are cleared, and their heads reset to 0,
                // while only the targets receive the new text. The visible fields start empty, and
                // the targets hold what they should end up showing.
                descriptionBodyHead = 0;
                trinketDetailsHead = 0;
                descriptionBodyTarget = DB.items.items[theItemID].description;
                // Only items whose type is not cache get a detail line, started on a new line.
                // Cache items keep an empty detail target.
                if (DB.items.items[theItemID].itemType != ItemType.cache)
                {
                    trinketDetailsTarget = "\n" + trinketDetailString(theItemID, itemRank);
                    // Ranks 0 and 1 use a fixed green, which matches the rank-1 non-trinket level
                    // color. Higher ranks reuse the level color chosen above, so the details match
                    // the "+rank" text.
                    if (itemRank <= 1)
                        trinketDetailsField.color = new Color(0.125f, 0.718f, 0.109f);
                    else
                        trinketDetailsField.color = enchantLevelText.color;
                }
                //turn on the needed stat icons
                int iconSlot = 0;
                // Icons are packed from slot 0 in a fixed stat order, one per positive base stat.
                // Rank bonuses do not add icons, so a stat that is zero at base but raised by rank
                // gets no icon. descriptionIcons needs as many entries as the most positive base
                // stats any item has.
                if (DB.items.items[theItemID].baseStats.weaponPower > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[0].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.armor > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[1].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.maxHealth > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[2].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.deflection > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[3].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.critChance > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[4].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.critPower > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[5].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.haste > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[6].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.skillHaste > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[7].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.abilityPower > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    // Ability power uses statDefinitions entry 15 and sits between skill haste and
                    // regen, so icon order does not follow statDefinitions index order.
                    descriptionIcons[iconSlot].sprite = statDefinitions[15].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.regen > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[8].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.bonusHealing > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[9].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.noCooldownChance > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[10].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.lifeDrain > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[11].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.moveSpeed > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[12].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.bonusXP > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[13].mySprite;
                    iconSlot++;
                }
                if (DB.items.items[theItemID].baseStats.bonusGold > 0)
                {
                    descriptionIcons[iconSlot].enabled = true;
                    descriptionIcons[iconSlot].sprite = statDefinitions[14].mySprite;
                    iconSlot++;
                }
            }
        }
        // Recorded after all branches, so after the empty path the next real item always differs
        // and gets a full redraw.
        mostRecentDescriptionRank = itemRank;
        mostRecentDescription = theItemID;
    }








    /// <summary>
    /// Builds a parenthesized, slash-separated list of the item's positive stats at the given rank,
    /// computed as base plus per-rank bonus times rank, each number formatted by roundStat. Stats
    /// that are zero or negative at that rank are left out; if none is positive, the result is just
    /// "()". The caller prefixes it with a newline.
    /// </summary>
    string trinketDetailString(int theItemID, int itemRank)
    {
        string details = "(";
        // Holds the ranked values so that each stat is computed once before the text is built. All
        // sixteen stats are filled, even though only positive ones are printed.
        StatPack rankedStats = new StatPack();
        rankedStats.weaponPower = DB.items.items[theItemID].baseStats.weaponPower + DB.items.items[theItemID].bonusPerRank.weaponPower * itemRank;
        rankedStats.abilityPower = DB.items.items[theItemID].baseStats.abilityPower + DB.items.items[theItemID].bonusPerRank.abilityPower * itemRank;
        rankedStats.armor = DB.items.items[theItemID].baseStats.armor + DB.items.items[theItemID].bonusPerRank.armor * itemRank;
        rankedStats.deflection = DB.items.items[theItemID].baseStats.deflection + DB.items.items[theItemID].bonusPerRank.deflection * itemRank;
        rankedStats.critChance = DB.items.items[theItemID].baseStats.critChance + DB.items.items[theItemID].bonusPerRank.critChance * itemRank;
        rankedStats.critPower = DB.items.items[theItemID].baseStats.critPower + DB.items.items[theItemID].bonusPerRank.critPower * itemRank;
        rankedStats.haste = DB.items.items[theItemID].baseStats.haste + DB.items.items[theItemID].bonusPerRank.haste * itemRank;
        rankedStats.skillHaste = DB.items.items[theItemID].baseStats.skillHaste + DB.items.items[theItemID].bonusPerRank.skillHaste * itemRank;
        rankedStats.regen = DB.items.items[theItemID].baseStats.regen + DB.items.items[theItemID].bonusPerRank.regen * itemRank;
        rankedStats.bonusHealing = DB.items.items[theItemID].baseStats.bonusHealing + DB.items.items[theItemID].bonusPerRank.bonusHealing * itemRank;
        rankedStats.bonusXP = DB.items.items[theItemID].baseStats.bonusXP + DB.items.items[theItemID].bonusPerRank.bonusXP * itemRank;
        rankedStats.bonusGold = DB.items.items[theItemID].baseStats.bonusGold + DB.items.items[theItemID].bonusPerRank.bonusGold * itemRank;
        rankedStats.moveSpeed = DB.items.items[theItemID].baseStats.moveSpeed + DB.items.items[theItemID].bonusPerRank.moveSpeed * itemRank;
        rankedStats.lifeDrain = DB.items.items[theItemID].baseStats.lifeDrain + DB.items.items[theItemID].bonusPerRank.lifeDrain * itemRank;
        rankedStats.maxHealth = DB.items.items[theItemID].baseStats.maxHealth + DB.items.items[theItemID].bonusPerRank.maxHealth * itemRank;
        rankedStats.noCooldownChance = DB.items.items[theItemID].baseStats.noCooldownChance + DB.items.items[theItemID].bonusPerRank.noCooldownChance * itemRank;

        // Entries appear in this fixed order, not in the icon order used by updateDescription.
        if (rankedStats.bonusGold > 0)
        {
            // The string equals "(" only before the first entry, so this check puts a slash
            // between entries and none before the first. For example, ranked bonusGold 0.1 and
            // moveSpeed 0.05 produce the Wealth entry from roundStat(10) and then, after a slash,
            // the Move Speed entry from roundStat(5).
            if (details != "(") details += "/";
            // Fractional stats are multiplied by 100 to print as percentages, so 0.1 here becomes
            // 10 before roundStat formats it.
            details += "+" + roundStat(rankedStats.bonusGold * 100, false) + "% Wealth";
        }
        if (rankedStats.bonusXP > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.bonusXP * 100, false) + "% Knowledge";
        }
        if (rankedStats.moveSpeed > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.moveSpeed * 100, false) + "% Move Speed";
        }
        if (rankedStats.lifeDrain > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.lifeDrain * 100, false) + "% Life Drain";
        }
        if (rankedStats.noCooldownChance > 0)
        {
            if (details != "(") details += "/";
            // Rewind, crit chance and deflection are printed with a percent sign but are not
            // multiplied by 100, so their stored values are treated as percentages already.
            details += "+" + roundStat(rankedStats.noCooldownChance, false) + "% Rewind";
        }
        if (rankedStats.bonusHealing > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.bonusHealing * 100, false) + "% Healing";
        }
        if (rankedStats.regen > 0)
        {
            if (details != "(") details += "/";
            // Flat stats (regen, health, armor and power) pass true to roundStat and print with no
            // percent sign, unlike the percentage stats, which pass false.
            details += "+" + roundStat(rankedStats.regen, true) + " Regen";
        }
        if (rankedStats.abilityPower > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.abilityPower * 100, false) + "% Skill Power";
        }
        if (rankedStats.skillHaste > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.skillHaste * 100, false) + "% Skill Haste";
        }
        if (rankedStats.haste > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.haste * 100, false) + "% Haste";
        }
        if (rankedStats.critPower > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.critPower * 100, false) + "% Crit Power";
        }
        if (rankedStats.critChance > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.critChance, false) + "% Crit";
        }
        if (rankedStats.deflection > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.deflection, false) + "% Deflection";
        }
        if (rankedStats.maxHealth > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.maxHealth, true) + " Health";
        }
        if (rankedStats.armor > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.armor, true) + " Armor";
        }
        if (rankedStats.weaponPower > 0)
        {
            if (details != "(") details += "/";
            details += "+" + roundStat(rankedStats.weaponPower, true) + " Power";
        }

        // The closing bracket is added whether or not any entry was written.
        details += ")";
        return details;
    }
}
