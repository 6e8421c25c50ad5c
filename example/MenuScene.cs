// The Menu scene (build index 0): the splash, the GameManager object (inactive until the splash
// wakes it) with its managers, and the menus canvas (inactive until the splash shows it) with its
// screens: main menu, shop, level selection, settings, loading, and the gift and rewarded popups.
using System;
using System.Collections.Generic;
using System.Linq;
using PeldeLix.Module.ShopLocal;
using PeldeLix.Modules.Local.LocalNotifications;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
    static void BuildMenu()
    {
        MainCamera().GetComponent<AudioSource>().loop = true;
        var gameManager = MenuGameManager();
        var menus = MenuObject("MenusCanvas", null, false, typeof(MenusUIManager)).GetComponent<MenusUIManager>();
        var splash = MenuObject("Splash", null, true, typeof(Image), typeof(SplashManager)).GetComponent<SplashManager>();
        splash.bg = splash.GetComponent<Image>();
        splash.gameManager = gameManager.gameObject;
        splash.mainMenu = menus.gameObject;

        var canvas = menus.transform;
        var main = MenuObject("MainMenu", canvas).transform;
        var shop = MenuObject("ShopCanvas", canvas, false).transform;
        var levels = MenuObject("LevelSelectionCanvas", canvas, false).transform;
        var settings = MenuObject("SettingsCanvas", canvas, false, typeof(Animator), typeof(SettingsManager)).GetComponent<SettingsManager>();
        menus.mainMenuObjects = new List<GameObject> { main.gameObject };
        menus.shopObjects = new List<GameObject> { shop.gameObject };
        menus.levelSelectionObjects = new List<GameObject> { levels.gameObject };
        menus.settingsObjects = new List<GameObject> { settings.gameObject };
        // Nothing sets EndGameLost (a lost level shows the level's own lost canvas), so its canvas is empty.
        menus.endGameObjects = new List<GameObject> { MenuEndLevelScreen(canvas) };
        menus.endGameLostObjects = new List<GameObject> { MenuObject("EndGameLostCanvas", canvas, false) };
        menus.endArenaObjects = new List<GameObject> { MenuEndArena(menus, canvas) };
        menus.LoadingCanvas = MenuObject("LoadingCanvas", canvas, false);
        var loading = MenuTmp("LoadingText", menus.LoadingCanvas.transform, "LOADING");
        loading.gameObject.AddComponent<TextLoader>().text = loading;
        var gift = MenuGiftPopup(canvas);
        var rewarded = MenuRewardedPopup(canvas);
        menus.animationController = gift;
        menus.rewardedPopupController = rewarded;
        menus.moneyAnimator = MenuMoneyAnimator(canvas);

        MenuButton("PlayButton", main, menus.MainMenuPlayButtonClick);
        MenuButton("ShopButton", main, menus.GoToShop);
        MenuButton("LevelsButton", main, menus.GoToLevelSelection);
        MenuButton("SettingsButton", main, menus.GoToSettings);
        menus.arenaUnlockedButton = MenuButton("ArenaButton", main, menus.GoToShopArena).gameObject;
        var arenaLocked = MenuButton("ArenaLockedButton", main, menus.GoToShopArena);
        arenaLocked.interactable = false;
        menus.arenaLockedButton = arenaLocked.gameObject;
        menus.arenaUnlockAnimator = MenuArenaUnlockAnimator(arenaLocked);
        menus.arenaUnlockAnimator.enabled = false;
        MenuButton("FreeCopterButton", main, rewarded.ShowPopup);
        MenuButton("LeaderboardsButton", main, menus.ShowLeaderboards);
        MenuButton("AchievementsButton", main, menus.ShowAchievements);

        menus.ShopUnlockedText = MenuText("ShopUnlockedText", shop, "");
        menus.shopXpUi = MenuXPBar(shop);
        menus.shopScrollView = MenuScrollView("Shop", shop, 3);
        var copters = Assets.ShopCopters;
        for (int i = 0; i < copters.Count; i++)
            MenuShopTile(copters[i], menus.shopScrollView.ChildObjects[i / 3].transform);
        MenuObject("SelectAudioPlayer", shop, true, typeof(AudioSource)).GetComponent<AudioSource>().clip = Assets.Clip("Select", 0.3f);
        MenuButton("ShopRewardedButton", shop, menus.WatchRewardedShop);
        menus.shopPlayButton = MenuButton("ShopPlayButton", shop, menus.GoToLevelSelection).gameObject;
        menus.shopArenaPlayButton = MenuButton("ShopArenaPlayButton", shop, menus.StartArena).gameObject;
        MenuButton("ShopBackButton", shop, menus.GoToMenu);

        menus.normalBackGround = MenuImage("NormalBackground", levels, Assets.Sprite("NormalBackground"));
        menus.hardcoreBackGround = MenuImage("HardcoreBackground", levels, Assets.Sprite("HardcoreBackground"));
        menus.LevelUnlockedText = MenuText("LevelUnlockedText", levels, "");
        menus.normalModeButton = MenuButton("NormalModeButton", levels, menus.SetNormalMode);
        menus.normalModeButtonSelected = MenuButton("NormalModeButtonSelected", levels);
        menus.hardcoreModeButton = MenuButton("HardcoreModeButton", levels, menus.SetHardcoreMode);
        menus.hardcoreModeButtonSelected = MenuButton("HardcoreModeButtonSelected", levels);
        menus.levelScrollView = MenuScrollView("Level", levels, 2);
        var levelAssets = Assets.Levels.Concat(new Level[] { null }).ToList();
        for (int i = 0; i < levelAssets.Count; i++)
            MenuLevelButton(levelAssets[i], menus.levelScrollView.ChildObjects[i / 2].transform);
        MenuButton("LevelsBackButton", levels, menus.GoToMenu);

        settings.animator = settings.GetComponent<Animator>();
        settings.BG = MenuImage("SettingsBG", settings.transform, Assets.Sprite("SettingsBG")).gameObject;
        menus.MusicOn = Assets.Sprite("MusicOn");
        menus.MusicOff = Assets.Sprite("MusicOff");
        menus.FXOn = Assets.Sprite("FXOn");
        menus.FXOff = Assets.Sprite("FXOff");
        menus.MusicImg = MenuImage("MusicIcon", MenuButton("MusicButton", settings.transform, menus.SwapMusic).transform);
        menus.FXImg = MenuImage("FXIcon", MenuButton("FXButton", settings.transform, menus.SwapFX).transform);
        menus.BuyNoAdsButton = MenuButton("BuyNoAdsButton", settings.transform, menus.BuyNoAds);
        menus.noAdsPopupController = menus.BuyNoAdsButton.gameObject.AddComponent<NoAdsPopupController>();
        menus.noAdsPopupController.priceText = MenuText("BuyNoAdsPrice", menus.BuyNoAdsButton.transform, "~");
        menus.RestorePurchasesText = MenuText("RestorePurchasesText", settings.transform, "Restoring...", false).gameObject;
        menus.RestorePruchasesButton = MenuButton("RestorePurchasesButton", settings.transform, () => menus.RestorePurchasesText.SetActive(true), menus.RestorePurchases);
        menus.RestorePurchasesSuccess = MenuText("RestorePurchasesSuccess", settings.transform, "Purchases restored", false).gameObject;
        menus.RestorePurchasesFail = MenuText("RestorePurchasesFail", settings.transform, "Restore failed", false).gameObject;
        MenuButton("SettingsBackButton", settings.transform, settings.Hide, settings.GoToMenu);
    }

    /// <summary>The GameManager object, inactive, with every manager the game carries across scenes.</summary>
    static GameManager MenuGameManager()
    {
        var g = MenuObject("GameManager", null, false, typeof(GameManager), typeof(LevelManager), typeof(ShopManager), typeof(SoundManager),
            typeof(AnalyticsManager), typeof(AdsManager), typeof(GameCenterManager), typeof(ArenaState), typeof(QuickActionsManager), typeof(PlayerXPManager));
        var game = g.GetComponent<GameManager>();
        game.menuScene = Assets.Scene(Menu);
        game.levelManager = g.GetComponent<LevelManager>();
        game.shopManager = g.GetComponent<ShopManager>();
        game.soundManager = g.GetComponent<SoundManager>();
        game.analyticsManager = g.GetComponent<AnalyticsManager>();
        game.adsManager = g.GetComponent<AdsManager>();
        game.gameCenterManager = g.GetComponent<GameCenterManager>();
        game.arenaState = g.GetComponent<ArenaState>();
        game.levelManager.levels = Assets.Levels;
        game.levelManager.levelsUI = new List<LevelUI>();
        game.levelManager.arenaLevel = Assets.ArenaLevel;
        game.levelManager.arenaScenes = Assets.ArenaScenes;
        game.shopManager.shopItems = Assets.ShopCopters;
        game.shopManager.inAppPurchases = new List<InAppPurchase> { new InAppPurchase { bundle = AdsManager.noAdsBundle, type = UnityEngine.Purchasing.ProductType.NonConsumable } };
        game.gameCenterManager.levelManager = game.levelManager;
        game.gameCenterManager.levelsToMarkAsFinished = new[] { 1, 2, 3 };
        game.gameCenterManager.coptersUnlockedAchievementsNumbers = new[] { 2, 4, 8 };
        game.arenaState.roundExp = new List<int> { 100, 150, 200 };
        g.GetComponent<QuickActionsManager>().shortcuts = new[] {
            new DynamicShortcut { type = "StartNextLevel", title = "Play" },
            new DynamicShortcut { type = "StartNextLevelHardcore", title = "Play hardcore" }
        };
        var notifications = g.AddComponent<LocalNotificationHandler>();
        notifications.notifTitle = "Monster Copter";
        notifications.notifs = new List<Notif> { new Notif(1, LOCALNOTIFICATION_UNIT.Days, "Your copters are waiting. Come back and fly!") };

        var sound = game.soundManager;
        var mixer = new AudioMixer();
        Func<string, AudioMixerGroup> group = name => new AudioMixerGroup { name = name, audioMixer = mixer };
        Func<string, AudioMixerSnapshot> snapshot = name => new AudioMixerSnapshot { name = name, audioMixer = mixer };
        sound.masterGroup = group("Master");
        sound.musicGroup = group("Music");
        sound.fxGroup = group("FX");
        sound.jingleGroup = group("Jingle");
        sound.pauseGroup = group("Pause");
        sound.AllSounds = snapshot("AllSounds");
        sound.NoSounds = snapshot("NoSounds");
        sound.FxOnly = snapshot("FxOnly");
        sound.MusicOnly = snapshot("MusicOnly");
        sound.JingleOnly = snapshot("JingleOnly");
        sound.PausedAllSounds = snapshot("PausedAllSounds");
        sound.PausedFxOnly = snapshot("PausedFxOnly");
        sound.PausedMusicOnly = snapshot("PausedMusicOnly");
        sound.homeMusic = Assets.Clip("HomeMusic", 120);
        sound.inGameMusic = Assets.Clip("InGameMusic", 180);
        sound.inGameMusicStartingTimes = new[] { 0f, 60f, 120f };
        sound.winJingles = new[] { Assets.Clip("WinJingle", 3) };
        sound.lostJingles = new[] { Assets.Clip("LoseJingle", 3) };
        sound.jingleAudioSource = MenuObject("JingleAudioSource", g.transform, true, typeof(AudioSource)).GetComponent<AudioSource>();
        return game;
    }

    /// <summary>
    /// A scroll view with its page objects and arrows; ScrollArrowHandler follows each page change.
    /// </summary>
    static HorizontalScrollSnap MenuScrollView(string name, Transform parent, int pages)
    {
        var view = MenuObject(name + "ScrollView", parent, true, typeof(HorizontalScrollSnap), typeof(ScrollArrowHandler)).GetComponent<HorizontalScrollSnap>();
        view.ChildObjects = Enumerable.Range(1, pages).Select(i => MenuObject(name + "Page" + i, view.transform)).ToArray();
        view.PrevButton = MenuButton(name + "PrevButton", parent).gameObject;
        view.NextButton = MenuButton(name + "NextButton", parent).gameObject;
        view.OnSelectionPageChangedEvent.AddListener(view.GetComponent<ScrollArrowHandler>().HandleArrows);
        return view;
    }

    /// <summary>
    /// A copter's tile: a button that clicks the item, its image, the lock (with the ads still to
    /// watch, the achievement's progress or the pack's price under it), the selection frame and the
    /// "new" badge.
    /// </summary>
    static void MenuShopTile(ShopItem item, Transform page)
    {
        var ui = MenuButton(item.name + "Button", page, item.Click).gameObject.AddComponent<ShopItemUI>();
        ui.shopItem = item;
        ui.itemImage = MenuImage(item.name + "Image", ui.transform);
        ui.lockedObject = MenuImage(item.name + "Locked", ui.transform, Assets.Sprite("Lock")).gameObject;
        ui.selectedObject = MenuImage(item.name + "Selected", ui.transform, Assets.Sprite("Selected"), false).gameObject;
        ui.newBadge = MenuImage(item.name + "New", ui.transform, Assets.Sprite("New"), false).gameObject;
        var locked = ui.lockedObject.transform;
        if (item.unlockType == UnlockType.Rewarded)
            ui.remainingRewardedText = MenuText(item.name + "Ads", locked, "");
        else if (item.unlockType == UnlockType.Achievement)
            ui.progressImage = MenuImage(item.name + "Progress", locked, Assets.Sprite("Progress"));
        else if (item.unlockType == UnlockType.PremiumPack)
            ui.PremiumPackPriceText = MenuText(item.name + "Price", locked, "");
    }

    /// <summary>A level's button (normal and hardcore images, number, three stars); no level makes the SOON button.</summary>
    static void MenuLevelButton(Level level, Transform page)
    {
        string name = level != null ? "Level" + level.number : "Soon";
        var ui = MenuObject(name, page, true, typeof(Animator), typeof(LevelUI)).GetComponent<LevelUI>();
        ui.level = level;
        ui.animator = ui.GetComponent<Animator>();
        ui.button = MenuButton(name + "Button", ui.transform, ui.StartLevel);
        ui.imgHolder = MenuImage(name + "Image", ui.transform);
        ui.imgHolderHardcore = MenuButton(name + "HardcoreButton", ui.transform, ui.StartLevel).GetComponent<Image>();
        ui.nameText = MenuText(name + "Name", ui.transform, "");
        ui.stars = Enumerable.Range(1, 3).Select(i => MenuImage(name + "Star" + i, ui.transform, Assets.Sprite("Star"))).ToList();
        ui.completedStarImg = Color.yellow;
        ui.notCompletedStarImg = Color.gray;
        ui.lockedSprite = Assets.Sprite("LevelLocked");
        ui.unlockedSprite = Assets.Sprite("LevelUnlocked");
        ui.finishedSprite = Assets.Sprite("LevelFinished");
        ui.OneStarSprite = Assets.Sprite("LevelOneStar");
        ui.TwoStarsSprite = Assets.Sprite("LevelTwoStars");
        ui.perfectSprite = Assets.Sprite("LevelPerfect");
        ui.lockedSpriteHardcore = Assets.Sprite("HardcoreLocked");
        ui.unlockedSpriteHardcore = Assets.Sprite("HardcoreUnlocked");
        ui.finishedSpriteHardcore = Assets.Sprite("HardcoreFinished");
        ui.OneStarSpriteHardcore = Assets.Sprite("HardcoreOneStar");
        ui.TwoStarsSpriteHardcore = Assets.Sprite("HardcoreTwoStars");
        ui.perfectSpriteHardcore = Assets.Sprite("HardcorePerfect");
    }

    /// <summary>The shop's experience bar (PlayerXPUI), with the sound its count plays.</summary>
    static PlayerXPUI MenuXPBar(Transform parent)
    {
        var xp = MenuObject("XPBar", parent, true, typeof(AudioSource), typeof(PlayerXPUI)).GetComponent<PlayerXPUI>();
        xp.GetComponent<AudioSource>().clip = Assets.Clip("XPCount", 1);
        xp.levelText = MenuTmp("XPLevel", xp.transform, "");
        xp.expProgression = MenuImage("XPFill", xp.transform, Assets.Sprite("XPFill"));
        xp.currentExpText = MenuTmp("XPCurrent", xp.transform, "");
        xp.requiredExpText = MenuTmp("XPRequired", xp.transform, "");
        xp.nextLevelText = MenuTmp("XPNextLevel", xp.transform, "");
        xp.giftGameObject = MenuImage("XPGift", xp.transform, Assets.Sprite("Gift")).gameObject;
        return xp;
    }

    /// <summary>
    /// The gift popup. Its clips: Show opens the panel, Open plays the confettis, Close hides the
    /// panel and calls SubShowUnlocks for the next gift.
    /// </summary>
    static UnlockGiftAnimationController MenuGiftPopup(Transform canvas)
    {
        var gift = MenuObject("GiftPopup", canvas, true, typeof(Animator), typeof(AudioSourcePlayer), typeof(PopupClip), typeof(UnlockGiftAnimationController)).GetComponent<UnlockGiftAnimationController>();
        var panel = MenuPopupPanel("Gift", gift.gameObject);
        gift.unlockedItemImage = MenuImage("GiftItemImage", panel);
        gift.unlockedItemGreyImage = MenuImage("GiftItemGreyImage", panel);
        gift.unlockedItemWeaponImage = MenuImage("GiftWeaponImage", panel);
        MenuButton("GiftButton", panel, gift.ClickOnGift);
        gift.confettis = new[] { MenuObject("GiftConfetti", panel, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
        gift.giftPlayer = gift.GetComponent<AudioSourcePlayer>();
        gift.giftAppear = Assets.Clip("GiftAppear", 0.5f);
        gift.giftDisappear = Assets.Clip("GiftDisappear", 0.5f);
        gift.giftOpen = Assets.Clip("GiftOpen", 0.5f);
        gift.unlockedGiftAnimator = gift.GetComponent<Animator>();
        gift.unlockedGiftAnimator.AddEvent("Close", "SubShowUnlocks", 0.3f);
        return gift;
    }

    /// <summary>
    /// The rewarded popup. Its clips: Show opens the panel, Open plays the confettis then calls
    /// AfterUnlocked, Close hides the panel then calls AfterForceClose.
    /// </summary>
    static RewardedPopupController MenuRewardedPopup(Transform canvas)
    {
        var popup = MenuObject("RewardedPopup", canvas, true, typeof(Animator), typeof(AudioSourcePlayer), typeof(PopupClip), typeof(RewardedPopupController)).GetComponent<RewardedPopupController>();
        var panel = MenuPopupPanel("Rewarded", popup.gameObject);
        popup.unlockedItemImage = MenuImage("RewardedItemImage", panel);
        popup.unlockedItemGreyImage = MenuImage("RewardedItemGreyImage", panel);
        popup.unlockedItemWeaponImage = MenuImage("RewardedWeaponImage", panel);
        popup.remainingVideosText = MenuTmp("RewardedRemaining", panel, "");
        MenuButton("RewardedWatchButton", panel, popup.StartRewarded);
        MenuButton("RewardedCloseButton", panel, popup.Close);
        popup.confettis = new[] { MenuObject("RewardedConfetti", panel, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
        popup.giftPlayer = popup.GetComponent<AudioSourcePlayer>();
        popup.giftAppear = Assets.Clip("GiftAppear", 0.5f);
        popup.giftDisappear = Assets.Clip("GiftDisappear", 0.5f);
        popup.giftOpen = Assets.Clip("GiftOpen", 0.5f);
        popup.unlockedGiftAnimator = popup.GetComponent<Animator>();
        popup.unlockedGiftAnimator.AddEvent("Open", "AfterUnlocked", 1f);
        popup.unlockedGiftAnimator.AddEvent("Close", "AfterForceClose", 0.3f);
        return popup;
    }

    /// <summary>A popup's panel, hidden, and the clip events both popups share.</summary>
    static Transform MenuPopupPanel(string name, GameObject popup)
    {
        var panel = MenuObject(name + "Panel", popup.transform, false);
        popup.GetComponent<PopupClip>().panel = panel;
        var animator = popup.GetComponent<Animator>();
        animator.AddEvent("Show", "ShowPanel", 0);
        animator.AddEvent("Show", "PlayGiftAppear", 0);
        animator.AddEvent("Open", "PlayGiftOpen", 0);
        animator.AddEvent("Open", "StartConfettis", 0.3f);
        animator.AddEvent("Close", "PlayGiftDisappear", 0);
        animator.AddEvent("Close", "HidePanel", 0.3f);
        return panel.transform;
    }

    /// <summary>The money animator and the coin each of its bursts copies.</summary>
    static CollectedMoneyAnimator MenuMoneyAnimator(Transform canvas)
    {
        var animator = MenuObject("MoneyAnimator", canvas, true, typeof(CollectedMoneyAnimator)).GetComponent<CollectedMoneyAnimator>();
        var coin = Engine.NewPrefab("Coin", null, typeof(SpriteRenderer), typeof(EasingTransition));
        coin.GetComponent<SpriteRenderer>().sprite = Assets.Sprite("Coin");
        animator.prefab = coin.GetComponent<EasingTransition>();
        animator.count = 10;
        animator.totalDuration = 0.5f;
        animator.minRadius = 0.5f;
        animator.maxRadius = 1.5f;
        animator.radiusDuration = 0.3f;
        animator.moveDuration = 0.6f;
        return animator;
    }

    /// <summary>A UI object (RectTransform) under parent.</summary>
    static GameObject MenuObject(string name, Transform parent, bool active = true, params Type[] components)
    {
        var g = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        if (parent != null)
            g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    static Button MenuButton(string name, Transform parent, params UnityAction[] onClick)
    {
        var button = MenuObject(name, parent, true, typeof(Image), typeof(Button)).GetComponent<Button>();
        foreach (var action in onClick)
            button.onClick.AddListener(action);
        return button;
    }

    static Image MenuImage(string name, Transform parent, Sprite sprite = null, bool active = true)
    {
        var image = MenuObject(name, parent, active, typeof(Image)).GetComponent<Image>();
        image.sprite = sprite;
        return image;
    }

    static Text MenuText(string name, Transform parent, string text, bool active = true)
    {
        var t = MenuObject(name, parent, active, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    static TextMeshProUGUI MenuTmp(string name, Transform parent, string text)
    {
        var t = MenuObject(name, parent, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }
}

/// <summary>
/// Plays the part of a popup's animation clips that turns its panel on and off; the clips' other
/// events call the popup's controller.
/// </summary>
public class PopupClip : MonoBehaviour
{
    public GameObject panel;

    void ShowPanel() { panel.SetActive(true); }

    void HidePanel() { panel.SetActive(false); }
}
