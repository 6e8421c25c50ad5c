using RSG;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.Cache;
using PeldeLix.Module.IAPModule;
using PeldeLix.Module.Notification;
using PeldeLix.Module.ShopLocal;

/// <summary>
/// The game's side of ads and the no-ads purchase.
/// </summary>
public class AdsManager : MonoBehaviour
{
    private const string interstitialPlacement = "video";

    public static string noAdsBundle = "noads";
    public static string noAdsPrice;

    /// <summary>
    /// No-ads is kept, once bought or restored, under its bundle id.
    /// </summary>
    public bool hasNoAds { get { return DataCache.GetInt(noAdsBundle, 0) != 0; } }

    /// <summary>
    /// A bought or restored no-ads is kept and its button hidden.
    /// </summary>
    void Awake()
    {
        if (!AdsCenter.IsInitialized)
            AdsCenter.Init();
        NotificationCenter.Default.SubscribeUntilDestroy<Product>(IAPManager.ProductPurchasedNotification, gameObject, product => {
            if (product.definition.id != noAdsBundle)
                return;
            DataCache.CacheValue(1, noAdsBundle);
            var menus = GameManager.Instance.menusUiManager;
            if (menus != null)
                menus.BuyNoAdsButton.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Rejects when the store could not restore.
    /// </summary>
    public IPromise<bool> RestorePurchases()
    {
        return ShopInApManager.restorePurchases();
    }

    public IPromise<bool> StartRewarded()
    {
        return AdsCenter.Instance.DisplayRewarded();
    }

    /// <summary>
    /// Shows an interstitial unless no-ads was bought; resolves true when one was shown.
    /// </summary>
    public IPromise<bool> ShowEndGameDisplay()
    {
        if (hasNoAds)
            return Promise<bool>.Resolved(false);
        var promise = new Promise<bool>();
        Advertisement.Show(interstitialPlacement, new ShowOptions { resultCallback = result => promise.Resolve(result != ShowResult.Failed) });
        return promise;
    }
}
