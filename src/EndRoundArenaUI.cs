/*
 * Drives the end-of-round screen in arena mode. Start reads the shared ArenaState, shows the
 * running totals and the hearts held before this round, and marks the round won if any heart
 * remains. It then queues a Sequence: lose hearts, count enemies, bounce the round XP if won
 * (otherwise only the end-arena buttons stay visible), count the total score, grant experience,
 * animate XP, then save and report. Several steps fold this round's numbers into ArenaState totals
 * as they animate, so each runs once per round and in this order. A rewarded ad can restore one
 * heart.
 */
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.Invoke;
using PeldeLix.Module.Notification;
using PeldeLix.Module.ShopLocal;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.Tools.Extensions;
using System;
using System.Linq;
using Easings;
using RSG;
using UnityEngine.Advertisements;

public class EndRoundArenaUI : MonoBehaviour
{
    [Header("UI elements")]
    public Button[] endArenaButtons;
    public Button[] allButtons;

    [Header("Experience Part")]
    public PlayerXPUI xpUI;
    public AudioSource audioSource;

    [Header("Life UI")]
    public Image[] hearts;
    public Sprite heartImg;
    public Sprite heartLostImg;

    [Header("Killed UI")]
    public TextMeshProUGUI killedText;
    public Image killedImage;

    [Header("Round EXP UI")]
    public TextMeshProUGUI roundText;
    public TextMeshProUGUI roundExpText;
    public Color finishedTextColor;
    public Color notFinishedTextColor;

    [Header("Score UI")]
    public TextMeshProUGUI bestScoreText;
    public TextMeshProUGUI scoreText;
    public Button EarnHeartButton;

    [Header("Misc")]
    public float animationDuration = 0.2f;
    public ParticleSystem[] collectibleShowerPS;
    public GameObject blingBling;

    bool watchedRewarded = false;
    
    /// <summary>
    /// Filled by xpUI.AnimateExp and read by showUnlocks.
    /// </summary>
    List<int> levelsUnlocked;
    ShopItem selectedCopter;
    ArenaState arenaState;
    private void Start()
    {
        arenaState = GameManager.Instance.arenaState;
        selectedCopter = ShopManager.Instance.playersItem;

        this.watchedRewarded = false;
        levelsUnlocked = new List<int> { };

        // Texts start with the totals from before this round; the animations count them up
        // afterwards.
        scoreText.text = arenaState.totalScore.ToString();
        bestScoreText.text = arenaState.bestScore.ToString();
        killedText.text = "x " + arenaState.totalEnemiesKilled;
        roundText.text = "Round " + arenaState.roundNb + ":";
        roundExpText.text = "+ " + arenaState.roundXP;
        roundExpText.color = notFinishedTextColor;

        // A round is won while at least one heart remains. This decides the round XP animation,
        // the visible buttons and the XP granted in earnExp.
        arenaState.wonRound = arenaState.totalHearts > 0;

        // Hearts above the count held before this round are drawn as lost already, so only this
        // round's losses animate.
        setHearts(arenaState.previousHearts);


        EnableButtons(false, false);

        // The wait after the heart step is one animation per lost heart, matching
        // animateHeartsLost. For example, going from 5 to 3 hearts at 0.2 s waits 0.4 s.
        Sequence sequence = Sequence.Create()
            .AddDelay(0.75f)
            .AddMethod(animateHeartsLost)
            .AddDelay((arenaState.previousHearts - arenaState.totalHearts)* animationDuration)
            .AddMethod(animateEnemiesKilled);

        if (arenaState.wonRound)
            sequence.AddDelay(2 * animationDuration)
            .AddMethod(animateRoundXP);
        else
        {
            
            // On a lost round only the end-arena buttons stay visible; every other button in
            // allButtons is hidden.
            foreach(Button b in endArenaButtons)
            {
                b.gameObject.SetActive(true);
            }
            foreach(Button b in allButtons)
            {
                if (endArenaButtons.Contains(b))
                    continue;
                b.gameObject.SetActive(false);
            }
        }
        LevelManager levelManager = GameManager.Instance.levelManager;
        ShopItem copter = ShopManager.Instance.playersItem;
        sequence
            .AddDelay(5 * animationDuration)
            .AddMethod(animateTotalScore)
            .AddDelay(1.5f * animationDuration)
            .AddMethod(() =>
            {
                earnExp();
            })
            .AddMethod(animateExp)
            .AddMethod(() => {
                // Save data
                GameManager.Instance.arenaState.Save();

                GameManager.Instance.gameCenterManager.SendArenaScore();

                selectedCopter.Select(); // we save the latest copter, when you start the arena from the main menu selects the last copter played in arena

                // send analytics
                GameManager.Instance.analyticsManager.EndGame(
                    true, levelManager.currentLevel.level, copter, ShopManager.Instance.nbUnlocked, 0, levelManager.currentLevel.time,
                    levelManager.currentLevel.killedEnemies, levelManager.currentLevel.remainingLife, levelManager.currentLevel.collectedCollectibles, GameManager.Instance.arenaState.totalScore);
            });
        sequence.Run();
        // Refreshes the buttons when a rewarded video becomes available. The first button's
        // interactable state stands in for whether buttons are unlocked, so allButtons must not be
        // empty.
        NotificationCenter.Default.SubscribeUntilDestroy<bool>(AdsCenter.rewardedVideoFetchedNotification, gameObject, b => {
            var itemsEnabled = allButtons[0].interactable;
            EnableButtons(itemsEnabled, itemsEnabled && b);
        });
    }

    public void animateHeartsLost()
    {
        if(arenaState.totalHearts == arenaState.previousHearts) // we don't want to hear the animation if we didn't lose any heart
        {
            // With no loss, every heart just bounces.
            foreach (var h in hearts)
            {
                Bounce(h.gameObject, 1.1f, animationDuration, EasingFunctions.QuadraticEaseOut);
            }
        }else
        {
            // Lost hearts animate from the highest index down, one per animation step, so going
            // from 5 to 3 turns hearts 4 then 3. temp is copied per iteration so each closure
            // keeps its own index.
            int diffSinceLastTry = arenaState.previousHearts - arenaState.totalHearts;
            Sequence seq = Sequence.Create();
            float durationAllehartsToLose = animationDuration;
            for (int i = 0; i < diffSinceLastTry; i++)
            {
                int temp = Mathf.Max(0, arenaState.previousHearts - i - 1);
                seq.AddMethod(() => animate(hearts[temp], false)).AddDelay(durationAllehartsToLose);
            }
            seq.Run();
        }

        // Recorded at once so the next round compares against the hearts held now.
        arenaState.previousHearts = arenaState.totalHearts;
    }

    /// <summary>
    /// Counts from the previous total to the new one, then adds this round's kills to the stored
    /// total. Each call adds them again.
    /// </summary>
    public void animateEnemiesKilled()
    {
        (arenaState.totalEnemiesKilled).CountTo(
            arenaState.totalEnemiesKilled+arenaState.enemiesKilled, 
            animationDuration,
            val => killedText.text = "x " + val,
            null
        );
        arenaState.totalEnemiesKilled += arenaState.enemiesKilled;
    }

    public void animateRoundXP()
    {
        // The round XP text turns to the finished colour at the peak of its bounce.
        Bounce(roundExpText.gameObject, 1.1f, animationDuration, EasingFunctions.QuadraticEaseOut,
            () => {
                roundExpText.color = finishedTextColor;
            });
    }

    private void animateTotalScore()
    {
        audioSource.Play();
        // Adds collected items and round XP to the running total, counted on screen from the old
        // value. For example, 200 + 30 + 50 counts from 200 to 280.
        arenaState.totalScore.CountTo(
            arenaState.totalScore + arenaState.collectedCollectibles + arenaState.roundXP,
            animationDuration,
            value => scoreText.text = value.ToString(),
            () => audioSource.Stop()
        );

        GameManager.Instance.menusUiManager.moneyAnimator.Animate(scoreText.transform,xpUI.expProgression.transform.parent);

        arenaState.totalScore += arenaState.collectedCollectibles + arenaState.roundXP;
        // A new best score is saved at once and shown one animation later. The best round is
        // tracked separately and also saved.
        if(arenaState.totalScore > arenaState.bestScore)
        {
            arenaState.bestScore = arenaState.totalScore;
            arenaState.Save();
            Sequence.Create()
                .AddDelay(animationDuration)
                .AddMethod(() =>
                {
                    bestScoreText.text = arenaState.totalScore.ToString();
                })
                .Run();
        }
        if (arenaState.roundNb > arenaState.bestRound)
        {
            arenaState.bestRound = arenaState.roundNb;
            arenaState.Save();
        }
    }

    void earnExp(bool isReward = false)
    {
        // Experience is this round's items, plus the round XP only when won: 30 items and 50 XP
        // give 80 on a win and 30 on a loss. Analytics receives the running total instead.
        PlayerXPManager.Instance.earnExp(arenaState.collectedCollectibles + (arenaState.wonRound ? arenaState.roundXP : 0));
        GameManager.Instance.analyticsManager.EarnExp(arenaState.totalScore , isReward);
    }

    void animateExp()
    {
        // The XP bar animates from the running total; the unlocked levels it returns are kept for
        // showUnlocks.
        levelsUnlocked = xpUI.AnimateExp(
            arenaState.totalScore, animationDuration, watchedRewarded, collectibleShowerPS,
            // we add reset and reenable since it should be the last step of this method
            () => EnableButtons(),
            showUnlocks
        );
    }

    public void EnableButtons(bool b = true, bool x2 = true)
    {
        // Unlocked buttons are fully opaque, locked ones 0.65 alpha.
        float newAlpha = b ? 1f : 0.65f;
        foreach (Button button in allButtons)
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
        
        if (!watchedRewarded)
        {
            // we don't allow to replay if there is no more hearts left (would be confusing)
            var hearts = arenaState.totalHearts != 5 && arenaState.totalHearts != 0;

            // The heart ad button needs x2, a heart to restore and a ready ad. Its animator and
            // bling effect follow that state, and its alpha is recomputed from it rather than from
            // b.
            EarnHeartButton.interactable = x2 && hearts && AdsCenter.Instance.IsRewardedReady;
            EarnHeartButton.GetComponent<Animator>().enabled = EarnHeartButton.interactable;
            blingBling.SetActive(EarnHeartButton.interactable);

            newAlpha = !EarnHeartButton.interactable ? 0.65f : 1f;
            var c = EarnHeartButton.GetComponent<Image>().color;
            c.a = newAlpha;
            EarnHeartButton.GetComponent<Image>().color = c;

            foreach (var i in EarnHeartButton.GetComponentsInChildren<Image>())
            {
                var a = i.color;
                a.a = newAlpha;
                i.color = a;
            }
        }
    }

    public void showUnlocks()
    {
        // The bling effect is hidden while unlocks play only if something was unlocked, and shown
        // again when they finish.
        if (levelsUnlocked.Count != 0 && blingBling != null)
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
            });
    }
    private void animate(Image i, bool enabled)
    {
        Bounce(i.gameObject, 1.1f, animationDuration, EasingFunctions.QuadraticEaseOut,
            () =>
            {
                // The sprite swaps at the peak of the bounce.
                i.sprite = !enabled ? heartLostImg : heartImg;
            }
        );
    }

    private void setHearts(int i)
    {
        // Only sprites from index i upward are changed; lower hearts keep whatever sprite they
        // already have.
        for (int x = 0; x < hearts.Length; x++)
        {
            if (x >= i)
                hearts[x].sprite = heartLostImg;
        }
    }

    private void Bounce(GameObject go, float size, float duration, EasingFunctions easing, Action midAction = null)
    {
        // Scales from the current x scale up to size in half the duration, runs midAction, then
        // returns to the start scale in the other half. A duration of 0.2 s gives 0.1 s each way.
        float startSize = go.transform.localScale.x;

        startSize.CountTo(
            size,
            duration / 2,
            val => go.transform.SetScale(val),
            () =>
            {
                midAction?.Invoke();
                size.CountTo(
                    startSize,
                    duration / 2,
                    val => go.transform.SetScale(val),
                    null,
                    easing
                );
            },
            easing
        );
    }


    private IPromise<bool> showInterstitial()
    {
        if(this.watchedRewarded)
            return Promise<bool>.Resolved(false);

        if (blingBling != null)
            blingBling.SetActive(false);
        return GameManager.Instance.adsManager.ShowEndGameDisplay();
    }
    public void GoHome()
    {
        // The interstitial is requested without waiting, so navigation happens right away.
        showInterstitial();
        GameManager.Instance.menusUiManager.GoToMenu();
    }

    public void RestartArena()
    {
        showInterstitial();
        GameManager.Instance.levelManager.StartArena();
    }

    public void NextRound()
    {
        showInterstitial();
        GameManager.Instance.levelManager.ContinueArena();
    }

    public void RewardedForHeart()
    {
        // we don't want to watch an ad if we have full lives
        if (arenaState.totalHearts == 0 || arenaState.totalHearts == 5)
            return;

        // Locks the heart button during the ad. Success, failure and error all re-evaluate it.
        Action restoreButton = () => EnableButtons();
        EnableButtons(true, false);
        GameManager.Instance.adsManager.StartRewarded()
            .ThenInMainThread(b =>
            {

                if (b)
                    EarnHeart();
                restoreButton();
            })
            .Catch(err => {
                restoreButton();
            });
    }

    private void EarnHeart()
    {
        // Same bounds as RewardedForHeart, checked again when the ad result arrives.
        if (arenaState.totalHearts == 0 || arenaState.totalHearts == 5)
            return;

        // The first lost slot is hearts[totalHearts], so 3 hearts restores index 3 and makes 4.
        // previousHearts follows, so the next round does not count this heart as lost.
        animate(hearts[arenaState.totalHearts], true);
        arenaState.totalHearts++;
        arenaState.previousHearts = arenaState.totalHearts;
    }

}
