namespace Player
{
	public static class ThanksScene
	{
		public static void Build()
		{
		}
	}
}
