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
using UnityEngine.StandIn;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
    static void BuildMenu()
    {
        // Loops the camera's AudioSource, which plays the music; MainCamera adds that AudioSource
        // to a new camera, so GetComponent always finds it here.
        MainCamera().GetComponent<AudioSource>().loop = true;
        // The GameManager object comes back inactive; the splash gets a reference to it below so
        // that it can wake it.
        var gameManager = MenuGameManager();
        // The menus canvas is a root object (no parent) and starts inactive, so none of the
        // screens built under it show until the splash activates it.
        var menus = UiObject("MenusCanvas", null, false, typeof(MenusUIManager)).GetComponent<MenusUIManager>();
        // The splash is the only root object built active here; its Image becomes its background
        // and it keeps both inactive roots it must turn on.
        var splash = UiObject("Splash", null, true, typeof(Image), typeof(SplashManager)).GetComponent<SplashManager>();
        splash.bg = splash.GetComponent<Image>();
        splash.gameManager = gameManager.gameObject;
        splash.mainMenu = menus.gameObject;

        // Every screen, popup and the money animator hang under the menus canvas, so they follow
        // its active state.
        var canvas = menus.transform;
        // The main menu is the one screen built active; the shop, level selection and settings
        // canvases start inactive until a button switches to them.
        var main = UiObject("MainMenu", canvas).transform;
        var shop = UiObject("ShopCanvas", canvas, false).transform;
        var levels = UiObject("LevelSelectionCanvas", canvas, false).transform;
        // Settings carries an Animator and SettingsManager on the same object, so the GetComponent
        // calls further down find them.
        var settings = UiObject("SettingsCanvas", canvas, false, typeof(Animator), typeof(SettingsManager)).GetComponent<SettingsManager>();
        // Each screen list holds just that screen's root object here.
        menus.mainMenuObjects = new List<GameObject> { main.gameObject };
        menus.shopObjects = new List<GameObject> { shop.gameObject };
        menus.levelSelectionObjects = new List<GameObject> { levels.gameObject };
        menus.settingsObjects = new List<GameObject> { settings.gameObject };
        // Nothing sets EndGameLost (a lost level shows the level's own lost canvas), so its canvas is empty.
        menus.endGameObjects = new List<GameObject> { MenuEndLevelScreen(canvas) };
        menus.endGameLostObjects = new List<GameObject> { UiObject("EndGameLostCanvas", canvas, false) };
        menus.endArenaObjects = new List<GameObject> { MenuEndArena(menus, canvas) };
        // The loading canvas starts inactive and holds a single "LOADING" TextMeshPro text whose
        // TextLoader is given that same text component.
        menus.LoadingCanvas = UiObject("LoadingCanvas", canvas, false);
        var loading = UiTmp("LoadingText", menus.LoadingCanvas.transform, "LOADING");
        loading.gameObject.AddComponent<TextLoader>().text = loading;
        var gift = MenuGiftPopup(canvas);
        var rewarded = MenuRewardedPopup(canvas);
        // The gift popup is stored as the manager's animationController and the rewarded popup as
        // its rewardedPopupController; both are built active, but their panels stay hidden until
        // their clips show them.
        menus.animationController = gift;
        menus.rewardedPopupController = rewarded;
        menus.moneyAnimator = MenuMoneyAnimator(canvas);

        // UiButton adds each given action as a click listener, so these buttons call the manager's
        // methods directly.
        UiButton("PlayButton", main, menus.MainMenuPlayButtonClick);
        UiButton("ShopButton", main, menus.GoToShop);
        UiButton("LevelsButton", main, menus.GoToLevelSelection);
        UiButton("SettingsButton", main, menus.GoToSettings);
        // The arena button exists twice: an unlocked one and a locked copy; both are kept so the
        // manager can show one or the other, and both call GoToShopArena.
        menus.arenaUnlockedButton = UiButton("ArenaButton", main, menus.GoToShopArena).gameObject;
        var arenaLocked = UiButton("ArenaLockedButton", main, menus.GoToShopArena);
        // The locked copy is made non-interactable, so its listener does not fire on clicks while
        // it stays that way.
        arenaLocked.interactable = false;
        menus.arenaLockedButton = arenaLocked.gameObject;
        // The unlock animator is built on the locked button and left disabled here.
        menus.arenaUnlockAnimator = MenuArenaUnlockAnimator(arenaLocked);
        menus.arenaUnlockAnimator.enabled = false;
        // The free copter button opens the rewarded popup itself rather than going through the
        // manager.
        UiButton("FreeCopterButton", main, rewarded.ShowPopup);
        UiButton("LeaderboardsButton", main, menus.ShowLeaderboards);
        UiButton("AchievementsButton", main, menus.ShowAchievements);

        // The shop's unlocked text starts empty.
        menus.ShopUnlockedText = UiText("ShopUnlockedText", shop, "");
        menus.shopXpUi = MenuXPBar(shop);
        // The shop scroll view gets three pages, named ShopPage1 to ShopPage3.
        menus.shopScrollView = MenuScrollView("Shop", shop, 3);
        var copters = Assets.ShopCopters;
        // Tiles fill pages three at a time: copters 0 to 2 go to page 0 and 3 to 5 to page 1 (for
        // example 4 / 3 = 1). So the three pages hold at most nine copters.
        for (int i = 0; i < copters.Count; i++)
            MenuShopTile(copters[i], menus.shopScrollView.ChildObjects[i / 3].transform);
        // The shop's select sound gets an AudioSource of its own, built active under the shop
        // canvas.
        UiObject("SelectAudioPlayer", shop, true, typeof(AudioSource)).GetComponent<AudioSource>().clip = Assets.Clip("Select", 0.3f);
        UiButton("ShopRewardedButton", shop, menus.WatchRewardedShop);
        // The shop has two play buttons, kept as fields: one goes to level selection and the other
        // starts the arena.
        menus.shopPlayButton = UiButton("ShopPlayButton", shop, menus.GoToLevelSelection).gameObject;
        menus.shopArenaPlayButton = UiButton("ShopArenaPlayButton", shop, menus.StartArena).gameObject;
        UiButton("ShopBackButton", shop, menus.GoToMenu);

        // Level selection keeps one background per mode, normal and hardcore.
        menus.normalBackGround = UiImage("NormalBackground", levels, Assets.Sprite("NormalBackground"));
        menus.hardcoreBackGround = UiImage("HardcoreBackground", levels, Assets.Sprite("HardcoreBackground"));
        menus.LevelUnlockedText = UiText("LevelUnlockedText", levels, "");
        // Each mode has a plain button that sets it and a Selected twin with no listener.
        menus.normalModeButton = UiButton("NormalModeButton", levels, menus.SetNormalMode);
        menus.normalModeButtonSelected = UiButton("NormalModeButtonSelected", levels);
        menus.hardcoreModeButton = UiButton("HardcoreModeButton", levels, menus.SetHardcoreMode);
        menus.hardcoreModeButtonSelected = UiButton("HardcoreModeButtonSelected", levels);
        // The level scroll view has two pages and takes two entries per page.
        menus.levelScrollView = MenuScrollView("Level", levels, 2);
        // A null is appended after the real levels so that the last entry becomes the SOON button.
        // With three levels the list has four entries, placed on pages 0, 0, 1, 1.
        var levelAssets = Assets.Levels.Concat(new Level[] { null }).ToList();
        for (int i = 0; i < levelAssets.Count; i++)
            MenuLevelButton(levelAssets[i], menus.levelScrollView.ChildObjects[i / 2].transform);
        UiButton("LevelsBackButton", levels, menus.GoToMenu);

        // This Animator is the one added to the settings object when it was built above.
        settings.animator = settings.GetComponent<Animator>();
        settings.BG = UiImage("SettingsBG", settings.transform, Assets.Sprite("SettingsBG")).gameObject;
        // The on/off sprite pairs are stored on the manager, while only one icon Image per toggle
        // exists.
        menus.MusicOn = Assets.Sprite("MusicOn");
        menus.MusicOff = Assets.Sprite("MusicOff");
        menus.FXOn = Assets.Sprite("FXOn");
        menus.FXOff = Assets.Sprite("FXOff");
        // Each icon is a child of its button; the button calls SwapMusic or SwapFX.
        menus.MusicImg = UiImage("MusicIcon", UiButton("MusicButton", settings.transform, menus.SwapMusic).transform);
        menus.FXImg = UiImage("FXIcon", UiButton("FXButton", settings.transform, menus.SwapFX).transform);
        menus.BuyNoAdsButton = UiButton("BuyNoAdsButton", settings.transform, menus.BuyNoAds);
        // The no-ads popup controller lives on the buy button's own object, and its price text
        // starts as "~".
        menus.noAdsPopupController = menus.BuyNoAdsButton.gameObject.AddComponent<NoAdsPopupController>();
        menus.noAdsPopupController.priceText = UiText("BuyNoAdsPrice", menus.BuyNoAdsButton.transform, "~");
        // All three restore messages start inactive.
        menus.RestorePurchasesText = UiText("RestorePurchasesText", settings.transform, "Restoring...", false).gameObject;
        // The restore button has two listeners, added in this order: the first shows
        // "Restoring..." and the second calls RestorePurchases.
        menus.RestorePruchasesButton = UiButton("RestorePurchasesButton", settings.transform, () => menus.RestorePurchasesText.SetActive(true), menus.RestorePurchases);
        menus.RestorePurchasesSuccess = UiText("RestorePurchasesSuccess", settings.transform, "Purchases restored", false).gameObject;
        menus.RestorePurchasesFail = UiText("RestorePurchasesFail", settings.transform, "Restore failed", false).gameObject;
        // Back from settings runs settings.Hide and then settings.GoToMenu, added in that order.
        UiButton("SettingsBackButton", settings.transform, settings.Hide, settings.GoToMenu);
    }

    /// <summary>The GameManager object, inactive, with every manager the game carries across scenes.</summary>
    static GameManager MenuGameManager()
    {
        // All ten managers are components of one inactive object, so each GetComponent below finds
        // its own instance on it.
        var g = UiObject("GameManager", null, false, typeof(GameManager), typeof(LevelManager), typeof(ShopManager), typeof(SoundManager),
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
        // levelsUI starts as an empty list.
        game.levelManager.levelsUI = new List<LevelUI>();
        game.levelManager.arenaLevel = Assets.ArenaLevel;
        game.levelManager.arenaScenes = Assets.ArenaScenes;
        game.shopManager.shopItems = Assets.ShopCopters;
        // Only one in-app purchase is listed, the no-ads bundle, and it is non-consumable.
        game.shopManager.inAppPurchases = new List<InAppPurchase> { new InAppPurchase { bundle = AdsManager.noAdsBundle, type = UnityEngine.Purchasing.ProductType.NonConsumable } };
        // The Game Center manager is given the same LevelManager instance the GameManager holds.
        game.gameCenterManager.levelManager = game.levelManager;
        game.gameCenterManager.levelsToMarkAsFinished = new[] { 1, 2, 3 };
        game.gameCenterManager.coptersUnlockedAchievementsNumbers = new[] { 2, 4, 8 };
        // The arena state gets three per-round experience values, 100, 150 and 200.
        game.arenaState.roundExp = new List<int> { 100, 150, 200 };
        // Two dynamic shortcuts are defined, each with a type string and a display title.
        g.GetComponent<QuickActionsManager>().shortcuts = new[] {
            new DynamicShortcut { type = "StartNextLevel", title = "Play" },
            new DynamicShortcut { type = "StartNextLevelHardcore", title = "Play hardcore" }
        };
        // The notification handler is added after creation, on the same inactive object, and
        // schedules one message built with 1 and LOCALNOTIFICATION_UNIT.Days.
        var notifications = g.AddComponent<LocalNotificationHandler>();
        notifications.notifTitle = "Monster Copter";
        notifications.notifs = new List<Notif> { new Notif(1, LOCALNOTIFICATION_UNIT.Days, "Your copters are waiting. Come back and fly!") };

        var sound = game.soundManager;
        // One mixer is shared: both helpers below give each group and snapshot a name and a
        // reference to this same mixer.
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
        // inGameMusicStartingTimes holds three starting offsets.
        sound.inGameMusicStartingTimes = new[] { 0f, 60f, 120f };
        sound.winJingles = new[] { Assets.Clip("WinJingle", 3) };
        sound.lostJingles = new[] { Assets.Clip("LoseJingle", 3) };
        // The jingle source is a child of the GameManager object; it is built active, but it stays
        // inactive in the hierarchy until its parent is woken.
        sound.jingleAudioSource = UiObject("JingleAudioSource", g.transform, true, typeof(AudioSource)).GetComponent<AudioSource>();
        return game;
    }

    /// <summary>
    /// A scroll view with its page objects and arrows; ScrollArrowHandler follows each page change.
    /// </summary>
    static HorizontalScrollSnap MenuScrollView(string name, Transform parent, int pages)
    {
        // The view object carries both HorizontalScrollSnap and ScrollArrowHandler, so the handler
        // can be found on it below.
        var view = UiObject(name + "ScrollView", parent, true, typeof(HorizontalScrollSnap), typeof(ScrollArrowHandler)).GetComponent<HorizontalScrollSnap>();
        // Pages are numbered from 1: a "Shop" view with three pages gets ShopPage1, ShopPage2 and
        // ShopPage3 as its ChildObjects.
        view.ChildObjects = Enumerable.Range(1, pages).Select(i => UiObject(name + "Page" + i, view.transform)).ToArray();
        // The arrow buttons are placed under the parent, beside the view rather than inside it,
        // and have no click listener here.
        view.PrevButton = UiButton(name + "PrevButton", parent).gameObject;
        view.NextButton = UiButton(name + "NextButton", parent).gameObject;
        // Each page change calls HandleArrows, so the arrows follow the current page.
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
        // The tile is a button whose click calls item.Click, and ShopItemUI is added to that
        // button's object.
        var ui = UiButton(item.name + "Button", page, item.Click).gameObject.AddComponent<ShopItemUI>();
        ui.shopItem = item;
        ui.itemImage = UiImage(item.name + "Image", ui.transform);
        // The lock image starts active, while the selection frame and the "new" badge start
        // hidden.
        ui.lockedObject = UiImage(item.name + "Locked", ui.transform, Assets.Sprite("Lock")).gameObject;
        ui.selectedObject = UiImage(item.name + "Selected", ui.transform, Assets.Sprite("Selected"), false).gameObject;
        ui.newBadge = UiImage(item.name + "New", ui.transform, Assets.Sprite("New"), false).gameObject;
        var locked = ui.lockedObject.transform;
        // At most one extra element goes under the lock, chosen by unlock type: ads text for
        // Rewarded, progress image for Achievement, price text for PremiumPack. Any other type
        // gets none, and those fields stay unset.
        if (item.unlockType == UnlockType.Rewarded)
            ui.remainingRewardedText = UiText(item.name + "Ads", locked, "");
        else if (item.unlockType == UnlockType.Achievement)
            ui.progressImage = UiImage(item.name + "Progress", locked, Assets.Sprite("Progress"));
        else if (item.unlockType == UnlockType.PremiumPack)
            ui.PremiumPackPriceText = UiText(item.name + "Price", locked, "");
    }

    /// <summary>A level's button (normal and hardcore images, number, three stars); no level makes the SOON button.</summary>
    static void MenuLevelButton(Level level, Transform page)
    {
        // The name prefixes every child; level 2 gives "Level2", "Level2Button" and so on, and a
        // null level gives "Soon".
        string name = level != null ? "Level" + level.number : "Soon";
        var ui = UiObject(name, page, true, typeof(Animator), typeof(LevelUI)).GetComponent<LevelUI>();
        ui.level = level;
        ui.animator = ui.GetComponent<Animator>();
        // The plain button and the hardcore button both call StartLevel; the hardcore image is
        // that button's own Image.
        ui.button = UiButton(name + "Button", ui.transform, ui.StartLevel);
        ui.imgHolder = UiImage(name + "Image", ui.transform);
        ui.imgHolderHardcore = UiButton(name + "HardcoreButton", ui.transform, ui.StartLevel).GetComponent<Image>();
        ui.nameText = UiText(name + "Name", ui.transform, "");
        // Three star images are built, Star1 to Star3, all using the Star sprite.
        ui.stars = Enumerable.Range(1, 3).Select(i => UiImage(name + "Star" + i, ui.transform, Assets.Sprite("Star"))).ToList();
        // Stars are tinted rather than swapped: yellow when completed and gray when not.
        ui.completedStarImg = Color.yellow;
        ui.notCompletedStarImg = Color.gray;
        // Two matching sprite sets follow, one for normal mode and one for hardcore, each with
        // locked, unlocked, finished, one-star, two-star and perfect states.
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

    /// <summary>An experience bar (PlayerXPUI), with the sound its count plays.</summary>
    static PlayerXPUI MenuXPBar(Transform parent)
    {
        var xp = UiObject("XPBar", parent, true, typeof(AudioSource), typeof(PlayerXPUI)).GetComponent<PlayerXPUI>();
        // The XP count sound plays from the bar's own AudioSource.
        xp.GetComponent<AudioSource>().clip = Assets.Clip("XPCount", 1);
        xp.levelText = UiTmp("XPLevel", xp.transform, "");
        xp.expProgression = UiImage("XPFill", xp.transform, Assets.Sprite("XPFill"));
        xp.currentExpText = UiTmp("XPCurrent", xp.transform, "");
        xp.requiredExpText = UiTmp("XPRequired", xp.transform, "");
        xp.nextLevelText = UiTmp("XPNextLevel", xp.transform, "");
        xp.giftGameObject = UiImage("XPGift", xp.transform, Assets.Sprite("Gift")).gameObject;
        return xp;
    }

    /// <summary>
    /// The gift popup. Its clips: Show opens the panel, Open plays the confettis, Close hides the
    /// panel and calls SubShowUnlocks for the next gift.
    /// </summary>
    static UnlockGiftAnimationController MenuGiftPopup(Transform canvas)
    {
        var gift = UiObject("GiftPopup", canvas, true, typeof(Animator), typeof(AudioSourcePlayer), typeof(PopupClip), typeof(UnlockGiftAnimationController)).GetComponent<UnlockGiftAnimationController>();
        // The shared panel helper hides the panel and adds the Show, Open and Close events both
        // popups use.
        var panel = MenuPopupPanel("Gift", gift.gameObject);
        gift.unlockedItemImage = UiImage("GiftItemImage", panel);
        gift.unlockedItemGreyImage = UiImage("GiftItemGreyImage", panel);
        gift.unlockedItemWeaponImage = UiImage("GiftWeaponImage", panel);
        UiButton("GiftButton", panel, gift.ClickOnGift);
        // The gift popup uses a single confetti system.
        gift.confettis = new[] { UiObject("GiftConfetti", panel, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
        gift.giftPlayer = gift.GetComponent<AudioSourcePlayer>();
        gift.giftAppear = Assets.Clip("GiftAppear", 0.5f);
        gift.giftDisappear = Assets.Clip("GiftDisappear", 0.5f);
        gift.giftOpen = Assets.Clip("GiftOpen", 0.5f);
        gift.unlockedGiftAnimator = gift.GetComponent<Animator>();
        // SubShowUnlocks fires at 0.3 in Close, the same time HidePanel is set to fire.
        gift.unlockedGiftAnimator.AddEvent("Close", "SubShowUnlocks", 0.3f);
        return gift;
    }

    /// <summary>
    /// The rewarded popup. Its clips: Show opens the panel, Open plays the confettis then calls
    /// AfterUnlocked, Close hides the panel then calls AfterForceClose.
    /// </summary>
    static RewardedPopupController MenuRewardedPopup(Transform canvas)
    {
        var popup = UiObject("RewardedPopup", canvas, true, typeof(Animator), typeof(AudioSourcePlayer), typeof(PopupClip), typeof(RewardedPopupController)).GetComponent<RewardedPopupController>();
        // This is the same panel and event setup the gift popup uses.
        var panel = MenuPopupPanel("Rewarded", popup.gameObject);
        popup.unlockedItemImage = UiImage("RewardedItemImage", panel);
        popup.unlockedItemGreyImage = UiImage("RewardedItemGreyImage", panel);
        popup.unlockedItemWeaponImage = UiImage("RewardedWeaponImage", panel);
        // Only this popup has a remaining-videos text and a close button.
        popup.remainingVideosText = UiTmp("RewardedRemaining", panel, "");
        UiButton("RewardedWatchButton", panel, popup.StartRewarded);
        UiButton("RewardedCloseButton", panel, popup.Close);
        popup.confettis = new[] { UiObject("RewardedConfetti", panel, true, typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
        popup.giftPlayer = popup.GetComponent<AudioSourcePlayer>();
        popup.giftAppear = Assets.Clip("GiftAppear", 0.5f);
        popup.giftDisappear = Assets.Clip("GiftDisappear", 0.5f);
        popup.giftOpen = Assets.Clip("GiftOpen", 0.5f);
        popup.unlockedGiftAnimator = popup.GetComponent<Animator>();
        // AfterUnlocked fires at 1 in Open, after the confetti starts at 0.3.
        popup.unlockedGiftAnimator.AddEvent("Open", "AfterUnlocked", 1f);
        // AfterForceClose fires at 0.3 in Close, together with HidePanel.
        popup.unlockedGiftAnimator.AddEvent("Close", "AfterForceClose", 0.3f);
        return popup;
    }

    /// <summary>A popup's panel, hidden, and the clip events both popups share.</summary>
    static Transform MenuPopupPanel(string name, GameObject popup)
    {
        // The panel starts inactive, so nothing shows until the Show clip's ShowPanel event.
        var panel = UiObject(name + "Panel", popup.transform, false);
        // PopupClip holds the panel, because its ShowPanel and HidePanel are the events that
        // switch it.
        popup.GetComponent<PopupClip>().panel = panel;
        var animator = popup.GetComponent<Animator>();
        // Show turns the panel on and plays the appear sound at once. Open plays its sound at 0
        // and starts the confetti at 0.3. Close plays its sound at 0 and hides the panel at 0.3.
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
        var animator = UiObject("MoneyAnimator", canvas, true, typeof(CollectedMoneyAnimator)).GetComponent<CollectedMoneyAnimator>();
        // The coin prefab is built with no parent, with a sprite renderer and the EasingTransition
        // that the animator copies.
        var coin = Engine.NewPrefab("Coin", null, typeof(SpriteRenderer), typeof(EasingTransition));
        coin.GetComponent<SpriteRenderer>().sprite = Assets.Sprite("Coin");
        animator.prefab = coin.GetComponent<EasingTransition>();
        // Each burst uses ten coins, with the durations and radii below.
        animator.count = 10;
        animator.totalDuration = 0.5f;
        animator.minRadius = 0.5f;
        animator.maxRadius = 1.5f;
        animator.radiusDuration = 0.3f;
        animator.moveDuration = 0.6f;
        return animator;
    }
}

/// <summary>
/// Plays the part of a popup's animation clips that turns its panel on and off; the clips' other
/// events call the popup's controller.
/// </summary>
public class PopupClip : MonoBehaviour
{
    /// <summary>
    /// Set by MenuPopupPanel to the popup's hidden panel.
    /// </summary>
    public GameObject panel;

    /// <summary>
    /// Takes no arguments and is reached only by name from the Show clip's event.
    /// </summary>
    void ShowPanel() { panel.SetActive(true); }

    /// <summary>
    /// Reached by name from the Close clip's event, at 0.3.
    /// </summary>
    void HidePanel() { panel.SetActive(false); }
}
