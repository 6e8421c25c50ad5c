namespace PeldeLix.Module.ShopLocal
{
	/// <summary>
	/// How a shop item is unlocked.
	/// </summary>
	public enum UnlockType
	{
		Default,
		Rewarded,
		Achievement,
		URL,
		Premium,
		PremiumPack,
		Mobile
	}
}
