namespace PeldeLix.Module
{
	/// <summary>
	/// What PlayerXPManager.get reads: experience in the current level, experience the level
	/// needs, or the level itself.
	/// </summary>
	public enum PlayerXPValue
	{
		Exp,
		LevelExp,
		Level
	}
}
