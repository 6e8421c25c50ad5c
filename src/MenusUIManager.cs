/*
 * Drives the main menu screens: buttons set GameManager's status, and UpdateUI shows the group of
 * page objects for that status while hiding the rest. Start registers the component with
 * GameManager, draws the current page, sound icons and level-mode UI, and gives the shop manager
 * its scroll view and counter text. Other handlers forward to the sound, ads, purchase,
 * leaderboard and level managers, several through promises whose results are applied on the main
 * thread. A rewarded ad in the shop grants experience, animates it, then scrolls the shop to the
 * item tied to the last unlock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System;
using PeldeLix.Tools.Extensions;
using PeldeLix.Module.ShopLocal;
using PeldeLix.Module.Invoke;
using Easings;
using PeldeLix.Module.Cache;
using UnityEngine.Advertisements;

/// <summary>
/// Manages the differents Canvas and animations in the main menus.
/// Used for buttons.
/// </summary>
public class MenusUIManager : MonoBehaviour {
    /// <summary>
    /// Each of these lists is one page; UpdateUI switches a whole list on or off together.
    /// </summary>
    public List<GameObject> mainMenuObjects;
    public List<GameObject> endGameObjects;
    public List<GameObject> endGameLostObjects;
    public List<GameObject> endArenaObjects;
    public List<GameObject> shopObjects;
    public List<GameObject> levelSelectionObjects;
    public List<GameObject> settingsObjects;

    /// <summary>
    /// Only one of these two is active on the shop page, chosen by whether the status is Shop or
    /// ShopArena.
    /// </summary>
    public GameObject shopPlayButton;
    public GameObject shopArenaPlayButton;

    public GameObject LoadingCanvas;
    public HorizontalScrollSnap shopScrollView;
    public HorizontalScrollSnap levelScrollView;

    public Text ShopUnlockedText;
    public Text LevelUnlockedText;

    [Header("Level Selection")]
    public Button normalModeButton;
    public Button hardcoreModeButton;
    public Button normalModeButtonSelected;
    public Button hardcoreModeButtonSelected;
    public Image normalBackGround;
    public Image hardcoreBackGround;


    [Header("Shop Rewarded")]
    public PlayerXPUI shopXpUi;
    /// <summary>
    /// Set from the return of shopXpUi.AnimateExp in WatchRewardedShop, and read by ShowUnlocks
    /// when that animation completes.
    /// </summary>
    private List<int> unlocks;
    /// <summary>
    /// Seconds passed to AnimateExp for the rewarded experience animation.
    /// </summary>
    public float animationDuration = 0.2f;

    [Header("Purchases")]
    public Button BuyNoAdsButton;
    public Button RestorePruchasesButton;
    public GameObject RestorePurchasesText;
    public GameObject RestorePurchasesSuccess;
    public GameObject RestorePurchasesFail;

    [Header("Musics & Sounds")]
    public Image MusicImg;
    public Image FXImg;

    public Sprite MusicOn;
    public Sprite MusicOff;

    public Sprite FXOn;
    public Sprite FXOff;

    [Header("Unlock animations")]
    public UnlockGiftAnimationController animationController;
    public RewardedPopupController rewardedPopupController;
    public NoAdsPopupController noAdsPopupController;

    [Header("Arena Button")]
    public GameObject arenaLockedButton;
    public GameObject arenaUnlockedButton;
    public GameObject arenaLockedButtonAndroid;
    public GameObject arenaUnlockedButtonAndroid;
    public Animator arenaUnlockAnimator;
    public CollectedMoneyAnimator moneyAnimator;

    // Use this for initialization
    private void Start() {
        // Define Instance
        GameManager.Instance.menusUiManager = this;

        // Update UI
        UpdateUI();
        // Icons follow the current sound state; SwapMusic and SwapFX refresh them the same way
        // after toggling.
        MusicImg.sprite = (SoundManager.Instance.musicOn == false ? MusicOff : MusicOn);
        FXImg.sprite = (SoundManager.Instance.fxOn == false ? FXOff : FXOn);

        // Hide No Ads Button if user has it
        if (GameManager.Instance.adsManager.hasNoAds) {
            BuyNoAdsButton.gameObject.SetActive(false);
        }

        // Define ScrollView
        PeldeLix.Module.ShopLocal.ShopManager.Instance.SetScrollView(shopScrollView);
        PeldeLix.Module.ShopLocal.ShopManager.Instance.SetSkinsUnlockedText(ShopUnlockedText);

        // Update LevelSelection UI
        UpdateLevelSelectionUI(true);
    }

    /// <summary>
    /// The GoTo methods only set GameManager's status; none of them calls UpdateUI itself.
    /// </summary>
    public void GoToMenu() {
        GameManager.Instance.status = GameStatus.MainMenu;
    }

    public void GoToShop() {
        GameManager.Instance.status = GameStatus.Shop;
    }

    public void GoToSettings() {
        // Settings first asks the ads manager for its end-game display, then changes the status.
        GameManager.Instance.adsManager.ShowEndGameDisplay();
        GameManager.Instance.status = GameStatus.Settings;
    }

    public void GoToLevelSelection() {
        GameManager.Instance.status = GameStatus.LevelSelection;
    }

    public void GoToShopArena() {
        GameManager.Instance.status = GameStatus.ShopArena;
    }

    /// <summary>
    /// Check which page has to be enables/disabled based on the value of GameManager.Instance.status.
    /// </summary>
    public void UpdateUI() {
        GameStatus status = GameManager.Instance.status;
        // The current status is reported to analytics each time the pages are redrawn.
        GameManager.Instance.analyticsManager.ShowPage(status);
        List<List<GameObject>> canvasesToEnable = new List<List<GameObject>>();
        // Every page starts in the hide list, and the case for the current status moves its lists
        // to the show list; a status with no case hides all seven lists.
        List<List<GameObject>> canvasesToDisable = new List<List<GameObject>> { mainMenuObjects, endGameObjects, endGameLostObjects, shopObjects, settingsObjects, levelSelectionObjects, endArenaObjects };

        switch (status) {
            case GameStatus.MainMenu:
                canvasesToEnable.Add(mainMenuObjects);
                canvasesToDisable.Remove(mainMenuObjects);
                break;

            case GameStatus.Shop:
            case GameStatus.ShopArena:
                canvasesToEnable.Add(shopObjects);
                canvasesToDisable.Remove(shopObjects);

                shopPlayButton.SetActive(status == GameStatus.Shop);
                shopArenaPlayButton.SetActive(status == GameStatus.ShopArena);
                break;

            case GameStatus.Settings:
                // Messages from an earlier restore are cleared each time settings opens.
                RestorePurchasesSuccess.SetActive(false);
                RestorePurchasesFail.SetActive(false);

                // Settings is drawn over the main menu, so both lists stay visible.
                canvasesToEnable.Add(settingsObjects);
                canvasesToEnable.Add(mainMenuObjects);

                canvasesToDisable.Remove(settingsObjects);
                canvasesToDisable.Remove(mainMenuObjects);
                break;

            case GameStatus.EndGame:
                canvasesToEnable.Add(endGameObjects);
                canvasesToDisable.Remove(endGameObjects);
                break;

            case GameStatus.EndGameLost:
                canvasesToEnable.Add(endGameLostObjects);
                canvasesToDisable.Remove(endGameLostObjects);
                break;

            case GameStatus.LevelSelection:
                // Unlocked levels are recounted whenever the level selection page opens.
                UpdateLevelCountText();

                canvasesToEnable.Add(levelSelectionObjects);
                canvasesToDisable.Remove(levelSelectionObjects);
                break;

            // Round end and arena end share one page.
            case GameStatus.EndRound:
            case GameStatus.EndArena:
                canvasesToEnable.Add(endArenaObjects);
                canvasesToDisable.Remove(endArenaObjects);
                break;
        }

        if (canvasesToEnable != null) {
            foreach (List<GameObject> objects in canvasesToEnable) {
                foreach (GameObject o in objects) {
                    o.SetActive(true);
                }
            }
        }

        // Hiding runs after showing, so a GameObject placed in both a shown and a hidden list ends
        // inactive.
        foreach (List<GameObject> objects in canvasesToDisable) {
            foreach (GameObject o in objects) {
                o.SetActive(false);
            }
        }
    }

    public void SendPageEvent() {
        GameManager.Instance.analyticsManager.ShowPage(GameManager.Instance.status);
    }

    public void StartLoading() {
        LoadingCanvas.SetActive(true);
    }

    public void MainMenuPlayButtonClick() {
        string key = "FirstGameStarted";
        // The flag defaults to 0, so until it has been cached as 1 the first-game path is taken.
        int isFirstGame = DataCache.GetInt(key, 0);
        if (isFirstGame == 0) {
            // Go to menu
            GoToShop();

            // Status ends as MainMenu before level 0 starts; the flag is written only when
            // StartLevel runs the callback, so until then each click repeats this path.
            GoToMenu();
            GameManager.Instance.levelManager.StartLevel(GameManager.Instance.levelManager.levels[0], () => {
                DataCache.CacheValue(1, key);
            });
        } else {
            // Go to shop
            GoToShop();
        }
    }

    public void SwapFX() {
        SoundManager.Instance.swapFX();
        FXImg.sprite = (SoundManager.Instance.fxOn == false ? FXOff : FXOn);
    }

    public void SwapMusic() {
        SoundManager.Instance.swapMusic();
        MusicImg.sprite = (SoundManager.Instance.musicOn == false ? MusicOff : MusicOn);
    }

    public void ShowLeaderboards() {
        GameManager.Instance.gameCenterManager.ShowLeaderBoards();
    }

    public void ShowAchievements() {
        GameManager.Instance.gameCenterManager.ShowAchievements();
    }

    public void BuyNoAds() {
        // A bought no-ads hides this button (AdsManager); a failed purchase plays the failure
        // feedback.
        ShopInApManager.buyProduct(AdsManager.noAdsBundle).ThenInMainThread(bought => {
            if (!bought) {
                iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
            }
        });
    }

    public void RestorePurchases() {
        RestorePurchasesSuccess.SetActive(false);
        RestorePurchasesFail.SetActive(false);

        // The button stays disabled while the restore is pending; either outcome re-enables it and
        // shows exactly one result message.
        RestorePruchasesButton.interactable = false;

        GameManager.Instance.adsManager.RestorePurchases().ThenInMainThread(b => {
            RestorePurchasesText.SetActive(false);
            RestorePurchasesSuccess.SetActive(true);
            RestorePurchasesFail.SetActive(false);

            RestorePruchasesButton.interactable = true;
        }).Catch(err => {
            RestorePurchasesText.SetActive(false);
            RestorePurchasesSuccess.SetActive(false);
            RestorePurchasesFail.SetActive(true);

            RestorePruchasesButton.interactable = true;
        });
    }

    public void UpdateLevelCountText() {
        List<Level> levels = GameManager.Instance.levelManager.levels;
        int unlocked = 0;
        foreach (var item in levels) {
            // Each level is loaded before its unlocked flag is read; with 3 of 10 unlocked the
            // text reads 3 / 10.
            item.Load();
            if (item.unlocked) {
                unlocked++;
            }
        }
        LevelUnlockedText.text = unlocked + " / " + levels.Count;
    }

    public void WatchRewardedShop() {
        if (SoundManager.Instance != null) {
            // Sounds are muted while the ad plays; they return once it ends, whatever its result.
            SoundManager.Instance.changeSnapshot(SoundManager.Instance.NoSounds);
        }
        // Runs only after a successful ad: restores sounds, grants 500 experience and animates the
        // same 500, keeping the returned list for ShowUnlocks, which reads the field, so the
        // completion callback must fire after AnimateExp has returned.
        Action act = () => {
            if (SoundManager.Instance != null) {
                SoundManager.Instance.changeSnapshot(null);
            }

            PlayerXPManager.Instance.earnExp(500);
            unlocks = shopXpUi.AnimateExp(500, animationDuration, false, null, null, () => ShowUnlocks());
        };

        GameManager.Instance.adsManager.StartRewarded().ThenInMainThread(b => {
            // A false result or an error grants nothing, and the sounds come back.
            if (b) {
                GameManager.Instance.analyticsManager.printRewarded("ShopRewardedBonus");
                act();
            } else if (SoundManager.Instance != null) {
                SoundManager.Instance.changeSnapshot(null);
            }
        }).Catch(err => {
            Debug.LogException(err);
            if (SoundManager.Instance != null) {
                SoundManager.Instance.changeSnapshot(null);
            }
        });
    }

    private void ShowUnlocks() {
        if (unlocks == null || unlocks.Count <= 0) {
            return;
        }

        // Only the last unlock matters: if the list ends in 7, the search looks for a shop item
        // unlocked by achievement whose key is Level7.
        int lastUnlocked = unlocks.Last();
        animationController.ShowUnlocks(unlocks, () => {
            ShopItem item = null;
            var items = ShopManager.Instance.shopItems;
            foreach (var i in items) {
                if (i.unlockType == UnlockType.Achievement && i.achievement.oneTimeAchievementKey == "Level" + lastUnlocked) {
                    item = i;
                    break;
                }
            }

            // With no matching item, or no UI for it, the shop does not scroll.
            if (item == null) return;

            ShopItemUI ui = item.getUI();
            if (ui == null) return;

            // Scrolls the shop to the item's page, then refreshes the arena UI half a second
            // later.
            shopScrollView.GoToScreen(ui.getPage());

            Sequence.Create().AddDelay(0.5f).AddMethod(() => {
                ArenaState.updateUI(true);
            }).Run();
        });
    }

    public void SetNormalMode() {
        SetGameMode(GameMode.Normal);
    }

    public void SetHardcoreMode() {
        SetGameMode(GameMode.Hardcore);
    }

    public void SetGameMode(GameMode mode) {
        GameManager.Instance.levelManager.gameMode = mode;
        // Mode changes use the 0.5 second fade, while Start passes true to skip it.
        UpdateLevelSelectionUI();
    }

    public void UpdateLevelSelectionUI(bool instantTransition = false) {
        GameMode mode = GameManager.Instance.levelManager.gameMode;
        bool isNormal = mode == GameMode.Normal;

        // Each mode has a plain and a selected button, and exactly one of each pair is visible.
        normalModeButton.gameObject.SetActive(!isNormal);
        normalModeButtonSelected.gameObject.SetActive(isNormal);

        hardcoreModeButton.gameObject.SetActive(mode != GameMode.Hardcore);
        hardcoreModeButtonSelected.gameObject.SetActive(mode == GameMode.Hardcore);

        List<LevelUI> levelsUI = GameManager.Instance.levelManager.levelsUI;
        foreach (var item in levelsUI) {
            item.UpdateUI();
        }

        // Only the alpha channel is animated; the background keeps its current RGB and the level
        // images stay white.
        Color normalColor = normalBackGround.color;
        Color imgColors = Color.white;

        // Normal mode gives normalVal 0 and hardcoreVal 1; Hardcore mode swaps them.
        float normalVal = mode == GameMode.Normal ? 0 : 1;
        float hardcoreVal = mode != GameMode.Normal ? 0 : 1;

        // In Normal mode this counts 0 to 1, fading the normal background and each level's normal
        // image in, while the tween below counts 1 to 0 and fades the hardcore images out;
        // Hardcore mode runs both the other way, linearly over 0.5 seconds or instantly.
        normalVal.CountTo(hardcoreVal, instantTransition ? 0 : 0.5f, val => {
            normalColor.a = val;
            normalBackGround.color = normalColor;

            Color localColor = imgColors;
            localColor.a = val;
            foreach (var item in levelsUI) {
                item.imgHolder.color = localColor;
            }
        }, null, EasingFunctions.Linear);

        hardcoreVal.CountTo(normalVal, instantTransition ? 0 : 0.5f, val => {
            Color localColor = imgColors;
            localColor.a = val;
            foreach (var item in levelsUI) {
                item.imgHolderHardcore.color = localColor;
            }
        }, null, EasingFunctions.Linear);
    }

    /// <summary>
    /// Arena buttons forward straight to the level manager.
    /// </summary>
    public void StartArena() {
        GameManager.Instance.levelManager.StartArena();
    }

    public void ContinueArena() {
        GameManager.Instance.levelManager.ContinueArena();
    }

    public void ReplayArena() {
        GameManager.Instance.levelManager.ReplayArena();
    }

    public void OpenArenaRanks() {
        GameManager.Instance.gameCenterManager.ShowArenaLeaderboard();
    }

    // Use this for initialization
    public void Awake() {
        // Ads are initialized in Awake, which Unity runs before this component's Start.
        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
    }

    // Update is called once per frame
    public void Update() {

    }
}
