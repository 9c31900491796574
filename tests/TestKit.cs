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

		public static void Do(this Session s, params string[] commands)
		{
			foreach (string c in commands) s.Execute(c);
		}
	}
}
