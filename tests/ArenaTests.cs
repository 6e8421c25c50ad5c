/*
 * Plays the arena mode through scripted clicks and engine steps to check its rules. The arena
 * unlocks at level 2 with a one-time animation, and rounds spawn enemies and count down. Hearts
 * carry over between rounds, the end-of-round screen tallies and saves scores, and a watched ad
 * buys back a heart. Tests shorten rounds through Assets.ArenaVars and seed progress through
 * DataCache before starting, and they move the copter by hand so it takes hits. Results are read
 * from GameManager.Instance.arenaState, the screen text returned by Do, Animator trigger logs and
 * the scores kept by the game services.
 */
using System.Collections.Generic;
using System.Linq;
using PeldeLix.Module;
using PeldeLix.Module.Cache;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using VoxelBusters.NativePlugins;
using Xunit;

/// <summary>The arena: unlock, rounds in the arena scenes, and the end-of-round screen.</summary>
public class ArenaTests : MenuTest
{
    static ArenaState Arena => GameManager.Instance.arenaState;
    /// <summary>
    /// FindObjectOfType returns null once the copter is destroyed, and HitUntil relies on this to
    /// stop.
    /// </summary>
    static CopterLifeController Copter => Object.FindObjectOfType<CopterLifeController>();
    static Transform Enemies => GameObject.Find("Enemies").transform;
    static InGameUIManager Hud => GameManager.Instance.levelManager.currentLevel.inGameUiManager;

    /// <summary>Starts the program; the main menu is usable 3 s later.</summary>
    static void Open()
    {
        StartGame();
        Engine.Run(3);
    }

    /// <summary>Level 2 reached and its unlock seen; the arena starts from the main menu through its shop.</summary>
    static string StartArena(float roundDuration)
    {
        // The duration is set before starting so the first round uses it. Caching Level2 and the
        // seen unlock animation puts the usable ArenaButton straight on the menu.
        Assets.ArenaVars.roundDuration = roundDuration;
        DataCache.CacheValue(1, "Level2");
        DataCache.CacheValue(true, "ArenaUnlockedAnimatedKey");
        Open();
        return Do("click ArenaButton", "click ShopArenaPlayButton", "wait 1");
    }

    /// <summary>Runs frames (at most 20 s) until the Menu is back.</summary>
    static void UntilMenu()
    {
        // The 1200-step cap stops a round that never ends from hanging the test. The loop exits as
        // soon as Menu is active, and the trailing 0.1 s lets the menu settle before it is read.
        for (int i = 0; i < 1200 && SceneManager.GetActiveScene().name != "Menu"; i++)
            Engine.Step();
        Engine.Run(0.1f);
    }

    /// <summary>Holds the copter beside the first enemy spawned until it has that many hearts, then out of its range.</summary>
    static void HitUntil(int life)
    {
        // Positioning needs an enemy, so this waits for the first spawn.
        while (Enemies.childCount == 0)
            Engine.Step();
        var body = Copter.GetComponent<Rigidbody2D>();
        // With zero gravity and velocity, the copter stays three units left of the enemy and keeps
        // taking hits.
        body.gravityScale = 0;
        body.velocity = Vector2.zero;
        Copter.transform.position = Enemies.GetChild(0).position + Vector3.left * 3;
        // At zero life the copter is destroyed and the loop ends. Otherwise it is moved down to y
        // -40, away from the enemy.
        while (Copter != null && Copter.life > life)
            Engine.Step();
        if (Copter != null)
            Copter.transform.position = new Vector3(0, -40, 0);
    }

    [Fact]
    public void ArenaUnlocksAtLevelTwoAnimatesOnceAndThenShowsItsButton()
    {
        Open();
        Assert.Contains("[button] ArenaLockedButton (can't be pressed)", Do());
        // Earning 250 experience reaches level 2. The next start plays the unlock animation once
        // and records it in ArenaState, and the start after that shows the plain ArenaButton with
        // the animator off.
        PlayerXPManager.Instance.earnExp(250);

        Reset();
        Open();
        Assert.True(Menus.arenaUnlockAnimator.enabled);
        Assert.True(ArenaState.hasBeenAnimated);
        string screen = Do("click ArenaLockedButton");
        Assert.Contains("[button] ShopArenaPlayButton", screen);

        Reset();
        Open();
        screen = Do();
        Assert.Contains("[button] ArenaButton\n", screen);
        Assert.DoesNotContain("ArenaLockedButton", screen);
        Assert.False(Menus.arenaUnlockAnimator.enabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARoundSpawnsEnemiesCountsDownAndIsWonAtZero()
    {
        // After StartArena's 1 s wait, 10.5 s remain, shown as 00:10. Five seconds later 5.517
        // remains, shown with three decimals beside the whole-second countdown 5, which bounces
        // only when it changes to 4.
        string screen = StartArena(11.5f);
        Assert.StartsWith("Scene: Arena", screen);
        Assert.Contains("ArenaHeart5 HeartFull", screen);
        Assert.Contains("ArenaDiamonds: 0\n", screen);
        Assert.Contains("RoundText: Round 1", screen);
        Assert.Contains("ArenaTime: 00:10", screen);
        Assert.Equal(1, Arena.roundNb);
        Assert.Equal(5, Copter.life);
        Assert.Null(GameObject.Find("ArenaEndTime"));

        Engine.Run(2.2f);
        Assert.Equal(1, Enemies.childCount);
        Assert.Equal("UFO(Clone)", Enemies.GetChild(0).name);
        screen = Do("wait 2.8");
        Assert.Contains("ArenaTime: 5.517", screen);
        Assert.Contains("ArenaEndTime: 5\n", screen);
        var bounce = Hud.endTimeTextArena.GetComponent<Animator>();
        Assert.Empty(bounce.triggerLog);
        Assert.Contains("ArenaEndTime: 4\n", Do("wait 1"));
        Assert.Equal(new[] { "Bounce" }, bounce.triggerLog);
        // At zero the round is cleared. The three enemies spawned so far stay, and no more spawn
        // over the next 1.5 s.
        screen = Do("wait 4.6");
        Assert.Contains("ArenaEndTime: ROUND 1 CLEARED", screen);
        Assert.Contains("ArenaTime: 0.000", screen);
        int spawned = Enemies.childCount;
        Engine.Run(1.5f);
        Assert.Equal(3, spawned);
        Assert.Equal(spawned, Enemies.childCount);
        UntilMenu();
        Assert.Equal(GameStatus.EndArena, GameManager.Instance.status);
        Assert.True(Arena.wonRound);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HeartsCarryOverAndLosingTheLastEndsTheRoundLost()
    {
        StartArena(8);
        HitUntil(3);
        UntilMenu();
        Assert.Equal(GameStatus.EndArena, GameManager.Instance.status);
        // Two hearts lost in round 1 carry into round 2, which starts with three hearts full and
        // the fourth lost.
        Assert.Contains("ArenaHeart3 HeartFull\n  [image] ArenaHeart4 HeartLost", Do("wait 4", "click ArenaNextRoundButton", "wait 1"));
        Assert.Equal(2, Arena.roundNb);
        Assert.Equal(3, Copter.life);

        // Losing the last heart stops the spawn sequence and the timer at once and ends the round
        // lost, so the end screen offers restart but no next round.
        HitUntil(0);
        var spawner = Object.FindObjectOfType<ArenaSpawner>();
        Assert.False(spawner.spawnSequence.IsRunning);
        Assert.False(Object.FindObjectOfType<ArenaTimer>().enabled);
        UntilMenu();
        Assert.Equal(GameStatus.EndArena, GameManager.Instance.status);
        Assert.False(Arena.wonRound);
        string screen = Do("wait 4");
        Assert.DoesNotContain("ArenaNextRoundButton", screen);
        Assert.Contains("[button] ArenaRestartButton\n", screen);
        Assert.Contains("[button] PlayButton", Do("click ArenaHomeButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EndOfRoundScreenCountsSavesSendsScoresAndItsButtonsWork()
    {
        StartArena(8);
        // Two kills, three collectibles and one lost heart give a score of 103. It is shown as
        // both score and best, and saved with round 1 to DataCache and to both leaderboards. The
        // exp line shows the round XP of + 100.
        GameManager.Instance.levelManager.currentLevel.kill(2);
        GameManager.Instance.levelManager.currentLevel.Collect(3);
        HitUntil(4);
        UntilMenu();
        string screen = Do();
        Assert.Contains("ArenaEndRound: Round 1:\n  ArenaEndRoundExp: + 100", screen);
        // Buttons stay disabled and the hearts stay full until the screen's 4 s tally finishes.
        Assert.Contains("[button] ArenaNextRoundButton (can't be pressed)", screen);
        Assert.Contains("ArenaEndHeart5 HeartFull", screen);
        screen = Do("wait 4");
        Assert.Contains("ArenaEndHeart4 HeartFull\n  [image] ArenaEndHeart5 HeartLost", screen);
        Assert.Contains("ArenaEndKilled: x 2", screen);
        Assert.Contains("ArenaEndScore: 103\n  ArenaEndBestScore: 103", screen);
        Assert.Contains("[button] ArenaHeartButton\n", screen);
        Assert.Equal(103, PlayerXPManager.Instance.get(PlayerXPValue.Exp));
        Assert.Equal(103, DataCache.GetInt("ArenaBestScoreKey", 0));
        Assert.Equal(1, DataCache.GetInt("ArenaBestRoundKey", 0));
        Assert.Equal(103, NPBinding.GameServices.scores["com.peldelix.monstercopter.level-1"]);
        Assert.Equal(1, NPBinding.GameServices.scores["com.peldelix.monstercopter.level-1.rounds"]);
        Do("click ArenaRanksButton");
        Assert.Equal("Leaderboard com.peldelix.monstercopter.level-1 (ALL_TIME): 103", Engine.Printed.Last());

        // The heart button restores the lost heart and then disables itself. Restarting resets the
        // round, life and total score but keeps the best score.
        screen = Do("click ArenaHeartButton", "wait 0.5");
        Assert.Contains("ArenaEndHeart5 HeartFull", screen);
        Assert.Contains("[button] ArenaHeartButton (can't be pressed)", screen);
        Assert.Equal(5, Arena.previousHearts);
        Do("click ArenaRestartButton", "wait 1");
        Assert.Equal((1, 5, 0), (Arena.roundNb, Copter.life, Arena.totalScore));
        Assert.Equal(103, Arena.bestScore);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ArenaStateReusesTheLastRoundExpKeepsHeartsAndTotalsPerRoundAndReadsTheBests()
    {
        // Seeded bests are read when the state is built. Rounds past the end of roundExp reuse its
        // last entry, so round 4 gives 200 and round 5 with {100, 150} gives 150. An empty list
        // throws instead.
        DataCache.CacheValue(340, "ArenaBestScoreKey");
        DataCache.CacheValue(4, "ArenaBestRoundKey");
        Open();
        var state = Arena;
        Assert.Equal((1, 5, 100, 340, 4), (state.roundNb, state.totalHearts, state.roundXP, state.bestScore, state.bestRound));
        state.roundNb = 4;
        Assert.Equal(200, state.getRoundExp());
        state.roundExp = new List<int>();
        Assert.Throws<System.ArgumentOutOfRangeException>(() => state.getRoundExp());
        state.roundExp = new List<int> { 100, 150 };

        (state.totalHearts, state.previousHearts, state.totalScore, state.totalEnemiesKilled) = (2, 3, 90, 7);
        (state.enemiesKilled, state.collectedCollectibles) = (3, 4);
        // StartNextRound advances the round and zeroes the per-round kills and collectibles, but
        // keeps the hearts and the totals.
        state.StartNextRound();
        Assert.Equal((5, 2, 3, 90, 7, 0, 0, 150), (state.roundNb, state.totalHearts, state.previousHearts, state.totalScore, state.totalEnemiesKilled, state.enemiesKilled, state.collectedCollectibles, state.roundXP));

        DataCache.CacheValue(500, "ArenaBestScoreKey");
        // Reset returns to round 1 with five hearts, clears the totals and rereads the best score
        // from DataCache, here 500.
        state.Reset();
        Assert.Equal((1, 5, 5, 0, 0, 100, 500, 4), (state.roundNb, state.totalHearts, state.previousHearts, state.totalScore, state.totalEnemiesKilled, state.roundXP, state.bestScore, state.bestRound));
    }

    [Fact]
    public void ArenaTimerShowsMinutesAndSecondsAndCountsDownFromRedTimerStart()
    {
        // With redTimerStart at 64 and 65.5 s left after start, the timer shows 01:05. The
        // countdown appears at 64 with no bounce, and the drop to 63 bounces once.
        Assets.ArenaVars.redTimerStart = 64;
        Assert.Contains("ArenaTime: 01:05", StartArena(66.5f));
        var end = Hud.endTimeTextArena;
        Engine.Run(0.6f);
        Assert.Equal(("64", true), (end.text, end.gameObject.activeSelf));
        Assert.Empty(end.GetComponent<Animator>().triggerLog);
        Assert.Contains("ArenaTime: 01:03\n  ArenaDiamonds: 0\n  ArenaEndTime: 63\n", Do("wait 1"));
        Assert.Equal(new[] { "Bounce" }, end.GetComponent<Animator>().triggerLog);
    }

    [Fact]
    public void EndScreenGivesAHeartForAWatchedAdOnlyBetweenZeroAndFiveHearts()
    {
        Open();
        // Forcing EndArena opens the end screen directly. With 0 or 5 hearts, the heart reward and
        // EnableButtons leave the button disabled and run no ad.
        GameManager.Instance.levelManager.currentLevel.level = Assets.ArenaLevel;
        GameManager.Instance.status = GameStatus.EndArena;
        Engine.Run(4);
        var end = Object.FindObjectOfType<EndRoundArenaUI>();
        Assert.False(end.EarnHeartButton.interactable);
        foreach (int hearts in new[] { 0, 5 })
        {
            Arena.totalHearts = hearts;
            end.RewardedForHeart();
            end.EnableButtons();
            Assert.False(end.EarnHeartButton.interactable);
        }
        Assert.Empty(Advertisement.shown);

        // With 2 hearts, a skipped ad gives nothing and leaves the button usable. A finished ad
        // raises hearts to 3, sets previousHearts to match and fills the third heart image.
        Arena.totalHearts = 2;
        end.EnableButtons();
        Advertisement.nextResult = ShowResult.Skipped;
        Do("click ArenaHeartButton", "wait 0.5");
        Assert.Equal((2, 5), (Arena.totalHearts, Arena.previousHearts));
        Assert.True(end.EarnHeartButton.interactable);
        Advertisement.nextResult = ShowResult.Finished;
        Do("click ArenaHeartButton", "wait 0.5");
        Assert.Equal((3, 3), (Arena.totalHearts, Arena.previousHearts));
        Assert.Equal("HeartFull", end.hearts[2].sprite.name);
        Assert.Equal(2, Advertisement.shown.Count);
        Assert.Empty(Engine.Errors);
    }
}
