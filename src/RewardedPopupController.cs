/*
 * Presents the locked rewarded-ad shop item closest to unlocking and lets the player watch ads
 * toward it. ShowPopup stores a completion callback, picks the item and triggers the Show
 * animation, or reports false at once when no such item exists. StartRewarded plays an ad and,
 * when it is shown, counts it against the item and switches to the Open animation once no views
 * remain. After passes the outcome to the stored callback a single time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using PeldeLix.Module;
using PeldeLix.Module.ShopLocal;
using PeldeLix.Module.AdsCenter;
using PeldeLix.Tools.Extensions;

public class RewardedPopupController : MonoBehaviour {
    public Image unlockedItemImage;
    public Image unlockedItemGreyImage;
    public Image unlockedItemWeaponImage;
    public Animator unlockedGiftAnimator;
    public AudioSourcePlayer giftPlayer;
    public AudioClip giftAppear;
    public AudioClip giftDisappear;
    public AudioClip giftOpen;
    public ParticleSystem[] confettis;
    public TextMeshProUGUI remainingVideosText;
    [HideInInspector]public string unlockedGiftAnimatorShowKey = "Show";
    [HideInInspector]public string unlockedGiftAnimatorOpenKey = "Open";
    [HideInInspector]public string unlockedGiftAnimatorCloseKey = "Close";

    private int unlockClickCount;
    private Action<bool> afterAction;
    private ShopItem itemToShow;

    public void ShowPopup() {
        ShowPopup(null);
    }

    public void ShowPopup(Action<bool> after) {
        this.afterAction = after;
        this.itemToShow = getItemToShow();
        if (this.itemToShow != null)
            this.remainingVideosText.text = $"X{itemToShow.getRemainingRewarded()}";
        SubShowUnlocks();
    }

    private void SubShowUnlocks() {
        if (this.itemToShow == null) {
            this.After(false);
            return;
        }
        unlockClickCount = 0;
        // Both the colour and grey images use the first sprite and the weapon image uses the
        // second, so itemImages needs at least two entries.
        unlockedItemImage.sprite = itemToShow.itemImages[0];
        unlockedItemGreyImage.sprite = itemToShow.itemImages[0];
        unlockedItemWeaponImage.sprite = itemToShow.itemImages[1];
        unlockedGiftAnimator.SetTrigger(unlockedGiftAnimatorShowKey);
    }

    public void StartRewarded() {
        // Ignores ads that were not shown; otherwise it records the view and refreshes the
        // counter. ResetTrigger keeps a pending Show from firing after Open.
        Action<bool> afterRewardedWatched = (shown) => {
            if (!shown)
                return;
            itemToShow.watchedRewarded();
            int newRemaining = itemToShow.getRemainingRewarded();
            this.remainingVideosText.text = $"X{newRemaining}";
            if (newRemaining == 0) {
                unlockedGiftAnimator.ResetTrigger(unlockedGiftAnimatorShowKey);
                unlockedGiftAnimator.SetTrigger(unlockedGiftAnimatorOpenKey);
            }
            return;
        };
        // When no ad is ready nothing happens and the stored callback is not invoked.
        if (!AdsCenter.Instance.IsRewardedReady)
            return;
        GameManager.Instance.adsManager.StartRewarded()
            .ThenInMainThread((shown) => {
                afterRewardedWatched.Invoke(shown);
            });
    }

    public void Close() {
        unlockedGiftAnimator.SetTrigger(unlockedGiftAnimatorCloseKey);
    }

    /// <summary>
    /// Clears the callback after calling it, so later calls to After, AfterUnlocked or
    /// AfterForceClose do nothing.
    /// </summary>
    public void After(bool b) {
        if (this.afterAction != null)
            this.afterAction.Invoke(b);
        this.afterAction = null;
    }

    public void AfterUnlocked() {
        After(true);
    }

    public void AfterForceClose() {
        After(false);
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

    /// <summary>
    /// Among locked items that unlock through rewarded ads, returns the one with the fewest views
    /// left, e.g. an item needing 1 before one needing 3. Ties come out in no set order because
    /// List.Sort is unstable. Returns null when there are none.
    /// </summary>
    public ShopItem getItemToShow() {
        List<ShopItem> items = ShopManager.Instance.shopItems;
        List<ShopItem> itemRewarded = new List<ShopItem>();

        foreach (var shopItem in items) {
            if (!shopItem.isUnlocked() && shopItem.unlockType == UnlockType.Rewarded) {
                itemRewarded.Add(shopItem);
            }
        }
        if (itemRewarded.Count == 0)
            return null;

        itemRewarded.Sort((x, y) => {
            return x.getRemainingRewarded().CompareTo(y.getRemainingRewarded());  
        });


        return itemRewarded[0];
    }
}
