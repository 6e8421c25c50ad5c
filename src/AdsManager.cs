using System;
using RSG;
using UnityEngine;

/// <summary>
/// The game's side of ads and the no-ads purchase.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static string noAdsBundle = "noads";
    public static string noAdsPrice;

    public bool hasNoAds;

    public IPromise<bool> RestorePurchases()
    {
        throw new NotImplementedException();
    }

    public IPromise<bool> StartRewarded()
    {
        throw new NotImplementedException();
    }

    public IPromise<bool> ShowEndGameDisplay()
    {
        throw new NotImplementedException();
    }
}
