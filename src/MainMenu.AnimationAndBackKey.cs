/*
 * Keeps the main menu animated and in step with network and save state, and handles the Android
 * back key. UIAnimation steps everything by Time.deltaTime. On the master client it works out
 * whether the party is ready and small enough. It fades the error banner, shows panels by room
 * state, eases sliders, glows and counters toward their targets, and on the map locks onto the
 * nearest quest pin and fills its plaques. AndroidInput turns Escape into a return to the main
 * screen, an exit from the map, or a fade back to the title scene with a disconnect. Both share
 * menu fields such as menuState, UISliders, questPins and the DB totals.
 */
using UnityEngine;

public partial class MainMenu : Photon.MonoBehaviour
{
	void UIAnimation()
	{
		//check to see if all other players are ready
		if(PhotonNetwork.isMasterClient)
		{
			// With at most one player in the room there is nobody else to wait for, so both flags
			// are simply set true.
			if(PhotonNetwork.playerList.Length <= 1)
			{
				allPlayersReady = true;
				partySizeAppropriate = true;
			}
			else
			{
				// Both flags start true each call and only checks that fail can clear them.
				// Display i is paired with UISliders[27 + i], which are the invite sliders 28 to
				// 30 shown below by player count. A display therefore counts only while its slider
				// is shown. Display 0 is counted separately afterwards with no slider check.
				int totalHeroes = 0;
				allPlayersReady = true;
				partySizeAppropriate = true;

				for(int i = 1; i < partyDisplays.Length; i++)
				{
					// A ready mark showing readySprites[2] on any shown display marks the party as
					// not all ready.
					if(partyDisplays[i].readyMark.sprite == readySprites[2] && UISliders[27 + i].show)
						allPlayersReady = false;

					for(int h = 0; h < partyDisplays[i].portraits.Length; h++)
					{
						if(partyDisplays[i].portraits[h].enabled && UISliders[27 + i].show)
							totalHeroes++;
					}
				}
				for(int h = 0; h < partyDisplays[0].portraits.Length; h++)
				{
					if(partyDisplays[0].portraits[h].enabled)
						totalHeroes++;
				}

				// Every enabled portrait is one hero. For example, display 0 with 2 heroes plus
				// display 1 with 3 gives 5, which is more than 4, so the party size is flagged as
				// too large.
				if(totalHeroes > 4)
					partySizeAppropriate = false;
			}
		}
		// showError is a countdown in seconds. The background alpha is capped at 0.8 and the text
		// alpha at 1. Below those caps each alpha equals the time left, so both fade out linearly.
		// At 0.9 the background is at 0.8 and the text at 0.9; at 0.5 both are at 0.5.
		if(showError > 0)
		{
			showError -= Time.deltaTime;

			// Once the timer reaches zero the renderers are switched off, and the outer check
			// stops any further work until showError is set again.
			if(showError <= 0 && errorBackground.enabled)
			{
				errorBackground.enabled = false;
			}
			else if(showError > 0 && showError <= 0.8f)
			{
				errorBackground.color = new Color(1, 1, 1, showError);
				
				if(!errorBackground.enabled)
				{
					errorBackground.enabled = true;
				}
			}
			else if(showError > 0.8f)
			{
				errorBackground.color = new Color(1, 1, 1, 0.8f);
				
				if(!errorBackground.enabled)
				{
					errorBackground.enabled = true;
				}
			}

			if(showError <= 0 && errorTextRenderer.enabled)
			{
				errorTextRenderer.enabled = false;
			}
			else if(showError > 0 && showError <= 1)
			{
				errorText.color = new Color(errorText.color.r, errorText.color.g, errorText.color.b, showError);
				
				if(!errorTextRenderer.enabled)
				{
					errorTextRenderer.enabled = true;
				}
			}
			else if(showError > 1)
			{
				errorText.color = new Color(errorText.color.r, errorText.color.g, errorText.color.b, 1);
				
				if(!errorTextRenderer.enabled)
				{
					errorTextRenderer.enabled = true;
				}
			}
		}


		// On the main screen while in a room, slider 2 is shown only to the master client.
		if(menuState == "main" && PhotonNetwork.connected && PhotonNetwork.inRoom)
		{
			if(PhotonNetwork.isMasterClient)
			{
				UISliders[2].show = true;
			}
			else
			{
				UISliders[2].show = false;
			}
		}

		//turn on invite buttons if needed
		if(PhotonNetwork.room != null)
		{
			// Sliders 28, 29 and 30 appear as the room reaches 2, 3 and 4 players. These same
			// sliders gate which party displays count in the readiness check above.
			if(PhotonNetwork.room.PlayerCount >= 2)
			{
				UISliders[28].show = true;
			}
			else
			{
				UISliders[28].show = false;
				
			}
			
			if(PhotonNetwork.room.PlayerCount >= 3)
			{
				UISliders[29].show = true;
			}
			else
			{
				UISliders[29].show = false;
			}
			
			if(PhotonNetwork.room.PlayerCount >= 4)
			{
				UISliders[30].show = true;
			}
			else
			{
				UISliders[30].show = false;
				
			}
		}


		// A draggingParty of -1 means no drag is under way, so the party slider eases toward its
		// snap position at a rate of 12 per second.
		if(draggingParty == -1)
			partySlider.localPosition = Vector3.Lerp(partySlider.localPosition, partySliderSnapPosition, Time.deltaTime * 12);

		if(menuState == "partySelect")
		{
			for(int i = 0; i < heroSelectSprites.Length; i++)
			{
				// Wraps the hero strip into a loop. A sprite past world x 6 jumps left by the
				// whole strip width, which is 2.3 spacing times the sprite count, and one past -6
				// jumps right. With 8 sprites the jump is 18.4.
				if(heroSelectSprites[i].position.x > 6)
				{
					heroSelectSprites[i].localPosition = new Vector3(heroSelectSprites[i].localPosition.x - (2.3f * heroSelectSprites.Length),
					                                                 heroSelectSprites[i].localPosition.y,
					                                                 heroSelectSprites[i].localPosition.z);
				}
				else if(heroSelectSprites[i].position.x < -6)
				{
					heroSelectSprites[i].localPosition = new Vector3(heroSelectSprites[i].localPosition.x + (2.3f * heroSelectSprites.Length),
					                                                 heroSelectSprites[i].localPosition.y,
					                                                 heroSelectSprites[i].localPosition.z);
				}
			}
		}
		
		// These flashes lose 5 alpha per second, so a full flash is gone in about 0.2 s.
		if(learnActiveFlash.color.a > 0)
			learnActiveFlash.color = new Color(1,1,1,learnActiveFlash.color.a - (Time.deltaTime * 5));
		if(learnTalentFlash.color.a > 0)
			learnTalentFlash.color = new Color(1,1,1,learnTalentFlash.color.a - (Time.deltaTime * 5));
		if(unlearnTalentFlash.color.a > 0)
			unlearnTalentFlash.color = new Color(1,1,1,unlearnTalentFlash.color.a - (Time.deltaTime * 5));
		

		float flasherAlpha = 0;
		// Button flashers fade at 3 alpha per second and keep their own RGB.
		for(int i = 0; i < mainButtonFlashers.Length; i++)
		{
			if(mainButtonFlashers[i].color.a > 0)
			{
				flasherAlpha = mainButtonFlashers[i].color.a;
				flasherAlpha -= Time.deltaTime * 3;

				mainButtonFlashers[i].color = new Color(mainButtonFlashers[i].color.r,mainButtonFlashers[i].color.g,
				                                        mainButtonFlashers[i].color.b, flasherAlpha);
			}
		}
		
		// The offset is read from the first renderer, advanced by one unit per second and wrapped
		// back into the 0 to 1 range. It is then written to every renderer so all the chaser
		// lights scroll in step.
		float chaserOffset = chaserLightsRend[0].material.mainTextureOffset.y;
		
		chaserOffset += Time.deltaTime;
		
		if(chaserOffset > 1)
			chaserOffset--;
		
		for(int i = 0; i < chaserLightsRend.Length; i++)
			chaserLightsRend[i].material.mainTextureOffset = new Vector2(0, chaserOffset);
		
		// Each of these transforms eases back to a fixed rest scale at its own rate, so any scale
		// set elsewhere settles back here.
		chaserLights.localScale = Vector3.Lerp(chaserLights.localScale, new Vector3(.2433033f, .2433033f, .2433033f), Time.deltaTime * 18); 		
		itemSelectGlow.localScale = Vector3.Lerp(itemSelectGlow.localScale, new Vector3(1, 1, 1), Time.deltaTime * 15);
		statSelectGlow.localScale = Vector3.Lerp(statSelectGlow.localScale, new Vector3(.8f, .8f, .8f), Time.deltaTime * 13);

		//if we are no longer manually dragging stats, and if our current stat pos is not
		//even with the incriments
		if(draggingStats == -1)
		{
			// Snaps the stat list to the nearest multiple of 0.51, one row step. It clamps the
			// result between 0 and (totalStatsShown - 10) * 0.51. For example, y 1.2 gives 2.35,
			// which rounds to 2 and becomes 1.02. With 12 stats the maximum is also 1.02. With 10
			// or fewer stats the list stays at 0.
			float snappedY = statSlider.localPosition.y / .51f;
			snappedY = Mathf.Round(snappedY);
			
			snappedY *= .51f;
			
			if(snappedY < 0 || totalStatsShown <= 10)
			{
				snappedY = 0;
			}
			else if(snappedY > ((totalStatsShown - 10) * .51f))
			{
				snappedY = ((totalStatsShown - 10) * .51f);
			}
			
			statSlider.localPosition = Vector3.Lerp(statSlider.localPosition, new Vector3(statSlider.localPosition.x, snappedY, statSlider.localPosition.z), Time.deltaTime * 12);
		}
		
		// Parts of an active slot are hidden while it lies outside the band between statPanelTop
		// and statPanelBottom. Inside the band, the under-glow shows only if underGlowActive is
		// set. Inactive slots are left alone.
		for(int i = 0; i < statSlots.Length; i++)
		{
			if(statSlots[i].active)
			{
				if(statSlots[i].myTransform.position.y > statPanelTop.position.y || statSlots[i].myTransform.position.y < statPanelBottom.position.y)
				{
					statSlots[i].myIcon.enabled = false;
					statSlots[i].myLine.enabled = false;
					statSlots[i].myTextRend.enabled = false;
					statSlots[i].underGlow.enabled = false;
					
				}
				else
				{
					statSlots[i].myIcon.enabled = true;
					statSlots[i].myLine.enabled = true;
					statSlots[i].myTextRend.enabled = true;
					
					if(statSlots[i].underGlowActive)
					{
						statSlots[i].underGlow.enabled = true;
					}
					else
					{
						statSlots[i].underGlow.enabled = false;
					}
				}
			}
		}
		
		
		// The selection glow is clipped to the same panel band as the slots.
		if(statSelectGlow.position.y > statPanelTop.position.y || statSelectGlow.position.y < statPanelBottom.position.y)
		{
			statSelectGlowRend.enabled = false;
		}
		else
		{
			statSelectGlowRend.enabled = true;
		}
		
		// A rolling counter. The shown gold moves toward DB.gold at 800 per second while more than
		// 150 away and at 150 per second once closer. It is clamped so it never passes the target.
		// From 1000 toward 1500 with a 0.02 s frame it steps by 16, then by 3 in the last 150. The
		// readouts are rewritten only while the value is moving.
		if(displayedGold > DB.gold)
		{
			if(Mathf.Abs(DB.gold - displayedGold) > 150)
			{
				displayedGold -= (Time.deltaTime * 800);
			}
			else
			{
				displayedGold -= (Time.deltaTime * 150);
			}
			
			if(displayedGold < DB.gold)
			{
				displayedGold = DB.gold;
			}
			
			goldReadout.text = ((int)displayedGold).ToString();
			goldReadout2.text = goldReadout.text;
			currencyReadouts[0].text = goldReadout.text;
		}
		else if(displayedGold < DB.gold)
		{
			if(Mathf.Abs(DB.gold - displayedGold) > 150)
			{
				displayedGold += (Time.deltaTime * 800);
			}
			else
			{
				displayedGold += (Time.deltaTime * 150);
			}
			
			if(displayedGold > DB.gold)
			{
				displayedGold = DB.gold;
			}
			
			goldReadout.text = ((int)displayedGold).ToString();
			goldReadout2.text = goldReadout.text;
			currencyReadouts[0].text = goldReadout.text;
		}
		
		// Crystals roll the same way as gold, with the same 150 threshold and the same rates.
		if(displayedCrystals > DB.crystals)
		{
			if(Mathf.Abs(DB.crystals - displayedCrystals) > 150)
			{
				displayedCrystals -= (Time.deltaTime * 800);
			}
			else
			{
				displayedCrystals -= (Time.deltaTime * 150);
			}
			
			if(displayedCrystals < DB.crystals)
			{
				displayedCrystals = DB.crystals;
			}
			
			crystalReadout.text = ((int)displayedCrystals).ToString();
			currencyReadouts[1].text = crystalReadout.text;
		}
		else if(displayedCrystals < DB.crystals)
		{
			if(Mathf.Abs(DB.crystals - displayedCrystals) > 150)
			{
				displayedCrystals += (Time.deltaTime * 800);
			}
			else
			{
				displayedCrystals += (Time.deltaTime * 150);
			}
			
			if(displayedCrystals > DB.crystals)
			{
				displayedCrystals = DB.crystals;
			}
			
			crystalReadout.text = ((int)displayedCrystals).ToString();
			currencyReadouts[1].text = crystalReadout.text;
		}
		
		// Skill points roll at 500 per second beyond a gap of 50 and at 40 per second within it.
		if(displayedSkills > DB.skillPoints)
		{
			if(Mathf.Abs(DB.skillPoints - displayedSkills) > 50)
			{
				displayedSkills -= (Time.deltaTime * 500);
			}
			else
			{
				displayedSkills -= (Time.deltaTime * 40);
			}
			
			if(displayedSkills < DB.skillPoints)
			{
				displayedSkills = DB.skillPoints;
			}
			
			skillReadout.text = ((int)displayedSkills).ToString();
			currencyReadouts[2].text = skillReadout.text;
		}
		else if(displayedSkills < DB.skillPoints)
		{
			if(Mathf.Abs(DB.skillPoints - displayedSkills) > 50)
			{
				displayedSkills += (Time.deltaTime * 500);
			}
			else
			{
				displayedSkills += (Time.deltaTime * 40);
			}
			
			if(displayedSkills > DB.skillPoints)
			{
				displayedSkills = DB.skillPoints;
			}
			
			skillReadout.text = ((int)displayedSkills).ToString();
			currencyReadouts[2].text = skillReadout.text;
		}
		
		if(upgradeButtonFlash.color.a > 0)
			upgradeButtonFlash.color = new Color(1,1,1,upgradeButtonFlash.color.a - (Time.deltaTime * 5));
		//show a red "+" on unlock talents if you are able to advance to the next tier of talents
		if(menuState == "talents")
		{
			// The party slot's entry is cast to an index into DB.heroes.heroes. Under 2 talent
			// points sets slider 16's second state and hides slider 17; otherwise the two are
			// reversed.
			int whichHero = (int)DB.activeParty[selectedHeroSlot];
			
			if(DB.heroes.heroes[whichHero].talentPoints < 2)
			{
				UISliders[16].show2 = true;
				UISliders[17].show = false;
			}
			else
			{
				UISliders[16].show2 = false;
				UISliders[17].show = true;
			}
		}
		
		if(menuState == "map")
		{
			// mapFocus is a fixed world point. Pins with a zone other than -1 that lie within 2.3
			// of it are candidates, and the nearest one wins. While squelchMapLockon is set, the
			// previous closestPin is kept.
			Vector3 mapFocus = new Vector3(0,0,4.454f);
			
			if(!squelchMapLockon)
			{
				closestPin = null;
				
				for(int i = 0; i < questPins.Length; i++)
				{
					if(questPins[i].zone != -1)
					{
						if(Vector3.Distance(questPins[i].myTransform.position, mapFocus) <= 2.3f)
						{
							if(closestPin == null || (closestPin != null && Vector3.Distance(closestPin.myTransform.position, mapFocus) > Vector3.Distance(questPins[i].myTransform.position, mapFocus)))
							{
								closestPin = questPins[i];
							}
						}
					}
				}
			}
			
			// When the map is not being dragged, it slides so that the chosen pin's x and y move
			// toward 0, which lines the pin up with mapFocus.
			if(draggingMap == 0 && closestPin != null)
			{
				Vector3 pinCentredPosition = mapSlider.position + new Vector3(-closestPin.myTransform.position.x, -closestPin.myTransform.position.y, 0);
				
				mapSlider.position = Vector3.Lerp(mapSlider.position, pinCentredPosition, 10 * Time.deltaTime);
			}
			
			// A pin opens only within 1.75, which is tighter than the 2.3 lock-on radius. A pin
			// can therefore pull the map toward it before it opens. The plaque text is filled
			// once, when the pin goes from closed to open.
			if(closestPin != null && Vector3.Distance(closestPin.myTransform.position, mapFocus) < 1.75f)
			{
				//if the pin is closed, reset and open it
				if(!closestPin.isOpen)
				{
					PlaySound(0);
					
					closestPin.open();
					
					levelPlaqueText.text = "Level " + DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].level;
					
					// The plaque edge is placed 0.11 past the right side of the text bounds, so
					// the plaque grows with its text. It is placed again after the arena text
					// changes the width.
					levelPlaqueEdge.position = new Vector3(levelPlaqueTextBounds.bounds.max.x + .11f, levelPlaqueEdge.position.y, levelPlaqueEdge.position.z);
					
					if(closestPin.boss)
					{
						rewardPlaqueText.text = DB.zones.zones[closestPin.zone].bossName;
						
						rewardPlaqueTextTop.text = "Boss";
					}
					
					// The arena case overrides the level and the boss text set just above; other
					// quests but the boss's show their reward.
					if(closestPin.arena)
					{
						levelPlaqueText.text = "Arena";
						levelPlaqueEdge.position = new Vector3(levelPlaqueTextBounds.bounds.max.x + .11f, levelPlaqueEdge.position.y, levelPlaqueEdge.position.z);
						rewardPlaqueTextTop.text = "Survival Mode";
						rewardPlaqueText.text = "Record: Wave " + DB.arenaRecord;
					}
					else if(!closestPin.boss)
					{
						rewardPlaqueTextTop.text = "Reward";
						// The reward line follows the quest's reward type. Crystals and skill
						// points use the singular word when the amount is exactly 1.
						if(DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].reward == questReward.gold)
						{
							rewardPlaqueText.text = DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].rewardAmount + " Gold";
						}
						else if(DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].reward == questReward.crystals)
						{
							if(DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].rewardAmount == 1)
							{
								rewardPlaqueText.text = DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].rewardAmount + " Crystal";
							}
							else
							{
								rewardPlaqueText.text = DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].rewardAmount + " Crystals";
							}
						}
						else if(DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].reward == questReward.skillpoints)
						{
							if(DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].rewardAmount == 1)
							{
								rewardPlaqueText.text = DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].rewardAmount + " Skill Point";
							}
							else
							{
								rewardPlaqueText.text = DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].rewardAmount + " Skill Points";
							}
						}
						else if(DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].reward == questReward.xp)
						{
							rewardPlaqueText.text = DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].rewardAmount + " Bonus XP";
						}
						else if(DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].reward == questReward.item)
						{
							rewardPlaqueText.text = "Random Item";
						}
					}
					
					// The reward plaque edge tracks its text width in the same way as the level
					// plaque.
					rewardPlaqueEdge.position = new Vector3(rewardPlaqueTextBounds.bounds.max.x + .11f, rewardPlaqueEdge.position.y, rewardPlaqueEdge.position.z);
				}
				
				plaqueRoot.position = closestPin.myTransform.position;
			}
			else
			{
				// With no pin close enough, the plaque is parked out of view at y -100. The
				// inequality check skips rewriting a position that is already there.
				if(plaqueRoot.position != new Vector3(0, -100, 0))
				{
					plaqueRoot.position = new Vector3(0, -100, 0);
				}
			}
			
			// Any open pin is closed when it is not the current pin, or when it has drifted to
			// 1.75 or more from the focus.
			for(int i = 0; i < questPins.Length; i++)
			{
				if(questPins[i].isOpen)
				{
					if(closestPin != questPins[i] || (closestPin == questPins[i] && Vector3.Distance(closestPin.myTransform.position, mapFocus) >= 1.75f))
					{
						questPins[i].close();
					}
				}
			}
		}
	}

	/// <summary>
	/// Escape is the key Unity reports for the Android back button. Submenus return to the main
	/// screen, the map closes, and anywhere else the menu falls back to the title scene.
	/// </summary>
	void AndroidInput()
	{

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(menuState == "partySelect" || menuState == "equip" || menuState == "upgrade" || menuState == "talents" || menuState == "shop")
			{
				//a recreation of the ready button's code
				ready = true;
				
				// Sends the ready party to the other players, then applies the same values to
				// portrait slot 0 locally so this client matches what they receive.
				photonView.RPC("sendPartyFrame", PhotonTargets.Others,(int) DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3],  DB.playerName, DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);
				updatePortraits(0,(int) DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3],  DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);
				
				//tutorial
				if(DB.tutorialProgress == 106 && tutorialDialog != null)
				{
					tutorialDialog.changeString(DB.tutorialStrings[20]);
					tutorialDialog.show = true;
					menuMode = -1;
					DB.tutorialProgress = 107;
					tutorialFinger.activate(UISliders[2].myTransform, UISliders[2].myTransform, new Vector3(0, 0, 0), new Vector3(0,0,0));
					squelchTutorialInput = true;
				}
				
				// Parks the item glow off screen, clears the description and deselects the hero
				// before switching to the main screen.
				itemSelectGlow.position = new Vector3(-100, 0, 0);
				updateDescription((int)itemID.empty, 0, -1);
				
				selectHero(-1);
				
				menuState = "main";
				PlaySound(0);
				mainButtonFlashers[2].color = new Color(1,1,1,1);
				
				// Shows the main-screen panels and hides the submenu ones. Slider 26 appears only
				// when connected and not in offline mode.
				UISliders[0].show = true;
				UISliders[1].show = true;
				UISliders[2].show = true;
				UISliders[3].show = true;
				UISliders[11].show = true;
				UISliders[27].show = true;
				
				
				UISliders[4].show = false;
				UISliders[4].show2 = false;
				UISliders[5].show = false;
				UISliders[6].show = false;
				UISliders[7].show = false;
				UISliders[8].show = false;
				UISliders[9].show = false;
				UISliders[10].show = false;
				UISliders[12].show = false;
				UISliders[13].show = false;
				UISliders[14].show = false;
				UISliders[15].show = false;
				UISliders[16].show = false;
				UISliders[22].show = false;
				UISliders[23].show = false;
				UISliders[24].show = false;
				UISliders[25].show = false;
				if(PhotonNetwork.connected && !PhotonNetwork.offlineMode)
				{
					UISliders[26].show = true;
				}
			}
			else if(menuState == "map")
			{
				// Leaving the map reopens the room, moves the map group out of view, closes any
				// open pins and tells every client that party changes are unlocked.
				PhotonNetwork.room.IsOpen = true;
				menuState = "main";
				UISliders[0].show = true;
				UISliders[2].show = true;
				UISliders[3].show = true;
				UISliders[11].show = true;
				UISliders[27].show = true;
				UISliders[31].show = true;
				mapGroup.position = new Vector3(mapGroup.position.x, -100, mapGroup.position.z);
				//clear pins
				for(int i = 0; i < questPins.Length; i++)
				{
					if(questPins[i].isOpen)
					{
						questPins[i].close();
					}
				}
				photonView.RPC("lockPartyChanges", PhotonTargets.All, false);

				if(PhotonNetwork.connected && !PhotonNetwork.offlineMode)
				{
					UISliders[26].show = true;
				}
			}
			else
			{
				//if in tutorial, go back to level 0
				if(DB.tutorialProgress == 103)
				{
					// Tutorial step 103 is sent back to step 100.
					DB.tutorialProgress = 100;
				}
				
				// Starts the fade and queues the title scene with a 1.1 s timer, then clears the
				// multiplayer flag and disconnects from Photon.
				fade = true;
				menuMode = -1;
				
				levelToLoad = "title";
				levelLoadTimer = 1.1f;
				
				DB.multiplayer = false;
				
				PhotonNetwork.Disconnect();
			}
		}
	}
}
