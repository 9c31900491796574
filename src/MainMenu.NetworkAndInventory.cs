/*
 * Drives the main menu's Photon session flow and its party, gear, inventory and merchant displays.
 * The connection callbacks run in this order: connect, join or create a room, then either announce
 * the local party or fall back to offline play when the join fails or the connection drops. Two
 * RPCs let other clients lock party edits and start a quest together. The display methods read the
 * shared static DB (party, heroes, inventory, merchant, items) and the menu's selection state
 * (selectedHeroSlot, grabbed and destination slots), so selectHero sets that state first and then
 * refreshes each panel. previewDragStats briefly changes DB to preview a drag and then restores
 * it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class MainMenu : Photon.MonoBehaviour
{
    /// <summary>
    /// Does nothing in offline mode. Online, mobile players get an on-screen keyboard to type a
    /// room name. Other platforms join or create the fixed test room directly.
    /// </summary>
    public virtual void OnConnectedToMaster()
    {
        if (!PhotonNetwork.offlineMode)
        {
            if (Application.platform == RuntimePlatform.Android || 
                Application.platform == RuntimePlatform.IPhonePlayer)
            {
                keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, false, false, "Enter Room Name");
                noticeText.text = "Select a Room Name";
            }
            else
            {
                noticeText.text = "Joining Room...";
                // The room is hidden, so it is not listed in the lobby and is reached by its name.
                // It holds at most 4 players, which matches the four party displays.
                RoomOptions newRoomOptions = new RoomOptions();
                newRoomOptions.IsVisible = false;
                newRoomOptions.MaxPlayers = 4;
                // The room name is stored in DB before the join request, so later code can read it
                // even while the join is still pending.
                DB.roomName = testRoomName;
                PhotonNetwork.JoinOrCreateRoom(testRoomName, newRoomOptions, PhotonNetwork.lobby);
            }
        }
    }

    /// <summary>
    /// Puts PUN into offline mode and creates a local room named "offline", so play can continue
    /// without a server. It then clears every multiplayer flag, restores the default multi button
    /// sprite and redraws only the local party in display slot 0. If OnJoinedRoom fires for this
    /// local room, its offlineMode guard keeps it from being treated as multiplayer.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("offline");
        multiButtonOff = false;
        joinedRoom = false;
        DB.multiplayer = false;
        UISliders[26].show = false;
        multiButton.sprite = multiButtons[0];

        // Slot 0 always shows the local player. The DB.activeParty entries are cast to int because
        // updatePortraits compares them against (int)heroID.empty.
        updatePortraits(0, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);
    }

    /// <summary>
    /// Runs only for real online rooms. It marks the session as multiplayer, tells the other
    /// clients about this player's party, and draws that party in local slot 0.
    /// </summary>
    public void OnJoinedRoom()
    {
        if (!PhotonNetwork.offlineMode)
        {
            joinedRoom = true;
            DB.multiplayer = true;

            // PhotonTargets.Others excludes this client, which is why slot 0 is drawn locally just
            // below. RPC arguments are matched by position, so this order must match the parameter
            // list of the sendPartyFrame receiver.
            photonView.RPC("sendPartyFrame", PhotonTargets.Others, 
                           (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, 
                           DB.level, PhotonNetwork.player.ID, ready, PhotonNetwork.isMasterClient);

            updatePortraits(0, (int)DB.activeParty[0], (int)DB.activeParty[1], (int)DB.activeParty[2], (int)DB.activeParty[3], DB.playerName, DB.level, PhotonNetwork.isMasterClient, ready);

            multiButton.sprite = multiButtons[1];
            multiButtonOff = false;
        }
    }

    /// <summary>
    /// Clears the multiplayer state and disconnects, then shows a timed error panel. The error text
    /// tells the player the room may be full or already in battle.
    /// </summary>
    public void OnPhotonJoinRoomFailed()
    {
        DB.multiplayer = false;
        PhotonNetwork.Disconnect();
        multiButton.sprite = multiButtons[0];
        multiButtonOff = false;
        joinedRoom = false;

        noticeText.text = "Join Failed";

        UISliders[26].show = false;
        PlaySound(6);
        // showError is set to 3 and works as a display timer for the error panel. Its countdown is
        // handled elsewhere.
        showError = 3f;
        errorText.text = "- Join Failed -\nRoom is full or currently in battle.";
    }

    /// <summary>
    /// Sent by another client to stop or allow party edits. The flag only takes effect where
    /// partyChangesLocked is read.
    /// </summary>
    [PunRPC]
    void lockPartyChanges(bool whichState)
    {
        partyChangesLocked = whichState;
    }

    /// <summary>
    /// Received by every client to start a quest together. It copies the quest settings into the
    /// static DB so they survive the change to the "main" scene.
    /// </summary>
    [PunRPC]
    void StartQuest(int whichZone, int whichQuest, int monsterLevel, bool isBoss, int pullCount, bool isArena)
    {
        DB.activeZone = whichZone;
        DB.activeQuest = whichQuest;
        DB.pullCount = pullCount;
        DB.monsterLevel = monsterLevel;
        DB.bossQuest = isBoss;
        DB.arenaMode = isArena;

        fightLogoEffect.Play(new Vector3(0, 0, 0), null, 1f);
        PlaySound(7);
        music.Stop();

        // The fade timer (1.5) is shorter than the load timer (2.6), so the fade starts first and
        // the scene load comes about 1.1 seconds later. menuMode -1 takes the menu out of its
        // normal modes while this runs.
        timedFade = 1.5f;
        menuMode = -1;
        levelToLoad = "main";
        levelLoadTimer = 2.6f;
    }

    /// <summary>
    /// Shows the stats a hero would have if the current drag were dropped. It writes the swap into
    /// DB, computes stats from it, and then puts every value back, so DB ends up exactly as it
    /// started. Nothing happens unless a hero is selected and one of the two drag pairs is set. If
    /// neither pair is set, the method has no effect.
    /// </summary>
    void previewDragStats()
    {
        if (selectedHeroSlot > -1)
        {
            int whichHero = (int)DB.activeParty[selectedHeroSlot];

            // Inventory item dragged onto a gear slot. For example, with grabbedInv 5 and
            // destinationGear 2, inventory[5] takes the hero's current gear item, gear slot 2
            // takes the grabbed item, and stats are computed from that.
            if (destinationGear != -1 && grabbedInv != -1)
            {
                //Save current selections
                itemID invItemID = DB.inventory[grabbedInv].id;
                int invItemRank = DB.inventory[grabbedInv].rank;
                itemID gearItemID = DB.heroes.heroes[whichHero].equipment[destinationGear].id;
                int gearItemRank = DB.heroes.heroes[whichHero].equipment[destinationGear].rank;
                //Move items
                DB.inventory[grabbedInv].id = DB.heroes.heroes[whichHero].equipment[destinationGear].id;
                DB.inventory[grabbedInv].rank = DB.heroes.heroes[whichHero].equipment[destinationGear].rank;
                // The gear slot receives grabbedItemID and grabbedItemRank rather than the
                // inventory slot's own values. The inventory slot's values were saved above, so
                // they can still be restored.
                DB.heroes.heroes[whichHero].equipment[destinationGear].id = grabbedItemID;
                DB.heroes.heroes[whichHero].equipment[destinationGear].rank = grabbedItemRank;
                // compileStats reads the temporarily changed DB, so this call must come before the
                // restore. The true argument is what sets this call apart from the normal
                // refreshes in selectHero, which pass false.
                updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]), true);
                //Restore original values
                DB.heroes.heroes[whichHero].equipment[destinationGear].id = gearItemID;
                DB.heroes.heroes[whichHero].equipment[destinationGear].rank = gearItemRank;
                DB.inventory[grabbedInv].id = invItemID;
                DB.inventory[grabbedInv].rank = invItemRank;
            } 
            else if (grabbedGear != -1 && destinationInv != -1)
            {
                //Save current selections
                itemID invItemID = DB.inventory[destinationInv].id;
                int invItemRank = DB.inventory[destinationInv].rank;
                itemID gearItemID = DB.heroes.heroes[whichHero].equipment[grabbedGear].id;
                int gearItemRank = DB.heroes.heroes[whichHero].equipment[grabbedGear].rank;
                //Move items
                DB.heroes.heroes[whichHero].equipment[grabbedGear].id = DB.inventory[destinationInv].id;
                DB.heroes.heroes[whichHero].equipment[grabbedGear].rank = DB.inventory[destinationInv].rank;
                DB.inventory[destinationInv].id = grabbedItemID;
                DB.inventory[destinationInv].rank = grabbedItemRank;
                updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]), true);
                //Restore original values
                DB.heroes.heroes[whichHero].equipment[grabbedGear].id = gearItemID;
                DB.heroes.heroes[whichHero].equipment[grabbedGear].rank = gearItemRank;
                DB.inventory[destinationInv].id = invItemID;
                DB.inventory[destinationInv].rank = invItemRank;
            }
        }
    }

    /// <summary>
    /// Fills one of the four party displays with up to four hero portraits, the player's name and
    /// level, and a ready mark. whichSlot picks the display, and every portrait index must be valid
    /// for the portraits array unless it is heroID.empty.
    /// </summary>
    void updatePortraits(int whichSlot, int portrait1, int portrait2, int portrait3, int portrait4, string playerName, int level, bool areWeMaster, bool readyState)
    {
        // heroID.empty marks an empty party slot. That portrait is hidden instead of indexing the
        // portraits array.
        if (portrait1 != (int)heroID.empty)
        {
            partyDisplays[whichSlot].portraits[0].enabled = true;
            partyDisplays[whichSlot].portraits[0].sprite = portraits[portrait1];
        }
        else
        {
            partyDisplays[whichSlot].portraits[0].enabled = false;
        }

        if (portrait2 != (int)heroID.empty)
        {
            partyDisplays[whichSlot].portraits[1].enabled = true;
            partyDisplays[whichSlot].portraits[1].sprite = portraits[portrait2];
        }
        else
        {
            partyDisplays[whichSlot].portraits[1].enabled = false;
        }

        if (portrait3 != (int)heroID.empty)
        {
            partyDisplays[whichSlot].portraits[2].enabled = true;
            partyDisplays[whichSlot].portraits[2].sprite = portraits[portrait3];
        }
        else
        {
            partyDisplays[whichSlot].portraits[2].enabled = false;
        }

        if (portrait4 != (int)heroID.empty)
        {
            partyDisplays[whichSlot].portraits[3].enabled = true;
            partyDisplays[whichSlot].portraits[3].sprite = portraits[portrait4];
        }
        else
        {
            partyDisplays[whichSlot].portraits[3].enabled = false;
        }

        partyDisplays[whichSlot].playerName.text = playerName;
        // A level of 7, for example, shows as "Lv. 7".
        partyDisplays[whichSlot].playerLevel.text = "Lv. " + level.ToString();

        // The master client always gets readySprites[0], whatever its readyState. Other players
        // get readySprites[1] when ready and readySprites[2] when not.
        if(areWeMaster)
        {
            partyDisplays[whichSlot].readyMark.sprite = readySprites[0];
        }
        else if(readyState)
        {
            partyDisplays[whichSlot].readyMark.sprite = readySprites[1];
        }
        else
        {
            partyDisplays[whichSlot].readyMark.sprite = readySprites[2];
        }
    }

    /// <summary>
    /// Volume is the product of the master and SFX volumes, scaled by 0.85. With a master volume of
    /// 1 and an SFX volume of 0.5, the clip plays at 0.425.
    /// </summary>
    void PlaySound(int whichClip)
    {
        theSpeaker.PlayOneShot(audioClips[whichClip], DB.masterVolume * DB.SFXVolume * 0.85f);
    }

    /// <summary>
    /// Handles a click on a party slot. Passing -1 clears the selection. The "partySelect" state
    /// only moves the highlight and updates the hero description. Other states also show the hero's
    /// sprite and refresh gear, inventory, merchant, stats and skills. Clicking the slot that is
    /// already selected does nothing in either state.
    /// </summary>
    void selectHero(int whichSlot)
    {
        // Clearing the selection hides the chaser lights and empties the stats panel. It happens
        // whatever the current menuState is.
        if(whichSlot == -1)
        {
            selectedHeroSlot = -1;
            chaserLightsRend[0].enabled = false;
            updateStats(null,false);
        }
        else if (menuState == "partySelect")
        {
            // On the party screen, an empty slot can still be selected. In that case the
            // highlighted hero's description is kept.
            if (selectedHeroSlot != whichSlot)
            {
                PlaySound(0);

                selectedHeroSlot = whichSlot;
                chaserLightsRend[0].enabled = true;
                chaserLights.localScale = new Vector3(0.31f, 0.31f, 0.31f);
                chaserLights.position = heroSlotPositions[whichSlot].position + new Vector3(0, 0, -.2f);

                updateDescription((int)itemID.empty, 0, -1);

                if (DB.activeParty[whichSlot] != heroID.empty)
                {
                    int whichHero = (int)DB.activeParty[whichSlot];
                    updateHeroDescription(whichHero);
                    // Hero panels sit 2.3 units apart on the slider, so hero index 3 sets the snap
                    // target to x = -6.9. The slider's y and z stay as they are.
                    partySliderSnapPosition = new Vector3(-2.3f * whichHero, partySlider.localPosition.y, partySlider.localPosition.z);
                    highlightedHero = whichHero;
                }
                else
                {
                    updateHeroDescription(highlightedHero);
                }
            }
        }
        else
        {
            // Outside party select, empty slots cannot be selected, because every later step
            // indexes DB.heroes by the slot's hero.
            if (selectedHeroSlot != whichSlot && DB.activeParty[whichSlot] != heroID.empty)
            {
                int whichHero = (int)DB.activeParty[whichSlot];
                heroName.text = DB.heroes.heroes[whichHero].heroName;
                // Every hero sprite is moved to y = 20 first, and only the chosen hero is then
                // placed back. This way exactly one hero sprite is shown in its place.
                for (int i = 0; i < heroSprites.Length; i++)
                {
                    heroSprites[i].localPosition = new Vector3(heroSprites[i].localPosition.x, 20, heroSprites[i].localPosition.z);
                }
                // The y position scales with the sprite's size. A sprite with localScale.x of 2
                // ends up at y = 1.8.
                heroSprites[whichHero].localPosition = new Vector3(heroSprites[whichHero].localPosition.x, 0.9f * heroSprites[whichHero].localScale.x, heroSprites[whichHero].localPosition.z);
                updateSpriteWeapon(whichHero);

                PlaySound(0);

                // selectedHeroSlot is set before the refresh calls below, because updateGear,
                // updateInventory, updateMerchant and the stats call all read it to find the hero.
                selectedHeroSlot = whichSlot;
                chaserLightsRend[0].enabled = true;
                chaserLights.localScale = new Vector3(0.31f, 0.31f, 0.31f);
                chaserLights.position = heroSlotPositions[whichSlot].position + new Vector3(0, 0, -.2f);

                updateGear();

                if (selectedGearSlot > -1)
                {
                    updateDescription((int)DB.heroes.heroes[whichHero].equipment[selectedGearSlot].id, DB.heroes.heroes[whichHero].equipment[selectedGearSlot].rank, -1);
                }

                // In stat, talent or enchant views, an item selection from the previous hero would
                // no longer apply. The item glow is moved to x = -100 and the item and skill
                // selections are reset.
                if (statWasSelected || menuState == "talents" || menuState == "enchant")
                {
                    itemSelectGlow.position = new Vector3(-100, 0, 0);
                    updateDescription((int)itemID.empty, 0, -1);
                    selectedActive = -1;
                    selectedPassive = -1;
                }

                updateInventory();
                updateMerchant();
                updateStats(DB.compileStats(DB.activeParty[selectedHeroSlot]),false);
                updateActiveSkills();
                updatePassiveSkills();
            }
        }
    }

    /// <summary>
    /// Copies the hero's equipped weapon onto the sprite parts listed in the hero's SpriteGroup.
    /// weaponSprites and handleSprites hold indices into spriteGroup.sprites, not sprites
    /// themselves.
    /// </summary>
    void updateSpriteWeapon(int whichHero)
    {
        SpriteGroup spriteGroup = heroSprites[whichHero].GetComponent<SpriteGroup>();

        if (spriteGroup.weaponSprites.Length != 0)
        {
            int weaponID = (int)DB.heroes.heroes[whichHero].equipment[(int)ItemSlot.weapon].id;
            GameObject weaponObject = null;
            SpriteRenderer weaponRenderer = null;
            // The weapon prefab is loaded by name from Resources/Weapons and instantiated only to
            // read its SpriteRenderer's sprite. It is destroyed once that sprite has been copied.
            weaponObject = (GameObject)Instantiate(Resources.Load("Weapons/" + DB.items.items[weaponID].prefab));
            weaponRenderer = weaponObject.GetComponent<SpriteRenderer>();

            for (int i = 0; i < spriteGroup.weaponSprites.Length; i++)
            {
                spriteGroup.sprites[spriteGroup.weaponSprites[i]].sprite = weaponRenderer.sprite;
            }
            Destroy(weaponObject);
        }

        if (spriteGroup.handleSprites.Length != 0)
        {
            int weaponID = (int)DB.heroes.heroes[whichHero].equipment[(int)ItemSlot.weapon].id;

            // Handle parts use a prefab with the same name from Resources/Handles. Weapons without
            // a handle clear those parts to null, so a handle from an earlier weapon does not stay
            // on screen.
            if (DB.items.items[weaponID].hasHandle == true)
            {
                GameObject handleObject = null;
                SpriteRenderer handleRenderer = null;
                handleObject = (GameObject)Instantiate(Resources.Load("Handles/" + DB.items.items[weaponID].prefab));
                handleRenderer = handleObject.GetComponent<SpriteRenderer>();

                for (int i = 0; i < spriteGroup.handleSprites.Length; i++)
                {
                    spriteGroup.sprites[spriteGroup.handleSprites[i]].sprite = handleRenderer.sprite;
                }
                Destroy(handleObject);
            }
            else
            {
                for (int i = 0; i < spriteGroup.handleSprites.Length; i++)
                {
                    spriteGroup.sprites[spriteGroup.handleSprites[i]].sprite = null;
                }
            }
        }
    }

    /// <summary>
    /// Redraws every inventory slot. Each slot gets an icon, a red overlay when the selected hero
    /// cannot use the item, and a border whose color shows the item's rank tier. Empty slots hide
    /// all three.
    /// </summary>
    void updateInventory()
    {
        for (int i = 0; i < inventoryIcons.Length; i++)
        {
            if (DB.inventory[i].id == itemID.empty)
            {
                inventoryIcons[i].enabled = false;
                inventoryIconsRed[i].enabled = false;
                inventoryBorders[i].enabled = false;
            }
            else
            {
              //SPRITE SWAP
                inventoryIcons[i].enabled = true;
                string iconName = DB.items.items[(int)DB.inventory[i].id].icon;
                // An item with no icon name falls back to the "sword1" icon.
                if (iconName == "")
                {
                    iconName = "sword1";
                }
                // inventorySpriteNames caches the icon name already shown in each slot, so
                // Resources.Load runs only when the icon actually changes.
                if (inventorySpriteNames[i] != iconName)
                {
                    inventoryIcons[i].sprite = Resources.Load<Sprite>(("ItemIcons/" + iconName));
                    inventorySpriteNames[i] = iconName;
                }

                bool isEquippable = false;

                // With no hero selected, every item counts as usable and no overlay is shown. With
                // a hero selected, the item's type is checked against that hero's itemPermissions.
                if (selectedHeroSlot > -1)
                {
                    int whichHero = (int)DB.activeParty[selectedHeroSlot];

                    // When no gear is being dragged, a type allowed in any of the four equipment
                    // slots is usable. When a gear slot is being dragged, only the types allowed
                    // in that slot count, so the overlay marks items that cannot be swapped into
                    // it.
                    if (grabbedGear == -1)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            for (int k = 0; k < DB.heroes.heroes[whichHero].itemPermissions[j].itemTypes.Length; k++)
                            {
                                if (DB.heroes.heroes[whichHero].itemPermissions[j].itemTypes[k] == DB.items.items[(int)DB.inventory[i].id].itemType)
                                {
                                    isEquippable = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < DB.heroes.heroes[whichHero].itemPermissions[grabbedGear].itemTypes.Length; j++)
                        {
                            if (DB.heroes.heroes[whichHero].itemPermissions[grabbedGear].itemTypes[j] == DB.items.items[(int)DB.inventory[i].id].itemType)
                            {
                                isEquippable = true;
                            }
                        }
                    }
                }
                else
                {
                    isEquippable = true;
                }

                // Rank 0 shows no border. Non-trinkets move up one tier per rank: ranks 1, 2, 3
                // and 4 are tiers 1 to 4, and rank 5 or more is tier 5. Trinkets need two ranks
                // per tier: 1–2, 3–4, 5–6, 7–8, then 9 or more. A trinket of rank 6 therefore gets
                // the same color as a non-trinket of rank 3.
                if (DB.inventory[i].rank == 0)
                {
                    inventoryBorders[i].enabled = false;
                }
                else if ((DB.inventory[i].rank == 1 && DB.items.items[(int)DB.inventory[i].id].itemType != ItemType.trinket) ||
                          (DB.inventory[i].rank >= 1 && DB.inventory[i].rank <= 2 && DB.items.items[(int)DB.inventory[i].id].itemType == ItemType.trinket))
                {
                    inventoryBorders[i].enabled = true;
                    inventoryBorders[i].color = new Color(32 / 255f, 183 / 255f, 28 / 255f);
                }
                else if ((DB.inventory[i].rank == 2 && DB.items.items[(int)DB.inventory[i].id].itemType != ItemType.trinket) ||
                          (DB.inventory[i].rank >= 3 && DB.inventory[i].rank <= 4 && DB.items.items[(int)DB.inventory[i].id].itemType == ItemType.trinket))
                {
                    inventoryBorders[i].enabled = true;
                    inventoryBorders[i].color = new Color(0, 151 / 255f, 226 / 255f);
                }
                else if ((DB.inventory[i].rank == 3 && DB.items.items[(int)DB.inventory[i].id].itemType != ItemType.trinket) ||
                          (DB.inventory[i].rank >= 5 && DB.inventory[i].rank <= 6 && DB.items.items[(int)DB.inventory[i].id].itemType == ItemType.trinket))
                {
                    inventoryBorders[i].enabled = true;
                    inventoryBorders[i].color = new Color(151 / 255f, 59 / 255f, 233 / 255f);
                }
                else if ((DB.inventory[i].rank == 4 && DB.items.items[(int)DB.inventory[i].id].itemType != ItemType.trinket) ||
                          (DB.inventory[i].rank >= 7 && DB.inventory[i].rank <= 8 && DB.items.items[(int)DB.inventory[i].id].itemType == ItemType.trinket))
                {
                    inventoryBorders[i].enabled = true;
                    inventoryBorders[i].color = new Color(190 / 255f, 122 / 255f, 0, 255 / 255f);
                }
                else if ((DB.inventory[i].rank >= 5 && DB.items.items[(int)DB.inventory[i].id].itemType != ItemType.trinket) ||
                          (DB.inventory[i].rank >= 9 && DB.items.items[(int)DB.inventory[i].id].itemType == ItemType.trinket))
                {
                    inventoryBorders[i].enabled = true;
                    inventoryBorders[i].color = new Color(226 / 255f, 14 / 255f, 14 / 255f);
                }

                if (isEquippable)
                {
                    inventoryIconsRed[i].enabled = false;
                }
                else
                {
                    inventoryIconsRed[i].enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Redraws the selected hero's four equipment slots with the same icon fallback, icon cache and
    /// rank-tier borders as the inventory. There is no usability overlay here. With no hero
    /// selected it returns without changing anything, so the gear icons keep whatever they showed
    /// before.
    /// </summary>
    void updateGear()
    {
        if (selectedHeroSlot > -1)
        {
            int whichHero = (int)DB.activeParty[selectedHeroSlot];

            for (int i = 0; i < 4; i++)
            {
                if (DB.heroes.heroes[whichHero].equipment[i].id == itemID.empty)
                {
                    gearIcons[i].enabled = false;
                    gearBorders[i].enabled = false;
                }
                else
                {
                    gearIcons[i].enabled = true;

                    //SPRITE SWAP
                    string iconName = DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].icon;
                    if (iconName == "")
                    {
                        iconName = "sword1";
                    }
                    // gearSpriteNames caches the shown icon for each gear slot, the same way
                    // inventorySpriteNames does for the inventory.
                    if (gearSpriteNames[i] != iconName)
                    {
                        gearIcons[i].sprite = Resources.Load<Sprite>(("ItemIcons/" + iconName));
                        gearSpriteNames[i] = iconName;
                    }

                    if (DB.heroes.heroes[whichHero].equipment[i].rank == 0)
                    {
                        gearBorders[i].enabled = false;
                    }
                    else if ((DB.heroes.heroes[whichHero].equipment[i].rank == 1 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType != ItemType.trinket) ||
                              (DB.heroes.heroes[whichHero].equipment[i].rank >= 1 && DB.heroes.heroes[whichHero].equipment[i].rank <= 2 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType == ItemType.trinket))
                    {
                        gearBorders[i].enabled = true;
                        gearBorders[i].color = new Color(32 / 255f, 183 / 255f, 28 / 255f);
                    }
                    else if ((DB.heroes.heroes[whichHero].equipment[i].rank == 2 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType != ItemType.trinket) ||
                              (DB.heroes.heroes[whichHero].equipment[i].rank >= 3 && DB.heroes.heroes[whichHero].equipment[i].rank <= 4 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType == ItemType.trinket))
                    {
                        gearBorders[i].enabled = true;
                        gearBorders[i].color = new Color(0, 151 / 255f, 226 / 255f);
                    }
                    else if ((DB.heroes.heroes[whichHero].equipment[i].rank == 3 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType != ItemType.trinket) ||
                              (DB.heroes.heroes[whichHero].equipment[i].rank >= 5 && DB.heroes.heroes[whichHero].equipment[i].rank <= 6 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType == ItemType.trinket))
                    {
                        gearBorders[i].enabled = true;
                        gearBorders[i].color = new Color(151 / 255f, 59 / 255f, 233 / 255f);
                    }
                    else if ((DB.heroes.heroes[whichHero].equipment[i].rank == 4 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType != ItemType.trinket) ||
                              (DB.heroes.heroes[whichHero].equipment[i].rank >= 7 && DB.heroes.heroes[whichHero].equipment[i].rank <= 8 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType == ItemType.trinket))
                    {
                        gearBorders[i].enabled = true;
                        gearBorders[i].color = new Color(190 / 255f, 122 / 255f, 0, 255 / 255f);
                    }
                    else if ((DB.heroes.heroes[whichHero].equipment[i].rank >= 5 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType != ItemType.trinket) ||
                              (DB.heroes.heroes[whichHero].equipment[i].rank >= 9 && DB.items.items[(int)DB.heroes.heroes[whichHero].equipment[i].id].itemType == ItemType.trinket))
                    {
                        gearBorders[i].enabled = true;
                        gearBorders[i].color = new Color(226 / 255f, 14 / 255f, 14 / 255f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Redraws the merchant slots with the same icon fallback and cache as the inventory. It
    /// differs in two ways: usability is always checked against all four of the hero's permission
    /// slots, and cache items get special treatment.
    /// </summary>
    void updateMerchant()
    {
        for (int i = 0; i < merchantIcons.Length; i++)
        {
            if (DB.merchant[i].id == itemID.empty)
            {
                merchantIcons[i].enabled = false;
                merchantIconsRed[i].enabled = false;
                merchantBorders[i].enabled = false;
            }
            else
            {
                //SPRITE SWAP
                merchantIcons[i].enabled = true;
                string iconName = DB.items.items[(int)DB.merchant[i].id].icon;
                if (iconName == "")
                {
                    iconName = "sword1";
                }
                if (merchantSpriteNames[i] != iconName)
                {
                    merchantIcons[i].sprite = Resources.Load<Sprite>(("ItemIcons/" + iconName));
                    merchantSpriteNames[i] = iconName;
                }

                bool isEquippable = false;

                // There is no -1 check here, so this method expects selectedHeroSlot to be a valid
                // party slot when it is called, as it is from selectHero.
                int whichHero = (int)DB.activeParty[selectedHeroSlot];

                for (int j = 0; j < 4; j++)
                {
                    for (int k = 0; k < DB.heroes.heroes[whichHero].itemPermissions[j].itemTypes.Length; k++)
                    {
                        if (DB.heroes.heroes[whichHero].itemPermissions[j].itemTypes[k] == DB.items.items[(int)DB.merchant[i].id].itemType)
                        {
                            isEquippable = true;
                        }
                    }
                }

                // Cache items are never covered by the red overlay, whatever the hero's
                // permissions.
                if (isEquippable || DB.items.items[(int)DB.merchant[i].id].itemType == ItemType.cache)
                {
                    merchantIconsRed[i].enabled = false;
                }
                else
                {
                    merchantIconsRed[i].enabled = true;
                }

                // Cache items always get the top-tier color, whatever their rank. Other items
                // follow the rank tiers below. For non-trinkets, the top tier here matches rank 5
                // exactly, and no wider range of ranks.
                if (DB.items.items[(int)DB.merchant[i].id].itemType == ItemType.cache)
                {
                    merchantBorders[i].enabled = true;
                    merchantBorders[i].color = new Color(226 / 255f, 14 / 255f, 14 / 255f);
                }
                else if (DB.merchant[i].rank == 0)
                {
                    merchantBorders[i].enabled = false;
                }
                else if ((DB.merchant[i].rank == 1 && DB.items.items[(int)DB.merchant[i].id].itemType != ItemType.trinket) ||
                          (DB.merchant[i].rank >= 1 && DB.merchant[i].rank <= 2 && DB.items.items[(int)DB.merchant[i].id].itemType == ItemType.trinket))
                {
                    merchantBorders[i].enabled = true;
                    merchantBorders[i].color = new Color(32 / 255f, 183 / 255f, 28 / 255f);
                }
                else if ((DB.merchant[i].rank == 2 && DB.items.items[(int)DB.merchant[i].id].itemType != ItemType.trinket) ||
                          (DB.merchant[i].rank >= 3 && DB.merchant[i].rank <= 4 && DB.items.items[(int)DB.merchant[i].id].itemType == ItemType.trinket))
                {
                    merchantBorders[i].enabled = true;
                    merchantBorders[i].color = new Color(0, 151 / 255f, 226 / 255f);
                }
                else if ((DB.merchant[i].rank == 3 && DB.items.items[(int)DB.merchant[i].id].itemType != ItemType.trinket) ||
                          (DB.merchant[i].rank >= 5 && DB.merchant[i].rank <= 6 && DB.items.items[(int)DB.merchant[i].id].itemType == ItemType.trinket))
                {
                    merchantBorders[i].enabled = true;
                    merchantBorders[i].color = new Color(151 / 255f, 59 / 255f, 233 / 255f);
                }
                else if ((DB.merchant[i].rank == 4 && DB.items.items[(int)DB.merchant[i].id].itemType != ItemType.trinket) ||
                          (DB.merchant[i].rank >= 7 && DB.merchant[i].rank <= 8 && DB.items.items[(int)DB.merchant[i].id].itemType == ItemType.trinket))
                {
                    merchantBorders[i].enabled = true;
                    merchantBorders[i].color = new Color(190 / 255f, 122 / 255f, 0, 255 / 255f);
                }
                else if ((DB.merchant[i].rank == 5 && DB.items.items[(int)DB.merchant[i].id].itemType != ItemType.trinket) ||
                          (DB.merchant[i].rank >= 9 && DB.items.items[(int)DB.merchant[i].id].itemType == ItemType.trinket))
                {
                    merchantBorders[i].enabled = true;
                    merchantBorders[i].color = new Color(226 / 255f, 14 / 255f, 14 / 255f);
                }
            }
        }
    }
}
