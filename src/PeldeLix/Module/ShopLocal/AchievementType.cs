namespace PeldeLix.Module.ShopLocal
{
	/// <summary>
	/// Once: a key set once. Best: a best value in the player's stats. Cumulative: a running
	/// total in the player's stats.
	/// </summary>
	public enum AchievementType
	{
		Once,
		Best,
		Cumulative
	}
}
