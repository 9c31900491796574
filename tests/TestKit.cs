using System;
using System.IO;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>A player session in a fresh save folder, driven by the player's own commands.</summary>
	public static class TestKit
	{
		public static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static Session Start(string folder = null, int seed = 1)
		{
			UnityEngine.Random.InitState(seed);
			return new Session(folder ?? NewFolder());
		}

		/// <summary>Writes SlotN.txt with the game's own generateSaveString, from the DATABASE as set.</summary>
		public static void WriteSave(this Session s, int slot, string name, Action<Database> set)
		{
			set(s.DB);
			s.DB.writeSave("Slot" + slot, s.DB.generateSaveString(name));
		}

		public static bool Shows(this Session s, string line)
		{
			s.Output.Clear();
			s.Execute("look");
			return s.Output.Contains("  " + line);
		}

		public static void Do(this Session s, params string[] commands)
		{
			foreach (string c in commands) s.Execute(c);
		}
	}
}
