namespace PeldeLix.Module.ShopLocal
{
	/// <summary>
	/// The states a shop tile shows.
	/// </summary>
	public enum ShopItemUIType
	{
		Locked,
		Unlocked,
		Select
	}
}
