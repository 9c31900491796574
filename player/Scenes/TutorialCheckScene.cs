namespace Player
{
	public static class TutorialCheckScene
	{
		public static void Build()
		{
		}
	}
}
