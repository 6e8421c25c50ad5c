/*
 * Menu-scene tests plus the MenuTest base used by the level tests: Launch starts the program and
 * runs three seconds past the splash, and Do feeds host commands and appends the resulting screen
 * text so assertions can read both. Tests cover the splash fade and music, each main-menu screen
 * and its analytics page event, which UI groups each status shows, sound settings kept across
 * restarts, level selection states, the first-play path and the values of analytics events. Values
 * cached before Launch act as progress from an earlier run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLix.Module.Cache;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>Tests that start the program and play its Menu scene.</summary>
public abstract class MenuTest : GameTest
{
    /// <summary>Starts the program and lets the splash go.</summary>
    protected static void Launch()
    {
        StartGame();
        Engine.Run(3);
    }

    /// <summary>Runs host commands; returns what they printed, then the screen.</summary>
    protected static string Do(params string[] commands)
    {
        // Commands run in order and their outputs are joined before the screen is added, so the
        // returned string always ends with the screen.
        string output = string.Concat(commands.Select(Host.Execute));
        return output + Host.Execute("screen");
    }

    protected static MenusUIManager Menus => GameManager.Instance.menusUiManager;
    /// <summary>
    /// Name of the snapshot on the master mixer group, used to read which sound setting is active.
    /// </summary>
    protected static string Snapshot => SoundManager.Instance.masterGroup.audioMixer.snapshot.name;
    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}

public class MenuTests : MenuTest
{
    [Fact]
    public void LaunchFadesTheSplashToTheMenuWithHomeMusicAndKeepsOneGameManager()
    {
        StartGame();
        Engine.Step();
        var splash = Find<Image>("Splash");
        Engine.Run(2f);
        // Two seconds in, the splash is mid-fade with alpha between 0.35 and 0.65; 0.6 s later it
        // is gone.
        Assert.InRange(splash.color.a, 0.35f, 0.65f);
        Engine.Run(0.6f);
        Assert.Null(GameObject.Find("Splash"));
        Assert.Contains("[button] PlayButton", Do());
        var game = GameManager.Instance;
        var music = Camera.main.GetComponent<AudioSource>();
        Assert.Equal(SoundManager.Instance.homeMusic, music.clip);
        Assert.True(music.isPlaying);
        Assert.Equal("AllSounds", Snapshot);

        // Reloading the Menu scene must keep the same GameManager, exactly one of them, with the
        // music still playing.
        SceneManager.LoadScene(Scenes.Menu);
        Engine.Run(0.5f);
        Assert.Same(game, GameManager.Instance);
        Assert.Single(Engine.Objects, o => o.GetComponent<GameManager>() != null);
        Assert.True(Camera.main.GetComponent<AudioSource>().isPlaying);
        Assert.Contains("[button] PlayButton", Do());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MainMenuButtonsOpenEachScreenAndBackAndSendEachPage()
    {
        // Both values are cached before launch; with them the arena button opens the arena shop
        // later in this test.
        DataCache.CacheValue(1, "Level2");
        DataCache.CacheValue(true, "ArenaUnlockedAnimatedKey");
        Launch();
        string shop = Do("click ShopButton");
        Assert.Contains("[button] ShopPlayButton", shop);
        Assert.DoesNotContain("[button] PlayButton", shop);
        Assert.Contains("[button] PlayButton", Do("click ShopBackButton"));
        Assert.Contains("[button] LevelsBackButton", Do("click LevelsButton"));
        Do("click LevelsBackButton");
        string settings = Do("click SettingsButton");
        Assert.Contains("[button] SettingsBackButton", settings);
        Assert.Contains("[button] PlayButton", settings);
        Assert.DoesNotContain("SettingsBackButton", Do("click SettingsBackButton"));
        string arena = Do("click ArenaButton");
        Assert.Contains("[button] ShopArenaPlayButton", arena);
        Assert.DoesNotContain("[button] ShopPlayButton", arena);
        var pages = Analytics.events.Where(e => e.Key == "ShowPage").Select(e => (string)e.Value["Page"]);
        // Going back from each screen sends MainMenu again, so the pages alternate with MainMenu.
        Assert.Equal(new[] { "MainMenu", "Shop", "MainMenu", "LevelSelection", "MainMenu", "Settings", "MainMenu", "ShopArena" }, pages);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UpdateUIHidesEveryGroupNotShownAndSettingsKeepsTheMainMenu()
    {
        Launch();
        var groups = new Dictionary<string, List<GameObject>> {
            { "main", Menus.mainMenuObjects }, { "shop", Menus.shopObjects }, { "settings", Menus.settingsObjects },
            { "levels", Menus.levelSelectionObjects }, { "end", Menus.endGameObjects }, { "lost", Menus.endGameLostObjects }, { "arena", Menus.endArenaObjects } };
        var shown = new Dictionary<GameStatus, string> {
            { GameStatus.MainMenu, "main" }, { GameStatus.Shop, "shop" }, { GameStatus.ShopArena, "shop" }, { GameStatus.Settings, "main settings" },
            { GameStatus.LevelSelection, "levels" }, { GameStatus.InGame, "" }, { GameStatus.EndGame, "end" }, { GameStatus.EndGameLost, "lost" },
            { GameStatus.EndRound, "arena" }, { GameStatus.EndArena, "arena" }, { GameStatus.EndLevel, "" } };
        // For each status, a UI group is fully active exactly when its name is in that status's
        // entry; Settings shows the main group too, and InGame and EndLevel show none.
        foreach (var status in shown)
        {
            GameManager.Instance.status = status.Key;
            foreach (var group in groups)
                Assert.True(status.Value.Split(' ').Contains(group.Key) == group.Value.All(o => o.activeSelf), status.Key + " " + group.Key);
        }
    }

    [Fact]
    public void SettingsShowAndHideTheirPanelAndTheSoundChoicesStayAfterARestart()
    {
        Launch();
        Do("click SettingsButton");
        var settings = Menus.GetComponentInChildren<SettingsManager>();
        Assert.True(settings.animator.GetBool("Show"));
        // Music off gives FxOnly; FX off as well gives NoSounds.
        Do("click MusicButton");
        Assert.Equal("FxOnly", Snapshot);
        Assert.Contains("[image] MusicIcon MusicOff", Do("click FXButton"));
        Assert.Equal("NoSounds", Snapshot);
        Assert.Contains("[image] FXIcon FXOff", Do());
        Do("click SettingsBackButton");
        Assert.False(settings.animator.GetBool("Show"));

        Reset();
        Launch();
        Assert.Equal("NoSounds", Snapshot);
        // After a restart the saved snapshot is applied while the listener volume stays at 1.
        Assert.Equal(1f, AudioListener.volume);
        string screen = Do("click SettingsButton");
        Assert.Contains("[image] MusicIcon MusicOff", screen);
        Assert.Contains("[image] FXIcon FXOff", screen);

        // The menu reloaded after a level shows the same choices.
        Do("click SettingsBackButton", "wait 0.1", "click PlayButton", "wait 1");
        // Winning directly through the copter's life controller brings the menu back after the end
        // screen, and the settings there still show both sounds off.
        GameManager.Instance.levelManager.currentLevel.currentCopter.GetComponent<CopterLifeController>().win(true);
        screen = Do("wait 9", "click EndHomeButton", "wait 0.1", "click SettingsButton");
        Assert.Contains("[image] MusicIcon MusicOff", screen);
        Assert.Contains("[image] FXIcon FXOff", screen);
    }

    [Fact]
    public void LevelSelectionShowsEachLevelsStateAndKeepsTheMode()
    {
        var levels = Assets.Levels;
        levels[0].unlocked = levels[0].finished = levels[0].perfect = true;
        levels[0].lifeStar = levels[0].collectiblesStar = levels[0].enemiesStar = true;
        // Saved before launch: level 1 perfect with all three stars, level 2 finished with only
        // the pickups star.
        levels[0].Save();
        levels[1].unlocked = levels[1].finished = levels[1].collectiblesStar = true;
        levels[1].nbStars = 1;
        levels[1].Save();
        Launch();
        string screen = Do("click LevelsButton");
        Assert.Contains("LevelUnlockedText: 2 / 3", screen);
        Assert.Contains("[image] Level1Image LevelPerfect", screen);
        Assert.Contains("[image] Level2Image LevelOneStar", screen);
        // Of level 2's star images only the second, the pickups star, is yellow.
        Assert.Equal(new[] { Color.gray, Color.yellow, Color.gray }, Enumerable.Range(1, 3).Select(i => Find<Image>("Level2Star" + i).color));
        Assert.Equal(Color.yellow, Find<Image>("Level1Star1").color);
        screen = Do("click LevelNextButton");
        // The next page shows level 3 locked and a SOON placeholder.
        Assert.Contains("[button] Level3Button (can't be pressed)", screen);
        Assert.Contains("[button] SoonButton (can't be pressed)", screen);
        Assert.Contains("SoonName: SOON", screen);

        Do("click HardcoreModeButton");
        Assert.Equal(1f, Find<Image>("Level1Image").color.a);
        // Switching to hardcore fades the normal images from alpha 1 to 0 over 0.6 seconds and
        // shows the hardcore buttons.
        Engine.Run(0.6f);
        Assert.Equal(0f, Find<Image>("Level1Image").color.a);
        Assert.Equal(1f, Find<Image>("Level1HardcoreButton").color.a);
        Assert.Equal(0f, Find<Image>("NormalBackground").color.a);
        Assert.Equal("HardcoreUnlocked", Find<Image>("Level1HardcoreButton").sprite.name);

        Reset();
        Launch();
        screen = Do("click LevelsButton");
        // The chosen hardcore mode survives a restart.
        Assert.Contains("[button] HardcoreModeButtonSelected", screen);
        Assert.Equal(0f, Find<Image>("Level1Image").color.a);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FirstPlayStartsLevelOneThenPlayOpensTheShop()
    {
        Launch();
        Do("click PlayButton");
        // Without FirstGameStarted saved, Play shows the loading canvas and loads Level1 within
        // half a second.
        Assert.True(Menus.LoadingCanvas.activeSelf);
        Engine.Run(0.5f);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);

        // Once the first level has started, the game has saved that it did.
        Reset();
        // With FirstGameStarted saved, Play opens the shop and the Menu scene stays.
        DataCache.CacheValue(1, "FirstGameStarted");
        Launch();
        Assert.Contains("[button] ShopBackButton", Do("click PlayButton"));
        Engine.Run(0.5f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AnalyticsSendOneEventPerCallWithItsValues()
    {
        var analytics = new GameObject("Analytics").AddComponent<AnalyticsManager>();
        var level = Assets.Levels[0];
        level.Load();
        var copter = Assets.ShopCopters[1];
        // EndGame gets the level, copter and counts; its event carries the level number as a
        // string, the copter's name, the time and the total score passed in.
        analytics.EndGame(true, level, copter, 3, 2, 61.5f, 7, 2, 4, 900);
        analytics.EarnExp(500, true);
        analytics.ShowPage(GameStatus.Shop);
        analytics.printRewarded("Shop", new Dictionary<string, object> { { "Remaining", 2 } });
        analytics.SelectCopter(copter);
        analytics.SkinUnlock(copter);
        analytics.StartGame(level.hardCoreLevel);
        // Each call sends one event, in call order.
        Assert.Equal(new[] { "EndGame", "EarnExp", "ShowPage", "Rewarded", "SelectCopter", "SkinUnlock", "StartGame" }, Analytics.events.Select(e => e.Key));
        var values = Analytics.events.Select(e => e.Value).ToList();
        Assert.Equal("1", values[0]["Level"]);
        Assert.Equal("Ninja", values[0]["Copter"]);
        Assert.Equal(61.5f, values[0]["Time"]);
        Assert.Equal(900, values[0]["TotalScore"]);
        Assert.Equal(true, values[1]["IsReward"]);
        Assert.Equal("Shop", values[2]["Page"]);
        Assert.Equal(2, values[3]["Remaining"]);
        Assert.Equal("Shop", values[3]["Placement"]);
        Assert.Equal("Rewarded", values[5]["UnlockType"]);
        // A hardcore level is reported with a _hardcore suffix on its number.
        Assert.Equal("1_hardcore", values[6]["Level"]);
    }
}
