/*
 * Wraps the shop's server routes as promises that post a small JSON body of category and product
 * ids and turn the reply into instances of the caller's Product subtype T, created by Activator
 * and filled through Init. Only GetAllProducts caches: its dictionary of product lists is kept in
 * DataCache for three hours, under one of two keys depending on whether ownership was requested.
 * The buy, activate and use calls return the APIResponse promise without parsing it.
 */
using System;
using System.Collections.Generic;
using PeldeLix.API;
using PeldeLix.API.NET;
using PeldeLix.Module.Cache;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Account;
using PeldeLix.Tools.Unity;
using PeldeLix.Tools.DebugTool;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PeldeLix.Module.ShopOnline {
	public static class ShopAPI
	{
		static readonly string Key_AllProducts = "SHOP_ALLPRODUCT";
		static readonly string Key_AllProductsOwnership = "SHOP_ALLPRODUCT_OWNERSHIP";

		public static RSG.IPromise<Dictionary<string, List<T>>> GetAllProducts<T>(bool withOwnership) where T : Product
		{
			// Separate keys keep the plain and the ownership variants from answering for each
			// other.
			string cacheKey = (withOwnership == false)? Key_AllProducts : Key_AllProductsOwnership;
			
			Dictionary<string, List<T>> cached = DataCache.GetListedDictionary<T> (cacheKey);
			// A cache hit resolves at once and sends no request.
			if (cached != null) {
				return RSG.Promise<Dictionary<string, List<T>>>.Resolved (cached);
			} 

			return Request.Post ("/shop/product/get/all" + ((withOwnership == false) ? string.Empty : "/ownership"))
				.Then (response => {   
					// The reply's products object maps each key to an array of product objects;
					// each element becomes one T.
					JSONObject productObject = response.Data ["products"].AsObject;
					Dictionary<string, List<T>> products = new Dictionary<string, List<T>> ();
					foreach(var key in productObject.Keys) {
						List<T> mProducts = new List<T> ();
						foreach(JSONNode node in productObject[key].AsArray.Children) {
							// CreateInstance<T> needs a public parameterless constructor on T; the
							// Product constraint does not enforce one, so a missing one fails only
							// at run time.
							T p = Activator.CreateInstance<T> ();
							p.Init (node.AsObject);
							mProducts.Add (p);
						}
						products.Add (key, mProducts);
 					}
					// Caching happens after every key is parsed, so a reply that fails to parse is
					// not stored.
					DataCache.CacheListedDictionary(products, cacheKey, 3, TIME_UNIT.Hours);
					return products;
				});
		}

		public static RSG.IPromise<T> GetOneProduct<T>(string categoryId, string productId) where T : Product
		{
			JSONObject json = new JSONObject ();
			json.Add ("category_id", categoryId);
			json.Add ("product_id", productId);
			return Request.Post ("/shop/product/get/one", json)
				.Then (response =>  {   
					// Unlike GetAllProducts, this reads a single object under "product" and sends
					// a request on every call.
					JSONObject product = response.Data ["product"].AsObject;
					T p = Activator.CreateInstance<T> ();
					p.Init(product);
					return p;
				});
		}

		public static RSG.IPromise<List<T>> GetCategory<T>(string categoryId) where T : Product
		{
			JSONObject json = new JSONObject ();
			json.Add ("category_id", categoryId);
			return Request.Post ("/shop/product/get/category", json)
				.Then (response => {   
					// Here "product" holds an array, not one object; an empty array yields an
					// empty list.
					JSONArray productObject = response.Data["product"].AsArray;
					List<T> products = new List<T>();
					foreach(JSONNode node in productObject.Children)
					{
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						products.Add(product);
					}
					return products;
				});
		}

		public static RSG.IPromise<List<T>> GetCategoryLevel<T>(string categoryId, int level) where T : Product
		{
			JSONObject json = new JSONObject ();
			json.Add ("category_id", categoryId);
			// Parsing matches GetCategory; the request differs only by the extra level field.
			json.Add ("level", level);
			return Request.Post ("/shop/product/get/category/level", json)
				.Then (response =>  {   
					JSONArray productObject = response.Data["product"].AsArray;
					List<T> products = new List<T>();
					foreach(JSONNode node in productObject.Children)
					{
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						products.Add(product);
					}
					return products;
				});
		}

		public static RSG.IPromise<Dictionary<string, List<T>>> GetMine<T>() where T : Product
		{
			// Sends no body and uses no cache; the owned products come back grouped by key, parsed
			// like GetAllProducts.
			return Request.Post ("/shop/product/get/mine")
				.Then (response => {   
					Dictionary<string, List<T>> mineDict = new Dictionary<string, List<T>>();
					JSONObject categories = response.Data["products"].AsObject;
					
					foreach(string key in categories.Keys)
					{
						List<T> products = new List<T>();
						foreach(JSONNode node in categories[key].AsArray.Children)
						{
							T product = Activator.CreateInstance<T>();
							product.Init(node.AsObject);
							products.Add(product);
						}
						mineDict.Add(key, products);
					}
					return mineDict;
				});
		}

		public static RSG.IPromise<List<T>> GetMineCategory<T>(string categoryId) where T : Product
		{
			JSONObject json = new JSONObject ();
			json.Add ("category_id", categoryId);
			return Request.Post ("/shop/product/get/mine/category", json)
				.Then (response => {   
					JSONArray productsObject = response.Data["product"].AsArray;
					List<T> products = new List<T>();
					foreach(JSONNode node in productsObject.Children)
					{
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						products.Add(product);
					}
					return products;
				});
		}

		public static RSG.IPromise<List<T>> GetMineCategoryActivated<T>(string categoryId) where T : Product
		{
			JSONObject json = new JSONObject ();
			json.Add ("category_id", categoryId);
			// Asks for the activated subset of owned products in one category; parsing matches
			// GetMineCategory.
			return Request.Post ("/shop/product/get/mine/category/activated", json)
				.Then (response => {   
					JSONArray productsObject = response.Data["product"].AsArray;
					List<T> products = new List<T>();
					foreach(JSONNode node in productsObject.Children)
					{
						T product = Activator.CreateInstance<T>();
						product.Init(node.AsObject);
						products.Add(product);
					}
					return products;
				});
		}

		public static RSG.IPromise<APIResponse> BuyProduct(Product product, TRANSACTION_TYPE type, int quantity = 1)
		{
			JSONObject json = new JSONObject();
			json.Add("category_id", product.CategoryId);
			json.Add("product_id", product.ProductId);
			json.Add("quantity", quantity);
			// TRANSACTION_TYPE.Money maps to "coins"; every other value is sent as "premium".
			json.Add("currency", (type == TRANSACTION_TYPE.Money) ? "coins" : "premium");

			// The reply is returned unparsed, and the cached product dictionaries are not updated
			// here.
			return Request.Post("/shop/product/buy",json);
		}

		public static RSG.IPromise<APIResponse> ActivateProduct(Product product)
		{
			JSONObject json = new JSONObject();
			json.Add("category_id", product.CategoryId);
			json.Add("product_id", product.ProductId);

			// As with BuyProduct, only the two ids are sent and the reply is left to the caller.
			return Request.Post("/shop/product/activate",json);
		}

		public static RSG.IPromise<APIResponse> UseProduct(Product product)
		{
			JSONObject json = new JSONObject();
			json.Add("category_id", product.CategoryId);
			json.Add("product_id", product.ProductId);

			return Request.Post("/shop/product/use",json);
		}
	}
}
