/*
 * Drives the level-complete screen. OnEnable acts only when the game status is EndGame. It locks
 * the buttons, fills the stage and star-bonus texts and resets the stars. It then runs one timed
 * Sequence: end the level, count collected items into the score, fill the three stars in turn,
 * count the final score, grant experience, animate the XP bar and report analytics. totalScore is
 * shared across these steps and grows as stars are completed, so each step reads what the earlier
 * ones wrote. A rewarded ad sets watchedRewarded, which grants the experience a second time and
 * stops interstitials and the x2 button from returning.
 */
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.Invoke;
using PeldeLix.Module.ShopLocal;
using PeldeLix.Tools.Extensions;
using RSG;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class EndGameUI: MonoBehaviour
{
    [Header("Buttons")]
    public List<Button> buttons;
    public Button x2Diamonds;
    [Header("Experience Part")]
    public PlayerXPUI xpUI;
    [Header("Score part")]
    public TextMeshProUGUI scoreText;
    public TextMeshProUGUI bestScoreText;
    public Color completedStarColor;
    public Color notCompletedStarColor;

    [Header("Stars part")]
    public int diamondsEarnedForStar = 50;
    public int diamondsEarnedForStarHardcore = 100;
    public Color completedStarTextColor = Color.white;
    public Color notCompletedStarTextColor = Color.gray;

    [Header("Life star part")]
    public Image lifeStar;
    public TextMeshProUGUI lifePercentageText;
    public TextMeshProUGUI lifeEarnedDiamondsText;

    [Header("Diamonds star part")]
    public Image diamondsStar;
    public TextMeshProUGUI diamondsPercentageText;
    public TextMeshProUGUI diamondsEarnedDiamondsText;

    [Header("Enemies star part")]
    public Image enemiesStar;
    public TextMeshProUGUI enemiesPercentageText;
    public TextMeshProUGUI enemiesEarnedDiamondsText;

    [Header("Animation Duration")]
    public float animationDuration = 0.5f;

    [Header("Sounds")]
    public AudioSource audioSource;

    [Header("MISC")]
    public ParticleSystem[] collectibleShowerPS;  
    public TextMeshProUGUI stageNumberText;
    public GameObject blingBling;
    public GameObject hardCoreBackground;

    /// <summary>
    /// Set in OnEnable from the level manager. The sequence steps and the button handlers all read
    /// it.
    /// </summary>
    CurrentLevel currentLevel;

    /// <summary>
    /// Built up during the end sequence: collected items in animateScore, then one bonus per
    /// completed star in animateStars. It is then the experience granted and the candidate best
    /// score.
    /// </summary>
    int totalScore;
    /// <summary>
    /// Levels returned by xpUI.AnimateExp; showUnlocks hands them to the unlock animation.
    /// </summary>
    List<int> levelsUnlocked;
    int unlockClickCount = 0;
    /// <summary>
    /// Set once a rewarded ad succeeds. Afterwards interstitials are skipped and EnableButtons
    /// leaves the x2 button alone.
    /// </summary>
    bool watchedRewarded = false;

    #region lifecycle
    public void OnEnable()
    {
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");

        // Enabling at any other status sets nothing up and starts no animation.
        if (GameManager.Instance.status != GameStatus.EndGame)
            return;

        levelsUnlocked = new List<int> { };

        // Buttons stay locked while the sequence plays; the XP and unlock animation callbacks
        // enable them again.
        EnableButtons(false, false);

        currentLevel = GameManager.Instance.levelManager.currentLevel;
        stageNumberText.text = "Stage " + currentLevel.level.number;

        // Every star pays the same bonus, the larger one in hardcore levels, so all three labels
        // show one value.
        int diamondsEarnedForThisStar = currentLevel.level.isHardCore ? diamondsEarnedForStarHardcore : diamondsEarnedForStar;
        diamondsEarnedDiamondsText.text = "+" + diamondsEarnedForThisStar;
        enemiesEarnedDiamondsText.text = "+" + diamondsEarnedForThisStar;
        lifeEarnedDiamondsText.text = "+" + diamondsEarnedForThisStar;

        hardCoreBackground.SetActive(currentLevel.level.isHardCore);
        resetUI();

        LevelManager levelManager = GameManager.Instance.levelManager;
        ShopItem copter = ShopManager.Instance.playersItem;
        int nbLevels = levelManager.getNbUnlocked();
        
        // Delays are multiples of animationDuration. With the default 0.5, the stars start 0.75 s
        // after the score count and run 0.75 s apart. The 2.5 s wait before the total lets all
        // three add their bonuses first. The tiny first delay runs EndGame after OnEnable has
        // returned.
        Sequence.Create()
            .AddDelay(0.01f)
            .AddMethod(() =>
            {
                currentLevel.EndGame(true);
                SetupQuickAction();
            })
            .AddDelay(animationDuration)
            .AddMethod(animateScore)
            .AddDelay(1.5f * animationDuration)
            .AddMethod(() =>
            {
                animateStars();
            })
            .AddDelay(2 * 2.5f * animationDuration)
            .AddMethod(animateTotalScore)
            .AddDelay(1.5f * animationDuration)
            .AddMethod(()=>
            {
                // Must follow animateTotalScore, since it grants totalScore including every star
                // bonus.
                earnExp();
            })
            .AddMethod(animateExp)
            .AddMethod(() => {
                GameManager.Instance.analyticsManager.EndGame(
                    true, levelManager.currentLevel.level, copter, ShopManager.Instance.nbUnlocked, nbLevels, levelManager.currentLevel.time,
                    levelManager.currentLevel.killedEnemies, levelManager.currentLevel.remainingLife, levelManager.currentLevel.collectedCollectibles, totalScore);
            })
            .Run();

        // The interstitial is requested at once, alongside the sequence; the returned promise is
        // ignored.
        showInterstitial();
    }

    void earnExp(bool isReward = false)
    {
        // Grants the whole totalScore as experience. The rewarded path calls this again with
        // isReward true, giving the same amount a second time.
        PlayerXPManager.Instance.earnExp(totalScore);
        // Reports the higher of this run and the stored best. The delayed best-score save in
        // animateTotalScore comes earlier in the sequence, so after a new best both are equal.
        GameManager.Instance.gameCenterManager.SendExpForLevel(Mathf.Max(totalScore, currentLevel.level.bestScore), currentLevel.level);
        GameManager.Instance.gameCenterManager.MarkLevelFinished(currentLevel.level);
        GameManager.Instance.analyticsManager.EarnExp(totalScore, isReward);
    }

    void animateExp()
    {
        // The unlocked levels returned here are kept for showUnlocks. That method is passed as a
        // callback beside the one that refreshes the arena UI and re-enables buttons.
        levelsUnlocked = xpUI.AnimateExp(
            totalScore, animationDuration, watchedRewarded, collectibleShowerPS,
            // we add reset and reenable since it should be the last step of this method
            () => {
                ArenaState.updateUI();
                EnableButtons();
            },
            showUnlocks
        );
    }

    public void showUnlocks()
    {
        // The bling effect is hidden during the unlock animation only when something was unlocked.
        // The completion callback shows it again.
        if(levelsUnlocked.Count != 0 && blingBling != null)
        {
            blingBling.SetActive(false);
        }
        GameManager.Instance.menusUiManager.animationController.ShowUnlocks(
            levelsUnlocked,
            // we add reset and reenable since it should be the last step of this method
            () => {
                EnableButtons();
                if (blingBling != null)
                    blingBling.SetActive(true);
                ArenaState.updateUI();
            });
    }

    void animateStars(int i = 0)
    {
        // The star index picks the data: 0 is life, 1 collectibles, and any other value enemies.
        int starTotal = i == 0 ? currentLevel.startingLife :
                    i == 1 ? currentLevel.totalCollectibles :
                    currentLevel.totalEnemies;
        int starProgress = i == 0 ? currentLevel.remainingLife :
                    i == 1 ? currentLevel.collectedCollectibles :
                    currentLevel.killedEnemies;
        Image star = i == 0 ? lifeStar : i == 1 ? diamondsStar : enemiesStar;
        TextMeshProUGUI percentageText = i == 0 ? lifePercentageText : i == 1 ? diamondsPercentageText : enemiesPercentageText;
        TextMeshProUGUI bonusText = i == 0 ? lifeEarnedDiamondsText : i == 1 ? diamondsEarnedDiamondsText : enemiesEarnedDiamondsText;

        // In hardcore the life star counts against a total of one, so 1 remaining life gives 100%
        // and 0 gives 0%.
        if(i == 0 && currentLevel.level.isHardCore)
            starTotal = 1;

        // Integer percentage truncated toward zero, e.g. 2 of 3 gives 66. A zero total is all of
        // none, 100%, as CurrentLevel.EndGame gives its star.
        int percentage = starTotal == 0 ? 100 : (int)(((float)starProgress / (float)starTotal) * 100f);

        // The bonus is added as soon as the star starts counting, before its colour changes, so
        // later steps see it immediately.
        if(percentage >= 100)
            totalScore += currentLevel.level.isHardCore ? diamondsEarnedForStarHardcore : diamondsEarnedForStar;

        audioSource.Play();
        0.CountTo(
            percentage,
            animationDuration,
            value => percentageText.text = value + "%",
            () => audioSource.Stop()
        );

        // Colours change when the percentage count finishes. A star earned in an earlier run keeps
        // the colour resetUI gave it even if this run falls short.
        Sequence.Create()
            .AddDelay(animationDuration)
            .AddMethod(() => {
                bool completedStar = percentage >= 100;
                bonusText.color = completedStar ? completedStarTextColor : notCompletedStarTextColor;
                if (completedStar)
                    star.color = completedStarColor;
            })
            .Run();

        // Each star schedules the next 1.5 animations later, and the chain ends after index 2.
        // OnEnable starts it at index 0.
        if(i != 2)
        {
            Sequence.Create()
                .AddDelay(1.5f * animationDuration)
                .AddMethod(() => {
                    animateStars(i+1);
                })
                .Run();
        }
    }

    private void resetUI()
    {
        setScoreText(0);
        bestScoreText.text = currentLevel.level.bestScore.ToString();
        // Stars earned in earlier runs start coloured; animateStars only adds colour, never
        // removes it.
        lifeStar.color = currentLevel.level.lifeStar ? completedStarColor : notCompletedStarColor;
        diamondsStar.color = currentLevel.level.collectiblesStar ? completedStarColor : notCompletedStarColor;
        enemiesStar.color = currentLevel.level.enemiesStar ? completedStarColor : notCompletedStarColor;
        lifePercentageText.text = "0 %";
        diamondsPercentageText.text = "0 %";
        enemiesPercentageText.text = "0 %";
        enemiesEarnedDiamondsText.color = notCompletedStarTextColor;
        diamondsEarnedDiamondsText.color = notCompletedStarTextColor;
        lifeEarnedDiamondsText.color = notCompletedStarTextColor;
    }
    private void animateScore()
    {
        // Assigning rather than adding drops any total from an earlier run before the star bonuses
        // are added.
        totalScore = currentLevel.collectedCollectibles;
        audioSource.Play();
        0.CountTo(
            totalScore,
            animationDuration,
            value => setScoreText(value),
            () => audioSource.Stop()
        );        
    }

    private void animateTotalScore()
    {
        audioSource.Play();
        // Counts from the collected items that animateScore left on screen up to the total with
        // bonuses.
        currentLevel.collectedCollectibles.CountTo(
            totalScore,
            animationDuration,
            value => setScoreText(value),
            () => audioSource.Stop()
        );

        GameManager.Instance.menusUiManager.moneyAnimator.Animate(scoreText.transform,xpUI.expProgression.transform.parent);

        // A new best is shown and saved one animation later. For example, a total of 150 over a
        // best of 120 shows and stores 150.
        if (totalScore > currentLevel.level.bestScore)
        {
            Sequence.Create()
                .AddDelay(animationDuration)
                .AddMethod(() =>
                {
                    bestScoreText.text = totalScore.ToString();
                    currentLevel.level.bestScore = totalScore;
                    currentLevel.level.Save();
                })
                .Run();            
        }
    }

    #endregion lifecycle

    public void StartNextGame()
    {
        bool isHardCore = currentLevel.level.isHardCore;

        Extensions.SetTimeScale(1f);
        showInterstitial();

        List<Level> levels = GameManager.Instance.levelManager.levels;
        // Finds the current level by matching either a normal level or the normal level whose
        // hardCoreLevel it is. It then starts the next normal level, or its hardcore variant. The
        // index is capped, so the last level starts itself again.
        for (int i = 0; i < levels.Count; i++)
        {
            if(levels[i] == this.currentLevel.level ||levels[i].hardCoreLevel == this.currentLevel.level)
            {
                Level l = levels[Mathf.Min(i + 1, levels.Count - 1)];
                if (isHardCore)
                    l = l.hardCoreLevel;
                GameManager.Instance.levelManager.StartLevel(l);
            }
        }
    }

    public void RestartLevel()
    {
        Extensions.SetTimeScale(1f);
        GameManager.Instance.levelManager.StartLevel(GameManager.Instance.levelManager.currentLevel.level);
    }

    public void SelectHelico()
    {
        Extensions.SetTimeScale(1f);
        showInterstitial();
        GameManager.Instance.menusUiManager.GoToShop();
    }

    public void EnableButtons(bool b = true, bool x2 = true)
    {
        // Locked buttons are dimmed to 0.65 alpha rather than hidden.
        float newAlpha = b ? 1f : 0.65f;

        foreach (Button button in buttons)
        {
            button.interactable = b;
            var c = button.GetComponent<Image>().color;
            c.a = newAlpha;
            button.GetComponent<Image>().color = c;

            // The button's own Image comes first; the next is the first one in its children.
            Image[] images = button.GetComponentsInChildren<Image>();
            if (images.Length > 1)
            {
                var d = images[1].color;
                d.a = newAlpha;
                images[1].color = d;
            }
        }

        // After a rewarded ad the x2 button is destroyed, so this block must be skipped. Otherwise
        // x2 becomes interactable only when x2 is requested and an ad is ready.
        if (!watchedRewarded)
        {
            x2Diamonds.interactable = x2 && AdsCenter.Instance.IsRewardedReady;
            var c = x2Diamonds.GetComponent<Image>().color;
            c.a = newAlpha;
            x2Diamonds.GetComponent<Image>().color = c;

            foreach (var i in x2Diamonds.GetComponentsInChildren<Image>())
            {
                var a = i.color;
                a.a = newAlpha;
                i.color = a;
            }
        }
    }

    public void WatchRewarded()
    {
        if (!AdsCenter.Instance.IsRewardedReady)
            return;
        
        // During the ad every button is locked and tinted half-transparent white.
        x2Diamonds.interactable = false;
        Color c = Color.white;
        c.a = 0.5f;
        foreach (var button in buttons)
        {
            button.interactable = false;
            button.GetComponent<Image>().color = c;
        }

        GameManager.Instance.adsManager.StartRewarded()
            .ThenInMainThread(b =>
        {

            // A failed ad restores all buttons, including x2 when an ad is ready again.
            if (!b)
            {
                EnableButtons();
                return;
            }
            // Set before EnableButtons and Destroy, so EnableButtons no longer touches the
            // destroyed x2 button and later showInterstitial calls skip the ad.
            watchedRewarded = true;

            EnableButtons(true, false);
            Destroy(x2Diamonds.gameObject);


            var properties = new Dictionary<string, object>();
            properties.Add("TotalScore", totalScore);
            GameManager.Instance.analyticsManager.printRewarded("EndGameRewarded", properties);

            // Grants totalScore again, then replays the XP animation after half a second with
            // watchedRewarded now true.
            earnExp(true);

            Sequence.Create()
                .AddDelay(0.5f)
                .AddMethod(animateExp)
                .Run();
        });

    }
    
    public void GoHome()
    {
        showInterstitial();
        GameManager.Instance.menusUiManager.GoToMenu();
    }

    public void SetupQuickAction()
    {
        bool isHardCore = currentLevel.level.isHardCore;
        // The quick action offers the last unlocked level of the same mode as the level just
        // played. Hardcore returns early after its own update.
        Level lastUnlockedLevel =  GameManager.Instance.levelManager.getLastUnlockedLevel(isHardCore);

        if (isHardCore)
        {
            GameManager.Instance.gameObject.GetComponent<QuickActionsManager>()
                .UpdatePlayNowHardcoreAction(lastUnlockedLevel.number);
            return;
        }

        GameManager.Instance.gameObject.GetComponent<QuickActionsManager>()
            .UpdatePlayNowAction(lastUnlockedLevel.number);
    }

    public void setScoreText(int score)
    {
        scoreText.text = score.ToString();
    }


    public IPromise<bool> showInterstitial()
    {
        // Once a rewarded ad has been watched, no interstitial is shown and the promise resolves
        // to false at once.
        if(this.watchedRewarded)
            return Promise<bool>.Resolved(false);

        // Hidden before the display; this method does not show it again.
        if (blingBling != null)
            blingBling.SetActive(false);
        return GameManager.Instance.adsManager.ShowEndGameDisplay();
    }

    public void ShowLevelLeaderboard()
    {
        GameManager.Instance.gameCenterManager.ShowLevelLeaderboard(GameManager.Instance.levelManager.currentLevel.level.number);
    }
}
