using System;
using System.Collections.Generic;
using RSG;
using UnityEngine.Purchasing;
using PeldeLix.Libs.JSON;

namespace PeldeLix.Module.IAPModule
{
	/// <summary>
	/// The framework's access to the store.
	/// </summary>
	public class IAPManager
	{
		public static string ProductPurchasedNotification = "ProductPurchasedNotification";
		private static IAPManager instance;

		public static IAPManager Instance { get { return instance ?? (instance = new IAPManager()); } }

		public static IPromise<bool> Init(List<IAPProduct> products)
		{
			throw new NotImplementedException();
		}

		public JSONObject GetLocalizedInfos(string productId)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The store answers unpaid: the purchase fails.
		/// </summary>
		public IPromise<PurchaseProcessingResult> BuyProductID(string productId)
		{
			return Promise<PurchaseProcessingResult>.Rejected(new Exception("The purchase of " + productId + " failed."));
		}

		public IPromise<bool> RestorePurchases()
		{
			throw new NotImplementedException();
		}
	}
}
