/*
 * Shows the player's level and experience bar, read from PlayerXPManager whenever the object is
 * enabled, and animates gains after a round. UpdateUI caches the level and experience it displays.
 * AnimateExp compares those cached values with the manager's new ones to choose between a single
 * count-up and a chain of level-up steps, then overwrites the cache. The level-up steps run
 * through subAnimateLevelUp, which calls itself through delayed sequences once per level passed
 * and updates the labels and gift marker as each level completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using Easings;
using PeldeLix.Module;
using PeldeLix.Module.ShopLocal;

public class PlayerXPUI : MonoBehaviour {
    public Image expProgression;
    public TextMeshProUGUI currentExpText;
    public TextMeshProUGUI requiredExpText;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI nextLevelText;
    public GameObject giftGameObject;

    /// <summary>
    /// Minus one until UpdateUI or AnimateExp runs; AnimateExp treats this as the level already on
    /// screen.
    /// </summary>
    [HideInInspector] public int currentLevel = -1;
    [HideInInspector] public int currentExp = -1;

    private PlayerXPManager expManager;
    private AudioSource audioSource;

    /// <summary>
    /// If no manager exists yet, this returns before the AudioSource is fetched, so the cached
    /// level and experience keep their previous values.
    /// </summary>
    void OnEnable() {
        expManager = PlayerXPManager.Instance;
        if (expManager == null) return;
        audioSource = this.GetComponent<AudioSource>();

        UpdateUI();
    }

    private void UpdateUI() {
        currentExp = expManager.get(PlayerXPValue.Exp);
		int currentLevelExp = expManager.get(PlayerXPValue.LevelExp);
        currentExpText.text = currentExp.ToString();
        requiredExpText.text = currentLevelExp.ToString();
		currentLevel = expManager.get(PlayerXPValue.Level);
		levelText.text = currentLevel.ToString();
        nextLevelText.text = (currentLevel + 1).ToString();
        
        UpdateGift(currentLevel);

        // The fill is current experience over the experience needed for this level, e.g. 30 of 120
        // gives 0.25.
        expProgression.fillAmount = (float) currentExp / (float) currentLevelExp;
    }

    /// <summary>
    /// Shows the gift icon when any shop item is unlocked by a one-time achievement whose key names
    /// the next level, e.g. at level 4 it looks for the key "Level5".
    /// </summary>
    public void UpdateGift(int level) {
        bool hasItemToShow = false;
        List<ShopItem> shopItems = ShopManager.Instance.shopItems;
        foreach (var shopItem in shopItems) {
            if (shopItem.unlockType == UnlockType.Achievement && shopItem.achievement.type == AchievementType.Once && shopItem.achievement.oneTimeAchievementKey == "Level" + (level + 1)) {
                hasItemToShow = true;
            }
        }
        giftGameObject.SetActive(hasItemToShow);
    }

    /// <summary>
    /// Returns the levels gained, which is empty when no level was gained. Each callback runs only
    /// after its count-up has finished, through a delayed sequence.
    /// </summary>
    public List<int> AnimateExp(int totalScore, float animationDuration, bool watchedRewarded, ParticleSystem[] collectibleShowerPS, Action didntLevelUpAction, Action didLevelUpAction) {
        List<int> levelsUnlocked = new List<int>();
        PlayerXPManager manager = PlayerXPManager.Instance;
        int newLevel = manager.get(PlayerXPValue.Level);
        bool levelUp = this.currentLevel < newLevel;

        if (watchedRewarded && collectibleShowerPS != null && collectibleShowerPS.Length > 0) {
            ParticleSystem ps = collectibleShowerPS[0];
            float newDuration = ps.duration;
            var emissionModule = ps.emission;
            // The rate is set on the first system only, so that over its duration it emits about
            // half the score: 100 points over 5 seconds gives 10 per second, about 50 particles.
            emissionModule.rateOverTimeMultiplier = totalScore / newDuration / 2f;
            foreach (var particleSystem in collectibleShowerPS) {
                particleSystem.Play();
            }
        }

        if(!levelUp) {
            int currentLevelExp = manager.get(PlayerXPValue.LevelExp);
            int currentExpTmp = this.currentExp;
            audioSource.Play();
            // Counts the label and bar up from the cached experience to the manager's value over
            // twice the animation duration, with the sound playing until the count ends.
            currentExpTmp.CountTo(manager.get(PlayerXPValue.Exp), animationDuration * 2f,
                (tmpExp) => {
                    expProgression.fillAmount = (float) tmpExp / (float) currentLevelExp;
                    currentExpText.text = tmpExp.ToString();
                },
                () => {
                    audioSource.Stop();
                }
            );

            // Waits 2.5 durations, past the 2-duration count-up, before running the callback; with
            // no gain it runs at once.
            float startLevelUpDelay = (manager.get(PlayerXPValue.Exp) - this.currentExp) <= 0 ? 0 : animationDuration * 2.5f;
            if(didntLevelUpAction != null) {
                Sequence.Create().AddDelay(startLevelUpDelay).AddMethod(didntLevelUpAction).Run();
            }
        } else {
            int numberOfLevelUp = newLevel - currentLevel;
            float totalLevelUpDuration = animationDuration * (numberOfLevelUp + 1) * 1.2f;
            
            // E.g. going from level 3 to 5 records 4 and 5.
            for(int i = currentLevel; i < newLevel; i++) {
                levelsUnlocked.Add(i + 1);
            }
            
            subAnimateLevelUp(currentLevel, newLevel, manager.get(PlayerXPValue.Exp), this.currentExp, animationDuration, didLevelUpAction);
        }

        // The cache is updated at once, before the animations finish, so the next call compares
        // against the new values.
        currentLevel = newLevel;
        currentExp = manager.get(PlayerXPValue.Exp);

        return levelsUnlocked;
    }

    /// <summary>
    /// Each call animates one level. Below the target it fills the bar from baseExp to that level's
    /// requirement, moves the labels on to the next level, then after 2.2 durations calls itself
    /// for that level, starting from zero. At the target level it counts from zero to the leftover
    /// experience and runs the callback 2.5 durations later.
    /// </summary>
    private void subAnimateLevelUp(int level, int targetLevel, int targetExp, int baseExp, float animationDuration, Action didLevelUpAction) {
        if(level == targetLevel) {
            int levelExp = PlayerXPManager.Instance.get(PlayerXPValue.LevelExp);
            audioSource.Play();
            // The bar is scaled by the manager's requirement for the current level, not by
            // getXpForLevel.
            0.CountTo(targetExp, animationDuration * 2f,
                (tmpExp) => {
                    expProgression.fillAmount = (float) tmpExp / (float) levelExp;
                    currentExpText.text = tmpExp.ToString();
                },
                () => {
                    audioSource.Stop();
                }
            );
            if(didLevelUpAction != null) {
                Sequence.Create().AddDelay(animationDuration * 2.5f).AddMethod(didLevelUpAction).Run();
            }
        } else {
            int levelXP = PlayerXPManager.Instance.getXpForLevel(level);
            audioSource.Play();
            baseExp.CountTo(levelXP, animationDuration * 2f,
                (tmpExp) => {
                    expProgression.fillAmount = (float) tmpExp / (float) levelXP;
                    currentExpText.text = tmpExp.ToString();
                },
                () => {
                    audioSource.Stop();
                    levelText.text = (level + 1).ToString();
                    nextLevelText.text = (level + 2).ToString();
                    // The requirement label now shows the amount needed for the level just
                    // reached.
                    requiredExpText.text = PlayerXPManager.Instance.getXpForLevel(level + 1).ToString();
                    Sequence.Create().AddDelay(animationDuration * 2.2f).AddMethod(() => {
                        subAnimateLevelUp(level + 1, targetLevel, targetExp, 0, animationDuration, didLevelUpAction);
                    }).Run();
                    UpdateGift(level + 1);
                }
            );
        }
    }
}
