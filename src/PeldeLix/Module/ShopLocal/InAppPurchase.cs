using UnityEngine.Purchasing;

namespace PeldeLix.Module.ShopLocal
{
	/// <summary>
	/// An in-app product of the game that is not a pack of shop items (such as no-ads).
	/// </summary>
	[System.Serializable]
	public class InAppPurchase
	{
		public string bundle;
		public ProductType type;
	}
}
