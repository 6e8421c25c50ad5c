using RSG;
using UnityEngine;

namespace PeldeLix.Module.ShopOnline
{
	/// <summary>
	/// A product's downloadable asset bundle.
	/// </summary>
	public class ShopAsset
	{
		public IPromise<AssetBundle> AssetBundle { get; private set; }
	}
}
