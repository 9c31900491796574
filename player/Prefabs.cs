namespace Player
{
	/// <summary>The prefabs the scripts load by path, registered with the stand-in's Resources.</summary>
	public static class Prefabs
	{
		public static void RegisterAll()
		{
		}
	}
}
