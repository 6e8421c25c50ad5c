using RSG;
using PeldeLix.API;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.ShopOnline
{
	/// <summary>
	/// A product's downloadable asset bundle.
	/// </summary>
	public class ShopAsset
	{
		public IPromise<UnityEngine.AssetBundle> AssetBundle { get; private set; }

		/// <summary>
		/// Starts loading the bundle's bytes; the bundle, named after it, comes once they arrived.
		/// </summary>
		public ShopAsset(string bundle)
		{
			JSONObject json = new JSONObject();
			json.Add("bundle", bundle);
			AssetBundle = Request.Post("/shop/asset/get", json).Then(response =>
			{
				UnityEngine.AssetBundle loaded = new UnityEngine.AssetBundle();
				loaded.name = response.Data["bundle"];
				return loaded;
			});
		}
	}
}
