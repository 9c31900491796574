/*
 * Drives the title scene through the player: the intro that reveals the save slots, naming a new
 * game, continuing a save in the current or the older nine-field layout, copying and deleting
 * slots, and options kept across starts. Tests that need a save write it first with the game's own
 * save writer in a shared folder and then start a new session over that folder, so the title reads
 * the file from disk.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The title scene's jobs, driven through the player.</summary>
	public class TitleTests
	{
		[Fact]
		public void IntroRevealsSlotsAfterATouchAndShowsEachSavesNameAndTime()
		{
			string folder = TestKit.NewFolder();
			TestKit.Start(folder).WriteSave(2, "Grace", db => db.timePlayed = new Vector3(2, 13, 5));
			var s = TestKit.Start(folder);
			s.Do("wait 1");
			SaveSlotDisplay[] slots = Object.FindObjectsOfType<SaveSlotDisplay>();
			// Without a touch, no slot is visible after a second.
			Assert.DoesNotContain(slots, slot => slot.visible);
			s.Do("tap SaveSlot1", "wait 1");
			Assert.All(slots, slot => Assert.True(slot.visible));
			Assert.True(s.Shows("SlotText2_1: Grace"));
			// The slot shows 2 hours 13 minutes, and the 5 seconds are dropped.
			Assert.True(s.Shows("SlotText2_2: 2hr 13m"));
			Assert.True(s.Shows("bottomText0: File management"));
		}

		[Fact]
		public void NewGameAsksForANameAndWritesTheSaveWithoutSeparators()
		{
			string folder = TestKit.NewFolder();
			var s = TestKit.Start(folder);
			// The typed name contains both characters the save format splits on.
			s.Do("wait 6", "tap SaveSlot3", "type Ada*|Lovelace", "wait 0.5");
			string save = File.ReadAllText(Path.Combine(folder, "Slot3.txt"));
			// The name is field 5 of the first '*' section, with the '*' and '|' taken out.
			Assert.Equal("AdaLovelace", save.Split('*')[0].Split('|')[5]);
			Assert.True(s.Shows("SlotText3_1: AdaLovelace"));

			// A name wider than the slot is cut to what fits.
			s.Do("tap SaveSlot1", "type Bartholomew Maximilian Longname", "wait 0.5");
			// The slot's name text keeps the first 19 characters.
			Assert.Equal("Bartholomew Maximil", Object.FindObjectsOfType<SaveSlotDisplay>()[0].textMeshes[1].text);
		}

		[Fact]
		public void ContinueLoadsTheSaveAndGoesOnByTutorialProgress()
		{
			string folder = TestKit.NewFolder();
			var writer = TestKit.Start(folder);
			writer.WriteSave(1, "Done", db => { db.gold = 777; db.tutorialProgress = -1; });
			writer.WriteSave(2, "Fresh", db => { db.gold = 5; db.tutorialProgress = 0; });
			// Slot 2 in the older layout: a nine-field header (no tutorial or arena fields), no zone section.
			string[] old = File.ReadAllText(Path.Combine(folder, "Slot2.txt")).Split('*');
			// Keeps only the first nine header fields and the first six sections.
			old[0] = string.Join("|", old[0].Split('|').Take(9));
			File.WriteAllText(Path.Combine(folder, "Slot2.txt"), string.Join("*", old.Take(6)));

			var s = TestKit.Start(folder);
			s.Do("wait 6", "tap SaveSlot1", "wait 2");
			Assert.Contains("scene: mainmenu", s.Output);
			// Slot 1 loads its gold, its slot number and its name, and goes to the main menu.
			Assert.Equal((777, 1, "Done"), (s.DB.gold, s.DB.activeSave, s.DB.playerName));

			s = TestKit.Start(folder);
			s.Do("wait 6", "tap SaveSlot2", "wait 2");
			// Even in the older layout, progress 0 sends the player to tutorialCheck.
			Assert.Contains("scene: tutorialCheck", s.Output);
			Assert.Equal(5, s.DB.gold);
		}

		[Fact]
		public void FileManagementCopiesIntoAnEmptySlotAndDeletesByHolding()
		{
			string folder = TestKit.NewFolder();
			var s = TestKit.Start(folder);
			s.Do("wait 6", "tap FileManage", "tap Copy");
			// With no saves present, Copy and Delete each report that there is nothing to act on.
			Assert.True(s.Shows("noticeText: No files to copy"));
			s.Do("tap Delete");
			Assert.True(s.Shows("noticeText: No files to delete"));

			s.WriteSave(2, "Grace", db => db.gold = 42);
			s = TestKit.Start(folder);
			s.Do("wait 6", "tap FileManage", "tap Copy", "tap SaveSlot2", "wait 0.5");
			// Copy writes an exact duplicate of slot 2 into empty slot 1.
			Assert.Equal(File.ReadAllText(Path.Combine(folder, "Slot2.txt")), File.ReadAllText(Path.Combine(folder, "Slot1.txt")));

			s.Do("tap Delete", "hold SaveSlot1 0.5", "wait 0.5");
			// A half-second hold does not delete.
			Assert.True(File.Exists(Path.Combine(folder, "Slot1.txt")));
			s.Do("tap Delete", "hold SaveSlot1 4", "wait 0.5");
			Assert.False(File.Exists(Path.Combine(folder, "Slot1.txt")));
			// Holding for four seconds deletes slot 1 only.
			Assert.True(File.Exists(Path.Combine(folder, "Slot2.txt")));
		}

		[Fact]
		public void OptionsAreKeptAndReadBackAtTheNextStart()
		{
			string folder = TestKit.NewFolder();
			var s = TestKit.Start(folder);
			// On a device whose decimal separator is a comma, as the stops' names are not.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				// The stop names "Music/0.3" and "SFX/0.5" use a point, which has to read as the
				// same values under a comma-decimal culture.
				s.Do("wait 6", "tap Options", "wait 1", "tap Music/0.3", "hold SFX/0.5 0.3", "hold Difficulty/2 0.3",
					"tap regionButton", "tap textSpeedButton", "tap UIbutton", "tap Back", "quit");
			}
			finally { CultureInfo.CurrentCulture = culture; }
			// One tap each moved region, text speed and UI style to 1.
			Assert.Equal((0.3f, 0.5f, 2, 1, 1, 1), (s.DB.musicVolume, s.DB.SFXVolume, s.DB.difficulty, s.DB.region, s.DB.textSpeed, s.DB.UIstyle));

			s = TestKit.Start(folder);
			// A new start reads all six settings back from disk.
			Assert.Equal((0.3f, 0.5f, 2, 1, 1, 1), (s.DB.musicVolume, s.DB.SFXVolume, s.DB.difficulty, s.DB.region, s.DB.textSpeed, s.DB.UIstyle));
		}
	}
}
