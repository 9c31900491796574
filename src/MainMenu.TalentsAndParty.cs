/*
 * Runs the main menu's talent and party screens: learning or forgetting a hero talent, hiring
 * heroes, and editing the four-slot DB.activeParty. Talent changes move skill points between
 * DB.skillPoints and the hero, refresh the passive-skill display and recompile the hero's stats.
 * Each party edit shifts heroes left to close gaps, redraws the local frame at index 0 through
 * updatePortraits, then broadcasts the same data with the sendPartyFrame RPC. Receivers place each
 * sender's frame by comparing Photon player IDs, and roundStat formats stat numbers for display.
 */
using UnityEngine;

public partial class MainMenu : Photon.MonoBehaviour
{
	//Party Selection
	[System.Serializable]
	public class PartyDisplay
	{
		public GameObject gameObject;
		public SpriteRenderer[] portraits;
		public SpriteRenderer readyMark;
		public TextMesh playerName;
		public TextMesh playerLevel;
	}

	//Define statuses for display
	[System.Serializable]
	public class StatDefinition
	{
		public Sprite mySprite;
		public string name;
		public string description;
	}

	//Define Stats
	[System.Serializable]
	public class StatSlot
	{
		public bool underGlowActive;

		public SpriteRenderer underGlow;

		public Transform myTransform;

		public Renderer myTextRend;

		public TextMesh myText;

		public SpriteRenderer myIcon;

		public SpriteRenderer myLine;

		public int whichStat;

		public bool active;
	}

	void learnTalent()
	{
		int whichHero = (int)DB.activeParty[selectedHeroSlot];
		PlaySound(4);
		// The price is read before talentPoints is incremented, so it is based on the count before
		// this talent; unlearnTalent decrements first and so prices its refund at that same count.
		int talentPrice = calculateSkillPrice(whichHero);
		DB.skillPoints -= talentPrice;
		DB.heroes.heroes[whichHero].talentPoints++;
		DB.heroes.heroes[whichHero].talents[selectedPassive].active = true;

		updatePassiveSkills();

		// The particle sits on the chosen talent's icon, offset one unit along negative z.
		upgradeParticleTran.position = talentIcons[selectedPassive].transform.position + new Vector3(0, 0, -1);
		upgradeParticle.Play();
		// Selection is cleared and the glow is parked at x = -100, away from the icons, so the
		// next click starts a fresh selection.
		selectedPassive = -1;
		itemSelectGlow.position = new Vector3(-100, 0, 0);
		updateDescription((int)itemID.empty, 0, -1);
		descriptionTitle.text = "Talent Learned!";
		learnTalentFlash.color = new Color(1f, 1f, 1f, 1f);
		// Stats are recompiled from the party slot so that the newly active talent counts.
		updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]), false);
	}

	void unlearnTalent()
	{
		int whichHero = (int)DB.activeParty[selectedHeroSlot];
		PlaySound(5);
		DB.heroes.heroes[whichHero].talentPoints--;
		// The refund is computed only after the decrement above. Computing it earlier would
		// price the refund at a different talentPoints count from the one learnTalent used.
		int talentRefund = calculateSkillPrice(whichHero);
		DB.skillPoints += talentRefund;

		//gotta deal with gold for refund
		DB.gold -= DB.talentRefundPrice;

		DB.heroes.heroes[whichHero].talents[selectedPassive].active = false;

		updatePassiveSkills();

		selectedPassive = -1;
		itemSelectGlow.position = new Vector3(-100, 0, 0);
		updateDescription((int)itemID.empty, 0, -1);

		descriptionTitle.text = "Talent Forgotten";
		descriptionBody.text = "";
		trinketDetailsField.text = "";
		trinketDetailsTarget = "";
		descriptionBodyHead = 0;
		// The body text is emptied and its head reset to 0 with a target string, rather than
		// written directly.
		descriptionBodyTarget = "Skill Points have been refunded.";

		unlearnTalentFlash.color = new Color(1f, 1f, 1f, 1f);

		updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]), false);
	}

	void openPartySelect(int initialSlot)
	{
		// At tutorial step 103, opening this screen shows tutorial string 18, advances to step 104
		// and blocks tutorial input; without a dialog object the step stays at 103.
		if(DB.tutorialProgress == 103)
		{
			if(tutorialDialog != null)
			{
				tutorialDialog.changeString(DB.tutorialStrings[18]);
				tutorialDialog.show = true;
				DB.tutorialProgress = 104;
				menuMode = -1;
				tutorialFinger.active = false;
				squelchTutorialInput = true;
			}
		}
		// While partyChangesLocked is set, the screen does not open and the error text is shown
		// with showError set to 3.0.
		if(!partyChangesLocked)
		{
			// Opening party select clears the ready flag and broadcasts it, so other players see
			// this player as not ready.
			ready = false;
			photonView.RPC("sendPartyFrame", PhotonTargets.Others, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);
			updatePortraits(0, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);
			deadenInput = 0.5f;
			menuState = "partySelect";
			UISliders[0].show = false;
			UISliders[1].show = false;
			UISliders[2].show = false;
			UISliders[3].show = false;
			UISliders[4].show = true;
			UISliders[4].show2 = true;
			// Slider 4 keeps its y and z but snaps its x to showPosition2.x.
			UISliders[4].myTransform.localPosition = new Vector3(UISliders[4].showPosition2.x, UISliders[4].myTransform.localPosition.y, UISliders[4].myTransform.localPosition.z);
			UISliders[12].show = true;
			UISliders[22].show = true;
			// If the starting slot is empty, the hero strip snaps to x 0 and hero 0 is highlighted
			// before selectHero runs.
			if(DB.activeParty[initialSlot] == heroID.empty)
			{
				partySliderSnapPosition = new Vector3(0, partySlider.localPosition.y, partySlider.localPosition.z);
				highlightedHero = 0;
			}
			selectHero(initialSlot);
		}
		else
		{
			showError = 3.0f;
			errorText.text = "Host is selecting a mission, party cannot be changed.";
		}
	}

	/// <summary>
	/// The price index is the number of unlocked heroes, clamped to the last entry; with 3 heroes
	/// unlocked and 3 prices, index 3 becomes 2.
	/// </summary>
	int calculateHeroPrice()
	{
		int priceIndex = 0;

		for(int i = 0; i < DB.heroes.heroes.Length; i++)
		{
			if(DB.heroes.heroes[i].unlocked == true)
			{
				priceIndex++;
			}
		}

		if(priceIndex >= DB.heroes.hirePrices.Length)
		{
			priceIndex = DB.heroes.hirePrices.Length - 1;
		}

		return DB.heroes.hirePrices[priceIndex];
	}

	void emptyPartySlot()
	{
		PlaySound(0);
		DB.activeParty[selectedHeroSlot] = heroID.empty;

		// The three checks run in slot order, each once, which closes the single gap just made:
		// emptying slot 1 of [A,B,C,D] gives [A,C,D,empty].
		if(DB.activeParty[0] == heroID.empty)
		{
			DB.activeParty[0] = DB.activeParty[1];
			DB.activeParty[1] = DB.activeParty[2];
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}
		if(DB.activeParty[1] == heroID.empty)
		{
			DB.activeParty[1] = DB.activeParty[2];
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}
		if(DB.activeParty[2] == heroID.empty)
		{
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}

		updatePortraits(0, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);

		// After the shift, the selected slot may hold the hero that moved in; the strip then snaps
		// to x = hero × -2.3, so hero 3 gives -6.9.
		if(DB.activeParty[selectedHeroSlot] != heroID.empty)
		{
			//move party slider to the hero in the newly vacated slot
			highlightedHero = (int)DB.activeParty[selectedHeroSlot];
			updateHeroDescription(highlightedHero);
			partySliderSnapPosition = new Vector3(highlightedHero*-2.3f, partySlider.localPosition.y, partySlider.localPosition.z);
		}
		else
		{
			// When the slot stays empty, slider 24 is hidden and slider 23 is shown instead.
			UISliders[24].show = false;
			UISliders[23].show = true;
		}
		photonView.RPC("sendPartyFrame", PhotonTargets.Others, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);

	}

	void fillPartySlot()
	{
		PlaySound(0);
		//save what hero is in the current slot
		heroID oldHero = DB.activeParty[selectedHeroSlot];

		//fill the current slot with the selected hero
		DB.activeParty[selectedHeroSlot] = (heroID)highlightedHero;

		//swap used hero into highlighted spot
		for(int i = 0; i < 4; i++)
		{
			// If the highlighted hero was already in another slot, that slot receives the old
			// occupant, possibly empty, so no hero appears twice.
			if((int)DB.activeParty[i] == highlightedHero && i != selectedHeroSlot)
			{
				DB.activeParty[i] = oldHero;
			}
		}

		UISliders[24].show = true;
		UISliders[23].show = false;

		//shift down hero slots
		if(DB.activeParty[0] == heroID.empty)
		{
			DB.activeParty[0] = DB.activeParty[1];
			DB.activeParty[1] = DB.activeParty[2];
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}
		if(DB.activeParty[1] == heroID.empty)
		{
			DB.activeParty[1] = DB.activeParty[2];
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}
		if(DB.activeParty[2] == heroID.empty)
		{
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}

		// Each of the three shift rounds is followed by this check: if the selected slot became
		// empty, the selection and chaser lights step one slot left. Example: slot 3 of
		// [A,B,C,empty] picking A gives [empty,B,C,A], then [B,C,A,empty], so the selection moves
		// to slot 2.
		if(DB.activeParty[selectedHeroSlot] == heroID.empty)
		{
			//empty slot encoutered. Remove the empty space and shift lights to the left by 1
			selectedHeroSlot --;
			chaserLightsRend[0].enabled = true;
			chaserLights.localScale = new Vector3(0.31f, 0.31f, 0.31f);
			chaserLights.position = heroSlotPositions[selectedHeroSlot].position + new Vector3(0, 0, -0.2f);


		}

		if(DB.activeParty[0] == heroID.empty)
		{
			DB.activeParty[0] = DB.activeParty[1];
			DB.activeParty[1] = DB.activeParty[2];
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}
		if(DB.activeParty[1] == heroID.empty)
		{
			DB.activeParty[1] = DB.activeParty[2];
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}
		if(DB.activeParty[2] == heroID.empty)
		{
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}

		if(DB.activeParty[selectedHeroSlot] == heroID.empty)
		{
			//empty slot encoutered. Remove the empty space and shift lights to the left by 1
			selectedHeroSlot --;
			chaserLightsRend[0].enabled = true;
			chaserLights.localScale = new Vector3(0.31f, 0.31f, 0.31f);
			chaserLights.position = heroSlotPositions[selectedHeroSlot].position + new Vector3(0, 0, -0.2f);

		}

		if(DB.activeParty[0] == heroID.empty)
		{
			DB.activeParty[0] = DB.activeParty[1];
			DB.activeParty[1] = DB.activeParty[2];
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}
		if(DB.activeParty[1] == heroID.empty)
		{
			DB.activeParty[1] = DB.activeParty[2];
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}
		if(DB.activeParty[2] == heroID.empty)
		{
			DB.activeParty[2] = DB.activeParty[3];
			DB.activeParty[3] = heroID.empty;
		}

		if(DB.activeParty[selectedHeroSlot] == heroID.empty)
		{
			//empty slot encoutered. Remove the empty space and shift lights to the left by 1
			selectedHeroSlot --;
			chaserLightsRend[0].enabled = true;
			chaserLights.localScale = new Vector3(0.31f, 0.31f, 0.31f);
			chaserLights.position = heroSlotPositions[selectedHeroSlot].position + new Vector3(0, 0, -0.2f);
		}

		// Slider 24 is hidden whenever slot 1 ends up empty.
		if(DB.activeParty[1] == heroID.empty)
		{
			UISliders[24].show = false;
		}

		updatePortraits(0, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);
		photonView.RPC("sendPartyFrame", PhotonTargets.Others, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);
	}

	void hire()
	{
		PlaySound(3);
		// The price is taken before this hero is unlocked, so it counts only heroes hired earlier:
		// with 2 unlocked, hirePrices[2] is charged.
		DB.gold -= calculateHeroPrice();
		DB.heroes.heroes[highlightedHero].unlocked = true;
		UISliders[25].show = false;
		UISliders[23].show = true;
		priceDisplay.show = false;
	}

	[PunRPC]
	void sendPartyFrame(int portrait1, int portrait2, int portrait3, int portrait4, string playerName, int level, int playerID, bool readyState, bool areWeMaster)
	{
		// The frame index is 1 plus the number of other players whose ID is below the sender's,
		// skipping the local player, who owns frame 0. Local ID 2 with players 1 to 4 and sender 4
		// counts players 1 and 3, giving frame 3.
		int whichPlayer = 1;
		for(int i = 0; i < PhotonNetwork.playerList.Length; i ++)
		{
			if(PhotonNetwork.playerList[i].ID < playerID && PhotonNetwork.playerList[i] != PhotonNetwork.player)
			{
				whichPlayer ++;
			}
		}
		updatePortraits(whichPlayer, portrait1, portrait2, portrait3, portrait4, playerName, level, areWeMaster, readyState);
	}

	/// <summary>
	/// PhotonTargets.Others also resends the frame to players who already have it.
	/// </summary>
	public void OnPhotonPlayerConnected()
	{
		//Send my player portrait to the new player
		photonView.RPC("sendPartyFrame",	PhotonTargets.Others,(int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);
	}

	/// <summary>
	/// Each remaining client runs this handler, so every frame is rebroadcast and re-indexed
	/// without the player who left, and the local frame is redrawn at index 0.
	/// </summary>
	public void OnPhotonPlayerDisconnected()
	{
		//Send my player portrait to the remaining players
		photonView.RPC("sendPartyFrame",	PhotonTargets.Others,(int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);
		updatePortraits(0, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);
	}

	/// <summary>
	/// With toInt the value rounds to a whole number; otherwise it rounds to one decimal: 3.46
	/// becomes 34.6, then 35, then 3.5. Mathf.Round sends .5 to the even neighbour, so 2.5 gives 2.
	/// </summary>
	string roundStat(float incomingValue, bool toInt)
	{
		if(toInt == true)
		{
			incomingValue = Mathf.Round(incomingValue);
		}
		else
		{
			incomingValue = incomingValue * 10;
			incomingValue = Mathf.Round(incomingValue);
			incomingValue = incomingValue/10.0f;
		}
		return incomingValue.ToString();
	}
}
