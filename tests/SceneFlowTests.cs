/*
 * Follows a new save from the title into tutorialCheck and through both of its choices, sends the
 * transfer scene to the thanks scene and times its lines, and checks the play clock that is shown,
 * carried over and saved. Each test drives the scenes with timed player commands.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	/// <summary>The tutorial check, transfer and thanks scenes, and the play clock.</summary>
	public class SceneFlowTests
	{
		/// <summary>A new game in slot 1, continued, waiting in tutorialCheck until its buttons are in.</summary>
		static Session AtTutorialCheck()
		{
			Session s = TestKit.Start();
			// Tapping an empty slot asks for a name, typing writes the new save, and a second tap
			// continues into tutorialCheck.
			s.Do("wait 6", "tap SaveSlot1", "type Ada", "tap SaveSlot1", "wait 3", "look");
			Assert.Equal("tutorialCheck", StandIn.Engine.ActiveScene);
			// The question only shows once the scene is ready for its buttons.
			Assert.Contains("  questionText: Would you like to play the tutorial?", s.Output);
			return s;
		}

		[Fact]
		public void SkipMarksTheTutorialSkippedAndLoadsTheMainMenu()
		{
			Session s = AtTutorialCheck();
			s.Do("tap Skip", "wait 1");
			// After one second the scene has not yet changed, so the main menu loads somewhere
			// between 1 and 2.5 seconds after the tap.
			Assert.Equal("tutorialCheck", StandIn.Engine.ActiveScene);
			s.Do("wait 1.5");
			Assert.Equal("scene: mainmenu", s.Output.Last());
			Assert.Equal(-1, s.DB.tutorialProgress);
			Assert.Empty(StandIn.Engine.Errors);
		}

		[Fact]
		public void ContinueSetsUpTheTutorialQuestInAnOfflineRoomAndLoadsTheBattle()
		{
			Session s = AtTutorialCheck();
			s.Do("tap Continue", "wait 2.5");
			Assert.Equal("scene: main", s.Output.Last());
			Database db = s.DB;
			Assert.Equal((1, true, true), (db.tutorialProgress, db.tutorialMode, db.spawningDisabled));
			// The tutorial party puts Mint first and Cedric second.
			Assert.Equal(new[] { heroID.Mint, heroID.Cedric, heroID.empty, heroID.empty }, db.activeParty);
			Assert.Equal((0, 0, 1), (db.activeZone, db.activeQuest, db.monsterLevel));
			generatedQuest quest = db.zones.zones[0].generatedQuests.Single();
			// The tutorial quest has two pulls, with -1 ending the list.
			Assert.Equal((37, 38, -1), (quest.pulls[0], quest.pulls[1], quest.pulls[2]));
			Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
			Assert.Empty(StandIn.Engine.Errors);
		}

		[Fact]
		public void AfterTheLastBossTransferLoadsThanksWhoseLinesShowInTurnThenTheMainMenu()
		{
			Session s = TestKit.Start();
			s.Do("wait 1");
			s.DB.transferLevel = "thanks";
			// With transferLevel "thanks", the transfer scene moves on to thanks rather than the
			// battle.
			SceneManager.LoadScene("transfer");
			s.Do("wait 3", "look");
			// Skip(1) passes over the output's first line, and the first two thank-you lines show
			// within three seconds.
			Assert.Equal(new[] { "scene: transfer", "scene: thanks", "on screen in thanks:", "  thanksLine0: Thank-you line 1", "  thanksLine1: Thank-you line 2" }, s.Output.Skip(1).Take(5));
			s.Output.Clear();
			s.Do("wait 7", "look");
			// The third line appears only after seven more seconds.
			Assert.Equal(new[] { "on screen in thanks:", "  thanksLine2: Thank-you line 3" }, s.Output);
			s.Do("wait 24");
			Assert.Equal("thanks", StandIn.Engine.ActiveScene);
			s.Do("wait 1.5");
			Assert.Equal("scene: mainmenu", s.Output.Last());
			Assert.Empty(StandIn.Engine.Errors);
		}

		[Fact]
		public void TimePlayedShownOnTheSlotRunsInPlayCarriesIntoTheHourAndIsSaved()
		{
			string folder = TestKit.NewFolder();
			Database first = TestKit.Start(folder).DB;
			// Sets 0 hours, 59 minutes and 58 seconds, two seconds short of an hour.
			first.timePlayed = new Vector3(0, 59, 58);
			first.writeSave("Slot1", first.generateSaveString("Ada"));

			Session s = TestKit.Start(folder);
			s.Do("wait 6", "look");
			// The slot shows hours and minutes only.
			Assert.Contains("  SlotText1_2: 0hr 59m", s.Output);
			s.Do("tap SaveSlot1", "wait 3");
			// The seconds that pass while the save is continued and the menu loads carry into 60
			// minutes, which roll over into hour 1 and minute 0.
			Assert.Equal((1f, 0f), (s.DB.timePlayed.x, s.DB.timePlayed.y));
			Assert.InRange(s.DB.timePlayed.z, 0.5f, 2f);
			// The save string begins with the clock, hours then minutes.
			Assert.StartsWith("1|0|", s.DB.generateSaveString("Ada"));
		}

		[Fact]
		public void ClockCarriesSecondsIntoMinutesKeepingTheOverflowAndStopsWhenNotRunning()
		{
			Session s = TestKit.Start();
			s.DB.timePlayed = new Vector3(2, 5, 59.99f);
			s.DB.clockRunning = true;
			s.Run(Session.FrameTime);
			Assert.Equal((2f, 6f), (s.DB.timePlayed.x, s.DB.timePlayed.y));
			// 59.99 plus one frame passes 60, so minute 5 becomes 6, and the overflow past 60
			// stays in the seconds.
			Assert.Equal(59.99f + Session.FrameTime - 60f, s.DB.timePlayed.z, 3);
			s.DB.clockRunning = false;
			s.Run(1f);
			// With the clock stopped, a full second changes nothing.
			Assert.Equal(new Vector3(2, 6, 59.99f + Session.FrameTime - 60f), s.DB.timePlayed);
		}
	}
}
