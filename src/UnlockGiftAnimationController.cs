/*
 * Shows, one at a time, the shop items unlocked by reaching given levels, through a gift animation
 * the player clicks to open and close. ShowUnlocks stores the level list and callback. Each
 * SubShowUnlocks call takes the first level off the list, finds the one-time achievement item
 * keyed to it and triggers Show. When the list is empty or a level has no item, the stored
 * callback runs instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PeldeLix.Module.ShopLocal;

public class UnlockGiftAnimationController : MonoBehaviour {
    public Image unlockedItemImage;
    public Image unlockedItemGreyImage;
    public Image unlockedItemWeaponImage;
    public Animator unlockedGiftAnimator;
    public AudioSourcePlayer giftPlayer;
    public AudioClip giftAppear;
    public AudioClip giftDisappear;
    public AudioClip giftOpen;
    public ParticleSystem[] confettis;
    [HideInInspector]public string unlockedGiftAnimatorShowKey = "Show";
    [HideInInspector]public string unlockedGiftAnimatorOpenKey = "Open";
    [HideInInspector]public string unlockedGiftAnimatorCloseKey = "Close";

    private int unlockClickCount;
    private List<int> levelsUnlocked = new List<int>();
    private System.Action afterAction;
    private ShopItem itemToShow;

    public void ShowUnlocks(List<int> levelsUnlocked, System.Action after) {
        this.afterAction = after;
        // The caller's list is stored by reference, so SubShowUnlocks removes entries from that
        // same list.
        this.levelsUnlocked = levelsUnlocked;
        SubShowUnlocks();
    }

    public void ShowUnlocks(ShopItem item, System.Action after) {
        // The given item replaces the lookup for the next level taken, so it only appears while
        // the level list still has an entry.
        this.itemToShow = item;
        SubShowUnlocks();
    }

    public void SubShowUnlocks() {
        if (this.levelsUnlocked == null || this.levelsUnlocked.Count <= 0) {
            if (this.afterAction != null)
                this.afterAction();
            return;
        }
        int levelUnlocked = this.levelsUnlocked[0];
        this.levelsUnlocked.RemoveAt(0);

        // get the item to show
        List<ShopItem> items = ShopManager.Instance.shopItems;
        ShopItem item = null;
        if (this.itemToShow != null) {
            item = this.itemToShow;
            this.itemToShow = null;
        } else {
            foreach (var shopItem in items) {
                // E.g. level 5 matches an item whose key is "Level5".
                if (shopItem.unlockType == UnlockType.Achievement && shopItem.achievement.type == AchievementType.Once && shopItem.achievement.oneTimeAchievementKey == "Level" + levelUnlocked) {
                    item = shopItem;
                    break;
                }
            }
        }
        // Ends here by running the callback; any later levels stay in the list.
        if (item == null) {
            if (this.afterAction != null)
                this.afterAction();
            return;
        }

        unlockClickCount = 0;
        unlockedItemImage.sprite = item.itemImages[0];
        unlockedItemGreyImage.sprite = item.itemImages[0];
        unlockedItemWeaponImage.sprite = item.itemImages[1];
        unlockedGiftAnimator.SetTrigger(unlockedGiftAnimatorShowKey);
    }

    public void ClickOnGift() {
        unlockedGiftAnimator.ResetTrigger(unlockedGiftAnimatorShowKey);
        // The first click after each Show opens the gift, and any later click closes it.
        unlockedGiftAnimator.SetTrigger(unlockClickCount <= 0 ? unlockedGiftAnimatorOpenKey : unlockedGiftAnimatorCloseKey);
        unlockClickCount++;
    }

    public void PlayGiftAppear() {
        giftPlayer.Play(giftAppear);
    }

    public void PlayGiftDisappear() {
        giftPlayer.Play(giftDisappear);
    }

    public void PlayGiftOpen() {
        giftPlayer.Play(giftOpen);
    }

    public void StartConfettis() {
        foreach(var ps in confettis) {
            ps.Play();
        }
    }
}
