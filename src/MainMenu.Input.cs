/*
 * Turns each frame's mouse or touch state into main-menu actions. These are button taps, submenu
 * switching, map panning and quest launch, hero carousel swiping, stat-window scrolling, and
 * dragging items between inventory, hero gear and merchant. playerInput compares TouchCount with
 * previousFrameTouchCount to split a gesture into a press frame, held frames and a release frame.
 * The press records contactPosition and arms a drag, held frames promote it once the finger passes
 * draggingThreshold, and the release resolves the tap or the drop. An item drag takes the item out
 * of its source slot into the grabbed* fields, and the release writes it to a destination or back
 * to its source. Screens are driven by the menuState string and UISliders show flags, while
 * readiness, map locking and quest start reach other players through photonView RPCs.
 */
using UnityEngine;

public partial class MainMenu : Photon.MonoBehaviour
{
	/// <summary>
	/// Handles one frame of input. A press, its held frames and its release arrive on different
	/// frames, so they share state through fields: contactPosition, the grabbed* indices and the
	/// dragging* flags. Press and held-frame handling run only while menuMode is 0. The release
	/// branch runs whatever menuMode is.
	/// </summary>
	private void playerInput()
	{
		// deadenInput counts down in seconds. Submenu buttons set it to 0.5 when they act on the
		// press. The release handlers for hero cycling and item selection wait until it reaches
		// zero, so lifting the finger that opened a submenu is not read as a tap on whatever now
		// sits under it.
		if (deadenInput > 0)
		{
			deadenInput -= Time.deltaTime;
		}
		
		//turn off merchant hover glow (it will turn back on if you're dragging an item)
		if (merchantGlow.enabled == true)
		{
			// The glow is cleared every frame. It shows only on frames where the drag branch turns
			// it back on, which happens while an inventory item hovers over the merchant.
			merchantGlow.enabled = false;
		}
		
		//See if screen is touched or mouse clicked and where
		previousFrameTouchCount = TouchCount;
		// The count kept from last frame tells the phases apart. Previous 0 with current above 0
		// is the press. Both above 0 is a held frame. Previous above 0 with current 0 is the
		// release.
		TouchCount = 0;
		// In the Windows editor and player, the left mouse button stands in for a single touch,
		// and TouchPosition follows the mouse every frame even with the button up. On other
		// platforms TouchPosition changes only while touching, so on the release frame it still
		// holds the last touched point, and the release handlers raycast from there.
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
		{
			if (Input.GetMouseButton(0))
			{
				TouchCount = 1;
			}
			TouchPosition = Input.mousePosition;
		}
		else
		{
			TouchCount = Input.touchCount;
		}
		// Runs after TouchCount is set for this frame and before anything below reads it.
		AndroidInput();
		
		if (TouchCount > 0)
		{
			if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer)
			{
				// Only the first touch's position is used; extra fingers only raise TouchCount.
				TouchPosition = Input.GetTouch(0).position;
			}

			//do on first touch only
			if (menuMode == 0)
			{
				// The press frame works only while menuMode is 0; tutorial dialogs and leaving for
				// the title set it to -1, which freezes press and held handling. Everything in
				// this block runs once per gesture, when the previous frame had no touch.
				if (previousFrameTouchCount == 0)
				{	
					// Every later drag threshold and drag offset is measured from this point, not
					// from the previous frame's position.
					contactPosition = TouchPosition;
					
					//set this when starting to drag the map
					if (menuState == "map")
					{
						// A map drag adds the total finger offset to this snapshot instead of
						// summing per-frame deltas, so the map tracks the finger without drift.
						mapStartPosition = mapSlider.localPosition;
					}
					
					// This ray is reused by the item, stat-window and party-swipe raycasts further
					// down in the same press frame.
					ray = cameraLens.ScreenPointToRay(TouchPosition);
					// Buttons are hit within 25 units on layerMask. The else-if chain means only
					// the first matching name acts per press. The menuState and UISliders show
					// checks keep a button on a hidden panel from responding when the ray still
					// finds it.
					if (Physics.Raycast(ray, out hit, 25, layerMask))
					{
						//data panel buttons
						
						//back button
						if (hit.transform.name == "buttonExit")
						{
							PlaySound(0);
							mainButtonFlashers[0].color = new Color(1, 1, 1, 1);
							
							//coming off the map screen, return to main menu
							if (menuState == "map")
							{
								//let other players back in
								PhotonNetwork.room.IsOpen = true;
								
								// Leaving the map reopens the room to new players and shows again
								// the sliders the battle button hid: 0, 2, 3, 11, 27 and 31.
								// Slider 1 is not among them.
								menuState = "main";
								
								UISliders[0].show = true;
								UISliders[2].show = true;
								UISliders[3].show = true;
								UISliders[11].show = true;
								UISliders[27].show = true;
								UISliders[31].show = true;
								
								//close the map, clean out old pins
								mapGroup.position = new Vector3(mapGroup.position.x, -100, mapGroup.position.z);	
								// Each open quest pin is closed so the next map opening starts
								// without stale pins.
								for (int i = 0; i < questPins.Length; i++)
								{
									if (questPins[i].isOpen == true)
									{
										questPins[i].close();
									}
								}
								
								//sloppy way of allowing everyone to make their own changes again
								photonView.RPC("lockPartyChanges", PhotonTargets.All, false);
								
								// Slider 26 comes back only with a live online connection; in
								// offline mode it stays hidden. Before this, an RPC to all players
								// releases the party-change lock set when the map opened.
								if (PhotonNetwork.connected == true && PhotonNetwork.offlineMode == false)
								{
									UISliders[26].show = true;
								}
							}
								
							//otherwise leave to the title screen
							else
							{
								// Leaving to the title at this tutorial step rewinds progress to
								// 100; other tutorial values are left as they are.
								if (DB.tutorialProgress == 103)
								{
									DB.tutorialProgress = 100;
								}
								
								// fade starts, and menuMode -1 stops press handling for the frames
								// left before the scene change. levelToLoad and levelLoadTimer
								// hold the pending "title" load and its 1.1 delay.
								fade = true;
								menuMode = -1;
								levelToLoad = "title";
								levelLoadTimer = 1.1f;
								
								// Leaving the menu also clears the multiplayer flag and drops the
								// network connection.
								DB.multiplayer = false;
								PhotonNetwork.Disconnect();
							}
						}	

						//party select button
						else if (menuState == "partySelect" && UISliders[23].show == true && hit.transform.name == "selectButton")
						{
							// The party panel buttons act only while their own slider is shown: 23
							// for select, 24 for remove, 25 for hire.
							fillPartySlot();
						}

						//party remove button
						else if (menuState == "partySelect" && UISliders[24].show == true && hit.transform.name == "removeButton")
						{
							emptyPartySlot();
						}
						
						//party purchase button
						else if (menuState == "partySelect" && UISliders[25].show == true && hit.transform.name == "hireButton")
						{
							hire();
						}
						
						//do upgrade item
						else if (menuState == "enchant" && upgradeButton.enabled == true && hit.transform.name == "upgradeButton")
						{
							// Upgrade needs both the enchant screen and an enabled upgradeButton
							// renderer; the talents actions below are gated the same way by
							// sliders 18, 20 and 21.
							upgradeSelectedItem();
						}
						
						//unlock next active skill
						else if (menuState == "talents" && UISliders[18].show == true && hit.transform.name == "learnactive")
						{
							unlockNextActive();
						}
						
						//learn next passive skill
						else if (menuState == "talents" && UISliders[20].show == true && hit.transform.name == "learnPassive")
						{
							learnTalent();
						}
						
						//unlearn passive skill
						else if (menuState == "talents" && UISliders[21].show == true && hit.transform.name == "unlearnPassive")
						{
							unlearnTalent();
						}
						

						//top buttons		
						
						//return to main menu
						else if (hit.transform.name == "backToMain")
						{
							// Returning to main marks this player ready. Opening equipment sends
							// ready false, and the battle button waits on allPlayersReady, so a
							// player inside a submenu holds back the map.
							ready = true;
							// The RPC goes only to the other players. It carries the four active
							// party ids cast to int, name, level, player ID, ready and the master
							// flag. The local copy comes from the updatePortraits call on the next
							// line, which writes portrait slot 0.
							photonView.RPC("sendPartyFrame", PhotonTargets.Others, (int) DB.activeParty[0], (int) DB.activeParty[1], (int) DB.activeParty[2], (int) DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);
							updatePortraits(0, (int) DB.activeParty[0], (int) DB.activeParty[1], (int) DB.activeParty[2], (int) DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);
							
							// Tutorial steps are skipped when tutorialDialog is null. When the
							// step fires, menuMode -1 and squelchTutorialInput pause input while
							// the dialog is up, and the finger points at slider 2's transform.
							if (DB.tutorialProgress == 106 && tutorialDialog != null)
							{
								tutorialDialog.changeString(DB.tutorialStrings[20]);
								tutorialDialog.show = true;
								menuMode = -1;
								DB.tutorialProgress = 107;
								tutorialFinger.activate(UISliders[2].myTransform, UISliders[2].myTransform, new Vector3(0,0,0),new Vector3(0,0,0));
								squelchTutorialInput = true;
							}

							// Clears any selection: the glow is parked at x = -100, the
							// description is emptied with an empty id, and selectHero(-1)
							// deselects the hero.
							itemSelectGlow.position = new Vector3(-100, 0, 0);
							updateDescription((int)itemID.empty,0,-1);
							selectHero(-1);
							
							// The main screen shows sliders 0, 1, 2, 3, 11 and 27. It hides every
							// submenu slider (4 to 10, 12 to 16, 22 to 25) and slider 4's second
							// flag.
							menuState = "main";
							PlaySound(0);
							mainButtonFlashers[2].color = new Color(1, 1, 1, 1);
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
							
							// As on the map exit, slider 26 is shown only for a live online
							// connection.
							if (PhotonNetwork.connected == true && PhotonNetwork.offlineMode == false)
							{
								UISliders[26].show = true;
							}
						}
						
						//Open equipment
						else if (hit.transform.name == "buttonSkill" && partyTutorialComplete == true)
						{
							// Opening equipment marks this player not ready and tells the others,
							// the mirror image of the return-to-main button.
							ready = false;
							photonView.RPC("sendPartyFrame", PhotonTargets.Others, (int) DB.activeParty[0], (int) DB.activeParty[1], (int) DB.activeParty[2], (int) DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);
							updatePortraits(0, (int) DB.activeParty[0], (int) DB.activeParty[1], (int) DB.activeParty[2], (int) DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);

							menuState = "equip";
							// Hero slot 0 is selected by default when equipment opens.
							selectHero(0);
							deadenInput = 0.5f;
							updateDescription((int)itemID.empty,0,-1);
							mainButtonFlashers[1].color = new Color(1, 1, 1, 1);
							// The four submenuLights mark the current submenu: 0 equip, 1 talents,
							// 2 shop, 3 enchant. The submenu buttons below check that their own
							// light is off, so tapping the button of the open submenu does
							// nothing.
							subMenuLights[0].enabled = true;
							subMenuLights[1].enabled = false;
							subMenuLights[2].enabled = false;
							subMenuLights[3].enabled = false;
							
							UISliders[0].show = false;
							UISliders[1].show = false;
							UISliders[2].show = false;
							UISliders[3].show = false;
							// Slider 11 hides only when topCurrencyAlwaysShown is false. The
							// per-submenu sliders 10, 14 and 15 are likewise shown only in that
							// case.
							if (topCurrencyAlwaysShown == false)
							{
								UISliders[11].show = false;
							}
							UISliders[27].show = false;
							UISliders[26].show = false;
							
							UISliders[4].show = true;
							UISliders[4].show2 = false;
							UISliders[5].show = true;
							UISliders[6].show = true;
							UISliders[7].show = true;
							UISliders[8].show = true;
							UISliders[12].show = true;
							
							// The description resets as a set: title text, empty body, empty
							// trinket details, descriptionBodyHead back to 0 and the new
							// descriptionBodyTarget. The other submenu buttons repeat the same
							// pattern.
							descriptionTitle.text = "Equip";
							descriptionBody.text = string.Empty;
							trinketDetailsField.text = string.Empty;
							trinketDetailsTarget = string.Empty;
							descriptionBodyHead = 0;
							descriptionBodyTarget = "Select a hero by tapping their portrait.  Change their equipment by dragging items from your inventory to the proper slot.  Attribute changes can be previewed by hovering over the slot.";
							
							// This tutorial step hides the tutorial finger and pauses input behind
							// the dialog, as the other tutorial branches do.
							if (DB.tutorialProgress == 205 && tutorialDialog != null)
							{
								menuMode = -1;
								tutorialDialog.changeString(DB.tutorialStrings[27]);
								tutorialDialog.show = true;
								tutorialFinger.active = false;
								DB.tutorialProgress = 206;
								squelchTutorialInput = true;
							}
						}
						
						//Open equipment from enchant screen
						else if (hit.transform.name == "equipbutton" && subMenuLights[0].enabled == false)
						{
							// Leaving enchant with a hero selected recompiles that hero's stats
							// with the preview flag false. This drops the upgrade preview that
							// enchant shows when a gear icon is tapped. The talents and shop
							// buttons below do the same.
							if (menuState == "enchant" && selectedHeroSlot != -1)
							{
								updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]), false);
							}
							// deadenInput 0.5 keeps the release of this press from selecting an
							// item in the newly shown panels.
							deadenInput = 0.5f;
							menuState = "equip";
							subMenuLights[0].enabled = true;
							subMenuLights[1].enabled = false;
							subMenuLights[2].enabled = false;
							subMenuLights[3].enabled = false;
							PlaySound(0);
							itemSelectGlow.position = new Vector3(-100, 0, 0);
							updateDescription((int)itemID.empty,0,-1);
							UISliders[4].show = true;
							UISliders[5].show = true;
							UISliders[6].show = true;
							UISliders[7].show = true;
							UISliders[8].show = true;
							UISliders[4].show2 = false;
							UISliders[9].show = false;
							UISliders[10].show = false;
							UISliders[13].show = false;
							UISliders[14].show = false;
							UISliders[15].show = false;
							UISliders[16].show = false;
							
							descriptionTitle.text = "Equip";
							descriptionBody.text = string.Empty;
							trinketDetailsField.text = string.Empty;
							trinketDetailsTarget = string.Empty;
							descriptionBodyHead = 0;
							descriptionBodyTarget = "Select a hero by tapping their portrait.  Change their equipment by dragging items from your inventory to the proper slot.  Attribute changes can be previewed by hovering over the slot.";
						}
						
						//Open talents
						else if (hit.transform.name == "talentsbutton" && subMenuLights[1].enabled == false)
						{
							if (menuState == "enchant" && selectedHeroSlot != -1)
							{
								updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]), false);
							}
							deadenInput = 0.5f;
							menuState = "talents";
							PlaySound(0);
							itemSelectGlow.position = new Vector3(-100, 0, 0);
							updateDescription((int)itemID.empty,0,-1);
							subMenuLights[0].enabled = false;
							// Talents hides sliders 6 and 7 and the enchant and shop sliders, and
							// shows 4, 5 and 16, plus 15 when currency is not always shown.
							subMenuLights[1].enabled = true;
							subMenuLights[2].enabled = false;
							subMenuLights[3].enabled = false;
							UISliders[4].show2 = false;
							
							UISliders[6].show = false;
							UISliders[7].show = false;
							UISliders[9].show = false;
							UISliders[10].show = false;
							UISliders[13].show = false;
							UISliders[14].show = false;
							
							UISliders[4].show = true;
							UISliders[5].show = true;
							if (topCurrencyAlwaysShown == false)
							{
								UISliders[15].show = true;
							}
							UISliders[16].show = true;
							
							descriptionTitle.text = "Talents";
							descriptionBody.text = string.Empty;
							trinketDetailsField.text = string.Empty;
							trinketDetailsTarget = string.Empty;
							descriptionBodyHead = 0;
							descriptionBodyTarget = "Acquire new active and passive abilities.  Select an ability for more info.";
						}
						
						//Open Shop
						else if (hit.transform.name == "shopbutton" && subMenuLights[2].enabled == false)
						{
							if (menuState == "enchant" && selectedHeroSlot != -1)
							{
								updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]), false);
							}
							deadenInput = 0.5f;
							menuState = "shop";
							PlaySound(0);
							subMenuLights[0].enabled = false;
							subMenuLights[1].enabled = false;
							subMenuLights[2].enabled = true;
							subMenuLights[3].enabled = false;
							// The inventory is refreshed as the shop opens, before the shop
							// sliders are shown.
							updateInventory();
							itemSelectGlow.position = new Vector3(-100, 0, 0);
							updateDescription((int)itemID.empty,0,-1);
							UISliders[5].show = false;
							UISliders[6].show = false;
							UISliders[13].show = false;
							UISliders[14].show = false;
							UISliders[15].show = false;
							UISliders[16].show = false;
							
							UISliders[4].show = true;
							// Slider 4's second flag is turned on only by the shop; every other
							// screen switch turns it off.
							UISliders[4].show2 = true;
							UISliders[7].show = true;
							UISliders[9].show = true;
							if (topCurrencyAlwaysShown == false)
							{
								UISliders[10].show = true;
							}
							descriptionTitle.text = "Merchant";
							descriptionBody.text = string.Empty;
							trinketDetailsField.text = string.Empty;
							trinketDetailsTarget = string.Empty;
							descriptionBodyHead = 0;
							descriptionBodyTarget = "Purchase items by dragging them to your inventory, or sell your items by dragging them to the merchant window.  You may refund transactions by returning them to the original owner.";
						}
						
						//Open Upgrade
						else if (hit.transform.name == "enchantbutton" && subMenuLights[3].enabled == false)
						{
							// Entering enchant needs no stats recompute, since the upgrade preview
							// only appears once inside enchant.
							deadenInput = 0.5f;
							menuState = "enchant";
							PlaySound(0);
							itemSelectGlow.position = new Vector3(-100, 0, 0);
							updateDescription((int)itemID.empty,0,-1);
							subMenuLights[0].enabled = false;
							subMenuLights[1].enabled = false;
							subMenuLights[2].enabled = false;
							subMenuLights[3].enabled = true;
							UISliders[5].show = true;
							UISliders[6].show = true;
							UISliders[7].show = true;
							UISliders[13].show = true;
							if (topCurrencyAlwaysShown == false)
							{
								UISliders[14].show = true;
							}
							UISliders[4].show = false;
							UISliders[4].show2 = false;
							UISliders[9].show = false;
							UISliders[10].show = false;
							UISliders[15].show = false;
							UISliders[16].show = false;
						}
						
						//hero select buttons at top
						else if (hit.transform.name == "heroslot1" && partyTutorialComplete == true)
						{
							//if on other data panels, just select hero
							if (menuState != "main")
							{
								// On the main screen a hero slot opens party selection for that
								// slot; on any other screen it only selects the hero. Slots 1 and
								// 2 also require partyTutorialComplete; slots 3 and 4 do not check
								// it.
								selectHero(0);
							}
							//if on main panel, open up personal data
							else
							{
								openPartySelect(0);
							}
						}
						else if (hit.transform.name == "heroslot2" && partyTutorialComplete == true)
						{
							//if on other data panels, just select hero
							if (menuState != "main")
							{
								selectHero(1);
							}
							//if on main panel, open up personal data
							else
							{
								openPartySelect(1);
							}
						}
						else if (hit.transform.name == "heroslot3")
						{
							//if on other data panels, just select hero
							if (menuState != "main")
							{
								selectHero(2);
							}
							//if on main panel, open up personal data
							else
							{
								openPartySelect(2);
							}
						}
						else if (hit.transform.name == "heroslot4")
						{
							//if on other data panels, just select hero
							if (menuState != "main")
							{
								selectHero(3);
							}
							//if on main panel, open up personal data
							else
							{
								openPartySelect(3);
							}
						}
						
						
						//main buttons on bottom of screen

						//open map
						else if (hit.transform.name == "buttonBattle" && partyTutorialComplete == true)
						{
							// Only the master client opens the map; a non-master tap on this
							// button does nothing.
							if (PhotonNetwork.isMasterClient == true)
							{
								// Readiness is checked before party size, so when both fail the
								// player sees the waiting message.
								if (allPlayersReady == true && partySizeAppropriate == true)
								{
									//keep new players out
									PhotonNetwork.room.IsOpen = false;
									
									//open the map
									menuState = "map";
									// The map opens on the press. The release of this same finger
									// will reach the map-tap handler, and mapJustOpened makes that
									// handler ignore it once.
									mapJustOpened = true;
									mainButtonFlashers[3].color = new Color(1, 1, 1, 1);
									// These are the sliders the map exit restores, plus slider 26.
									UISliders[0].show = false;
									UISliders[2].show = false;
									UISliders[3].show = false;
									UISliders[11].show = false;
									UISliders[27].show = false;
									UISliders[31].show = false;
									UISliders[26].show = false;
									
									// The map group moves to y = 0 when opened; the exit moves it
									// back to y = -100.
									mapGroup.position = new Vector3(mapGroup.position.x, 0, mapGroup.position.z);
								
									//find which pin to lock onto
								
									//scroll through each zone
									for (int i = 0; i < 5; i++)
									{
										//if in main zones, find the first pin selectable
										if ((DB.zones.zones[i].bossDefeated == false && DB.zones.zones[i].generatedQuests.Length >= 2) || (DB.zones.zones[i].bossDefeated == true && i == 4 && DB.zones.zones[i].generatedQuests.Length >= 2))
										{
											// Zones 0 to 4 are scanned in order. The first one
											// taken has its boss alive and at least two generated
											// quests, or is zone 4 with its boss defeated and at
											// least two quests. Its pin is the one for the map of
											// the second generated quest (index 1). The map slider
											// shifts by minus that pin's world x and y, so a pin
											// at (3, -2) moves the slider by (-3, 2). If no zone
											// qualifies, the slider stays put and closestPin keeps
											// its old value.
											closestPin = questPins[DB.zones.zones[i].maps[DB.zones.zones[i].generatedQuests[1].map].questPin];
											mapSlider.position = mapSlider.position + new Vector3(-closestPin.myTransform.position.x, -closestPin.myTransform.position.y, 0);
											// Setting i past 5 ends the scan at the first
											// qualifying zone.
											i = 999;
										}
									}
									
									//darken the map
									mapFader.material.color = new Color(0, 0, 0, 1);
									// The fader is set to opaque black and enabled. After this, an
									// RPC locks party changes for all players until the map exit
									// unlocks them.
									mapFader.enabled = true;
									
									//lock everyone's party changes while on the map
									photonView.RPC("lockPartyChanges", PhotonTargets.All, true);
									
									// When the tutorial step fires, the finger is hidden and input
									// is paused while the dialog shows.
									if (DB.tutorialProgress == 108 && tutorialDialog != null)
									{
										tutorialFinger.active = false;
										menuMode = -1;
										DB.tutorialProgress = 109;
										tutorialDialog.changeString(DB.tutorialStrings[21]);
										tutorialDialog.show = true;
										squelchTutorialInput = true;
									}
									
									// Shown once: arenaTutorial goes from 0 to 1 the first time
									// the map opens at level 12 or higher.
									if (DB.arenaTutorial == 0 && DB.level >= 12 && tutorialDialog != null)
									{
										menuMode = -1;
										DB.arenaTutorial = 1;
										tutorialDialog.changeString(DB.tutorialStrings[31]);
										tutorialDialog.show = true;
									}
								}
								else if (allPlayersReady == false)
								{
									// The error sound, flasher and message explain why the map did
									// not open; showError is set to 3 here and to 3.5 for the
									// party-size message.
									PlaySound(6);
									mainButtonFlashers[3].color = new Color(1, 1, 1, 1);
									showError = 3;
									errorText.text = "Waiting for other players to be ready...";
								}
								else if (partySizeAppropriate == false)
								{
									PlaySound(6);
									mainButtonFlashers[3].color = new Color(1, 1, 1, 1);
									showError = 3.5f;
									errorText.text = "Cannot field more than 4 heroes.\nRemove some party members to continue.";
								}
							}
						}
						
						//open multiplayer
						else if (hit.transform.name == "buttonMulti" && multiButtonOff == false && partyTutorialComplete == true)
						{
							// multiButtonOff blocks further taps on this button. Cancelling or
							// leaving empty the on-screen keyboard at the end of this method
							// clears it again.
							PlaySound(0);
							mainButtonFlashers[4].color = new Color(1, 1, 1, 1);
							multiButtonOff = true;
							
							//if switching to online, connect to server
							if (PhotonNetwork.offlineMode == true)
							{
								// Going online leaves offline mode, points the connection at the
								// region chosen by DB.region, then connects with the project
								// settings.
								PhotonNetwork.offlineMode = false;
								multiButton.sprite = multiButtons[1];
								noticeText.text = "Connecting to Master...";
								UISliders[26].show = true;
								PhotonNetwork.OverrideBestCloudServer(DB.regions[DB.region].theRegion);
								PhotonNetwork.ConnectUsingSettings("1.1.1");
							}
							//if going back to single, disconnect from server, enter single player
							else
							{
								// Going back to single player hides slider 26, clears the
								// multiplayer flag and disconnects.
								UISliders[26].show = false;
								noticeText.text = "Disconnecting...";
								DB.multiplayer = false;
								PhotonNetwork.Disconnect();
								multiButton.sprite = multiButtons[0];
							}
						}		
					}
					
					//For drag and drop
					//ok, pick up item
					if (menuState != "main" && Physics.Raycast(ray, out hit, 10, itemMask))
					{
						// On the press only the icon under the finger is recorded; no item leaves
						// its slot until a held frame passes draggingThreshold. All three indices
						// are reset first, so nothing stale from a previous gesture survives.
						// Items are picked within 10 units on itemMask and never on the main
						// screen.
						grabbedGear = -1;
						grabbedInv = -1;
						grabbedShop = -1;
						
						//check inventory icons
						for (int i = 0; i < inventoryIcons.Length; i++)
						{
							// Setting i to 999 ends the loop at the first match. That exit works
							// while each icon array has fewer than 999 entries.
							if (hit.transform == inventoryIcons[i].transform)
							{
								grabbedInv = i;
								i = 999;
							}
						}	
							
						//check gear icons
						for (int i = 0; i < gearIcons.Length; i++)
						{
							if (hit.transform == gearIcons[i].transform)
							{
								grabbedGear = i;
								i = 999;
							}
						}
						
						//merchant icons
						for (int i = 0; i < merchantIcons.Length; i++)
						{
							if (hit.transform == merchantIcons[i].transform)
							{
								grabbedShop = i;
								i = 999;
							}
						}
					}
					
					//check for maximize stats
					if (menuState != "partySelect" && menuState != "main" && Physics.Raycast(ray, out hit, 20, statWindowMask))
					{
						// draggingStats works as a three-state flag: -1 idle, 0 pressed on the
						// stat window, 1 dragging. The slider's start position is saved so the
						// drag offset applies to it.
						draggingStats = 0;
						statsStartPosition = statSlider.localPosition;
					}
					
					//check for party selection swiping
					if (menuState == "partySelect" && Physics.Raycast(ray, out hit, 30, partySwipeMask))
					{
						// draggingParty uses the same -1/0/1 scheme for the hero carousel, armed
						// only on the party select screen.
						draggingParty = 0;
						partyStartPosition = partySlider.localPosition;
					}
				}
				//next frames
				else
				{
					//check if finger slid enough to drag
					if (menuState == "map" && previousFrameTouchCount != 0 && draggingMap == 0)
					{
						// The map drag starts only once the finger is draggingThreshold pixels
						// from contactPosition, so a small wobble still counts as a tap. Starting
						// a drag clears squelchMapLockon.
						if (Vector2.Distance(contactPosition, TouchPosition) >= draggingThreshold)
						{
							draggingMap = 1;
							squelchMapLockon = false;
						}
					}
					else if (previousFrameTouchCount != 0 && draggingStats == 0)
					{
						// Because this is an else-if chain, on the map screen the map check above
						// takes every held frame until the map drag starts. The stat and party
						// checks run only off the map.
						if (Vector2.Distance(contactPosition, TouchPosition) >= draggingThreshold)
						{
							draggingStats = 1;
						}
					}
					else if (previousFrameTouchCount != 0 && draggingParty == 0)
					{
						if (Vector2.Distance(contactPosition, TouchPosition) >= draggingThreshold)
						{
							// When the carousel drag starts, the description is cleared and the
							// select, remove and hire panels are hidden.
							draggingParty = 1;
							updateDescription((int)itemID.empty,0,-1);
							UISliders[23].show = false;
							UISliders[24].show = false;
							UISliders[25].show = false;
						}
					}
					
					//do map
					else if (draggingMap == 1)
					{
						// Both screen points are turned into world points, and the offset is
						// scaled by 0.72 and added to mapStartPosition. A world offset of (2, -1)
						// gives (1.44, -0.72). y is clamped between mapBottomBounds.y and
						// mapTopBounds.y, and x between mapTopBounds.x and mapBottomBounds.x.
						Vector3 prevPos = cameraLens.ScreenToWorldPoint(new Vector3(contactPosition.x, contactPosition.y, 0));
						Vector3 curPos = cameraLens.ScreenToWorldPoint(new Vector3(TouchPosition.x, TouchPosition.y, 0));
						Vector3 diff = (curPos - prevPos) * 0.72f;
						Vector3 goalPos = mapStartPosition + diff;
						
						//keep scrolling in bounds
						if (goalPos.y > mapTopBounds.localPosition.y)
						{
							goalPos = new Vector3(goalPos.x, mapTopBounds.localPosition.y, goalPos.z);
						}
						else if (goalPos.y < mapBottomBounds.localPosition.y)
						{
							goalPos = new Vector3(goalPos.x, mapBottomBounds.localPosition.y, goalPos.z);
						}
						if (goalPos.x < mapTopBounds.localPosition.x) 
						{
							goalPos = new Vector3(mapTopBounds.localPosition.x, goalPos.y, goalPos.z);
						}
						else if (goalPos.x > mapBottomBounds.localPosition.x) 
						{
							goalPos = new Vector3(mapBottomBounds.localPosition.x, goalPos.y, goalPos.z);
						}
						
						// Lerping at 15 × deltaTime eases the slider toward the clamped goal
						// instead of jumping there.
						mapSlider.localPosition = Vector3.Lerp(mapSlider.localPosition, goalPos, 15 * Time.deltaTime);
					}
					
					//move item
					else if (previousFrameTouchCount != 0 && dragMode == false && draggingStats == -1 && draggingParty == -1)
					{
						// An item drag can start only when no drag mode is active, neither the
						// stat window nor the carousel is armed, and the press landed on an icon.
						if (grabbedGear != -1 || grabbedInv != -1 || grabbedShop != -1)
						{
							if (Vector2.Distance(contactPosition, TouchPosition) >= draggingThreshold)
							{
								grabbedItemID = itemID.empty;
								grabbedItemRank = 0;
								
								if (selectedHeroSlot > -1)
								{
									// cachedStats is taken before the item leaves its slot, so it
									// holds the hero's stats with the item still in place. It is
									// shown again while the drag hovers an invalid target.
									cachedStats = DB.compileStats(DB.activeParty[selectedHeroSlot]);
								}
								
								if (grabbedInv != -1)
								{
									// The item is lifted out: id and rank in the source slot are
									// cleared, and returnPrice stays in the slot, copied to
									// grabbedItemReturnPrice. Every drop path writes all three
									// fields back.
									grabbedItemID = DB.inventory[grabbedInv].id;
									grabbedItemRank = DB.inventory[grabbedInv].rank;
									grabbedItemReturnPrice = DB.inventory[grabbedInv].returnPrice;
									DB.inventory[grabbedInv].id = itemID.empty;
									DB.inventory[grabbedInv].rank = 0;
									
									if (grabbedItemID != itemID.empty)
									{
										// The dragged icon starts at the source icon so it slides
										// from there toward the finger.
										draggedIcon.position = inventoryIcons[grabbedInv].transform.position;
										updateInventory();
									}
								}
								else if (grabbedGear != -1)
								{
									// The hero comes from activeParty[selectedHeroSlot], so a gear
									// grab depends on a hero being selected.
									int currentHero = (int) DB.activeParty[selectedHeroSlot];
									grabbedItemID = DB.heroes.heroes[currentHero].equipment[grabbedGear].id;
									grabbedItemRank = DB.heroes.heroes[currentHero].equipment[grabbedGear].rank;
									grabbedItemReturnPrice = DB.heroes.heroes[currentHero].equipment[grabbedGear].returnPrice;	
									DB.heroes.heroes[currentHero].equipment[grabbedGear].id = itemID.empty;
									DB.heroes.heroes[currentHero].equipment[grabbedGear].rank = 0;
									
									if (grabbedItemID != itemID.empty)
									{
										draggedIcon.position = gearIcons[grabbedGear].transform.position;
										updateInventory();
										updateGear();
									}
								}
								else if (grabbedShop != -1)
								{
									grabbedItemID = DB.merchant[grabbedShop].id;
									grabbedItemRank = DB.merchant[grabbedShop].rank;
									grabbedItemReturnPrice = DB.merchant[grabbedShop].returnPrice;
									DB.merchant[grabbedShop].id = itemID.empty;
									DB.merchant[grabbedShop].rank = 0;
									
									if (grabbedItemID != itemID.empty)
									{
										draggedIcon.position = merchantIcons[grabbedShop].transform.position;
										updateMerchant();
									}
								}
								
								// Drag mode starts only for a real item; pressing an empty slot
								// and sliding leaves everything as it was.
								if (grabbedItemID != itemID.empty)
								{
									dragMode = true;
									updateDescription((int) grabbedItemID,grabbedItemRank,grabbedItemReturnPrice);
									string iconName = DB.items.items[(int) grabbedItemID].icon;
									// An item with no icon name is shown with the "sword1" sprite
									// from the ItemIcons resources folder.
									if (iconName == string.Empty)
									{
										iconName = "sword1";
									}
									draggedIconRend.sprite = Resources.Load<Sprite>("ItemIcons/"+iconName);
									
									gearSlotHints();
									
									//if moving from inventory to merchant
									if (grabbedInv > -1 && menuState == "shop")
									{
										merchantArrows[0].enabled = true;
									}
									//if buying from merchant
									else if ((grabbedShop > -1 && grabbedItemID != itemID.legendaryBox && DB.gold >= calculatePrice((int) grabbedItemID,grabbedItemRank,false)) ||
                                            (grabbedShop > -1 && grabbedItemID == itemID.legendaryBox && DB.gold >= DB.items.legendaryGoldPrice && DB.crystals >= DB.items.legendaryCrystalPrice && DB.skillPoints >= DB.items.legendarySkillPrice))
									{
										// The buy arrow lights only if the player can pay. A
										// normal item needs gold of at least its calculated price.
										// The legendary box needs gold, crystals and skill points
										// each at or above the legendary prices.
										merchantArrows[1].enabled = true;
									}
								}
							}
						}
					}
					
					//ok, drag stats window
					else if (draggingStats == 1)
					{
						// The vertical offset is divided by screen height, making it screen-size
						// independent, then scaled by 7.8. On a 1000-pixel screen, a finger moving
						// up 200 pixels gives -0.2 and a goal 1.56 above statsStartPosition.
						float totalDeltaY = contactPosition.y - TouchPosition.y;
						totalDeltaY /= Screen.height;
						
						Vector3 goalPos = statsStartPosition + (-new Vector3(0, totalDeltaY * 7.8f, 0));
						
						//keep between bounds
						if (goalPos.y < 0 || totalStatsShown <= 10)
						{
							// With 10 or fewer stats shown the window never scrolls. Otherwise the
							// goal is held between 0 and 0.51 × (shown - 10): for 14 stats the top
							// limit is 2.04.
							goalPos = new Vector3(goalPos.x, 0, goalPos.z);
						}
						else if (goalPos.y > (0.51f * (totalStatsShown - 10)))
						{
							goalPos = new Vector3(goalPos.x, 0.51f * (totalStatsShown - 10), goalPos.z);
						}
						
						statSlider.localPosition = Vector3.Lerp(statSlider.localPosition, goalPos, 10 * Time.deltaTime);
					}
					
					//drag party selection
					else if (draggingParty == 1)
					{
						// Only x matters. The goal is partyStartPosition plus 1.45 times the
						// finger's world x movement, so a move of 2 units left sets the goal 2.9
						// units left.
						Vector3 prevPos = cameraLens.ScreenToWorldPoint(new Vector3(contactPosition.x, 0, 0));
						Vector3 curPos = cameraLens.ScreenToWorldPoint(new Vector3(TouchPosition.x, 0, 0));
						float totalDeltaX = (prevPos.x - curPos.x) * 1.45f;
						
						Vector3 goalPos = partyStartPosition + (new Vector3(-totalDeltaX, 0, 0));
						partySlider.localPosition = Vector3.Lerp(partySlider.localPosition, goalPos, 10*Time.deltaTime);
					}
					
					//move grabbed item
					else if (dragMode == true)
					{
						// The icon eases toward the finger at depth 5 with factor 17 × deltaTime.
						draggedIcon.position = Vector3.Lerp(draggedIcon.position,cameraLens.ScreenToWorldPoint(new Vector3(TouchPosition.x,TouchPosition.y,5)),Time.deltaTime * 17);
						
						// The ray is rebuilt every held frame of a drag. The release reuses the
						// last one, so the drop lands on whatever was under the finger on the last
						// held frame.
						ray = cameraLens.ScreenPointToRay(TouchPosition);
						
						//if moving from inventory to possible box to merchant
						if (grabbedInv > -1 && Physics.Raycast(ray, out hit, 10, merchantMask))
						{
							// The merchant check comes first and only for inventory items, so
							// hovering the merchant takes precedence over a slot behind it.
							merchantGlow.enabled = true;
						}
						
						//check item dragged target
						else if (Physics.Raycast(ray, out hit, 10, itemMask))
						{	
							//if a legit target, snap icon and figure stat changes
							if (validDestination(hit.transform))
							{
								// On a valid target the glow sits 0.3 in front of it and the stats
								// preview the change. An invalid or empty target parks the glow
								// and shows cachedStats again.
								itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
								previewDragStats();
							}
							else
							{
								itemSelectGlow.position = new Vector3(-100, 0, 0);
								updateStats(cachedStats,false);
							}
						}
						
						//invalid destination
						else
						{
							itemSelectGlow.position = new Vector3(-100, 0, 0);
							updateStats(cachedStats,false);
						}
					}
				}
			}
		}
		
		//no touch
		else
		{	
			//end map tap without dragging
			if (menuState == "map" && TouchCount == 0 && previousFrameTouchCount != 0 && draggingMap == 0)
			{
				// The release of the tap that opened the map lands here first; it only clears
				// mapJustOpened.
				if (mapJustOpened == true)
				{
					mapJustOpened = false;
				}
				
				else
				{
					//fight the battle
					ray = cameraLens.ScreenPointToRay(TouchPosition);
					// A battle starts only when the tapped pin equals closestPin, the pin locked
					// by an earlier tap, so the first tap locks a pin and a second tap on it
					// fights. The pin component sits on the hit collider's grandparent.
					bool fightTouchedBattle = false;
					if (Physics.Raycast(ray, out hit, 25, questMask))
					{
						QuestPin tappedPin = hit.transform.parent.parent.gameObject.GetComponent<QuestPin>();
						if (tappedPin == closestPin)
						{
							fightTouchedBattle = true;
							
							// pullNumber is the first index in pulls holding -1, or 0 if none
							// does: pulls of [3, 5, -1, -1] give 2. Setting i to 10000 ends the
							// scan at the first -1.
							int pullNumber = 0;
							for (int i = 0; i < DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].pulls.Length; i++)
							{
								//if empty (-1), stop scanning, set the pull number there
								if (DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].pulls[i] == -1)
								{
									pullNumber = i;
									i = 10000;
								}
							}
							
							// StartQuest goes to all players, this one included, with zone, quest,
							// quest level, boss flag, pull number and arena flag.
							photonView.RPC("StartQuest",PhotonTargets.All, closestPin.zone, closestPin.quest, DB.zones.zones[closestPin.zone].generatedQuests[closestPin.quest].level, closestPin.boss, pullNumber, closestPin.arena);
						}
					}
					
					//just tapping, check if tapped near pins (squelch in next frame to allow passthru dragging)
					if (fightTouchedBattle == false)
					{
						// The tap is turned into a world point at depth 14.454. closestPin becomes
						// the nearest pin with zone other than -1 within 2.3 units. Pins at 1.5
						// and 2.0 pick the 1.5 one, and a pin at 2.5 is ignored. closestPin is
						// cleared first, so a tap far from every pin drops the lock.
						squelchMapLockon = false;
						Vector3 mapPos = cameraLens.ScreenToWorldPoint(new Vector3(TouchPosition.x, TouchPosition.y, 14.454f));
						closestPin = null;

						for (int i = 0; i < questPins.Length; i++)
						{
							if (questPins[i].zone != -1)
							{
								if (Vector3.Distance(questPins[i].myTransform.position, mapPos) <= 2.3f)
								{
									if (closestPin == null || (closestPin != null) && Vector3.Distance(closestPin.myTransform.position, mapPos) > Vector3.Distance(questPins[i].myTransform.position, mapPos))
									{
										closestPin = questPins[i];
									}
								}
							}
						}
						
						// squelchMapLockon is raised only when a pin was found; starting a map
						// drag lowers it.
						if (closestPin != null)
						{
							squelchMapLockon = true;
						}
					}
				}
				
			}
			
			//end map drag map
			else if (menuState == "map" && TouchCount == 0 && previousFrameTouchCount != 0 && draggingMap == 1)
			{
				// Ending a map drag also clears mapJustOpened, so a drag right after opening
				// consumes that flag too.
				draggingMap = 0;
				mapJustOpened = false;
			}
			
			//stop party drag, scoot to nearest
			else if (menuState == "partySelect" && TouchCount == 0 && previousFrameTouchCount != 0 && draggingParty == 1)
			{
				// The slider is first wrapped into the range from -2.3 × N to 0 by one full cycle,
				// where N is heroSelectSprites.Length. The nearest card is then round(x / 2.3),
				// and the hero index is its negation. With N = 6, x = 0.5 wraps to -13.3, which
				// rounds to card -6. That gives hero 6, which becomes 0 if there are six heroes,
				// and a snap x of -13.8.
				draggingParty = -1;
				
				if (partySlider.localPosition.x > 0)
				{
					partySlider.localPosition = new Vector3(partySlider.localPosition.x - (2.3f * heroSelectSprites.Length), partySlider.localPosition.y, partySlider.localPosition.z);
				}
				else if (partySlider.localPosition.x < -2.3f * heroSelectSprites.Length)
				{
					partySlider.localPosition = new Vector3(partySlider.localPosition.x + (2.3f * heroSelectSprites.Length), partySlider.localPosition.y, partySlider.localPosition.z);
				}
				
				float nearestCard = partySlider.localPosition.x / 2.3f;
				nearestCard = Mathf.Round(nearestCard);
				highlightedHero = -(int) nearestCard;
				if (highlightedHero >= DB.heroes.heroes.Length)
				{
					highlightedHero = 0;
				}
				updateHeroDescription(highlightedHero);
				nearestCard *= 2.3f;
				partySliderSnapPosition = new Vector3(nearestCard, partySlider.localPosition.y, partySlider.localPosition.z);
			}
			
			//party selection cycles
			else if (deadenInput <= 0 && menuState == "partySelect" && TouchCount == 0 && previousFrameTouchCount != 0 && draggingParty != 1)
			{
				// This handles a tap on the carousel, not a drag: the drag release is caught just
				// above. draggingParty returns to -1, so a press that armed a swipe without moving
				// is cleared.
				draggingParty = -1;
				ray = cameraLens.ScreenPointToRay(TouchPosition);
				
				if (Physics.Raycast(ray, out hit, 15, cycleMask))
				{
					//cycle to the right
					if (hit.transform.name == "CycleRight")
					{
						// Right moves to the next hero, wrapping to 0 past the last one, and the
						// snap target moves one card (2.3) left.
						highlightedHero ++;
						if (highlightedHero >= DB.heroes.heroes.Length)
						{
							highlightedHero = 0;
						}
						updateHeroDescription(highlightedHero);

						//scroll one down
						partySliderSnapPosition = new Vector3(partySliderSnapPosition.x - (2.3f), partySliderSnapPosition.y, partySliderSnapPosition.z);
						
						//loop arround if gone too far
						if (partySliderSnapPosition.x > 0)
						{
							// When the snap target leaves the range from -2.3 × N to 0, snap and
							// slider shift by the same full cycle. The slider's offset from its
							// target stays unchanged.
							partySliderSnapPosition = new Vector3(partySliderSnapPosition.x - (2.3f * heroSelectSprites.Length), partySliderSnapPosition.y, partySliderSnapPosition.z);
							partySlider.localPosition = new Vector3(partySlider.localPosition.x - (2.3f * heroSelectSprites.Length), partySlider.localPosition.y, partySlider.localPosition.z);
						}
						else if (partySliderSnapPosition.x < -2.3f * heroSelectSprites.Length)
						{
							partySliderSnapPosition = new Vector3(partySliderSnapPosition.x + (2.3f * heroSelectSprites.Length), partySliderSnapPosition.y, partySliderSnapPosition.z);
							partySlider.localPosition = new Vector3(partySlider.localPosition.x + (2.3f * heroSelectSprites.Length), partySlider.localPosition.y, partySlider.localPosition.z);
						}
					}

					//cycle to the left
					else if (hit.transform.name == "CycleLeft")
					{
						// Left moves to the previous hero, wrapping to the last one below 0, and
						// the snap target moves one card right, with the same wrap.
						highlightedHero --;
						if (highlightedHero < 0)
						{
							highlightedHero = DB.heroes.heroes.Length - 1;
						}
						updateHeroDescription(highlightedHero);

						//scroll one up
						partySliderSnapPosition = new Vector3(partySliderSnapPosition.x + (2.3f), partySliderSnapPosition.y, partySliderSnapPosition.z);
						
						//loop arround if gone too far
						if (partySliderSnapPosition.x > 0)
						{
							partySliderSnapPosition = new Vector3(partySliderSnapPosition.x - (2.3f * heroSelectSprites.Length), partySliderSnapPosition.y, partySliderSnapPosition.z);
							partySlider.localPosition = new Vector3(partySlider.localPosition.x - (2.3f * heroSelectSprites.Length), partySlider.localPosition.y, partySlider.localPosition.z);
						}
						else if (partySliderSnapPosition.x < -2.3f * heroSelectSprites.Length)
						{
							partySliderSnapPosition = new Vector3(partySliderSnapPosition.x + (2.3f * heroSelectSprites.Length), partySliderSnapPosition.y, partySliderSnapPosition.z);
							partySlider.localPosition = new Vector3(partySlider.localPosition.x + (2.3f * heroSelectSprites.Length), partySlider.localPosition.y, partySlider.localPosition.z);
						}
					}
				}
			}
			
			//Item description and dragging items
			else if (deadenInput <= 0 && menuState != "main" && menuState != "partySelect" && TouchCount == 0 && previousFrameTouchCount != 0)
			{
				//if you didn't drag anything, just open descrip
				if (dragMode == false)
				{
					// A release without a drag selects whatever is under the finger, within 15
					// units on itemMask.
					ray = cameraLens.ScreenPointToRay(TouchPosition);
					
					//description part
					if (Physics.Raycast(ray, out hit, 15, itemMask))
					{
						// All four selection indices are cleared before the loops decide which
						// icon was tapped.
						selectedGearSlot = -1;
						selectedBagSlot = -1;
						selectedActive = -1;
						selectedPassive = -1;
						
						if (menuState != "talents")
						{
							//check inventory icons
							for (int i = 0; i < inventoryIcons.Length; i++)
							{
								if (hit.transform == inventoryIcons[i].transform)
								{
									PlaySound(0);
									itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
									itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
									updateDescription((int) DB.inventory[i].id,DB.inventory[i].rank,DB.inventory[i].returnPrice);
									selectedBagSlot = i;
									i = 999;
									if (menuState == "enchant")
									{
										// On enchant, tapping an inventory item recompiles the
										// hero's stats and shows them with the preview flag off.
										cachedStats = DB.compileStats(DB.activeParty[selectedHeroSlot]);
										updateStats(cachedStats,false);
									}
								}
							}
							
							//check gear icons
							for (int i = 0; i < gearIcons.Length; i++)
							{
								if (hit.transform == gearIcons[i].transform)
								{
									// Gear icons index the hero through selectedHeroSlot, as the
									// drag pickup does.
									int currentHero = (int) DB.activeParty[selectedHeroSlot];
									PlaySound(0);
									itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
									itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
									updateDescription((int) DB.heroes.heroes[currentHero].equipment[i].id,DB.heroes.heroes[currentHero].equipment[i].rank,DB.heroes.heroes[currentHero].equipment[i].returnPrice);
									selectedGearSlot = i;
									
									//if on the enchant screen and an item is clicked on, make it the current compare to build target the color for buffs and debuffs
									if (menuState == "enchant" && (DB.heroes.heroes[currentHero].equipment[i].id != itemID.empty))
									{
										// The upgrade preview raises the item's rank by one,
										// compiles stats, then lowers it back: rank 2 is compiled
										// as 3 and restored to 2. cachedStats holds the current
										// stats for comparison, and the upgraded set is shown with
										// the preview flag on.
										cachedStats = DB.compileStats(DB.activeParty[selectedHeroSlot]);
										DB.heroes.heroes[currentHero].equipment[i].rank ++;
										StatPack upgradedStats = DB.compileStats(DB.activeParty[selectedHeroSlot]);
										DB.heroes.heroes[currentHero].equipment[i].rank --;
										updateStats(upgradedStats,true);
									}
									//just reset the preview stats settings
									else if (menuState == "enchant" && (DB.heroes.heroes[currentHero].equipment[i].id == itemID.empty))
									{
										// An empty gear slot on enchant resets the display to
										// current stats with no preview.
										cachedStats = DB.compileStats(DB.activeParty[selectedHeroSlot]);
										updateStats(cachedStats,false);
									}
									
									i = 999;
								}
							}
							
							//merchant icons
							for (int i = 0; i < merchantIcons.Length; i++)
							{
								if (hit.transform == merchantIcons[i].transform)
								{
									PlaySound(0);
									itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
									itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
									updateDescription((int) DB.merchant[i].id,DB.merchant[i].rank,DB.merchant[i].returnPrice);
									i = 999;
								}
							}
						}
						
						//talents
						else if (menuState == "talents")
						{
							//active skill icons
							for (int i = 0; i < activeSkillIcons.Length; i++)
							{
								// On talents, active and passive icons are checked instead, each
								// showing its skill description with the matching flag.
								if (hit.transform == activeSkillIcons[i].transform)
								{
									PlaySound(0);
									itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
									itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
									updateSkillDescription(i,true);
									selectedActive = i;
									i = 999;
								}
							}
							
							//passive skill icons
							for (int i = 0; i < talentIcons.Length; i++)
							{
								if (hit.transform == talentIcons[i].transform)
								{
									PlaySound(0);
									itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
									itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
									updateSkillDescription(i,false);
									selectedPassive = i;
									i = 999;
								}
							}
						}
					}
					
					//stats window opening
					else if (menuState != "map" && menuState != "enchant" && draggingStats < 1 && Physics.Raycast(ray, out hit, 20, statSelectMask))
					{
						// A stat slot is picked only off the map and enchant screens, when no stat
						// drag happened, within 20 units on statSelectMask. It reuses the ray
						// built for the item check.
						selectedGearSlot = -1;
						selectedBagSlot = -1;
						
						for (int i = 0; i < statSlots.Length; i++)
						{
							// Slots with whichStat -1 are skipped.
							if (hit.transform == statSlots[i].myTransform && statSlots[i].whichStat != -1)
							{
								PlaySound(0);
								itemSelectGlow.position = new Vector3(-100, 0, 0);
								// Parenting the select glow to the slot makes it follow the slot
								// as the stat window scrolls.
								statSelectGlow.parent = hit.transform;
								statSelectGlow.localScale = new Vector3(1,1,1);
								statSelectGlow.localPosition = new Vector3(0,0,-0.045f);
								
								// All under-glows are switched off first, so only the tapped slot
								// keeps one.
								for (int j = 0; j < statSlots.Length; j++)
								{
									statSlots[j].underGlowActive = false;
								}
								statSlots[i].underGlowActive = true;
								statSlots[i].underGlow.sprite = underGlowSprites[0];
								
								updateStatDescription(statSlots[i].whichStat);
								// Setting i to statSlots.Length ends the loop at the first match.
								i = statSlots.Length;
							}
						}
					}
				
					// A plain tap may have set a grabbed index on its press frame; clearing them
					// here keeps it from reaching the next gesture.
					grabbedGear = -1;
					grabbedInv = -1;
					grabbedShop = -1;
				}
				
				//ok, determine destination
				else if (dragMode == true)
				{
					//if dropping an inventory item on the merchant, sell it
					if (grabbedInv > -1 && Physics.Raycast(ray, out hit, 10, merchantMask))
					{
						// The sell price comes from calculatePrice with the sell flag, unless the
						// item still carries a return price from being bought. Then that price is
						// paid back in full and the merchant slot gets return price -1. Otherwise
						// the merchant slot stores the sell price as its return price, so buying
						// the item back costs what was received: sold for 25, bought back for 25.
						int sellPrice = calculatePrice((int) grabbedItemID,grabbedItemRank,true);
						if (grabbedItemReturnPrice > -1)
						{
							sellPrice = grabbedItemReturnPrice;
						}
						
						//find empty slot in merchant inventory
						int destinationMerchant = -1;
						// The item goes into the first empty merchant slot; i = 999 ends the
						// search there.
						for (int i = 0; i < DB.merchant.Length; i++)
						{
							if (DB.merchant[i].id == itemID.empty)
							{
								destinationMerchant = i;
								i = 999;
							}
						}
						
						//put it in!
						if (destinationMerchant != -1)
						{
							DB.merchant[destinationMerchant].id = grabbedItemID;
							DB.merchant[destinationMerchant].rank = grabbedItemRank;
							if (grabbedItemReturnPrice > -1)
							{
								DB.merchant[destinationMerchant].returnPrice = -1;
							}
							else
							{
								DB.merchant[destinationMerchant].returnPrice = sellPrice;
							}
						}
						
						
						PlaySound(3);
						// The inventory slot was emptied at pickup, so the sold item leaves it
						// empty.
						DB.gold += sellPrice;
						updateDescription((int)itemID.empty,0,-1);
					}

					//check all icons
					else if (Physics.Raycast(ray, out hit, 10, itemMask))
					{
						selectedGearSlot = -1;
						selectedBagSlot = -1;
						
						// currentHero stays -1 when no hero is selected; the gear branches below
						// index heroes with it.
						int currentHero = -1;
						if (selectedHeroSlot > -1)
						{
							currentHero = (int) DB.activeParty[selectedHeroSlot];
						}
						
						//ok, find where new item went and swap it!
						if (validDestination(hit.transform))
						{
							//if an inventory item and grabbing from inventory
							if (destinationInv != -1 && grabbedInv != -1)
							{
								//swap id
								DB.inventory[grabbedInv].id = DB.inventory[destinationInv].id;
								// All three fields swap between the two slots. Dragging from slot
								// 2 onto slot 5, which holds B, puts B in slot 2 and the dragged
								// item in slot 5; onto an empty slot it simply moves.
								DB.inventory[grabbedInv].rank = DB.inventory[destinationInv].rank;
								DB.inventory[grabbedInv].returnPrice = DB.inventory[destinationInv].returnPrice;
								DB.inventory[destinationInv].id = grabbedItemID;
								DB.inventory[destinationInv].rank = grabbedItemRank;
								DB.inventory[destinationInv].returnPrice = grabbedItemReturnPrice;
								itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
								itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
								PlaySound(2);
								selectedBagSlot = destinationInv;
								
							}
								
							//if a gear slot and grabbing from inventory
							else if (destinationGear != -1 && grabbedInv != -1)
							{
								// The item already in the gear slot goes back into the inventory
								// slot the dragged item came from, and the dragged item is
								// equipped with its return price.
								DB.inventory[grabbedInv].id = DB.heroes.heroes[currentHero].equipment[destinationGear].id;
								DB.inventory[grabbedInv].rank = DB.heroes.heroes[currentHero].equipment[destinationGear].rank;
								DB.inventory[grabbedInv].returnPrice = DB.heroes.heroes[currentHero].equipment[destinationGear].returnPrice;
								DB.heroes.heroes[currentHero].equipment[destinationGear].id = grabbedItemID;
								DB.heroes.heroes[currentHero].equipment[destinationGear].rank = grabbedItemRank;
								DB.heroes.heroes[currentHero].equipment[destinationGear].returnPrice =  grabbedItemReturnPrice;
								itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
								itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
								// conArrows are all switched off, and portraitGreyout too for
								// indices it has.
								for (int i = 0; i < conArrows.Length; i++)
								{
									conArrows[i].enabled = false;
									if (i < portraitGreyout.Length)
									{
										portraitGreyout[i].enabled = false;
									}
								}
								PlaySound(1);
								// Only a weapon slot change redraws the hero's weapon sprite.
								if (destinationGear == (int)ItemSlot.weapon)
								{
									updateSpriteWeapon(currentHero);
								}
								selectedGearSlot = destinationGear;
								updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]),false);
							}
								
							//if a gear item dragging from gear to inventory
							else if (grabbedGear != -1 && destinationInv != -1)
							{
								// Unequipping swaps with the target inventory slot, so an item
								// already there goes onto the hero in the same gear slot.
								DB.heroes.heroes[currentHero].equipment[grabbedGear].id = DB.inventory[destinationInv].id;
								DB.heroes.heroes[currentHero].equipment[grabbedGear].rank = DB.inventory[destinationInv].rank;
								DB.heroes.heroes[currentHero].equipment[grabbedGear].returnPrice = DB.inventory[destinationInv].returnPrice;
								DB.inventory[destinationInv].id = grabbedItemID;
								DB.inventory[destinationInv].rank = grabbedItemRank;
								DB.inventory[destinationInv].returnPrice = grabbedItemReturnPrice;
								itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
								itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
								PlaySound(1);
								if (grabbedGear == (int)ItemSlot.weapon)
								{
									updateSpriteWeapon(currentHero);
								}
								selectedBagSlot = destinationInv;
								updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]),false);
								grabbedGear = -1;
								// grabbedGear is cleared here, and the description shows the
								// dropped item with return price -1.
								updateDescription((int) grabbedItemID,grabbedItemRank,-1);
							}
								
							//if from gear to gear
							else if (grabbedGear != -1 && destinationGear != -1)
							{
								// Gear-to-gear swaps the two slots on the same hero, return prices
								// included.
								DB.heroes.heroes[currentHero].equipment[grabbedGear].id = DB.heroes.heroes[currentHero].equipment[destinationGear].id;
								DB.heroes.heroes[currentHero].equipment[grabbedGear].rank = DB.heroes.heroes[currentHero].equipment[destinationGear].rank;
								DB.heroes.heroes[currentHero].equipment[grabbedGear].returnPrice = DB.heroes.heroes[currentHero].equipment[destinationGear].returnPrice;
								DB.heroes.heroes[currentHero].equipment[destinationGear].id = grabbedItemID;
								DB.heroes.heroes[currentHero].equipment[destinationGear].rank = grabbedItemRank;
								DB.heroes.heroes[currentHero].equipment[destinationGear].returnPrice = grabbedItemReturnPrice;
								selectedGearSlot = destinationGear;
								itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
								itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
								PlaySound(1);
							}

							//if from merchant to inventory
							else if (grabbedShop != -1 && destinationInv != -1)
							{
                                //special case:  legendary!
                                if (grabbedItemID == itemID.legendaryBox)
                                {
                                    // Buying the legendary box plays the effect at the target
                                    // inventory icon and puts a generated item in the slot instead
                                    // of the box.
                                    PlaySound(3);
                                    PlaySound(4);
                                    upgradeParticleTran.position = inventoryIcons[destinationInv].transform.position + new Vector3(0, 0, -1);
                                    upgradeParticle.Play();

                                    //generate a legendary item
                                    itemID legendaryID = itemID.empty;
                                    // Generation is retried until it yields a non-empty id.
                                    while (legendaryID == itemID.empty)
                                    {
                                        legendaryID = DB.generateLegendaryItem();
                                    }

                                    //add it to inventory
                                    DB.inventory[destinationInv].id = legendaryID;
									// The legendary item starts at rank 0 with return price -1, so
									// it carries no refund price, and all three currencies are
									// charged.
									DB.inventory[destinationInv].rank = 0;
									DB.inventory[destinationInv].returnPrice = -1;
									
									//charge corresponding currencies
									DB.gold -= DB.items.legendaryGoldPrice;
									DB.crystals -= DB.items.legendaryCrystalPrice;
									DB.skillPoints -= DB.items.legendarySkillPrice;

									//update UI
									updateDescription((int)legendaryID, 0, -1);
									priceDisplay.show = false;
									legendaryPriceDisplay.show = false;
                                }

                                //else, normal buy
                                else
                                {
                                    // A merchant item carrying a return price is one this player
                                    // sold. It costs that price, and the inventory copy gets
                                    // return price -1. Otherwise the item costs calculatePrice,
                                    // which is stored as its return price. An item bought for 60
                                    // then sells back for 60.
                                    int buyPrice = calculatePrice((int)grabbedItemID, grabbedItemRank, false);
                                    if (grabbedItemReturnPrice > -1)
                                    {
                                        buyPrice = grabbedItemReturnPrice;
                                        DB.inventory[destinationInv].returnPrice = -1;
                                    }
                                    else
                                    {
                                        DB.inventory[destinationInv].returnPrice = buyPrice;
                                    }

                                    DB.inventory[destinationInv].id = grabbedItemID;
                                    DB.inventory[destinationInv].rank = grabbedItemRank;
                                    DB.gold -= buyPrice;
                                    PlaySound(3);
                                }

                                itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
								itemSelectGlow.position = hit.transform.position + new Vector3(0, 0, -0.3f);
							}	
						}
						
						//not a legit destination, just reset to the original place
						else
						{
							// A drop on an icon that is not a valid target puts the item back in
							// its source slot with all three fields and moves the glow there.
							PlaySound(2);
							if (grabbedInv != -1)
							{
								DB.inventory[grabbedInv].id = grabbedItemID;
								DB.inventory[grabbedInv].rank = grabbedItemRank;
								DB.inventory[grabbedInv].returnPrice = grabbedItemReturnPrice;
								itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
								itemSelectGlow.position = inventoryIcons[grabbedInv].transform.position + new Vector3(0, 0, -0.3f);
								selectedBagSlot = grabbedInv;
							}
							else if (grabbedGear != -1)
							{
								// Uses the currentHero worked out above.
								DB.heroes.heroes[currentHero].equipment[grabbedGear].id = grabbedItemID;
								DB.heroes.heroes[currentHero].equipment[grabbedGear].rank = grabbedItemRank;
								DB.heroes.heroes[currentHero].equipment[grabbedGear].returnPrice = grabbedItemReturnPrice;
								itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
								itemSelectGlow.position = gearIcons[grabbedGear].transform.position + new Vector3(0, 0, -0.3f);
								selectedGearSlot = grabbedGear;
							}
							else if (grabbedShop != -1)
							{
								DB.merchant[grabbedShop].id = grabbedItemID;
								DB.merchant[grabbedShop].rank = grabbedItemRank;
								DB.merchant[grabbedShop].returnPrice = grabbedItemReturnPrice;
								itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
								itemSelectGlow.position = merchantIcons[grabbedShop].transform.position + new Vector3(0, 0, -0.3f);
							}
						}
					}
					
					//reset to the original place
					else
					{
						// A drop on nothing also puts the item back. The gear case looks up the
						// hero here, since currentHero is only computed in the icon-hit branch.
						selectedGearSlot = -1;
						selectedBagSlot = -1;
						PlaySound(2);
						if (grabbedInv != -1)
						{
							DB.inventory[grabbedInv].id = grabbedItemID;
							DB.inventory[grabbedInv].rank = grabbedItemRank;
							DB.inventory[grabbedInv].returnPrice = grabbedItemReturnPrice;
							itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
							itemSelectGlow.position = inventoryIcons[grabbedInv].transform.position + new Vector3(0, 0, -0.3f);
							selectedBagSlot = grabbedInv;
						}
						else if (grabbedGear != -1)
						{
							int currentHero = (int) DB.activeParty[selectedHeroSlot];
							DB.heroes.heroes[currentHero].equipment[grabbedGear].id = grabbedItemID;
							DB.heroes.heroes[currentHero].equipment[grabbedGear].rank = grabbedItemRank;
							DB.heroes.heroes[currentHero].equipment[grabbedGear].returnPrice = grabbedItemReturnPrice;
							itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
							itemSelectGlow.position = gearIcons[grabbedGear].transform.position + new Vector3(0, 0, -0.3f);
							selectedGearSlot = grabbedGear;
						}
						else if (grabbedShop != -1)
						{
							DB.merchant[grabbedShop].id = grabbedItemID;
							DB.merchant[grabbedShop].rank = grabbedItemRank;
							DB.merchant[grabbedShop].returnPrice = grabbedItemReturnPrice;
							itemSelectGlow.localScale = new Vector3(1.4f, 1.4f, 1.4f);
							itemSelectGlow.position = merchantIcons[grabbedShop].transform.position + new Vector3(0, 0, -0.3f);
						}
					}
					
					//finish dropping item
					dragMode = false;
					// Every drop ends the same way: drag mode and grabbed indices are cleared,
					// chaser lights 1 to 4 and arrows 0 to 3 are hidden, and the dragged icon is
					// parked at x = -100.
					grabbedGear = -1;
					grabbedInv = -1;
					grabbedShop = -1;
					for (int i = 1; i < 5; i++)
					{
						chaserLightsRend[i].enabled = false;
					}
					for (int i = 0; i < 4; i++)
					{
						arrowRends[i].enabled = false;
					}
					draggedIcon.position = new Vector3(-100, 0, 0);
					// Inventory is always refreshed. Gear is refreshed only on equip and enchant,
					// and the merchant only in the shop, where both merchant arrows are also
					// hidden.
					updateInventory();
					if (menuState == "equip" || menuState == "enchant")
					{
						updateGear();
					}
					if (menuState == "shop")
					{
						updateMerchant();
						merchantArrows[0].enabled = false;
						merchantArrows[1].enabled = false;
					}
				}
				// Any release reaching this branch, tap or drop, returns the stat window to idle.
				draggingStats = -1;

			}
		}
		
		//close keyboard done
		if (keyboard != null && keyboard.done == true)
		{
			// Once the on-screen keyboard reports done, cancelling or leaving the text empty
			// disconnects, frees the multiplayer button and shows its offline sprite again.
			if (keyboard.wasCanceled == true || keyboard.text == string.Empty)
			{
				UISliders[26].show = false;
				DB.multiplayer = false;
				PhotonNetwork.Disconnect();
				multiButtonOff = false;
				multiButton.sprite = multiButtons[0];
			}
			else
			{
				DB.roomName = keyboard.text;
				noticeText.text = "Joining Room...";
				// Any other text names a hidden room for at most four players, joined or created
				// in the current lobby.
				RoomOptions customRoomOptions = new RoomOptions() {IsVisible = false, MaxPlayers = 4};
				PhotonNetwork.JoinOrCreateRoom(DB.roomName, customRoomOptions, PhotonNetwork.lobby);
			}
			// Dropping the keyboard reference makes this block run only once per keyboard.
			keyboard = null;
		}
	}
}
