using Player;
using Xunit;

namespace Tests
{
	/// <summary>The DATABASE object's own rules: the save string and the stat compiler.</summary>
	public class DatabaseTests
	{
		[Fact]
		public void SaveStringReadsBackEverySection()
		{
			Database db = TestKit.Start().DB;
			db.timePlayed = new UnityEngine.Vector3(2, 13, 42.5f);
			db.gold = 1234; db.crystals = 56; db.skillPoints = 7; db.level = 9; db.xp = 880;
			db.tutorialProgress = 201; db.thanksForPlaying = 1; db.arenaRecord = 12; db.arenaTutorial = 1;
			db.heroes.heroes[2].talentPoints = 3; db.heroes.heroes[2].unlocked = true;
			db.heroes.heroes[1].equipment[3].id = itemID.sword4; db.heroes.heroes[1].equipment[3].rank = 2;
			db.heroes.heroes[0].talents[19].active = true;
			db.activeParty = new[] { heroID.Mint, heroID.Roman, heroID.empty, heroID.empty };
			db.inventory[4].id = itemID.twin2; db.inventory[4].rank = 1;
			db.zones.zones[3].bossDefeated = true;
			string save = db.generateSaveString("My*Save|1");

			// The name loses its '*' and '|' because those characters split the save into sections
			// and fields; the name is the sixth header field.
			Assert.Equal("MySave1", save.Split('*')[0].Split('|')[5]);
			// Loading the clean save first proves the values below come back from the string, not
			// from the object as it was set.
			db.loadString(db.cleanSave);
			Assert.NotEqual(1234, db.gold);
			db.loadString(save);

			Assert.Equal(new UnityEngine.Vector3(2, 13, 42.5f), db.timePlayed);
			Assert.Equal((1234, 56, 7, 9, 880), (db.gold, db.crystals, db.skillPoints, db.level, db.xp));
			Assert.Equal((201, 1, 12, 1), (db.tutorialProgress, db.thanksForPlaying, db.arenaRecord, db.arenaTutorial));
			Assert.Equal(3, db.heroes.heroes[2].talentPoints);
			Assert.True(db.heroes.heroes[2].unlocked);
			Assert.Equal((itemID.sword4, 2), (db.heroes.heroes[1].equipment[3].id, db.heroes.heroes[1].equipment[3].rank));
			Assert.True(db.heroes.heroes[0].talents[19].active);
			// A neighbouring talent stays off, so each flag lands at its own index.
			Assert.False(db.heroes.heroes[0].talents[18].active);
			Assert.Equal(new[] { heroID.Mint, heroID.Roman, heroID.empty, heroID.empty }, db.activeParty);
			Assert.Equal((itemID.twin2, 1), (db.inventory[4].id, db.inventory[4].rank));
			Assert.True(db.zones.zones[3].bossDefeated);
			// The zone next to it stays undefeated.
			Assert.False(db.zones.zones[2].bossDefeated);
		}

		[Fact]
		public void CompileStatsAddsLevelGearAndTalentsThenAppliesPercentagesInTurnAndCaps()
		{
			Database db = TestKit.Start().DB;
			HeroDB.hero hero = db.heroes.heroes[(int)heroID.Roman];
			hero.baseStats = new StatPack { weaponPower = 10, armor = 5, maxHealth = 100, deflection = 30, bonusXP = 1.5f };
			hero.statsPerLevel = new StatPack { weaponPower = 2, maxHealth = 10 };
			foreach (itemInstance slot in hero.equipment) slot.id = itemID.empty;
			hero.equipment[0] = new itemInstance { id = itemID.sword2, rank = 2 };
			ItemDB.item sword = db.items.items[(int)itemID.sword2];
			sword.baseStats = new StatPack { weaponPower = 4, deflection = 15 };
			sword.bonusPerRank = new StatPack { weaponPower = 1, bonusXP = 1 };
			// Every talent is cleared first, so only the ones set below count toward the totals.
			foreach (HeroDB.Talent t in hero.talents) { t.active = false; t.stats = new StatPack(); t.percentagePower = 0; t.percentageArmor = 0; t.percentageHealth = 0; t.armorPowerConversion = 0; }
			hero.talents[0].active = true; hero.talents[0].stats = new StatPack { weaponPower = 4 }; hero.talents[0].percentagePower = 0.1f;
			hero.talents[1].active = true; hero.talents[1].percentagePower = 0.1f; hero.talents[1].percentageArmor = 1f; hero.talents[1].armorPowerConversion = 0.5f;
			// Talent 2 is not active, so its fivefold power must not apply.
			hero.talents[2].percentagePower = 5f;
			// Level 3 gives two levels of growth: 2*2 power and 2*10 health.
			db.level = 3;

			StatPack s = db.compileStats(heroID.Roman);

			// 10 + 2*2 levels + 4 + 2*1 ranks + 4 talent = 24, then *1.1 *1.1 = 29.04, plus half of the doubled armor 10.
			Assert.Equal(29.04f + 5f, s.weaponPower, 3);
			// 5 base armor, doubled by talent 1's percentageArmor of 1.
			Assert.Equal(10f, s.armor, 3);
			// 100 base plus 2*10 from levels.
			Assert.Equal(120f, s.maxHealth, 3);
			// 30 base plus the sword's 15.
			Assert.Equal(45f, s.deflection, 3);
			// 1.5 base plus 2*1 from ranks is 3.5, held at 2.
			Assert.Equal(2f, s.bonusXP, 3);
			// 30 plus 40 is 70, held at 50.
			sword.baseStats.deflection = 40;
			Assert.Equal(50f, db.compileStats(heroID.Roman).deflection, 3);
		}
	}
}
