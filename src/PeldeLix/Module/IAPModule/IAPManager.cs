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
		public static IAPManager Instance { get; private set; }

		public static IPromise<bool> Init(List<IAPProduct> products)
		{
			throw new NotImplementedException();
		}

		public JSONObject GetLocalizedInfos(string productId)
		{
			throw new NotImplementedException();
		}

		public IPromise<PurchaseProcessingResult> BuyProductID(string productId)
		{
			throw new NotImplementedException();
		}

		public IPromise<bool> RestorePurchases()
		{
			throw new NotImplementedException();
		}
	}
}
