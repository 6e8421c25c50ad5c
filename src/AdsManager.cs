using System;
using RSG;
using UnityEngine;
using PeldeLix.Module.AdsCenter;

/// <summary>
/// The game's side of ads and the no-ads purchase.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static string noAdsBundle = "noads";
    public static string noAdsPrice;

    public bool hasNoAds;

    void Awake()
    {
        if (!AdsCenter.IsInitialized)
            AdsCenter.Init();
    }

    public IPromise<bool> RestorePurchases()
    {
        throw new NotImplementedException();
    }

    public IPromise<bool> StartRewarded()
    {
        return AdsCenter.Instance.DisplayRewarded();
    }

    public IPromise<bool> ShowEndGameDisplay()
    {
        throw new NotImplementedException();
    }
}
