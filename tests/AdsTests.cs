/*
 * Drives the game through its menus with scripted clicks and waits to check ads and in-app
 * purchases. Rewarded videos pay only when watched to the end, screens show interstitials until
 * the no-ads bundle is owned, and the loaded store's prices appear. Purchases fail until paying is
 * switched on and restore reports its outcome. Each test reads the screen text returned by Do, the
 * Advertisement.shown log and Engine.Printed. Where a test calls Reset and starts again, its
 * asserts show that owned purchases carry over into the second run.
 */
using System.Collections.Generic;
using System.Linq;
using PeldeLix.Module;
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Notification;
using PeldeLix.Module.ShopLocal;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

public class AdsTests : MenuTest
{
    /// <summary>
    /// First throws if no shop item has this name, so a renamed item fails the test at the lookup.
    /// </summary>
    static ShopItem Item(string name) => PeldeLix.Module.ShopLocal.ShopManager.Instance.shopItems.First(i => i.name == name);
    static AdsManager Ads => GameManager.Instance.adsManager;

    /// <summary>Starts the program and waits for the main menu.</summary>
    static void Open()
    {
        StartGame();
        Engine.Run(3);
    }

    /// <summary>
    /// shown stays null unless the Then callback runs before the call returns, so a true or false
    /// result also proves the display answered at once.
    /// </summary>
    static bool? EndGameDisplay()
    {
        bool? shown = null;
        Ads.ShowEndGameDisplay().Then(b => shown = b);
        return shown;
    }

    [Fact]
    public void RewardedVideoIsToldReadyOnceAdsStartAndPaysOnlyWhenWatched()
    {
        StartGame();
        var fetched = new List<bool>();
        NotificationCenter.Default.Subscribe<bool>(AdsCenter.rewardedVideoFetchedNotification, fetched.Add);
        // Ads are not initialised until the engine has run, so the fetched notification arrives,
        // exactly once, during the first three seconds.
        Assert.False(AdsCenter.IsInitialized);
        Engine.Run(3);
        Assert.True(AdsCenter.Instance.IsRewardedReady);
        Assert.Equal(new[] { true }, fetched);

        Do("click ShopButton");
        // A skipped and a failed video each leave the counter at X3, end on a failure haptic and
        // award no experience.
        foreach (var result in new[] { ShowResult.Skipped, ShowResult.Failed })
        {
            Advertisement.nextResult = result;
            Engine.Printed.Clear();
            Assert.Contains("NinjaAds: X3", Do("click ShopRewardedButton", "click NinjaButton", "wait 0.1"));
            Assert.Equal("Haptic: Failure", Engine.Printed.Last());
            Assert.Equal("AllSounds", Snapshot);
            Assert.Equal(0, PlayerXPManager.Instance.get(PlayerXPValue.Exp));
        }
        // Only a finished video brings the counter down to X2. The log then holds five rewarded
        // videos: two in each unpaid pass and the final one.
        Advertisement.nextResult = ShowResult.Finished;
        Assert.Contains("NinjaAds: X2", Do("click NinjaButton", "wait 0.1"));
        Assert.Equal(Enumerable.Repeat("rewardedVideo", 5), Advertisement.shown);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ScreensShowInterstitialsUntilNoAdsIsOwned()
    {
        Open();
        Do("click SettingsButton");
        // Opening settings shows one interstitial, and the end-game display shows a second one and
        // answers true.
        Assert.Equal(new[] { "video" }, Advertisement.shown);
        Assert.True(EndGameDisplay());
        Assert.Equal(2, Advertisement.shown.Count);

        // Caching 1 under the no-ads bundle key marks no-ads as owned. After that, settings, the
        // arena end screen and the level end screen must show no ad.
        DataCache.CacheValue(1, AdsManager.noAdsBundle);
        Advertisement.shown.Clear();
        Do("click SettingsBackButton", "click SettingsButton", "click SettingsBackButton");
        // Setting the arena level and the EndArena status opens the arena end-of-round screen
        // without playing a round.
        GameManager.Instance.levelManager.currentLevel.level = Assets.ArenaLevel;
        GameManager.Instance.status = GameStatus.EndArena;
        Engine.Run(4);
        Do("click ArenaHomeButton", "wait 0.1", "click PlayButton", "wait 1");
        // Wins the level on the copter directly so the level end screen appears.
        GameManager.Instance.levelManager.currentLevel.currentCopter.GetComponent<CopterLifeController>().win(true);
        Assert.Contains("[button] PlayButton", Do("wait 9", "click EndHomeButton"));
        Assert.Empty(Advertisement.shown);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LoadedStoreShowsThePackAndNoAdsPrices()
    {
        Open();
        // The gold pack's price appears on the third shop page, reached by two clicks on next.
        Assert.Contains("GoldPackPrice: $2.99", Do("click ShopButton", "wait 0.1", "click ShopNextButton", "click ShopNextButton"));
        Assert.Contains("[button] BuyNoAdsButton\n  BuyNoAdsPrice: $1.99", Do("click ShopBackButton", "click SettingsButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PurchasesFailUnpaidAndOncePaidUnlockThePackAndKeepNoAds()
    {
        Open();
        Engine.Printed.Clear();
        Do("click ShopButton", "wait 0.1", "click ShopNextButton", "click ShopNextButton", "click GoldPackButton", "wait 0.1");
        // Skip(1) drops the first printed line. Without paying, the goldpack purchase is reported
        // as failed, followed by a failure haptic, and Gold stays locked.
        Assert.Equal(new[] { "Store: the purchase of goldpack failed", "Haptic: Failure" }, Engine.Printed.Skip(1));
        Assert.False(Item("Gold").isUnlocked());
        Engine.Printed.Clear();
        Assert.Contains("[button] BuyNoAdsButton", Do("click ShopBackButton", "click SettingsButton", "click BuyNoAdsButton", "wait 0.1"));
        Assert.Equal("Haptic: Failure", Engine.Printed.Last());
        Assert.False(Ads.hasNoAds);

        // With paying on, buying no-ads hides its button, and the end-game display then answers
        // false without showing an ad.
        UnityPurchasing.paying = true;
        Assert.DoesNotContain("BuyNoAdsButton", Do("click BuyNoAdsButton", "wait 0.1"));
        Assert.True(Ads.hasNoAds);
        Advertisement.shown.Clear();
        Assert.False(EndGameDisplay());
        Assert.Empty(Advertisement.shown);
        string shop = Do("click SettingsBackButton", "click ShopButton", "click GoldPackButton", "wait 0.1");
        Assert.True(Item("Gold").isUnlocked());
        Assert.DoesNotContain("GoldLocked", shop);

        // After the restart, the no-ads button is still hidden and Gold is still unlocked.
        Reset();
        Open();
        Assert.DoesNotContain("BuyNoAdsButton", Do("click SettingsButton"));
        Assert.True(Item("Gold").isUnlocked());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RestoreLocksItsButtonWhileRunningThenTellsTheOutcomeAndAppliesWhatItFinds()
    {
        StartGame();
        // With no store prices, the no-ads price shows ~. Restore locks its button and shows
        // Restoring..., then reports failure one tick later.
        UnityPurchasing.storePrices.Clear();
        Engine.Run(3);
        string screen = Do("click SettingsButton", "click RestorePurchasesButton");
        Assert.Contains("BuyNoAdsPrice: ~\n  RestorePurchasesText: Restoring...\n  [button] RestorePurchasesButton (can't be pressed)", screen);
        screen = Do("wait 0.1");
        Assert.Contains("[button] RestorePurchasesButton\n  RestorePurchasesFail: Restore failed", screen);

        Reset();
        Open();
        // Products already owned by the account are applied by restore, which unlocks no-ads and
        // the gold pack.
        UnityPurchasing.owned.AddRange(new[] { "noads", "goldpack" });
        Do("click SettingsButton", "click RestorePurchasesButton");
        screen = Do("wait 0.1");
        Assert.Contains("RestorePurchasesSuccess: Purchases restored", screen);
        Assert.DoesNotContain("BuyNoAdsButton", screen);
        Assert.True(Ads.hasNoAds);
        Assert.True(Item("Gold").isUnlocked());
        Assert.Empty(Engine.Errors);
    }
}
