namespace Player
{
	public static class TransferScene
	{
		public static void Build()
		{
		}
	}
}
