/*
 * End-to-end tests that launch the program, start a level through host commands, fly it to the
 * finish and check the end-of-level screen, saved level entries, unlocking, experience,
 * leaderboards, analytics and the buttons that lead on. Fly drives the copter with timed stick
 * commands and waits for the Menu scene, so most tests depend on its timings. Some tests call
 * EndGame, Save or unlockNextLevel directly to check star and unlocking rules without flying, and
 * Reset followed by Launch shows progress read back from saved data.
 */
using System.Linq;
using PeldeLix.Module;
using PeldeLix.Module.Cache;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>Tests that win a level from the start command and play the end-of-level screen.</summary>
public class EndLevelTests : MenuTest
{
    static Level Level1 => Assets.Levels[0];
    static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>
    /// Flies the level just started to its finish, along the pickups (high) or under the UFOs
    /// (low), and returns when the Menu is back; waitEnd also lets the end screen finish.
    /// </summary>
    static void Fly(bool low = false, bool waitEnd = true)
    {
        // The low route first holds the stick at 0 0 for 1.2 seconds before both routes hold 1 0.5
        // for seven seconds.
        Do(low ? "stick 0 0" : "", low ? "wait 1.2" : "", "stick 1 0.5", "wait 7");
        // Up to 100 steps of 0.05 s, five seconds in all, wait for the Menu scene; then six more
        // seconds let the end screen play out, or a single 0.05 s step leaves it near its start.
        for (int i = 0; i < 100 && Scene != Scenes.Menu; i++)
            Engine.Run(0.05f);
        Engine.Run(waitEnd ? 6 : 0.05f);
    }

    [Fact]
    public void AWonLevelPlaysTheEndScreenAndSavesTheLevel()
    {
        // With 180 experience saved before launch, this win takes the player to level 2, checked
        // further down.
        DataCache.CacheValue(180, "PlayerExpKey");
        Launch();
        Do("click PlayButton");
        Fly(false, false);
        string screen = Do("wait 0.3");
        Assert.Contains("EndStage: Stage 1", screen);
        // Right after the finish the Next and x2 buttons can't be pressed and the home button is
        // dimmed to alpha 0.65 until the animations end.
        Assert.Contains("[button] EndNextButton (can't be pressed)", screen);
        Assert.Contains("[button] X2DiamondsButton (can't be pressed)", screen);
        Assert.Equal(0.65f, Find<Image>("EndHomeButton").color.a);
        Assert.True(Level1.finished);
        Assert.True(Assets.Levels[1].unlocked);
        Assert.True(DataCache.GetJSONObject("SaveLevel_2")["unlocked"].AsBool);
        Assert.Equal("Level 2", QuickActionsPlugin.shortcuts.First(s => s.type == "StartNextLevel").subtitle);
        // The score first reads 3 and later 53; the 50 added matches the one bonus drawn in white,
        // the pickups star at 100%, while the bonus of the 60% life star stays gray.
        Assert.Contains("EndScore: 3", Do("wait 0.8"));
        screen = Do("wait 2.5");
        Assert.Contains("LifePercentage: 60%\n  LifeBonus: +50\n  [image] PickupsStar Star\n  PickupsPercentage: 100%", screen);
        Assert.Contains("EnemiesPercentage: 0%", screen);
        Assert.Equal(new[] { Color.gray, Color.yellow, Color.gray }, new[] { "Life", "Pickups", "Enemies" }.Select(s => Find<Image>(s + "Star").color));
        Assert.Equal(Color.white, Find<TextMeshProUGUI>("PickupsBonus").color);
        Assert.Equal(Color.gray, Find<TextMeshProUGUI>("LifeBonus").color);
        Engine.Run(0.3f);
        Assert.Equal(10, Engine.Objects.Count(o => o.GetComponent<EasingTransition>() != null));
        screen = Do("wait 0.4");
        Assert.Contains("EndScore: 53\n  EndBestScore: 53", screen);
        Assert.Equal(53, DataCache.GetJSONObject("SaveLevel_1")["bestScore"].AsInt);
        Engine.Run(0.3f);
        // By now the player level, the level's leaderboard score, its finish achievement at 100
        // and the EndGame analytics total are all set.
        Assert.Equal(2, PlayerXPManager.Instance.get(PlayerXPValue.Level));
        Assert.Equal(53, NPBinding.GameServices.scores["com.peldelix.monstercopter.level1"]);
        Assert.Equal(100.0, NPBinding.GameServices.achievements["com.peldelix.monstercopter.finishlevel1"]);
        Assert.Equal(53, Analytics.events.Last(e => e.Key == "EndGame").Value["TotalScore"]);
        screen = Do("wait 3.6");
        Assert.Contains("XPLevel: 2", screen);
        Assert.Contains("[image] GiftItemImage Robo", screen);
        Assert.DoesNotContain("EndBlingBling", screen);
        Assert.Contains("[button] EndNextButton (can't be pressed)", screen);
        // The gift is clicked twice, 1.5 s apart; only then are the Next and x2 buttons pressable
        // and EndBlingBling shown.
        Do("click GiftButton", "wait 1.5", "click GiftButton", "wait 0.5");
        screen = Do();
        Assert.DoesNotContain("GiftButton", screen);
        Assert.Contains("EndBlingBling", screen);
        Assert.Contains("[button] EndNextButton\n", screen);
        Assert.Contains("[button] X2DiamondsButton\n", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EndScreenButtonsDoubleTheExperienceAndLeadOn()
    {
        Launch();
        Do("click PlayButton");
        Fly();
        Engine.Printed.Clear();
        // Fly has already waited out the end screen. Doubling gives 106 experience, twice the
        // score of 53, and the x2 button goes away after one rewarded ad.
        string screen = Do("click X2DiamondsButton", "wait 0.1");
        Assert.Contains("Ad shown: rewardedVideo (Finished)", Engine.Printed);
        Assert.DoesNotContain("X2DiamondsButton", screen);
        Assert.Contains("[button] EndNextButton\n", screen);
        Assert.Equal(106, PlayerXPManager.Instance.get(PlayerXPValue.Exp));
        Assert.Contains("XPCurrent: 106", Do("wait 1.6"));
        Assert.True(Find<ParticleSystem>("DiamondShowerRight").isPlaying);
        // The leaderboard button keeps the end screen open and prints the all-time leaderboard for
        // level 1.
        Assert.Contains("[button] EndNextButton\n", Do("click EndLeaderboardButton"));
        Assert.Contains("Leaderboard com.peldelix.monstercopter.level1 (ALL_TIME): 53", Engine.Printed);

        // Each round below reaches the end screen and leaves it another way: restart, home then
        // the level list, the shop through the copter button, and finally Next into Level2.
        Do("click EndRestartButton", "wait 1");
        Assert.Equal("Level1", Scene);
        Fly();
        Assert.Contains("[button] PlayButton", Do("click EndHomeButton"));
        Do("click LevelsButton", "click Level1Button");
        Fly();
        // The gift is opened first, as in the first test, before the copter button is clicked.
        Do("wait 2.5", "click GiftButton", "wait 1.5", "click GiftButton", "wait 0.5");
        Assert.Contains("[button] ShopBackButton", Do("click EndCopterButton"));
        Do("click ShopPlayButton", "click Level1Button");
        Fly();
        Do("click EndNextButton", "wait 1");
        Assert.Equal("Level2", Scene);
        Assert.Same(Assets.Levels[1], GameManager.Instance.levelManager.currentLevel.level);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ProgressIsReadBackAfterARestartAndAHardcoreWinLeadsToTheNextTwin()
    {
        Launch();
        Do("click PlayButton");
        Fly();
        Reset();
        Launch();
        string screen = Do("click LevelsButton");
        Assert.Contains("LevelUnlockedText: 2 / 3", screen);
        Assert.Contains("[image] Level1Image LevelOneStar", screen);
        Assert.Contains("[button] Level2Button\n", screen);
        Assert.Equal(Color.yellow, Find<Image>("Level1Star2").color);
        // In hardcore mode level 2 stays locked, since only the normal level 1 was won.
        Assert.Contains("[button] Level2HardcoreButton (can't be pressed)", Do("click HardcoreModeButton"));

        Do("click Level1HardcoreButton");
        // The low route collects no pickups here but keeps full life: life reads 100% with the
        // hardcore bonus of +100, and the score is 100.
        Fly(true);
        screen = Do();
        Assert.Contains("[image] EndHardcoreBackground", screen);
        Assert.Contains("LifePercentage: 100%\n  LifeBonus: +100", screen);
        Assert.Contains("EndScore: 100", screen);
        Assert.Equal("Level 2", QuickActionsPlugin.shortcuts.First(s => s.type == "StartNextLevelHardcore").subtitle);
        Do("click EndNextButton", "wait 1");
        Assert.Equal("Level2", Scene);
        Assert.Same(Assets.Levels[1].hardCoreLevel, GameManager.Instance.levelManager.currentLevel.level);

        Reset();
        Launch();
        screen = Do("click LevelsButton");
        Assert.Contains("[button] Level2HardcoreButton\n", screen);
        Assert.Equal("HardcoreOneStar", Find<Image>("Level1HardcoreButton").sprite.name);
        var levels = GameManager.Instance.levelManager;
        Assert.Equal(2, levels.getNbUnlocked());
        Assert.Equal(2, levels.getLastUnlockedLevel(true).number);
        Assert.Equal(2, levels.getLastUnlockedLevel().number);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FewerStarsStickAndALaterRunAddsTheMissingOnesWhileTheBestOnlyRises()
    {
        Launch();
        Do("click PlayButton");
        Fly();
        Assert.Equal(1, Level1.nbStars);
        Assert.True(Level1.collectiblesStar);
        Do("click EndRestartButton");
        Fly(true);
        string screen = Do();
        Assert.Contains("LifePercentage: 100%", screen);
        Assert.Contains("PickupsPercentage: 0%", screen);
        // The low run scores 50 but the best stays 53, and the pickups star from the first run
        // stays lit at 0%; with the new life star the level has 2.
        Assert.Contains("EndScore: 50\n  EndBestScore: 53", screen);
        Assert.Equal(Color.yellow, Find<Image>("PickupsStar").color);
        Assert.Equal(2, Level1.nbStars);
        Assert.True(Level1.lifeStar && Level1.collectiblesStar && !Level1.perfect);
        Assert.Equal(53, DataCache.GetJSONObject("SaveLevel_1")["bestScore"].AsInt);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EndGameStarsStickTheHardcoreLifeStarIsFreeAndThreeArePerfect()
    {
        Launch();
        Do("click LevelsButton", "click Level1Button", "wait 1");
        var run = GameManager.Instance.levelManager.currentLevel;
        // EndGame is called directly with set counts: 3 kills earn only the enemies star.
        run.killedEnemies = 3;
        run.remainingLife = 4;
        run.collectedCollectibles = 2;
        run.EndGame(true);
        Assert.Equal(1, Level1.nbStars);
        Assert.True(Level1.enemiesStar && !Level1.lifeStar && !Level1.collectiblesStar && !Level1.perfect);
        run.killedEnemies = 0;
        run.remainingLife = 5;
        run.collectedCollectibles = 3;
        // A second win with 5 life and 3 pickups adds the other two stars while the enemies star
        // is kept, so the level is perfect.
        run.EndGame(true);
        Assert.Equal(3, Level1.nbStars);
        Assert.True(Level1.perfect);
        run.EndGame(false);
        Assert.False(DataCache.GetJSONObject("SaveLevel_1")["finished"].AsBool);
        Assert.Equal(3, Level1.nbStars);

        run.level = Level1.hardCoreLevel;
        run.remainingLife = 1;
        run.collectedCollectibles = 0;
        // On the hardcore twin one life left is enough for the life star, and the win unlocks
        // level 2's hardcore twin.
        run.EndGame(true);
        Assert.Equal(1, run.level.nbStars);
        Assert.True(run.level.lifeStar);
        Assert.True(Assets.Levels[1].hardCoreLevel.unlocked);
    }

    [Fact]
    public void AHardcoreTwinSavesUnderItsOwnKeyAndUnlockingStopsAtTheLastOrAnUnlockedLevel()
    {
        Launch();
        Level1.Load();
        Engine.Step();
        Level1.hardCoreLevel.bestScore = 7;
        Level1.hardCoreLevel.Save();
        // The hardcore twin saves under its own _hardcore key, and after Reset only it reads the
        // best of 7; the normal level keeps 0.
        Assert.Equal(7, DataCache.GetJSONObject("SaveLevel_1_hardcore")["bestScore"].AsInt);
        Reset();
        Launch();
        Level1.Load();
        Engine.Step();
        Assert.Equal(7, Level1.hardCoreLevel.bestScore);
        Assert.Equal(0, Level1.bestScore);

        var level2 = Assets.Levels[1];
        level2.unlocked = true;
        level2.nbStars = 2;
        level2.Save();
        level2.nbStars = 0;
        var keys = DataCache.getAllKeys();
        Level1.unlockNextLevel();
        Assets.Levels[2].unlockNextLevel(true);
        // Unlocking an already unlocked level 2 leaves it with the saved 2 stars and adds no cache
        // key, and the last level has nothing after it to unlock.
        Assert.Equal(2, level2.nbStars);
        Assert.Equal(keys, DataCache.getAllKeys());
        Do("click LevelsButton");
        var buttons = GameManager.Instance.levelManager.levelsUI;
        // The last level button is put at the front of the list; hardcore unlocking from level 1
        // still saves level 2's hardcore twin as unlocked.
        buttons.Insert(0, buttons.Last());
        Level1.unlockNextLevel(true);
        Assert.True(DataCache.GetJSONObject("SaveLevel_2_hardcore")["unlocked"].AsBool);
    }

    [Fact]
    public void EachStarShowsItsTruncatedPercentageAndOnlyAFullStarAddsItsBonus()
    {
        Launch();
        Do("click PlayButton", "wait 1");
        var run = GameManager.Instance.levelManager.currentLevel;
        foreach (var enemy in GameObject.Find("Enemies").GetComponentsInChildren<EnemyLife>())
            enemy.transform.SetParent(null);
        run.StartLevel(run.level);
        run.collectedCollectibles = 2;
        run.currentCopter.GetComponent<CopterLifeController>().win(true);
        string screen = Do("wait 9");
        Assert.Contains("LifePercentage: 100%", screen);
        Assert.Contains("PickupsPercentage: 66%", screen);
        Assert.Contains("EnemiesPercentage: 100%", screen);
        // 2 of 3 pickups is 66.7%, shown truncated as 66%, and its bonus stays gray while the full
        // enemies star's bonus is white.
        Assert.Contains("EndScore: 102", screen);
        Assert.Equal(Color.gray, Find<TextMeshProUGUI>("PickupsBonus").color);
        Assert.Equal(Color.white, Find<TextMeshProUGUI>("EnemiesBonus").color);
    }

    [Fact]
    public void AnimateExpListsEachLevelGained()
    {
        Launch();
        Do("click ShopButton");
        PlayerXPManager.Instance.earnExp(1000);
        // 1000 experience crosses three levels, listed as 2, 3 and 4; 10 more crosses none and
        // gives an empty list.
        Assert.Equal(new[] { 2, 3, 4 }, Menus.shopXpUi.AnimateExp(1000, 0.2f, false, null, null, null));
        PlayerXPManager.Instance.earnExp(10);
        Assert.Empty(Menus.shopXpUi.AnimateExp(10, 0.2f, false, null, null, null));
        Engine.Run(3);
        Assert.Empty(Engine.Errors);
    }
}
