/*
 * Connects the game to platform game services through NPBinding.GameServices. It signs the local
 * user in on Awake, then loads achievements and builds the leaderboard list. Other code calls the
 * Send, Mark and UnlockedCopter methods to report scores and achievement progress, and the Show
 * methods to open the native leaderboard and achievement screens. Identifiers are formed by
 * appending a level number or threshold to the static prefixes, with -1 used for the arena boards.
 * Most calls return at once when the user is not authenticated, and report and show results are
 * only logged.
 */
using PeldeLix.Module;
using PeldeLix.Module.Invoke;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class GameCenterManager : MonoBehaviour
{
    public LevelManager levelManager;
    /// <summary>
    /// Level numbers that have a finish achievement, and unlocked-copter counts that have an
    /// achievement; the second array must be ascending for UnlockedCopter to reach every entry.
    /// </summary>
    [Header("Achievements thresholds")]
    public int[] levelsToMarkAsFinished;
    public int[] coptersUnlockedAchievementsNumbers;

    public static string TotalLeaderboardName = "com.peldelix.monstercopter.totaldiamonds";
    public static string LevelLeaderboardNamePrefix = "com.peldelix.monstercopter.level";
    public static string LevelAchievementNamePrefix = "com.peldelix.monstercopter.finishlevel";
    public static string CoptersUnlockedAchievementNamePrefix = "com.peldelix.monstercopter.coptersunlocked";

    [HideInInspector]
    public List<Leaderboard> leaderboards = new List<Leaderboard>();
    [HideInInspector]
    public List<Achievement> achievements = new List<Achievement>();

    /// <summary>
    /// Read from the native local user on each access, so it reflects the sign-in state at the
    /// moment of the call.
    /// </summary>
    private static bool loggedIn
    {
        get { return NPBinding.GameServices.LocalUser.IsAuthenticated; }
    }

    void Awake()
    {
        Debug.Log("GC: Awake");
        // Achievements and leaderboards are loaded only inside the success callback, after the
        // user is authenticated.
        NPBinding.GameServices.LocalUser.Authenticate((success, error) =>
        {
            Debug.Log("GC: " + success + " /// " + error.GetPrintableString());
            if (!success) return;

            NPBinding.GameServices.LoadAchievements((array, errorAchievement) =>
            {
                achievements = array.ToList();
            });

            LoadAllLeaderboards();
        });
    }
    public void SendTotalExp(long exp)
    {
        if (!loggedIn) return;
        NPBinding.GameServices.ReportScoreWithID(TotalLeaderboardName, exp, (success, error) =>
        {
            Debug.Log("GC: Updated total EXP: " + (success ? "Success" : error.GetPrintableString()));
        });
    }

    public void SendArenaScore()
    {
        ArenaState state = GameManager.Instance.arenaState;
        // The arena reuses the level leaderboard prefix with level number -1, plus a separate
        // board ending in ".rounds" for the best round.
        string arenaScoreName = LevelLeaderboardNamePrefix + "-1";
        string arenaRoundsName = LevelLeaderboardNamePrefix + "-1" + ".rounds";
        int arenaScore = state.bestScore;
        int arenaRounds = state.bestRound;

        NPBinding.GameServices.ReportScoreWithID(arenaScoreName, arenaScore, (success, error) =>
        {
            Debug.Log("GC: Updated arena score: " + (success ? "Success" : error.GetPrintableString()));
        });

        NPBinding.GameServices.ReportScoreWithID(arenaRoundsName, arenaRounds, (success, error) =>
        {
            Debug.Log("GC: Updated arena rounds: " + (success ? "Success" : error.GetPrintableString()));
        });
    }

    public void SendExpForLevel(long exp, Level l)
    {
        if (!loggedIn) return;
        NPBinding.GameServices.ReportScoreWithID(LevelLeaderboardNamePrefix + l.number, exp, (success, error) =>
        {
            Debug.Log("GC: Updated EXP for level " + l.number + ": " + (success ? "Success" : error.GetPrintableString()));
        });
    }

    public void MarkLevelFinished(Level l)
    {
        if (!loggedIn) return;
        // Only levels listed in levelsToMarkAsFinished have an achievement. Example: finishing
        // level 10 reports the prefix plus "10" at 100 percent only if 10 is in the array.
        if (levelsToMarkAsFinished.Contains(l.number))
        {
            NPBinding.GameServices.ReportProgressWithID(LevelAchievementNamePrefix + l.number, 100f, (success, error) =>
            {
                Debug.Log("GC: Achievement '" + LevelAchievementNamePrefix + l.number + "' done: " + (success ? "Success" : error.GetPrintableString()));
            });
        }
    }

    public void UnlockedCopter()
    {
        if (!loggedIn) return;
        int nbUnlocked = PeldeLix.Module.ShopLocal.ShopManager.Instance.nbUnlocked;
        int i = 0;
        // Walks the thresholds and stops at the first one above the unlocked count. Example:
        // thresholds {1, 5, 10} with 6 unlocked reports 1 and 5 as complete; thresholds already
        // reached are reported again on every call.
        while (i < coptersUnlockedAchievementsNumbers.Length && coptersUnlockedAchievementsNumbers[i] <= nbUnlocked)
        {
            // Copied into a loop-local variable so that each callback logs its own threshold.
            int achievementNumber = coptersUnlockedAchievementsNumbers[i];
            NPBinding.GameServices.ReportProgressWithID(CoptersUnlockedAchievementNamePrefix + achievementNumber, 100f, (success, error) =>
            {
                Debug.Log("GC: Achievement '" + CoptersUnlockedAchievementNamePrefix + achievementNumber + "' done: " + (success ? "Success" : error.GetPrintableString()));
            });
            i++;
        }
    }


    public void ShowLevelLeaderboard(int i)
    {
        NPBinding.GameServices.ShowLeaderboardUIWithID(LevelLeaderboardNamePrefix + i, eLeaderboardTimeScope.ALL_TIME, (error) =>
        {
            Debug.Log("Leaderboard show error: " + error.GetPrintableString());
        });
    }
    public void ShowArenaLeaderboard()
    {
        NPBinding.GameServices.ShowLeaderboardUIWithID(LevelLeaderboardNamePrefix + "-1", eLeaderboardTimeScope.ALL_TIME, (error) =>
        {
            Debug.Log("Leaderboard show error: " + error.GetPrintableString());
        });
    }
    public void ShowLeaderBoards()
    {
        if (!loggedIn) return;
        NPBinding.GameServices.ShowLeaderboardUIWithID(TotalLeaderboardName, eLeaderboardTimeScope.ALL_TIME, (error) =>
        {
            Debug.Log("Leaderboards show error: " + error);
        });
    }

    public void ShowAchievements()
    {
        if (!loggedIn) return;
        NPBinding.GameServices.ShowAchievementsUI((error) =>
        {
            Debug.Log("Achievements show error: " + error);
        });
    }

    void LoadAllLeaderboards()
    {
        if (!loggedIn) return;
        // Creates one leaderboard object for the total and one for each level in levelManager,
        // each limited to one result, and passes every one as loaded so it is added to the list.
        Sequence.Create().AddMethod(() =>
        {
            List<Level> levels = levelManager.levels;
            Leaderboard total = NPBinding.GameServices.CreateLeaderboardWithID(TotalLeaderboardName);
            total.MaxResults = 1;
            OnLeaderboardLoaded(total, true);
            foreach (Level l in levels)
            {
                Leaderboard board = NPBinding.GameServices.CreateLeaderboardWithID(LevelLeaderboardNamePrefix + l.number);
                board.MaxResults = 1;
                OnLeaderboardLoaded(board, true);
            }
        }).Run();
    }

    void OnLeaderboardLoaded(Leaderboard board, bool success)
    {
        if (!success)
        {
            Debug.Log("GC: Failed to load '" + board.GlobalIdentifier + "'");
            return;
        }
        Debug.Log("GC: Loaded '" + board.GlobalIdentifier + "' with " + board.LocalUserScore.Value + "..");
        // Prevents the same board from being added twice if loading runs again.
        if (!leaderboards.Contains(board))
            leaderboards.Add(board);
    }

}
