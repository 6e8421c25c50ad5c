/*
 * Drives the main menu through text commands with `Do`, which returns the screen as text, and
 * checks both that text and the `ShopManager`, `PlayerXPManager` and achievement singletons. The
 * shop is covered by selecting, unlocking by ads, links, purchases and levels, the rewarded bonus
 * and popup, achievements, and levelling. Each test calls `Launch` before its first command. A
 * `Reset` followed by `Launch` checks that a selection, an unlock or a seen badge survives a
 * restart.
 */
using System.Collections.Generic;
using System.Linq;
using PeldeLix.Module;
using PeldeLix.Module.Cache;
using PeldeLix.Module.ShopLocal;
using UnityEngine;
using UnityEngine.StandIn;
using VoxelBusters.NativePlugins;
using Xunit;
using Achievement = PeldeLix.Module.ShopLocal.Achievement;

public class ShopTests : MenuTest
{
    static PeldeLix.Module.ShopLocal.ShopManager Shop => PeldeLix.Module.ShopLocal.ShopManager.Instance;
    /// <summary>
    /// `First` throws if no shop item has this name, and it returns the very instance held in
    /// `shopItems`, so `Assert.Same` compares identity.
    /// </summary>
    static ShopItem Item(string name) => Shop.shopItems.First(i => i.name == name);
    static PlayerXPManager XP => PlayerXPManager.Instance;

    [Fact]
    public void ShopListsEachCopterOnItsPageAndTheArrowsFollowThePage()
    {
        Launch();
        string page = Do("click ShopButton", "wait 0.1");
        // Only Classic is unlocked at launch, so the counter reads 1 over the shop's total.
        Assert.Contains("ShopUnlockedText: 1 / 8", page);
        Assert.Contains("[image] ClassicImage Classic\n  [image] ClassicSelected Selected", page);
        // The `X` figure counts the ads still to watch, since two clicks on Ninja later leave X1.
        Assert.Contains("[image] NinjaLocked Lock\n  NinjaAds: X3", page);
        Assert.Contains("SharkAds: X2", page);
        // On the first page the previous arrow is disabled and the last page disables the next
        // arrow, so the arrows follow the page index.
        Assert.Contains("[button] ShopPrevButton (can't be pressed)", page);
        Assert.DoesNotContain("RoboButton", page);
        page = Do("click ShopNextButton");
        Assert.Contains("[image] RoboLocked Lock\n  [image] RoboProgress Progress 0%", page);
        Assert.DoesNotContain("NinjaButton", page);
        page = Do("click ShopNextButton");
        Assert.Contains("[image] GoldPackLocked Lock\n  GoldPackPrice: $2.99", page);
        Assert.Contains("[button] ShopPrevButton\n", page);
        Assert.Contains("[button] ShopNextButton (can't be pressed)", page);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ClickingAnUnlockedCopterSelectsItForGoodAndTheShopReopensOnItsPage()
    {
        Launch();
        // Clicking Bird opens its link, and waiting 1.2 s lets its unlock land before Classic is
        // selected again.
        Do("click ShopButton", "click ShopNextButton", "click ShopNextButton", "click BirdButton", "wait 1.2");
        Do("click ShopPrevButton", "click ShopPrevButton", "click ClassicButton");
        Assert.Same(Item("Classic"), Shop.playersItem);
        // Bird is now unlocked, so clicking it selects it instead of trying to unlock it.
        string screen = Do("click ShopNextButton", "click ShopNextButton", "click BirdButton");
        Assert.Contains("[image] BirdSelected Selected", screen);
        Assert.Same(Item("Bird"), GameManager.Instance.shopManager.playersItem);
        Assert.Equal("Bird", Shop.playersItem.prefab.name);
        Do("click ShopPrevButton", "click ShopBackButton", "click ShopButton");
        // The shop reopens on page 2, Bird's page, even though page 1 was the last one viewed
        // before closing.
        Assert.Equal(2, Menus.shopScrollView._currentPage);

        // After a restart the selected copter is still Bird, so the selection is stored.
        Reset();
        Launch();
        Assert.Equal("Bird", Shop.playersItem.name);
        Assert.Contains("[image] BirdSelected Selected", Do("click ShopButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LockedCoptersTryTheirWayToUnlock()
    {
        Launch();
        // Each click on a locked Ninja counts one ad, taking X3 down to X1 after two clicks.
        Do("click ShopButton", "click NinjaButton", "click NinjaButton");
        Assert.Contains("NinjaAds: X1", Do());
        Assert.False(Item("Ninja").isUnlocked());
        // The third ad unlocks Ninja, selects it and reports the two-copters achievement at 100.
        string screen = Do("click NinjaButton");
        Assert.Contains("ShopUnlockedText: 2 / 8", screen);
        Assert.Contains("[image] NinjaSelected Selected", screen);
        Assert.Equal(100.0, NPBinding.GameServices.achievements["com.peldelix.monstercopter.coptersunlocked2"]);

        // Clearing the printed log means `Contains` sees only output from the Bird click.
        Engine.Printed.Clear();
        Do("click ShopNextButton", "click ShopNextButton", "click BirdButton", "wait 0.5");
        Assert.Contains("Open URL: https://example.com/follow", Engine.Printed);
        // Bird stays locked 0.5 s after its link opens and is unlocked by 1.1 s.
        Assert.False(Item("Bird").isUnlocked());
        Do("wait 0.6");
        Assert.True(Item("Bird").isUnlocked());

        // The last word of each entry is the item and gets `Button` appended, while earlier words
        // are clicked as given, so "ShopPrevButton Tank" becomes "click ShopPrevButton", "click
        // TankButton", "wait 0.1".
        foreach (var clicks in new[] { "GoldPack", "Gold", "ShopPrevButton Tank" })
        {
            Engine.Printed.Clear();
            string name = clicks.Split(' ').Last();
            Do(clicks.Split(' ').Select(c => "click " + (c == name ? c + "Button" : c)).Concat(new[] { "wait 0.1" }).ToArray());
            // A purchase that does not go through ends with a failure haptic and leaves the item
            // locked.
            Assert.Equal("Haptic: Failure", Engine.Printed.Last());
            Assert.False(Item(name).isUnlocked());
        }
        // Classic, Ninja and Bird are the three unlocked copters.
        Assert.Equal(3, Shop.nbUnlocked);
    }

    [Fact]
    public void LevelsReachedUnlockTheirCoptersAndTheArenaAndTheUnlockWaitsToBeSeen()
    {
        Launch();
        Do("click ShopButton");
        // With level 1 needing 200, 250 XP gives level 2 with 250 - 200 = 50 left over, and level
        // 2 needs 250.
        XP.earnExp(250);
        Assert.Equal(2, XP.get(PlayerXPValue.Level));
        Assert.Equal(50, XP.get(PlayerXPValue.Exp));
        Assert.Equal(250, XP.get(PlayerXPValue.LevelExp));
        Assert.True(Item("Robo").isUnlocked());
        Assert.True(ArenaState.isUnlocked);
        Assert.Equal(250, NPBinding.GameServices.scores[GameCenterManager.TotalLeaderboardName]);
        // The Robo unlock counts as one new item until its page has been shown for about a second.
        Assert.Equal(1, Shop.newItemsToSee);
        Assert.Contains("[image] RoboNew New", Do("click ShopNextButton"));
        Engine.Run(1.1f);
        Assert.Equal(0, Shop.newItemsToSee);
        Assert.DoesNotContain("RoboNew", Do());

        Reset();
        Launch();
        string screen = Do("click ShopButton");
        // The fill reads 50 / 250 = 20 %, and the cleared badge stays cleared after the restart.
        Assert.Contains("XPLevel: 2\n  [image] XPFill XPFill 20%\n  XPCurrent: 50\n  XPRequired: 250\n  XPNextLevel: 3\n  [image] XPGift Gift", screen);
        Assert.Contains("ShopUnlockedText: 2 / 8", screen);
        Assert.Equal(0, Shop.newItemsToSee);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShopRewardedBonusGivesExperienceAndShowsEachGiftThenTheCopterAndTheArena()
    {
        Launch();
        Do("click ShopButton", "click ShopRewardedButton");
        // Sound is off while the rewarded ad plays and comes back two frames later.
        Assert.Equal("NoSounds", Snapshot);
        Engine.Step(2);
        Assert.Equal("AllSounds", Snapshot);
        // The bonus takes level 1 to level 3 with 50 left, which is 200 + 250 + 50 = 500 XP; the
        // fill shows 50 / 300 rounded to 17 %.
        Assert.Equal(3, XP.get(PlayerXPValue.Level));
        string screen = Do("wait 3");
        Assert.Contains("XPLevel: 3\n  [image] XPFill XPFill 17%\n  XPCurrent: 50\n  XPRequired: 300", screen);
        Assert.Contains("[image] GiftItemImage Robo", screen);
        var gift = Menus.animationController;
        // Each gift takes one click to open and one to close, giving Show, Open, Close per gift
        // for Robo and then Ghost.
        Do("click GiftButton", "wait 0.5");
        Assert.True(gift.confettis[0].isPlaying);
        Assert.Contains("[image] GiftItemImage Ghost", Do("click GiftButton", "wait 0.5"));
        screen = Do("click GiftButton", "wait 0.5", "click GiftButton", "wait 0.4");
        Assert.DoesNotContain("GiftButton", screen);
        Assert.Contains("[button] GhostButton", screen);
        Assert.Equal(new[] { "Show", "Open", "Close", "Show", "Open", "Close" }, gift.unlockedGiftAnimator.triggerLog);
        // After the gifts, a further second brings the game back to the main menu and plays the
        // arena unlock animation once.
        Engine.Run(1f);
        Assert.Equal(GameStatus.MainMenu, GameManager.Instance.status);
        Assert.True(Menus.arenaUnlockAnimator.enabled);
        Assert.True(ArenaState.hasBeenAnimated);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RewardedPopupShowsTheCopterWithFewestAdsLeftAndCallsBackOnce()
    {
        Launch();
        var results = new List<bool>();
        // The popup offers Shark at X2 over Ninja at X3, the copter with the fewest ads left.
        Menus.rewardedPopupController.ShowPopup(results.Add);
        Assert.Contains("RewardedRemaining: X2", Do("wait 0.1"));
        Assert.Contains("RewardedRemaining: X1", Do("click RewardedWatchButton", "wait 0.1"));
        Do("click RewardedWatchButton", "wait 0.1");
        Assert.True(Item("Shark").isUnlocked());
        Assert.Contains("Open", Menus.rewardedPopupController.unlockedGiftAnimator.triggerLog);
        // The callback waits for the unlock animation's second, fires `true` once, and closing the
        // popup adds nothing.
        Assert.Empty(results);
        Engine.Run(1f);
        Assert.Equal(new[] { true }, results);
        Assert.DoesNotContain("RewardedWatchButton", Do("click RewardedCloseButton", "wait 0.5"));
        Assert.Equal(new[] { true }, results);

        // A skipped ad does not count, so Ninja stays at X3.
        UnityEngine.Advertisements.Advertisement.nextResult = UnityEngine.Advertisements.ShowResult.Skipped;
        Menus.rewardedPopupController.ShowPopup(results.Add);
        Assert.Contains("RewardedRemaining: X3", Do("wait 0.1", "click RewardedWatchButton", "wait 0.1"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AchievementsUnlockOnTheirKeyOrWhenTheStatReachesTheAmount()
    {
        Launch();
        var robo = Item("Robo").achievement;
        // Robo's achievement stays locked until its key is marked, and marking the key unlocks it
        // at once.
        robo.checkUnlock();
        Assert.False(Item("Robo").isUnlocked());
        Achievement.markAchivementKey("Level2");
        Assert.True(Item("Robo").isUnlocked());
        Assert.False(Item("Tank").isUnlocked());
        // 750 XP is exactly 200 + 250 + 300, reaching level 4, which unlocks Tank.
        XP.earnExp(750);
        Assert.True(Item("Tank").isUnlocked());

        var copters = new List<ShopCopter>();
        // Two copters share the category "Collected" and an amount of 40: one goes by the
        // cumulative total, the other by the best value.
        foreach (var type in new[] { AchievementType.Cumulative, AchievementType.Best })
        {
            var achievement = ScriptableObject.CreateInstance<Achievement>();
            achievement.type = type;
            achievement.category = "Collected";
            achievement.amount = 40;
            var copter = ScriptableObject.CreateInstance<ShopCopter>();
            copter.name = type.ToString();
            copter.unlockType = UnlockType.Achievement;
            copter.achievement = achievement;
            copter.Init();
            copters.Add(copter);
        }
        // The cumulative copter stays locked, so its total reads 30 below 40, while the best value
        // of 45 unlocks the other.
        PlayerStats.incrementStatsValue(30, "Collected");
        PlayerStats.setStatsValue(45, "Collected", true);
        copters.ForEach(c => c.achievement.checkUnlock());
        Assert.Equal(new[] { false, true }, copters.Select(c => c.isUnlocked()));
        // Adding 20 brings the total to 50, past 40.
        PlayerStats.incrementStatsValue(20, "Collected");
        copters[0].achievement.checkUnlock();
        Assert.True(copters[0].isUnlocked());
    }

    [Fact]
    public void UnlockChangesNothingTwiceAndAPackUnlocksThePremiumCoptersOfItsBundle()
    {
        Launch();
        var unlocked = new List<ShopItem>();
        PeldeLix.Module.Notification.NotificationCenter.Default.Subscribe<ShopItem>(PeldeLix.Module.ShopLocal.ShopManager.UnlockedItemNotification, unlocked.Add);
        // Classic is already unlocked and Ninja's second unlock repeats the first, so only one
        // notification is sent and the count is 2.
        Item("Classic").Unlock();
        Item("Ninja").Unlock();
        Item("Ninja").Unlock();
        Assert.Equal(2, Shop.nbUnlocked);
        Assert.Equal(new[] { Item("Ninja") }, unlocked);

        // The pack unlocks Gold and posts Gold, but not itself, and the selection stays on Ninja;
        // a second call changes nothing.
        Item("GoldPack").Unlock(true, false);
        Assert.True(Item("Gold").isUnlocked());
        Assert.Equal(3, Shop.nbUnlocked);
        Assert.Same(Item("Ninja"), Shop.playersItem);
        Item("GoldPack").Unlock(true, false);
        Assert.Equal(new[] { Item("Ninja"), Item("Gold") }, unlocked);
    }

    [Fact]
    public void EarningExperienceCanGoUpSeveralLevelsAtOnce()
    {
        Launch();
        // 1000 XP passes 200, 250 and 300 to reach level 4 with 250 left out of the 350 it needs,
        // marking every level key on the way.
        XP.earnExp(1000);
        Assert.Equal(4, XP.get(PlayerXPValue.Level));
        Assert.Equal(250, XP.get(PlayerXPValue.Exp));
        Assert.Equal(350, XP.get(PlayerXPValue.LevelExp));
        Assert.All(new[] { "Level2", "Level3", "Level4" }, key => Assert.True(Achievement.checkAchievementKey(key)));
        Assert.True(Item("Ghost").isUnlocked());
    }
}
