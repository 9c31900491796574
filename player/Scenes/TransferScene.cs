namespace Player
{
	/// <summary>The transfer scene: only Transfer, which loads the scene named by DATABASE.transferLevel.</summary>
	public static class TransferScene
	{
		public static void Build()
		{
			SceneKit.Make<Transfer>("Transfer");
		}
	}
}
