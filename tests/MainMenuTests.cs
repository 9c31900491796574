/*
 * Drives the main menu through a player session, mostly from a slot-1 save with the tutorial
 * finished that Menu writes and then continues from the title, checking the Database and the
 * scene's objects after each tap, drag or wait. Saved compares the file on disk with what
 * generateSaveString gives now, M and Dialog take the first MainMenu and TutorialDialog in the
 * scene, and Shown reads one readout from a fresh "look". The last three tests call
 * generateQuests, generateItem and randomizeMerchant directly on a new Database, with fixed seeds
 * so the random picks repeat.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Main menu jobs 8-14 through the player, from a save the title scene loads, then the rules they rest on.</summary>
	public class MainMenuTests
	{
		/// <summary>Writes Slot1 (tutorial done) from a fresh DATABASE changed by setup, then continues it from the title.</summary>
		static Session Menu(Action<Database> setup = null, int seed = 1)
		{
			// A fresh folder means the title sees only the save written here.
			string folder = TestKit.NewFolder();
			// This first session only writes the file; tutorialProgress is set before setup runs,
			// so a test's setup can still override it.
			TestKit.Start(folder, seed).WriteSave(1, "Ada", db => { db.tutorialProgress = -1; setup?.Invoke(db); });
			// A second session with the same seed over the same folder loads the save as a real
			// start would.
			Session s = TestKit.Start(folder, seed);
			s.Do("wait 6", "tap SaveSlot1", "wait 3");
			// Continuing reaches mainmenu only because tutorialProgress is -1; a save with
			// progress 0 goes to tutorialCheck instead.
			Assert.Equal("mainmenu", Engine.ActiveScene);
			return s;
		}

		/// <summary>The save file as written, and as the DATABASE would write it now, past the time played.</summary>
		static (string, string) Saved(Database db)
		{
			string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "Slot1.txt"));
			// Skip(3) drops the three play-clock fields, which keep running between the write and
			// this check; for example "1|0|0.7|300|..." compares from "300" on.
			return (string.Join("|", file.Split('|').Skip(3)), string.Join("|", db.generateSaveString("Ada").Split('|').Skip(3)));
		}

		/// <summary>
		/// Takes the first MainMenu found, so it throws if the scene has none.
		/// </summary>
		static MainMenu M { get { return UnityEngine.Object.FindObjectsOfType<MainMenu>()[0]; } }
		static string Dialog { get { return UnityEngine.Object.FindObjectsOfType<TutorialDialog>()[0].descriptionBody.text; } }
		static string Shown(Session s, string name)
		{
			s.Do("look");
			// The look output indents each readout as two spaces, the name, a colon and a space,
			// hence the +4; "  goldReadout: 1234" gives "1234". Last throws if no such line was
			// printed.
			return s.Output.Last(l => l.StartsWith("  " + name + ": ")).Substring(name.Length + 4);
		}

		[Fact]
		public void ArrivingWritesTheSaveShowsCurrenciesAndPutsZoneQuestsOnPinsAndStocksTheMerchant()
		{
			Session s = Menu(db => { db.gold = 1234; db.crystals = 56; db.skillPoints = 7; });
			Database db = s.DB;

			// Written again at arrival: the title's clock had started, the written save had none.
			Assert.NotEqual("0", File.ReadAllText(Path.Combine(Application.persistentDataPath, "Slot1.txt")).Split('|')[2]);
			(string written, string now) = Saved(db);
			// The menu rewrote the file on arrival, so it matches the Database exactly apart from
			// the clock.
			Assert.Equal(now, written);
			// Distinct values in setup show that each readout reads its own currency.
			Assert.Equal(("1234", "56", "7"), (Shown(s, "goldReadout"), Shown(s, "crystalReadout"), Shown(s, "skillReadout")));
			Assert.Equal(4, db.zones.zones[0].generatedQuests.Length);
			for (int j = 0; j < 4; j++)
			{
				// Follows quest j to its map, the map to its pin index, and that index into the
				// menu's pin array.
				QuestPin pin = M.questPins[db.zones.zones[0].maps[db.zones.zones[0].generatedQuests[j].map].questPin];
				// Only the fourth quest, index 3, is the boss.
				Assert.Equal((0, j, j == 3), (pin.zone, pin.quest, pin.boss));
			}
			// The pins left over, 18 of them here, keep zone -1 and carry no quest.
			Assert.Equal(22 - 4, M.questPins.Count(p => p.zone == -1));
			// The first 14 merchant slots are random stock, so only a range can be checked.
			Assert.InRange(db.merchant.Take(14).Count(i => i.id != itemID.empty), 7, 9);
			// A fresh save owns no legendary, so slot 14 holds the box.
			Assert.Equal(itemID.legendaryBox, db.merchant[14].id);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ThanksAndTutorialDialogsAppearWhenTheSaveCallsForThemAndStepOnWithTaps()
		{
			// thanksForPlaying = 1 is what makes the menu open the thanks dialog on arrival.
			Session s = Menu(db => db.thanksForPlaying = 1);
			Database db = s.DB;
			Assert.Equal(db.tutorialStrings[34], Dialog);
			s.Do("tap Background", "wait 1");
			Assert.Equal(db.tutorialStrings[35], Dialog);
			// The two further taps close the dialog, and closing it sets the flag to -1.
			s.Do("tap Background", "tap Background", "wait 1");
			Assert.Equal(-1, db.thanksForPlaying);

			// Back from the tutorial battle: the party tutorial leads to party select.
			db.tutorialProgress = 100;
			// Reloading the scene in the same session makes the menu read the changed progress on
			// arrival.
			Engine.LoadScene("mainmenu");
			s.Do("wait 2");
			Assert.Equal(db.tutorialStrings[16], Dialog);
			s.Do("tap Background", "wait 1", "tap Background", "wait 1", "tap heroslot3", "wait 1");
			// Tapping the third hero slot moves progress from 100 to 104 and on to string 18.
			Assert.Equal((104, db.tutorialStrings[18]), (db.tutorialProgress, Dialog));

			db.tutorialProgress = 201;
			Engine.LoadScene("mainmenu");
			s.Do("wait 2", "tap Background", "wait 1");
			// From 201, one tap moves progress to 203.
			Assert.Equal((203, db.tutorialStrings[25]), (db.tutorialProgress, Dialog));
		}

		[Fact]
		public void HeroesAreBrowsedHiredAndPutIntoOrTakenOutOfTheParty()
		{
			Session s = Menu();
			Database db = s.DB;
			// heroslot2 opens the second party slot, and one CycleRight brings up Mint, hero index
			// 1.
			s.Do("tap heroslot2", "wait 1", "tap CycleRight", "wait 1");
			Assert.Equal(("Mint", db.heroes.heroes[1].description), (Shown(s, "descriptionTitle"), Shown(s, "descriptionBody")));
			s.Do("tap selectButton", "wait 1");
			// Select places Mint in the slot that was opened, beside Cedric.
			Assert.Equal(new[] { heroID.Cedric, heroID.Mint, heroID.empty, heroID.empty }, db.activeParty);

			s.Do("tap CycleRight", "wait 1", "tap hireButton", "wait 1");
			// The default save holds 300 gold, so hiring hero 2 costs 200 and leaves 100.
			Assert.Equal((100, true), (db.gold, db.heroes.heroes[2].unlocked));
			s.Do("tap CycleRight", "wait 1", "tap hireButton");
			Assert.Contains("hireButton is not on screen", s.Output);
			// Hero 3's price of 300 is more than the 100 left, so it shows in red and the hire
			// button is hidden.
			Assert.Equal(("300", new Color(1f, 0.2f, 0.2f)), (M.priceDisplayText.text, M.priceDisplayText.color));
			Assert.Equal((100, false), (db.gold, db.heroes.heroes[3].unlocked));

			// Two CycleLeft steps return to Mint, whom Remove takes out of the party again.
			s.Do("tap CycleLeft", "wait 1", "tap CycleLeft", "wait 1", "tap removeButton", "wait 1");
			Assert.Equal(new[] { heroID.Cedric, heroID.empty, heroID.empty, heroID.empty }, db.activeParty);
		}

		[Fact]
		public void ActiveSkillsUnlockAndTalentsAreLearnedAndUnlearnedWithSkillPoints()
		{
			Session s = Menu(db => db.skillPoints = 10);
			Database db = s.DB;
			HeroDB.hero cedric = db.heroes.heroes[0];
			s.Do("tap buttonSkill", "wait 1", "tap talentsbutton", "wait 1", "tap Active1", "wait 1", "tap learnactive", "wait 1");
			// Unlocking an active skill costs one skill point and adds one talent point to Cedric.
			Assert.Equal((9, 1), (db.skillPoints, cedric.talentPoints));
			// The blackout over the first active skill is switched off once it is unlocked.
			Assert.False(M.activeBlackout[0].enabled);
			s.Do("tap Active2", "wait 1", "tap learnactive", "wait 1");
			Assert.Equal((8, 2), (db.skillPoints, cedric.talentPoints));

			s.Do("tap Talent0", "wait 1", "tap learnPassive", "wait 1");
			// A talent costs two skill points: 8 becomes 6, and Cedric's talent points go from 2
			// to 3.
			Assert.Equal((6, 3, true), (db.skillPoints, cedric.talentPoints, cedric.talents[0].active));
			Assert.Equal("Talent Learned!", Shown(s, "descriptionTitle"));
			s.Do("tap Talent0", "wait 1", "tap unlearnPassive", "wait 1");
			// Unlearning returns both points but costs gold: the default 300 drops to 200.
			Assert.Equal((8, 2, false, 200), (db.skillPoints, cedric.talentPoints, cedric.talents[0].active, db.gold));
		}

		[Fact]
		public void GearDragShowsTheStatComparisonBeforeTheSwapAndRefusesWhatTheHeroCannotUse()
		{
			Session s = Menu();
			Database db = s.DB;
			itemInstance[] gear = db.heroes.heroes[0].equipment;
			s.Do("tap buttonSkill", "wait 1");
			// With sword 1 equipped, the first stat reads 11.
			Assert.Equal("11", M.statSlots[0].myText.text);

			// Sword 2 held over the weapon slot: the preview, nothing committed yet.
			s.Do("press Bag1", "move Gear0");
			// Sword 2 held over the weapon slot previews 14 with the under-glow lit, while the
			// gear itself is unchanged.
			Assert.Equal(("14", true), (M.statSlots[0].myText.text, M.statSlots[0].underGlowActive));
			Assert.Equal(itemID.sword1, gear[0].id);
			s.Do("release");
			// Release swaps: sword 2 goes into the slot and sword 1 into the bag slot sword 2 came
			// from.
			Assert.Equal((itemID.sword2, itemID.sword1), (gear[0].id, db.inventory[1].id));

			s.Do("drag Bag0 Gear0");
			// The item in Bag0 is refused as a weapon, and both slots keep their items.
			Assert.Equal((itemID.sword2, itemID.weaponPower), (gear[0].id, db.inventory[0].id));
			s.Do("drag Bag0 Gear2", "drag Gear0 Bag1");
			// The same item is taken in gear slot 2, and dragging sword 2 onto Bag1 swaps sword 1
			// back onto the hero.
			Assert.Equal((itemID.sword1, itemID.weaponPower, itemID.sword2, itemID.empty), (gear[0].id, gear[2].id, db.inventory[1].id, db.inventory[0].id));
		}

		[Fact]
		public void SentToTheBackgroundTheMenuSavesUnlessAnItemIsHeld()
		{
			Session s = Menu();
			s.DB.gold = 777;
			// Gold is changed in memory only, and the app is sent to the background while sword 2
			// is still held over a gear slot.
			s.Do("tap buttonSkill", "wait 1", "press Bag1", "move Gear1", "background 1");
			// The file still carries the 300 gold written at arrival, so nothing was saved.
			Assert.Equal("300", Saved(s.DB).Item1.Split('|')[0]);
			s.Do("release", "background 1");
			// After release, the next trip to the background writes the 777.
			Assert.Equal("777", Saved(s.DB).Item1.Split('|')[0]);
		}

		[Fact]
		public void MerchantBuysSellsUpgradesAndSellsTheLegendaryBoxAtItsPrices()
		{
			Session s = Menu(db => { db.gold = 1500; db.crystals = 12; db.skillPoints = 6; });
			Database db = s.DB;
			s.Do("tap buttonSkill", "wait 1", "tap shopbutton", "wait 1");
			itemID bought = db.merchant[0].id;
			s.Do("drag Merchant0 Bag2", "wait 1");
			Assert.Equal((bought, itemID.empty), (db.inventory[2].id, db.merchant[0].id));
			// The price paid equals the bought item's returnPrice.
			Assert.Equal(1500 - db.inventory[2].returnPrice, db.gold);
			s.Do("drag Bag2 merchantWindow", "drag Bag1 merchantWindow", "wait 1");
			// The refund is what was paid; sword 2 (tier 2) sells for a quarter of 100.
			Assert.Equal((1525, itemID.empty, itemID.empty), (db.gold, db.inventory[2].id, db.inventory[1].id));

			// The legendary box takes the gold price it shows.
			s.Do("press Merchant14", "move Bag3");
			int shown = int.Parse(Shown(s, "price"));
			s.Do("release", "wait 1");
			// Loot table 7's weapons are the legendaries that the box gives.
			Assert.Contains(db.inventory[3].id, db.items.lootTables[7].weapons);
			// Besides the gold shown, the box costs 10 crystals (12 to 2) and 5 skill points (6 to
			// 1).
			Assert.Equal((1525 - shown, 2, 1), (db.gold, db.crystals, db.skillPoints));

			// Upgrades: a trinket by its rank, other items by tier and rank.
			s.Do("tap enchantbutton", "wait 1", "tap Bag0", "wait 1");
			Assert.Equal("1", M.upgradePrice.text);
			s.Do("tap upgradeButton", "wait 1");
			// The item in Bag0 costs 1 crystal: crystals 2 become 1 and its rank 0 becomes 1.
			Assert.Equal((1, 1), (db.crystals, db.inventory[0].rank));
			s.Do("tap Gear0", "wait 1", "tap upgradeButton", "wait 1");
			// Sword 1 on the hero also costs 1, which spends the last crystal.
			Assert.Equal((0, 1), (db.crystals, db.heroes.heroes[0].equipment[0].rank));
			s.Do("tap Bag3", "wait 1", "tap upgradeButton", "wait 1");
			// The legendary costs 10 crystals, and with 0 left the upgrade is refused and its rank
			// stays 0.
			Assert.Equal(("10", "Not enough crystals"), (M.upgradePrice.text, Shown(s, "notEnoughCrystals")));
			Assert.Equal((0, 0), (db.crystals, db.inventory[3].rank));
		}

		[Fact]
		public void APinTappedTwiceStartsItsQuestAndTheMenuGoesThroughTransferToTheBattle()
		{
			Session s = Menu();
			Database db = s.DB;
			generatedQuest quest = db.zones.zones[0].generatedQuests[0];
			string pin = "Pin" + db.zones.zones[0].maps[quest.map].questPin;
			// A keyboard's L starts no quest outside the editor.
			s.Do("key l", "tap buttonBattle", "wait 1", "tap Pin" + db.zones.zones[0].maps[db.zones.zones[0].generatedQuests[3].map].questPin, "wait 1");
			// A single tap on the boss pin fills the plaque with the zone's boss name.
			Assert.Equal(("Boss", db.zones.zones[0].bossName), (Shown(s, "rewardPlaqueTop"), Shown(s, "rewardPlaque")));
			s.Do("tap " + pin, "wait 1");
			Assert.Equal("Level " + quest.level, Shown(s, "levelPlaque"));
			// One tap only selects a pin, and no zone is active yet.
			Assert.Equal(-1, db.activeZone);
			// A second tap on the selected pin starts its quest.
			s.Do("tap " + pin, "wait 3");

			// Starting sets zone and quest, takes the monster level from the quest, clears the
			// boss and arena flags and points the transfer scene at "main".
			Assert.Equal((0, 0, quest.level, false, false, "main"), (db.activeZone, db.activeQuest, db.monsterLevel, db.bossQuest, db.arenaMode, db.transferLevel));
			Assert.Contains("scene: transfer", s.Output);
			(string written, string now) = Saved(db);
			// The save is written before the menu leaves for the battle.
			Assert.Equal(now, written);
		}

		[Fact]
		public void AtLevelTwelveTheMapShowsTheArenaDialogAndTheArenaPinStartsAnArenaQuest()
		{
			Session s = Menu(db => db.level = 12);
			Database db = s.DB;
			s.Do("tap buttonBattle", "wait 2");
			// Reaching level 12 makes the map open the arena dialog at string 31.
			Assert.Equal(db.tutorialStrings[31], Dialog);
			s.Do("tap Background", "wait 1", "tap Background", "tap Background", "wait 1");
			Assert.Equal(-1, db.arenaTutorial);
			string pin = "Pin" + db.zones.zones[5].maps[db.zones.zones[5].generatedQuests[0].map].questPin;
			s.Do("tap " + pin, "wait 1");
			// A tap on the arena pin shows the best wave recorded, 0 in a fresh save.
			Assert.Equal(("Arena", "Record: Wave 0"), (Shown(s, "levelPlaque"), Shown(s, "rewardPlaque")));
			s.Do("tap " + pin, "wait 3");
			// The arena quest runs in zone 5 at monster level 15.
			Assert.Equal((5, true, 15), (db.activeZone, db.arenaMode, db.monsterLevel));
		}

		[Fact]
		public void LobbyConnectsJoinsTheTypedRoomShowsItsPlayersChecksReadinessAndFallsBackOffline()
		{
			Session s = Menu();
			Database db = s.DB;
			s.Do("tap buttonMulti", "wait 0.5", "type Den", "wait 0.5");
			// The typed name becomes the room name, and the session joins that room online.
			Assert.Equal(("Den", true, false), (db.roomName, PhotonNetwork.inRoom, PhotonNetwork.offlineMode));
			Assert.Equal("Connected: US East / Room: Den / Ping: 0ms", Shown(s, "noticeText"));

			// A second player joins and sends a party of three, not ready yet.
			PhotonPlayer other = PhotonServer.AddRemotePlayer();
			s.Do("wait 0.5");
			// The frame names the remote player "Bo" and carries their ID with the ready flag
			// false.
			M.photonView.RPC("sendPartyFrame", PhotonTargets.All, 1, 2, 3, 999, "Bo", 4, other.ID, false, false);
			// The second party display shows the remote player with the third ready sprite.
			Assert.Equal(("Bo", M.readySprites[2]), (M.partyDisplays[1].playerName.text, M.partyDisplays[1].readyMark.sprite));
			s.Do("wait 0.1", "tap buttonBattle", "wait 0.2");
			// Battle is refused while any player is not ready.
			Assert.Equal("Waiting for other players to be ready...", M.errorText.text);
			M.photonView.RPC("sendPartyFrame", PhotonTargets.All, 1, 2, 3, 999, "Bo", 4, other.ID, true, false);
			// Once Bo is ready, adding Mint makes Cedric and Mint plus Bo's three heroes five, one
			// over the limit of four.
			s.Do("tap heroslot2", "wait 1", "tap CycleRight", "wait 1", "tap selectButton", "wait 1", "tap backToMain", "wait 1", "tap buttonBattle", "wait 0.2");
			Assert.StartsWith("Cannot field more than 4 heroes.", M.errorText.text);

			// The connection drops: the menu goes on in the offline room.
			s.Do("drop");
			// After the drop the session is alone in an offline room, and the multiplayer flag is
			// cleared.
			Assert.Equal((true, true, 1, false), (PhotonNetwork.offlineMode, PhotonNetwork.inRoom, PhotonNetwork.room.PlayerCount, db.multiplayer));
			// The lobby slider is hidden, and the multiplayer button goes back to its first
			// sprite.
			Assert.Equal((false, M.multiButtons[0]), (M.UISliders[26].show, M.multiButton.sprite));
			// Back from a battle whose connection dropped, the menu says so.
			db.announceDisconnect = true;
			Engine.LoadScene("mainmenu");
			s.Do("wait 1");
			// announceDisconnect makes the menu show this message on arrival.
			Assert.Equal("Multiplayer connection lost, returned to menu...", M.errorText.text);
		}

		[Fact]
		public void GenerateQuestsOpensZonesByBossAndTheArenaByLevelWithDistinctRewards()
		{
			Database db = TestKit.Start(seed: 3).DB;
			db.level = 3;
			db.generateQuests();
			// At level 3 with no boss beaten, only zone 0 offers quests: three plain ones and a
			// boss.
			Assert.Equal(new[] { 4, 0, 0, 0, 0, 0 }, db.zones.zones.Take(6).Select(z => z.generatedQuests.Length));
			generatedQuest[] q = db.zones.zones[0].generatedQuests;
			// The three plain quests each carry a different reward.
			Assert.Equal(3, q.Take(3).Select(x => x.reward).Distinct().Count());
			// The boss quest always uses the zone's last map.
			Assert.Equal((questReward.boss, true, db.zones.zones[0].maps.Length - 1), (q[3].reward, q[3].boss, q[3].map));

			db.level = 12;
			db.zones.zones[0].bossDefeated = true;
			db.generateQuests();
			// With zone 0's boss beaten, zone 0 drops to three quests, zone 1 opens with four, and
			// level 12 opens one arena quest in zone 5.
			Assert.Equal(new[] { 3, 4, 0, 0, 0, 1 }, db.zones.zones.Take(6).Select(z => z.generatedQuests.Length));
			// The arena quest is set to level 15 when the player is level 12.
			Assert.Equal((true, 15), (db.zones.zones[5].generatedQuests[0].arena, db.zones.zones[5].generatedQuests[0].level));

			// With the last boss down, two of the five zones offer a level 30 boss again.
			for (int i = 0; i < 5; i++) db.zones.zones[i].bossDefeated = true;
			db.level = 30;
			db.generateQuests();
			// The other three zones offer no level 30 boss.
			Assert.Equal(2, db.zones.zones.Take(5).Count(z => z.generatedQuests.Length == 4 && z.generatedQuests[3].level == 30));
		}

		[Fact]
		public void GenerateItemTakesTheLootTableOfTheLevelAndItsRankRules()
		{
			Database db = TestKit.Start(seed: 5).DB;
			ItemDB.lootTable[] t = db.items.lootTables;
			// Forty rounds, because every pick is random.
			for (int n = 0; n < 40; n++)
			{
				// Level 3 draws from loot table 0, with a rank from 1 to 3.
				itemInstance weapon = db.generateItem(3, false, false, 101, 0);
				Assert.Contains(weapon.id, t[0].weapons);
				Assert.InRange(weapon.rank, 1, 3);
				// Level 10 draws its armor from table 2.
				Assert.Contains(db.generateItem(10, false, false, -1, 101).id, t[2].armor);
				itemInstance trinket = db.generateItem(14, false, false, -1, -1);
				Assert.Contains(trinket.id, t[3].trinkets);
				// Level 14 draws from table 3, and its trinkets rank 3 to 5.
				Assert.InRange(trinket.rank, 3, 5);
				// Useful for a party of Cedric alone: a sword or club.
				ItemType type = db.items.items[(int)db.generateItem(6, false, true, 101, 0).id].itemType;
				Assert.True(type == ItemType.sword || type == ItemType.club);
			}
		}

		[Fact]
		public void TheMerchantOffersTheLegendaryBoxOnlyWhileALegendaryIsMissing()
		{
			Database db = TestKit.Start(seed: 7).DB;
			itemID[] legendaries = db.items.lootTables[7].weapons;
			// Gives the inventory every legendary except the last.
			for (int i = 0; i < legendaries.Length - 1; i++) db.inventory[i].id = legendaries[i];
			db.randomizeMerchant();
			Assert.Equal(itemID.legendaryBox, db.merchant[14].id);
			// The box can yield only the missing legendary, or empty.
			for (int n = 0; n < 20; n++) Assert.Contains(db.generateLegendaryItem(), new[] { itemID.empty, legendaries[legendaries.Length - 1] });

			db.inventory[legendaries.Length - 1].id = legendaries[legendaries.Length - 1];
			db.randomizeMerchant();
			// Once all legendaries are owned, slot 14 stays empty.
			Assert.Equal(itemID.empty, db.merchant[14].id);
		}
	}
}
