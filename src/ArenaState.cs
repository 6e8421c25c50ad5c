/*
 * Tracks one arena run's round number, hearts, kills, collectibles and score, and keeps the best
 * score and best round in DataCache between runs. Reset starts a run and reloads the best values,
 * StartNextRound advances the round, and Save writes the best values back. The static members
 * decide whether the arena is unlocked, from the achievement key "Level2". They also switch the
 * locked and unlocked menu buttons, playing the unlock animation once.
 */
using Game.Data;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Invoke;
using System.Collections.Generic;
using UnityEngine;

public class ArenaState : MonoBehaviour {

    private static string bestScoreKey = "ArenaBestScoreKey";
    private static string bestRoundKey = "ArenaBestRoundKey";

    private static string unlockedAnimatedKey = "ArenaUnlockedAnimatedKey";

    private static int levelToUnlock = 2;

    /// <summary>
    /// Stays false until updateUI first shows the unlocked state, which stores true under
    /// unlockedAnimatedKey.
    /// </summary>
    public static bool hasBeenAnimated {
        get { return DataCache.GetBool(unlockedAnimatedKey, false); }
    }
    public static bool isUnlocked {
        get {
            return PeldeLix.Module.ShopLocal.Achievement.checkAchievementKey("Level" + levelToUnlock);
        }
    }

    /// <summary>
    /// If the menus UI manager is not available yet, it retries itself every 0.1 seconds until it
    /// is.
    /// </summary>
    public static void updateUI(bool changeToAnimate = false) {
        var unlocked = ArenaState.isUnlocked;
        Debug.LogWarning("Unlocked: " + unlocked);
        MenusUIManager uiManager = GameManager.Instance.menusUiManager;
        if (uiManager == null) {
            Sequence.Create().AddDelay(0.1f).AddMethod(() => {
                updateUI(changeToAnimate);
            }).Run(0);
            return;
        }
        if (!unlocked) {
            if (uiManager.arenaLockedButton != null)
                uiManager.arenaLockedButton.SetActive(true);
            if (uiManager.arenaUnlockedButton != null)
                uiManager.arenaUnlockedButton.SetActive(false);

            if (uiManager.arenaLockedButtonAndroid)
                uiManager.arenaLockedButtonAndroid.SetActive(true);
            if (uiManager.arenaUnlockedButtonAndroid != null)
                uiManager.arenaUnlockedButtonAndroid.SetActive(false);
        } else {
            // Check if the animation has been played already
            var animated = ArenaState.hasBeenAnimated;
            // Once the animation has played, unlocked shows the unlocked buttons directly.
            if (animated) {
                if (uiManager.arenaLockedButton != null)
                    uiManager.arenaLockedButton.SetActive(false);
                if (uiManager.arenaUnlockedButton != null)
                    uiManager.arenaUnlockedButton.SetActive(true);

                if (uiManager.arenaLockedButtonAndroid)
                    uiManager.arenaLockedButtonAndroid.SetActive(false);
                if (uiManager.arenaUnlockedButtonAndroid != null)
                    uiManager.arenaUnlockedButtonAndroid.SetActive(true);
            } else {
                // The first unlocked call still shows the locked buttons. The animator, enabled
                // 0.3 seconds later, performs the visual switch.
                if (uiManager.arenaLockedButton != null)
                    uiManager.arenaLockedButton.SetActive(true);
                if (uiManager.arenaUnlockedButton != null)
                    uiManager.arenaUnlockedButton.SetActive(false);

                if (uiManager.arenaLockedButtonAndroid)
                    uiManager.arenaLockedButtonAndroid.SetActive(true);
                if (uiManager.arenaUnlockedButtonAndroid != null)
                    uiManager.arenaUnlockedButtonAndroid.SetActive(false);

                Sequence.Create().AddDelay(0.3f).AddMethod(() => {
                    uiManager.arenaUnlockAnimator.enabled = true;
                }).Run(0);

                if (changeToAnimate) {
                    GameManager.Instance.status = GameStatus.MainMenu;
                }

                // Storing the flag here makes every later call take the already-animated branch.
                DataCache.CacheValue(true, unlockedAnimatedKey);
            }
        }
    }

    /// <summary>
    /// Base XP per round, indexed by round number minus one. Rounds past the end reuse the last
    /// entry.
    /// </summary>
    public List<int> roundExp;

    public int roundXP;

    public int roundNb = 1;
    public int bestRound = 1;

    public int totalHearts;
    public int previousHearts;

    public int totalEnemiesKilled;
    public int enemiesKilled;
    public int collectedCollectibles;

    public int totalScore;
    public int bestScore;
    public bool wonRound;

    void Start() {
        Reset();
    }

    public void StartArena() {
        Reset();
    }

    public void StartNextRound() {
        roundNb++;
        RoundReset();
    }

    /// <summary>
    /// Reads roundNb through getRoundExp, so callers set roundNb first, as Reset and StartNextRound
    /// do.
    /// </summary>
    public void RoundReset() {
        enemiesKilled = 0;
        collectedCollectibles = 0;
        roundXP = getRoundExp();
    }

    public void Reset() {
        roundNb = 1;
        RoundReset();

        totalHearts = 5;
        previousHearts = 5;
        totalEnemiesKilled = 0;
        totalScore = 0;
        // A missing key yields 0, which replaces the field initializer of 1 for bestRound.
        bestScore = DataCache.GetInt(bestScoreKey, 0);
        bestRound = DataCache.GetInt(bestRoundKey, 0);
    }

    public void Save() {
        DataCache.CacheValue(bestScore, bestScoreKey);
        DataCache.CacheValue(bestRound, bestRoundKey);
    }

    public int getRoundExp() {
        // The index is clamped to the list. With three entries, round 1 reads index 0 and round 7
        // reads index 2. An empty list gives index -1, so the list needs at least one entry.
        return roundExp[Mathf.Min((roundExp.Count) - 1, Mathf.Max(0, roundNb - 1))];
    }


}
