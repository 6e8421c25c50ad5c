/*
 * Represents one shop entry and runs its unlock, purchase and selection flow. Unlock state lives
 * in DataCache: Premium and PremiumPack items use the premium bundle id as the key, and other
 * types use a prefix plus the item name, so items that share a bundle also share state. Click
 * either selects an unlocked item or calls TryToUnlock, which opens a URL, shows a rewarded ad,
 * starts a purchase or signals failure, depending on unlockType. Unlocking updates ShopManager
 * counters and notifications. MarkToPlayUnlock delays the unlock animation until the item's UI is
 * fully visible and saves a flag for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PeldeLix.Libs.JSON;
using PeldeLix.Module.AdsCenter;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Invoke;
using PeldeLix.Module.IAPModule;
using PeldeLix.Module.Notification;
using PeldeLix.Tools.Extensions;
using PeldeLix.Tools.Utils;

namespace PeldeLix.Module.ShopLocal {
	[CreateAssetMenu (menuName = "ShopItem", order = 1)]
	public class ShopItem : ScriptableObject {

		/// <summary>
		/// These prefixes are joined with the item name to form per-item DataCache keys, so
		/// renaming an item loses its saved state.
		/// </summary>
		public static string unlockKey = "UnlockedItem_";
		public static string remainingRewardedKey = "RemainingRewared_";
		public static string shouldAnimateUnlockKey = "ShouldAnimateUnlock_";

		public new string name;
		public UnlockType unlockType;
		public bool defaultItem;

		[Header("Prefab and UI")]
		public GameObject prefab;
		public List<Sprite> itemImages;

		// UnlcockType : Achievement
		public int rewardedCount;
		public Achievement achievement;
		// UnlockType : Premium / PremiumPack
		public string premiumBundleId;
		// UnlockType : URL
		[Header("Unlock params")]
		public string URL = "http://";
		public bool isAvailableOnWebGL = true;
		// UpdateUI
		[HideInInspector]
		public string priceText = "~";

		/// <summary>
		/// Setting this goes through Unlock, so it writes the cache and fires notifications instead
		/// of only storing a value.
		/// </summary>
		public bool unlocked {
			get {
				return isUnlocked();
			}
			private set {
				Unlock(value);
			}
		}

		#region system
		public void Init() {
			if (unlockType == UnlockType.Achievement) {
				achievement.shopItem = this;
				if (achievement.type == AchievementType.Once) {
					// Only Once achievements are synced at init; counter achievements unlock later
					// through Achievement.checkUnlock.
					unlocked = achievement.getProgress() != 0;
				}
			}
		}
		#endregion

		#region Unlock
		public bool isUnlocked() {
			if (unlockType == UnlockType.Default) {
				return true;
			} else if (unlockType == UnlockType.Premium || unlockType == UnlockType.PremiumPack) {
				var val = DataCache.GetInt(premiumBundleId, 0);
				return val != 0;
			} else {
				var val = DataCache.GetInt(unlockKey + this.name, 0);
				return val != 0;
			}
		}

		void UnlockWithDelay() {
			Unlock(true);
		}

		public void Unlock(bool u = true, bool select=true) {
			// Returns early when the state already matches, so repeated unlock calls don't count
			// twice in nbUnlocked.
			if (unlocked == u) {
				return;
			}
			// Writing the pack's bundle flag turns on every Premium item that uses the same bundle
			// id; those items are counted and announced here, but the pack itself is not counted.
			if (unlockType == UnlockType.PremiumPack) {
				DataCache.CacheValue(1, premiumBundleId);
				foreach (var item in ShopManager.Instance.shopItems) {
					if (item.unlockType == UnlockType.Premium && item.premiumBundleId == premiumBundleId) {
						item.UpdateUI();
						ShopManager.Instance.nbUnlocked++;
						ShopManager.Instance.updateUnlockedBar();
						NotificationCenter.Default.SetValueAndForceNotify(ShopManager.UnlockedItemNotification, item);
					}
				}
				UpdateUI();
				ShopManager.Instance.UpdateShopUI();
			} else { 
				// Writing 0 locks the item again; only unlocking updates the counters,
				// notification and UI.
				DataCache.CacheValue(u ? 1 : 0, unlockKey + this.name);
				if (select) {
					Select();
				}		
				if (u) {
					ShopManager.Instance.nbUnlocked++;
					ShopManager.Instance.updateUnlockedBar();
					NotificationCenter.Default.SetValueAndForceNotify(ShopManager.UnlockedItemNotification, this);
					UpdateUI();
				}
			}
			AfterUnlock();
			GameManager.Instance.analyticsManager.SkinUnlock(this);
		}

		public virtual void AfterUnlock() {}
		#endregion

		#region Buy
		public void Click() {
			if (ShopManager.Instance.playersItem == this) {
				return;
			}
			// PremiumPack items are never selected, so clicking one always goes back to
			// TryToUnlock and a purchase.
			if (unlockType != UnlockType.PremiumPack && isUnlocked()) {
				Select();
			} else {
				TryToUnlock();
			}
		}

		public void TryToUnlock() {
			if (unlockType == UnlockType.Default) {
				return;
			} else if (unlockType == UnlockType.URL) {
				UnlockURL();
			} else if (unlockType == UnlockType.Rewarded) {
				// The ad system is started on demand if it was not initialized before the shop is
				// used.
				if (!AdsCenter.AdsCenter.IsInitialized) {
					// just in case redefine some values
					AdsCenter.AdsCenter.Init(apkwatchCheckInterval: 0f, displayNotYetAvailableDelay: 60f);
				}
				AdsCenter.AdsCenter.Instance.DisplayRewarded().Then((watched) => {
					if (watched) {
						watchedRewarded();
					} else {
						iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
					}
				});
			} else if (unlockType == UnlockType.PremiumPack) {
				ShopInApManager.buyProduct(premiumBundleId).ThenInMainThread((purchased) => {
					if (purchased) {
						Unlock(true, false);
					} else {
						iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
					}
				}).CatchInMainThread((e) => {
					iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
				});
			} else if (unlockType == UnlockType.Achievement || unlockType == UnlockType.Mobile || unlockType == UnlockType.Premium) {
				iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.Failure);
			}
		}
		#endregion

		#region UI
		public void UpdateUI() {
			var ui = getUI();
			if (ui != null) {
				ui.UpdateUI();
			}
		}
		#endregion

		#region Select

		public void Select() {
			// Packs are never selectable, and locked items are ignored.
			if (unlockType == UnlockType.PremiumPack || !isUnlocked()) {
				return;
			}
			// The item name is saved under ShopManager.selectedKey, and the previous item's UI is
			// refreshed so that only one item shows as selected.
			var prevItem = ShopManager.Instance.playersItem;
			ShopManager.Instance.playersItem = this;
			DataCache.CacheValue(this.name, ShopManager.selectedKey);
			if (prevItem != null) {
				prevItem.UpdateUI();
			}
			UpdateUI();
			iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactHeavy);
			var audioPlayer = GameObject.Find("SelectAudioPlayer");
			if (audioPlayer != null) {
				audioPlayer.GetComponent<AudioSource>().Play();
			}
			markVisibleOnScrollView();
			AfterSelected();
		}

		public void markVisibleOnScrollView() {
			var scrollview = ShopManager.Instance.scrollView;
			var ui = getUI();
			if (ui == null) {
				return;
			}
			var page = ui.getPage();
			// The page is cached before the scroll view null check, so it is saved even when no
			// scroll view exists.
			DataCache.CacheValue(page, ShopManager.scrollviewStartingPageIndex);
			if (scrollview == null) {
				return;
			}
			scrollview.StartingScreen = page;
			scrollview.JumpOnEnable = true;
		}
		
		public virtual void AfterSelected() {}

		#endregion

		#region Rewarded
		public int getRemainingRewarded() {
			// Falls back to rewardedCount until an ad is watched; for example, with rewardedCount
			// 3 the stored value goes 3, 2, 1, and the third watch reaches 0 and unlocks.
			return DataCache.GetInt(remainingRewardedKey + this.name, rewardedCount);
		}

		public void watchedRewarded() {
			int remainingCount = getRemainingRewarded();

			var obj = new Dictionary<string, object>();
			obj.Add("Copter", name);
			obj.Add("Remaining", remainingCount - 1);
			GameManager.Instance.analyticsManager.printRewarded("Shop", obj);
			// The hook receives the count from before this watch is subtracted.
			afterWatchedRewarded(remainingCount);
			remainingCount -=  1;
			DataCache.CacheValue(remainingCount, remainingRewardedKey + this.name);
			if (remainingCount <= 0) {
				Unlock();
			} else {
				UpdateUI();
			}
		}

		protected virtual void afterWatchedRewarded(int remainingCountBeforeWatching) {}

		#endregion

		#region urlreward
		void UnlockURL() {
			// Opens the link and then schedules Unlock one second later; nothing confirms that the
			// page was visited.
			ShopTools.openURL(URL);
			(Sequence.Create()).AddDelay(1f).AddMethod(UnlockWithDelay).Run(0f);
		}
		#endregion

		#region updateMarker

		/// <summary>
		/// Plays a pending unlock animation when the app regains focus, for example after the
		/// player returns from watching something.
		/// </summary>
		public void OnApplicationFocus(bool focus) {
			// in case the player watchs something and we are here
			if (focus && (getUI().markedToPlayUnlock)) {
				PlayUnlock();
			}
		}

		public void MarkToPlayUnlock() {
			var ui = getUI();
			// When no UI is laid out, the animation is delayed: the new-items counter goes up and
			// a saved flag lets ShouldAnimateUnlock report it later.
			if (ui == null || ui.rectTransform == null) {
				ShopManager.Instance.newItemsToSee ++;
				DataCache.CacheValue(1, shouldAnimateUnlockKey + this.name);
				return;
			} 
			ui.markedToPlayUnlock = true;
			// A fully visible row animates now without changing the counter; otherwise the counter
			// goes up and a coroutine checks once a second.
			if (ShopTools.IsFullyVisible(ui.rectTransform)) {
				PlayUnlock(false);
			} else {
				ShopManager.Instance.newItemsToSee ++;
				DataCache.CacheValue(1, shouldAnimateUnlockKey + this.name);
				GameManager.Instance.StartCoroutine(WaitToPlayUnlock());
			}
			afterMarkedToUnlock();
		}

		public virtual void afterMarkedToUnlock() {}

		public bool ShouldAnimateUnlock() {
			var val = DataCache.GetInt(shouldAnimateUnlockKey + this.name, 0);
			return (val != 0);
		}
		

		public IEnumerator WaitToPlayUnlock() {
			var ui = getUI();
			// Polling stops once play starts or the mark is cleared; PlayUnlock clears the mark,
			// which ends the loop.
			while (GameManager.Instance.status != GameStatus.InGame && ui.markedToPlayUnlock) {
				if (ui.gameObject.activeInHierarchy && ShopTools.IsFullyVisible(ui.rectTransform)) {
					PlayUnlock();
				} else {
					yield return new WaitForSeconds(1f);
				}
			}
		}
		#endregion

		#region shopItemInApUtils

		public void SetPriceText(string str) {
			priceText = str;
			var ui = getUI();
			if (ui == null) {
				return;
			}
			if(ui.PremiumPackPriceText != null) {
				ui.PremiumPackPriceText.text = str;
			}
		}

		public virtual void PlayUnlock(bool updateMarker=true) {
			var ui = getUI();
			if (!ui.markedToPlayUnlock) {
				return;
			}
			ui.markedToPlayUnlock = false;
			DataCache.CacheValue(0, shouldAnimateUnlockKey + this.name);
			// Pass false when the counter was never increased, as for an item that animated right
			// away.
			if (updateMarker) {
				ShopManager.Instance.newItemsToSee --;
			}
			ui.setUIType(ShopManager.Instance.playersItem == this ? ShopItemUIType.Select : ShopItemUIType.Unlocked);
		}

		#endregion

		/// <summary>
		/// Searches ShopManager.shopItemsUI in order and returns null when no row is bound to this
		/// item.
		/// </summary>
		public ShopItemUI getUI() {
			var manager = ShopManager.Instance;
			foreach (var ui in manager.shopItemsUI) {
				if (ui.shopItem == this) {
					return ui;
				}
			}
			return null;
		}
		
	}
}
