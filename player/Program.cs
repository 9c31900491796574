/*
 * Picks a save folder (under the user's home, or the full path after --save), opens a Session on
 * it, then feeds each standard-input line to Execute until it returns false or input ends.
 */
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		/// <summary>dotnet run --project player [-- --save FOLDER]: the commands come on standard input.</summary>
		public static int Main(string[] args)
		{
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-player", "saves");
			for (int i = 0; i < args.Length - 1; i++)
				if (args[i] == "--save") folder = Path.GetFullPath(args[i + 1]);
			Console.WriteLine("save folder: " + folder);
			Session session = new Session(folder);
			session.Run(Session.FrameTime);
			string line;
			while ((line = Console.ReadLine()) != null)
				if (!session.Execute(line)) break;
			session.End();
			return 0;
		}
	}
}
