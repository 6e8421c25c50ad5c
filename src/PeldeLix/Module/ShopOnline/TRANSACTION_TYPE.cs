namespace PeldeLix.Module.ShopOnline
{
	/// <summary>
	/// Money is paid in coins; Premium in the premium currency.
	/// </summary>
	public enum TRANSACTION_TYPE
	{
		Money,
		Premium
	}
}
