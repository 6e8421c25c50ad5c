using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.ShopOnline
{
	/// <summary>
	/// A product of the online shop.
	/// </summary>
	public class Product : JSONBasedClass
	{
		private JSONObject json;
		private ShopAsset asset;

		public string CategoryId { get; private set; }
		public string ProductId { get; private set; }

		public void Init(JSONObject json)
		{
			this.json = json;
			CategoryId = json["category_id"];
			ProductId = json["product_id"];
		}

		public JSONObject ToJSON()
		{
			return json;
		}

		/// <summary>
		/// The asset of the bundle the product names, loaded from the server on the first call.
		/// </summary>
		public T GetAsset<T>()
		{
			if (asset == null)
				asset = new ShopAsset(json["bundle"]);
			return (T)(object)asset;
		}
	}
}
