/*
 * Drives the main menu's detail panel for heroes, stats, skills and items. The update*Description
 * methods fill the title, icons and price widgets and decide which UISliders panels show. They
 * also reset descriptionBodyTarget and descriptionBodyHead, which textPrint then types out a few
 * characters per frame with word wrap. While an item is held, validDestination checks each
 * possible drop target and gearSlotHints lights the gear slots it accepts. updateStats lays out
 * nonzero stats and can compare them against cachedStats. The price helpers feed both the
 * displayed prices and the amounts that upgradeSelectedItem and unlockNextActive subtract.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MainMenu : Photon.MonoBehaviour {
	/// <summary>
	/// Hides icons, sliders 23 to 25 and both price displays first, then turns on at most one
	/// option: nothing when the hero sits in slot 0 with slot 1 empty, slider 24 when the hero
	/// already fills the selected slot, slider 23 when the hero is unlocked, otherwise the price
	/// (with slider 25 only if affordable).
	/// </summary>
	private void updateHeroDescription (int theHero) {
		for (int i = 0; i < descriptionIcons.Length; i++) {
			descriptionIcons [i].enabled = false;
		}
		UISliders [23].show = false;
		UISliders [24].show = false;
		UISliders [25].show = false;
		priceDisplay.show = false;
		legendaryPriceDisplay.show = false;
		descriptionTitle.text = DB.heroes.heroes [theHero].heroName;
		heroClassDisplay.text = DB.heroes.heroes [theHero].heroTitle;
		descriptionIcons [0].enabled = true;
		// The class icon comes from statDefinitions: index 1 for tank, 2 for support, and 0 for
		// every other class.
		if (DB.heroes.heroes [theHero].heroClass == HeroClass.tank) {
			descriptionIcons [0].sprite = statDefinitions [1].mySprite;
		} else if (DB.heroes.heroes [theHero].heroClass == HeroClass.support) {
			descriptionIcons [0].sprite = statDefinitions [2].mySprite;
		} else {
			descriptionIcons [0].sprite = statDefinitions [0].mySprite;
		}
		// Clearing the body and setting descriptionBodyHead to 0 makes textPrint retype the new
		// description from its first character; clearing trinketDetailsTarget stops stale trinket
		// text from following it.
		descriptionBody.text = string.Empty;
		trinketDetailsField.text = string.Empty;
		trinketDetailsTarget = string.Empty;
		descriptionBodyHead = 0;
		descriptionBodyTarget = DB.heroes.heroes [theHero].description;
		if (DB.activeParty [selectedHeroSlot] == (heroID)theHero) {
			if (selectedHeroSlot == 0 && DB.activeParty [1] == heroID.empty) {
				// we have a single player
				
			} else {
				UISliders [24].show = true;
			}
		} else if (DB.heroes.heroes [theHero].unlocked) {
			UISliders [23].show = true;
		} else {
			priceDisplay.show = true;
			int finalPrice = calculateHeroPrice ();
			priceDisplayText.text = finalPrice.ToString ();
			// A price equal to the gold held counts as affordable; only a strictly higher price
			// turns the text red and keeps slider 25 hidden.
			if (finalPrice > DB.gold) {
				priceDisplayText.color = new Color (1, .2f, .2f);
			} else {
				priceDisplayText.color = new Color (1, 1, 1);
				UISliders [25].show = true;
			}
			// Places the price group at x = -0.07 minus half the rendered width of priceEdges,
			// keeping y and z; for a width of 0.6 the x becomes -0.37, so wider prices shift
			// further left.
			priceCenterPoint.localPosition = new Vector3 (-.07f - priceEdges.bounds.size.x * .5f, priceCenterPoint.localPosition.y, priceCenterPoint.localPosition.z);
		}
	}
	
	/// <summary>
	/// Clears both the skill-purchase sliders and the description widgets before loading the stat's
	/// name and text. It sets statWasSelected to true, whereas updateSkillDescription sets it to
	/// false.
	/// </summary>
	private void updateStatDescription (int theStatDefinition) {
		UISliders [18].show = false;
		UISliders [19].show = false;
		UISliders [20].show = false;
		statWasSelected = true;
		for (int i = 0; i < descriptionIcons.Length; i++) {
			descriptionIcons [i].enabled = false;
		}
		// portraitGreyout is touched only for the first four indices of this loop, however long
		// conArrows is.
		for (int i = 0; i < conArrows.Length; i++) {
			conArrows [i].enabled = false;
			if (i < 4) {
				portraitGreyout [i].enabled = false;
			}
		}
		cooldownDisplay.text = string.Empty;
		heroClassDisplay.text = string.Empty;
		enchantLevelText.text = string.Empty;
		descriptionTitle.text = statDefinitions [theStatDefinition].name;
		descriptionBody.text = string.Empty;
		trinketDetailsField.text = string.Empty;
		trinketDetailsTarget = string.Empty;
		descriptionBodyHead = 0;
		descriptionBodyTarget = statDefinitions [theStatDefinition].description;
		// Both trackers are reset to -1 here and in updateSkillDescription.
		mostRecentDescriptionRank = -1;
		mostRecentDescription = -1;
		descriptionTitle.color = new Color (.324f, .261f, .152f);
	}

	/// <summary>
	/// For active skills, skillSlot indexes coreSkills; for passive ones it indexes talents. The
	/// price and learn options depend on talentPoints, which unlockNextActive raises and
	/// calculateSkillPrice reads.
	/// </summary>
	private void updateSkillDescription (int skillSlot, bool activeSkill) {
		UISliders [18].show = false;
		UISliders [19].show = false;
		UISliders [20].show = false;
		UISliders [21].show = false;
		priceDisplay.show = false;
		legendaryPriceDisplay.show = false;
		cooldownDisplay.text = string.Empty;
		heroClassDisplay.text = string.Empty;
		trinketDetailsField.text = string.Empty;
		trinketDetailsTarget = string.Empty;
		statWasSelected = false;
		// Moves the stat selection glow to x = -100 and clears every stat slot's under-glow, since
		// a skill is now described instead of a stat.
		statSelectGlow.localPosition = new Vector3 (-100, 0, 0);
		for (int i = 0; i < statSlots.Length; i++) {
			statSlots [i].underGlowActive = false;
		}
		for (int i = 0; i < descriptionIcons.Length; i++) {
			descriptionIcons [i].enabled = false;
		}
		mostRecentDescriptionRank = -1;
		mostRecentDescription = -1;
		descriptionTitle.color = new Color (.324f, .261f, .152f);
		enchantLevelText.text = string.Empty;
		// Assumes selectedHeroSlot points at a filled party slot; the value is used directly as an
		// index into DB.heroes.heroes.
		int whichHero = (int)DB.activeParty [selectedHeroSlot];
		if (activeSkill) {
			// active skills
			if (DB.heroes.heroes [whichHero].talentPoints == 0 && skillSlot == 2) {
				// locked thingy
				descriptionTitle.text = "???";
				descriptionBody.text = string.Empty;
				descriptionBodyHead = 0;
				descriptionBodyTarget = "This ability cannot be learned yet.  Learn the previous skill in order to unlock.";
			} else {
				// unlocked
				descriptionTitle.text = DB.heroes.heroes [whichHero].coreSkills [skillSlot].name;
				descriptionBody.text = string.Empty;
				descriptionBodyHead = 0;
				descriptionBodyTarget = DB.heroes.heroes [whichHero].coreSkills [skillSlot].description;
				descriptionIcons [0].enabled = true;
				descriptionIcons [0].sprite = statDefinitions [16].mySprite;
				cooldownDisplay.text = DB.heroes.heroes [whichHero].coreSkills [skillSlot].cooldown.ToString ();
			}
			// && binds tighter than ||, so the price shows only for the next learnable active
			// skill. With 0 talent points that is slot 1; with 1 it is slot 2. For example, 0
			// points and slot 2 gives the locked text and no price.
			if (DB.heroes.heroes [whichHero].talentPoints == 0 && skillSlot == 1 || DB.heroes.heroes [whichHero].talentPoints == 1 && skillSlot == 2) {
				UISliders [19].show = true;
				int finalPrice = calculateSkillPrice (whichHero);
				skillPriceText.text = finalPrice.ToString ();
				// Affordability is checked against skill points here, not gold; slider 18 appears
				// only when the price is at most DB.skillPoints.
				if (finalPrice > DB.skillPoints) {
					skillPriceText.color = new Color (1, .2f, .2f);
				} else {
					skillPriceText.color = new Color (1, 1, 1);
					UISliders [18].show = true;
				}
				skillPriceRoot.localPosition = new Vector3 (-.07f - skillPriceWidth.bounds.size.x * .5f, skillPriceRoot.localPosition.y, skillPriceRoot.localPosition.z);
			}
		} else {
			// passive skills
			descriptionTitle.text = DB.heroes.heroes [whichHero].talents [skillSlot].name;
			descriptionBody.text = string.Empty;
			descriptionBodyHead = 0;
			descriptionBodyTarget = DB.heroes.heroes [whichHero].talents [skillSlot].description;
			// An unlearned talent shows the same next-skill price, with slider 20 when affordable.
			// A learned one instead shows DB.talentRefundPrice in gold, with slider 21 when the
			// gold covers it.
			if (!DB.heroes.heroes [whichHero].talents [skillSlot].active) {
				// not learned
				UISliders [19].show = true;
				int finalPrice = calculateSkillPrice (whichHero);
				skillPriceText.text = finalPrice.ToString ();
				if (finalPrice > DB.skillPoints) {
					skillPriceText.color = new Color (1, .2f, .2f);
				} else {
					skillPriceText.color = new Color (1, 1, 1);
					UISliders [20].show = true;
				}
				// Uses the same offset rule as the hero price, but measures skillPriceWidth and
				// moves skillPriceRoot.
				skillPriceRoot.localPosition = new Vector3 (-.07f - skillPriceWidth.bounds.size.x * .5f, skillPriceRoot.localPosition.y, skillPriceRoot.localPosition.z);
			} else {
				priceDisplay.show = true;
				int finalPrice = DB.talentRefundPrice;
				priceDisplayText.text = finalPrice.ToString ();
				if (finalPrice > DB.gold) {
					priceDisplayText.color = new Color (1, .2f, .2f);
				} else {
					priceDisplayText.color = new Color (1, 1, 1);
					UISliders [21].show = true;
				}
				priceCenterPoint.localPosition = new Vector3 (-.07f - priceEdges.bounds.size.x * .5f, priceCenterPoint.localPosition.y, priceCenterPoint.localPosition.z);
			}
		}
	}
	
	/// <summary>
	/// Called repeatedly; it types the body first and starts the trinket details only once the body
	/// is complete. internalTimer loses deltaTime times textSpeed per call, and each written
	/// character adds 1 back, so textSpeed is roughly characters per second. At textSpeed 60 and a
	/// 0.05 s frame, 3 units are removed and about three characters appear, with any remainder
	/// carried into the next call.
	/// </summary>
	private void textPrint () {
		if (descriptionBodyHead < descriptionBodyTarget.Length) {
			internalTimer -= Time.deltaTime * textSpeed;
			while (internalTimer <= 0 && descriptionBodyHead < descriptionBodyTarget.Length) {
				internalTimer++;
				// At a space, the following word is appended on trial to measure the rendered
				// width. The text is then rolled back to textBeforeWord and either the space or a line
				// break is kept.
				if (descriptionBodyTarget [descriptionBodyHead].ToString () == " ") {
					// The trial text runs from the space up to the next space or the end of the
					// target, so the width test covers exactly one whole word.
					string textBeforeWord = descriptionBody.text;
					descriptionBody.text = descriptionBody.text + descriptionBodyTarget [descriptionBodyHead];
					for (int i = descriptionBodyHead + 1; i < descriptionBodyTarget.Length; i++) {
						if (descriptionBodyTarget [i].ToString () == " ") {
							// Setting i to the length ends the scan at the first following space.
							i = descriptionBodyTarget.Length;
						} else {
							descriptionBody.text = descriptionBody.text + descriptionBodyTarget [i];
						}
					}
					// If the trial width would pass descriptionMaxWidth, the space is replaced by
					// a newline, so the word starts the next line. Either way the head moves past
					// the space, never past the trial word.
					if (descriptionBodyRend.bounds.size.x > descriptionMaxWidth) {
						// wordwrap
						descriptionBody.text = textBeforeWord + "\n";
						descriptionBodyHead++;
						// Each wrapped line puts one more leading newline on the trinket details,
						// so that text starts a line lower for every wrap in the body.
						trinketDetailsTarget = "\n" + trinketDetailsTarget;
					} else {
						// write next letter
						descriptionBody.text = textBeforeWord + descriptionBodyTarget [descriptionBodyHead];
						descriptionBodyHead++;
					}
				} else {
					descriptionBody.text = descriptionBody.text + descriptionBodyTarget [descriptionBodyHead];
					descriptionBodyHead++;
				}
			}
		} else if (trinketDetailsHead < trinketDetailsTarget.Length) {
			internalTimer -= Time.deltaTime * textSpeed;
			// The trinket details use the same timer but no width check; their only line breaks
			// are the ones already in the string, including those added by body wraps.
			while (internalTimer <= 0 && trinketDetailsHead < trinketDetailsTarget.Length) {
				internalTimer++;
				trinketDetailsField.text = trinketDetailsField.text + trinketDetailsTarget [trinketDetailsHead];
				trinketDetailsHead++;
			}
		}
	}
	
	/// <summary>
	/// Gear icon i drives arrowRends[i] and chaserLightsRend[i + 1], so chaserLightsRend[0] is
	/// never changed here. Because validDestination writes destinationGear and destinationInv,
	/// after this runs they describe gear icon 3.
	/// </summary>
	private void gearSlotHints () {
		if (validDestination (gearIcons [0].transform)) {
			chaserLightsRend [1].enabled = true;
			arrowRends [0].enabled = true;
		} else {
			chaserLightsRend [1].enabled = false;
			arrowRends [0].enabled = false;
		}
		if (validDestination (gearIcons [1].transform)) {
			chaserLightsRend [2].enabled = true;
			arrowRends [1].enabled = true;
		} else {
			chaserLightsRend [2].enabled = false;
			arrowRends [1].enabled = false;
		}
		if (validDestination (gearIcons [2].transform)) {
			chaserLightsRend [3].enabled = true;
			arrowRends [2].enabled = true;
		} else {
			chaserLightsRend [3].enabled = false;
			arrowRends [2].enabled = false;
		}
		if (validDestination (gearIcons [3].transform)) {
			chaserLightsRend [4].enabled = true;
			arrowRends [3].enabled = true;
		} else {
			chaserLightsRend [4].enabled = false;
			arrowRends [3].enabled = false;
		}
	}
	
	/// <summary>
	/// First maps the target transform to an inventory index or a gear index (-1 when it is
	/// neither). It then judges by the drag source, checking grabbedInv, grabbedShop and
	/// grabbedGear in that order. With nothing grabbed it returns false.
	/// </summary>
	private bool validDestination (Transform destinationIcon) {
		destinationGear = -1;
		destinationInv = -1;
		for (int i = 0; i < inventoryIcons.Length; i++) {
			if (destinationIcon == inventoryIcons [i].transform) {
				destinationInv = i;
				// Setting i to 999 stops the search at the first matching icon.
				i = 999;
			}
		}
		for (int i = 0; i < gearIcons.Length; i++) {
			if (destinationIcon == gearIcons [i].transform) {
				destinationGear = i;
				i = 999;
			}
		}
		// An inventory item may go to any inventory slot, filled or empty. A gear slot needs a
		// selected hero whose permissions for that slot list the item's type.
		if (grabbedInv != -1) {
			//-----------------------------
			//*** INVENTORY DESTINATION ***
			//-----------------------------
			if (destinationInv > -1) {
				return true;
			//-----------------------
			//*** GEAR DESTINATION ***
			//-----------------------
			} else if (destinationGear > -1 && selectedHeroSlot > -1) {
				bool itemPermitted = false;
				// h is declared in the loop header and holds the hero id for the selected party
				// slot. The loop keeps scanning after a match, which does not change the result.
				for (int h = (int)DB.activeParty[selectedHeroSlot], i = 0; i < DB.heroes.heroes[h].itemPermissions[destinationGear].itemTypes.Length; i++) {
					if (DB.items.items [(int)grabbedItemID].itemType == DB.heroes.heroes [h].itemPermissions [destinationGear].itemTypes [i]) {
						itemPermitted = true;
					}
				}
				if (itemPermitted) {
					return true;
				} else {
					return false;
				}
			//------------------------
			//*** SOMETHING WRONG ***
			//------------------------
			} else {
				return false;
			}
		} else if (grabbedShop != -1) {
			//-----------------------------
			//*** INVENTORY DESTINATION ***
			//-----------------------------
			if (destinationInv > -1) {
				// The required gold is the buying price at the grabbed rank, unless
				// grabbedItemReturnPrice is 0 or more, in which case that value replaces it.
				int requiredGold = calculatePrice ((int)grabbedItemID, grabbedItemRank, false);
				if (grabbedItemReturnPrice > -1) {
					requiredGold = grabbedItemReturnPrice;
				}
				// Both kinds need an empty inventory slot. A legendary box ignores requiredGold
				// and instead needs gold, skill points and crystals to meet all three legendary
				// prices at once.
				if (grabbedItemID != itemID.legendaryBox && DB.inventory [destinationInv].id == itemID.empty && DB.gold >= requiredGold ||
				    grabbedItemID == itemID.legendaryBox && DB.inventory [destinationInv].id == itemID.empty && DB.gold >= DB.items.legendaryGoldPrice && DB.skillPoints >= DB.items.legendarySkillPrice && DB.crystals >= DB.items.legendaryCrystalPrice) {
					return true;
				} else {
					return false;
				}
			//------------------
			//*** BOX INVALID ***
			//------------------
			} else {
				// Shop items can only go to inventory slots; any gear slot or unknown target is
				// refused.
				return false;
			}
		} else if (grabbedGear != -1) {
			//-----------------------------
			//*** INVENTORY DESTINATION ***
			//-----------------------------
			if (destinationInv > -1) {
				// Gear dragged onto an empty bag slot is allowed except from the weapon slot, so a
				// weapon can be swapped but never simply removed. An occupied bag slot is allowed
				// only if its item's type is permitted in the grabbed gear slot.
				if (grabbedGear == (int)ItemSlot.weapon && DB.inventory [destinationInv].id == itemID.empty) {
					return false;
				} else if (grabbedGear != (int)ItemSlot.weapon && DB.inventory [destinationInv].id == itemID.empty) {
					return true;
				}
				bool itemPermitted = false;
				for (int h = (int)DB.activeParty[selectedHeroSlot], i = 0; i < DB.heroes.heroes[h].itemPermissions[grabbedGear].itemTypes.Length; i++) {
					if (DB.items.items [(int)DB.inventory [destinationInv].id].itemType == DB.heroes.heroes [h].itemPermissions [grabbedGear].itemTypes [i]) {
						itemPermitted = true;
					}
				}
				if (itemPermitted) {
					return true;
				} else {
					return false;
				}
			//-----------------
			//*** GEAR DEST ***
			//-----------------
			} else {
				// Gear-to-gear moves are allowed only between slots 2 and above. A target that is
				// not a gear icon leaves destinationGear at -1, which also fails this test.
				if (grabbedGear >= 2 && destinationGear >= 2) {
					return true;
				} else {
					return false;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Always clears every slot first, then fills slots in a fixed stat order, skipping stats that
	/// are zero. In compare mode a stat also stays visible when it is zero now but nonzero in
	/// cachedStats, so a lost stat still shows. A null compiledStats leaves every slot blank and
	/// totalStatsShown unchanged.
	/// </summary>
	private void updateStats (StatPack compiledStats, bool compare) {
		for (int i = 0; i < statSlots.Length; i++) {
			statSlots[i].underGlow.enabled = false;
			statSlots[i].myIcon.enabled = false;
			statSlots[i].myLine.enabled = false;
			statSlots[i].whichStat = -1;
			statSlots[i].active = false;
			statSlots[i].myText.text = string.Empty;
		}
		if (compiledStats != null) {
			// Only the first non-null call sets the baseline; later calls here leave cachedStats
			// alone, so comparisons stay measured against it.
			if (cachedStats == null) {
				cachedStats = compiledStats;
			}
			int nextSlot = 0;
			// whichStat holds the statDefinitions index used for the icon; it need not equal the
			// slot number, since earlier skipped stats move later ones up.
			if (compiledStats.weaponPower > 0 || (compare && cachedStats.weaponPower > 0)) {
				statColoring (nextSlot, compare, compiledStats.weaponPower, cachedStats.weaponPower);
				statSlots [nextSlot].myText.text = roundStat (compiledStats.weaponPower, true);
				statSlots [nextSlot].whichStat = 0;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.armor > 0 || (compare && cachedStats.armor > 0)) {
				statColoring (nextSlot, compare, compiledStats.armor, cachedStats.armor);
				statSlots [nextSlot].myText.text = roundStat (compiledStats.armor, true);			
				statSlots [nextSlot].whichStat = 1;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.maxHealth > 0 || (compare && cachedStats.maxHealth > 0)) {
				statColoring (nextSlot, compare, compiledStats.maxHealth, cachedStats.maxHealth);
				statSlots [nextSlot].myText.text = roundStat (compiledStats.maxHealth, true);			
				statSlots [nextSlot].whichStat = 2;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.deflection > 0 || (compare && cachedStats.deflection > 0)) {
				statColoring (nextSlot, compare, compiledStats.deflection, cachedStats.deflection);
				statSlots [nextSlot].myText.text = roundStat (compiledStats.deflection, false) + "%";			
				statSlots [nextSlot].whichStat = 3;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.critChance > 0 || (compare && cachedStats.critChance > 0)) {
				statColoring (nextSlot, compare, compiledStats.critChance, cachedStats.critChance);
				statSlots [nextSlot].myText.text = roundStat (compiledStats.critChance, false) + "%";			
				statSlots [nextSlot].whichStat = 4;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			// Crit power is shown as value times 100 plus 150, so 0.25 is shown through roundStat
			// of 175 followed by "%".
			if (compiledStats.critPower > 0 || (compare && cachedStats.critPower > 0)) {
				statColoring (nextSlot, compare, compiledStats.critPower, cachedStats.critPower);
				statSlots [nextSlot].myText.text = roundStat (compiledStats.critPower * 100 + 150, true) + "%";			
				statSlots [nextSlot].whichStat = 5;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			// Haste, skill haste, ability power, bonus healing, move speed, bonus XP and bonus
			// gold are stored as fractions: 0.1 is passed to roundStat as 10 and wrapped as "+…%".
			if (compiledStats.haste > 0 || (compare && cachedStats.haste > 0)) {
				statColoring (nextSlot, compare, compiledStats.haste, cachedStats.haste);
				statSlots [nextSlot].myText.text = "+" + roundStat (compiledStats.haste * 100, false) + "%";			
				statSlots [nextSlot].whichStat = 6;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.skillHaste > 0 || (compare && cachedStats.skillHaste > 0)) {
				statColoring (nextSlot, compare, compiledStats.skillHaste, cachedStats.skillHaste);
				statSlots [nextSlot].myText.text = "+" + roundStat (compiledStats.skillHaste * 100, false) + "%";			
				statSlots [nextSlot].whichStat = 7;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.abilityPower > 0 || (compare && cachedStats.abilityPower > 0)) {
				statColoring (nextSlot, compare, compiledStats.abilityPower, cachedStats.abilityPower);
				statSlots [nextSlot].myText.text = "+" + roundStat (compiledStats.abilityPower * 100, false) + "%";	
				// Ability power sits between skill haste and regen in slot order but uses
				// statDefinitions index 15.
				statSlots [nextSlot].whichStat = 15;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			// Regen is shown unscaled with an "hp" suffix. Deflection, crit chance and no-cooldown
			// chance are also unscaled, with a "%" suffix. Life drain is scaled by 100.
			if (compiledStats.regen > 0 || (compare && cachedStats.regen > 0)) {
				statColoring (nextSlot, compare, compiledStats.regen, cachedStats.regen);
				statSlots [nextSlot].myText.text = "+" + roundStat (compiledStats.regen, true) + "hp";			
				statSlots [nextSlot].whichStat = 8;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.bonusHealing > 0 || (compare && cachedStats.bonusHealing > 0)) {
				statColoring (nextSlot, compare, compiledStats.bonusHealing, cachedStats.bonusHealing);
				statSlots [nextSlot].myText.text = "+" + roundStat (compiledStats.bonusHealing * 100, false) + "%";			
				statSlots [nextSlot].whichStat = 9;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.noCooldownChance > 0 || (compare && cachedStats.noCooldownChance > 0)) {
				statColoring (nextSlot, compare, compiledStats.noCooldownChance, cachedStats.noCooldownChance);
				statSlots [nextSlot].myText.text = roundStat (compiledStats.noCooldownChance, false) + "%";			
				statSlots [nextSlot].whichStat = 10;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.lifeDrain > 0 || (compare && cachedStats.lifeDrain > 0)) {
				statColoring (nextSlot, compare, compiledStats.lifeDrain, cachedStats.lifeDrain);
				statSlots [nextSlot].myText.text = roundStat (compiledStats.lifeDrain * 100, false) + "%";			
				statSlots [nextSlot].whichStat = 11;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.moveSpeed > 0 || (compare && cachedStats.moveSpeed > 0)) {
				statColoring (nextSlot, compare, compiledStats.moveSpeed, cachedStats.moveSpeed);
				statSlots [nextSlot].myText.text = "+" + roundStat (compiledStats.moveSpeed * 100, false) + "%";			
				statSlots [nextSlot].whichStat = 12;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.bonusXP > 0 || (compare && cachedStats.bonusXP > 0)) {
				statColoring (nextSlot, compare, compiledStats.bonusXP, cachedStats.bonusXP);
				statSlots [nextSlot].myText.text = "+" + roundStat (compiledStats.bonusXP * 100, false) + "%";			
				statSlots [nextSlot].whichStat = 13;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			if (compiledStats.bonusGold > 0 || (compare && cachedStats.bonusGold > 0)) {
				statColoring (nextSlot, compare, compiledStats.bonusGold, cachedStats.bonusGold);
				statSlots [nextSlot].myText.text = "+" + roundStat (compiledStats.bonusGold * 100, false) + "%";			
				statSlots [nextSlot].whichStat = 14;
				statSlots [nextSlot].myIcon.enabled = true;
				statSlots [nextSlot].myIcon.sprite = statDefinitions [statSlots [nextSlot].whichStat].mySprite;
				statSlots [nextSlot].myLine.enabled = true;
				statSlots [nextSlot].active = true;
				nextSlot++;
			}
			// Holds how many slots were filled in this call.
			totalStatsShown = nextSlot;
		}
	}
	
	/// <summary>
	/// Uses exact float equality. With compare off, or equal values, the text is white and has no
	/// glow. A rise keeps the text white and shows under-glow sprite 0. A fall turns the text
	/// orange and shows sprite 1.
	/// </summary>
	private void statColoring (int nextSlot, bool compare, float newValue, float baselineValue) {
		if (!compare || (compare && newValue == baselineValue)) {
			statSlots [nextSlot].myText.color = new Color (1, 1, 1);
			statSlots [nextSlot].underGlowActive = false;
		} else if (compare && newValue > baselineValue) {
			statSlots [nextSlot].myText.color = new Color (1, 1, 1);
			statSlots [nextSlot].underGlowActive = true;
			statSlots [nextSlot].underGlow.sprite = underGlowSprites [0];
		} else if (compare && newValue < baselineValue) {
			statSlots [nextSlot].myText.color = new Color (1, .76f, 0);
			statSlots [nextSlot].underGlowActive = true;
			statSlots [nextSlot].underGlow.sprite = underGlowSprites [1];
		}
	}
	
	/// <summary>
	/// Selling pays a quarter of the buying price. Trinkets price by rank: priceTiers[rank] up to
	/// rank 7, then +30% for each rank above 7, so rank 9 costs priceTiers[7] × 1.6. Other items
	/// price by tier: priceTiers[tier - 1] × (1 + 0.3 × rank), so tier 2 at rank 3 sold gives
	/// priceTiers[1] × 0.25 × 1.9. The cast to int truncates any fraction.
	/// </summary>
	private int calculatePrice (int whichItem, int whatRank, bool selling) {
		float multi = 1;
		if (selling) {
			multi = .25f;
		}
		int finalPrice = 0;
		if (DB.items.items [whichItem].itemType == ItemType.trinket) {
			finalPrice = DB.items.priceTiers [Mathf.Clamp (whatRank, 0, 7)];
			if (whatRank > 7) {
				finalPrice = (int)(finalPrice * multi * (1f + 0.3f * (whatRank - 7)));
			} else {
				finalPrice = (int)(finalPrice * multi);
			}
		} else {
			finalPrice = DB.items.priceTiers [DB.items.items [whichItem].tier - 1];
			finalPrice = (int)(finalPrice * multi * (1f + 0.3f * whatRank));
		}
		return finalPrice;
	}
	
	private int calculateSkillPrice (int selectedHero) {
		int priceToReturn = 0;
		// The price step equals talentPoints and is clamped to the last entry, so every point past
		// the table keeps the final price; skillPrices must not be empty.
		if (DB.heroes.heroes[selectedHero].talentPoints < DB.heroes.skillPrices.Length) {
			priceToReturn = DB.heroes.skillPrices [DB.heroes.heroes [selectedHero].talentPoints];
		} else {
			priceToReturn = DB.heroes.skillPrices [DB.heroes.skillPrices.Length - 1];
		}
		return priceToReturn;
	}
	
	/// <summary>
	/// Trinkets index trinketUpgradePriceTiers by the current rank. Other items index
	/// upgradePriceTiers by tier - 1 + rank, so tier 3 at rank 2 reads index 4. Both indices are
	/// clamped to the last entry.
	/// </summary>
	private int calculateUpgradePrice (int whichItem, int whatRank) {
		int finalPrice = 0;
		if (DB.items.items [whichItem].itemType == ItemType.trinket) {
			if (whatRank >= DB.items.trinketUpgradePriceTiers.Length) {
				whatRank = DB.items.trinketUpgradePriceTiers.Length - 1;
			}
			finalPrice = DB.items.trinketUpgradePriceTiers [whatRank];
		} else {
			int nextIndex = DB.items.items [whichItem].tier - 1 + whatRank;
			if (nextIndex >= DB.items.upgradePriceTiers.Length) {
				nextIndex = DB.items.upgradePriceTiers.Length - 1;
			}
			finalPrice = DB.items.upgradePriceTiers [nextIndex];
		}
		return finalPrice;
	}
	
	/// <summary>
	/// A selected bag slot takes precedence over a selected gear slot. Crystals are subtracted
	/// before the rank rises, so the cost is the price at the old rank. The description is then
	/// refreshed for the new rank.
	/// </summary>
	private void upgradeSelectedItem () {
		upgradeButtonFlash.color = new Color (1, 1, 1, 1);
		PlaySound (4);
		PlaySound (3);
		itemID id = itemID.empty;
		int currentRank = 0;
		if (selectedBagSlot > -1) {
			id = DB.inventory [selectedBagSlot].id;
			currentRank = DB.inventory [selectedBagSlot].rank;
			// The price is read at the current rank, before the rank is raised.
			DB.crystals -= calculateUpgradePrice ((int)id, currentRank);
			DB.inventory [selectedBagSlot].rank++;
			updateInventory ();
			// Places the particle over the upgraded icon, one unit lower on z, before it plays.
			upgradeParticleTran.position = inventoryIcons [selectedBagSlot].transform.position + new Vector3 (0, 0, -1);
			upgradeParticle.Play ();
		} else if (selectedGearSlot > -1) {
			int whichHero = (int)DB.activeParty [selectedHeroSlot];
			id = DB.heroes.heroes [whichHero].equipment [selectedGearSlot].id;
			currentRank = DB.heroes.heroes [whichHero].equipment [selectedGearSlot].rank;
			DB.crystals -= calculateUpgradePrice ((int)id, currentRank);
			DB.heroes.heroes [whichHero].equipment [selectedGearSlot].rank++;
			// Gear ranks feed the hero's stats, so these are recompiled and shown without
			// comparison before the gear icons are redrawn.
			updateStats (DB.compileStats (DB.activeParty [selectedHeroSlot]), false);
			updateGear ();
			upgradeParticleTran.position = gearIcons [selectedGearSlot].transform.position + new Vector3 (0, 0, -1);
			upgradeParticle.Play ();
		}
		// Passes currentRank + 1 because the stored rank has already been raised.
		updateDescription ((int)id, currentRank + 1, -1);
	}
	
	/// <summary>
	/// Icons are loaded by name from Resources under "AbilityIcons/". At talentPoints 0, blackout 0
	/// is on and slot 2 shows the "locked" icon. At 1, blackout 1 is on and slot 2 shows its real
	/// icon. At 2 or more, neither blackout is on.
	/// </summary>
	private void updateActiveSkills () {
		int selectedHero = (int)DB.activeParty [selectedHeroSlot];
		string skillIcon = DB.heroes.heroes [selectedHero].coreSkills [0].icon;
		activeSkillIcons [0].sprite = Resources.Load<Sprite> ("AbilityIcons/" + skillIcon);
		skillIcon = DB.heroes.heroes [selectedHero].coreSkills [1].icon;
		activeSkillIcons [1].sprite = Resources.Load<Sprite> ("AbilityIcons/" + skillIcon);
		if (DB.heroes.heroes [selectedHero].talentPoints == 0) {
			activeBlackout [0].enabled = true;
		} else {
			activeBlackout [0].enabled = false;
		}
		if (DB.heroes.heroes [selectedHero].talentPoints >= 1) {
			skillIcon = DB.heroes.heroes [selectedHero].coreSkills [2].icon;
			activeSkillIcons [2].sprite = Resources.Load<Sprite> ("AbilityIcons/" + skillIcon);
		} else {
			activeSkillIcons [2].sprite = Resources.Load<Sprite> ("AbilityIcons/locked");
		}
		if (DB.heroes.heroes [selectedHero].talentPoints == 1) {
			activeBlackout [1].enabled = true;
		} else {
			activeBlackout [1].enabled = false;
		}
	}
	
	private void updatePassiveSkills () {
		int selectedHero = (int)DB.activeParty [selectedHeroSlot];
		// Assumes every hero has at least 20 talents and that talentBlackout has 20 entries;
		// unlearned talents get the blackout.
		for (int i = 0; i < 20; i++) {
			if (DB.heroes.heroes [selectedHero].talents [i].active) {
				talentBlackout [i].enabled = false;
			} else {
				talentBlackout [i].enabled = true;
			}
		}
	}

	/// <summary>
	/// Reads the price before raising talentPoints, so the player pays the step shown by
	/// updateSkillDescription. Hides sliders 18 and 19 after the purchase.
	/// </summary>
	private void unlockNextActive () {
		int selectedHero = (int)DB.activeParty [selectedHeroSlot];
		PlaySound (4);
		int nextPrice = calculateSkillPrice (selectedHero);
		DB.skillPoints -= nextPrice;
		DB.heroes.heroes [selectedHero].talentPoints++;
		// Reaching 2 points moves itemSelectGlow to x = -100 and sets deadenInput to 0.5.
		if (DB.heroes.heroes [selectedHero].talentPoints == 2) {
			itemSelectGlow.position = new Vector3 (-100, 0, 0);
			deadenInput = .5f;
		}
		updateActiveSkills ();
		UISliders [18].show = false;
		UISliders [19].show = false;
		learnActiveFlash.color = new Color (1, 1, 1, 1);
		
	}
}
