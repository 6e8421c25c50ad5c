/*
 * Keeps one lazily created shop store per product type T, filled in the background. Construction
 * starts a coroutine that waits for both caches and clears Unity's asset cache when the app
 * version differs from the stored one. It then loads all products with ownership and sets isReady.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RSG;
using PeldeLix.Tools.Unity;
using PeldeLix.Module.Cache;
using PeldeLix.API.NET;
using UnityEngine;
using UnityEngine.UI;
namespace PeldeLix.Module.ShopOnline
{
	public class ShopManager<T> where T : Product
	{
		/// <summary>
		/// Being static in a generic class, this field holds a separate instance for each T.
		/// </summary>
		private static ShopManager<T> _instance;
		public bool isReady;

		private ShopManager ()
		{
			CategorizedProducts = new Dictionary<string, List<T>>();
			ActivatedCategorizedProducts = new Dictionary<string, List<T>> ();
            
			MainThreadExecutor.executeCoroutine(TestActualVersion());
		}

		public static ShopManager<T> Instance
		{
			get
			{
				if(ShopManager<T>._instance == null)
				{
					ShopManager<T>._instance = new ShopManager<T>();
				}
                return ShopManager<T>._instance;
			}
		}
        
		public Dictionary<string, List<T>> CategorizedProducts{get; private set;}
		public Dictionary<string, List<T>> ActivatedCategorizedProducts{get; private set;}

		public static void Init()
		{
			// Reading Instance is enough to run the constructor and start loading.
			var i = ShopManager<T>.Instance;
		}

		IEnumerator TestActualVersion()
		{
			// Polls every 10 ms until both the asset cache and the data cache report ready.
			while(!Caching.ready || !DataCache.IsInitiliazed)
			{
				yield return new WaitForSeconds(.01f);
			}
			string version = Application.version;

			string oldVersion = DataCache.GetString("AssetVersion");

			if(oldVersion == null || !string.Equals(version, oldVersion))
			{
				Caching.ClearCache();
				DataCache.CacheValue(version, "AssetVersion");
			}


			yield return null;

			// No Catch is attached, so on failure isReady stays false and CategorizedProducts
			// stays empty.
			ShopAPI.GetAllProducts<T> (true)
				.Then (dictionary => {
					CategorizedProducts = dictionary;
					isReady = true;
				});
		}

		public IPromise<IEnumerable<AssetBundle>> PreloadAllAssetBundles()
		{
			List<IPromise<AssetBundle>> toLoad = new List<IPromise<AssetBundle>>();
			// Before loading finishes the dictionary is empty and no bundle is requested; the
			// combined promise rejects if any bundle's promise rejects.
			foreach (var cat in CategorizedProducts.Values) {
				foreach (var p in cat) {
					var asset = p.GetAsset<ShopAsset>();
					toLoad.Add(asset.AssetBundle);
				}
			}
			return Promise<AssetBundle>.All(toLoad.ToArray());
		}
	}
}
