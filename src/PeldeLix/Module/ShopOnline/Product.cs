using System;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.ShopOnline
{
	/// <summary>
	/// A product of the online shop.
	/// </summary>
	public class Product : JSONBasedClass
	{
		public string CategoryId { get; private set; }
		public string ProductId { get; private set; }

		public void Init(JSONObject json)
		{
			throw new NotImplementedException();
		}

		public JSONObject ToJSON()
		{
			throw new NotImplementedException();
		}

		public T GetAsset<T>()
		{
			throw new NotImplementedException();
		}
	}
}
