/*
 * Checks what the menu scene reports to the game services, the cloud store, the shortcuts plugin
 * and the notification service, reading back what those bindings recorded or what was printed. GC
 * and Services reach the game's GameCenterManager and the game services binding, and ids are
 * compared with IdPrefix stripped. Several tests set cached values, plugin flags or a launch
 * shortcut before calling Launch or StartGame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PeldeLix.Libs.JSON;
using PeldeLix.Module;
using PeldeLix.Module.Cache;
using PeldeLix.Modules.Local.LocalNotifications;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>Game services, cloud save, home-screen shortcuts and local notifications.</summary>
public class ServicesTests : MenuTest
{
    const string IdPrefix = "com.peldelix.monstercopter.";
    static GameCenterManager GC => GameManager.Instance.gameCenterManager;
    static GameServices Services => NPBinding.GameServices;

    [Fact]
    public void SignedInPlayerHasScoresAndAchievementsReportedAndOpensTheirScreens()
    {
        // Cached arena bests of score 1200 and round 4, plus finishlevel1 already at 100, are in
        // place before Launch.
        DataCache.CacheValue(1200, "ArenaBestScoreKey");
        DataCache.CacheValue(4, "ArenaBestRoundKey");
        Services.achievements[IdPrefix + "finishlevel1"] = 100;
        Launch();
        // Launch loads four leaderboards and the one achievement already reported.
        Assert.Equal(new[] { "totaldiamonds", "level1", "level2", "level3" }, GC.leaderboards.Select(b => b.GlobalIdentifier.Replace(IdPrefix, "")));
        Assert.Equal(IdPrefix + "finishlevel1", Assert.Single(GC.achievements).GlobalIdentifier);

        // 250 experience shows up as the totaldiamonds score, 700 for Levels[1] as the level2
        // score, and the arena bests under level-1 and level-1.rounds.
        PlayerXPManager.Instance.earnExp(250);
        GC.SendExpForLevel(700, Assets.Levels[1]);
        GC.MarkLevelFinished(Assets.Levels[1]);
        GC.SendArenaScore();
        var scores = new Dictionary<string, long> { { IdPrefix + "totaldiamonds", 250 }, { IdPrefix + "level2", 700 }, { IdPrefix + "level-1", 1200 }, { IdPrefix + "level-1.rounds", 4 } };
        Assert.Equal(scores, Services.scores);
        // Reaching level 2 unlocked Robo: two copters, the first threshold.
        Assert.Equal(new[] { "finishlevel1", "coptersunlocked2", "finishlevel2" }, Services.achievements.Keys.Select(k => k.Replace(IdPrefix, "")));

        // Cleared so that only the lines the two buttons print are compared.
        Engine.Printed.Clear();
        Do("click LeaderboardsButton", "click AchievementsButton");
        Assert.Equal(new[] { "Leaderboard " + IdPrefix + "totaldiamonds (ALL_TIME): 250", "Achievements: " + IdPrefix + "finishlevel1 100%, " + IdPrefix + "coptersunlocked2 100%, " + IdPrefix + "finishlevel2 100%" }, Engine.Printed);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SignedOutPlayerHasOnlyTheArenaScoreSentAndNoScreenOpens()
    {
        // Sign-in fails, so nothing is reported and neither screen opens; only the arena score and
        // rounds log that the player isn't signed in.
        LocalUser.signInSucceeds = false;
        Launch();
        var log = new StringWriter();
        Engine.Log = log;
        PlayerXPManager.Instance.earnExp(250);
        GC.SendExpForLevel(700, Assets.Levels[0]);
        GC.MarkLevelFinished(Assets.Levels[0]);
        GC.SendArenaScore();
        Engine.Printed.Clear();
        Do("click LeaderboardsButton", "click AchievementsButton");
        Assert.Empty(Engine.Printed);
        Assert.Empty(Services.scores);
        Assert.Empty(Services.achievements);
        Assert.Equal(new[] { "GC: Updated arena score: Not signed in.", "GC: Updated arena rounds: Not signed in." },
            log.ToString().Split('\n').Where(l => l.StartsWith("GC:")));
    }

    [Fact]
    public void EachCoptersThresholdReachedIsReportedUpToTheFirstAboveTheCount()
    {
        Launch();
        // With thresholds 1, 5 and 10 and 6 copters unlocked, 1 and 5 are reported and 10 isn't.
        GC.coptersUnlockedAchievementsNumbers = new[] { 1, 5, 10 };
        ShopManager.Instance.nbUnlocked = 6;
        GC.UnlockedCopter();
        Assert.Equal(new[] { "coptersunlocked1", "coptersunlocked5" }, Services.achievements.Keys.Select(k => k.Replace(IdPrefix, "")));
    }

    [Fact]
    public void MenuShowsHalfASecondAfterTheCloudStartsAndTheCacheSyncsThroughIt()
    {
        DataCache.CacheValue(1, "Level2");
        StartGame();
        // The play button isn't there at 1.45 s but is at 1.55 s.
        Engine.Run(1.45f);
        Assert.DoesNotContain("PlayButton", Do());
        Engine.Run(0.1f);
        Assert.Contains("[button] PlayButton", Do());

        var cloud = NPBinding.CloudServices;
        Do("wait 1.5", "click LevelsButton", "click HardcoreModeButton");
        // Picking hardcore stores SelectedGameModeKey in the cloud as JSON, with mode 1 under
        // value.
        Assert.Equal(1, JSONNode.Parse(cloud.store["SelectedGameModeKey"])["value"].AsInt);
        // A change from the server is applied at once: a stored level of 3 becomes the player's
        // level.
        cloud.ChangeExternally(eCloudDataStoreValueChangeReason.SERVER_CHANGE, new Dictionary<string, string> { { "PlayerLevelKey", "{\"value\":3,\"expires\":-1}" } });
        Assert.Equal(3, PlayerXPManager.Instance.get(PlayerXPValue.Level));
        // Keys cached before the cloud was on are copied into it.
        Assert.All(DataCache.getAllKeys(), key => Assert.True(cloud.store.ContainsKey(key)));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShortcutsShowTheLastUnlockedLevelAndStartItInTheirModeFromTheMenu()
    {
        // With level 2 saved as unlocked and a launch from StartNextLevel, the game starts
        // straight in Level2 in normal mode.
        DataCache.CacheJSONObject(new JSONObject { ["unlocked"] = new JSONBool(true) }, "SaveLevel_2");
        QuickActionsPlugin.LaunchFrom("StartNextLevel");
        Launch();
        Assert.Equal(new[] { "Level 2", "Level 1" }, QuickActionsPlugin.shortcuts.Select(s => s.subtitle));
        var levels = GameManager.Instance.levelManager;
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.False(levels.currentLevel.level.isHardCore);
        // A shortcut used while a level is running changes nothing.
        Do("app shortcut StartNextLevelHardcore", "wait 1");
        Assert.False(levels.currentLevel.level.isHardCore);

        SceneManager.LoadScene(Scenes.Menu);
        // From the menu an unknown shortcut does nothing, and StartNextLevel does nothing while
        // playersItem is null.
        Do("wait 0.5", "app shortcut Unknown", "wait 1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        var copter = ShopManager.Instance.playersItem;
        ShopManager.Instance.playersItem = null;
        Do("app shortcut StartNextLevel", "wait 1");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        ShopManager.Instance.playersItem = copter;
        // With the copter restored, the hardcore shortcut starts Level1 in hardcore mode.
        Do("app shortcut StartNextLevelHardcore", "wait 1");
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.True(levels.currentLevel.level.isHardCore);
        Assert.Equal(GameMode.Hardcore, levels.gameMode);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LeavingTheAppSchedulesTheNotifsAndComingBackCancelsThem()
    {
        StartGame();
        var service = NPBinding.NotificationService;
        // allowedTypes stays None through 1.95 s and holds alert, badge and sound by 3 s.
        Engine.Run(1.95f);
        Assert.Equal(NotificationType.None, service.allowedTypes);
        Engine.Run(1.05f);
        Assert.Equal(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound, service.allowedTypes);
        // Pausing the app schedules one notification about a day ahead; resuming cancels it.
        Host.Execute("app pause");
        var notification = Assert.Single(service.scheduled);
        Assert.Equal("Monster Copter", notification.AndroidProperties.ContentTitle);
        Assert.Equal("Your copters are waiting. Come back and fly!", notification.AlertBody);
        Assert.Equal(1, notification.iOSProperties.BadgeCount);
        // The range is -1 to 0 s because the expected time is taken after the notification was
        // scheduled.
        Assert.InRange((notification.FireDate - DateTime.Now.AddDays(1)).TotalSeconds, -1, 0);
        Host.Execute("app resume");
        Assert.Empty(service.scheduled);

        var handler = GameManager.Instance.GetComponent<LocalNotificationHandler>();
        // With badge counting off, quitting runs the close callback and schedules the notification
        // with a badge of 0.
        handler.addBadgeCount = false;
        bool closed = false;
        handler.ExecuteOnApplicationClose(() => closed = true);
        Host.Execute("app quit");
        Assert.True(closed);
        Assert.Equal(0, Assert.Single(service.scheduled).iOSProperties.BadgeCount);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EachNotifFiresAfterItsDurationInItsUnit()
    {
        var handler = new GameObject("Notifications").AddComponent<LocalNotificationHandler>();
        var units = (LOCALNOTIFICATION_UNIT[])Enum.GetValues(typeof(LOCALNOTIFICATION_UNIT));
        // One notification with duration 2 for each unit, in the enum's order.
        handler.notifs = units.Select(u => new Notif(2, u, u.ToString())).ToList();
        DateTime now = DateTime.Now;
        handler.sendLocalNotifications();
        // Results are paired by position, so the enum must list seconds, minutes, hours, days,
        // months and years in this order; now is taken before scheduling, so each fire time is up
        // to a second after its expected one.
        var expected = new[] { now.AddSeconds(2), now.AddMinutes(2), now.AddHours(2), now.AddDays(2), now.AddMonths(2), now.AddYears(2) };
        Assert.All(expected.Zip(NPBinding.NotificationService.scheduled), p => Assert.InRange((p.Second.FireDate - p.First).TotalSeconds, 0, 1));
    }
}
