using System;
using System.Collections.Generic;
using RSG;
using UnityEngine.Purchasing;
using PeldeLix.Libs.JSON;
using PeldeLix.Module.Notification;

namespace PeldeLix.Module.IAPModule
{
	/// <summary>
	/// The framework's access to the store (Unity IAP): loads the products, buys and restores them.
	/// Every completed purchase, bought or restored, is told with ProductPurchasedNotification.
	/// </summary>
	public class IAPManager : IStoreListener
	{
		public static string ProductPurchasedNotification = "ProductPurchasedNotification";
		private static IAPManager instance;

		public static IAPManager Instance { get { return instance ?? (instance = new IAPManager()); } }

		private IStoreController controller;
		private IExtensionProvider extensions;
		private ConfigurationBuilder builder;
		private Promise<ConfigurationBuilder> initPromise;
		private Promise<PurchaseProcessingResult> purchasePromise;

		/// <summary>
		/// Resolves once the store has loaded the products; rejects if it could not load.
		/// </summary>
		public static IPromise<ConfigurationBuilder> Init(List<IAPProduct> products)
		{
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (var product in products)
				builder.AddProduct(product.productId, product.type);
			Instance.builder = builder;
			Instance.initPromise = new Promise<ConfigurationBuilder>();
			var promise = Instance.initPromise;
			UnityPurchasing.Initialize(Instance, builder);
			return promise;
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;
			this.extensions = extensions;
			initPromise.Resolve(builder);
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			initPromise.Reject(new Exception("The store could not load: " + error));
		}

		/// <summary>
		/// The store's infos on the product ("localizedPriceString"); null if the store does not
		/// have it.
		/// </summary>
		public JSONObject GetLocalizedInfos(string productId)
		{
			var product = controller != null ? controller.products.WithID(productId) : null;
			if (product == null)
				return null;
			var infos = new JSONObject();
			infos["localizedPriceString"] = product.metadata.localizedPriceString;
			return infos;
		}

		/// <summary>
		/// Resolves Complete once the store has taken the payment; rejects if the purchase failed.
		/// </summary>
		public IPromise<PurchaseProcessingResult> BuyProductID(string productId)
		{
			if (controller == null)
				return Promise<PurchaseProcessingResult>.Rejected(new Exception("The store is not loaded."));
			purchasePromise = new Promise<PurchaseProcessingResult>();
			var promise = purchasePromise;
			controller.InitiatePurchase(productId);
			return promise;
		}

		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			NotificationCenter.Default.SetValueAndForceNotify(ProductPurchasedNotification, e.purchasedProduct);
			var promise = purchasePromise;
			purchasePromise = null;
			if (promise != null)
				promise.Resolve(PurchaseProcessingResult.Complete);
			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			var promise = purchasePromise;
			purchasePromise = null;
			if (promise != null)
				promise.Reject(new Exception("The purchase of " + product.definition.id + " failed: " + reason));
		}

		/// <summary>
		/// Each product the store restores is told as a purchase; resolves true once the restore is
		/// done, rejects if the store is not loaded or the restore failed.
		/// </summary>
		public IPromise<bool> RestorePurchases()
		{
			if (extensions == null)
				return Promise<bool>.Rejected(new Exception("The store is not loaded."));
			var promise = new Promise<bool>();
			extensions.GetExtension<IAppleExtensions>().RestoreTransactions(success => {
				if (success)
					promise.Resolve(true);
				else
					promise.Reject(new Exception("The restore failed."));
			});
			return promise;
		}
	}
}
