using UnityEngine.Purchasing;

namespace PeldeLix.Module.IAPModule
{
	/// <summary>
	/// A product to register with the store.
	/// </summary>
	public class IAPProduct
	{
		public string productId;
		public ProductType type;

		public IAPProduct(string productId, ProductType type)
		{
			this.productId = productId;
			this.type = type;
		}
	}
}
