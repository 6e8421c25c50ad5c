using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using PeldeLix.Module.Cache;

namespace PeldeLix.Module.ShopLocal
{
	/// <summary>
	/// The shop: its items, their tiles on the shop's scroll view, the selected item (saved by
	/// name), the unlocked count and the unlocks still to be seen.
	/// </summary>
	public class ShopManager : MonoBehaviour
	{
		public static string UnlockedItemNotification = "UnlockedItemNotification";
		public static string selectedKey = "SelectedShopItem";
		public static string scrollviewStartingPageIndex = "ShopStartingPage";

		public static ShopManager Instance { get; private set; }

		public List<ShopItem> shopItems;
		public List<InAppPurchase> inAppPurchases;
		public int nbUnlocked { get; set; }
		public HorizontalScrollSnap scrollView { get; private set; }

		private ShopItem selectedItem;
		private int newItems;
		private Text unlockedText;

		public ShopItem playersItem {
			get { return selectedItem; }
			set {
				selectedItem = value;
				UpdateSelectedItemUI(value);
			}
		}

		public int newItemsToSee {
			get { return newItems; }
			set {
				newItems = value;
				UpdateShopNewItemFeedback(value > 0);
			}
		}

		/// <summary>
		/// The tiles on the current scroll view; none while the menu is not loaded.
		/// </summary>
		public IEnumerable<ShopItemUI> shopItemsUI {
			get { return scrollView != null ? scrollView.GetComponentsInChildren<ShopItemUI>(true) : new ShopItemUI[0]; }
		}

		/// <summary>
		/// A copy that comes with a reloaded menu leaves the first shop in place.
		/// </summary>
		void Awake() {
			if (Instance == null)
				Instance = this;
		}

		/// <summary>
		/// Syncs the items with their saved state, counts the unlocked ones and the unlocks not yet
		/// seen, selects the saved item, or the default one, and loads the store with the packs'
		/// bundles.
		/// </summary>
		protected void Start() {
			foreach (var item in shopItems)
				item.Init();
			nbUnlocked = shopItems.Count(i => i.unlockType != UnlockType.PremiumPack && i.isUnlocked());
			newItemsToSee = shopItems.Count(i => i.ShouldAnimateUnlock());
			string saved = DataCache.GetString(selectedKey);
			playersItem = shopItems.Find(i => i.name == saved && i.isUnlocked()) ?? shopItems.Find(i => i.defaultItem);
			UpdateShopUI();
			ShopInApManager.Init(shopItems.Where(i => i.unlockType == UnlockType.PremiumPack).Select(i => i.premiumBundleId).ToList());
		}

		/// <summary>
		/// Takes the menu's scroll view: it opens on the saved page, and tiles whose unlock is still
		/// to be seen are marked and wait to be shown.
		/// </summary>
		public void SetScrollView(HorizontalScrollSnap scrollView) {
			this.scrollView = scrollView;
			scrollView.StartingScreen = DataCache.GetInt(scrollviewStartingPageIndex, 0);
			foreach (var item in shopItems) {
				var ui = item.getUI();
				if (ui != null && !ui.markedToPlayUnlock && item.ShouldAnimateUnlock()) {
					ui.markedToPlayUnlock = true;
					GameManager.Instance.StartCoroutine(item.WaitToPlayUnlock());
				}
			}
			UpdateShopUI();
		}

		public void SetSkinsUnlockedText(Text text) {
			unlockedText = text;
			updateUnlockedBar();
		}

		public void updateAllAchievements() {
			foreach (var item in shopItems) {
				if (item.unlockType == UnlockType.Achievement)
					item.achievement.checkUnlock();
			}
		}

		/// <summary>
		/// Shows "N / M": the unlocked items of all that can be selected (packs are not counted).
		/// </summary>
		public void updateUnlockedBar() {
			if (unlockedText != null)
				unlockedText.text = nbUnlocked + " / " + shopItems.Count(i => i.unlockType != UnlockType.PremiumPack);
		}

		public void UpdateShopUI() {
			foreach (var item in shopItems)
				item.UpdateUI();
			updateUnlockedBar();
		}

		public virtual void UpdateSelectedItemUI(ShopItem item) {
		}

		public virtual void UpdateShopNewItemFeedback(bool active) {
		}
	}
}
