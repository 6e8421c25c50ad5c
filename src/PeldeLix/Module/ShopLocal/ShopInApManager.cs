/*
 * Connects the shop to the in-app purchase layer. Init subscribes to purchase notifications so
 * that bought packs unlock their PremiumPack items. It also registers the given bundles as
 * non-consumable products, plus the manager's configured purchases. Once the store loads, it
 * pushes localized prices to the no-ads offer and to matching items. buyProduct wraps a purchase
 * in a boolean promise.
 */
using RSG;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

using PeldeLix.Libs.JSON;
using PeldeLix.Module.Cache;
using PeldeLix.Module.IAPModule;
using PeldeLix.Module.Notification;
using PeldeLix.Tools.Extensions;

namespace PeldeLix.Module.ShopLocal {
	public class ShopInApManager {


		// Buyers
		public static void Init(List<string> bundles) {
			Debug.Log("InAps: initializing loading !");
			NotificationCenter.Default.Subscribe<Product>(IAPManager.ProductPurchasedNotification, (Product product) => {
				var manager = ShopManager.Instance;
				foreach (var item in manager.shopItems) {
					// Only PremiumPack items are unlocked here, and they are not selected; Unlock
					// then refreshes the Premium items that share the bundle id.
					if (item.premiumBundleId == product.definition.id && item.unlockType == UnlockType.PremiumPack) {
						item.Unlock(true, false);
					}
				}
			});

			var iaProducts = new List<IAPProduct>();

			foreach (var bundle in bundles) {
				iaProducts.Add(new IAPProduct(bundle, ProductType.NonConsumable));
			}
			foreach (var inapp in ShopManager.Instance.inAppPurchases) {
				iaProducts.Add(new IAPProduct(inapp.bundle, inapp.type));
			}

						IAPManager.Init(iaProducts).Then((configBuilder) => {
							Debug.Log("InAps: loaded !");
							var nfoNoAds = IAPManager.Instance.GetLocalizedInfos(AdsManager.noAdsBundle);
							if (nfoNoAds["localizedPriceString"] != null) {
								AdsManager.noAdsPrice = nfoNoAds["localizedPriceString"];
							}

				foreach (var bundle in bundles) {
					var infos = IAPManager.Instance.GetLocalizedInfos(bundle);
					if (infos != null) {
						var item = getShopItemFromBundleID(bundle);
						// A bundle with no matching PremiumPack item or no price string keeps its
						// current price text.
						if (item != null && infos["localizedPriceString"] != null) {
							item.SetPriceText(infos["localizedPriceString"]);
						}
					}
				}
			});
		}

		static ShopItem getShopItemFromBundleID(string bundle) {
			var lst = ShopManager.Instance.shopItems;
			foreach (var item in lst) {
				if (item.unlockType == UnlockType.PremiumPack && item.premiumBundleId == bundle) {
					return item;
				}
			}
			return null;
		}

		public static IPromise<bool> buyProduct(string bundle) {
			Promise<bool> prm = new Promise<bool>();
			IAPManager.Instance.BuyProductID(bundle)
				.ThenInMainThread((result) => {
					// Only a Complete result resolves true; a rejected purchase is logged and
					// resolves false, so callers such as TryToUnlock can react.
					if (result == PurchaseProcessingResult.Complete) {
						prm.Resolve(true);
					}
				})
				.Catch((e) => {
					Debug.LogError(e.Message);
					prm.Resolve(false);
				});
			return prm;
		}

		public static void restoresPruchasesNoPromise() {
			restorePurchases();
		}

		public static IPromise<bool> restorePurchases() {
			return IAPManager.Instance.RestorePurchases();
		}

	}
}
